// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScLib {
    /// <summary>
    /// A single-image sprite whose top-left corner sits at a screen location.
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
        /// Screen rectangle covered by the texture, at the sprite's location.
        /// </summary>
        public Rectangle ScreenArea {
            get { return new Rectangle((int)mLoc.X, (int)mLoc.Y, mTx.Width, mTx.Height); }
        }

        /// <summary>
        /// Centre of ScreenArea.
        /// </summary>
        public Point CenterPoint {
            get { return ScreenArea.Center; }
        }

        public void Draw(SpriteBatch aSpriteBatch) {
            aSpriteBatch.Draw(mTx, ScreenArea, Color.White);
        }
    }
}
