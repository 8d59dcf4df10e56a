// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// MyImageButton: an image button, arrow or check box drawn from a 2-frame strip texture whose frames are
// read from a sprite-sheet XML file: frame 0 = normal / unchecked, frame 1 = highlighted / checked.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.ScLib;

namespace MidaRo.ScXnaLib {
    public class MyImageButton : SurfaceItem {
        private Texture2D mTexture;
        private Rectangle[] mFrames;
        private Vector2 mLoc;
        private bool mIsHighlighted;

        public bool IsHighlighted {
            get { return mIsHighlighted; }
            set { mIsHighlighted = value; }
        }

        /// Size of one frame.
        public int Width {
            get { return mFrames[0].Width; }
        }

        public int Height {
            get { return mFrames[0].Height; }
        }

        /// A button with no image: draws nothing and is never hit.
        public MyImageButton() : base() {
            mTexture = null;
            mFrames = new Rectangle[] { Rectangle.Empty, Rectangle.Empty };
            mLoc = Vector2.Zero;
            mIsHighlighted = false;
        }

        public MyImageButton(Vector2 aLoc, Texture2D aTexture, string aSheetXml) : base() {
            mTexture = aTexture;
            mLoc = aLoc;
            mIsHighlighted = false;

            SpriteSheetList lSheet = new SpriteSheetList((aTexture != null) ? aTexture.Name : aSheetXml);
            if (lSheet.ReadFile("XML/" + aSheetXml) && (lSheet.GetCount() >= 2)) {
                mFrames = new Rectangle[] { lSheet.GetItem(0).Rect, lSheet.GetItem(1).Rect };
            } else {
                // Without its two frames the whole texture is used for both states.
                logger.Error("MyImageButton: cannot read two frames from 'XML/" + aSheetXml + "'");
                Rectangle lAll = (aTexture != null) ? aTexture.Bounds : Rectangle.Empty;
                mFrames = new Rectangle[] { lAll, lAll };
            }
            ScreenAreaValue = new Rectangle((int)mLoc.X, (int)mLoc.Y, mFrames[0].Width, mFrames[0].Height);
        }

        public MyImageButton(MyImageButton aFrom) : base(aFrom.NameValue, aFrom.ScreenAreaValue) {
            mTexture = aFrom.mTexture;
            mFrames = new Rectangle[] { aFrom.mFrames[0], aFrom.mFrames[1] };
            mLoc = aFrom.mLoc;
            mIsHighlighted = aFrom.mIsHighlighted;
        }

        public void MoveTo(int aX, int aY) {
            mLoc = new Vector2(aX, aY);
            ScreenAreaValue = new Rectangle(aX, aY, mFrames[0].Width, mFrames[0].Height);
        }

        public bool LocInButton(int aX, int aY) {
            return ScreenAreaValue.Contains(aX, aY);
        }

        /// The mouse is over the button: show the highlighted frame.
        public void NewMouseLoc(int aX) {
            mIsHighlighted = true;
        }

        /// The mouse has left the button: back to the normal frame.
        public void ClearExisting(int aX, int aY) {
            mIsHighlighted = false;
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            if (mTexture == null) {
                return;
            }
            aSpriteBatch.Draw(mTexture, mLoc, mFrames[mIsHighlighted ? 1 : 0], Color.White);
        }
    }
}
