/*
 * Runs the main star-map screen of a turn-based game. It draws the map, stars, fleets, status and
 * help lines and one of four sidebars, turns mouse input into selections, moves, splits and
 * relocations, and drives each player's turn as a state machine over
 * Utility.mWorkingValues.TurnPhaseValue. PerformUpdates is called repeatedly and dispatches on the
 * phase; each handler does its work and sets the next phase, normally START, ORDERS_S, ORDERS,
 * MOVEMENT_S, MOVEMENT, TAKEOVER, BATTLE_S, BATTLE, FINISH and back to START, with IDLE while
 * another screen has control. Selection is shared state: the star index
 * Utility.mStList.CurIdxValue and the display fleet list's CurIdx, read by the click handlers, the
 * sidebars and Draw. mDisplayFleetList is rebuilt from Utility.mFleetList by CreateDisplayList
 * whenever fleets are added, split or merged or the view moves, and EnterScreen must run before
 * updates so curPlayer and the surfaces are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// Extends BaseScreen, which supplies the title layer (LoadUnder, DrawUnder), DrawSurfaces, the
    /// mSurfaces list, the logger and the default mouse-area logic that the overrides below call
    /// first.
    /// </summary>
    public class MainScreen : BaseScreen
    {
        public static string CLASS_NAME = typeof(MainScreen).Name;

        public const bool DEBUG_DRAW = false;
        /// <summary>
        /// Pick radius for stars, in map coordinates: HelpForNearest and MouseClickViewPort convert
        /// the mouse position with ScreenToMapPos before passing it to NearestStar.
        /// </summary>
        public const int MAX_STAR_DIST = 30;
        /// <summary>
        /// Pick radius for fleets, in screen pixels: FindNearestFleet is given the raw mouse
        /// position, unlike the star search.
        /// </summary>
        public const int MAX_FLEET_DIST = 12;

        /// <summary>
        /// Names of the four mouse surfaces; ClearExisting, NewMouseLoc and HandleMouseClick
        /// dispatch on these values, so each must stay distinct.
        /// </summary>
        public const string VIEWPORT_SURFACE = "viewportSurface";
        public const string SYSSIDE_SURFACE = "sysSurface";
        public const string FLEETSIDE_SURFACE = "fleetSurface";
        public const string MOVESIDE_SURFACE = "moveSurface";

        private SpriteFont mTitleFont;
        /// <summary>
        /// Status text is kept in two slots: mPriorityLine, drawn red, outranks mStatusLine, drawn
        /// black, and mDisplayStatus holds whichever one SetDisplayStatus chose to draw.
        /// </summary>
        private string mStatusLine;
        private string mPriorityLine;
        private string mDisplayStatus;
        private Vector2 mStatusLoc;
        private SpriteFont mStatusFont;
        private Color mStatusColor;
        private string mHelpLine1;
        private Vector2 mHelpLine1Loc;
        private SpriteFont mHelpLine1Font;
        private string mHelpLine2;
        private Vector2 mHelpLine2Loc;
        private SpriteFont mHelpLine2Font;

        private MoveSidebar mMoveSidebar;
        private IdentSysSidebar mIdentSysSidebar;
        private IdentFleetSidebar mIdentFleetSidebar;
        private DeftSidebar mDeftSidebar;

        public enum SidebarType { IDENT_SYS, IDENT_FLEET, MOVE, INVALID }
        /// <summary>
        /// Selects which sidebar Draw renders and CheckMouseInSidebar hit-tests; INVALID shows the
        /// default sidebar, which takes no mouse input.
        /// </summary>
        private SidebarType mSidebarType;
        /// <summary>
        /// Player whose turn is running; refreshed in EnterScreen, DoStartTurn and the ORDERS_S
        /// phase, and read by the movement, takeover, battle and star-selection code.
        /// </summary>
        private Player curPlayer;

        // Variables for the movement phase:
        private int mBattleIdx;

        /// <summary>
        /// True while a relocation target is being picked for the selected star; it changes how
        /// viewport clicks are resolved and is passed to the star drawing.
        /// </summary>
        private bool mRelocMode;
        /// <summary>
        /// Screen-side copy of the fleet list holding sprites and the selected index CurIdx;
        /// CreateDisplayList replaces it with a new instance.
        /// </summary>
        private MainDisplayFleetList mDisplayFleetList;
        /// <summary>
        /// Collects lines during animated movement; reset at MOVEMENT_S and written to the logger
        /// once movement ends.
        /// </summary>
        private StringLog mStringLog;

        /// <summary>
        /// Named surfaces returned by this screen's own hit tests; their rectangles sit far off
        /// screen at distinct points, and the handlers tell them apart by NameValue.
        /// </summary>
        private SurfaceItem mViewportSurface;
        private SurfaceItem mMoveSurface;
        private SurfaceItem mSysSurface;
        private SurfaceItem mFleetSurface;

        /// <summary>
        /// Builds fonts, layout positions, buttons and the four sidebars once; per-entry state such
        /// as curPlayer, the registered surfaces and the menu commands is set in EnterScreen.
        /// </summary>
        public MainScreen() : base()
        {
            mStatusLine = "";
            mStatusFont = Utility.GetConsolasBoldFont(1);

            mTitleFont = Utility.GetArialBoldFont(5);
            mPriorityLine = "";
            mDisplayStatus = "";
            mStatusColor = Color.Black;
            // The status line sits just above the viewport: its Y is the viewport top minus the
            // height of a sample string in the status font minus 5 pixels. Its X is recomputed in
            // SetDisplayStatus to center the text.
            mStatusLoc = new Vector2(Utility.mViewArea.X, 
                Utility.mViewArea.Y - mStatusFont.MeasureString("Statuy").Y - 5);

            mHelpLine1 = "";
            mHelpLine1Font = Utility.GetConsolasBoldFont(1);
            Vector2 size = mHelpLine1Font.MeasureString("Statuy");
            mHelpLine1Loc = new Vector2(Utility.mViewArea.X,
                Utility.mViewArea.Y + Utility.mViewHeight + 5);

            mHelpLine2 = "";
            mHelpLine2Font = Utility.GetConsolasBoldFont(1);
            mHelpLine2Loc = new Vector2(Utility.mViewArea.X,
                Utility.mViewArea.Y + Utility.mViewHeight + 10 + size.Y);

            mStringLog = new StringLog();

            // The four image buttons and two text buttons are handed to the move sidebar below;
            // they are created at the origin here.
            MyImageButton playerabackImageButton = new MyImageButton(Vector2.Zero, 
                Utility.mTextureList.GetTexture2D("PlayerABack"), "playerabackstrip.xml");
            MyImageButton playerbackImageButton = new MyImageButton(Vector2.Zero, 
                Utility.mTextureList.GetTexture2D("PlayerBack"), "playerbackstrip.xml");
            MyImageButton playeraforwImageButton = new MyImageButton(Vector2.Zero, 
                Utility.mTextureList.GetTexture2D("PlayerAForw"), "playeraforwstrip.xml");
            MyImageButton playerforwImageButton = new MyImageButton(Vector2.Zero, 
                Utility.mTextureList.GetTexture2D("PlayerForw"), "playerforwstrip.xml");
            MyButton cancelColonizeButton = new MyButton(Vector2.Zero, Utility.mTextureList.GetTexture2D(
                "black"), Utility.mTextureList.GetTexture2D("red"), Utility.mTextureList.GetTexture2D(
                "ltgray"), Utility.mFontList.GetFont("Consolas10Bold"), Color.Black, Color.Green, "Cancel");
            MyButton acceptColonizeButton = new MyButton(Vector2.Zero, Utility.mTextureList.GetTexture2D(
                "black"), Utility.mTextureList.GetTexture2D("red"), Utility.mTextureList.GetTexture2D(
                "ltgray"), Utility.mFontList.GetFont("Consolas10Bold"), Color.Black, Color.Green, "Accept");

            // The sidebar fills the strip right of the viewport with a 10-pixel margin on each
            // side: for a viewport at X = 10 with width 900 and a client width of 1260, x = 920
            // and width = 330.
            int x = Utility.mViewArea.X + Utility.mViewArea.Width + 10;
            int y = Utility.mViewArea.Y + 10;
            int width = ScreenDimensions.mClientWidth - x - 10;
            int height = Utility.mViewArea.Height - 20;
            Rectangle sidebarRect = new Rectangle(x, y, width, height);
            mRelocMode = false;
            mDisplayFleetList = new MainDisplayFleetList();

            mSidebarType = SidebarType.INVALID;
            
            SpriteFont font2 = Utility.mFontList.GetFont("Arial18Bold");
            SpriteFont font3 = Utility.mFontList.GetFont("Arial14Bold");
            int title_height = 50;
            Title title = new Title(mTitleFont, ScreenDimensions.mClientWidth, title_height, 
                "", Color.SkyBlue);
            LoadUnder(title, Utility.mTextureList.GetTexture2D("backbottom")); // must be loaded first

            mDeftSidebar = new DeftSidebar(Utility.mFontList.GetFont("Arial48Bold"), Color.Blue, sidebarRect);
            mIdentSysSidebar = new IdentSysSidebar(font2, font3, Color.Blue, Color.Black, sidebarRect,
                curPlayer, null, false);
            mIdentFleetSidebar = new IdentFleetSidebar(font2, font3, Color.Blue, Color.Black, sidebarRect);
            mMoveSidebar = new MoveSidebar(new Fleet(), playerabackImageButton, playerbackImageButton,
                playerforwImageButton, playeraforwImageButton, cancelColonizeButton, acceptColonizeButton,
                font2, font3, Color.Blue, sidebarRect);

            mViewportSurface = new SurfaceItem(VIEWPORT_SURFACE, new Rectangle(-1000, -1000, 1, 1));
            mMoveSurface = new SurfaceItem(MOVESIDE_SURFACE, new Rectangle(-1002, -1002, 1, 1));
            mSysSurface = new SurfaceItem(SYSSIDE_SURFACE, new Rectangle(-1004, -1004, 1, 1));
            mFleetSurface = new SurfaceItem(FLEETSIDE_SURFACE, new Rectangle(-1006, -1006, 1, 1));
        }

        /// <summary>
        /// Resets selection and mouse state, rebuilds fleet and star sprites, re-registers the four
        /// surfaces and enables menu commands by scenario complexity. It does not change the turn
        /// phase, so PerformUpdates continues from whatever phase is stored.
        /// </summary>
        public void EnterScreen()
        {
            logger.Info(CLASS_NAME + ".EnterScreen: start");
            mPriorityLine = "";
            // A loaded game may resume in any phase, so the player is taken from the live game here too.
            curPlayer = Utility.mAllList.GetCurPlayer();
            CreateDisplayList(Utility.mFleetList);
            Utility.mStList.GenerateSprites();
            Utility.mStList.CurIdxValue = -1;
            // CreateDisplayList copies the fleet list's CurIdx; clearing right after it drops any
            // selection carried over.
            mDisplayFleetList.ClearFleetSelect();
            mRelocMode = false;
            mSidebarType = SidebarType.INVALID;
            // Mouse tracking is reset so no hover area from the previous screen carries over.
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;

            // Clearing before adding keeps repeated entries from registering the surfaces twice.
            mSurfaces.Clear();
            mSurfaces.Add(mViewportSurface);
            mSurfaces.Add(mMoveSurface);
            mSurfaces.Add(mSysSurface);
            mSurfaces.Add(mFleetSurface);

            Scenario scen = Utility.mScenarioList.GetCurScenario();

            // Each branch passes fifteen command names, padded with null: Advanced enables the
            // full set including technology, ship design and the four org commands; Intermediate
            // drops the org commands; any other level keeps only the basic commands, plus
            // prodmessages when the debug view is on.
            switch (scen.Parameters.Complexity)
            {
                case ScenParam.ComplexityLevel.Advanced:
                    {
                        Utility.OnlyActiveCommands(Globals.CreateStringList("newscen", "load", "exit",
                        "alliance", "save", "messages", "prodmessages", "endturn", "technology",
                        "shipdesign", "orgbalance", "orggrow", "orgproduction", "orgresearch", null),
                        Utility.mAllowDebugView);
                        break;
                    }
                case ScenParam.ComplexityLevel.Intermediate:
                    {
                        Utility.OnlyActiveCommands(Globals.CreateStringList("newscen", "load", "exit",
                        "alliance", "save", "messages", "prodmessages", "endturn", "technology",
                        "shipdesign", null, null, null, null, null),
                        Utility.mAllowDebugView);
                        break;
                    }
                default:
                    {
                        if (Utility.mDebugView)
                        {
                            Utility.OnlyActiveCommands(Globals.CreateStringList("newscen", "load", "exit",
                            "alliance", "save", "messages", "prodmessages", "endturn", null, null,
                            null, null, null, null, null),
                            Utility.mAllowDebugView);
                        }
                        else
                        {
                            Utility.OnlyActiveCommands(Globals.CreateStringList("newscen", "load", "exit",
                            "alliance", "save", "messages", "endturn", null, null,
                            null, null, null, null, null, null),
                            Utility.mAllowDebugView);
                        }
                        break;
                    }
            }
        }

        public void SetHelpLine1(string aValue)
        {
            mHelpLine1 = aValue;
        }

        public void SetHelpLine2(string aValue)
        {
            mHelpLine2 = aValue;
        }

        /// <summary>
        /// Updates one or both status slots and picks what to draw. For each argument, null or an
        /// empty string leaves that slot unchanged, the literal "clear" empties it, and any other
        /// text replaces it. A non-empty priority line wins and is drawn red; otherwise the normal
        /// line is drawn black; otherwise nothing is shown. For example ErrorBeep passes ("",
        /// message), which shows the message in red while keeping the normal line, and the next
        /// HandleMouseClick passes ("", "clear"), which drops back to the black normal line.
        /// </summary>
        public void SetDisplayStatus(string aNormal, string aPriority)
        {
            if (aNormal != null)
            {
                if (aNormal == "clear")
                {
                    mStatusLine = "";
                }
                else if (aNormal.Length > 0)
                {
                    mStatusLine = aNormal;
                }
            }

            if (aPriority != null)
            {
                if (aPriority == "clear")
                {
                    mPriorityLine = "";
                }
                else if (aPriority.Length > 0)
                {
                    mPriorityLine = aPriority;
                }
            }

            if (mPriorityLine != null && mPriorityLine.Length > 0)
            {
                mDisplayStatus = mPriorityLine;
                mStatusColor = Color.Red;
            }
            else if (mStatusLine != null && mStatusLine.Length > 0)
            {
                mDisplayStatus = mStatusLine;
                mStatusColor = Color.Black;
            }
            else
            {
                // The color is left as it was; with empty text it has no visible effect.
                mDisplayStatus = "";
            }

            // Centers the text across mViewWidth measured from X = 0: with mViewWidth = 800 and
            // text 200 pixels wide, X = 300.
            mStatusLoc.X = (Utility.mViewWidth - mStatusFont.MeasureString(mDisplayStatus).X) / 2f;
        }

        /// <summary>
        /// Plays the error sound and shows aMessage as the red priority status until a later call
        /// clears it.
        /// </summary>
        public void ErrorBeep(string aMessage)
        {
            Utility.mErrorSound.Play();
            SetDisplayStatus("", aMessage);
        }

        /// <summary>
        /// Shows the round, player name and phase as the normal status line and clears any priority
        /// message, so each phase change hides an earlier error.
        /// </summary>
        public void TurnPhaseStatus()
        {
            Player player = Utility.mAllList.GetCurPlayer();
            SetDisplayStatus("Turn " + Utility.mWorkingValues.CurrentRound + " --- " + player.Name + " "
                + Utility.mWorkingValues.TurnPhaseValue, "clear");
        }


        /// <summary>
        /// Switches off three of the menu commands that EnterScreen enabled; the other commands
        /// stay as they were.
        /// </summary>
        public void LeaveScreen()
        {
            Utility.mMenuBar.MakeCommandActive("alliance", false);
            Utility.mMenuBar.MakeCommandActive("save", false);
            Utility.mMenuBar.MakeCommandActive("messages", false);
        }

        /// <summary>
        /// Advances the turn by one step per call. The _S phases do one-time setup and move on to
        /// their working phase; MOVEMENT and BATTLE may take many calls before they set the next
        /// phase; ORDERS and IDLE do nothing, waiting for EndTurn or another screen to change the
        /// phase.
        /// </summary>
        public void PerformUpdates(GameTime gameTime)
        {
            logger.Trace(CLASS_NAME + ".PerformUpdates: start, TurnPhaseValue=" + Utility.mWorkingValues.TurnPhaseValue);
            switch (Utility.mWorkingValues.TurnPhaseValue)
            {
                case WorkingValues.TurnPhase.BATTLE_S:
                    logger.Info(CLASS_NAME + ".PerformUpdates: Doing BATTLE_S");
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE;
                    TurnPhaseStatus();
                    SetHelpLine1("");
                    SetHelpLine2("");
                    // Battle scanning restarts from the first star each turn.
                    mBattleIdx = 0;
                    break;
                case WorkingValues.TurnPhase.BATTLE:
                    CheckBattle(gameTime);
                    break;
                case WorkingValues.TurnPhase.FINISH:
                    DoFinishTurn();
                    break;
                case WorkingValues.TurnPhase.MOVEMENT_S:
                    {
                        SetHelpLine1("");
                        SetHelpLine2("");
                        // Check if anything moved, play sound if not:
                        int cnt = 0;
                        // A fleet counts as moving when its display position differs from its
                        // destination; mHyper1 plays once if at least one does, however many there
                        // are.
                        for (int i = 0; i < mDisplayFleetList.GetCount(); i++)
                        {
                            MainDisplayFleet df = mDisplayFleetList.GetItem(i);
                            if (df.CurrentPos != df.DestPos)
                            {
                                cnt++;
                            }
                        }
                        if (cnt > 0)
                        {
                            Utility.mHyper1.Play();
                        }

                        // Both message lists are emptied before movement, so takeover and battle
                        // messages added later in the turn start from a clean list.
                        curPlayer.MessageL.Clear();
                        curPlayer.ProdMessageL.Clear();
                        if (curPlayer.Owner == "h")
                        {
                            Utility.mStList.ClearMessages();
                        }
                        // Runs for the side whose turn it is, before any of its fleets move.
                        Utility.mStList.FinishColonize(curPlayer.Side);
                        logger.Info("PerformUpdates: MOVEMENT_S: Side=" + curPlayer.Side);
                        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT;
                        TurnPhaseStatus();
                        mStringLog.Reset();
                        break;
                    }
                case WorkingValues.TurnPhase.MOVEMENT:
                    PerformMoveUpdate(gameTime);
                    break;
                case WorkingValues.TurnPhase.ORDERS_S:
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS;
                    // curPlayer is refreshed here, in DoStartTurn and in EnterScreen. The movement, takeover and
                    // battle phases all act for this player's side.
                    curPlayer = Utility.mAllList.GetCurPlayer();
                    TurnPhaseStatus();
                    SetHelpLine1("");
                    SetHelpLine2("");
                    // A player whose Owner is not "h" issues orders and goes straight to
                    // MOVEMENT_S in this same update; for "h" the phase stays ORDERS until
                    // EndTurn.
                    if (curPlayer.Owner != "h")
                    {
                        curPlayer.IssueOrders();
                        // The display list is rebuilt from the fleet list after orders are issued,
                        // before movement reads it.
                        CreateDisplayList(Utility.mFleetList);
                        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT_S;
                    }
                    break;
                case WorkingValues.TurnPhase.START:
                    DoStartTurn();
                    break;
                case WorkingValues.TurnPhase.TAKEOVER:
                    DoTakeovers();
                    break;
                case WorkingValues.TurnPhase.ORDERS:
                case WorkingValues.TurnPhase.IDLE:
                    break;
                default:
                    logger.Error(CLASS_NAME + ".EnterScreen: Unknown case '"
                        + Utility.mWorkingValues.TurnPhaseValue + "'");
                    break;
            }
        }


        /// <summary>
        /// Runs the start of a player's turn in order: victory check, scenario events, elimination
        /// check, production, research, fleet status update, scanner range, then either the message
        /// screen or ORDERS_S. Systems are counted before the victory check and again after events,
        /// because events are handed the star, fleet and alliance lists and can alter what the
        /// elimination test reads.
        /// </summary>
        public void DoStartTurn()
        {
            int curRound = Utility.mWorkingValues.CurrentRound;
            Alliance curAlliance = Utility.mAllList.GetCurAlliance();
            Scenario curScenario = Utility.mScenarioList.GetCurScenario();
            int totTechPoints = 0;

            // curPlayer is taken from the current alliance here, while the other phases use
            // mAllList.GetCurPlayer().
            curPlayer = curAlliance.GetCurPlayer();
            Player.SideColor curSide = curPlayer.Side;
            Utility.mStList.CurIdxValue = -1;
            mDisplayFleetList.ClearFleetSelect();
            mRelocMode = false;

            logger.Info(CLASS_NAME + ".DoStartTurn:1: curRound=" + curRound + ", curSide=" + curSide);

            Utility.mAllList.CountPlayerSystems();
            Utility.mAllList.Logit(NLog.LogLevel.Debug, "", "DoStartTurn: allList after count:", IdLibrary.LogDocDepth.FULL);
            // On victory the screen is left at once and the rest of the turn, production included,
            // does not run.
            if (VictoryAchieved(curScenario))
            {
                logger.Info(CLASS_NAME + ".DoStartTurn: end game condition has occured");
                Utility.LeaveCurrentScreen();
                Utility.mCurrentScreen = Utility.GameScreen.VICTORY;
                Utility.mCurrentArea = null;
                Utility.mCurrentX = -1;
                Utility.mCurrentY = -1;
                Utility.mAllianceScreen.EnterScreen();
                return;
            }
                        
            DoEvents(curPlayer, curRound);
            Utility.mAllList.CountPlayerSystems();
            Utility.mAllList.DetermineHumanMember();

            // Check if no planets and player already eliminated:
            if (curPlayer.SysOwned < 1 && curPlayer.CurShips < 1)
            {
                // Eliminated player
                logger.Info(CLASS_NAME + ".DoStartTurn: Skipping player '" + curPlayer.Name + " - no planets");
                // Reached when the player has no system and no ship; messages are dropped and the
                // phase goes straight to FINISH, so production and orders are skipped and the next
                // update moves on to the next player.
                curPlayer.MessageL.Clear();
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.FINISH;
                return;
            }

            // Production fills totTechPoints for the research step below.
            DoProduction(curPlayer, out totTechPoints);

            // Basic scenarios skip research. Otherwise ResearchCurrentProject is called with all
            // tech points, then up to twice more with 0, stopping at the first null; each non-null
            // result names a finished project. If the first two calls return A and B and the third
            // returns null, the message reads "*** A, B Researched ***".
            if (curScenario.Parameters.Complexity != ScenParam.ComplexityLevel.Basic)
            {
                String techs = null;
                curPlayer.ProdMessageL.Add("");
                String tech1 = curPlayer.ResearchCurrentProject(totTechPoints);
                if (tech1 != null)
                {
                    techs = tech1;
                    tech1 = curPlayer.ResearchCurrentProject(0);
                    if (tech1 != null)
                    {
                        techs = techs + ", " + tech1;
                        tech1 = curPlayer.ResearchCurrentProject(0);
                        if (tech1 != null)
                        {
                            techs = techs + ", " + tech1;
                        }
                    }
                }

                if (techs != null)
                {
                    // Inserted in reverse order, so the research line ends up first with a blank
                    // line after it.
                    curPlayer.MessageL.Insert(0, "");
                    curPlayer.MessageL.Insert(0, "*** " + techs + " Researched ***");
                }
            }
            DoUpdateFleets();

            // Scanner range, radius 180, is computed for the "h" side in both branches: the
            // current player's side when its Owner is "h", otherwise the side from GetHumanSide.
            if (curPlayer.Owner == "h")
            {
                Utility.mStList.DetermineIfInScannerRange(curPlayer.Side, Utility.mFleetList, 180);
            }
            else
            {
                Player.SideColor humanSide = Utility.mAllList.GetHumanSide();
                Utility.mStList.DetermineIfInScannerRange(humanSide, Utility.mFleetList, 180);
            }

            // When an "h" player has messages, the message screen takes over with the phase at
            // IDLE and is handed ORDERS_S as the phase to resume; otherwise orders start on the
            // next update.
            if (curPlayer.MessageL.Count > 0 && curPlayer.Owner == "h")
            {
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.IDLE;
                Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
                Utility.mMessageScreen.EnterScreen(curPlayer.MessageL,
                    WorkingValues.TurnPhase.ORDERS_S);
            }
            else
            {
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
            }
        }

        /// <summary>
        /// Returns true when the game should end. It checks, in order, the special condition for a
        /// scenario whose title contains "Applied Economics", the round limit, then whether fewer
        /// than two alliances are still active. The first two paths recount systems before
        /// returning; the last relies on the count DoStartTurn made just before calling.
        /// </summary>
        private bool VictoryAchieved(Scenario scen)
        {
            // Special Conditions
            if (scen.Parameters.Title.Contains("Applied Economics"))
            {
                // Ends the game if no star named HOME exists or if it is owned by any side but
                // WHITE.
                StarItem item = Utility.mStList.GetName("HOME");
                if (item == null || item.Owner != Player.SideColor.WHITE)
                {
                    // End the game, clear Colonize flag - so no H-W score
                    for (int i = 0; i < Utility.mStList.GetCount(); i++)
                    {
                        // Every star is set to GRAY, so no star keeps a side's ownership for the
                        // recount.
                        Utility.mStList.GetItem(i).Owner = Player.SideColor.GRAY;
                    }
                    Utility.mAllList.CountPlayerSystems();
                    return true;
                }
            }

            // Standard End Game Conditions
            int effRound = scen.GetEffectiveRound(scen.Parameters.EndRound);
            // The game plays through the effective end round and ends once CurrentRound exceeds
            // it: with an effective end round of 20, round 20 still plays and round 21 ends it.
            if (Utility.mWorkingValues.CurrentRound > effRound)
            {
                // End Game due to rounds expired
                Utility.mAllList.CountPlayerSystems();
                return true;
            }

            // An alliance is active with any system, ship or incoming ship. With three alliances
            // of which two have none, activeCnt is 1 and the game ends; with none active it ends
            // too.
            int activeCnt = 0;
            for (int i = 0; i < Utility.mAllList.GetCount(); i++)
            {
                Alliance a = Utility.mAllList.GetItem(i);
                if (a.SysOwned > 0 || a.CurShips > 0 || a.ComingShips > 0)
                {
                    activeCnt++;
                }
            }
            return activeCnt < 2;
        }

        /// <summary>
        /// Applies each scenario event whose effective round equals the current round, whose side
        /// is the current player's side and which has not completed yet. Event text is inserted at
        /// the front of the player's messages, so of two firing events the later one in the list
        /// appears first.
        /// </summary>
        private void DoEvents(Player curPlayer, int curRound)
        {
            // Do progessive events here, if any exist
            Scenario scen = Utility.mScenarioList.GetCurScenario();
            EventList eventList = scen.EventListValue;
            Player.SideColor curSide = curPlayer.Side;

            for (int i = 0; i < eventList.GetCount(); i++)
            {
                EventItem eventItem = eventList.GetItem(i);
                int effRound = scen.GetEffectiveRound(eventItem.ERound);
                if (effRound == curRound && eventItem.ESide == curSide
                    && !eventItem.ECompleted)
                {
                    logger.Info(CLASS_NAME + ".DoEvents: event: " + eventItem.ToString());

                    if (eventItem.Text.Length > 0)
                    {
                        curPlayer.MessageL.Insert(0, eventItem.Text);
                    }

                    switch (eventItem.EType)
                    {
                        case EventItem.EVENTTYPE.ADDFLEETS:
                            {
                                eventItem.AddFleets(Utility.mAllList, Utility.mFleetList, Utility.mStList, false);
                                break;
                            }
                        case EventItem.EVENTTYPE.ADDFLEETSNEARBY:
                            {
                                eventItem.AddFleets(Utility.mAllList, Utility.mFleetList, Utility.mStList, true);
                                break;
                            }
                        case EventItem.EVENTTYPE.CHANGEPLAYER:
                            {
                                eventItem.ChangePlayer(Utility.mAllList);
                                break;
                            }
                        case EventItem.EVENTTYPE.CHANGETECH:
                            {
                                eventItem.ChangeTech(Utility.mAllList);
                                break;
                            }
                        case EventItem.EVENTTYPE.LEADERDIED:
                            {
                                eventItem.LeaderDied(Utility.mAllList, curPlayer);
                                break;
                            }
                        case EventItem.EVENTTYPE.REVOLT:
                            {
                                eventItem.Revolt(Utility.mAllList, Utility.mStList, Utility.mFleetList);
                                break;
                            }
                    }
                    // Marked completed even for types the switch does not handle, so an event
                    // fires at most once.
                    eventItem.ECompleted = true;
                }
            }
        }

        /// <summary>
        /// Clears pending relocations, cancels standing relocations whose target no longer shares
        /// the source's owner, and runs production on each star of aCurPlayer's side with Pop of at
        /// least 1, summing tech points into totTecPoints. Stars with Pop below 1 produce nothing
        /// and add no message.
        /// </summary>
        private void DoProduction(Player aCurPlayer, out int totTecPoints)
        {
            Player.SideColor curSide = aCurPlayer.Side;
            int curTecPoints;
            int iStar;
            totTecPoints = 0;
            string message = "";

            logger.Info(CLASS_NAME + ".DoProduction:1: curSide=" + curSide);

            for (iStar = 0; iStar < Utility.mStList.GetCount(); iStar++)
            {
                StarItem star = Utility.mStList.GetItem(iStar);
                // TempRelocTo is reset on every star, not only on the current side's stars.
                star.TempRelocTo = null;
                if (star.RelocTo != null)
                {
                    // Check for enemy
                    StarItem star2 = star.RelocTo;
                    // A relocation whose target star now has a different owner than the source is
                    // cancelled.
                    if (star2.Owner != star.Owner)
                    {
                        star.RelocTo = null;
                    }
                }
                if (star.Owner == curSide && star.Pop >= 1)
                {
                    star.DoProduction(curSide, out curTecPoints, out message, aCurPlayer.TechnologiesValue);
                    // Messages go to the curPlayer field, which DoStartTurn sets to the same
                    // player it passes in.
                    curPlayer.ProdMessageL.Add(message);
                    totTecPoints = totTecPoints + curTecPoints;
                }
            }
            // Sorted once all stars are added, so the blank entry DoStartTurn adds afterward comes
            // after the sorted lines.
            curPlayer.ProdMessageL.Sort();
            logger.Info("MainScreen.DoProduction: curSide=" + curSide + ", totTecPoints=" + totTecPoints);
        }

        /// <summary>
        /// Updates fleet status, logs the fleet list and rebuilds the display list from it, so the
        /// map shows the updated fleets at turn start.
        /// </summary>
        public void DoUpdateFleets()
        {
            Utility.mFleetList.UpdateStatus();
            for (int i = 0; i < Utility.mFleetList.GetCount(); i++)
            {
                Fleet f = Utility.mFleetList.GetItem(i);
            }
            Utility.mFleetList.Logit(NLog.LogLevel.Debug, "", "DoUpdateFleets:", IdLibrary.LogDocDepth.MODERATE);

            CreateDisplayList(Utility.mFleetList);

            logger.Debug("");
            mDisplayFleetList.Logit(NLog.LogLevel.Debug, "", "DoUpdateFleets:", IdLibrary.LogDocDepth.MODERATE);
        }

        /// <summary>
        /// Ends the orders phase for the current player: clears the sidebar and selections and sets
        /// MOVEMENT_S, which PerformUpdates acts on at its next call.
        /// </summary>
        public void EndTurn()
        {
            int curRound = Utility.mWorkingValues.CurrentRound;

            logger.Info("");
            logger.Info(CLASS_NAME + ".EndTurn:1: curRound=" + curRound + ", curPlayer=" + curPlayer.Name);

            Utility.mMainScreen.SetSidebarType(SidebarType.INVALID);
            mDisplayFleetList.ClearFleetSelect();
            Utility.mStList.CurIdxValue = -1;

            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT_S;
        }


        /// <summary>
        /// Moves to the next player; NextPlayer returning true marks a wrap past the last player,
        /// which starts a new round. The next update then runs DoStartTurn for the new player.
        /// </summary>
        private void DoFinishTurn()
        {
            if (Utility.mAllList.NextPlayer())
            {
                // Must have hit the end of the list
                Utility.mWorkingValues.CurrentRound = Utility.mWorkingValues.CurrentRound + 1;
            }
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
        }

        /// <summary>
        /// Called every update during MOVEMENT; the display list advances the fleets of curPlayer's
        /// side and reports whether any are still moving. When none are, the log is flushed, fleets
        /// that can be combined are merged, the display list is rebuilt to match and the phase
        /// moves to TAKEOVER.
        /// </summary>
        public void PerformMoveUpdate(GameTime gameTime)
        {
            bool movementActive = mDisplayFleetList.PerformMoveUpdate(gameTime, curPlayer.Side, mStringLog);

            if (!movementActive)
            {
                mStringLog.Write(logger);
                Utility.mFleetList.MergeSimiliarFleets();
                CreateDisplayList(Utility.mFleetList);
                Utility.mFleetList.Logit(NLog.LogLevel.Debug, "",
                    "PerformMoveUpdate:After " + curPlayer.Side + " move:", IdLibrary.LogDocDepth.MODERATE);
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.TAKEOVER;
            }
        }

        /// <summary>
        /// Handles one conquerable or contested star per call during BATTLE. It scans stars from
        /// mBattleIdx for the first one not owned by curPlayer's side where FindFleetAtLoc finds a
        /// fleet of that side. With no enemy fleet there the star is conquered on the spot; with
        /// one, a battle is fought, in the background when neither player's Owner is "h", otherwise
        /// on the battle screen. Once the scan passes the last star the phase moves to FINISH.
        /// </summary>
        private void CheckBattle(GameTime gameTime)
        {
            int i;
            Fleet gameFleet = null;
            Fleet eFleet;
            StarItem star = null;
            logger.Info("CheckBattle:1: mBattleIdx =" + mBattleIdx);
            for (i = mBattleIdx; i < Utility.mStList.GetCount(); i++)
            {
                star = Utility.mStList.GetItem(i);
                if (star.Owner != curPlayer.Side)
                {
                    // in their space, is there a conflict?
                    gameFleet = Utility.mFleetList.FindFleetAtLoc(star.X, star.Y, curPlayer.Side, false);
                    if (gameFleet != null)
                        break;
                }
            }
            // mBattleIdx keeps the index of the star just found, not the one after it, so the next
            // call checks this star again; after a conquest it is passed over only if its owner
            // now equals curPlayer's side.
            mBattleIdx = i;

            // Also reached with an empty star list, where star stays null and the method ends
            // here.
            if (i >= Utility.mStList.GetCount())
            {
                logger.Info(CLASS_NAME + ".CheckBattle: finished all systems");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.FINISH;
                return;
            }
            // Check for extra fleet, if it exists then battle the combined fleetlist
            eFleet = Utility.mFleetList.FindEnemyFleetAtLoc(star.X, star.Y, curPlayer.Side);
            if (eFleet == null)
            {
                // GetCasualties is called with true here and with false in DoTakeovers.
                int casualties = star.GetCasualties(gameFleet.Side, true);
                // In Advanced scenarios a captured star that still has population is marked as
                // colonizing.
                if (Utility.CurScenarioComplexity() == ScenParam.ComplexityLevel.Advanced)
                {
                    if (star.Pop > 0)
                    {
                        star.IsColonizing = true;
                    }
                }
                String message = curPlayer.Name + " conquered " + star.StarName
                    + " (" + casualties + " Pop lost)";
                Player playerWin = Utility.mAllList.GetPlayerFromSide(gameFleet.Side);
                playerWin.MessageL.Add(message);
                // The losing player is looked up from star.Owner before ChangeOwner runs. After
                // ChangeOwner the message would go to the winner twice. An unowned star has no
                // player to tell.
                if (star.Owner != Player.SideColor.INVALID)
                {
                    Player playerLose = Utility.mAllList.GetPlayerFromSide(star.Owner);
                    playerLose.MessageL.Add(message);
                }
                star.ChangeOwner(gameFleet.Side, casualties);
                logger.Info(CLASS_NAME + ".CheckBattle: " + message);
            }
            else
            {
                logger.Info(CLASS_NAME + ".CheckBattle: Fight a battle at " + star.StarName);
                Player gamePlayer = Utility.mAllList.GetPlayerFromSide(gameFleet.Side);
                Player otherPlayer = Utility.mAllList.GetPlayerFromSide(eFleet.Side);
                // Two non-"h" players fight in the background and the phase stays BATTLE, so the
                // next update rescans from the same star.
                if (gamePlayer.Owner != "h" && otherPlayer.Owner != "h")
                {
                    Utility.mBattleScreen.BackgroundBattle(gameTime, gameFleet, eFleet, star);
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE;
                    return;
                }
                // Otherwise the battle screen takes over; the phase is left at BATTLE, so when
                // control returns, CheckBattle resumes at mBattleIdx.
                Utility.mCurrentScreen = Utility.GameScreen.BATTLE;
                Utility.mCurrentArea = null;
                Utility.mCurrentX = -1;
                Utility.mCurrentY = -1;
                Utility.mBattleScreen.EnterScreen(gameFleet, eFleet, star, true);
            }
        }

        /// <summary>
        /// Runs once after movement: each star not owned by curPlayer's side that holds a fleet of
        /// that side and no enemy fleet changes owner, and both the taker and the former owner, if
        /// any, get a message. Stars that also hold an enemy fleet are left for the battle phase,
        /// which BATTLE_S starts next.
        /// </summary>
        private void DoTakeovers()
        {
            int curRound = Utility.mWorkingValues.CurrentRound;
            List<string> takeOverMsgL = new List<string>();
            TurnPhaseStatus();
            SetHelpLine1("");
            SetHelpLine2("");
            string curPlayerStr = "null";
            if (curPlayer != null)
                curPlayerStr = curPlayer.Name + " (" + curPlayer.Side + ")";
            logger.Info("DoTakeovers:1: curPlayer =" + curPlayerStr);
            // With no current player the method returns after logging, leaving the phase at
            // TAKEOVER.
            if (curPlayer == null)
            {
                return;
            }
            int i;
            for (i = 0; i < Utility.mStList.GetCount(); i++)
            {
                StarItem star = Utility.mStList.GetItem(i);
                if (star.Owner != curPlayer.Side)
                {
                    Fleet gameFleet = Utility.mFleetList.FindFleetAtLoc
                        (star.X, star.Y, curPlayer.Side, false);
                    if (gameFleet != null)
                    {
                        Fleet eFleet = Utility.mFleetList.FindEnemyFleetAtLoc
                            (star.X, star.Y, curPlayer.Side);
                        if (eFleet == null)
                        {
                            int casualties = star.GetCasualties(gameFleet.Side, false);
                            String message = curPlayer.Name + " takes over " + star.StarName
                                + " (" + casualties + " Pop lost)";
                            curPlayer.MessageL.Add(message);
                            if (Utility.CurScenarioComplexity() == ScenParam.ComplexityLevel.Advanced)
                            {
                                if (star.Pop > 0)
                                {
                                    star.IsColonizing = true;
                                }
                            }
                            // The former owner is looked up before ChangeOwner, as in CheckBattle.
                            if (star.Owner != Player.SideColor.INVALID)
                            {
                                Player message2 = Utility.mAllList.GetPlayerFromSide(star.Owner);
                                message2.MessageL.Add(message);
                            }
                            logger.Info("DoTakeovers: " + message);
                            star.ChangeOwner(gameFleet.Side, casualties);
                        }
                    }
                }
            }
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE_S;
            // Mouse tracking is reset so the next mouse update starts with no current area.
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
        }


        /// <summary>
        /// Finds the surface under the mouse in priority order: base screen items, then the
        /// viewport, then the active sidebar. The first hit wins and newX and newY come from that
        /// check; with no hit both are -1.
        /// </summary>
        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem stdItem = base.GetMouseArea(aMouseState, out newX, out newY);
            if (stdItem != null)
            {
                return stdItem;
            }

            // Reads Utility.mouseStateCurrent rather than aMouseState.
            SurfaceItem viewportItem = Utility.mMainScreen.GetViewPortArea(out newX, out newY);
            if (viewportItem != null)
            {
                return viewportItem;
            }

            SurfaceItem sidebarItem = CheckMouseInSidebar(aMouseState, out newX, out newY);
            if (sidebarItem != null)
            {
                return sidebarItem;
            }
            // No mouse event match, return invalid values:
            newX = -1;
            newY = -1;
            return null;
        }

        /// <summary>
        /// The move and system sidebars signal a miss with newX = -1. The fleet sidebar is returned
        /// whenever it is showing, with coordinates -1, and the default sidebar never takes the
        /// mouse.
        /// </summary>
        private SurfaceItem CheckMouseInSidebar(MouseState aMouseState, out int newX, out int newY)
        {
            switch (mSidebarType)
            {
                case SidebarType.MOVE:
                    {
                        mMoveSidebar.GetMouseArea(aMouseState, out newX, out newY);
                        if (newX == -1)
                        {
                            return null;
                        }
                        return mMoveSurface;
                    }
                case SidebarType.IDENT_SYS:
                    {
                        mIdentSysSidebar.GetMouseArea(aMouseState, out newX, out newY);
                        if (newX == -1)
                        {
                            return null;
                        }
                        return mSysSurface;
                    }
                case SidebarType.IDENT_FLEET:
                    {
                        newX = -1;
                        newY = -1;
                        return mFleetSurface;
                    }
                default:
                    {
                        newX = -1;
                        newY = -1;
                        return null;
                    }
            }
        }

        /// <summary>
        /// Clears hover feedback on the area the mouse is leaving. Only areas whose derived type is
        /// PlanetItem, UnitItem or SurfaceItem are forwarded by name, and the viewport needs no
        /// clearing.
        /// </summary>
        public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }

            base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);

            // the only thing that needs clearing is the fleet icons
            // nothing else in the player space gives immediate feedback.
            if (aCurrentArea.GetDerivedType() == "PlanetItem"
                || aCurrentArea.GetDerivedType() == "UnitItem"
                || aCurrentArea.GetDerivedType() == "SurfaceItem")
            {
                switch (aCurrentArea.NameValue)
                {
                    case VIEWPORT_SURFACE:
                        break;
                    case MOVESIDE_SURFACE:
                        mMoveSidebar.ClearExisting(aCurrentX, aCurrentY);
                        break;
                    case SYSSIDE_SURFACE:
                        mIdentSysSidebar.ClearExisting(aCurrentX, aCurrentY);
                        break;
                    case FLEETSIDE_SURFACE:
                        mIdentFleetSidebar.ClearExisting(aCurrentX, aCurrentY);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards the new mouse position on an area: over the viewport the help lines are
        /// refreshed for the nearest star and fleet, and over a sidebar surface that sidebar gets
        /// the position.
        /// </summary>
        public override void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }

            // update information no matter what.
            base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);


            // normal processing
            switch (aCurrentArea.NameValue)
            {
                case VIEWPORT_SURFACE:
                    HelpForNearest(aCurrentX, aCurrentY);
                    break;
                case MOVESIDE_SURFACE:
                    mMoveSidebar.NewMouseLoc(aCurrentX, aCurrentY);
                    break;
                case SYSSIDE_SURFACE:
                    mIdentSysSidebar.NewMouseLoc(aCurrentX, aCurrentY);
                    break;
                case FLEETSIDE_SURFACE:
                    mIdentFleetSidebar.NewMouseLoc(aCurrentX, aCurrentY);
                    break;
                default:
                    break;
            }
        }

        public void HelpForNearest(int aCurrentX, int aCurrentY)
        {
            int curPos, nearFleetIdx;
            IntPoint mapPos = Utility.ScreenToMapPos(new Vector2(aCurrentX, aCurrentY));

            nearFleetIdx = mDisplayFleetList.FindNearestFleet(aCurrentX, aCurrentY, MAX_FLEET_DIST);
            curPos = Utility.mStList.NearestStar(mapPos.X, mapPos.Y, MAX_STAR_DIST);
            if (curPos != -1)
            {
                StarItem star = Utility.mStList.GetItem(curPos);
                String owner = "None";
                Player aPlayer;
                // Owner reads "None" for an unowned star and "Unknown" when no player has the
                // owning side.
                if (star.Owner != Player.SideColor.INVALID)
                {
                    aPlayer = Utility.mAllList.GetPlayerFromSide(star.Owner);
                    if (aPlayer == null)
                    {
                        owner = "Unknown";
                    }
                    else
                    {
                        owner = aPlayer.Name;
                    }
                }
                string helpMsg;
                if (star.IsExploredBy(Utility.mAllList.GetCurAlliance().AllNum) || Utility.mDebugView)
                {
                    helpMsg = "Star:" + star.StarName + " (Pop " + star.Pop + "), Owner:" + owner;
                    string lastMsg;
                    Player aPlayer2 = Utility.mAllList.GetCurPlayer();
                    if (aPlayer2 != null)
                    {
                        lastMsg = star.GetLastMessage(Utility.mAllList.GetCurPlayer().Side);
                    }
                    else
                    {
                        lastMsg = null;
                    }
                    if (lastMsg != null)
                    {
                        helpMsg = helpMsg + " - " + lastMsg;
                    }
                }
                else
                {
                    // Unexplored stars show only their name and color.
                    helpMsg = "Star:" + star.StarName + " (" + star.StarColorValue.ToString() + ")";
                }
                SetHelpLine1(helpMsg);
            }
            else
            {
                SetHelpLine1("");
            }

            if (nearFleetIdx != -1)
            {
                MainDisplayFleet fleet = mDisplayFleetList.GetItem(nearFleetIdx);
                if (fleet.FleetValue.InScannerRange || Utility.mDebugView)
                {
                    SetHelpLine2(fleet.HelpString());
                }
                else
                {
                    SetHelpLine2("");
                }
            }
            else
            {
                SetHelpLine2("");
            }
        }

        /// <summary>
        /// Handles a click on the area returned by GetMouseArea. It first clears the priority
        /// status, so an error shown after a previous click disappears on the next one.
        /// </summary>
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            SetDisplayStatus("", "clear");
            if (aCurrentArea == null)
            {
                return;
            }

            int returnInt;
            StarItem curSys;
            StarItem tempSys;
            switch (aCurrentArea.NameValue)
            {
                case VIEWPORT_SURFACE:
                    MouseClickViewPort(aCurrentX, aCurrentY);
                    break;
                case MOVESIDE_SURFACE:
                    MoveSidebarClick(aCurrentX, aCurrentY);
                    break;
                case SYSSIDE_SURFACE:
                    returnInt = mIdentSysSidebar.MouseClick(aCurrentX, aCurrentY, mRelocMode);
                    // -2 starts relocation: the standing target is copied to TempRelocTo, which
                    // ChooseStar then overwrites with a new pick. -3 copies TempRelocTo back into
                    // RelocTo and clears selections: with no new pick the target is unchanged,
                    // after a pick the picked star becomes RelocTo. Both need CurIdxValue to index
                    // a star.
                    if (returnInt == -2)
                    {
                        // Relocate Fleets
                        curSys = Utility.mStList.GetItem(Utility.mStList.CurIdxValue);
                        curSys.TempRelocTo = curSys.RelocTo;
                        mRelocMode = true;
                    }
                    else if (returnInt == -3)
                    {
                        // Cancel Relocation
                        tempSys = Utility.mStList.GetItem(Utility.mStList.CurIdxValue);
                        tempSys.RelocTo = tempSys.TempRelocTo;
                        tempSys.TempRelocTo = null;
                        ClearSelections();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts on two move sidebar results: -7 splits the selected fleet at the current star,
        /// merges what can merge and rebuilds the display list; -6 closes the sidebar. Both end
        /// with no fleet or star selected; other results are ignored.
        /// </summary>
        private void MoveSidebarClick(int aCurrentX, int aCurrentY)
        {
            int retVal = mMoveSidebar.MouseClick(aCurrentX, aCurrentY);
            Fleet splitFleet;
            switch (retVal)
            {
                case -7: // split button
                    {
                        // Needs a fleet to be selected, so that CurIdx indexes the display list.
                        splitFleet = mDisplayFleetList.GetItem(mDisplayFleetList.CurIdx).FleetValue;
                        Utility.mFleetList.SplitFleet(splitFleet, Utility.mStList.GetItem(Utility.mStList.CurIdxValue));
                        Utility.mFleetList.MergeSimiliarFleets();
                        CreateDisplayList(Utility.mFleetList);
                        Utility.mMainScreen.SetSidebarType(SidebarType.INVALID);
                        mDisplayFleetList.ClearFleetSelect();
                        Utility.mStList.CurIdxValue = -1;
                        break;
                    }
                case -6: // cancel button
                    {
                        Utility.mMainScreen.SetSidebarType(SidebarType.INVALID);
                        mDisplayFleetList.ClearFleetSelect();
                        Utility.mStList.CurIdxValue = -1;
                        break;
                    }
            }
        }

        public void ClearSelections()
        {
            if (mDisplayFleetList != null)
            {
                mDisplayFleetList.ClearFleetSelect();
            }
            Utility.mStList.CurIdxValue = -1;
            mRelocMode = false;
            mSidebarType = SidebarType.INVALID;
            SetDisplayStatus("", "clear");
        }

        /// <summary>
        /// Resolves a viewport click from the nearest fleet and the nearest star. With neither, the
        /// view recenters; in relocation mode a star wins and picks the relocation target; in
        /// normal mode a fleet wins, and a star click sets a destination when a fleet is selected
        /// or selects the star otherwise. The range passed on is 180, the same radius used for
        /// scanner range.
        /// </summary>
        public void MouseClickViewPort(int aCurrentX, int aCurrentY)
        {
            int curPos;
            int nearFleetIdx;
            IntPoint mapPos = Utility.ScreenToMapPos(new Vector2(aCurrentX, aCurrentY));

            nearFleetIdx = mDisplayFleetList.FindNearestFleet(aCurrentX, aCurrentY, MAX_FLEET_DIST);
            curPos = Utility.mStList.NearestStar(mapPos.X, mapPos.Y, MAX_STAR_DIST);

            if (nearFleetIdx < 0 && curPos < 0)
            {
                // Open area click
                OpenAreaLeftClick(mapPos);
                return;
            }
            // Relocation mode
            if (mRelocMode)
            {
                if (curPos >= 0)
                {
                    ChooseStar(curPos, 180);
                    return;
                }
                else
                {
                    MouseFleetClick(nearFleetIdx);
                    return;
                }
            }

            // Normal mode
            if (nearFleetIdx >= 0)
            {
                MouseFleetClick(nearFleetIdx);
            }
            else
            {
                if (mDisplayFleetList.CurIdx >= 0)
                {
                    ChooseDestination(curPos, 180);
                }
                else
                {
                    ChooseStar(curPos, 180);
                }
            }
        }

        /// <summary>
        /// Clears selections and centers the view on the clicked map point, clamped to the map
        /// texture. With a map 2000 wide and a view spanning 800 map pixels, a click at X = 1900
        /// gives 1500, which overflows and is clamped to 1200; a click at X = 100 gives -300,
        /// clamped to 0. When the view is wider than the map, X stays 0.
        /// </summary>
        private void OpenAreaLeftClick(IntPoint mapPos)
        {
            ClearSelections();
            int mapSizeW = (int)(Utility.mViewArea.Width * Utility.GetZoomScale(true));
            int mapSizeH = (int)(Utility.mViewArea.Height * Utility.GetZoomScale(true));
            int newX = mapPos.X - mapSizeW / 2;
            int newY = mapPos.Y - mapSizeH / 2;
            if (newX < 0) newX = 0;
            if (newY < 0) newY = 0;
            Texture2D map = Utility.mTextureList.GetTexture2D("backbottom");
            if (newX + mapSizeW > map.Width)
            {
                newX = map.Width - mapSizeW;
                if (newX < 0) newX = 0;
            }
            if (newY + mapSizeH > map.Height)
            {
                newY = map.Height - mapSizeH;
                if (newY < 0) newY = 0;
            }
            Utility.mWorkingValues.MapPos = new Vector2(newX, newY);
            logger.Trace("OpenAreaLeftClick:3: new WV.MapPos=" + Utility.mWorkingValues.MapPos);
            // Fleet and star sprites are rebuilt after MapPos changes so they are placed for the
            // new view.
            CreateDisplayList(Utility.mFleetList);
            Utility.mStList.GenerateSprites();
        }

        /// <summary>
        /// Clicking the selected fleet deselects it. Otherwise a fleet in scanner range, or any
        /// fleet in the debug view, is selected, and if it is moving its destination star is
        /// selected too. A fleet of another side opens the IDENT_FLEET sidebar, and one of the
        /// current player's side opens the move sidebar. A fleet out of range clears all selection.
        /// </summary>
        private void MouseFleetClick(int fleetIdx)
        {
            Utility.mStList.CurIdxValue = -1;
            mRelocMode = false;
            MainDisplayFleet aFleet = mDisplayFleetList.GetItem(fleetIdx);
            if (fleetIdx == mDisplayFleetList.CurIdx)
            {
                mDisplayFleetList.ClearFleetSelect();
                mSidebarType = SidebarType.INVALID;
                // Otherwise, selected in-range fleet
            }
            else if (aFleet.InScannerRange || Utility.mDebugView)
            {
                mDisplayFleetList.SetFleetSelect(aFleet.DisplayFleetID);
                if (aFleet.IsMoving)
                {
                    // FindSysAt maps the destination point to a star index, which becomes the
                    // selected star.
                    Utility.mStList.CurIdxValue = Utility.mStList.FindSysAt(aFleet.DestPos);
                }
                Player player = Utility.mAllList.GetCurPlayer();
                if (player == null || aFleet.Side != player.Side)
                {
                    mSidebarType = SidebarType.IDENT_FLEET;
                    mIdentFleetSidebar.SetBarValues(aFleet.FleetValue);
                    return;
                }
                mSidebarType = SidebarType.MOVE;
                // The two flags tell the move sidebar whether a fleet and a star are currently
                // selected.
                mMoveSidebar.EnterSidebar(aFleet.FleetValue, (mDisplayFleetList.CurIdx >= 0),
                    (Utility.mStList.CurIdxValue >= 0));
            }
            else
            {
                // out of scanner range - not owned
                mDisplayFleetList.ClearFleetSelect();
                Utility.mStList.CurIdxValue = -1;
                mSidebarType = SidebarType.INVALID;
            }
        }

        /// <summary>
        /// In normal mode, toggles the star selection and shows the system sidebar; aRange is not
        /// used there. In relocation mode, clicking the source star cancels relocation, and
        /// clicking another star within aRange sets it as the pending target.
        /// </summary>
        private void ChooseStar(int starIdx, int aRange)
        {
            if (!mRelocMode)
            {
                if (starIdx == Utility.mStList.CurIdxValue)
                {
                    Utility.mStList.CurIdxValue = -1;
                    mSidebarType = SidebarType.INVALID;
                    return;
                }
                Utility.mStList.CurIdxValue = starIdx;
                mSidebarType = SidebarType.IDENT_SYS;
                mIdentSysSidebar.SetBarValues(Utility.mStList.GetItem(starIdx),
                    curPlayer, mRelocMode);
                return;
            }

            // RELOCATION mode of the code
            // Select the same star, in relocation mode - cancels relocation
            if (starIdx == Utility.mStList.CurIdxValue)
            {
                // Clicking the source star again clears both the standing and the pending
                // relocation. The sidebar is laid out for normal mode, which starts here.
                StarItem forStar = Utility.mStList.GetItem(Utility.mStList.CurIdxValue);
                forStar.RelocTo = null;
                forStar.TempRelocTo = null;
                mIdentSysSidebar.SetRelocSysMsg(forStar, forStar.RelocTo,
                    true, false);
                mRelocMode = false;
                return;
            }

            // Select another star, relocate all MoveOutOfSys ships to this star
            StarItem fromStar = Utility.mStList.GetItem(Utility.mStList.CurIdxValue);
            StarItem toStar = Utility.mStList.GetItem(starIdx);
            // The distance is truncated to int before the test: stars at (0,0) and (120,160) are
            // 200 apart, more than 180, so the pick is refused; exactly 180 is allowed.
            int distFleet = (int)Globals.Distance2D(fromStar.X, fromStar.Y, toStar.X, toStar.Y);
            if (distFleet > aRange)
            {
                ErrorBeep("Destination system out of range.");
                return;
            }
            // Only the pending target is set; RelocTo changes when the system sidebar returns -3
            // in HandleMouseClick.
            fromStar.TempRelocTo = toStar;
            logger.Info(CLASS_NAME + ".ChooseStar: Relocating ships from '"
                + fromStar.StarName + "' to '" + toStar.StarName + "'");
            mIdentSysSidebar.SetRelocSysMsg(fromStar, toStar, true, mRelocMode);
        }

        /// <summary>
        /// Called in normal mode with a fleet selected. A foreign fleet's selection is dropped and
        /// the click falls back to plain star selection; clicking the already selected star
        /// deselects it; otherwise the star is checked with DestInRange and against alliance rules
        /// and, if it passes, becomes the selected destination for the move sidebar.
        /// </summary>
        private void ChooseDestination(int starIdx, int aRange)
        {
            Player player = Utility.mAllList.GetCurPlayer();

            // Chose another side's ship, switch to ChooseStar mode:
            MainDisplayFleet df = mDisplayFleetList.GetItem(mDisplayFleetList.CurIdx);
            if (df.Side != player.Side)
            {
                mDisplayFleetList.ClearFleetSelect();
                // ChooseStar ignores the range outside relocation mode, and relocation mode is off
                // on this path.
                ChooseStar(starIdx, 9999);
                return;
            }

            // Deselect a Star, deselect Fleet(s)
            if (starIdx == Utility.mStList.CurIdxValue)
            {
                Utility.mStList.CurIdxValue = -1;
                mMoveSidebar.StarSelected = false;
                return;
            }

            // Verify the star selected is valid for a fleet:
            StarItem star = Utility.mStList.GetItem(starIdx);
            String error = Utility.DestInRange(df.FleetValue, star, aRange);
            if (error != null)
            {
                ErrorBeep(error);
                return;
            }

            // Cannot move within an ally's planet
            Alliance alliance = Utility.mAllList.GetAllianceFromSide(df.Side);
            // Refuses a star owned by another side when NotInAlliance reports it as inside the
            // fleet's alliance; stars of the fleet's own side pass.
            if (star.Owner != df.Side && !star.NotInAlliance(alliance))
            {
                ErrorBeep("Cannot move into ally system.");
                return;
            }

            // Select a star, enter star select mode
            Utility.mStList.CurIdxValue = starIdx;
            mMoveSidebar.StarSelected = true;
            return;
        }

        /// <summary>
        /// Returns the viewport surface with raw screen coordinates when the current mouse position
        /// is inside mViewArea; HelpForNearest and MouseClickViewPort convert them to map
        /// coordinates where needed.
        /// </summary>
        public SurfaceItem GetViewPortArea(out int newX, out int newY)
        {
            if (Utility.mViewArea.Contains(Utility.mouseStateCurrent.X, Utility.mouseStateCurrent.Y))
            {
                newX = Utility.mouseStateCurrent.X;
                newY = Utility.mouseStateCurrent.Y;
                return mViewportSurface;
            }
            newX = -1;
            newY = -1;
            return null;
        }

        /// <summary>
        /// Also clears both help lines so hover text from the old sidebar does not linger.
        /// </summary>
        public void SetSidebarType(SidebarType aType)
        {
            mSidebarType = aType;
            SetHelpLine1("");
            SetHelpLine2("");
        }

        /// <summary>
        /// Draws in layers: the map background cut by SetAdjustedView, the title, stars and fleets,
        /// then a light gray cover over everything outside the viewport so sprites that spill past
        /// it are hidden. Status and help lines go on top of that cover, then the active sidebar,
        /// and the surfaces last.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            Texture2D map = Utility.mTextureList.GetTexture2D("backbottom");
            Rectangle adjView, mapArea;
            SetAdjustedView(map, out adjView, out mapArea);

            // draw viewport background:
            aSpriteBatch.Draw(map, adjView, mapArea, Color.White);

            // draw title
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // Draw map items:
            Utility.mStList.Draw(aSpriteBatch, mRelocMode, (mDisplayFleetList.CurIdx < 0), adjView);
            DrawFleets(aSpriteBatch, adjView);

            // Block out map area outside map viewport:
            DrawAllButRect(Utility.mTextureList.GetTexture2D("ltgray"), aSpriteBatch, 
                Utility.mViewArea, ScreenDimensions.mClientArea);

            // Draw status lines:
            aSpriteBatch.DrawString(mStatusFont, mDisplayStatus, mStatusLoc, mStatusColor);
            aSpriteBatch.DrawString(mHelpLine1Font, mHelpLine1, mHelpLine1Loc, Color.Black);
            aSpriteBatch.DrawString(mHelpLine2Font, mHelpLine2, mHelpLine2Loc, Color.Black);

            // Draw sidebar menu items:
            switch (mSidebarType)
            {
                case SidebarType.MOVE:
                    {
                        mMoveSidebar.Draw(gameTime, aSpriteBatch);
                        break;
                    }
                case SidebarType.IDENT_SYS:
                    {
                        mIdentSysSidebar.Draw(gameTime, aSpriteBatch);
                        break;
                    }
                case SidebarType.IDENT_FLEET:
                    {
                        mIdentFleetSidebar.Draw(gameTime, aSpriteBatch);
                        break;
                    }
                default:
                    {
                        mDeftSidebar.Draw(gameTime, aSpriteBatch);
                        break;
                    }
            }

            base.DrawSurfaces(gameTime, aSpriteBatch);
        }

        //
        // Draws the region outside of the aExcludeRect, but inside the rect defined by the aOuterRect parameter.
        // For example in the ConfigureGameScreen screen coordinate X ranges from 0-1260, and Y from 0-480.  
        // In the ClientPanel of that screen X ranges from 140-1120, and a call to drawAllButRect(aColor, aSpriteBatch, clientPanel, clientArea)
        // will fill the left 140 pixels on the left side in aColor, and the area from X = 1120 to 1260 also in aColor.
        // 
        private void DrawAllButRect(Texture2D aColorTx, SpriteBatch aSpriteBatch, Rectangle aExcludeRect, Rectangle aOuterRect)
        {
            // The left and right strips span the full outer height, while the top and bottom
            // strips span only the excluded width, so the four do not overlap. With an outer area
            // of 1260 by 720 and an excluded rectangle at (10, 60) sized 900 by 600, the strips
            // are left 10x720, right from X = 910 with width 350, top 900x60 and bottom from Y =
            // 660 with height 60.
            Rectangle leftRect = new Rectangle(0, 0, aExcludeRect.X, aOuterRect.Height);
            int right = aExcludeRect.X + aExcludeRect.Width;
            Rectangle rightRect = new Rectangle(right, 0, aOuterRect.Width - right, aOuterRect.Height);
            Rectangle topRect = new Rectangle(aExcludeRect.X, 0, aExcludeRect.Width, aExcludeRect.Y);
            int bottom = aExcludeRect.Y + aExcludeRect.Height;
            Rectangle bottomRect = new Rectangle(aExcludeRect.X, bottom, aExcludeRect.Width,
                aOuterRect.Height - bottom);

            // Strips of zero or negative size, such as the left strip when the excluded area
            // starts at X = 0, are skipped.
            if (leftRect.Width > 0 && leftRect.Height > 0)
                aSpriteBatch.Draw(aColorTx, leftRect, Color.White);
            if (rightRect.Width > 0 && rightRect.Height > 0)
                aSpriteBatch.Draw(aColorTx, rightRect, Color.White);
            if (topRect.Width > 0 && topRect.Height > 0)
                aSpriteBatch.Draw(aColorTx, topRect, Color.White);
            if (bottomRect.Width > 0 && bottomRect.Height > 0)
                aSpriteBatch.Draw(aColorTx, bottomRect, Color.White);
        }

        /// <summary>
        /// Computes the map source rectangle and the on-screen destination for the viewport. The
        /// source starts at MapPos and spans the viewport size times GetZoomScale(true), cut to
        /// what remains of the map; the destination is the viewport, narrowed when the cut source
        /// scaled back by GetZoomScale(false) is smaller, so the map is not stretched. With a scale
        /// of 1, a 2000-wide map, MapPos.X = 1500 and an 800-wide viewport, the source width is cut
        /// from 800 to 500 and the destination width becomes 500.
        /// </summary>
        private void SetAdjustedView(Texture2D map, out Rectangle adjustedViewArea, out Rectangle mapArea)
        {
            int height = map.Height - (int)Utility.mWorkingValues.MapPos.Y;
            int width = map.Width - (int)Utility.mWorkingValues.MapPos.X;

            adjustedViewArea = new Rectangle(Utility.mViewArea.X, Utility.mViewArea.Y,
                Utility.mViewArea.Width, Utility.mViewArea.Height);

            int mapAcross = (int)(Utility.GetZoomScale(true) * Utility.mViewArea.Width);
            int mapDown = (int)(Utility.GetZoomScale(true) * Utility.mViewArea.Height);

            mapArea = new Rectangle((int)Utility.mWorkingValues.MapPos.X, (int)Utility.mWorkingValues.MapPos.Y,
                mapAcross, mapDown);
            if (mapAcross > width)
                mapArea.Width = width;
            if (mapDown > height)
                mapArea.Height = height;

            mapAcross = (int)(Utility.GetZoomScale(false) * mapArea.Width);
            mapDown = (int)(Utility.GetZoomScale(false) * mapArea.Height);
            if (mapAcross <= Utility.mViewArea.Width)
                adjustedViewArea.Width = mapAcross;
            if (mapDown <= Utility.mViewArea.Height)
                adjustedViewArea.Height = mapDown;
        }

        /// <summary>
        /// Replaces the display list with a new one holding a sprite per fleet, in fleet-list
        /// order, at the position DetermineDispPos gives and with the destination converted to
        /// screen coordinates. The selected index is copied from aFleetList.CurIdx, so a selection
        /// made only on the display side is lost.
        /// </summary>
        public void CreateDisplayList(FleetList aFleetList)
        {
            mDisplayFleetList = new MainDisplayFleetList();
            for (int i = 0; i < aFleetList.GetCount(); i++)
            {
                Fleet curFleet = aFleetList.GetItem(i);
                Vector2 dispPos = MainDisplayFleet.DetermineDispPos(curFleet, Utility.mStList);
                Vector2 destPos = Utility.MapToScreenPos(curFleet.DestPos);
                GmMultiSprite aMultiSprite = new GmMultiSprite(dispPos, true, Utility.mTextureList.GetTexture2D
                    ("fleetstrip"), "fleetstrip.png", "XML/fleetstrip.xml");
                MainDisplayFleet mdf = new MainDisplayFleet(curFleet, dispPos, aMultiSprite, curFleet.FleetID,
                    destPos);
                mDisplayFleetList.AddItem(mdf);
            }
            mDisplayFleetList.CurIdx = aFleetList.CurIdx;
        }

        /// <summary>
        /// Draws each display fleet, highlighting only the one at CurIdx; with CurIdx at -1 none is
        /// highlighted.
        /// </summary>
        public void DrawFleets(SpriteBatch aSpriteBatch, Rectangle adjustedViewArea)
        {
            int i;
            bool highlight = false;
            for (i = 0; i < mDisplayFleetList.GetCount(); i++)
            {
                if (i == mDisplayFleetList.CurIdx)
                {
                    highlight = true;
                }
                else
                {
                    highlight = false;
                }
                mDisplayFleetList.GetItem(i).Draw(aSpriteBatch, highlight, adjustedViewArea);
            }
        }
    } // end of class
}
