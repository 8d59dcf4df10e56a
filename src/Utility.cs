using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;

using NLog;

namespace MidaRo.DelusReach {
    /// <summary>
    /// Game-wide state and helpers. Holds the screens, the screen and area under the mouse, the
    /// input states, sounds, sprite sheets, texture and font lists, the menu bar and the live game
    /// (alliances, stars, fleets, ship classes and working values of the current scenario).
    /// </summary>
    public static class Utility {
        public static string CLASS_NAME = typeof(Utility).Name;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Constants
        /// <summary>
        /// The screens Game1 passes input, updates and draws to. VICTORY shares the alliance
        /// screen.
        /// </summary>
        public enum GameScreen {
            INTRO,
            MAIN,
            MESSAGE,
            TECHNOLOGY,
            SHIPDESIGN,
            BATTLE,
            LOAD,
            SAVE,
            NEWSCEN,
            ALLIANCE,
            VICTORY,
            ABOUT,
            INSTRUC
        }

        /// <summary>
        /// An X or Y of -1 means "no area".
        /// </summary>
        public const int NOT_SELECTED = -1;

        /// <summary>
        /// Menu commands active on the About screen, the same set as on the Instructions screen.
        /// </summary>
        public static List<string> ABOUT_ACTIVECMD = new List<string> { "load", "newscen", "exit", "about", "instruc" };

        /// <summary>
        /// Every command of the menu bar built in Game1.LoadMenuBar. "debugview" is left out, it
        /// follows mAllowDebugView.
        /// </summary>
        private static readonly string[] MENU_COMMANDS = {
            "newscen", "load", "save", "exit",
            "alliance", "technology", "shipdesign", "messages", "prodmessages",
            "orgbalance", "orggrow", "orgproduction", "orgresearch",
            "about", "instruc",
            "endturn"
        };

        /// <summary>
        /// Bold fonts of each family in the load order of Game1.InitFonts. GetArialBoldFont(1) is
        /// the first of these, Arial12Bold.
        /// </summary>
        private static readonly string[] ARIAL_BOLD_FONTS = {
            "Arial12Bold", "Arial14Bold", "Arial18Bold", "Arial24Bold", "Arial36Bold", "Arial48Bold", "Arial72Bold"
        };
        private static readonly string[] CONSOLAS_BOLD_FONTS = {
            "Consolas10Bold", "Consolas12Bold", "Consolas14Bold", "Consolas18Bold", "Consolas22Bold",
            "Consolas24Bold", "Consolas36Bold", "Consolas48Bold", "Consolas72Bold"
        };

        private const string OUT_OF_RANGE_MSG = "Destination system out of range.";
        #endregion Constants

        #region Screens
        public static IntroScreen mIntroScreen;
        public static MainScreen mMainScreen;
        public static MessageScreen mMessageScreen;
        public static TechnologyScreen mTechnologyScreen;
        public static ShipDesignScreen mShipDesignScreen;
        public static BattleScreen mBattleScreen;
        public static LoadSaveScreen mLoadSaveScreen;
        public static InstrucScreen mInstrucScreen;
        public static AboutScreen mAboutScreen;
        public static NewScenarioScreen mNewScenarioScreen;
        public static AllianceScreen mAllianceScreen;

        public static GameScreen mCurrentScreen = GameScreen.INTRO;
        /// <summary>
        /// Surface under the mouse (null = none) and the position or index inside it (-1 = none).
        /// </summary>
        public static SurfaceItem mCurrentArea = null;
        public static int mCurrentX = NOT_SELECTED;
        public static int mCurrentY = NOT_SELECTED;
        #endregion Screens

        #region Input
        public static MouseState mouseStateCurrent;
        public static MouseState mouseStatePrevious;
        public static KeyboardState keyboardStateCurrent;
        public static KeyboardState keyboardStatePrevious;
        #endregion Input

        #region Sounds
        public static Song mHyperSong;
        public static SoundEffect mTorp2Fire;
        public static SoundEffectInstance mTorpFireInstance;
        public static SoundEffectInstance mTorpFireInstance2;
        public static SoundEffectInstance mTorpFireInstance3;
        public static SoundEffect mBoom;
        public static SoundEffectInstance mBoomInstance;
        public static SoundEffect mClickSound;
        public static SoundEffect mErrorSound;
        public static SoundEffect mZzzt;
        public static SoundEffect mHyper1;
        public static SoundEffect mMainMusic;
        public static SoundEffectInstance mMainMusicInstance;
        #endregion Sounds

