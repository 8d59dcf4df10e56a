// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScLib {
    /// <summary>
    /// A single-image sprite centred on a screen location, as a star's name is centred under it.
    /// </summary>
    /// <remarks>The name passed to the constructor is not kept, since nothing reads it.</remarks>
    public class GmSprite {
        private Vector2 mLoc;
        private Texture2D mTx;

        public GmSprite(Vector2 aLoc, Texture2D aTx, string aName) {
            mLoc = aLoc;
            mTx = aTx;
        }

        public Texture2D Tx {
            get { return mTx; }
            set { mTx = value; }
        }

        /// <summary>
        /// Screen rectangle covered by the texture, centred on the sprite's location.
        /// </summary>
        public Rectangle ScreenArea {
            get { return new Rectangle((int)mLoc.X - mTx.Width / 2, (int)mLoc.Y - mTx.Height / 2, mTx.Width, mTx.Height); }
        }

        /// <summary>
        /// Centre of ScreenArea, the sprite's location.
        /// </summary>
        public Point CenterPoint {
            get { return ScreenArea.Center; }
        }

        public void Draw(SpriteBatch aSpriteBatch) {
            aSpriteBatch.Draw(mTx, ScreenArea, Color.White);
        }
    }
}
