// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// AboutScreen: a background, a title and one line of text; no buttons (the menu bar leaves it).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScXnaLib {
    public class AboutScreen : BaseScreen {
        private const int TITLE_Y = 50;
        // Over the background, which BaseScreen draws at layer depth 0.
        private const float TEXT_DEPTH = 0.1f;

        private string mText;
        private SpriteFont mFont;
        private Color mTextColor;

        /// aTitle in aTitleFont and aColor1, aText in aFont and aColor2 centred on the screen.
        public AboutScreen(Texture2D aBackground, string aTitle, string aText, SpriteFont aTitleFont, SpriteFont aFont,
                Color aColor1, Color aColor2) : base() {
            LoadUnder(new Title(aTitleFont, ScreenDimensions.mClientWidth, TITLE_Y, aTitle, aColor1), aBackground);
            mText = aText;
            mFont = aFont;
            mTextColor = aColor2;
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            if ((mFont != null) && (mText != null)) {
                Vector2 lSize = mFont.MeasureString(mText);
                Vector2 lLoc = new Vector2((int)(aClientArea.X + (aClientArea.Width - lSize.X) / 2),
                    (int)(aClientArea.Y + (aClientArea.Height - lSize.Y) / 2));
                aSpriteBatch.DrawString(mFont, mText, lLoc, mTextColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, TEXT_DEPTH);
            }
        }
    }
}