        #region Images and fonts
        public static SpriteSheetList mPlayerABackSheet;
        public static SpriteSheetList mPlayerBackSheet;
        public static SpriteSheetList mPlayerAForwSheet;
        public static SpriteSheetList mPlayerForwSheet;
        public static SpriteSheetList mFleetSheet;
        public static SpriteSheetList mShipFrontSheet;
        public static SpriteSheetList mShipCenterSheet;
        public static SpriteSheetList mShipBackSheet;

        public static TextureList mTextureList;
        public static SpriteFontList mFontList;
        public static HelpList mHelpList;
        public static DropMenuBar mMenuBar;
        #endregion Images and fonts

        #region View
        public static int mScreenWidth;
        public static int mScreenHeight;
        /// <summary>
        /// The map view on the screen, set by the Game1 constructor.
        /// </summary>
        public static int mViewWidth;
        public static int mViewHeight;
        public static Rectangle mViewArea;
        #endregion View

        #region Game
        /// <summary>
        /// Scenarios read for New Scenario, or the one saved game just loaded. The current one is
        /// the running game; its parameters, tech definitions and events are read through it.
        /// </summary>
        public static ScenarioList mScenarioList;
        /// <summary>
        /// The live game, set by LoadScenario from the current scenario.
        /// </summary>
        public static AllianceList mAllList;
        public static StarList mStList;
        public static FleetList mFleetList;
        public static ShipClassList mClassList;
        public static WorkingValues mWorkingValues;

        public static Random random = new Random();

        /// <summary>
        /// Switch that allows the Debug View menu command. Debug view shows every fleet and star.
        /// </summary>
        public static bool mAllowDebugView = false;
        public static bool mDebugView = false;
        #endregion Game

        #region Scenario
        /// <summary>
        /// Makes aScenario the running game: the live lists are the scenario's own lists, so the
        /// game plays on them. What a scenario file does not hold is rebuilt here.
        /// </summary>
        public static void LoadScenario(Scenario aScenario) {
            logger.Info(CLASS_NAME + ".LoadScenario: " + aScenario);
            mAllList = aScenario.AllianceListValue;
            mStList = aScenario.SqList;
            mFleetList = aScenario.FlList;
            mClassList = aScenario.ShipClassListValue;
            mWorkingValues = aScenario.MiscVarsValue;

            // Scenario.ReadFile gives ids to fleets without one only while a game's working values
            // exist (Scenario.FixUnitID); fleets still without one get theirs now from this
            // scenario's counter.
            GiveFleetIds(mFleetList);
            for (int i = 0; i < aScenario.EventListValue.GetCount(); i++) {
                GiveFleetIds(aScenario.EventListValue.GetItem(i).Eflist);
            }
            // Scenario.ReadFile copies what it read, so the relocation targets still point at the
            // stars of the discarded copy. Uncompress links them again by name in this list.
            mStList.Uncompress();
            // Class images, hit points and payload are not stored.
            mClassList.SetDerived(mTextureList.GetTexture2D("ShipFrontStrip"), mShipFrontSheet,
                mTextureList.GetTexture2D("ShipCenterStrip"), mShipCenterSheet,
                mTextureList.GetTexture2D("ShipBackStrip"), mShipBackSheet);
            // Fleet power and size are not stored either.
            mFleetList.UpdateStatus();
        }

        private static void GiveFleetIds(FleetList aFleets) {
            for (int i = 0; i < aFleets.GetCount(); i++) {
                Fleet fleet = aFleets.GetItem(i);
                if (fleet.FleetID == -1) {
                    fleet.FleetID = GetNextId();
                }
            }
        }

        /// <summary>
        /// Copies the live game into aTo, together with the given parameters, events and tech
        /// definitions. aTo gets copies, so it shares nothing with the running game.
        /// </summary>
        public static void SaveToScenario(ScenParam aParams, EventList aEvents, TechDefList aTechDefs, Scenario aTo) {
            aTo.Set(aParams, mAllList, aTechDefs, mWorkingValues, mFleetList, mClassList, mStList, aEvents);
        }

        public static ScenParam.ComplexityLevel CurScenarioComplexity() {
            return mScenarioList.GetCurScenario().Parameters.Complexity;
        }

        /// <summary>
        /// Fleet and squadron ids come from one counter kept in the working values, so it is saved
        /// with the game. Returns -1 when there are no working values yet.
        /// </summary>
        public static int GetNextId() {
            if (mWorkingValues == null) {
                return -1;
            }
            int id = mWorkingValues.NextId;
            mWorkingValues.NextId = id + 1;
            return id;
        }

