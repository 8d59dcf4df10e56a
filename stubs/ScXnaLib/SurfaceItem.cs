// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// SurfaceItem: a named rectangle on the screen that the mouse can be over; the base of buttons, boxes and the
// game's own Fleet, StarItem and BattleDisplaySquadron.
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    public class SurfaceItem {
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        private string mName = "";
        private Rectangle mScreenArea = Rectangle.Empty;

        [XmlIgnore]
        public string NameValue {
            get { return mName; }
            set { mName = value; }
        }

        [XmlIgnore]
        public Rectangle ScreenAreaValue {
            get { return mScreenArea; }
            set { mScreenArea = value; }
        }

        public SurfaceItem() {
            Reset();
        }

        public SurfaceItem(string aName, Rectangle aArea) {
            mName = aName;
            mScreenArea = aArea;
        }

        public void Reset() {
            mName = "";
            mScreenArea = Rectangle.Empty;
        }

        public virtual string GetDerivedType() {
            return "SurfaceItem";
        }

        /// What BaseScreen.GetMouseArea hands back as newX/newY when the mouse at aX, aY is over this
        /// surface: the mouse position here; a surface with pieces of its own (rows, arrows) overrides
        /// it to give the index of the piece under the mouse.
        public virtual void GetMouseIndex(int aX, int aY, out int newX, out int newY) {
            newX = aX;
            newY = aY;
        }

        /// Draws the surface; a plain SurfaceItem (a hit area only) draws nothing.
        public virtual void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
        }

        /// Draws a frame aBorder pixels wide inside aArea as four strips that do not overlap the
        /// inside, so no draw order between frame and fill matters.
        internal static void DrawFrame(SpriteBatch aSpriteBatch, Texture2D aTx, Rectangle aArea, int aBorder) {
            Rectangle lInner = new Rectangle(aArea.X + aBorder, aArea.Y + aBorder, aArea.Width - 2 * aBorder, aArea.Height - 2 * aBorder);
            aSpriteBatch.Draw(aTx, new Rectangle(aArea.X, aArea.Y, aArea.Width, aBorder), Color.White);
            aSpriteBatch.Draw(aTx, new Rectangle(aArea.X, lInner.Bottom, aArea.Width, aBorder), Color.White);
            aSpriteBatch.Draw(aTx, new Rectangle(aArea.X, lInner.Y, aBorder, lInner.Height), Color.White);
            aSpriteBatch.Draw(aTx, new Rectangle(lInner.Right, lInner.Y, aBorder, lInner.Height), Color.White);
        }
    }
}
