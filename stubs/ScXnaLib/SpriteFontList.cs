// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// SpriteFontList / SpriteFontItem: named SpriteFonts loaded through the ContentManager, with a fallback font.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    public class SpriteFontItem {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string mName;
        private string mFamily;
        private int mSize;
        private bool mBold;
        private SpriteFont mFont;

        /// Content name, e.g. "Consolas10Bold".
        public string NameValue {
            get { return mName; }
        }

        /// The loaded font, aDefault when loading failed (null if that was null too).
        public SpriteFont SpriteFontValue {
            get { return mFont; }
            set { mFont = value; }
        }

        /// Loads "Fonts/" + aName; on failure uses aDefault. Family, size and bold only describe the font.
        public SpriteFontItem(ContentManager aContent, string aName, string aFamily, int aSize, bool aBold, SpriteFont aDefault) {
            mName = aName;
            mFamily = aFamily;
            mSize = aSize;
            mBold = aBold;
            try {
                mFont = aContent.Load<SpriteFont>("Fonts/" + aName);
            } catch (Exception ex) {
                logger.Error("SpriteFontItem: cannot load 'Fonts/" + aName + "', using default: " + ex.Message);
                mFont = aDefault;
            }
        }

        public override string ToString() {
            return mName + " (" + mFamily + " " + mSize + (mBold ? " bold" : "") + ", "
                + ((mFont != null) ? "loaded" : "null") + ")";
        }
    }

    public class SpriteFontList {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<SpriteFontItem> mList = new List<SpriteFontItem>();

        public SpriteFontList() {
        }

        public void AddItem(SpriteFontItem aItem) {
            mList.Add(aItem);
        }

        public int GetCount() {
            return mList.Count;
        }

        /// The font named aName, null (with a warning) when there is none.
        public SpriteFont GetFont(string aName) {
            foreach (SpriteFontItem item in mList) {
                if (item.NameValue == aName) {
                    return item.SpriteFontValue;
                }
            }
            logger.Warn("GetFont: no font '" + aName + "'");
            return null;
        }

        public void Logit(string aIndent, string aHeader, LogLevel aLevel) {
            logger.Log(aLevel, aIndent + aHeader + " " + mList.Count + " fonts");
            foreach (SpriteFontItem item in mList) {
                logger.Log(aLevel, aIndent + "  " + item);
            }
        }
    }
}
