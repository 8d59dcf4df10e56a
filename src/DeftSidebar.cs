/*
 * Draws two fixed title words centered near the top of a bordered box. Each word is drawn through
 * Utility.TripleDraw as red and blue offset copies under a white one. Font, text color and box are
 * the shared state, and PlacePieces turns them into six draw positions, so it must run after the
 * font and box are set and before Draw. The same state round-trips through indented XML strings
 * and files, which leave the font out.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;		// LogLevel, Logger, LogManager

namespace MidaRo.DelusReach {
	/// <summary>
	/// XmlSerializer builds instances through the public parameterless constructor and fills
	/// BorderBox and TextColor.
	/// </summary>
	[Serializable()]
	public class DeftSidebar {
		public const string TITLE1 = "Delus";
		public const string TITLE2 = "Reach";

		/// <summary>
		/// The title positions below hold only what the last PlacePieces computed; Set and ReadFile
		/// leave them untouched.
		/// </summary>
		private Rectangle mBorderBox;
		private Vector2 mTitleLoc1L;	// Loc for left-for-red title
		private Vector2 mTitleLoc1R;	// Loc for right-for-blue title
		private Vector2 mTitleLoc1;	// Loc for center-for-white title
		private Vector2 mTitleLoc2;	// Loc for center-for-white title
		private Vector2 mTitleLoc2L;	// Loc for left-for-red title
		private Vector2 mTitleLoc2R;	// Loc for right-for-blue title
		private SpriteFont mFont = null;
		private Color mTextColor;			// text color

		public static string CLASS_NAME = typeof(DeftSidebar).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		public Rectangle BorderBox { get { return mBorderBox;} set { mBorderBox = value;} }
		[XmlIgnore]
		public SpriteFont FontValue { get { return mFont; } set { mFont = value; } }
		public Color TextColor { get { return mTextColor; } set { mTextColor = value; } }


		/// <summary>
		/// Leaves the font null and every title position at zero, so PlacePieces cannot run until a
		/// font is assigned.
		/// </summary>
		public DeftSidebar() {
			Reset();
		}

		public DeftSidebar(SpriteFont aFont, Color aTextColor, Rectangle aBorderBox) {
			Reset();
			mFont = aFont;
			mTextColor = aTextColor;
			mBorderBox = aBorderBox;
			PlacePieces();
		}
		/// <summary>
		/// Each word is centered by its measured width. With box X 50, width 300 and a word 60
		/// wide, x = 50 + (300 - 60) / 2 = 170. Line one sits 50 below the box top, and line two a
		/// further 20 plus the second word's measured height. A word wider than the box gets an x
		/// left of the box edge. Needs a non-null font.
		/// </summary>
		public void PlacePieces() {
			// Position the title box on the middle of the sidebar, positiion first line of tiles there
			// NOTE: Measure the FONT to justify to the center
			int xQ1 = mBorderBox.X + (int)(((float)mBorderBox.Width - mFont.MeasureString(TITLE1).X) / 2);
			int yQ1 = mBorderBox.Y + 50;
			mTitleLoc1 = new Vector2(xQ1, yQ1);
			// The red copy sits 2 pixels up-left and the blue copy 4 pixels down-right of the
			// white text, giving the layered look.
			mTitleLoc1L = new Vector2((xQ1-2), (yQ1-2));
			mTitleLoc1R = new Vector2((xQ1+4), (yQ1+4));

			// NOTE: Measure the FONT to justify to the center
			int xQ2 = mBorderBox.X + (int)(((float)mBorderBox.Width - mFont.MeasureString(TITLE2).X) / 2);
			int yQ2 = yQ1 + 20 + (int)(mFont.MeasureString(TITLE2).Y);
			mTitleLoc2 = new Vector2(xQ2, yQ2);
			mTitleLoc2L = new Vector2((xQ2-2), (yQ2-2));
			mTitleLoc2R = new Vector2((xQ2+4), (yQ2+4));
		}

		/// <summary>
		/// Copies only font, color and box, so the positions stay zero until PlacePieces runs.
		/// </summary>
		public DeftSidebar(DeftSidebar aBar) {
			Set(aBar);
		}
		public void Reset() {
			mFont = null;
			mTextColor = Color.Black;
			// The default box sits at (10,10) and is 300 by 50.
			mBorderBox = new Rectangle(10, 10, 300, 50);
		}
		public void Set(DeftSidebar from) {
			mFont = from.mFont;
			mTextColor = from.mTextColor;
			mBorderBox = from.mBorderBox;
		}
		public override string ToString() {
			string sFont = "(null)";
			if (mFont != null) sFont = "(set)";
			// Shows only whether a font is present, not which one.
			string s = "DeftSidebar: Font=" +sFont+ ", TextColor=" +mTextColor+ ", BorderBox=" +mBorderBox+ "\r\n";
			return s;
		}
		public void Logit(String indent, String hdr, LogLevel lvl) {
			string sFont = "(null)";
			if (mFont != null) sFont = "(set)";
			logger.Log(lvl, indent +hdr+ "  BorderBox="+mBorderBox+ ", Font=" +sFont+ ", TextColor=" +mTextColor);
		}
		public void LogitL(String indent, String hdr, LogLevel lvl) {
			// Short form that logs only the box.
			logger.Log(lvl, indent + hdr + " DeftSidebar: BorderBox=" + mBorderBox);
		}

			// Convert to and from XML strings
		public string ToXML() {
			try {
				MemoryStream memStream = new MemoryStream();
				XmlSerializer serializer = new XmlSerializer(typeof(DeftSidebar));
				// UTF8Encoding(false) writes no byte-order mark, so the returned string does not
				// begin with one.
				XmlTextWriter textWriter = new XmlTextWriter(memStream, new UTF8Encoding(false));
				textWriter.Formatting = Formatting.Indented;
				textWriter.Indentation = 2;
				serializer.Serialize(textWriter, this);
				// The cast retrieves the same memory stream the writer wraps.
				memStream = (MemoryStream)textWriter.BaseStream;
				string xml = UTF8ByteArrayToString(memStream.ToArray());
				return xml;
			} catch (Exception exc) {
				logger.Error("DeftSidebar.ToXML: Exception '" + exc + "'");
				// Failures are logged and rethrown wrapped; WriteFile turns them into false.
				throw new Exception("DeftSidebar_ToXML", exc);
			}
		}
		private static string UTF8ByteArrayToString(Byte[] characters) {
			UTF8Encoding encoding = new UTF8Encoding();
			string s = encoding.GetString(characters);
			return s;
		}
		/// <summary>
		/// Returns null for null or empty input and never changes this instance. XmlSerializer
		/// fills only public read/write properties and skips the font, so the font and the title
		/// positions come back unset.
		/// </summary>
		public DeftSidebar FromXML(String xml) {
			DeftSidebar p = null;
			if (xml != null && xml.Length > 0) {
				try {
					XmlSerializer serializer = new XmlSerializer(typeof(DeftSidebar));
					p = (DeftSidebar)serializer.Deserialize(new StringReader(xml));
				} catch (Exception exc) {
					logger.Error("DeftSidebar.FromXML: Got exception '" +exc+ "'");
					throw new Exception("DeftSidebar_FromXML", exc);
				}
			}
			return p;
		}
		public bool WriteFile(string fileName) {
			try {
				string xml = ToXML();
				StreamWriter outFile = new StreamWriter(fileName);
				outFile.Write(xml);
				outFile.Close();
			}
			catch (Exception exc) {
				logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + exc + "'");
				return false;
			}
			return true;
		}
		// NOTE: This will overwrite all fields!
		public bool ReadFile(string fileName) {
			// An empty file makes FromXML return null, so Set throws before assigning anything,
			// and false comes back with this instance unchanged. Otherwise Set copies the
			// deserialized copy's unset font over this one, so a font must be assigned and
			// PlacePieces rerun before Draw.
			try {
				StreamReader inFile = new StreamReader(fileName);
				string xml = inFile.ReadToEnd();
				inFile.Close();
				Set(FromXML(xml));
			} catch (Exception exc) {
				logger.Error(CLASS_NAME+ ".ReadFile: Got exception '" + exc + "'");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses whatever positions the last PlacePieces left; nothing is recomputed here.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
			Utility.TripleDraw(aSpriteBatch, TITLE1, mFont, mTitleLoc1L, Color.Red, mTitleLoc1R, Color.Blue, mTitleLoc1, Color.White);
			Utility.TripleDraw(aSpriteBatch, TITLE2, mFont, mTitleLoc2L, Color.Red, mTitleLoc2R, Color.Blue, mTitleLoc2, Color.White);
		}

		/// <summary>
		/// Logs a default instance, then one built with a font named in Utility.mFontList and
		/// placed.
		/// </summary>
		public static void Tester() {
			logger.Info("");
			DeftSidebar dftSidebar = new DeftSidebar();
			logger.Info(CLASS_NAME + ".Tester: empty DeftSidebar='" + dftSidebar.ToString() + "'");

			DeftSidebar bar1 = new DeftSidebar(Utility.mFontList.GetFont("Consolas10"), Color.Yellow, new Rectangle(50,50, 300,600));
			logger.Info("");
			bar1.PlacePieces();
			bar1.Logit("", "Tester: placed:", LogLevel.Info);

			logger.Info("");
			logger.Info("Tester: End");
			logger.Info("");
		}

	}	// End of class DeftSidebar
}
