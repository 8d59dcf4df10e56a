// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScLib {
    /// <summary>
    /// An animated sprite: one strip texture plus the frame table (SpriteSheetList) cutting it
    /// into frames. The sprite is positioned by its centre; CurIdx is the frame drawn.
    /// </summary>
    public class GmMultiSprite {
        public static string CLASS_NAME = typeof(GmMultiSprite).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        protected Vector2 mCenterVector2;
        protected SpriteSheetList mSheet;
        protected Texture2D mTx;
        private int mCurIdx;
        private string mName;

        /// <summary>
        /// Screen position of the sprite's centre.
        /// </summary>
        public Vector2 CenterVector2 {
            get { return mCenterVector2; }
            set { mCenterVector2 = value; }
        }

        public Point CenterPoint {
            get { return new Point((int)mCenterVector2.X, (int)mCenterVector2.Y); }
        }

        /// <summary>
        /// Index of the current frame in the sheet; an index outside the sheet draws nothing.
        /// </summary>
        public int CurIdx {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Screen rectangle of the current frame at the current position; an empty rectangle at
        /// the centre when CurIdx is not a frame of the sheet.
        /// </summary>
        public Rectangle ScreenArea {
            get { return FrameArea(mCurIdx); }
        }

        public GmMultiSprite() {
            mCenterVector2 = Vector2.Zero;
            mSheet = new SpriteSheetList("");
            mTx = null;
            mCurIdx = 0;
            mName = "";
        }

        /// <summary>
        /// Builds the sprite over aTx, reading its frames from aSheetName, an XML sprite-sheet
        /// path relative to the working directory. When aIsCenter is true aCenterPoint is the
        /// centre of the frame, otherwise it is the top-left corner of frame 0.
        /// </summary>
        public GmMultiSprite(Vector2 aCenterPoint, bool aIsCenter, Texture2D aTx, string aName, string aSheetName) {
            SpriteSheetList sheet = new SpriteSheetList(aName);
            if (sheet.ReadFile(aSheetName) == false) {
                logger.Error(CLASS_NAME + ".ctor: failed to read sprite sheet '" + aSheetName + "'");
            }
            Vector2 center = aCenterPoint;
            SpriteSheetItem first = sheet.GetItem(0);
            if (!aIsCenter && first != null) {
                center = new Vector2(aCenterPoint.X + first.Rect.Width / 2, aCenterPoint.Y + first.Rect.Height / 2);
            }
            Set(center, aTx, sheet);
            mName = aName;
        }

        /// <summary>
        /// Copies position, texture, frame index and name; the frame table is shared.
        /// </summary>
        public GmMultiSprite(GmMultiSprite aFrom) {
            Set(aFrom.mCenterVector2, aFrom.mTx, aFrom.mSheet);
            mCurIdx = aFrom.mCurIdx;
            mName = aFrom.mName;
        }

        public virtual void Reset() {
            mCenterVector2 = Vector2.Zero;
            mSheet = new SpriteSheetList("");
            mTx = null;
            mCurIdx = 0;
            mName = "";
        }

        /// <summary>
        /// Puts the sprite at aCenterPoint with texture aTx and frame table aSheet, showing
        /// frame 0.
        /// </summary>
        public void Set(Vector2 aCenterPoint, Texture2D aTx, SpriteSheetList aSheet) {
            mCenterVector2 = aCenterPoint;
            mTx = aTx;
            mSheet = aSheet;
            mCurIdx = 0;
        }

        /// <summary>
        /// Moves the sprite so that its centre is at aLoc.
        /// </summary>
        public void MoveSprite(Vector2 aLoc) {
            mCenterVector2 = aLoc;
        }

        /// <summary>
        /// Advances to the next frame, going back to frame 0 after the last.
        /// </summary>
        public void IncrIdx() {
            int count = mSheet.GetCount();
            if (count < 1) {
                return;
            }
            mCurIdx = (mCurIdx + 1) % count;
            if (mCurIdx < 0) {
                mCurIdx = 0;
            }
        }

        public virtual void Draw(SpriteBatch aSpriteBatch) {
            Draw(aSpriteBatch, mCurIdx);
        }

        /// <summary>
        /// Draws frame aIdx centred on the sprite's position; nothing when aIdx is not a frame.
        /// </summary>
        public void Draw(SpriteBatch aSpriteBatch, int aIdx) {
            SpriteSheetItem item = mSheet.GetItem(aIdx);
            if (item == null) {
                return;
            }
            aSpriteBatch.Draw(mTx, FrameArea(aIdx), item.Rect, Color.White);
        }

        /// <summary>
        /// Draws the current frame centred on the sprite's position, rotated by aAngle radians
        /// about its centre and enlarged aScale times.
        /// </summary>
        public void RotateStretchDraw(SpriteBatch aSpriteBatch, float aAngle, int aScale) {
            SpriteSheetItem item = mSheet.GetItem(mCurIdx);
            if (item == null) {
                return;
            }
            Vector2 origin = new Vector2(item.Rect.Width / 2f, item.Rect.Height / 2f);
            aSpriteBatch.Draw(mTx, mCenterVector2, item.Rect, Color.White, aAngle, origin, (float)aScale,
                              SpriteEffects.None, 0f);
        }

        public string ShortString() {
            return "Name=" + mName + ", Center=" + mCenterVector2 + ", CurIdx=" + mCurIdx +
                   ", Frames=" + mSheet.GetCount();
        }

        public virtual void LogitL(string indent, string hdr, LogLevel lvl) {
            string txStr = "(null)";
            if (mTx != null) {
                txStr = "(set)";
            }
            logger.Log(lvl, indent + hdr + " GmMultiSprite: " + ShortString() + ", Tx=" + txStr);
        }

        private Rectangle FrameArea(int aIdx) {
            Point center = CenterPoint;
            SpriteSheetItem item = mSheet.GetItem(aIdx);
            if (item == null) {
                return new Rectangle(center.X, center.Y, 0, 0);
            }
            int w = item.Rect.Width;
            int h = item.Rect.Height;
            return new Rectangle(center.X - w / 2, center.Y - h / 2, w, h);
        }
    }
}
