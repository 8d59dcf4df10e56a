/*
 * Shows a list of text messages in a scrolling select box with an OK button, then returns control
 * to the main screen at a chosen turn phase. The constructor lays out the fixed pieces once.
 * EnterScreen must run before Draw or any click, because it creates and fills the message box and
 * builds the surface list. A click on OK calls LeaveScreen, switches the current screen to the
 * main one with the stored phase, and enters it.
 */
namespace MidaRo.DelusReach {
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using NLog;

    public class MessageScreen : MidaRo.ScXnaLib.BaseScreen {
        public const string TITLE = "Messages";

        public static string CLASS_NAME = typeof(MessageScreen).Name;

        /// <summary>
        /// Phase handed back to the working values when OK is clicked; it stays START until
        /// EnterScreen sets it.
        /// </summary>
        private WorkingValues.TurnPhase mReturnPhase;

        private Rectangle mDescArea;

        private MidaRo.ScXnaLib.SelectBox mScenDescBox;

        private MidaRo.ScXnaLib.MyButton mStartButton;

        private MidaRo.ScXnaLib.MyImageButton mUpArrow;

        private MidaRo.ScXnaLib.MyImageButton mDownArrow;

        public MessageScreen()
            : base() {
            this.mUpArrow = new MidaRo.ScXnaLib.MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
            this.mDownArrow = new MidaRo.ScXnaLib.MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
            this.mReturnPhase = WorkingValues.TurnPhase.START;
            this.mTitle = this.SetTitle(TITLE, 5, Color.Blue);
            this.LoadUnder(this.mTitle, Utility.mTextureList.GetTexture2D("mcloud"));
            int xLen = MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - 50;
            int xLoc = (MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - xLen) / 2;
            // The area is inset 25 from the left and ends 50 from the right: a 1024 wide client
            // gives x 25 and width 949. It starts at y 200 and ends 100 pixels above the bottom.
            this.mDescArea = new Rectangle(xLoc, 200, (MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - xLoc) - 50, MidaRo.ScXnaLib.ScreenDimensions.mClientHeight - 300);
            this.mStartButton = new MidaRo.ScXnaLib.MyButton("startbutton", new Vector2(20f, 20f), Utility.mTextureList.GetTexture2D("ltgray"), Utility.mTextureList.GetTexture2D("red"), Utility.mTextureList.GetTexture2D("ltgray"), Utility.mFontList.GetFont("Arial14Bold"), Color.Black, Color.Green, "OK");
            // Puts the OK button 10 pixels in from the bottom-right corner of the client area.
            this.mStartButton.MoveTo((MidaRo.ScXnaLib.ScreenDimensions.mClientWidth - this.mStartButton.ScreenAreaValue.Width) - 10, (MidaRo.ScXnaLib.ScreenDimensions.mClientHeight - this.mStartButton.ScreenAreaValue.Height) - 10);
        }

        public void EnterScreen(List<string> aMessageList, WorkingValues.TurnPhase aReturnPhase) {
            SpriteFont tFont = Utility.mFontList.GetFont("Consolas22Bold");
            this.mReturnPhase = aReturnPhase;
            Player tPlayer = Utility.mAllList.GetCurPlayer();
            if (tPlayer != null) {
                this.mTitle = this.SetTitle("Messages for " + tPlayer.Name, 5, Color.Blue);
            } else {
                this.mTitle = this.SetTitle(TITLE, 5, Color.Blue);
            }
            // A new box is built on every entry, so messages from an earlier visit are not kept;
            // the arrow buttons are reused.
            this.mScenDescBox = new MidaRo.ScXnaLib.SelectBox("mesg", this.mUpArrow, this.mDownArrow, 5, null, tFont, Color.Yellow, Color.Gray, this.mDescArea);
            for (int i = 0; i < aMessageList.Count; i++) {
                this.mScenDescBox.AddNewItem(aMessageList[i], false, true);
            }
            this.mScenDescBox.PlacePieces();
            this.SetupSurfaces();
            Utility.OnlyActiveCommands(MidaRo.ScLib.Globals.CreateStringList("newscen", "load", "exit"), Utility.mAllowDebugView);
        }

        private void SetupSurfaces() {
            // Rebuilt from scratch so the box created in EnterScreen replaces any earlier one in
            // the surface list.
            this.mSurfaces.Clear();
            this.mSurfaces.Add(this.mStartButton);
            this.mSurfaces.Add(this.mScenDescBox);
        }

        public void LeaveScreen() {
            Utility.mMenuBar.MakeCommandActive("save", true);
        }

        public void HandleMouseClick(MidaRo.ScXnaLib.SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if (aCurrentArea == null) {
                return;
            }
            // Matches the names given when the button and the box were created.
            switch (aCurrentArea.NameValue) {
                case "startbutton":
                    this.mStartButton.ClearExisting(aCurrentX, aCurrentY);
                    this.LeaveScreen();
                    // The screen and phase are set before MainScreen.EnterScreen runs, so both are
                    // already in place when it starts.
                    Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                    Utility.mWorkingValues.TurnPhaseValue = this.mReturnPhase;
                    Utility.mMainScreen.EnterScreen();
                    break;
                case "mesg":
                    // Only the X coordinate is passed on to the box.
                    this.mScenDescBox.MouseClick(aCurrentX);
                    break;
            }
            // Runs after every click, including clicks on any other item.
            this.SetupSurfaces();
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            this.DrawUnder(gameTime, aSpriteBatch, aClientArea);
            this.DrawSurfaces(gameTime, aSpriteBatch);
        }

        private MidaRo.ScXnaLib.Title SetTitle(string aTitle, int aRelFont, Color aColor) {
            SpriteFont tBigFont = Utility.GetArialBoldFont(aRelFont);
            return new MidaRo.ScXnaLib.Title(tBigFont, MidaRo.ScXnaLib.ScreenDimensions.mClientWidth, 50, aTitle, aColor);
        }
    }
}
