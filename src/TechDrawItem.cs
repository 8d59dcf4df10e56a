using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;
using MidaRo.DelusReach;
using NLog;

namespace MidaRo.DelusReach {
    /// <summary>
    /// One entry of the research panel: a picture, three text lines and a checkbox, all placed
    /// relative to mUpperLeftLoc. XmlSerializer saves only public read/write members, so mModImage
    /// and mModPicLoc are never written out.
    /// </summary>
    [Serializable]
    public class TechDrawItem {
        public static String CLASS_NAME = typeof( TechDrawItem ).ToString();
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private Vector2 mUpperLeftLoc;
        public Vector2 UpperLeftLocValue {
            get { return mUpperLeftLoc; }
            set { mUpperLeftLoc = value; }
        }

        private TechDefItem.TechType mType;
        public TechDefItem.TechType TypeValue {
            get { return mType; }
            set { mType = value; }
        }

        private Texture2D mModImage;

        private string mTypeLine;
        private Vector2 mModPicLoc;
        private Vector2 mTypeLoc;

        public string TypeLineValue {
            get { return mTypeLine; }
            set { mTypeLine = value; }
        }
        public Vector2 TypeLocValue {
            get { return mTypeLoc; }
            set { mTypeLoc = value; }
        }

        private string mCurLine;
        private Vector2 mCurLoc;

        public string CurLineValue {
            get { return mCurLine; }
            set { mCurLine = value; }
        }
        public Vector2 CurLocValue {
            get { return mCurLoc; }
            set { mCurLoc = value; }
        }

        private string mResLine;
        private Vector2 mResLoc;

        public string ResLineValue {
            get { return mResLine; }
            set { mResLine = value; }
        }
        public Vector2 ResLocValue {
            get { return mResLoc; }
            set { mResLoc = value; }
        }

        private MyImageButton mCheckBox;
        public MyImageButton CheckBoxValue {
            get { return mCheckBox; }
            set { mCheckBox = value; }
        }

        private SpriteFont mTextFont;
        public SpriteFont TextFontValue {
            get { return mTextFont; }
            set { mTextFont = value; }
        }

        /// <summary>
        /// XmlSerializer also uses this parameterless constructor when reading, so a loaded item
        /// starts from the Reset values.
        /// </summary>
        public TechDrawItem() {
            Reset();
        }


        public TechDrawItem(Vector2 aUpperLeftLoc, TechDefItem.TechType aType, Texture2D aModImage,
			TechnologyItem aTech, String aResLine, MyImageButton aCheckBox, SpriteFont aTextFont) {
            Set(aUpperLeftLoc, aType, aModImage, aTech, aResLine, aCheckBox, aTextFont);
        }

        public TechDrawItem(TechDrawItem aItem) {
            Set(aItem);
        }

        public void Reset() {
            mUpperLeftLoc = Vector2.Zero;

            mType = TechDefItem.TechType.INVALID;
            mModImage = null;
            mTypeLine = "unused";
            mTypeLoc = Vector2.Zero;
            mModPicLoc = Vector2.Zero;
            mCurLine = "unused";
            mCurLoc = Vector2.Zero;
            mResLine = "unused";
            mResLoc = Vector2.Zero;
            // A fresh button keeps mCheckBox non-null for SetRelativeLoc and Draw.
            mCheckBox = new MyImageButton();
            mTextFont = Utility.mFontList.GetFont("Arial24Bold");
        }

		public void Set(Vector2 aUpperLeftLoc, TechDefItem.TechType aType, Texture2D aModImage, TechnologyItem aTech, string aResLine, MyImageButton aCheckBox, SpriteFont aTextFont) {
            mUpperLeftLoc = aUpperLeftLoc;

            mType = aType;
            // The type line is the enum name of aType.
            mTypeLine = "" + aType;
            mModImage = aModImage;

            // Without aTech, the line reads "Cur:  Level 0". Terraform technology shows its
            // terraform type name instead of a level number.
            String curLevel = "Cur:  Level " + 0;
			if (aTech != null) {
				if (aType == TechDefItem.TechType.TERRAFORM) {
					curLevel = "Cur:  " + StarItem.TerraformLevelToType(aTech.CurLevelValue);
				} else {
					curLevel = "Cur:  Level " + aTech.CurLevelValue;
				}
			}
            mCurLine = curLevel;
            mResLine = aResLine;

			// The button is copied so that the MoveTo in SetRelativeLoc moves this item's own
			// checkbox and not the caller's.
			mCheckBox = new MyImageButton( aCheckBox );
            mTextFont = aTextFont;

            SetRelativeLoc();
        }


