using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach {
    /// <summary>
    /// Class  holds (optional) squadron and squadron info for main display, on left
    /// Instances of this hold  the squadron object and all variables
    /// necessary to place the ship image and ships remaining on the screen.
    /// </summary>
    [Serializable]
    public class MainDisplaySquadron {
        Squadron mSquadron; // null if not assigned to an existing squadron. 
                            // non-null if assigned to a SquadronItem (new or existing).

        Vector2 mShipImageLoc; // Top left of Squadron info.

        SpriteFont mFont; // Font to use on screen
        Rectangle mBorderBox; // Square border on mShipImageLoc's right, left on border.

        /// <summary>
        /// Holds the squadron's GroupID, or -1 when no squadron is assigned.
        /// </summary>
        int mDisplaySquadronID; // The ID used by display.
        string mDisplayClass; // Contains class name fit to the size. If mSquadron, same it its class
        Vector2 mDisplayClassLoc; // Screen location for mDisplayClass, calculated.
        Vector2 mNumShipsLoc;

        Texture2D mShipClassImage; // The ship image to use, calculated.
        MyImageButton mABackArrow; // The buttons for moving the Squadron pack and forth
        MyImageButton mBackArrow;
        MyImageButton mAForwArrow;
        MyImageButton mForwArrow;
        /// <summary>
        /// Full type name including namespace, used as the prefix of log messages.
        /// </summary>
        public static string CLASS_NAME = typeof(MainDisplaySquadron).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Standard property definition used for simple variables like strings and ints.
        /// </summary>
        public int DisplaySquadronID {
            get { return mDisplaySquadronID; }
            set { mDisplaySquadronID = value; }
        }
        /// <summary>
        /// The SpriteFont used on screen.
        /// </summary>
        /// <value>if currently null returns null</value> 
        public SpriteFont FontValue {
            get { return mFont; }
            set { mFont = value; }
        }
        /// <summary>
        /// Square border on mShipImageLoc's top left.
        /// </summary>
        /// <returns>the square drawn with the top left corner at mShipImage</returns>
        public Rectangle BorderBox {
            get { return mBorderBox; }
            set { mBorderBox = value; }
        }

        /// <value>if currently null returns null</value>
        public Squadron SquadronValue {
            get { return mSquadron; }
            set { mSquadron = value; }
        }

        /// <summary>
        /// Standard property definition 
        /// </summary>
        public Vector2 NumShipsLoc {
            get { return mNumShipsLoc; }
            set { mNumShipsLoc = value; }
        }

        /// <summary>
        /// Standard property definition 
        /// </summary>
        public Vector2 ShipImageLoc {
            get { return mShipImageLoc; }
            set { mShipImageLoc = value; }
        }

        /// <summary>
        /// Standard property definition 
        /// </summary>
        /// <returns>May be null</returns>
        public string DisplayClass {
            get { return mDisplayClass; }
            set { mDisplayClass = value; }
        }
        /// <summary>
        /// Standard property definition 
        /// </summary>
        public Vector2 DisplayClassLoc {
            get { return mDisplayClassLoc; }
            set { mDisplayClassLoc = value; }
        }

        /// <summary>
        /// Instance constructors  when all parameters are defined
        /// Will be null version
        /// </summary>
        public MainDisplaySquadron() {
            Reset();
        }

        /// <summary>
        /// Instance constructors  when all parameters are defined
        /// </summary>
        public MainDisplaySquadron(Squadron aSquadron,
            Vector2 aShipImageLoc,
            SpriteFont aFont,
            Rectangle aBorderBox,
            MyImageButton aABackArrow,
            MyImageButton aBackArrow,
            MyImageButton aForwArrow,
            MyImageButton aAForwArrow) {
            // The forward arrow is passed before the far-forward arrow, which matches the
            // parameter order of Set.
            Set(aSquadron, aShipImageLoc, aFont, aBorderBox, aABackArrow, aBackArrow, aForwArrow, aAForwArrow);
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public MainDisplaySquadron(MainDisplaySquadron aItem) {
            Set(aItem);
        }

        /// <summary>
        /// Returns false if invalid instance
        /// </summary>
        public bool CheckValidity() {
            // Only the font is checked. A missing squadron or missing arrows still count as valid.
            if (mFont == null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Text description of this object 
        /// </summary>
        public override string ToString() {
            // The font is shown only as set or null.
            string lFontStr = (mFont != null ? "set" : "null");
            return "Squadron=[" + (mSquadron != null ? mSquadron.ToString() : "null") +
                "], mShipImageLoc=" + mShipImageLoc +
                ", Font=" + lFontStr +
                ", DisplayClass='" + mDisplayClass +
                "', DisplayClassLoc=" + mDisplayClassLoc +
                ", NumShipsLoc=" + mNumShipsLoc;
        }

        /// <summary>
        /// Log this instance at the passed LogLevel
        /// </summary>
        public void Logit(String indent, String hdr, NLog.LogLevel lvl) {
            string lFontStr = (mFont != null ? "set" : "null");
            logger.Log(lvl, indent + hdr + "Squadron=[" + (mSquadron != null ? mSquadron.ToString() : "null") + "]");
            logger.Log(lvl, indent +
                "  ShipImageLoc=" + mShipImageLoc +
                ", Font=" + lFontStr +
                ", DisplayClass='" + mDisplayClass + "'");
            logger.Log(lvl, indent +
                "  DisplayClassLoc=" + mDisplayClassLoc +
                ", NumShipsLoc=" + mNumShipsLoc);
            logger.Log(lvl, indent +
                "  BorderBox=" + mBorderBox +
                ", DisplaySquadronID=" + mDisplaySquadronID);

        }
        /// <summary>
        /// One line log this instance at the passed LogLevel
        /// </summary>
        public void LogitL(String indent, String hdr, NLog.LogLevel lvl) {
            // The squadron is logged only as its current ship count, to keep the entry on one
            // line.
            string lSquad = (mSquadron != null ? "(" + mSquadron.CurShips + " ships)" : "null");
            logger.Log(lvl, indent + hdr + "Squadron=" + lSquad + ", " +
                "ShipImageLoc=" + mShipImageLoc +
                ", DisplayClass='" + mDisplayClass +
                "', DisplaySquadronID=" + mDisplaySquadronID);
        }
        /// <summary>
        /// Performs initial setup of the arrow buttons positions. 
        /// Called by other update functions weh size changes.
        /// </summary>
        public void SetArrows() {
            Vector2 lVec;
            int lXVal = 0;
            int lYLoc;
            // All four arrows are spaced by the width of frame 0 of the far-back sheet, so this
            // layout assumes every arrow sprite has that width.
            SpriteSheetItem lSpriteSheetItem = Utility.mPlayerABackSheet.GetItem(0);
            int lWid = lSpriteSheetItem.Rect.Width + 10 + lSpriteSheetItem.Rect.Width + 5;
            Texture2D lShipImage = GetMainDisplaySquadronImage(Fleet.Facing.R);
            int lStartX = (int)mShipImageLoc.X + lShipImage.Width +5;
            
            // Centres the four arrows in the space right of the ship image. lWid is 2*w + 15 for
            // sprite width w, so with w = 20, a 300-wide border and a 100-wide image, (300 - 5 -
            // 100) / 2 = 97 by integer division, and 97 - 55 = 42 pixels from lStartX to the first
            // arrow.
            int lLeftOver = (mBorderBox.Width - 5 - lShipImage.Width) / 2 - lWid; // Equal on each side
            // Arrows sit on one row whose bottom edge is 10 pixels above the bottom of the ship
            // image.
            lYLoc = (int)mShipImageLoc.Y + lShipImage.Height - (lSpriteSheetItem.Rect.Height)-10;

            lXVal = lStartX + lLeftOver;
            lVec = new Vector2(lXVal, lYLoc);
            mABackArrow = new MyImageButton(lVec, Utility.mTextureList.GetTexture2D("playeraback"), "playerabackstrip.xml");

            // Each later arrow starts one sprite width plus a 10 pixel gap to the right of the
            // previous one.
            lXVal += lSpriteSheetItem.Rect.Width + 10;
            lVec = new Vector2(lXVal, lYLoc);
            mBackArrow = new MyImageButton(lVec, Utility.mTextureList.GetTexture2D("playerback"), "playerbackstrip.xml");

            lXVal += lSpriteSheetItem.Rect.Width + 10;
            lVec = new Vector2(lXVal, lYLoc);
            mForwArrow = new MyImageButton(lVec, Utility.mTextureList.GetTexture2D("playerforw"), "playerforwstrip.xml");

            lXVal += lSpriteSheetItem.Rect.Width + 10;
            lVec = new Vector2(lXVal, lYLoc);
            mAForwArrow = new MyImageButton(lVec, Utility.mTextureList.GetTexture2D("playeraforw"), "playeraforwstrip.xml");
        }
        /// <summary>
        /// Gets the Squadron Image for this MainDisplaySquadron object, based on the Squadron object information
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D GetMainDisplaySquadronImage(Fleet.Facing aFacing) {
            ShipClassItem lClassItem;

            // Requires a non-null squadron. An unknown side or class falls back to entry 0 of the
            // class list and is only logged at Info level, so the list must not be empty.
            int i = Utility.mClassList.FindClass(mSquadron.Side, mSquadron.ShipClass);
            if (i >= 0) {
                lClassItem = Utility.mClassList.GetItem(i);
            }
            else {
                lClassItem = Utility.mClassList.GetItem(0);
                logger.Info(CLASS_NAME + ".GetMainDisplaySquadronImage: Can't find side " +
                    mSquadron.Side + ", class '" + mSquadron.ShipClass + "', using 0");
            }

            if (aFacing == Fleet.Facing.L) {
                return lClassItem.LShipImage;
            }
            else {
                return lClassItem.RShipImage;
            }
        }
        /// <summary>
        /// Sets the Squadron's value for mCurShips
        /// </summary>
        public void SetCurShips(bool aSelectAll) {
            if (mSquadron == null) {
                logger.Info(CLASS_NAME + ".SetCurShips: Squadron is null. returning");
                return;
            }
            mSquadron.SetCurShips(aSelectAll);
            // Repositions the count because a different number of digits changes its measured
            // width.
            SetNumShipsLoc(mSquadron.CurShips);
        }
        /// <summary>
        /// Sets (moves) the upper left corner of the MainDisplaySquadron
        /// </summary>
        public void UpdateLocation(Vector2 aNewLoc) {
            mShipImageLoc = aNewLoc;
            SetDerived();
        }
        /// <summary>
        /// This method is called as part of a standard XNA 4 game draw to screen.
        /// SpriteBatch begin probably set by caller.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D aStarImage) {
            Microsoft.Xna.Framework.Graphics.Texture2D lShipImage = GetMainDisplaySquadronImage(Fleet.Facing.R);
            // Falls back to the arrow texture so a missing ship picture still draws something.
            if (lShipImage == null) { // This will probably never fire, mostly good for debugging
                lShipImage = Utility.mTextureList.GetTexture2D("PlayerBack");
            }
            // The star background must be drawn before the ship image at the same spot, because
            // the later draw ends up on top.
            aSpriteBatch.Draw(aStarImage, mShipImageLoc, Microsoft.Xna.Framework.Color.White);
            aSpriteBatch.Draw(lShipImage, mShipImageLoc, Color.White);
            aSpriteBatch.DrawString(mFont, DisplayClass, DisplayClassLoc, Color.Black);
            // Requires a non-null squadron, as does the image lookup above.
            aSpriteBatch.DrawString(mFont, SquadronValue.CurShips.ToString(), mNumShipsLoc, Color.White);

            mABackArrow.Draw(gameTime, aSpriteBatch);
            mBackArrow.Draw(gameTime, aSpriteBatch);
            mForwArrow.Draw(gameTime, aSpriteBatch);
            mAForwArrow.Draw(gameTime, aSpriteBatch);
        }
        /// <summary>
        /// Returns true if the current Mouse pos is in one of this instance's arrow buttons.
        /// </summary>
        public bool GetMouseArea(MouseState aMouseState, out int newY) {
            // The arrows are tested in this order and the first hit wins. The codes are -2 far
            // back, -3 back, -4 forward and -5 far forward.
            if (mABackArrow.LocInButton(aMouseState.X, aMouseState.Y)) {
                newY = -2;
                return (true);
            }
            if (mBackArrow.LocInButton(aMouseState.X, aMouseState.Y)) {
                newY = -3;
                return (true);
            }
            if (mForwArrow.LocInButton(aMouseState.X, aMouseState.Y)) {
                newY = -4;
                return (true);
            }
            if (mAForwArrow.LocInButton(aMouseState.X, aMouseState.Y)) {
                newY = -5;
                return (true);
            }

            // -1 means the mouse is over no arrow.
            newY = -1;
            return (false);
        }

        /// <summary>
        /// Set the Derived instance variables given other variables are already set
        /// </summary>
        public void SetDerived() {
            // Derived values are first set to -1 and "unknown", so a display with no squadron
            // keeps these values after the early return.
            mDisplaySquadronID = -1;
            mDisplayClass = "unknown";
            mDisplayClassLoc = new Vector2(-1.0f, -1.0f);
            mNumShipsLoc = new Vector2(-1.0f, -1.0f);

            if (mSquadron == null) { return; }

            mDisplaySquadronID = mSquadron.GroupID;

            mShipClassImage = mSquadron.GetSquadronImage(Fleet.Facing.R);

            int lStartX = (int)(mShipImageLoc.X + mShipClassImage.Width + 5);

            // Width left for the class name runs from lStartX to 5 pixels inside the border's
            // right edge. With the border at X 10, width 300, and a 100-wide image at X 20,
            // lStartX is 125 and this gives 310 - 125 - 5 = 180.
            int lMaxPixels = mBorderBox.X + mBorderBox.Width - lStartX - 5;
            SetDisplayClass(lStartX, (int)mShipImageLoc.Y, lMaxPixels);

            SetNumShipsLoc(mSquadron.CurShips);
        }

        /// <summary>
        /// Given a number of ships, sets remaining ships display location
        /// with mBorderBox the determining factor
        /// </summary>
        public void SetNumShipsLoc(int aNumShips) {
            // Uses mShipClassImage, so SetDerived must already have run with a non-null squadron.
            int lXVal, lYVal;
            Vector2 lSize = mFont.MeasureString(aNumShips.ToString());
            // Puts the count in the bottom right corner inside the ship image with a 5 pixel
            // margin. With a 100x80 image at (20,40) and text measuring 24x16, it lands at
            // (91,99).
            lXVal = (int)mShipImageLoc.X + mShipClassImage.Width - (int)lSize.X - 5;
            lYVal = (int)mShipImageLoc.Y + mShipClassImage.Height - (int)lSize.Y - 5;
            mNumShipsLoc = new Vector2(lXVal, lYVal);
        }

        /// <summary>
        /// Sets base display class string and location
        /// </summary>
        public void SetDisplayClass(int aStartX, int aStartY, int aMaxPixels) {
            int lClassPixels = aMaxPixels - 10;  // Text needs a 5 pxel border on each side
            mDisplayClass = Utility.SetPixelFit(mSquadron.ShipClass, mFont, lClassPixels);
            int lPixels = (int)mFont.MeasureString(mDisplayClass).X;

            // Centres the fitted name within aMaxPixels, 10 pixels below the top. With aMaxPixels
            // 120 and a measured width of 90, the text starts at aStartX + 15.
            mDisplayClassLoc = new Vector2(aStartX + (aMaxPixels - lPixels) / 2, aStartY + 10);
        }

        /// <summary>
        /// Sets all instance variables to null equivalents 
        /// </summary>
        private void Reset() {
            // The squadron is cleared before SetDerived so that call stops after writing the
            // placeholder values.
            mSquadron = null;
            mShipImageLoc = Vector2.Zero;
            mFont = Utility.mFontList.GetFont("Consolas12Bold");
            mBorderBox = new Rectangle(10, 10, 100, 100);
            mABackArrow = null;
            mBackArrow = null;
            mAForwArrow = null;
            mForwArrow = null;
            SetDerived();
        }
        /// <summary>
        /// Sets all instance variables to the given variables.
        /// Used by Instance constructor
        /// </summary>
        private void Set(Squadron aSquadron,
            Vector2 aShipImageLoc,
            SpriteFont aFont,
            Rectangle aBorderBox,
            MyImageButton aABackArrow,
            MyImageButton aBackArrow,
            MyImageButton aForwArrow,
            MyImageButton aAForwArrow) {

            // Reset runs first so the default font and border are loaded. Its SetDerived sees a
            // null squadron and only writes the placeholder values. The real values then replace
            // them, and SetDerived runs again.
            Reset();
            mSquadron = aSquadron;
            mShipImageLoc = aShipImageLoc;
            mFont = aFont;
            mBorderBox = aBorderBox;
            mABackArrow = aABackArrow;
            mBackArrow = aBackArrow;
            mAForwArrow = aAForwArrow;
            mForwArrow = aForwArrow;
            SetDerived();
        }
        /// <summary>
        /// Looks at the passed object, and uses its instance variabless to 
        /// set this instance's variables Used by Copy Constructor.
        /// </summary>
        private void Set(MainDisplaySquadron from) {
            // The copy refers to the same Squadron and button objects as the source. Derived
            // values are recomputed instead of copied.
            mSquadron = from.mSquadron;
            mShipImageLoc = from.mShipImageLoc;
            mFont = from.mFont;
            mBorderBox = from.mBorderBox;
            mABackArrow = from.mABackArrow;
            mBackArrow = from.mBackArrow;
            mAForwArrow = from.mAForwArrow;
            mForwArrow = from.mForwArrow;
            SetDerived();
        }
    }
}
