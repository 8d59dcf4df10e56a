// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// Title: one line of text centred horizontally in a given width at a given y.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScXnaLib {
    public class Title {
        private SpriteFont mFont;
        private string mText;
        private Vector2 mLoc;
        private Color mColor;
        private Color mShadowColor;
        private Color mEdgeColor;
        private bool mHasShadow;

        public Title(SpriteFont aFont, int aWidth, int aY, string aText, Color aColor) {
            mFont = aFont;
            mText = aText;
            mColor = aColor;
            mHasShadow = false;
            float lWidth = (mFont != null) ? mFont.MeasureString(mText).X : 0;
            mLoc = new Vector2((int)((aWidth - lWidth) / 2), aY);
        }

        /// aColor is the text, aColor2 a shadow 2 pixels down-right, aColor3 an edge 1 pixel up-left.
        public Title(SpriteFont aFont, int aWidth, int aY, string aText, Color aColor, Color aColor2, Color aColor3)
            : this(aFont, aWidth, aY, aText, aColor) {
            mShadowColor = aColor2;
            mEdgeColor = aColor3;
            mHasShadow = true;
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            if ((mFont == null) || (mText == null)) {
                return;
            }
            if (mHasShadow) {
                aSpriteBatch.DrawString(mFont, mText, mLoc + new Vector2(2, 2), mShadowColor);
                aSpriteBatch.DrawString(mFont, mText, mLoc - new Vector2(1, 1), mEdgeColor);
            }
            aSpriteBatch.DrawString(mFont, mText, mLoc, mColor);
        }
    }
}
