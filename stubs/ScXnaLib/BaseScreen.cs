// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// BaseScreen: a screen with a background, a title and a list of mouse-sensitive surfaces.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;

namespace MidaRo.ScXnaLib {
    public class BaseScreen {
        protected Logger logger;
        protected List<SurfaceItem> mSurfaces;
        protected Title mTitle;
        protected Texture2D mBackground;

        public BaseScreen() {
            logger = LogManager.GetLogger(GetType().FullName);
            mSurfaces = new List<SurfaceItem>();
            mTitle = null;
            mBackground = null;
        }

        /// Title and background drawn under everything else by DrawUnder.
        public void LoadUnder(Title aTitle, Texture2D aBackground) {
            mTitle = aTitle;
            mBackground = aBackground;
        }

        public virtual void EnterScreen() {
        }

        public virtual void LeaveScreen() {
        }

        /// Returns the first surface of mSurfaces under the mouse, with newX/newY from the surface's
        /// GetMouseIndex (the mouse position unless the surface has its own pieces); null and -1, -1
        /// when the mouse is over none.
        public virtual SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY) {
            foreach (SurfaceItem si in mSurfaces) {
                if ((si != null) && si.ScreenAreaValue.Contains(aMouseState.X, aMouseState.Y)) {
                    si.GetMouseIndex(aMouseState.X, aMouseState.Y, out newX, out newY);
                    return si;
                }
            }
            newX = -1;
            newY = -1;
            return null;
        }

        /// The mouse has left aCurrentArea: a button there loses its highlight.
        public virtual void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if (aCurrentArea is MyButton) {
                ((MyButton)aCurrentArea).ClearExisting(aCurrentX, aCurrentY);
            } else if (aCurrentArea is MyImageButton) {
                ((MyImageButton)aCurrentArea).ClearExisting(aCurrentX, aCurrentY);
            }
        }

        /// The mouse has moved onto aCurrentArea: a button there is highlighted.
        public virtual void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if (aCurrentArea is MyButton) {
                ((MyButton)aCurrentArea).NewMouseLoc(aCurrentX);
            } else if (aCurrentArea is MyImageButton) {
                ((MyImageButton)aCurrentArea).NewMouseLoc(aCurrentX);
            }
        }

        public virtual void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            DrawSurfaces(gameTime, aSpriteBatch);
        }

        /// Background stretched over the client area, then the title.
        public void DrawUnder(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            if (mBackground != null) {
                aSpriteBatch.Draw(mBackground, aClientArea, Color.White);
            }
            if (mTitle != null) {
                mTitle.Draw(gameTime, aSpriteBatch);
            }
        }

        /// Every surface draws itself (buttons, list boxes, ...; plain hit areas draw nothing).
        public void DrawSurfaces(GameTime gameTime, SpriteBatch aSpriteBatch) {
            foreach (SurfaceItem si in mSurfaces) {
                if (si != null) {
                    si.Draw(gameTime, aSpriteBatch);
                }
            }
        }
    }
}
