/*
 * Runs a battle at a star between an attacking and a defending fleet, either shown on screen or
 * run to completion in the background. EnterScreen stores the fleets, places the planet image,
 * builds one display list of squadrons for each side and registers the mouse surfaces. DoARound
 * then sets mCurrentUpdateNumber to 0 and gives each squadron its launch update. Each
 * PerformUpdates call checks both sides, launches torpedoes and moves them, then advances the
 * counter until nothing is live. At that point the counter goes back to -1 and CheckEndBattle
 * looks for a side with no ships. Clicks on OK are ignored while the counter is not -1; once a
 * side is gone, the next click returns to the main screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaRo.DelusReach {
    public class BattleScreen : BaseScreen {
        /// <summary>
        /// Used as the prefix of this class's log messages.
        /// </summary>
        public static string CLASS_NAME = typeof(BattleScreen).Name;

        public const string TITLE = "Battle Screen";
        /// <summary>
        /// SetDefaultHelp shows this while mEndSequence is false and END_HELP once it is true.
        /// </summary>
        public const string DEFT_HELP = "Press OK to do a round of battle";
        public const string END_HELP = "Press OK to end the battle";

        // Name of surfaces created here
        public const string ATKDISPLAY_SURFACE = "AtkDisplaySurface";
        /// <summary>
        /// Names of the two surfaces that SetupSurfaces registers next to the start button.
        /// </summary>
        public const string DEFDISPLAY_SURFACE = "DefDisplaySurface";

        private SpriteFont mTitleFont;

        // Position of descriptions
        Vector2 atkDescLoc;
       
        private SpriteFont mShipFont;

        Vector2 defDescLoc;

        /// <summary>
        /// -1 means no round is running. From 0 upward it counts PerformUpdates calls within the
        /// current round, and CheckLive compares it with each squadron's LaunchUpdate.
        /// </summary>
        private int mCurrentUpdateNumber;
        /// <summary>
        /// False for background battles. It is passed to the sound and torpedo calls, and it
        /// decides whether SideDied lays out the end message.
        /// </summary>
        private bool mDisplay;
        /// <summary>
        /// Torpedoes in flight. MoveTorpedoes removes them once they are no longer active, and
        /// while any remain the round stays live.
        /// </summary>
        private List<Torpedo> mTorpedoList;

        /// <summary>
        /// Built from the fleets by SetUpGroupList. CheckEndBattle counts ships from these lists,
        /// not from the fleets.
        /// </summary>
        private BattleDisplaySquadronList mAtkDisplaySquadronList;
        private BattleDisplaySquadronList mDefDisplaySquadronList;

        private Fleet mAtk;
        private Player mAPlayer;
        private Fleet mDef;
        private Player mDPlayer;
        private StarItem mStar;
        private Texture2D mPlanetImage;
        private Vector2 mPlanetLoc;
        /// <summary>
        /// Planet drawing area, twice the texture's width and height.
        /// </summary>
        private Rectangle mPlanetRect;

        /// <summary>
        /// The constructor moves it to the lower right, just above the help bar.
        /// </summary>
        private MyButton mStartButton;

        // Messages at end of battle
        private bool mEndSequence;
        /// <summary>
        /// Recomputed from the measured text, so the message stays centred horizontally and sits 10
        /// pixels above the help bar.
        /// </summary>
        private Vector2 mMessageLoc;
        private string mMessageText;
        private SpriteFont mMessageFont;
        private Color mMessageColor;

        /// <summary>
        /// Shows the default help or the stats of the squadron under the mouse.
        /// </summary>
        private StatusBar mHelpBar;

        // For surfaces of squarons
        private SurfaceItem mAtkDisplaySurface;
        private SurfaceItem mDefDisplaySurface;

        // ---------------------------------------------------------------
        //
        //  Constructor
        //
        // ---------------------------------------------------------------
        public BattleScreen() {
            // The fleets, players and star stay null until EnterScreen calls InitCombatVars.
            mAtk = null;
            mAPlayer = null;
            mAtkDisplaySquadronList = new BattleDisplaySquadronList();
            mDefDisplaySquadronList = new BattleDisplaySquadronList();

            mDef = null;
            mDPlayer = null;
            mStar = null;
            mPlanetImage = null;
            mPlanetLoc = Vector2.Zero;
            mPlanetRect = Rectangle.Empty;

            // Starts idle, so PerformUpdates returns at once until DoARound runs.
            mCurrentUpdateNumber = -1;
            mDisplay = false;

            mTorpedoList = new List<Torpedo>();

            mShipFont = Utility.GetArialBoldFont(3);

            mTitleFont = Utility.GetArialBoldFont(5);

            mEndSequence = false;
            mMessageLoc = Vector2.Zero;
            mMessageText = "";
            mMessageColor = Color.Yellow;
            mMessageFont = Utility.GetArialBoldFont(3);

            // Create title
            Title aTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth,
                50, TITLE, Color.Blue);

            // EnterScreen later assigns mTitle again, this time with a title that carries the star
            // name.
            Texture2D aBackUnder = Utility.mTextureList.GetTexture2D("backbottom");

            this.LoadUnder(aTitle, aBackUnder);

            // Status bar along bottom for mouse area help
            mHelpBar = new StatusBar(Utility.mTextureList.GetTexture2D("black"),
                Utility.mTextureList.GetTexture2D("white"),
                Utility.mFontList.GetFont("Consolas12Bold"),
                Color.Black,
                "",
                ScreenDimensions.mClientWidth);

            // Button to start another round
            mStartButton = new MyButton(
                "startbutton",
                new Vector2(20, 20),
               Utility.mTextureList.GetTexture2D("ltgray"),
                Utility.mTextureList.GetTexture2D("red"),
                Utility.mTextureList.GetTexture2D("ltgray"),
                Utility.mFontList.GetFont("Arial14Bold"),
                Color.Black,
                Color.Green,
                "OK");

            // Right edge 10 pixels in from the client width and bottom 10 pixels above the help
            // bar. For example, a client width of 1024 and a button width of 80 give X = 1024 - 80
            // - 10 = 934.
            mStartButton.MoveTo((ScreenDimensions.mClientWidth - mStartButton.ScreenAreaValue.Width) - 10,
                mHelpBar.BorderBox.Top - mStartButton.ScreenAreaValue.Height - 10);

            // Our mouse actives

            mAtkDisplaySurface = new SurfaceItem(ATKDISPLAY_SURFACE, new Rectangle(-1000, -1000, 1, 1));
            // Both surfaces sit at separate 1x1 rectangles far off screen, so the base class never
            // finds them under the mouse. Squadron hover is handled through the display lists in
            // GetMouseArea instead.
            mDefDisplaySurface = new SurfaceItem(DEFDISPLAY_SURFACE, new Rectangle(-1002, -1002, 1, 1));
       }

        // ---------------------------------------------------------------
        //
        //  Provides battle in the background
        //
        // ---------------------------------------------------------------
        public void BackgroundBattle(GameTime gameTime, Fleet aAtk, Fleet aDef, StarItem aStar) {
            // Plays a whole battle without drawing: it alternates DoARound and PerformUpdates with
            // the same gameTime until CheckEndBattle sets mEndSequence.
            logger.Info("");
            logger.Info("BackgroundBattle:1: Atk=" + aAtk.GetNumShips() + " (" + aAtk.Side + 
                "), Def=" + aDef.GetNumShips() + " (" + aDef.Side + ")");
            // mEndSequence is reset here, so the outer loop below always runs at least one round.
            EnterScreen(aAtk, aDef, aStar, false);  // False - no display, ending message
            while (!mEndSequence) {
                DoARound();
                // DoARound set the counter to 0, and EndRoundCleanup sets it back to -1 when
                // nothing is live, which ends this inner loop.
                while (mCurrentUpdateNumber >= 0) {
                    PerformUpdates(gameTime);
                }

            }
            logger.Info("BackgroundBattle: returning");
        }

        public void EnterScreen(Fleet aAtk, Fleet aDef, StarItem aStar, bool aDisplay) {

            // Must come first, because the code below reads mStar, mAtk and mDPlayer.
            InitCombatVars(aAtk, aDef, aStar);

            string aStarUse = StarItem.PlanetTypeToTxContent(mStar.PlanetTypeValue, true);
            mPlanetImage = Utility.mTextureList.GetTexture2D(aStarUse);
            // The planet is drawn on the side of its owner. It is lower left when the attacker
            // owns the star and lower right otherwise, with megacity and gaia images pulled in
            // further.
            if (mStar.Owner == mAtk.Side) {
                // The planet texture's size does not change this position, which it does on the
                // other branch.
                mPlanetLoc = new Vector2(0, 500 - 0);
            } else {
                // With a 64x64 image and a 1024x768 client, the location is (1024 - 128, 768 -
                // 128) = (896, 640). A megacity then moves to (856, 600).
                mPlanetLoc = new Vector2(ScreenDimensions.mClientWidth - mPlanetImage.Width * 2,
                    ScreenDimensions.mClientHeight - mPlanetImage.Height * 2);
                if (mStar.PlanetTypeValue == StarItem.PlanetType.MEGACITY) {
                    mPlanetLoc.X -= 40;
                    mPlanetLoc.Y -= 40;
                } else if (mStar.PlanetTypeValue == StarItem.PlanetType.GAIA) {
                    mPlanetLoc.X -= 30;
                    mPlanetLoc.Y -= 30;
                }
            }
            mPlanetRect = new Rectangle((int)mPlanetLoc.X, (int)mPlanetLoc.Y,
                mPlanetImage.Width * 2, mPlanetImage.Height * 2);

            logger.Info(CLASS_NAME + ".EnterScreen: atk=" + aAtk.Side +
                ", def=" + aDef.Side + ", Star='" + aStar.StarName + "' (" +
                aStar.Owner + ")");
 
            // Stops any round left running from before.
            mCurrentUpdateNumber = -1;  // Nothing happening

            mDisplay = aDisplay;


            string aStr = "Battle at " + aStar.StarName;
            SpriteFont aBigFont = Utility.mFontList.GetFont("Arial36Bold");
            Vector2 byVec2 = aBigFont.MeasureString(aStr);
            int aX = (int)((ScreenDimensions.mClientWidth - byVec2.X)/ 2);
            int aY = 50;

            mTitle = new Title(mTitleFont, ScreenDimensions.mClientWidth / 2,
                40, aStr, Color.Blue);

            // The attacker's name is drawn at (200, 170), and its squadrons start at (220, 250)
            // facing right.
            int xStart = 200;
            aX = xStart;
            aY = 170;
            atkDescLoc = new Vector2(aX, aY);

            // If def side has nothing, make dummy squadron with zero ships just to display in tmp fleet
            if (aDef.GetCount() < 1) {
                // Needed because aDef.GetItem(0) below and DoARound both read the first defender
                // squadron.
                Squadron aNewSqd = new Squadron(1, "Starship", aDef.Side, 666, 90, 1, 10);
                aDef.SquadronList.Add(aNewSqd); 
            }

            SetUpGroupList(aAtk, mAtkDisplaySquadronList, aX + 20, aY + 80, Fleet.Facing.R);
            // The defender's column starts 400 pixels left of the client's right edge; for
            // example, 624 for a width of 1024.
            aX = ScreenDimensions.mClientWidth - xStart - 200;
            defDescLoc = new Vector2(aX, aY);
            Vector2 byVec3 = Utility.mFontList.GetFont("Arial24Bold").MeasureString(mDPlayer.Name);
            Texture2D aShipTexture = aDef.GetItem(0).GetSquadronImage(Fleet.Facing.L);
            // Offsets the start by the name's width minus half the ship texture's width. A name
            // 120 wide and a texture 40 wide at aX 624 give 624 + 120 - 20 = 724.
            int aStart = (int)(aX + byVec3.X - (aShipTexture.Width/2)); 
            SetUpGroupList(aDef, mDefDisplaySquadronList, aStart, aY + 80, Fleet.Facing.L);

            // Only basic commands available, while the battle is shown: a background battle
            // never leaves the map screen, which keeps its commands
            List<string> aMenuL = Globals.CreateStringList("newscen","load","exit");
            // Only applied to a shown battle, which leaves the menu alone during background
            // battles.
            if (aDisplay)
                Utility.OnlyActiveCommands(aMenuL, Utility.mAllowDebugView);
            // Drops the hover state kept from the previous screen.
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
            
            // Initialize end of battle message variables
            mEndSequence = false;
            // The message is empty until SideDied sets it. SideDied recomputes its location only
            // when the battle is displayed.
            mMessageText = "";
            mMessageFont = Utility.mFontList.GetFont("Arial14Bold");
            Vector2 aExtent = mMessageFont.MeasureString(mMessageText);
            mMessageLoc = new Vector2((ScreenDimensions.mClientWidth - aExtent.X) / 2,
                    mHelpBar.BorderBox.Top - aExtent.Y - 10);

            SetDefaultHelp();
            SetupSurfaces();
            mMessageColor = Color.Yellow;
        }
        /// <summary>
        /// Replaces the surface list, so surfaces from an earlier entry do not pile up.
        /// </summary>
        private void SetupSurfaces() {

            mSurfaces.Clear();
            mSurfaces.Add(mStartButton);
            mSurfaces.Add(mAtkDisplaySurface);
            mSurfaces.Add(mDefDisplaySurface);

        }
        /// <summary>
        /// Sets the help bar text by battle state, and is also used when the mouse is over nothing
        /// specific.
        /// </summary>
        public void SetDefaultHelp() {
            if (mEndSequence) {
                mHelpBar.SetText(END_HELP,
                    Color.Black);
            } else {
                mHelpBar.SetText(DEFT_HELP,
                    Color.Black);
            }

        }
        /// <summary>
        /// A side without a player is only logged. The player fields are read later for names and
        /// messages.
        /// </summary>
        private void InitCombatVars(Fleet aAtk, Fleet aDef, StarItem aStar) {
            mAtk = aAtk;
            mAPlayer = Utility.mAllList.GetPlayerFromSide(mAtk.Side);
            if (mAPlayer == null) {
                logger.Info(CLASS_NAME + ".InitCombatVars: Can't find player for side '" +
                    mAtk.Side + "'");
            }
            mDef = aDef;
            mDPlayer = Utility.mAllList.GetPlayerFromSide(mDef.Side);
            if (mDPlayer == null) {
                logger.Info(CLASS_NAME + ".InitCombatVars: Can't find player for side '" +
                    mDef.Side + "'");
            }
            mStar = aStar;
        }
        /// <summary>
        /// Lays squadrons out in columns, moving down by each texture's height plus 40. After the
        /// fourth squadron (i == 3), y returns to yRegular + 60 and x shifts 150 pixels: right for
        /// facing R and left for facing L. The method returns after handling i = 10, so at most 11
        /// slots are laid out. A null squadron takes up a slot with the PlayerBack texture's height
        /// but adds no entry.
        /// </summary>
        private void SetUpGroupList(Fleet aFleet, 
            BattleDisplaySquadronList aDisplaySquadronList,
            int xStart, int yCurrent, Fleet.Facing aFacing) {

            int i;



            int xRegular = xStart;
            int yRegular = yCurrent;

 
            // Clean and assign values
            aDisplaySquadronList.Reset();
            aDisplaySquadronList.Side = aFleet.Side;

            for (i = 0; i < aFleet.GetCount(); i++) {
                Squadron aSqd = aFleet.GetItem(i);
                BattleDisplaySquadron bdSqd;
                Texture2D aTexture;
                if (aSqd != null) {
                    aTexture = aSqd.GetSquadronImage(aFacing); 
                    // The ship is drawn 30 pixels below the slot's y value.
                    bdSqd = new BattleDisplaySquadron(aSqd, new Vector2(xStart, yCurrent + 30), mShipFont, aFacing);
                    aDisplaySquadronList.AddItem(bdSqd);
                } else {
                    aTexture = Utility.mTextureList.GetTexture2D("PlayerBack");
                }
                yCurrent += aTexture.Height + 40;
                if (i == 3) {
                    yCurrent = yRegular + 60;
                    if (aFacing == Fleet.Facing.R) {
                        xStart = xRegular + 150;
                    } else {
                        xStart = xRegular - 150;
                    }
                }
                if (i > 9) {
                    return;
                }
            }
        }
        /// <summary>
        /// Turns the save command back on when leaving the battle.
        /// </summary>
        public override void LeaveScreen() {

            Utility.mMenuBar.MakeCommandActive("save", true);
        }
        /// <summary>
        /// One tick of a round. Each side fires at the other, then the torpedoes move. isAnyLive
        /// becomes true when a squadron has not yet passed its launch update or a torpedo is still
        /// flying.
        /// </summary>
        public void PerformUpdates(GameTime gameTime) {
            bool isAnyLive = false;

            if (mCurrentUpdateNumber == -1) {  // nothing going on
                return;
            }

            CheckLive(gameTime, mAtkDisplaySquadronList, mDefDisplaySquadronList, 
                mCurrentUpdateNumber, ref isAnyLive);
            CheckLive(gameTime, mDefDisplaySquadronList, mAtkDisplaySquadronList, 
                mCurrentUpdateNumber, ref isAnyLive);
            MoveTorpedoes(gameTime, ref isAnyLive);

            // A finished round resets the counter before the end check, so a new OK click can
            // start the next round.
            if (!isAnyLive) {
                EndRoundCleanup();
                CheckEndBattle();
                return;
            }

            mCurrentUpdateNumber += 1;

        }
        private void EndRoundCleanup() {
            logger.Info("EndRoundCleanup:1: mCurrentUpdateNumber=" + mCurrentUpdateNumber);
            mCurrentUpdateNumber = -1;
        }
        /// <summary>
        /// Counts ships in the display lists. If both sides are empty, both fleets are removed. If
        /// one side is empty, its fleet is removed and CleanSlots runs on the survivor. If neither
        /// side is empty, it returns and the battle waits for another round.
        /// </summary>
        private void CheckEndBattle() {
            int atkShips = mAtkDisplaySquadronList.GetNumShips();
            int defShips = mDefDisplaySquadronList.GetNumShips();
            bool atkDied = (mAtkDisplaySquadronList.GetNumShips() < 1);
            bool defDied = (mDefDisplaySquadronList.GetNumShips() < 1);
            if (atkDied) {
                Utility.mFleetList.RemoveId(mAtk.FleetID);
                if (!defDied) {
                    mDef.CleanSlots();
                }
            }
            if (defDied) {
                Utility.mFleetList.RemoveId(mDef.FleetID); 
                if (!atkDied) {
                    mAtk.CleanSlots();
                }
            }
            if (!atkDied && !defDied) {
                return;
            }
           
            // Setting this flag changes the help text and makes the next OK click leave the
            // screen.
            mEndSequence = true;
            SetDefaultHelp();
            string aMsg = mStar.StarName + " - Atk: " + atkShips + ", Def: " + defShips + ", AtkDied=" + atkDied + ", defDied=" + defDied;
            logger.Info(CLASS_NAME + ".CheckEndBattle: " + aMsg);
            SideDied(atkDied, defDied, mDisplay);
        }
        /// <summary>
        /// Collects inactive torpedoes first and removes them after the loop, because removing from
        /// a List during foreach throws InvalidOperationException.
        /// </summary>
        private void MoveTorpedoes(GameTime gameTime, ref bool isAnyLive) {
            if (mTorpedoList == null || mTorpedoList.Count < 1) {
                return;
            }
            List<Torpedo> aTempL = new List<Torpedo>();
            foreach(Torpedo aTorp in mTorpedoList) {
                aTorp.PerformUpdates(gameTime);
                if (!aTorp.IsActive) {
                    aTempL.Add(aTorp);
                }
            }

            // Remove ended ones
            foreach (Torpedo aTorp in aTempL) {
                mTorpedoList.Remove(aTorp);
            }
            if (mTorpedoList.Count > 0) {
                isAnyLive = true;
            }
        }
        /// <summary>
        /// For each squadron with ships left, fires at the enemy list when the counter reaches its
        /// LaunchUpdate. A side with only one squadron forces targeting of the first living enemy.
        /// </summary>
        private void CheckLive(GameTime gameTime, BattleDisplaySquadronList aFrom, 
            BattleDisplaySquadronList aTo, 
            int aCurrentUpdateNumber, ref bool isAnyLive) {

            for (int i = 0; i < aFrom.GetCount(); i++) {
                BattleDisplaySquadron aFromBdSqd = aFrom.GetItem(i);
                Squadron aFromSqd = aFromBdSqd.SquadronValue;
                if (aFromSqd.NumShips < 1) {
                    continue;
                }
                if (aCurrentUpdateNumber == aFromSqd.LaunchUpdate) {
                    Squadron aTo2Sqd = GetTarget(aTo, aFrom.GetCount() < 2);
                    if (aTo2Sqd != null) {
                        // Launch torpedo to target
                        if (Utility.mBoomInstance.State == SoundState.Stopped) {
                            Utility.PlayProvisional(aFromBdSqd.SquadronValue.Side, false, 
                                Utility.mTorp2Fire, 0.5f, mDisplay);
                        }
                        Torpedo aTorp = aFromBdSqd.LaunchTorpedo(aTo, aTo2Sqd.GroupID, mDisplay);
                        mTorpedoList.Add(aTorp);
                    } else {
                        // A target-less squadron stops keeping the round live. For example, with
                        // LaunchUpdate 12 it becomes 0 at update 12, so the test below (12 <= 0)
                        // fails.
                        aFromBdSqd.SquadronValue.LaunchUpdate = 0;   // Zero means no target
                    }
                }
                // A squadron stays live up to and including its launch update; for example,
                // LaunchUpdate 30 keeps the round going through update 30.
                if (aCurrentUpdateNumber <= aFromBdSqd.SquadronValue.LaunchUpdate) {
                    isAnyLive = true;
                }
            }
        }
        /// <summary>
        /// Picks the first, second or third living enemy at random and skips squadrons with no
        /// ships. If fewer enemies are living than the roll needs, it falls back to the first
        /// living one, and it returns null if none are left. With a roll of 2 and living squadrons
        /// only at 0 and 2, the count reaches 0 at i = 2 and never drops below it, so index 0 is
        /// returned.
        /// </summary>
        private Squadron GetTarget(BattleDisplaySquadronList aEnemy, bool aForceFirst) {
            int i;
            // For immediate kill, make targeting better
            int aRand = Utility.random.Next(3);
            if (aForceFirst) {
                aRand = 0;
            }
            Squadron atSqdFirst = null;
            for (i = 0; i < aEnemy.GetCount(); i++) {
                Squadron atSqdAt = aEnemy.GetItem(i).SquadronValue;
                logger.Debug("GetTarget: i=" + i + ", sqd=[" +
                    atSqdAt.ToString() + "]");
                if (atSqdAt.NumShips <= 0) { // Implies none left
                    continue;
                }
                if (atSqdFirst == null) {
                    atSqdFirst = atSqdAt;
                }
                aRand -= 1;
                if (aRand < 0) {
                    logger.Debug("GetTarget: returning target at i=" +
                        i);
                    return atSqdAt;
                }
            }
            return atSqdFirst;
        }
        /// <summary>
        /// Asks the base class first, then the attacker list, then the defender list. newX is the
        /// squadron's index in the matching list and newY is 0.
        /// </summary>
        public override SurfaceItem GetMouseArea(MouseState aMouseState,
            out int newX, out int newY) {

            SurfaceItem retSI = base.GetMouseArea(aMouseState, out newX, out newY);
            if (retSI != null) {
                return retSI;
            }

            newX = -1;
            newY = -1;

            if (mAtkDisplaySquadronList.GetMouseArea(aMouseState, out newX)) {
                SurfaceItem siRet = mAtkDisplaySquadronList.GetItem(newX);
                newY = 0;
                return siRet;
            }
            if (mDefDisplaySquadronList.GetMouseArea(aMouseState, out newX)) {
                SurfaceItem siRet = mDefDisplaySquadronList.GetItem(newX);
                newY = 0;
                return siRet;
            }
            newX = -1;
            return null;
        }
 
        public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if (aCurrentArea == null) {
                return;
            }
            base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);

        }
        /// <summary>
        /// A squadron under the mouse shows its stats; any other area, or none, shows the default
        /// help.
        /// </summary>
        public override void NewMouseLoc(SurfaceItem aCurrentArea,
            int aCurrentX, int aCurrentY) {

            if (aCurrentArea == null) {
                SetDefaultHelp();
                return;
            }

            base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);

            // Handle specifics of this screen
            string aResn = aCurrentArea.GetDerivedType();
            switch (aResn) {
                case "BattleDisplaySquadron":
                    UpdateMouseHelp((BattleDisplaySquadron)aCurrentArea, aCurrentX);
                    break;
                default:
                    SetDefaultHelp();
                    break;
            }
        }
        /// <summary>
        /// Builds "Name "Class" class: stats" for the help bar. Known class info gives the same
        /// text at any complexity. When the info is unknown, Basic shows only "Tech Level Unknown",
        /// while other levels still show the current HP.
        /// </summary>
        private void UpdateMouseHelp(BattleDisplaySquadron bdSqd, int aIdx) {
            string aRetStr;
            Squadron aSqd = bdSqd.SquadronValue;
            string aTmpStr;


            Player aPlayer = Utility.mAllList.GetPlayerFromSide(aSqd.Side);
            ShipClassItem aSci = aSqd.GetShipClassInfo();
            Scenario aCurScen = Utility.mScenarioList.GetCurScenario();
            if (aCurScen.Parameters.Complexity == ScenParam.ComplexityLevel.Basic) {
                if (aSci == null) {
                    aTmpStr = "Tech Level Unknown";
                } else {
                    aTmpStr = "Atk=" + aSci.Attack +
                ", Def=" + aSci.Defense +
                ", Move=" + aSci.Movement +
                ", HP=" + aSqd.CurrentHp + "/" + aSci.MaxHp +
                ", Payload=" + aSci.MaxPayload;

                }
            } else {
                if (aSci == null) {
                    aTmpStr = "Atk=Unknown, Def=Unknown, Move=Unknown, " +
                        "HP=" + aSqd.CurrentHp + "/Unknown, Payload=Unknown";
                } else {
                    aTmpStr = "Atk=" + aSci.Attack +
                        ", Def=" + aSci.Defense +
                        ", Move=" + aSci.Movement +
                        ", HP=" + aSqd.CurrentHp + "/" + aSci.MaxHp +
                        ", Payload=" + aSci.MaxPayload;

                }
            }
            aRetStr = aPlayer.Name + " \"" + aSqd.ShipClass + "\" class: " +
                aTmpStr;
            mHelpBar.SetText(aRetStr, Color.Black);

            
        }
        /// <summary>
        /// Only the start button acts. Clicks during a running round are ignored; before the end
        /// they start a round, and after it they go back to the main screen.
        /// </summary>
        public void HandleMouseClick(SurfaceItem aCurrentArea,
            int aCurrentX, int aCurrentY) {

            if (aCurrentArea == null) {
                return;
            }
            switch (aCurrentArea.NameValue) {
                case "startbutton":
                    if (mCurrentUpdateNumber != -1) {
                        return;
                    }
                    mStartButton.ClearExisting(aCurrentX, aCurrentY);

                    if (!mEndSequence) {
                        DoARound();
                    } else {
                        // LeaveScreen runs before the switch to the main screen, which then enters
                        // in the BATTLE turn phase.
                        LeaveScreen();
                        Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.BATTLE;
                        Utility.mMainScreen.EnterScreen();
                    }
                    break;
            }
        }
        /// <summary>
        /// Starts a round. The distance between the centres of the first attacker and first
        /// defender ships, divided by 10, gives the number of updates to reach the target.
        /// </summary>
        public void DoARound() {
            mCurrentUpdateNumber = 0;

            BattleDisplaySquadron firstAtk = mAtkDisplaySquadronList.GetItem(0);
            BattleDisplaySquadron firstDef = mDefDisplaySquadronList.GetItem(0);


            int aDist = (int)Globals.Distance2D(
                firstAtk.ShipImageLocCenter.X,
                firstAtk.ShipImageLocCenter.Y,
                firstDef.ShipImageLocCenter.X,
                firstDef.ShipImageLocCenter.Y);

            int aUpdatesToTarget = aDist / 10;

            logger.Debug("DoARound:1: Atk=" + mAtkDisplaySquadronList.GetNumShips() + " ships (" +
                mAtkDisplaySquadronList.Side + "), Def=" +
                mDefDisplaySquadronList.GetNumShips() + " ships (" +
                mDefDisplaySquadronList.Side + "), updatesToT=" +
                aUpdatesToTarget);
            mAtkDisplaySquadronList.Logit("", "DoARound(atk):", NLog.LogLevel.Debug);
                mDefDisplaySquadronList.Logit("", "DoARound(def):", NLog.LogLevel.Debug);

                int i = 0;
            for (; i < mDef.GetCount(); i++) {
                // Every defender squadron gets 0, while attackers get a distance-based value.
                mDef.GetItem(i).InitRound(0);
            }
            i = 0;
            for (; i < mAtk.GetCount(); i++) {
                // The value is 0.44 of the update count plus a random offset from -20 to 19,
                // truncated toward zero. For a distance of 400 (40 updates), 17.6 + 0 - 20 gives
                // -2 and 17.6 + 39 - 20 gives 36.
                int aVar = (int)(aUpdatesToTarget * 0.44 + Utility.random.Next(40) - 20);
                mAtk.GetItem(i).InitRound(aVar);
            }
        }

        /// <summary>
        /// Called only when at least one side has no ships, so the last branch means the defender
        /// alone died. Both players receive the result line.
        /// </summary>
        private void SideDied(bool atkDied, bool defDied, bool aDisplay) {
            string aResult;
            string aMessage;


            if (atkDied && defDied) {
                aMessage = null;
                aResult = mAPlayer.Name + " and " + mDPlayer.Name + " forces destroyed at " +
                    mStar.StarName;
                mMessageFont = Utility.mFontList.GetFont("Arial24Bold");
                mMessageColor = Color.Yellow;
                // When both sides die, the message names the defender as the victor.
                mMessageText = "Both sides destroyed. " + mDPlayer.Name + " victory.";
            } else if (atkDied) {
                aMessage = null;
                aResult = mDPlayer.Name + " victorious at " + mStar.StarName +
                    " (" + mDef.GetNumShips() + " ships left)";
                mMessageFont = Utility.mFontList.GetFont("Arial48Bold");
                mMessageColor = Player.SideToColor(mDPlayer.Side,false);
                mMessageText = mDPlayer.Name + " Victory!";
            } else {
                aMessage = mDPlayer.Side + "_Attacker " + mAPlayer.Name + " had " +
                    mAtk.GetNumShips() + " ships left";
                // Only an attacker win adds a star message and clears the star's RelocTo and
                // TempRelocTo.
                mStar.Messages.Add(aMessage);
                aResult = mAPlayer.Name + " victorious at " + mStar.StarName +
                    " (" + mAtk.GetNumShips() + " ships left)";
                mMessageFont = Utility.mFontList.GetFont("Arial48Bold");
                mMessageColor = Player.SideToColor(mAPlayer.Side, false); 
                mMessageText = mAPlayer.Name + " Victory!";

                mStar.RelocTo = null;
                mStar.TempRelocTo = null;
            }

            logger.Info(CLASS_NAME + ".DoARound: result=" +
                aResult);
            mAPlayer.MessageL.Add(aResult);
            mDPlayer.MessageL.Add(aResult);
            // Background battles skip the layout; only the shown message is centred above the help
            // bar.
            if (aDisplay) {
                Vector2 byExtent = mMessageFont.MeasureString(mMessageText);
                mMessageLoc = new Vector2(
                (ScreenDimensions.mClientWidth - byExtent.X) / 2,
                mHelpBar.BorderBox.Top - byExtent.Y - 10);
            }

        }
        #region Draw

        /// <summary>
        /// Draws in this order: background, planet, attacker name and squadrons, defender name and
        /// squadrons, message, button, torpedoes, help bar, surfaces.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {

            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // Draw planet
            aSpriteBatch.Draw(mPlanetImage, mPlanetRect, Color.White);

            //Name of atk 
            aSpriteBatch.DrawString(Utility.mFontList.GetFont("Arial24Bold"),
                mAPlayer.Name, atkDescLoc, Player.SideToColor(mAtk.Side, true));

            mAtkDisplaySquadronList.Draw(gameTime, aSpriteBatch);

            // Name of def
            aSpriteBatch.DrawString(Utility.mFontList.GetFont("Arial24Bold"),
                mDPlayer.Name, defDescLoc, Player.SideToColor(mDef.Side, true));
            mDefDisplaySquadronList.Draw(gameTime, aSpriteBatch);

            // Message text
            aSpriteBatch.DrawString(mMessageFont, mMessageText, mMessageLoc,
                mMessageColor);
            mStartButton.Draw(gameTime, aSpriteBatch);
            foreach(Torpedo aTorp in mTorpedoList) {
                aTorp.Draw(aSpriteBatch);
            }
            mHelpBar.Draw(gameTime, aSpriteBatch);
            base.DrawSurfaces(gameTime, aSpriteBatch);
        }

        #endregion

    }
}
