namespace MidaRo.DelusReach
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using MidaRo.ScLib;
    using MidaRo.ScXnaLib;

    /// <summary>
    /// the current technology screen, shows the player's technology levels and research
    /// </summary>
    public class TechnologyScreen : BaseScreen
    {
        // constants
        /// <summary>the screen title</summary>
        public const string ATITLE = "Current Technology";

        /// <summary>default size of a technology column</summary>
        public const int DEFT_COL_WIDTH = 400;

        /// <summary>current technology screen current lvl header</summary>
        public const string CURRENT_HEADER = ATITLE;

        /// <summary>current technology screen research lvl header</summary>
        public const string RESEARCH_HEADER = "Researching";

        /// <summary>current technology screen atk image default nX offset</summary>
        public const int DEFT_CUR_ATK_X = 100;

        /// <summary>surface for main draw area</summary>
        public const string TECHDRAWS_SURFACE = "techdrawsSurface";

        /// <summary>the class name</summary>
        public static string CLASS_NAME = typeof(TechnologyScreen).Name;

        // instance variables
        /// <summary>the go back button</summary>
        private MyButton mGoBackButton;

        /// <summary>the technology draw items</summary>
        private TechDrawList mTechDraws;

        /// <summary>the current player technologies</summary>
        private TechnologyList mCurPlayerTechs;

        /// <summary>current player</summary>
        private Player mCurPlayer;

        /// <summary>current ship for tech display</summary>
        private ShipClassItem mCurTechShip;

        /// <summary>header text font</summary>
        private SpriteFont mHeaderFont;

        /// <summary>regular text font</summary>
        private SpriteFont mTextFont;

        /// <summary>the research choice check box</summary>
        private MyImageButton mCheckBox;

        /// <summary>the area for choosing research</summary>
        private Rectangle mChooseArea;

        /// <summary>surface standing for the tech draw area</summary>
        private SurfaceItem mTechdrawsSurface;

        /// <summary>the technology types shown</summary>
        private TechDefItem.TechType[] mTechs = new TechDefItem.TechType[]
            {
                TechDefItem.TechType.ATK,
                TechDefItem.TechType.DEF,
                TechDefItem.TechType.MOVE,
                TechDefItem.TechType.TERRAFORM,
            };

        // methods

        /// <summary>Initializes a new instance of the <see cref="TechnologyScreen"/> class
        /// constructor, invokes the base class constructor</summary>
        public TechnologyScreen() : base()
        {
            Title title = SetTitle(ATITLE);
            LoadUnder(title, Utility.mTextureList.GetTexture2D("backbottom"));
            mSurfaces = new List<SurfaceItem>();
            SetButton("Go Back");
            mCurPlayerTechs = null;

            mTechDraws = new TechDrawList();
            mTextFont = Utility.mFontList.GetFont("Arial24Bold");
            mHeaderFont = Utility.mFontList.GetFont("Arial36Bold");

            // these are passed in, but texture doesn't matter until they are drawn
            mCheckBox = new MyImageButton(
                                 Vector2.Zero,
                                 Utility.mTextureList.GetTexture2D("CheckBox"),
                                 "checkboxstrip.xml");

            mChooseArea = new Rectangle(
                        50,
                        500,
                        ScreenDimensions.mClientWidth - DEFT_CUR_ATK_X,
                        ScreenDimensions.mClientHeight - 550);

            // Placed off screen at 1x1 so it is never hit by the normal surface test. It only
            // names the tech draw area when GetMouseArea finds a column hit.
            mTechdrawsSurface = new SurfaceItem(
                TECHDRAWS_SURFACE, new Rectangle(-1000, -1000, 1, 1));
        }

        /// <summary>show all the extended techs we can buy</summary>
        public void EnterScreen()
        {
            mCurPlayer = Utility.mAllList.GetCurPlayer();
            mCurPlayerTechs = mCurPlayer.TechnologiesValue;
            // The button and title are rebuilt on every entry so they pick up the current client
            // size.
            SetButton("Go Back");
            mTitle = SetTitle(ATITLE);
            PlacePieces();
            // The surface list is rebuilt on each entry so the new go back button replaces the old
            // one.
            mSurfaces.Clear();
            mSurfaces.Add(mGoBackButton);
            mSurfaces.Add(mCheckBox);
            mSurfaces.Add(mTechdrawsSurface);

            // End turn is turned off while this screen is open and turned back on in LeaveScreen,
            // so every way out must go through LeaveScreen.
            Utility.mMenuBar.MakeCommandActive(
                    "endturn",
                    false);
        }

        /// <summary>figure out where all the pieces go now</summary>
        private void PlacePieces()
        {
            int     curAtkX = 20;
            int     curDefX = ScreenDimensions.mClientWidth / 3 + 10;
            int     curMoveX = 2 * ScreenDimensions.mClientWidth / 3;

            mTechDraws.Reset();

            Scenario curScen = Utility.mScenarioList.GetCurScenario();
            TechnologyItem curAtkTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.ATK);
            TechnologyItem curDefTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.DEF);
            TechnologyItem curMoveTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.MOVE);
            TechnologyItem curTerraTech = mCurPlayerTechs.GetTechType(TechDefItem.TechType.TERRAFORM);

            // A ship built at the player's current attack, defence and move levels, used only to
            // draw module images that match those levels.
            mCurTechShip = new ShipClassItem(
                "current", 
                mCurPlayer.Side,
                curAtkTech.CurLevelValue,
                curDefTech.CurLevelValue,
                curMoveTech.CurLevelValue);
            mCheckBox.IsHighlighted = false;

            // based on complexity involved, we use the terraform or not
            var types = Enum.GetValues(typeof(TechDefItem.TechType));
            var techList = new List<TechDefItem.TechType>();

            // The shown types come from the enum's values in declaration order, not from mTechs.
            foreach (var curType in types)
            {
                // Terraforming is only offered in advanced scenarios. Other complexity levels skip
                // it, so no terraform column is built.
                if ((TechDefItem.TechType)curType == TechDefItem.TechType.TERRAFORM &&
                    curScen.Parameters.Complexity != ScenParam.ComplexityLevel.Advanced)
                {
                    continue;
                }

                techList.Add((TechDefItem.TechType)curType);
            }

            foreach (TechDefItem.TechType curType in techList)
            {
                int turnsAccomplish = 0;
                int nextLevel = 0;
                Texture2D image = null;
                Texture2D drawImage = null;
                Vector2 newPosition = Vector2.Zero;
                TechnologyItem curTech = null;
                switch (curType)
                {
                case TechDefItem.TechType.ATK:
                    image = mCurTechShip.GenerateModulePartImage(ShipClassItem.ModuleType.ATK);
                    // Takes a 30x30 part of the module image starting at y 30, scaled by 2, as the
                    // column icon.
                    drawImage = MyGraphics.CopyTexture2D(image, new Rectangle(0, 30, 30, 30), 2);
                    newPosition = new Vector2(curAtkX, 180);
                    curTech = curAtkTech;
                    break;
                case TechDefItem.TechType.DEF:
                    image = mCurTechShip.GenerateModulePartImage(ShipClassItem.ModuleType.DEF);
                    drawImage = MyGraphics.CopyTexture2D(image, new Rectangle(0, 30, 30, 30), 2);
                    newPosition = new Vector2(curDefX, 180);
                    curTech = curDefTech;
                    break;
                case TechDefItem.TechType.MOVE:
                    image = mCurTechShip.GenerateModulePartImage(ShipClassItem.ModuleType.MOVE);
                    drawImage = MyGraphics.CopyTexture2D(image, new Rectangle(0, 30, 30, 30), 2);
                    newPosition = new Vector2(curMoveX, 180);
                    curTech = curMoveTech;
                    break;
                case TechDefItem.TechType.TERRAFORM:
                    image = Utility.mTextureList.GetTexture2D("terraform");
                    drawImage = image;
                    // The terraform column sits on its own row under the attack column, at y 480
                    // instead of 180.
                    newPosition = new Vector2(curAtkX, 480);
                    curTech = curTerraTech;
                    break;
                default:
                    break;
                }

                string shortDesc;
                // False means there is no technology item or no next level defined, and the column
                // then shows "None" instead of a turn count.
                if (CalcTechTime(curScen.TechDefsValue, curType, out turnsAccomplish, out nextLevel) == false)
                {
                    shortDesc = "None";
                }
                else
                {
                    shortDesc = TurnAccomplishToString(turnsAccomplish, nextLevel, curType);
                }

                // A type the player has no technology item for gets no column, so the column
                // indexes follow only the types actually added.
                if (curTech != null)
                {
                    TechDrawItem techDraw = new TechDrawItem(
                                newPosition, 
                                curType, 
                                drawImage, 
                                curTech,
                                shortDesc,
                                mCheckBox,
                                mTextFont);
                    mTechDraws.AddItem(techDraw);
                }
            }

            // The stored research area is passed back through SetCheckBox and its result written
            // back to the player, so the area is re-saved from the list each time the screen is
            // entered.
            mCurPlayerTechs.CurrentAreaValue = mTechDraws.SetCheckBox(mCurPlayerTechs.CurrentAreaValue);
        }

        /// <summary>calculate the number of turns it takes to get to a level</summary>
        /// <param name="aDefList">the tech def list</param>
        /// <param name="aTType">the tech type to get accomplished</param>
        /// <param name="aTurnsAccomplish">the number of turns til done is returned here</param>
        /// <param name="aNextLevel">the next level available is set here</param>
        /// <returns>true if this tech "makes sense", else false</returns>
        private bool CalcTechTime(TechDefList aDefList, TechDefItem.TechType aTType, out int aTurnsAccomplish, out int aNextLevel)
        {
            // -1 is left in both outputs when returning false. aNextLevel stays -1 only when the
            // player has no such tech.
            aTurnsAccomplish = -1;
            aNextLevel = -1;

            // extract out current stuff
            TechnologyItem curTech = mCurPlayerTechs.GetTechType(aTType);
            if (curTech == null)
            {
                return false;
            }

            // The next level is always one above the current level. Its definition must exist in
            // the scenario's tech defs, or the tech is treated as maxed out.
            aNextLevel = curTech.CurLevelValue + 1;

            TechDefItem curDef = aDefList.GetExtendedTech(aTType, aNextLevel);
            if (curDef == null)
            {
                return false;
            }

            int totalTechCost = curDef.AdjustedTechCost(curTech);
            // Progress already made counts against the cost of the next level. If progress meets
            // or passes the cost, remCost is zero or less and the turn count comes out as 0 or
            // below.
            int remCost = totalTechCost - curTech.ProgressValue;

            int tecProduction = Utility.mStList.GetTecProduction(mCurPlayer.Side);

            // the tec production should never be zero, because this is a category
            // that never decreases (and at least starts at 2) but we still check
            if (tecProduction == 0)
            {
                aTurnsAccomplish = 999;
                return true;
            }

            // Rounds up so a partial turn of production counts as a whole turn, e.g. remCost 10 at
            // production 3 gives 10/3 = 3, and 3*3 = 9 < 10, so 4 turns.
            int amountTurns = remCost / tecProduction;
            if ((amountTurns * tecProduction) < remCost)
            {
                amountTurns++;
            }

            aTurnsAccomplish = amountTurns;
            return true;
        }

        /// <summary>converts integer into a string the way we want</summary>
        /// <param name="aTurns">number of turns to accomplsh</param>
        /// <param name="aNextLevel">the nextlevel</param>
        /// <param name="aType">the type of tech to interpret</param>
        /// <returns>the next level followed by the number of turns</returns>
        private string TurnAccomplishToString(int aTurns, int aNextLevel, TechDefItem.TechType aType)
        {
            string upper = "(1 turn)";
            // Counts of 1 or less, including 0 or negative, all read "(1 turn)".
            if (aTurns > 1)
            {
                upper = "(" + aTurns + " turns)";
            }

            if (aType == TechDefItem.TechType.TERRAFORM)
            {
                // Terraform levels are shown by name rather than as a level number.
                return StarItem.TerraformLevelToType(aNextLevel) + "   " + upper;
            }

            return "Level " + aNextLevel + "   " + upper;
        }

        /// <summary>invoked when we leave this screen, resets the menubar to active</summary>
        public void LeaveScreen()
        {
            Utility.mMenuBar.MakeCommandActive(
                        "endturn",
                        true);
        }

        /// <summary>returns the mouse area that was hit</summary>
        /// <param name="aMouseState">the current mouse state</param>
        /// <param name="newX">the new xpos is placed here</param>
        /// <param name="newY">the new ypos is placed here</param>
        /// <returns>the surface hit </returns>
        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem     area;

            // Surfaces in mSurfaces come first. The tech columns are checked only when none of
            // those was hit.
            area = base.GetMouseArea(aMouseState, out newX, out newY);
            if (area != null)
            {
                return area;
            }

            // did we hit the tech level area?
            newX = -1;
            newY = -1;
            // A hit on a tech column comes back as its index in newX, and -1 means no column was
            // hit. The index is reported through the off-screen tech draw surface with newY fixed
            // at 0.
            mTechDraws.GetMouseArea(aMouseState, out newX);
            if (newX != -1)
            {
                area = mTechdrawsSurface;
                newY = 0;
                return area;
            }

            newX = -1;
            newY = -1;

            return null;
        }

        /// <summary>Handles a mouse click on any active region</summary>
        /// <param name="aCurrentArea">the area we clicked on</param>
        /// <param name="aCurrentX">the x part of the mouse</param>
        /// <param name="aCurrentY">the y part of the mouse</param>
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }

            switch (aCurrentArea.NameValue)
            {
            case "gobackbutton":
                mGoBackButton.ClearExisting(aCurrentX, aCurrentY);
                LeaveScreen();
                Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                Utility.mMainScreen.EnterScreen();

                // don't pass over the ones we clicked out of game screen which appear in
                // the main as well
                Utility.mCurrentArea = null;
                Utility.mCurrentX = -1;
                Utility.mCurrentY = -1;
                break;

            case TECHDRAWS_SURFACE:
                mTechDraws.SetCheckBox(aCurrentX);
                // aCurrentX here is the column index from GetMouseArea, not a pixel position, so
                // it indexes mTechDraws directly and sets the player's research area to that
                // column's type.
                mCurPlayerTechs.CurrentAreaValue = mTechDraws[aCurrentX].TypeValue;
                break;
            }
        }

        /// <summary>main draw routine for the screen</summary>
        /// <param name="gameTime">time in game</param>
        /// <param name="aSpriteBatch">the batch to draw into</param>
        /// <param name="aClientArea">the client area</param>
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // The background is drawn first, then the tech columns, then the surfaces, so buttons
            // are drawn over the columns.
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            mTechDraws.Draw(gameTime, aSpriteBatch);
            DrawSurfaces(gameTime, aSpriteBatch);
        }

        /// <summary>draw the title</summary>
        /// <returns>the title</returns>
        private Title SetTitle(string aTitle)
        {
            SpriteFont arialFont = Utility.GetArialBoldFont(6);
            return new Title(arialFont, ScreenDimensions.mClientWidth, 50, aTitle, Color.Blue);
        }

        /// <summary>draws any buttons necessary on the screen</summary>
        /// <param name="aTitle">main menu button title</param>
        private void SetButton(string aTitle)
        {
            mGoBackButton = new MyButton(
                "gobackbutton",
                new Vector2(20, 20),
                Utility.mTextureList.GetTexture2D("ltgray"),
                Utility.mTextureList.GetTexture2D("red"),
                Utility.mTextureList.GetTexture2D("ltgray"),
                Utility.mFontList.GetFont("Arial14Bold"),
                Color.Black,
                Color.Green,
                aTitle);
            // Anchors the button 10 pixels from the bottom right corner, using its own measured
            // size.
            mGoBackButton.MoveTo(
                    ScreenDimensions.mClientWidth - mGoBackButton.ScreenAreaValue.Width - 10,
                    ScreenDimensions.mClientHeight - mGoBackButton.ScreenAreaValue.Height - 10);
        }
    }
}
