// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// TextureList / TextureItem: named textures loaded through the ContentManager, with a fallback texture.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    public class TextureItem {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string mName;
        private Texture2D mTexture;

        /// Content name, e.g. "white".
        public string NameValue {
            get { return mName; }
        }

        /// The loaded texture, aDefault when loading failed (null if that was null too).
        public Texture2D TextureValue {
            get { return mTexture; }
            set { mTexture = value; }
        }

        /// Loads aFolder + "/" + aContentName; on failure uses aDefault.
        public TextureItem(ContentManager aContent, string aFolder, string aContentName, Texture2D aDefault) {
            mName = aContentName;
            try {
                mTexture = aContent.Load<Texture2D>(aFolder + "/" + aContentName);
            } catch (Exception ex) {
                logger.Error("TextureItem: cannot load '" + aFolder + "/" + aContentName + "', using default: " + ex.Message);
                mTexture = aDefault;
            }
        }
    }

    public class TextureList {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<TextureItem> mList = new List<TextureItem>();

        public TextureList() {
        }

        public void AddItem(TextureItem aItem) {
            mList.Add(aItem);
        }

        public int GetCount() {
            return mList.Count;
        }

        /// <summary>
        /// The texture named aName; when there is none, the "error" texture (null if that is missing too).
        /// Names match without regard to case, as the content files did on the Windows file system.
        /// </summary>
        public Texture2D GetTexture2D(string aName) {
            foreach (TextureItem item in mList) {
                if (string.Equals(item.NameValue, aName, StringComparison.OrdinalIgnoreCase)) {
                    return item.TextureValue;
                }
            }
            logger.Warn("GetTexture2D: no texture '" + aName + "', using 'error'");
            foreach (TextureItem item in mList) {
                if (item.NameValue == "error") {
                    return item.TextureValue;
                }
            }
            return null;
        }
    }
}
