/*
 * Lets the current player define ship classes from their Move, Defense and Attack tech levels.
 * EnterScreen must run before Draw or any input, because it builds the proposed class, the name
 * text box, the buttons and the list of the side's existing classes, which the constructor leaves
 * null or empty. Mouse input goes through GetMouseArea, which resolves a surface, and then
 * HandleMouseClick, which dispatches on the surface name. Adding a class reloads the list of
 * existing classes, and deleting one edits it in place. Leaving returns control to the main screen
 * and re-enables the end-turn command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MidaRo.ScXnaLib;
using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
    public class ShipDesignScreen : BaseScreen
    {
        public const string ATITLE = "New Ship Design";
        public const int DEFT_COL_WIDTH = 400;
        public const string CURRENTDESIGN_HEADER = "Current Ship Designs";
        public const string CLASSNAME_SURFACE = "classnameSurface";
        public const string GOBACK_SURFACE = "gobackSurface";
        public const string EXISTINGCLASSES_SURFACE = "existingClassesSurface";
        public static string CLASS_NAME = typeof(ShipDesignScreen).Name;

        private MyButton mGoBackButton;
        private MyButton mAddButton;
        private MyButton mDeleteButton;
        private ShipClassItem mProposedClass;
        private MyTextBox mClassNameBox;
        private TechDefItem.TechType[] mTechs =
        {
            TechDefItem.TechType.ATK,
            TechDefItem.TechType.DEF,
            TechDefItem.TechType.MOVE,
            TechDefItem.TechType.TERRAFORM
        };
        private TechnologyList mCurPlayerTechs;
        private Player mCurPlayer;
        private SpriteFont mHeaderFont;
        private SpriteFont mTextFont;
        private Vector2 mCurrentResearchLoc;
        private Vector2 mShipLoc;
        /// <summary>
        /// Label grid with two rows and three columns. Row 0 holds the "Level n" texts at y 320 and
        /// row 1 holds the tech names at y 360. The columns are Move, Defense and Attack at mCol1,
        /// mCol2 and mCol3.
        /// </summary>
        private Tuple<Vector2, string>[,] mTechCol;
        private int mCol1;
        private int mCol2;
        private int mCol3;
        private TechnologyItem mAtkTech;
        private TechnologyItem mDefTech;
        private TechnologyItem mMoveTech;
        /// <summary>
        /// Created once in the constructor and reused by every SelectBox that LoadExistingClasses
        /// builds.
        /// </summary>
        private MyImageButton mUpArrow;
        private MyImageButton mDownArrow;
        private MyImageButton mCheckBox;
        private SelectBox mExistingClassesBox;
        private Rectangle mChooseArea;
        /// <summary>
        /// Its rectangle is off-screen at (-1000, -1000). It carries only the CLASSNAME_SURFACE
        /// name, which GetMouseArea returns when the mouse is over the name text box.
        /// </summary>
        private SurfaceItem mClassnameSurface;

        public ShipDesignScreen()
        {            
            Title theTitle = SetTitle(ATITLE);
            base.LoadUnder(theTitle, Utility.mTextureList.GetTexture2D("backbottom"));
            mSurfaces = new List<MidaRo.ScXnaLib.SurfaceItem>();
            SetButton("Go Back");
            mTextFont = Utility.mFontList.GetFont("Arial24Bold");
            mHeaderFont = Utility.mFontList.GetFont("Arial24Bold");
            mCurrentResearchLoc.X = (ScreenDimensions.mClientWidth - mHeaderFont.MeasureString(CURRENTDESIGN_HEADER).X) / 2.0f;
            mCurrentResearchLoc.Y = 550.0f;
            mClassNameBox = null;
            mProposedClass = null;
            mShipLoc = Vector2.Zero;
            mTechCol = new Tuple<Vector2, string>[2, 3];
            mUpArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
            mDownArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
            mCheckBox = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
            mChooseArea = new Rectangle(50, 700, ScreenDimensions.mClientWidth - 100, ScreenDimensions.mClientHeight - 750);

            mClassnameSurface = new SurfaceItem(CLASSNAME_SURFACE, new Rectangle(-1000, -1000, 1, 1));
        }

        /// <summary>
        /// Rebuilds all per-visit state, so the layout and tech levels reflect the current player
        /// each time the screen is entered.
        /// </summary>
        public void EnterScreen()
        {
            mCurPlayer = Utility.mAllList.GetCurPlayer();
            mCurPlayerTechs = mCurPlayer.TechnologiesValue;
            mExistingClassesBox = new SelectBox();

            SetButton("Go Back");

            mTitle = SetTitle(ATITLE);

            //NAME OF CLASS
            Texture2D tfattop = Utility.mTextureList.GetTexture2D("black");
            Texture2D mattop = Utility.mTextureList.GetTexture2D("white");
            Rectangle textArea = new Rectangle((MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - ShipDesignScreen.DEFT_COL_WIDTH) / 2, 440, ShipDesignScreen.DEFT_COL_WIDTH, 50);
            this.mClassNameBox = new MyTextBox(tfattop, mattop, textArea, Utility.mClassList.UniqueClassName(), Color.Black,
                Utility.mFontList.GetFont("Arial14Bold"), 30);
            mClassNameBox.SetSelected(true);
            //END NAME OF CLASS

            mAtkTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.ATK);
            // A tech the player lacks comes back null and counts as level 0, so the proposed class
            // can still be built.
            int atkTechLevel = 0;
            if(mAtkTech != null)
            {
                atkTechLevel = mAtkTech.CurLevelValue;
            }

            mDefTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.DEF);
            int defTechLevel = 0;
            if(mDefTech != null)
            {
                defTechLevel = mDefTech.CurLevelValue;
            }

            mMoveTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.MOVE);
            int moveTechLevel = 0;
            if(mMoveTech != null)
            {
                moveTechLevel = mMoveTech.CurLevelValue;
            }

            int headerSize = (int)(mTextFont.MeasureString("Defense")).X;
            // Columns are 200 pixels apart around a centre aligned on the width of "Defense". For
            // example, a 1920-wide client with a 120-pixel label gives mCol2 = 900, mCol1 = 700
            // and mCol3 = 1100.
            mCol2 = MidaRo.ScXnaLib.ScreenDimensions.mClientWidth / 2 - headerSize / 2;
            mCol1 = mCol2 - 200;
            mCol3 = mCol2 + 200;

            mTechCol[0, 0] = new Tuple<Vector2, string>(new Vector2(mCol1, 320), "Level " + moveTechLevel);
            mTechCol[0, 1] = new Tuple<Vector2, string>(new Vector2(mCol2, 320), "Level " + defTechLevel);
            mTechCol[0, 2] = new Tuple<Vector2, string>(new Vector2(mCol3, 320), "Level " + atkTechLevel);

            mTechCol[1, 0] = new Tuple<Vector2, string>(new Vector2(mCol1, 360), "Move");
            mTechCol[1, 1] = new Tuple<Vector2, string>(new Vector2(mCol2, 360), "Defense");
            mTechCol[1, 2] = new Tuple<Vector2, string>(new Vector2(mCol3, 360), "Attack");

            // The proposed class takes the player's current levels. Only its name is filled in
            // later, from the text box, when Add is clicked.
            mProposedClass = new ShipClassItem("proposed", mCurPlayer.Side, atkTechLevel, defTechLevel, moveTechLevel);
            // The ship is drawn at twice its texture size, so centring subtracts Width * 2. A
            // 64-wide image on a 1920 client gives X = 896.
            mShipLoc = new Vector2((MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - mProposedClass.RShipImage.Width * 2) / 2, 170);

            // Must come before the delete button is placed, because that button's Y is taken from
            // the select box this call creates.
            LoadExistingClasses(mCurPlayer.Side);

            //Add Button

            mAddButton = new MyButton("addbutton", new Vector2(20, 20), Utility.mTextureList.GetTexture2D("ltgray"), Utility.mTextureList.GetTexture2D("red"),
                Utility.mTextureList.GetTexture2D("ltgray"), Utility.mFontList.GetFont("Arial14Bold"), Color.Black, Color.Green, "Add Class");
            mAddButton.MoveTo(mCol1 - 80, mClassNameBox.ScreenArea.Y + 10);
            //End Add Button

            //Delete Button
            mDeleteButton = new MyButton("deletebutton", new Vector2(20, 20), Utility.mTextureList.GetTexture2D("ltgray"), Utility.mTextureList.GetTexture2D("red"),
                Utility.mTextureList.GetTexture2D("ltgray"),
                Utility.mFontList.GetFont("Arial14Bold"), Color.Black, Color.Green, "Delete Class");
            // The "Current Ship Designs" header is then placed 180 pixels left of and 50 above
            // this button, replacing the position set in the constructor.
            mDeleteButton.MoveTo(mCol1 - 80, this.mExistingClassesBox.ScreenAreaValue.Y + 80);
            //End Delete Button
            mCurrentResearchLoc.X = mDeleteButton.Loc.X - 180;
            mCurrentResearchLoc.Y = mDeleteButton.Loc.Y - 50;

            SetupSurfaces();
            // Disabled while designing; LeaveScreen turns it back on.
            Utility.mMenuBar.MakeCommandActive("endturn", false);
        }

        /// <summary>
        /// Rebuilds the hit-test list from the current objects. This is needed after any call to
        /// LoadExistingClasses, which replaces mExistingClassesBox with a new instance the old list
        /// would not contain.
        /// </summary>
        private void SetupSurfaces()
        {
            mSurfaces.Clear();
            mSurfaces.Add(mGoBackButton);
            mSurfaces.Add(mAddButton);
            mSurfaces.Add(mDeleteButton);
            mSurfaces.Add(mClassnameSurface);
            mSurfaces.Add(mExistingClassesBox);
        }

        /// <summary>
        /// Lists the summary string of every class whose Side matches aSide, in class-list order.
        /// It sizes the select box to the widest summary, centred horizontally, running from y 500
        /// to 10 pixels above the bottom.
        /// </summary>
        private void LoadExistingClasses(Player.SideColor aSide)
        {
            Scenario theScenario = Utility.mScenarioList.GetCurScenario();
            List<String> textTexts = new List<String>();

            int i;
            ShipClassItem aClass;

            for (i = 0; i < Utility.mClassList.GetCount(); i++)
            {
                aClass = Utility.mClassList.GetItem(i);
                if (aClass.Side == aSide)
                {
                    textTexts.Add(aClass.ToSummaryString());
                }
            }

            // Measured with mTextFont, which is loaded from the same "Arial24Bold" font the box
            // draws with. If the side has no classes, widest stays -1 and the area gets width -1.
            int widest = -1;
            foreach (String aText in textTexts)
            {
                int measure = (int)mTextFont.MeasureString(aText).X;
                if(measure > widest)
                {
                    widest = measure;
                }
            }
            int theX = (ScreenDimensions.mClientWidth - widest) / 2;
            mChooseArea = new Rectangle(theX, 500, widest,
                ScreenDimensions.mClientHeight - 510);


            mExistingClassesBox = new SelectBox(EXISTINGCLASSES_SURFACE, mUpArrow, mDownArrow, 1,
                mCheckBox, Utility.mFontList.GetFont("Arial24Bold"), Color.Yellow,
                Color.Gray, mChooseArea);
            foreach (String aText in textTexts)
            {
                mExistingClassesBox.AddNewItem(aText, true, true);
            }
        }

        public void LeaveScreen()
        {
            Utility.mMenuBar.MakeCommandActive("endturn", true);
        }

        /// <summary>
        /// The base class's surfaces take priority. Only when none matches is the class-name text
        /// box tested.
        /// </summary>
        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem theArea = base.GetMouseArea(aMouseState, out newX, out newY);
            if (theArea != null)
            {
                return theArea;
            }

            newX = -1;
            newY = -1;

            //CLASSNAME
            if (mClassNameBox.LocInBox(aMouseState.X, aMouseState.Y))
            {
                theArea = mClassnameSurface;
                // newX is the text box's index for the mouse X. newY is unused for this surface
                // and set to 0.
                newX = mClassNameBox.IndexOfMouse(aMouseState.X, aMouseState.Y);
                newY = 0;
                return theArea;
            }
            //END CLASSNAME

            newX = -1;
            newY = -1;
            return null;
        }

        public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey)
        {
            mClassNameBox.HandlePressedKey(aKeyboardStateCurrent, aKey);
        }

        /// <summary>
        /// A null area returns at once and skips the surface rebuild at the end.
        /// </summary>
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }

            switch (aCurrentArea.NameValue)
            {
                
                case CLASSNAME_SURFACE:
                    mClassNameBox.HandleMouseClick(aCurrentX);
                    break;
                case "addbutton":
                    mProposedClass.ShipClass = mClassNameBox.Text;
                    // Rejected with the error sound if the side already has a class with the same
                    // stats, or already has the maximum number of classes.
                    if (Utility.mClassList.SameStats(mProposedClass, mCurPlayer.Side) ||
                        Utility.mClassList.AtMaxClasses(mCurPlayer.Side))
                    {
                        Utility.mErrorSound.Play();
                    }
                    else
                    {
                        // Stores a new ShipClassItem built from the proposed one and reloads the
                        // list so the new summary appears.
                        Utility.mClassList.AddItem(new ShipClassItem(mProposedClass));
                        LoadExistingClasses(mCurPlayer.Side);
                    }
                    break;
                case "deletebutton":
                    RemoveShipClass();
                    break;
                case GOBACK_SURFACE:
                    mGoBackButton.ClearExisting(aCurrentX, aCurrentY);
                    LeaveScreen();
                    Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                    Utility.mMainScreen.EnterScreen();

                    // Resets the shared current area and coordinates to none and -1, so no area or
                    // position from this screen carries over to the main screen.
                    Utility.mCurrentArea = null;
                    Utility.mCurrentX = -1;
                    Utility.mCurrentY = -1;
                    break;
                case EXISTINGCLASSES_SURFACE:
                    mExistingClassesBox.MouseClick(aCurrentX);
                    break;
            }

            // Runs after every handled click, picking up a select box that LoadExistingClasses may
            // have replaced.
            SetupSurfaces();
        }

        /// <summary>
        /// Removes the selected class from the side and from the select box.
        /// </summary>
        private void RemoveShipClass()
        {
            // Refuses with the error sound when fewer than two entries remain, so the side always
            // keeps at least one listed class.
            if(mExistingClassesBox.GetCount() < 2)
            {
                Utility.mErrorSound.Play();
                return;
            }

            int curIdx = mExistingClassesBox.CurIdx;

            // A negative index means nothing is selected.
            if(curIdx < 0)
            {
                Utility.mErrorSound.Play();
                return;
            }

            // The class name is the summary text before its " (A" stats part, so a name with a
            // space is matched whole.
            String[] aClassTexts = mExistingClassesBox.TheList[curIdx].Desc.Split(new string[] { " (A" }, StringSplitOptions.None);
            // If the text contains no " (A", Split returns the whole text as element 0.
            Utility.ScrapClass(mCurPlayer.Side, aClassTexts[0]);
            // The entry is removed from the box directly rather than reloading the list, so the
            // remaining entries keep their positions.
            mExistingClassesBox.TheList.RemoveAt(curIdx);

        }


        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            Tuple<Vector2, string> aColText;
            // A foreach over a two-dimensional array visits all six entries in row order. Every
            // cell must have been filled by EnterScreen first.
            foreach (Tuple<Vector2, string> aColText_loopVariable in mTechCol)
            {
                aColText = aColText_loopVariable;
                aSpriteBatch.DrawString(mTextFont, aColText.Item2, aColText.Item1, Color.Yellow);
            }

            aSpriteBatch.DrawString(mHeaderFont, CURRENTDESIGN_HEADER, mCurrentResearchLoc, Color.Blue);
            // The ship is scaled by drawing into a rectangle twice the texture's width and height,
            // matching the centring done in EnterScreen.
            aSpriteBatch.Draw(mProposedClass.RShipImage, new Rectangle((int)(mShipLoc.X), (int)(mShipLoc.Y), mProposedClass.RShipImage.Width * 2, mProposedClass.RShipImage.Height * 2), Color.White);

            mClassNameBox.Draw(gameTime, aSpriteBatch);

            base.DrawSurfaces(gameTime, aSpriteBatch);
        }

        private Title SetTitle(string aTitle)
        {
            SpriteFont theFont = Utility.GetArialBoldFont(6);
            return new Title(theFont, ScreenDimensions.mClientWidth, 50, aTitle, Color.Blue);
        }

        /// <summary>
        /// Places the button in the bottom-right corner with a 10-pixel margin. It is called again
        /// on each entry, replacing the previous button.
        /// </summary>
        private void SetButton(string aTitle)
        {
            mGoBackButton = new MyButton(GOBACK_SURFACE, new Vector2(20, 20), Utility.mTextureList.GetTexture2D("ltgray"), Utility.mTextureList.GetTexture2D("red"),
                Utility.mTextureList.GetTexture2D("ltgray"), Utility.mFontList.GetFont("Arial14Bold"), Color.Black, Color.Green, aTitle);
            mGoBackButton.MoveTo(MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - mGoBackButton.ScreenAreaValue.Width - 10, MidaRo.ScXnaLib.ScreenDimensions.mClientHeight - mGoBackButton.ScreenAreaValue.Height - 10);
        }
    }
}
