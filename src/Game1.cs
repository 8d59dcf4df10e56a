/*
 * Runs the game on the XNA Game class. It sets up the window and view rectangle, then loads
 * textures, sprite sheets, sounds, fonts, every screen object, the drop-down menu bar and the help
 * XML into static fields on Utility. After that it sends each frame's input, updates and drawing
 * to whichever screen Utility.mCurrentScreen names. All shared state (current screen, hovered area
 * and its coordinates, mouse and keyboard snapshots) lives on Utility, so this class keeps only
 * the graphics manager and sprite batch. Menu commands change screens by setting mCurrentScreen
 * and calling the target screen's EnterScreen. Load order matters, because the menu bar and help
 * list look up textures and fonts by name.
 */
using System;
using System.IO;
using NLog;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach {
    /// <summary>
    /// Top-level game object. The framework constructs it once, calls Initialize (which triggers
    /// LoadContent), then calls Update and Draw every frame until Exit, and finally OnExiting.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// Short class name used as a prefix in log messages, so log lines stay correct if the
        /// class is renamed.
        /// </summary>
        public static string CLASS_NAME = typeof(Game1).Name;
        #region Fields

        /// <summary>
        /// One logger for every method in this class. Messages also carry their own method prefixes
        /// so the log shows where each line came from.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created in the constructor. It must exist before ScreenDimensions.InitDisplay can size
        /// the back buffer from it.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Shared by every screen's Draw call and by the menu bar. It is created in LoadContent,
        /// once the GraphicsDevice exists.
        /// </summary>
        SpriteBatch spriteBatch;

        #endregion

        #region Constructors

        /// <summary>
        /// Any exception during window setup is logged and turned into Exit, so a bad display setup
        /// ends the game instead of leaving it half-built.
        /// </summary>
        public Game1() {
            try { 
                graphics = new GraphicsDeviceManager(this);
                // Every Content.Load and SpriteFontItem/TextureItem name below resolves relative
                // to this folder, e.g. "Sounds/torp1" becomes Content/Sounds/torp1.xnb.
                Content.RootDirectory = "Content";
                // Must run before the next lines, which read mClientWidth and mClientHeight, the
                // values this call sets.
                ScreenDimensions.InitDisplay(graphics);
                // The playable view leaves a 300-pixel strip at the side and 125 pixels of height
                // for the menu bar and panels. For example, a 1280x800 client gives a 980x675
                // view.
                Utility.mViewWidth = ScreenDimensions.mClientWidth - 300;
                Utility.mViewHeight = ScreenDimensions.mClientHeight - 125;
                // The view starts at (10,70), below the menu bar. With the 980x675 example it
                // covers x 10 to 990 and y 70 to 745, leaving 290 pixels to its right and 55
                // below.
                Utility.mViewArea = new Rectangle(10, 70, Utility.mViewWidth, Utility.mViewHeight);
                // Logs the screen, client and view sizes so layout problems can be checked against
                // the actual display values.
                logger.Info("Game1:1: scrn (" + Utility.mScreenWidth + "," + Utility.mScreenHeight + 
                    "), client (" + ScreenDimensions.mClientWidth + "," + ScreenDimensions.mClientHeight +
                    "), view (" + Utility.mViewWidth + "," + Utility.mViewHeight + ")");
                logger.Info("Game1:2: GameWindow= " + Window.ClientBounds);
            } catch (Exception ex) {
                // Logs the whole exception text, stack trace included, because the game exits
                // right after this.
                logger.Error("Game1: Got exception '" + ex + "'");
                // Exit only asks the framework to close. The constructor still returns normally,
                // which is why OnExiting null-checks the music instance that may never have been
                // created.
                Exit();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Seeds the input snapshots, then lets the framework run LoadContent through
        /// base.Initialize, then moves the window.
        /// </summary>
        protected override void Initialize() {
            logger.Info("Game1.Initialize: start");
            IsMouseVisible = true;

            // Current and previous snapshots are set equal. On the first Update, previous then
            // holds a real reading, so keys already down at startup are skipped by
            // HandlePressedKeys rather than reported as new presses.
            Utility.mouseStateCurrent = Mouse.GetState();
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            Utility.keyboardStateCurrent = Keyboard.GetState();
            Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;

            // Call before InitImages && constructors
            base.Initialize();
            // By this point LoadContent has run, so this log shows the window bounds after
            // graphics setup and before the reposition below.
            logger.Info("Initialize:2: GameWindow= " + Window.ClientBounds);


            // The game window is placed at (4,3) on the desktop.
            Window.Position = new Point(4, 3);
            logger.Info("Initialize:3: (After) GameWindow= " + Window.ClientBounds);

        }

        /// <summary>
        /// Loads help definitions into Utility.mHelpList. It needs mFontList and mTextureList to be
        /// filled already, because ReadFile receives both lists. Returns false on the first failed
        /// read, and LoadContent then exits.
        /// </summary>
        private bool ReadListsFromXml() {
            // A fresh list on every call, so calling this again replaces earlier help data rather
            // than adding to it.
            Utility.mHelpList = new HelpList();
            // The font count is logged because an empty font list here would mean InitFonts did
            // not run first.
            logger.Info("ReadListsFromXml: mFontList cnt=" + Utility.mFontList.GetCount());
            bool result = Utility.mHelpList.ReadFile("XML/help.xml", Utility.mFontList, Utility.mTextureList);
            if (result == false) {
                logger.Error("ReadListsFromXml: Read help.xml failed, returning false");
                return false;
            }
            // Dumps the parsed help list at Debug level. It is only visible when the logger allows
            // Debug output.
            Utility.mHelpList.Logit("", "ReadListsFromXml: Read HelpList:", LogLevel.Debug);

            logger.Info("ReadListsFromXml: returning success");
            return true;
        }

        /// <summary>
        /// Builds the single menu bar shown on every screen. HandleMenuBarClick switches on the
        /// second DropMenuItem argument (the command string), so the strings used here, such as
        /// "newscen", "load" and "endturn", must match the case labels there exactly.
        /// </summary>
        public void LoadMenuBar() {
            // Fonts are fetched through Utility by index, so InitFonts must have filled mFontList
            // before this runs.
            SpriteFont consolas10Bold = Utility.GetConsolasBoldFont(1);
            Microsoft.Xna.Framework.Color myColor = Microsoft.Xna.Framework.Color.Black;

            // The bar spans the full client width. Its "black" and "white" textures come from
            // mTextureList, so InitImages must run first.
            Utility.mMenuBar = new DropMenuBar(Utility.mTextureList.GetTexture2D("black"),
                    Utility.mTextureList.GetTexture2D("white"), consolas10Bold, myColor,
                    ScreenDimensions.mClientWidth);

            // Menu titles have an empty command string, so the command dispatch has nothing to act
            // on for them.
            DropMenuItem fileMenu = new DropMenuItem("File", "", true);
            DropMenuItem commandMenu = new DropMenuItem("Command", "", true);
            DropMenuItem aboutMenu = new DropMenuItem("Help", "", true);

            DropMenuList fileMenuList = new DropMenuList(fileMenu);
            fileMenuList.AddItem(new DropMenuItem("New Scenario", "newscen", true));
            fileMenuList.AddItem(new DropMenuItem("Load Game", "load", true));
            // The third argument is the item's starting flag. Items passed false here, such as
            // Save and every Command entry, are the ones later switched by MakeCommandActive or
            // OnlyActiveCommands.
            fileMenuList.AddItem(new DropMenuItem("Save Game", "save", false));
            fileMenuList.AddItem(new DropMenuItem("Exit", "exit", true));
            Utility.mMenuBar.AddItem(fileMenuList);

            DropMenuList commandMenuList = new DropMenuList(commandMenu);
            commandMenuList.AddItem(new DropMenuItem("Alliances", "alliance", false));
            commandMenuList.AddItem(new DropMenuItem("Technology", "technology", false));
            commandMenuList.AddItem(new DropMenuItem("Ship Design", "shipdesign", false));
            commandMenuList.AddItem(new DropMenuItem("Messages", "messages", false));
            commandMenuList.AddItem(new DropMenuItem("Prod Report", "prodmessages", false));
            commandMenuList.AddItem(new DropMenuItem("Org for Balance", "orgbalance", false));
            commandMenuList.AddItem(new DropMenuItem("Org for Growth", "orggrow", false));
            commandMenuList.AddItem(new DropMenuItem("Org for Production", "orgproduction", false));
            commandMenuList.AddItem(new DropMenuItem("Org for Research", "orgresearch", false));
            // The Debug View entry is enabled only when Utility.mAllowDebugView is set, and the
            // "debugview" handler checks the same flag again before toggling.
            commandMenuList.AddItem(new DropMenuItem("Debug View", "debugview", Utility.mAllowDebugView));
            Utility.mMenuBar.AddItem(commandMenuList);

            DropMenuList aboutMenuList = new DropMenuList(aboutMenu);
            aboutMenuList.AddItem(new DropMenuItem("About", "about", true));
            aboutMenuList.AddItem(new DropMenuItem("Instructions", "instruc", true));
            Utility.mMenuBar.AddItem(aboutMenuList);

            // A titled list with no items and an empty command, added between Help and End Turn.
            DropMenuItem blankMenu = new DropMenuItem("---", "", false);
            DropMenuList blankMenuList = new DropMenuList(blankMenu);
            Utility.mMenuBar.AddItem(blankMenuList);

            // End Turn is a top-level entry with its own command. It is handled only while the
            // main screen is showing.
            DropMenuItem endMenu = new DropMenuItem("End Turn", "endturn", false);
            DropMenuList endMenuList = new DropMenuList(endMenu);
            Utility.mMenuBar.AddItem(endMenuList);

            // Called once, after every list has been added, so it covers the full set of menus.
            Utility.mMenuBar.Propagate();

            // Empty info line that separates the menu dump below from earlier log output.
            logger.Info("");
            Utility.mMenuBar.Logit("", "LoadMenuBar: After load:", LogLevel.Debug);
        }

        /// <summary>
        /// Called by the framework during base.Initialize. It loads resources first, then builds
        /// screens, then the menu bar, and reads the help XML last.
        /// </summary>
        protected override void LoadContent() {
            logger.Info("Game1.LoadContent: start");
            // Needs GraphicsDevice, which exists only from this point on, so it cannot be created
            // in the constructor.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Textures load first. The "error" texture becomes the default fallback for later
            // ones, and the sprite sheets, menu bar and screens look textures up by name.
            InitImages();
            // Throws on any missing sheet definition. Nothing here catches it, so the exception
            // leaves LoadContent and stops start-up.
            InitSpriteSheets();
            // Need this before constructors for sounds
            InitSounds();
            // Fonts load after sounds but before every screen constructor and before LoadMenuBar,
            // both of which fetch fonts through Utility.
            InitFonts();

            // Screen objects are built only after all resource lists are filled, because their
            // constructors can read the shared Utility lists.
            Utility.mScenarioList = new ScenarioList();
            Utility.mIntroScreen = new IntroScreen();
            Utility.mMainScreen = new MainScreen();
            Utility.mMessageScreen = new MessageScreen();
            Utility.mTechnologyScreen = new TechnologyScreen();
            Utility.mShipDesignScreen = new ShipDesignScreen();
            Utility.mBattleScreen = new BattleScreen();
            Utility.mLoadSaveScreen = new LoadSaveScreen();
            // The instructions screen takes a light-gray background, two fonts, two colours and a
            // white texture, fetched by name and size index.
            Texture2D ltGrayTx = Utility.mTextureList.GetTexture2D("ltgray");
            SpriteFont aboutTitleFont = Utility.GetArialBoldFont(6);
            SpriteFont aboutFont = Utility.GetArialBoldFont(5);
            Texture2D whiteTx = Utility.mTextureList.GetTexture2D("white");
            Utility.mInstrucScreen = new InstrucScreen(ltGrayTx, "About Delus Reach", aboutTitleFont, aboutFont,
                    Microsoft.Xna.Framework.Color.Blue, Microsoft.Xna.Framework.Color.White,
                    whiteTx);

            // The about screen uses the "mcloud" texture as its background. If that name is
            // missing, TextureList lookup behaviour decides what is drawn.
            Texture2D cloudTx = Utility.mTextureList.GetTexture2D("mcloud");
            SpriteFont aboutFont2 = Utility.GetArialBoldFont(6);
            SpriteFont aboutFont3 = Utility.GetArialBoldFont(5);
            Utility.mAboutScreen = new AboutScreen(cloudTx, "About Delus Reach",
                       "Copyright 2011-2015 by Jordan Vale", aboutFont2, aboutFont3,
                       Microsoft.Xna.Framework.Color.Blue, Microsoft.Xna.Framework.Color.White);

            Utility.mNewScenarioScreen = new NewScenarioScreen();
            Utility.mAllianceScreen = new AllianceScreen();

            // The game always starts on the intro screen with no hovered area. The -1 coordinates
            // match the "nothing under the mouse" value that GetMouseArea returns.
            Utility.mCurrentScreen = Utility.GameScreen.INTRO;
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
            // Built after the screens and fonts exist. Menu items then start with the enabled
            // flags set in LoadMenuBar.
            LoadMenuBar();
            // After screens loaded to use fonts 
            if (!ReadListsFromXml()) {
                logger.Error("Game1.LoadContent: failed to read in at least 1 definition file");
                // Exit is asynchronous, so the line after this still runs and mClassList is still
                // created even when the XML read failed.
                Exit();
            }
            Utility.mClassList = new ShipClassList();
        }

        /// <summary>
        /// Loads each named font into mFontList. The first font that loads becomes defaultFont, and
        /// every later SpriteFontItem receives it.
        /// </summary>
        private void InitFonts() {
            SpriteFontItem fbi;
            // Starts null, so the first item (Consolas10) gets no fallback. Only items created
            // after one successful load receive a non-null default.
            SpriteFont defaultFont = null;
            logger.Info("InitFonts:1:");
            Utility.mFontList = new SpriteFontList();
            fbi = new SpriteFontItem(Content, "Consolas10", "Consolas", 10, false, defaultFont);
            // Set once only: after the first non-null font, the condition is false for every later
            // item. For example, if Consolas10 fails and Consolas10Bold loads, every item from
            // Consolas12Bold onward gets Consolas10Bold.
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            // Items are added even when their font is null, so the list count equals the number of
            // names tried, not the number that loaded.
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas10Bold", "Consolas", 10, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas12Bold", "Consolas", 12, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas14Bold", "Consolas", 14, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas18Bold", "Consolas", 18, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas22Bold", "Consolas", 22, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas24Bold", "Consolas", 24, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas36Bold", "Consolas", 36, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
                fbi = new SpriteFontItem(Content, "Consolas48Bold", "Consolas", 48, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Consolas72Bold", "Consolas", 72, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);

            // The Arial set uses the same pattern and keeps the default chosen among the Consolas
            // fonts, if one loaded.
            fbi = new SpriteFontItem(Content, "Arial10", "Arial", 10, false, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial12", "Arial", 12, false, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial12Bold", "Arial", 12, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial14Bold", "Arial", 14, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial18Bold", "Arial", 18, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial24Bold", "Arial", 24, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial36Bold", "Arial", 36, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            // Arial36 is the only regular-weight Arial above size 12. It is added after
            // Arial36Bold, so both sizes are present under different names.
            fbi = new SpriteFontItem(Content, "Arial36", "Arial", 36, false, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial48Bold", "Arial", 48, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            fbi = new SpriteFontItem(Content, "Arial72Bold", "Arial", 72, true, defaultFont);
            if (defaultFont == null && fbi.SpriteFontValue != null)
                defaultFont = fbi.SpriteFontValue;
            Utility.mFontList.AddItem(fbi);
            // Dumps every font item at Debug level so failed loads can be seen in the log.
            Utility.mFontList.Logit("", CLASS_NAME + ".InitFonts:", LogLevel.Debug);
        }

        /// <summary>
        /// Loads "error" first and then every compiled texture found on disk into a new
        /// mTextureList, sharing one fallback texture.
        /// </summary>
        private void InitImages() {
            // Filled by the first texture that loads, normally "error", and passed by ref so
            // AddTexture can set it.
            Texture2D defaultTx = null;
            logger.Info("InitImages:1:");

            Utility.mTextureList = new TextureList();
            // Added before the directory scan so that, if it loads, it becomes the fallback passed
            // to every later texture.
            AddTexture(Utility.mTextureList, "error", ref defaultTx);

            // Path is relative to the process working directory, not to Content.RootDirectory.
            // Directory.GetFiles throws if the folder is missing, and its result order is not
            // guaranteed.
            string[] files = Directory.GetFiles("./Content/Textures", "*.xnb");
            foreach (String file in files) {
                // Converts the file path into the content name passed to AddTexture, which loads
                // it from the "Textures" folder.
                string umsg = Utility.StripFrontBack(file);
                logger.Debug("InitImages: AddImages(" + umsg + ")");
                AddTexture(Utility.mTextureList, umsg, ref defaultTx);
            }
            logger.Info(CLASS_NAME + ".InitImages: mTextureList has " + Utility.mTextureList.GetCount() + " images");
        }

        /// <summary>
        /// Pairs each strip image name with its XML frame definition. Any failed ReadFile throws
        /// right away, so later sheets are never created after the first failure.
        /// </summary>
        private void InitSpriteSheets() {
            Utility.mPlayerABackSheet = new SpriteSheetList("playerabackstrip.png");
            // The sheet is constructed before ReadFile, so the Utility field already refers to the
            // object when reading fails and the exception is thrown.
            if (Utility.mPlayerABackSheet.ReadFile("XML/playerabackstrip.xml") == false) {
                logger.Error("InitImages: Failed to load playerabackstrip.xml");
                throw new Exception("Failed to load playerabackstrip.xml");
            }
            Utility.mPlayerBackSheet = new SpriteSheetList("playerbackstrip.png");
            if (Utility.mPlayerBackSheet.ReadFile("XML/playerbackstrip.xml") == false) {
                logger.Error("InitImages: Failed to load playerbackstrip.xml");
                throw new Exception("Failed to load playerbackstrip.xml");
            }
            Utility.mPlayerAForwSheet = new SpriteSheetList("playeraforwstrip.png");
            if (Utility.mPlayerAForwSheet.ReadFile("XML/playeraforwstrip.xml") == false) {
                logger.Error("InitImages: Failed to load playeraforwstrip.xml");
                throw new Exception("Failed to load playeraforwstrip.xml");
            }
            Utility.mPlayerForwSheet = new SpriteSheetList("playerforwstrip.png");
            if (Utility.mPlayerForwSheet.ReadFile("XML/playerforwstrip.xml") == false) {
                logger.Error("InitImages: Failed to load playerforwstrip.xml");
                throw new Exception("Failed to load playerforwstrip.xml");
            }
            Utility.mFleetSheet = new SpriteSheetList("fleetstrip.png");
            if (Utility.mFleetSheet.ReadFile("XML/fleetstrip.xml") == false) {
                logger.Error("InitImages: Failed to load fleetstrip.xml");
                throw new Exception("Failed to load fleetstrip.xml");
            }
            // The fleet and three ship strips are dumped at Debug level after loading. The four
            // player strips are not.
            Utility.mFleetSheet.LogitL("", "Fleetstrip.xml:", LogLevel.Debug);
            Utility.mShipFrontSheet = new SpriteSheetList("shipfrontstrip.png");
            if (Utility.mShipFrontSheet.ReadFile("XML/shipfrontstrip.xml") == false) {
                logger.Error("InitImages: Failed to load shipfrontstrip.xml");
                throw new Exception("Failed to load shipfrontstrip.xml");
            }
            Utility.mShipFrontSheet.LogitL("", "shipfrontstrip.xml:", LogLevel.Debug);
            Utility.mShipCenterSheet = new SpriteSheetList("shipcenterstrip.png");
            if (Utility.mShipCenterSheet.ReadFile("XML/shipcenterstrip.xml") == false) {
                logger.Error("InitImages: Failed to load shipcenterstrip.xml");
                throw new Exception("Failed to load shipcenterstrip.xml");
            }
            Utility.mShipCenterSheet.LogitL("", "shipCenterstrip.xml:", LogLevel.Debug);
            Utility.mShipBackSheet = new SpriteSheetList("shipbackstrip.png");
            if (Utility.mShipBackSheet.ReadFile("XML/shipbackstrip.xml") == false) {
                logger.Error("InitImages: Failed to load shipbackstrip.xml");
                throw new Exception("Failed to load shipbackstrip.xml");
            }
            Utility.mShipBackSheet.LogitL("", "shipbackstrip.xml:", LogLevel.Debug);
        }

        /// <summary>
        /// Creates one TextureItem from Content/Textures and adds it to aList. It also records the
        /// first non-null texture in defaultTx for later calls.
        /// </summary>
        private void AddTexture(TextureList aList, string aContentName, ref Texture2D defaultTx) {
            TextureItem fbi = new TextureItem(Content, "Textures", aContentName, defaultTx);
            // Only the first texture that loads becomes the default. After that defaultTx is
            // non-null and this test is always false.
            if (defaultTx == null && fbi.TextureValue != null)
                defaultTx = fbi.TextureValue;
            aList.AddItem(fbi);
        }

        /// <summary>
        /// Loads songs and effects into Utility and prepares the reusable instances. It also starts
        /// the looping background music, so music plays from load time on.
        /// </summary>
        private void InitSounds() {
            logger.Info("InitSounds:1:");
            // The Song is loaded from "Sounds/torp1" while the torpedo effect below uses
            // "Sounds/torp2", so the two fields refer to different assets.
            Utility.mHyperSong = Content.Load<Song>("Sounds/torp1");
            Utility.mTorp2Fire = Content.Load<SoundEffect>("Sounds/torp2");
            // Three separate instances of one effect let up to three torpedo sounds overlap,
            // because a SoundEffectInstance plays only one sound at a time.
            Utility.mTorpFireInstance = Utility.mTorp2Fire.CreateInstance();
            Utility.mTorpFireInstance.Volume = 0.8f;
            Utility.mTorpFireInstance2 = Utility.mTorp2Fire.CreateInstance();
            Utility.mTorpFireInstance2.Volume = 0.8f;
            Utility.mTorpFireInstance3 = Utility.mTorp2Fire.CreateInstance();
            Utility.mTorpFireInstance3.Volume = 0.8f;
            Utility.mBoom = Content.Load<SoundEffect>("Sounds/boom");
            Utility.mBoomInstance = Utility.mBoom.CreateInstance();
            Utility.mBoomInstance.Volume = 1.0f;
            // Click, error and other short effects are kept as SoundEffect, not instances.
            // HandleMouseClick plays mClickSound with a one-shot Play call.
            Utility.mClickSound = Content.Load<SoundEffect>("Sounds/typekey");
            Utility.mErrorSound = Content.Load<SoundEffect>("Sounds/beeprobo");
            Utility.mZzzt = Content.Load<SoundEffect>("Sounds/zzzt");
            Utility.mHyper1 = Content.Load<SoundEffect>("Sounds/hyper1");
            Utility.mMainMusic = Content.Load<SoundEffect>("Sounds/Look_Outmusic2");
            Utility.mMainMusicInstance = Utility.mMainMusic.CreateInstance();
            // Loops forever at one third volume. It is stopped only in OnExiting.
            Utility.mMainMusicInstance.IsLooped = true;
            Utility.mMainMusicInstance.Volume = 0.33f;
            // Playback starts here, inside LoadContent, before any screen has been drawn.
            Utility.mMainMusicInstance.Play();
            logger.Info("InitSounds:1: MainMusic State=" + Utility.mMainMusicInstance.State);

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload all content.
        /// </summary>
        protected override void UnloadContent() {
        }

        /// <summary>
        /// Checks the quit keys, then handles mouse before keyboard, then runs the current screen's
        /// per-frame update, and finally calls base.Update.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            #region Main Menu, Controller Support

            /* FOR XBOX CONTROLLERS */
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back ==
                ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape)) {
                // Escape or the first gamepad's Back button exits from any screen. Exit takes
                // effect after this frame, so the rest of Update still runs.
                Exit();
            }

            #endregion
            // Mouse input is handled before keyboard input, so a click and a key press in the same
            // frame run in that order.
            GetInput();
            GetKeyboardInput();

            PerformUpdates(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Shifts the stored keyboard snapshot before reading a new one. This order is what lets
        /// HandlePressedKeys detect keys that went down this frame.
        /// </summary>
        public void GetKeyboardInput() {
            Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;
            Utility.keyboardStateCurrent = Keyboard.GetState();

            HandlePressedKeys();
        }

        /// <summary>
        /// Shifts the mouse snapshots, then works out the hovered area, sends a move when the area
        /// or coordinates changed, and sends a click if one happened.
        /// </summary>
        public void GetInput() {
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            Utility.mouseStateCurrent = Mouse.GetState();
            // When nothing about the mouse changed since last frame, the area lookup and click
            // check are skipped entirely.
            if (!Utility.MouseStateChanged())
                return;

            SurfaceItem cArea;
            int cX, cY;
            GetMouseArea(out cArea, out cX, out cY);
            // A move is reported if the hovered area or either coordinate differs. This includes
            // moving from an area to nothing, where cArea is null and the coordinates are -1.
            if (Utility.mCurrentArea != cArea || Utility.mCurrentX != cX || Utility.mCurrentY != cY)
                HandleMouseMove(cArea, cX, cY);

            // The click is handled after HandleMouseMove has updated mCurrentArea, so the click
            // goes to the area now under the cursor.
            if (Utility.MouseWasClicked())
                 HandleMouseClick();
        }

        /// <summary>
        /// Edge-triggered key handling: only keys down now that were up in the previous snapshot
        /// are sent on. A key held for three frames produces one HandlePressedKey call.
        /// </summary>
        private void HandlePressedKeys() {
            int i;
            Keys[] prsdKeys;

            prsdKeys = Utility.keyboardStateCurrent.GetPressedKeys();
            // GetPressedKeys returns an array, so this branch only logs and returns.
            if (prsdKeys == null) {
                logger.Error("HandlePressedKeys: Got null pressed_Key, returning");
                return;
            }
            for (i = 0; i < prsdKeys.Length; i++) {
                Keys cKey = prsdKeys[i];
                // Skips keys that were already down last frame, which stops key repeat while a key
                // is held.
                if (Utility.keyboardStatePrevious.IsKeyDown(cKey))
                    continue;
                logger.Debug("HandlePressedKeys: Got keyItem=" + (int)cKey);
                HandlePressedKey(cKey);
            }
        }

        /// <summary>
        /// Only the ship-design screen and the shared load/save screen take keyboard input. On
        /// every other screen, presses are dropped.
        /// </summary>
        public void HandlePressedKey(Keys aKey) {
            switch (Utility.mCurrentScreen) {
                case Utility.GameScreen.SHIPDESIGN:
                    Utility.mShipDesignScreen.HandlePressedKey(Utility.keyboardStateCurrent, aKey);
                    break;
                case Utility.GameScreen.LOAD:
                case Utility.GameScreen.SAVE:
                    Utility.mLoadSaveScreen.HandlePressedKey(Utility.keyboardStateCurrent, aKey);
                    break;
            }
        }

        /// <summary>
        /// Finds which surface is under the mouse and the coordinates inside it. The menu bar is
        /// checked first and takes priority over the current screen.
        /// </summary>
        public void GetMouseArea(out SurfaceItem newArea, out int newX, out int newY) {
            Utility.mMenuBar.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
            // The menu bar reports -1 when the mouse is not over it. Any other value means the
            // menu owns the mouse, and newY keeps whatever the menu reported.
            if (newX != -1) {
                newArea = Utility.mMenuBar;
                return;
            }
            switch (Utility.mCurrentScreen) {
                case Utility.GameScreen.INTRO:
                    newArea = Utility.mIntroScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.ABOUT:
                    newArea = Utility.mAboutScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.BATTLE:
                    newArea = Utility.mBattleScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.TECHNOLOGY:
                    newArea = Utility.mTechnologyScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.SHIPDESIGN:
                    newArea = Utility.mShipDesignScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.ALLIANCE:
                case Utility.GameScreen.VICTORY:
                    newArea = Utility.mAllianceScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    return;
                case Utility.GameScreen.INSTRUC:
                    newArea = Utility.mInstrucScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    // A break here has the same effect as return, because nothing follows the
                    // switch. Both outputs are set by the screen call.
                    break;
                #region Load/Save Section
                case Utility.GameScreen.LOAD:
                case Utility.GameScreen.SAVE:
                    newArea = Utility.mLoadSaveScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;
                #endregion
                case Utility.GameScreen.MAIN:
                    newArea = Utility.mMainScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;
                case Utility.GameScreen.MESSAGE:
                    newArea = Utility.mMessageScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;
                case Utility.GameScreen.NEWSCEN:
                    newArea = Utility.mNewScenarioScreen.GetMouseArea(Utility.mouseStateCurrent, out newX, out newY);
                    break;
                // For screens with no mouse handling, this returns no area and -1 coordinates. The
                // result equals the reset state, so no hover change is reported while the mouse
                // stays off the menu.
                default:
                    newArea = null;
                    newX = -1;
                    newY = -1;
                    return;
            }
        }


        /// <summary>
        /// Ends hover on the old area, stores the new area and coordinates on Utility, then starts
        /// hover on the new one. Leave must happen before the fields are overwritten, because it
        /// needs the old values.
        /// </summary>
        public void HandleMouseMove(SurfaceItem aNewArea, int aNewX, int aNewY) {
            string newDerived = "(null)";
            // The derived type name is only used for the trace line below. A null area is logged
            // as "(null)".
            if (aNewArea != null)
                newDerived = aNewArea.GetDerivedType();
            logger.Trace("HandleMouseMove: aNewArea=" + newDerived + ", aNewX=" + aNewX);
            // Leaving menu
            if (Utility.mCurrentArea != null && Utility.mCurrentArea.GetDerivedType() == "DropMenuBar") {
                DropMenuBar menu = (DropMenuBar)Utility.mCurrentArea;
                // Clears the menu highlight at the previous position, still held in mCurrentX and
                // mCurrentY.
                menu.ClearExisting(Utility.mCurrentX, Utility.mCurrentY);
            } else {
                // Each screen gets the old area and coordinates, which may be null and -1, and
                // clears its own highlight.
                switch (Utility.mCurrentScreen) {
                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.BATTLE:
                        Utility.mBattleScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.TECHNOLOGY:
                        Utility.mTechnologyScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.SHIPDESIGN:
                        Utility.mShipDesignScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.ALLIANCE:
                    case Utility.GameScreen.VICTORY:
                        Utility.mAllianceScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    #region Load/Save Section
                    case Utility.GameScreen.LOAD:
                    case Utility.GameScreen.SAVE:
                        Utility.mLoadSaveScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    #endregion
                    case Utility.GameScreen.MAIN:
                        Utility.mMainScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.NEWSCEN:
                        Utility.mNewScenarioScreen.ClearExisting(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    default:
                        break;
                }
            }
            // From here on, mCurrentArea and the coordinates describe the new position.
            // HandleMouseClick and HandleMenuBarClick read these fields.
            Utility.mCurrentArea = aNewArea;
            Utility.mCurrentX = aNewX;
            Utility.mCurrentY = aNewY;
            // Entering menu
            if (Utility.mCurrentArea != null && Utility.mCurrentArea.GetDerivedType() == "DropMenuBar") {
                DropMenuBar menu = (DropMenuBar)Utility.mCurrentArea;
                menu.NewMouseLoc(Utility.mCurrentX, Utility.mCurrentY);
            } else {
                switch (Utility.mCurrentScreen) {
                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.BATTLE:
                        Utility.mBattleScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.TECHNOLOGY:
                        Utility.mTechnologyScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.SHIPDESIGN:
                        Utility.mShipDesignScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.ALLIANCE:
                    case Utility.GameScreen.VICTORY:
                        Utility.mAllianceScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    #region Load/Save Section
                    case Utility.GameScreen.LOAD:
                    case Utility.GameScreen.SAVE:
                        Utility.mLoadSaveScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    #endregion
                    case Utility.GameScreen.MAIN:
                        Utility.mMainScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.NEWSCEN:
                        Utility.mNewScenarioScreen.NewMouseLoc(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Plays a click sound, then sends the click either to the menu bar handler or to the
        /// current screen's handler, using the area stored by the last move.
        /// </summary>
        private void HandleMouseClick() {
            logger.Debug(CLASS_NAME + ".HandleMouseClick:1: Current Screen=" +
                Utility.mCurrentScreen + ", Area=" + Utility.mCurrentArea +
                ", X=" + Utility.mCurrentX + ", Y=" + Utility.mCurrentY);
                // The sound plays at half volume even when nothing is under the cursor, because
                // the null check comes after it.
                Utility.mClickSound.Play(0.5f, 0, 0);
                // A click over no area does nothing beyond the sound.
                if (Utility.mCurrentArea == null)
                    return;
            // Menu clicks are handled here, in HandleMenuBarClick, and not by a screen.
            if (Utility.mCurrentArea.GetDerivedType() == "DropMenuBar") {
                DropMenuBar menu = (DropMenuBar)Utility.mCurrentArea;
                HandleMenuBarClick(menu);
            } else {
                // Screens receive the stored area and coordinates. The click position is the last
                // one recorded by HandleMouseMove.
                switch (Utility.mCurrentScreen) {
                    case Utility.GameScreen.ABOUT:
                        Utility.mAboutScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.BATTLE:
                        Utility.mBattleScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INTRO:
                        Utility.mIntroScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.TECHNOLOGY:
                        Utility.mTechnologyScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.SHIPDESIGN:
                        Utility.mShipDesignScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.ALLIANCE:
                    case Utility.GameScreen.VICTORY:
                        Utility.mAllianceScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.INSTRUC:
                        Utility.mInstrucScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.LOAD:
                    case Utility.GameScreen.SAVE:
                        Utility.mLoadSaveScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.MAIN:
                        Utility.mMainScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.MESSAGE:
                        Utility.mMessageScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    case Utility.GameScreen.NEWSCEN:
                        Utility.mNewScenarioScreen.HandleMouseClick(Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Turns a menu click into a command string and acts on it. Most commands change screens
        /// and then reset the hover state.
        /// </summary>
        public void HandleMenuBarClick(DropMenuBar menu) {
            Player cPlayer;
            // The command is looked up from the stored menu coordinates. A null result means no
            // item was hit.
            String cmd = menu.GetCommand(Utility.mCurrentX, Utility.mCurrentY);
            // All open drop-downs close before the command runs, including when the command turns
            // out to be null.
            menu.ClearAllExisting();
            logger.Info(CLASS_NAME + ".HandleMenuBarClick: Got cmd '" + cmd + "'");
            if (cmd == null)
                return;
            switch (cmd) {
                case "about":
                    // About does not call LeaveCurrentScreen. It limits the menu to the
                    // ABOUT_ACTIVECMD set, keeping Debug View if it is allowed.
                    Utility.mCurrentScreen = Utility.GameScreen.ABOUT;
                    Utility.OnlyActiveCommands(Utility.ABOUT_ACTIVECMD, Utility.mAllowDebugView);
                    Utility.mAboutScreen.EnterScreen();
                    // Resetting to null and -1 makes the next mouse change count as a move when
                    // anything is under the cursor, so the new screen gets a fresh hover event.
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "debugview":
                    // Toggles only when debug view is allowed. The fleet status refresh and
                    // enabling of Prod Report below run either way.
                    if (Utility.mAllowDebugView)
                        Utility.mDebugView = !Utility.mDebugView;
                    // Reads Utility.mFleetList, so it depends on a fleet list existing when this
                    // command is chosen.
                    Utility.mFleetList.UpdateStatus();
                    menu.MakeCommandActive("prodmessages", true);
                    break;
                case "exit":
                    // Closes the game. The shutdown runs through OnExiting, which stops the music.
                    Exit();
                    break;
                case "instruc":
                    Utility.mCurrentScreen = Utility.GameScreen.INSTRUC;
                    // Limits the menu to load, new scenario, exit, about and instructions. The
                    // list is padded with nulls to the fixed argument count of CreateStringList.
                    Utility.OnlyActiveCommands(Globals.CreateStringList("load", "newscen",
                        "exit", "about", "instruc", null,null,null,null,null,null,null,null,
                        null,null), Utility.mAllowDebugView);
                    // The instructions screen is given the help list read from help.xml in
                    // ReadListsFromXml.
                    Utility.mInstrucScreen.EnterScreen(Utility.mHelpList);
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                #region Load/Save Section
                case "load":
                    // Load and Save share one screen object. The value stored in mCurrentScreen
                    // (LOAD or SAVE), set before EnterScreen, is what tells the two modes apart.
                    Utility.LeaveCurrentScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.LOAD;
                    Utility.mLoadSaveScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "save":
                    Utility.LeaveCurrentScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.SAVE;
                    Utility.mLoadSaveScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                #endregion
                case "newscen":
                    // EnterScreen runs here while mCurrentScreen still holds the previous screen,
                    // and the switch to NEWSCEN happens after it.
                    Utility.LeaveCurrentScreen();
                    Utility.mNewScenarioScreen.EnterScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.NEWSCEN;
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "alliance":
                    Utility.LeaveCurrentScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.ALLIANCE;
                    Utility.mAllianceScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "technology":
                    Utility.LeaveCurrentScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.TECHNOLOGY;
                    Utility.mTechnologyScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "shipdesign":
                    Utility.LeaveCurrentScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.SHIPDESIGN;
                    Utility.mShipDesignScreen.EnterScreen();
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "messages":
                    // If there is no current player, the screen stays as it is, and only the hover
                    // state below is reset.
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    if (cPlayer != null) {
                        Utility.LeaveCurrentScreen();
                        Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
                        // Opens the message screen on the player's general message list, in the
                        // orders phase.
                        Utility.mMessageScreen.EnterScreen(cPlayer.MessageL, WorkingValues.TurnPhase.ORDERS);
                    }
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "orgbalance":
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    // Selections on the main screen are cleared before the planets are reorganised
                    // for the current player with the chosen balance.
                    Utility.mMainScreen.ClearSelections();
                    // The four "org" commands differ only in the Player.Balance value passed here.
                    Utility.mStList.OrganizePlanets(cPlayer, Player.Balance.BALANCED);
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "orggrow":
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    Utility.mMainScreen.ClearSelections();
                    Utility.mStList.OrganizePlanets(cPlayer, Player.Balance.GROWTH);
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "orgproduction":
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    Utility.mMainScreen.ClearSelections();
                    Utility.mStList.OrganizePlanets(cPlayer, Player.Balance.PRODUCTION);
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "orgresearch":
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    Utility.mMainScreen.ClearSelections();
                    Utility.mStList.OrganizePlanets(cPlayer, Player.Balance.RESEARCH);
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "prodmessages":
                    cPlayer = Utility.mAllList.GetCurPlayer();
                    if (cPlayer != null) {
                        Utility.LeaveCurrentScreen();
                        Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
                        // Same message screen as "messages", but fed the player's production
                        // message list.
                        Utility.mMessageScreen.EnterScreen(cPlayer.ProdMessageL, WorkingValues.TurnPhase.ORDERS);
                    }
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case "endturn":
                    // End Turn does nothing unless the main screen is showing. It also leaves the
                    // hover state untouched.
                    if (Utility.mCurrentScreen == Utility.GameScreen.MAIN)
                        Utility.mMainScreen.EndTurn();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the main and battle screens have time-driven updates. Every other screen changes
        /// only in response to input.
        /// </summary>
        public void PerformUpdates(GameTime gameTime) {
            switch (Utility.mCurrentScreen) {
                case Utility.GameScreen.MAIN:
                    Utility.mMainScreen.PerformUpdates(gameTime);
                    break;
                case Utility.GameScreen.BATTLE:
                    Utility.mBattleScreen.PerformUpdates(gameTime);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears to black, draws the current screen over the whole client area, then draws the
        /// menu bar on top, all in one sprite batch.
        /// </summary>
        protected override void Draw(GameTime gameTime) {
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            // Sprites are drawn in call order: the screens draw everything at the same layer depth,
            // which MonoGame's depth sort does not keep in order. The menu bar is drawn last, over the screen.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // A screen value with no case here, such as one missing from this switch, draws
            // nothing but the menu bar.
            switch (Utility.mCurrentScreen) {
                case Utility.GameScreen.ABOUT:
                    Utility.mAboutScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.BATTLE:
                    Utility.mBattleScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.INSTRUC:
                    Utility.mInstrucScreen.Draw(gameTime, spriteBatch,  ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.INTRO:
                    Utility.mIntroScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.TECHNOLOGY:
                    Utility.mTechnologyScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.SHIPDESIGN:
                    Utility.mShipDesignScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.ALLIANCE:
                case Utility.GameScreen.VICTORY:
                    Utility.mAllianceScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                #region Load/Save Section
                case Utility.GameScreen.LOAD:
                case Utility.GameScreen.SAVE:
                    Utility.mLoadSaveScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                #endregion
                case Utility.GameScreen.MAIN:
                    Utility.mMainScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.MESSAGE:
                    Utility.mMessageScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
                case Utility.GameScreen.NEWSCEN:
                    Utility.mNewScenarioScreen.Draw(gameTime, spriteBatch, ScreenDimensions.mClientArea);
                    break;
            }
            // Drawn after the screen in the same Deferred batch, so its drop-downs appear over
            // screen content.
            Utility.mMenuBar.Draw(gameTime, spriteBatch);
            spriteBatch.End();

            // Called after spriteBatch.End, so any framework components draw outside this batch.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Stops the looping music before the framework shuts down. The null check covers an Exit
        /// from the constructor, which happens before InitSounds has run.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args) {
            logger.Info("OnExiting: start");
            if (Utility.mMainMusicInstance != null)
                Utility.mMainMusicInstance.Stop();
            base.OnExiting(sender, args);
        }
        #endregion
    }
}
