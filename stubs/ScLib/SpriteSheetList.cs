// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using NLog;

namespace MidaRo.ScLib {
    /// <summary>
    /// One frame of a sprite sheet: its source rectangle in the strip image and its name.
    /// </summary>
    public class SpriteSheetItem {
        private string mName;
        private Rectangle mRect;

        public string Name {
            get { return mName; }
            set { mName = value; }
        }

        public Rectangle Rect {
            get { return mRect; }
            set { mRect = value; }
        }

        public SpriteSheetItem(string aName, Rectangle aRect) {
            mName = aName;
            mRect = aRect;
        }
    }

    /// <summary>
    /// The frame table of one strip image, read from a sprite-sheet XML file:
    /// &lt;SpriteSheet&gt;&lt;Frame Name="..." X="0" Y="0" Width="30" Height="30" /&gt;...&lt;/SpriteSheet&gt;.
    /// Frames are indexed in file order.
    /// </summary>
    public class SpriteSheetList {
        public static string CLASS_NAME = typeof(SpriteSheetList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string mImageName;
        private List<SpriteSheetItem> mTheList;

        public SpriteSheetList(string aImageName) {
            mImageName = aImageName;
            mTheList = new List<SpriteSheetItem>();
        }

        /// <summary>
        /// Replaces the frames with those of aXmlFile (path relative to the working directory).
        /// Returns false, leaving the list empty, when the file is missing, is not a sprite sheet
        /// or has a frame without a valid X, Y, Width or Height.
        /// </summary>
        public bool ReadFile(string aXmlFile) {
            mTheList.Clear();
            try {
                XDocument doc = XDocument.Load(aXmlFile);
                if (doc.Root == null || doc.Root.Name.LocalName != "SpriteSheet") {
                    logger.Error(CLASS_NAME + ".ReadFile: '" + aXmlFile + "' has no SpriteSheet root");
                    return false;
                }
                foreach (XElement frame in doc.Root.Elements("Frame")) {
                    string name = (string)frame.Attribute("Name") ?? "";
                    Rectangle rect = new Rectangle(ReadInt(frame, "X"), ReadInt(frame, "Y"),
                                                   ReadInt(frame, "Width"), ReadInt(frame, "Height"));
                    mTheList.Add(new SpriteSheetItem(name, rect));
                }
            } catch (Exception e) {
                logger.Error(CLASS_NAME + ".ReadFile: cannot read '" + aXmlFile + "': " + e.Message);
                mTheList.Clear();
                return false;
            }
            return true;
        }

        private static int ReadInt(XElement aFrame, string aAttr) {
            return int.Parse(aFrame.Attribute(aAttr).Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public int GetCount() {
            return mTheList.Count;
        }

        /// <summary>
        /// The frame at aIdx, or null when aIdx is out of range.
        /// </summary>
        public SpriteSheetItem GetItem(int aIdx) {
            if (aIdx < 0 || aIdx >= mTheList.Count) {
                return null;
            }
            return mTheList[aIdx];
        }

        /// <summary>
        /// Index of the first frame named aName, or -1 when there is none.
        /// </summary>
        public int FindName(string aName) {
            return mTheList.FindIndex(item => item.Name == aName);
        }

        /// <summary>
        /// Logs one line for the list, then one line per frame.
        /// </summary>
        public void LogitL(string aIndent, string aHeader, LogLevel aLevel) {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
                return;
            }
            logger.Log(aLevel, aIndent + aHeader + " SpriteSheetList: Image=" + mImageName +
                       ", item count=" + mTheList.Count);
            for (int i = 0; i < mTheList.Count; i++) {
                logger.Log(aLevel, aIndent + "    [" + i + "]: Name=" + mTheList[i].Name +
                           ", Rect=" + mTheList[i].Rect);
            }
        }
    }
}
