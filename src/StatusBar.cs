using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using NLog;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// This class holds info corresponding to the bottom status bar
    /// </summary>
    [Serializable()]
    public class StatusBar
    {
        public static string CLASS_NAME = typeof(StatusBar).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Outer and inner textures are drawn behind the centred text. Draw needs both textures
        /// and, for non-empty text, the font.
        /// </summary>
        Texture2D mBorderColor;     // Used to outline the bar

        Texture2D mInnerColor;      // Used to color the bar

        Rectangle mBorderBox;       // Rectangle outlining the color

        SpriteFont mFont;           // Font specification

        Color mTextColor;           // Text color of status bar

        string mText;               // Text to draw across the top of the bar
        Vector2 mTextLoc;           // Designates where we will draw the text

        public Texture2D BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        public Texture2D InnerColor
        {
            get { return mInnerColor; }
            set { mInnerColor = value; }
        }

        public Rectangle BorderBox
        {
            get { return mBorderBox; }
            set { mBorderBox = value; }
        }

        public SpriteFont FontValue
        {
            get { return mFont; }
            set { mFont = value; }
        }

        public Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public Vector2 TextLoc
        {
            get { return mTextLoc; }
            set { mTextLoc = value; }
        }

        /// <summary>
        /// Constructor 1
        /// </summary>
        public StatusBar()
        {
            Reset();
        }

        /// <summary>
        /// Constructor 2
        /// </summary>
        public StatusBar(Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont, Color aTextColor, string aText, int aClientWidth)
        {
            // Reset first so fields not passed in, such as mTextLoc, start from known defaults.
            Reset();
            mBorderColor = aBorderColor;
            mInnerColor = aInnerColor;
            mFont = aFont;
            mTextColor = aTextColor;
            mText = aText;
            // Must come after mFont is set, since the box height is measured with that font.
            CalcBorderBox(aClientWidth);
            // Centres the given text on the bar just measured.
            SetText(mText, mTextColor);
        }

        /// <summary>
        /// From constructor
        /// </summary>
        /// <param name="aBar"></param>
        public StatusBar(StatusBar aBar)
        {
            Set(aBar);
        }

        private void CalcBorderBox(int aClientWidth)
        {
            // Without a font there is nothing to measure, so the fixed 300 by 50 box at (10, 10)
            // from Reset is used.
            if (mFont == null)
            {
                logger.Info(CLASS_NAME + ".CalcBorderBox: Font is null, using tiny box");
                mBorderBox = new Rectangle(10, 10, 300, 50);
                return;
            }
            // We size the font for the file name - we can make it any size really!
            // Note: mBorderBox is the location of the border, not where the text is drawn
            Vector2 stringVec = mFont.MeasureString("File");
            // Full client width, sitting on the bottom edge, with a height of the text height plus
            // 10. For example, a 20 px font on a 600 px client gives Y=570 and height 30.
            mBorderBox = new Rectangle(0, MidaRo.ScXnaLib.ScreenDimensions.mClientHeight - (int)stringVec.Y - 10, aClientWidth, (int)stringVec.Y + 10);
        }

        /// <summary>
        /// Reset to default
        /// </summary>
        public void Reset()
        {
            mBorderColor = null;
            mInnerColor = null;
            mFont = null;
            mTextColor = Color.Black;
            // Empty rather than null, so Draw's Length check works on a fresh bar.
            mText = "";
            mTextLoc = Vector2.Zero;
            mBorderBox = new Rectangle(10, 10, 300, 50);

        }   // end of Reset() method

        /// <summary>
        /// Copy Reset
        /// </summary>
        /// <param name="from"></param>
        public void Set(StatusBar from)
        {
            // Textures and font are class types, so both bars share the same objects.
            mBorderColor = from.mBorderColor;
            mInnerColor = from.mInnerColor;
            mFont = from.mFont;
            mTextColor = from.mTextColor;
            mText = from.mText;
            mBorderBox = from.mBorderBox;
            mTextLoc = from.mTextLoc;
        }

        /// <summary>
        /// SetText method
        /// </summary>
        /// <param name="aText"></param>
        /// <param name="aColor"></param>
        public void SetText(string aText, Color aColor)
        {
            // The colour is stored even when the text is cleared.
            mTextColor = aColor;
            // Null or empty text clears the bar without measuring, and mTextLoc keeps its old
            // value.
            if (aText == null) { mText = ""; return; }
            if (aText.Length < 1) { mText = ""; return; }
            // mFont must be set here, or this throws. Call SetText only after the font is given.
            Vector2 stringVec = mFont.MeasureString(aText);
            // Centres the text horizontally. For example, an 800 wide box with 200 wide text gives
            // an indent of 300. Text wider than the box gives a negative indent.
            int mLeftIndent = (int)((mBorderBox.Width - stringVec.X) / 2);
            // The text sits 7 px below the top of the box.
            mTextLoc = new Vector2(mBorderBox.X + mLeftIndent, mBorderBox.Y + 7);
            mText = aText;
        }

        /// <summary>
        /// ToString() method which is great for debugging!
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string fileSet = "(null)";
            // Textures are only reported as set or null, since their contents cannot be shown in
            // text.
            if (mBorderColor != null) { fileSet = "(set)"; }
            string mouseSet = "(null)";
            if (mInnerColor != null) { mouseSet = "(set)"; }

            string returnString = "StatusBar: mBorderColor=" + fileSet + 
                ", mInnerColor=" + mouseSet + ", mFont=" + mFont +
                ", mTextColor=" + mTextColor + ", Text='" + mText + "'\r\n";

            return returnString;
        }

        /// <summary>
        /// Logit - write this item to the logger
        /// </summary>
        /// <param name="indent"></param>
        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            string fileSet = "(null)";
            if (mBorderColor != null) { fileSet = "(set)"; }
            string mouseSet = "(null)";
            if (mInnerColor != null) { mouseSet = "(set)"; }

            logger.Log(lvl, indent + hdr + " StatusBar: BorderColor=" + fileSet + ", InnerColor=" +
                mouseSet + ", Font=" + mFont + ", TextColor=" + mTextColor);
            logger.Log(lvl, indent + "  BorderBox=" + mBorderBox + ", Text='" + mText + "'");

        }   // end of Logit method

        /// <summary>
        /// LogitL - write this item in 1 line for logging
        /// </summary>
        /// <param name="indent"></param>
        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            string fileSet = "(null)";
            if (mBorderColor != null) { fileSet = "(set)"; }
            logger.Log(lvl, indent + hdr + " StatusBar: BorderColor=" + fileSet +
                ", TextColor=" + mTextColor + ", Text='" + mText + "'");


        }   // end of LogitL method

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="aSpriteBatch"></param>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // The source rectangle equals the destination, so the texture is sampled at the bar's
            // own screen coordinates instead of being stretched.
            aSpriteBatch.Draw(mBorderColor, mBorderBox, mBorderBox, Color.White);

            // Lets past in a 2 pixel inset rectangle as the background color
            Rectangle innerRect = new Rectangle(mBorderBox.X + 2, mBorderBox.Y + 2, mBorderBox.Width - 4, mBorderBox.Height - 4);
            aSpriteBatch.Draw(mInnerColor, innerRect, innerRect, Color.White);
            if (mText.Length > 0)
            {
                aSpriteBatch.DrawString(mFont, mText, mTextLoc, mTextColor);
            }
        }   // end of draw()
    }
}