        /// <summary>
        /// Removes the class of aSide from the class list, and its squadrons from that side's
        /// fleets. Fleets left empty are removed.
        /// </summary>
        public static void ScrapClass(Player.SideColor aSide, string aClassName) {
            logger.Info(CLASS_NAME + ".ScrapClass: " + aSide + " '" + aClassName + "'");
            mClassList.RemoveAt(mClassList.FindClass(aSide, aClassName));
            mFleetList.RemoveClass(aSide, aClassName);
        }

        /// <summary>
        /// Returns the reason aFleet cannot be sent to aStar, or null if it can: the star must lie
        /// within aRange of the fleet's current position. The distance is truncated to int, as for
        /// relocation.
        /// </summary>
        public static string DestInRange(Fleet aFleet, StarItem aStar, int aRange) {
            int dist = (int)Globals.Distance2D(aFleet.CurrentPos.X, aFleet.CurrentPos.Y, aStar.X, aStar.Y);
            if (dist > aRange) {
                return OUT_OF_RANGE_MSG;
            }
            return null;
        }

        /// <summary>
        /// aWhich ('g', 's' or 't') names the share just set. It is kept within 0..100 and the
        /// other two are scaled, in their present proportion, so the three total 100. Two zero
        /// others share the rest equally.
        /// </summary>
        public static void AdjustTo100Percent(char aWhich, ref int aGrow, ref int aShip, ref int aTech) {
            switch (aWhich) {
                case 'g':
                    aGrow = MathHelper.Clamp(aGrow, 0, 100);
                    ShareRest(100 - aGrow, ref aShip, ref aTech);
                    break;
                case 's':
                    aShip = MathHelper.Clamp(aShip, 0, 100);
                    ShareRest(100 - aShip, ref aGrow, ref aTech);
                    break;
                case 't':
                    aTech = MathHelper.Clamp(aTech, 0, 100);
                    ShareRest(100 - aTech, ref aGrow, ref aShip);
                    break;
                default:
                    logger.Error(CLASS_NAME + ".AdjustTo100Percent: unknown share '" + aWhich + "'");
                    break;
            }
        }

        private static void ShareRest(int aRest, ref int aFirst, ref int aSecond) {
            int first = Math.Max(aFirst, 0);
            int second = Math.Max(aSecond, 0);
            if (first + second == 0) {
                aFirst = aRest / 2;
            } else {
                aFirst = aRest * first / (first + second);
            }
            aSecond = aRest - aFirst;
        }
        #endregion Scenario

        #region Map
        /// <summary>
        /// Map units per screen pixel for aZoomIn true, screen pixels per map unit for false.
        /// Strategic shows the map 1:1.
        /// </summary>
        public static double GetZoomScale(bool aZoomIn) {
            double scale;
            switch (mWorkingValues.Zoom) {
                case WorkingValues.ZoomLevel.Operational:
                    scale = 0.5;
                    break;
                case WorkingValues.ZoomLevel.Tactical:
                    scale = 0.25;
                    break;
                default:
                    scale = 1.0;
                    break;
            }
            if (aZoomIn) {
                return scale;
            }
            return 1.0 / scale;
        }

        /// <summary>
        /// WorkingValues.MapPos is the map point at the top-left corner of the view (mViewArea).
        /// </summary>
        public static Vector2 MapToScreenPos(Vector2 aMapPos) {
            double toScreen = GetZoomScale(false);
            Vector2 mapPos = mWorkingValues.MapPos;
            return new Vector2((float)(mViewArea.X + (aMapPos.X - mapPos.X) * toScreen),
                (float)(mViewArea.Y + (aMapPos.Y - mapPos.Y) * toScreen));
        }

        public static Vector2 MapToScreenPos(IntPoint aMapPos) {
            return MapToScreenPos(new Vector2(aMapPos.X, aMapPos.Y));
        }

        public static IntPoint ScreenToMapPos(Vector2 aScreenPos) {
            double toMap = GetZoomScale(true);
            Vector2 mapPos = mWorkingValues.MapPos;
            return new IntPoint((int)(mapPos.X + (aScreenPos.X - mViewArea.X) * toMap),
                (int)(mapPos.Y + (aScreenPos.Y - mViewArea.Y) * toMap));
        }

        /// <summary>
        /// Heading in radians from (x1, y1) towards (x2, y2) in screen orientation (y down), as
        /// SpriteBatch rotates: 0 points right, positive turns clockwise.
        /// </summary>
        public static double Angle(double x1, double y1, double x2, double y2) {
            return Math.Atan2(y2 - y1, x2 - x1);
        }
        #endregion Map

        #region Screens and menu
        /// <summary>
        /// Makes only aCommands active in the menu bar. Debug View is active when aAllowDebugView
        /// is set.
        /// </summary>
        public static void OnlyActiveCommands(List<string> aCommands, bool aAllowDebugView) {
            foreach (string cmd in MENU_COMMANDS) {
                mMenuBar.MakeCommandActive(cmd, aCommands.Contains(cmd));
            }
            mMenuBar.MakeCommandActive("debugview", aAllowDebugView);
        }

