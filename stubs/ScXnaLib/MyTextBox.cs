// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// MyTextBox: a one-line text entry box. aTx1 = border and caret, aTx2 = fill, text in aColor with aFont;
// aInt is the most characters the text may hold. The caret is drawn only while the box is selected.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MidaRo.ScXnaLib {
    public class MyTextBox {
        private const int BORDER = 2;
        private const int PAD_X = 5;

        private Texture2D mTx1;
        private Texture2D mTx2;
        private Rectangle mArea;
        private string mText;
        private Color mColor;
        private SpriteFont mFont;
        private int mMaxLength;
        private int mCaret;
        private bool mIsSelected;

        public Rectangle ScreenArea {
            get { return mArea; }
        }

        public string Text {
            get { return mText; }
        }

        public MyTextBox(Texture2D aTx1, Texture2D aTx2, Rectangle aArea, string aText, Color aColor, SpriteFont aFont, int aInt) {
            mTx1 = aTx1;
            mTx2 = aTx2;
            mArea = aArea;
            mText = aText;
            mColor = aColor;
            mFont = aFont;
            mMaxLength = aInt;
            mCaret = mText.Length;
            mIsSelected = false;
        }

        public void SetSelected(bool aSelected) {
            mIsSelected = aSelected;
        }

        /// Moves the upper-left corner to aLoc.
        public void Move(Vector2 aLoc) {
            mArea = new Rectangle((int)aLoc.X, (int)aLoc.Y, mArea.Width, mArea.Height);
        }

        public bool LocInBox(int aX, int aY) {
            return mArea.Contains(aX, aY);
        }

        /// Index of the gap between characters nearest to aX (0 = before the first, Text.Length = after the last).
        public int IndexOfMouse(int aX, int aY) {
            float lX = aX - TextLoc().X;
            int lBest = 0;
            float lBestDist = Math.Abs(lX);
            for (int i = 1; i <= mText.Length; i++) {
                float lDist = Math.Abs(lX - mFont.MeasureString(mText.Substring(0, i)).X);
                if (lDist < lBestDist) {
                    lBest = i;
                    lBestDist = lDist;
                }
            }
            return lBest;
        }

        /// Puts the caret at character index aCharIndex (from IndexOfMouse).
        public void HandleMouseClick(int aCharIndex) {
            mCaret = Math.Clamp(aCharIndex, 0, mText.Length);
        }

        /// Letters (upper case with shift), digits and space are inserted at the caret; Back deletes the
        /// character before it; Left and Right move it.
        public void HandlePressedKey(KeyboardState aState, Keys aKey) {
            bool lShift = aState.IsKeyDown(Keys.LeftShift) || aState.IsKeyDown(Keys.RightShift);
            char lChar = '\0';
            if ((aKey >= Keys.A) && (aKey <= Keys.Z)) {
                lChar = (char)((lShift ? 'A' : 'a') + (aKey - Keys.A));
            } else if ((aKey >= Keys.D0) && (aKey <= Keys.D9)) {
                lChar = (char)('0' + (aKey - Keys.D0));
            } else if ((aKey >= Keys.NumPad0) && (aKey <= Keys.NumPad9)) {
                lChar = (char)('0' + (aKey - Keys.NumPad0));
            } else if (aKey == Keys.Space) {
                lChar = ' ';
            }

            if (lChar != '\0') {
                if (mText.Length < mMaxLength) {
                    mText = mText.Insert(mCaret, lChar.ToString());
                    mCaret++;
                }
            } else if (aKey == Keys.Back) {
                if (mCaret > 0) {
                    mText = mText.Remove(mCaret - 1, 1);
                    mCaret--;
                }
            } else if (aKey == Keys.Left) {
                if (mCaret > 0) {
                    mCaret--;
                }
            } else if (aKey == Keys.Right) {
                if (mCaret < mText.Length) {
                    mCaret++;
                }
            }
        }

        /// Text starts PAD_X inside the border and is centred vertically.
        private Vector2 TextLoc() {
            float lHeight = mFont.LineSpacing;
            return new Vector2(mArea.X + BORDER + PAD_X, (int)(mArea.Y + (mArea.Height - lHeight) / 2));
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            Rectangle lInner = new Rectangle(mArea.X + BORDER, mArea.Y + BORDER, mArea.Width - 2 * BORDER, mArea.Height - 2 * BORDER);
            if (mTx1 != null) {
                SurfaceItem.DrawFrame(aSpriteBatch, mTx1, mArea, BORDER);
            }
            if (mTx2 != null) {
                aSpriteBatch.Draw(mTx2, lInner, Color.White);
            }
            Vector2 lLoc = TextLoc();
            aSpriteBatch.DrawString(mFont, mText, lLoc, mColor);
            if (mIsSelected && (mTx1 != null)) {
                int lCaretX = (int)(lLoc.X + mFont.MeasureString(mText.Substring(0, mCaret)).X);
                aSpriteBatch.Draw(mTx1, new Rectangle(lCaretX, (int)lLoc.Y, 2, mFont.LineSpacing), Color.White);
            }
        }
    }
}