        public void Set( TechDrawItem aFrom ) {
            // Locations are not copied from aFrom. They are rebuilt from mUpperLeftLoc by
            // SetRelativeLoc at the end.
            mUpperLeftLoc = aFrom.mUpperLeftLoc;

			mType = aFrom.mType;
			mTypeLine = aFrom.mTypeLine;
			mModImage = aFrom.mModImage;

			mCurLine = aFrom.mCurLine;

			mResLine = aFrom.mResLine;

			mCheckBox = new MyImageButton( aFrom.mCheckBox );
			mTextFont = aFrom.mTextFont;

            SetRelativeLoc();
        }

        /// <summary>
        /// mUpperLeftLoc is set first.  This method sets all of the relative locations from that top left location.
        /// </summary>
        private void SetRelativeLoc() {
            // For example, with upper-left (100, 200): picture at (100, 200), type line at (180,
            // 210), current level at (180, 250), checkbox at (180, 295), research line at (220,
            // 290).
            mModPicLoc = new Vector2(mUpperLeftLoc.X, mUpperLeftLoc.Y);
            mTypeLoc = new Vector2(mUpperLeftLoc.X + 80, mUpperLeftLoc.Y + 10);
            mCurLoc = new Vector2(mUpperLeftLoc.X + 80, mUpperLeftLoc.Y + 50);
			mCheckBox.MoveTo( (int)mUpperLeftLoc.X + 80, (int)mUpperLeftLoc.Y + 95 );
            mResLoc = new Vector2(mUpperLeftLoc.X + 120, mUpperLeftLoc.Y + 90);
        }

        public static string ToStringP(TechDrawItem aValue) {
            if (aValue == null) { return "null"; }
            return aValue.ToString();
        }

        /// <summary>
        /// Returns the string representation of the special purpose
        /// TechDrawItem.
        /// </summary>
        /// <returns>A complete string showing all the members of the object</returns>
        public override string ToString() {
            string result =
                "mType=" + mType +
                ", mTypeLine='" + mTypeLine + "'" +
                ", mTypeLoc=" + mTypeLoc +
                ", mCurLine='" + mCurLine + "'" +
                ", mCurLoc=" + mCurLoc +
                ", mResLine='" + mResLine + "'" +
                ", mResLoc=" + mResLoc +
				", mCheckBox= " + ((mCheckBox == null) ? "null" : "set");
            return result;
        }




        /// <summary>
        /// Base method for logging this entire TechDrawItem object.
        /// </summary>
        /// <param name="aLevel">The logging level: Trace, Debug, Info, Warn, Error, or Fatal</param>
        /// <param name="aIndent">Indentation string, normally a fixed number of spaces.</param>
        /// <param name="aHeader">What string to write with this header.</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            string buffer = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, buffer);
        }


        /// <summary>
        /// Base method for getting the logging string documenting this entire TechDrawItem object.
        /// </summary>
        /// <param name="aLevel">The logging level: Trace, Debug, Info, Warn, Error, or Fatal</param>
        /// <param name="aIndent">Indentation string, normally a fixed number of spaces.</param>
        /// <param name="aHeader">What string to write with this header.</param>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            // Returns an empty string when aLevel is below what the logger writes. MINIMUM depth
            // gives one line from ToString; any other depth gives a header, three detail lines and
            // an end marker.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }

