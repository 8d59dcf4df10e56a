// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// InstrucScreen: shows the pages of a HelpList one at a time on a panel under the title; a click anywhere
// on the screen shows the next page (after the last one the first again).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScXnaLib {
    public class InstrucScreen : BaseScreen {
        private const string PAGE_SURFACE = "instrucpage";
        private const int TITLE_Y = 50;
        private const int PANEL_TOP = 110;
        private const int MARGIN = 40;
        private const int PAD = 15;
        private const int IMAGE_GAP = 5;
        // Over the background, which BaseScreen draws at layer depth 0.
        private const float PANEL_DEPTH = 0.05f;
        private const float PAGE_DEPTH = 0.1f;

        private SpriteFont mFont;
        private Color mPanelColor;
        private Color mTextColor;
        private Texture2D mPanelTx;
        private Rectangle mPanelArea;
        private SurfaceItem mPageSurface;
        private HelpList mHelp;
        private int mPage;

        /// aTitle in aTitleFont and aColor1 over aBackground; the pages go on a panel of aTx tinted
        /// aColor1, their text in aColor2; aFont writes the page number under them.
        public InstrucScreen(Texture2D aBackground, string aTitle, SpriteFont aTitleFont, SpriteFont aFont,
                Color aColor1, Color aColor2, Texture2D aTx) : base() {
            LoadUnder(new Title(aTitleFont, ScreenDimensions.mClientWidth, TITLE_Y, aTitle, aColor1), aBackground);
            mFont = aFont;
            mPanelColor = aColor1;
            mTextColor = aColor2;
            mPanelTx = aTx;
            mPanelArea = new Rectangle(MARGIN, PANEL_TOP, ScreenDimensions.mClientWidth - 2 * MARGIN,
                ScreenDimensions.mClientHeight - PANEL_TOP - MARGIN);
            // The whole screen takes the click that turns the page.
            mPageSurface = new SurfaceItem(PAGE_SURFACE, ScreenDimensions.mClientArea);
            mSurfaces.Add(mPageSurface);
            mHelp = null;
            mPage = 0;
        }

        /// Starts at the first page of aHelp.
        public void EnterScreen(HelpList aHelp) {
            mHelp = aHelp;
            mPage = 0;
        }

        public override void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if ((aCurrentArea != mPageSurface) || (mHelp == null) || (mHelp.mPages.Count == 0)) {
                return;
            }
            mPage = (mPage + 1) % mHelp.mPages.Count;
        }

        /// The page's elements top-down: text lines at the left in their own fonts, images centred.
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            if (mPanelTx != null) {
                aSpriteBatch.Draw(mPanelTx, mPanelArea, null, mPanelColor, 0f, Vector2.Zero, SpriteEffects.None, PANEL_DEPTH);
            }
            if ((mHelp == null) || (mPage >= mHelp.mPages.Count)) {
                return;
            }
            int lY = mPanelArea.Y + PAD;
            foreach (HelpElement elem in mHelp.mPages[mPage].mElements) {
                if (elem.mText != null) {
                    aSpriteBatch.DrawString(elem.mFont, elem.mText, new Vector2(mPanelArea.X + PAD, lY), mTextColor,
                        0f, Vector2.Zero, 1f, SpriteEffects.None, PAGE_DEPTH);
                    lY += elem.mFont.LineSpacing;
                } else {
                    int lX = mPanelArea.X + (mPanelArea.Width - elem.mTexture.Width) / 2;
                    aSpriteBatch.Draw(elem.mTexture, new Vector2(lX, lY), null, Color.White, 0f, Vector2.Zero, 1f,
                        SpriteEffects.None, PAGE_DEPTH);
                    lY += elem.mTexture.Height + IMAGE_GAP;
                }
            }
            if (mFont != null) {
                string lLine = "Page " + (mPage + 1) + " of " + mHelp.mPages.Count;
                Vector2 lSize = mFont.MeasureString(lLine);
                aSpriteBatch.DrawString(mFont, lLine, new Vector2((int)(mPanelArea.Right - PAD - lSize.X),
                    (int)(mPanelArea.Bottom - PAD - lSize.Y)), mTextColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, PAGE_DEPTH);
            }
        }
    }
}
