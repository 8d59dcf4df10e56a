// Small working replacement for a library of the game's maker (MidaRo.ScXnaLib) that is not available.
// HelpList: the help pages shown by InstrucScreen, read from help.xml:
//   <HelpList> <Page> <Text Font="Arial24Bold">one line</Text> <Image Texture="introship" /> ... </Page> ... </HelpList>
// Font names are SpriteFontList content names, texture names TextureList names.
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.ScXnaLib {
    /// One line of text in a font, or one image.
    internal class HelpElement {
        internal string mText;
        internal string mFontName;
        internal SpriteFont mFont;
        internal string mTextureName;
        internal Texture2D mTexture;
    }

    internal class HelpPage {
        internal List<HelpElement> mElements = new List<HelpElement>();
    }

    public class HelpList {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        internal List<HelpPage> mPages;

        public HelpList() {
            mPages = new List<HelpPage>();
        }

        /// Reads the pages of aFile; false when the file is missing or unreadable, a font is unknown or a
        /// texture cannot be had.
        public bool ReadFile(string aFile, SpriteFontList aFonts, TextureList aTextures) {
            mPages.Clear();
            try {
                XmlDocument lDoc = new XmlDocument();
                lDoc.Load(aFile);
                foreach (XmlNode pageNode in lDoc.DocumentElement.ChildNodes) {
                    if (pageNode.NodeType != XmlNodeType.Element) {
                        continue;
                    }
                    if (pageNode.Name != "Page") {
                        logger.Warn("ReadFile: skipping <" + pageNode.Name + "> in '" + aFile + "'");
                        continue;
                    }
                    HelpPage lPage = new HelpPage();
                    foreach (XmlNode node in pageNode.ChildNodes) {
                        if (node.NodeType != XmlNodeType.Element) {
                            continue;
                        }
                        HelpElement lElem = new HelpElement();
                        if (node.Name == "Text") {
                            lElem.mText = node.InnerText;
                            lElem.mFontName = (node.Attributes["Font"] != null) ? node.Attributes["Font"].Value : "";
                            lElem.mFont = aFonts.GetFont(lElem.mFontName);
                            if (lElem.mFont == null) {
                                logger.Error("ReadFile: unknown font '" + lElem.mFontName + "' in '" + aFile + "'");
                                mPages.Clear();
                                return false;
                            }
                        } else if (node.Name == "Image") {
                            lElem.mTextureName = (node.Attributes["Texture"] != null) ? node.Attributes["Texture"].Value : "";
                            lElem.mTexture = aTextures.GetTexture2D(lElem.mTextureName);
                            if (lElem.mTexture == null) {
                                logger.Error("ReadFile: no texture '" + lElem.mTextureName + "' in '" + aFile + "'");
                                mPages.Clear();
                                return false;
                            }
                        } else {
                            logger.Warn("ReadFile: skipping <" + node.Name + "> in '" + aFile + "'");
                            continue;
                        }
                        lPage.mElements.Add(lElem);
                    }
                    mPages.Add(lPage);
                }
            } catch (Exception ex) {
                logger.Error("ReadFile: cannot read '" + aFile + "': " + ex.Message);
                mPages.Clear();
                return false;
            }
            return true;
        }

        public void Logit(string aIndent, string aHeader, LogLevel aLevel) {
            logger.Log(aLevel, aIndent + aHeader + " HelpList pages=" + mPages.Count);
            for (int i = 0; i < mPages.Count; i++) {
                logger.Log(aLevel, aIndent + "  Page " + i + ": " + mPages[i].mElements.Count + " elements");
                foreach (HelpElement elem in mPages[i].mElements) {
                    if (elem.mText != null) {
                        logger.Log(aLevel, aIndent + "    Text [" + elem.mFontName + "] '" + elem.mText + "'");
                    } else {
                        logger.Log(aLevel, aIndent + "    Image [" + elem.mTextureName + "]");
                    }
                }
            }
        }
    }
}