            StringBuilder buffer = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
                buffer.Append(aIndent + aHeader + " " + this.ToString());
                return buffer.ToString();
            }

            buffer.AppendLine(aIndent + aHeader + " TechDrawItem (" + aDepth + "):");
            buffer.AppendLine(aIndent + "    " + "mType=" + mType + ", mCurLine='" + mCurLine + "'" +
                ", mCurLoc=" + mCurLoc);

            buffer.AppendLine(aIndent + "    " +
                "mResLine='" + mResLine + "'" +
                ", mResLoc=" + mResLoc
            );
			buffer.AppendLine(aIndent + "    " +
				"mCheckBox='" + mCheckBox + "'"
			);
            buffer.AppendLine(aIndent + "    End of TechDrawItem");

            return buffer.ToString();
        }

        /// <summary>
        /// Causes this object to construct the XML for whatever its contents are
        /// at the time of call.
        /// 
        /// It serializes the entire structure, except for the fields which are marked
        /// with the XmlIgnore marker.
        /// </summary>
        /// <returns>An XML string representation of this object</returns>
        public string ToXML() {
            // Any failure is logged and rethrown wrapped, so callers get an Exception whose inner
            // exception holds the cause.
            try {
                System.Xml.Serialization.XmlSerializer aSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TechDrawItem));
                using (System.IO.StringWriter writer = new IdLibrary.Utf8StringWriter()) {
                    aSerializer.Serialize(writer, this);
                    return writer.ToString();
                }
            } catch (Exception e) {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }

        /// <summary>
        ///  Reads the passed in string, which has previously been generated
        ///  by the ToXML method (above).
        /// </summary>
        /// <param name="xml">The string which describes this object as XML</param>
        /// <returns>A valid TechDrawItem object</returns>
        public TechDrawItem FromXML(string xml) {
            TechDrawItem result = null;
            // Null or empty input returns null. The result is a new object, and this instance is
            // left unchanged.
            if ((xml != null) && (xml.Length > 0)) {
                try {
                    System.Xml.Serialization.XmlSerializer aSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TechDrawItem));
                    result = (TechDrawItem)aSerializer.Deserialize(new System.IO.StringReader(xml));
                    return result;
                } catch (Exception e) {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return result;
        }


        /// <summary>
        /// Writes this file to the fileName which is passed in.
        /// </summary>
        /// <param name="fileName">File path to be written to</param>
        /// <returns>False for failure, true for success.</returns>
        public bool WriteFile(string fileName) {
            try {
                // Any exception, including one from ToXML, is logged at Info level and reported as
                // false.
                using System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName);
                writer.Write(ToXML());
                writer.Close();
            } catch (Exception e) {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Causes this object to construct its state from a file.
        /// 
        /// It serializes the entire structure, except for the fields which are marked
        /// with the XmlIgnore marker.
        /// </summary>
        /// <param name="fileName">Full path to the location of the file to be read.</param>
        /// <returns>False for failure, true for success.</returns>
        public bool ReadFile(string fileName) {
            try {
                using System.IO.StreamReader reader = new System.IO.StreamReader(fileName);
                string buffer = reader.ReadToEnd();
                reader.Close();
                // An empty file makes FromXML return null, and Set then throws, so ReadFile
                // returns false. On success, the saved fields are replaced and the layout is
                // recomputed.
                TechDrawItem anItem = this.FromXML(buffer);
                this.Set(anItem);
            } catch (Exception e) {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }


        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
            // A missing picture or font just skips that part. The checkbox is always drawn.
            if(mModImage != null) {
                aSpriteBatch.Draw(mModImage, mModPicLoc, Color.White);
            }
            if (mTextFont != null) {
                aSpriteBatch.DrawString(mTextFont, mTypeLine, mTypeLoc, Color.Blue);
                aSpriteBatch.DrawString(mTextFont, mCurLine, mCurLoc, Color.White);
                aSpriteBatch.DrawString(mTextFont, mResLine, mResLoc, Color.Yellow);
            }
            mCheckBox.Draw(gameTime, aSpriteBatch);
        }

        public bool MouseInCheckBox(MouseState aMouseState) {
            // A research line of exactly "None" turns off hit-testing, so the checkbox ignores the
            // mouse for that entry.
            if (mResLine == "None") {
                return false;
            }
            return mCheckBox.LocInButton(aMouseState.X, aMouseState.Y);
        }

    }
}
