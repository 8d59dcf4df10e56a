// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// MyPercentBar: a clickable bar showing a percentage; a click sets the percentage from its x position.
// aTx1 = empty part, aTx2 = filled part, aTx3 = border (aInt2 pixels thick), aTx4 = marks that divide
// the inside into aInt1 steps; clicks are rounded to the nearest step (10 steps -> multiples of 10).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.ScXnaLib {
    public class MyPercentBar {
        private Rectangle mArea;
        private Rectangle mInner;
        private int mPercent;
        private Texture2D mTx1;
        private Texture2D mTx2;
        private Texture2D mTx3;
        private Texture2D mTx4;
        private int mSteps;
        private int mBorder;

        public int PercentUsed {
            get { return mPercent; }
            set { mPercent = value; }
        }

        public MyPercentBar(Rectangle aArea, int aPercent, Texture2D aTx1, Texture2D aTx2, Texture2D aTx3,
                Texture2D aTx4, int aInt1, int aInt2) {
            mArea = aArea;
            mPercent = aPercent;
            mTx1 = aTx1;
            mTx2 = aTx2;
            mTx3 = aTx3;
            mTx4 = aTx4;
            mSteps = aInt1;
            mBorder = aInt2;
            mInner = new Rectangle(mArea.X + mBorder, mArea.Y + mBorder, mArea.Width - 2 * mBorder, mArea.Height - 2 * mBorder);
        }

        public void Set(int aPercent) {
            mPercent = aPercent;
        }

        public bool LocInPercentBox(int aX, int aY) {
            return mArea.Contains(aX, aY);
        }

        /// Sets the percentage from the x position of a click, rounded to the nearest step.
        public void HandleMouseClick(int aX, int aY) {
            double lFraction = (double)(aX - mInner.X) / mInner.Width;
            int lStep = (int)Math.Round(lFraction * mSteps);
            mPercent = Math.Clamp(lStep * 100 / mSteps, 0, 100);
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            // The pieces do not overlap, so their draw order does not matter.
            int lFilled = mInner.Width * Math.Clamp(mPercent, 0, 100) / 100;
            if (mTx3 != null) {
                SurfaceItem.DrawFrame(aSpriteBatch, mTx3, mArea, mBorder);
            }
            for (int i = 0; i < mSteps; i++) {
                int lLeft = mInner.X + mInner.Width * i / mSteps;
                int lRight = mInner.X + mInner.Width * (i + 1) / mSteps;
                int lStart = lLeft;
                // Every step after the first begins with a 1-pixel mark.
                if ((i > 0) && (mTx4 != null)) {
                    aSpriteBatch.Draw(mTx4, new Rectangle(lLeft, mInner.Y, 1, mInner.Height), Color.White);
                    lStart = lLeft + 1;
                }
                int lSplit = Math.Clamp(mInner.X + lFilled, lStart, lRight);
                if ((mTx2 != null) && (lSplit > lStart)) {
                    aSpriteBatch.Draw(mTx2, new Rectangle(lStart, mInner.Y, lSplit - lStart, mInner.Height), Color.White);
                }
                if ((mTx1 != null) && (lRight > lSplit)) {
                    aSpriteBatch.Draw(mTx1, new Rectangle(lSplit, mInner.Y, lRight - lSplit, mInner.Height), Color.White);
                }
            }
        }
    }
}