        public static void LeaveCurrentScreen() {
            switch (mCurrentScreen) {
                case GameScreen.INTRO:
                    mIntroScreen.LeaveScreen();
                    break;
                case GameScreen.MAIN:
                    mMainScreen.LeaveScreen();
                    break;
                case GameScreen.MESSAGE:
                    mMessageScreen.LeaveScreen();
                    break;
                case GameScreen.TECHNOLOGY:
                    mTechnologyScreen.LeaveScreen();
                    break;
                case GameScreen.SHIPDESIGN:
                    mShipDesignScreen.LeaveScreen();
                    break;
                case GameScreen.BATTLE:
                    mBattleScreen.LeaveScreen();
                    break;
                case GameScreen.LOAD:
                case GameScreen.SAVE:
                    mLoadSaveScreen.LeaveScreen();
                    break;
                case GameScreen.NEWSCEN:
                    mNewScenarioScreen.LeaveScreen();
                    break;
                case GameScreen.ALLIANCE:
                case GameScreen.VICTORY:
                    mAllianceScreen.LeaveScreen();
                    break;
                case GameScreen.ABOUT:
                    mAboutScreen.LeaveScreen();
                    break;
                case GameScreen.INSTRUC:
                    mInstrucScreen.LeaveScreen();
                    break;
            }
        }

        /// <summary>
        /// aRelSize is 1 for the smallest bold font of the family, 2 for the next and so on.
        /// </summary>
        public static SpriteFont GetArialBoldFont(int aRelSize) {
            return mFontList.GetFont(ARIAL_BOLD_FONTS[MathHelper.Clamp(aRelSize, 1, ARIAL_BOLD_FONTS.Length) - 1]);
        }

        public static SpriteFont GetConsolasBoldFont(int aRelSize) {
            return mFontList.GetFont(CONSOLAS_BOLD_FONTS[MathHelper.Clamp(aRelSize, 1, CONSOLAS_BOLD_FONTS.Length) - 1]);
        }
        #endregion Screens and menu

        #region Drawing and sound
        /// <summary>
        /// aText shortened from the end until it is at most aMaxWidth pixels wide in aFont.
        /// </summary>
        public static string SetPixelFit(string aText, SpriteFont aFont, int aMaxWidth) {
            string fit = aText;
            while (fit.Length > 0 && aFont.MeasureString(fit).X > aMaxWidth) {
                fit = fit.Substring(0, fit.Length - 1);
            }
            return fit;
        }

        /// <summary>
        /// The bare file name of aPath, without folder and extension: "./Content/Textures/white.xnb"
        /// gives "white".
        /// </summary>
        public static string StripFrontBack(string aPath) {
            return Path.GetFileNameWithoutExtension(aPath);
        }

        /// <summary>
        /// Draws aText three times, in the order given, so the last one lies on top.
        /// </summary>
        public static void TripleDraw(SpriteBatch aSpriteBatch, string aText, SpriteFont aFont,
                Vector2 aLoc1, Color aColor1, Vector2 aLoc2, Color aColor2, Vector2 aLoc3, Color aColor3) {
            aSpriteBatch.DrawString(aFont, aText, aLoc1, aColor1);
            aSpriteBatch.DrawString(aFont, aText, aLoc2, aColor2);
            aSpriteBatch.DrawString(aFont, aText, aLoc3, aColor3);
        }

        /// <summary>
        /// Plays aSound at aVolume only when aDisplay is set, so battles fought in the background
        /// stay silent. With aHumanOnly it plays only for a side a human player owns.
        /// </summary>
        public static void PlayProvisional(Player.SideColor aSide, bool aHumanOnly, SoundEffect aSound,
                float aVolume, bool aDisplay) {
            if (!aDisplay) {
                return;
            }
            if (aHumanOnly) {
                Player player = mAllList.GetPlayerFromSide(aSide);
                if (player == null || player.Owner != "h") {
                    return;
                }
            }
            aSound.Play(aVolume, 0.0f, 0.0f);
        }

        public static bool MouseStateChanged() {
            return mouseStateCurrent != mouseStatePrevious;
        }

        /// <summary>
        /// A click is the left button released after being pressed.
        /// </summary>
        public static bool MouseWasClicked() {
            return mouseStatePrevious.LeftButton == ButtonState.Pressed &&
                mouseStateCurrent.LeftButton == ButtonState.Released;
        }
        #endregion Drawing and sound
    }
}
