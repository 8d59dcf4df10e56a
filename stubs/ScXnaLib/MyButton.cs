// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// MyButton: a text button drawn as a filled rectangle with a border, sized to its text.
// aTx1 = border, aTx2 = border while the mouse is over it, aTx3 = fill; the text is drawn in aTextColor,
// or aHighlightColor while the mouse is over it. A disabled button is drawn with gray text, is not
// highlighted and is not hit by LocInButton.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScXnaLib {
    public class MyButton : SurfaceItem {
        private const int PAD_X = 10;
        private const int PAD_Y = 5;
        private const int BORDER = 2;

        private Vector2 mLoc;
        private Texture2D mTx1;
        private Texture2D mTx2;
        private Texture2D mTx3;
        private SpriteFont mFont;
        private Color mTextColor;
        private Color mHighlightColor;
        private string mText;
        private bool mIsHighlighted;
        private bool mIsDisabled;

        public bool IsDisabled {
            get { return mIsDisabled; }
            set { mIsDisabled = value; }
        }

        /// Upper-left corner of the button.
        public Vector2 Loc {
            get { return mLoc; }
        }

        public MyButton(string aName, Vector2 aLoc, Texture2D aTx1, Texture2D aTx2, Texture2D aTx3, SpriteFont aFont,
                Color aTextColor, Color aHighlightColor, string aText)
            : this(aLoc, aTx1, aTx2, aTx3, aFont, aTextColor, aHighlightColor, aText) {
            NameValue = aName;
        }

        public MyButton(Vector2 aLoc, Texture2D aTx1, Texture2D aTx2, Texture2D aTx3, SpriteFont aFont,
                Color aTextColor, Color aHighlightColor, string aText) : base() {
            mTx1 = aTx1;
            mTx2 = aTx2;
            mTx3 = aTx3;
            mFont = aFont;
            mTextColor = aTextColor;
            mHighlightColor = aHighlightColor;
            mText = aText;
            mIsHighlighted = false;
            mIsDisabled = false;
            Vector2 lSize = (mFont != null) ? mFont.MeasureString(mText) : Vector2.Zero;
            ScreenAreaValue = new Rectangle(0, 0, (int)lSize.X + 2 * PAD_X, (int)lSize.Y + 2 * PAD_Y);
            MoveTo((int)aLoc.X, (int)aLoc.Y);
        }

        public MyButton(MyButton aFrom) : base(aFrom.NameValue, aFrom.ScreenAreaValue) {
            mLoc = aFrom.mLoc;
            mTx1 = aFrom.mTx1;
            mTx2 = aFrom.mTx2;
            mTx3 = aFrom.mTx3;
            mFont = aFrom.mFont;
            mTextColor = aFrom.mTextColor;
            mHighlightColor = aFrom.mHighlightColor;
            mText = aFrom.mText;
            mIsHighlighted = aFrom.mIsHighlighted;
            mIsDisabled = aFrom.mIsDisabled;
        }

        public void MoveTo(int aX, int aY) {
            mLoc = new Vector2(aX, aY);
            ScreenAreaValue = new Rectangle(aX, aY, ScreenAreaValue.Width, ScreenAreaValue.Height);
        }

        public bool LocInButton(int aX, int aY) {
            if (mIsDisabled) {
                return false;
            }
            return ScreenAreaValue.Contains(aX, aY);
        }

        /// The mouse is over the button.
        public void NewMouseLoc(int aX) {
            if (!mIsDisabled) {
                mIsHighlighted = true;
            }
        }

        /// The mouse has left the button.
        public void ClearExisting(int aX, int aY) {
            mIsHighlighted = false;
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            // Border and fill do not overlap, so their draw order does not matter.
            Rectangle lArea = ScreenAreaValue;
            Rectangle lInner = new Rectangle(lArea.X + BORDER, lArea.Y + BORDER,
                lArea.Width - 2 * BORDER, lArea.Height - 2 * BORDER);
            Texture2D lBorder = mIsHighlighted ? mTx2 : mTx1;
            if (lBorder != null) {
                DrawFrame(aSpriteBatch, lBorder, lArea, BORDER);
            }
            if (mTx3 != null) {
                aSpriteBatch.Draw(mTx3, lInner, Color.White);
            }
            if (mFont != null) {
                Color lColor = mIsDisabled ? Color.Gray : (mIsHighlighted ? mHighlightColor : mTextColor);
                aSpriteBatch.DrawString(mFont, mText, new Vector2(lArea.X + PAD_X, lArea.Y + PAD_Y), lColor);
            }
        }
    }
}
