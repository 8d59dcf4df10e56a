/*
 * Two display classes for fleets. IdentFleetSidebar is a panel that shows one fleet: its size, its
 * owner's name, an icon and up to three status lines, each centred in a border box. SetBarValues
 * fills the text and picture from a Fleet and then calls PlacePieces to work out screen positions,
 * and Draw renders whatever PlacePieces last placed. Its border box and colours can be saved to an
 * XML file and read back. MainDisplayFleetList holds the on-map fleet entries and a selected
 * index. It finds fleets by id, by screen position and by alliance, and steps the moving fleets of
 * one side on each game tick.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.ScLib;
using NLog;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// Sidebar for one fleet. The fonts must be set before PlacePieces or Draw run, because both
    /// call the title font.
    /// </summary>
    [Serializable()]
    public class IdentFleetSidebar
    {
        /// <summary>
        /// Type name including its namespace, used as a prefix in log messages.
        /// </summary>
        public static string CLASS_NAME = typeof(IdentFleetSidebar).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor - copies in the settings (that come from config)
        /// also places pieces based on view size
        /// </summary>
        /// <param name="aTitleFont"></param>
        /// <param name="aItemFont"></param>
        /// <param name="aTitleColor"></param>
        /// <param name="aItemColor"></param>
        /// <param name="aBorderBox"></param>
        public IdentFleetSidebar(SpriteFont aTitleFont, SpriteFont aItemFont,
                                 Color aTitleColor, Color aItemColor,
                                 Rectangle aBorderBox)
        {
            // Reset runs first so the fleet strings hold "Unknown"/"none" and PlacePieces has text
            // to measure.
            Reset();
            
            mTitleFont = aTitleFont;
            mItemFont = aItemFont;
            mTitleTextColor = aTitleColor;
            mItemTextColor = aItemColor;
            mBorderBox = aBorderBox;

            // Must follow the font assignments, since PlacePieces measures strings with
            // mTitleFont.
            PlacePieces();

        }

        /// <summary>
        /// Adjust fonts and position of items
        /// </summary>
        public void PlacePieces()
        {
            // Sizes
            int curYOff = mBorderBox.Y + 5;
            // The pieces are stacked downwards from the box top, and each is centred horizontally.
            // Every text line is measured with the title font, including the info lines.
            int xLoc;
            int yLoc;
            
            // fleet size
            yLoc = curYOff;
            // Centring example: box X=10, Width=300, text 100 px wide gives xLoc = 10 +
            // (300-100)/2 = 110. Text wider than the box gives an xLoc left of the box edge.
            xLoc = mBorderBox.X + (int)((mBorderBox.Width -
                                         mTitleFont.MeasureString(mFleetSize).X) /
                                         2.0f);
            mFleetSizeLoc = new Vector2(xLoc, yLoc);

            // Fleet size sits at box Y+5, so the fleet name lands at Y+41.
            curYOff += 18 * 2;

            // fleet name
            yLoc = curYOff;
            xLoc = mBorderBox.X + (int)((mBorderBox.Width -
                                         mTitleFont.MeasureString(mFleetName).X) /
                                         2.0f);
            mFleetNameLoc = new Vector2(xLoc, yLoc);

            // After the name the picture starts at box Y+121.
            curYOff += 20 * 4;

            // Fleet pic
            yLoc = curYOff;
            // With no picture, 40 px is reserved and x is centred as if for a 10 px wide image, so
            // the info lines start at Y+161.
            if (mFleetPic == null)
            {
                curYOff += 40;
                xLoc = mBorderBox.X + (mBorderBox.Width - 10) / 2;
            }
            else
            {
                xLoc = mBorderBox.X + (mBorderBox.Width - mFleetPic.Width) / 2;
                // With a 32 px tall picture, the first info line lands at Y+121+32+80 = Y+233.
                curYOff += mFleetPic.Height + 80;
            }
            mFleetPicLoc = new Vector2(xLoc, yLoc);

            // Descs
            yLoc = curYOff;
            xLoc = mBorderBox.X + (int)((mBorderBox.Width -
                                         mTitleFont.MeasureString(mInfoLine1).X) /
                                         2.0f);
            mInfoLine1Loc = new Vector2(xLoc, yLoc);

            curYOff += 20 * 2;

            yLoc = curYOff;
            xLoc = mBorderBox.X + (int)((mBorderBox.Width -
                                         mTitleFont.MeasureString(mInfoLine2).X) /
                                         2.0f);
            mInfoLine2Loc = new Vector2(xLoc, yLoc);

            curYOff += 20 * 2;

            yLoc = curYOff;
            xLoc = mBorderBox.X + (int)((mBorderBox.Width -
                                         mTitleFont.MeasureString(mInfoLine3).X) /
                                         2.0f);
            mInfoLine3Loc = new Vector2(xLoc, yLoc);

            curYOff += 20 * 2;
        }

        /// <summary>
        /// Setting BorderBox does not move anything; the new box takes effect only on the next
        /// PlacePieces call.
        /// </summary>
        public Rectangle BorderBox { get { return mBorderBox; } set { mBorderBox = value; } }
        private Rectangle mBorderBox;

        [XmlIgnore]
        public SpriteFont TitleFont { get { return mTitleFont; } set { mTitleFont = value; } }
        [XmlIgnore]
        public SpriteFont ItemFont { get { return mItemFont; } set { mItemFont = value; } }
        public Color TitleTextColor { get { return mTitleTextColor; } set { mTitleTextColor = value; } }
        public Color ItemTextColor { get { return mItemTextColor; } set { mItemTextColor = value; } }
        private SpriteFont mTitleFont;
        private SpriteFont mItemFont;
        private Color mTitleTextColor;
        private Color mItemTextColor;

        // for empty construction - to be used by Serializer
        public IdentFleetSidebar()
        {
            // Fonts are left null here, so fonts must be assigned through the properties before
            // PlacePieces or Draw can be used.
            Reset();
        }

        /// <summary>
        /// Copies in the settings of the passed sidebar.
        /// </summary>
        /// <param name="aBar"></param>
        public IdentFleetSidebar(IdentFleetSidebar aBar)
        {
            // Fonts and the fleet picture end up shared with aBar rather than duplicated, because
            // Set copies references.
            Set(aBar);
        }

        /// <summary>
        /// Set defaults
        /// </summary>
        public void Reset()
        {
            // Does not call PlacePieces, so the locations stay at these fixed placeholders until
            // it runs.
            mTitleFont = null;
            mItemFont = null;
            mTitleTextColor = Color.Black;
            mItemTextColor = Color.Black;
            mBorderBox = new Rectangle(10, 10, 300, 50);

            mFleetName = "none";
            mFleetNameLoc = new Vector2(40, 40);
            mFleetPic = null;
            mFleetPicLoc = new Vector2(10, 10);
            mFleetSize = "Unknown";
            mFleetSizeLoc = new Vector2(10, 10);
            mInfoLine1 = "Unknown";
            mInfoLine1Loc = new Vector2(10, 10);
            mInfoLine2 = "Unknown";
            mInfoLine2Loc = new Vector2(10, 10);
            mInfoLine3 = "Unknown";
            mInfoLine3Loc = new Vector2(10, 10);

        }

        /// <summary>
        /// Copies in all the variables from the passed sidebar.
        /// </summary>
        /// <param name="from"></param>
        public void Set(IdentFleetSidebar from)
        {

            // Every field is taken from 'from', which must not be null. The texture-free fields
            // are value types or strings, so later changes to 'from' do not show up here.
            mTitleFont = from.mTitleFont;
            mItemFont = from.mItemFont;
            mTitleTextColor = from.mTitleTextColor;
            mItemTextColor = from.mItemTextColor;
            mBorderBox = from.mBorderBox;

            mFleetName = from.mFleetName;
            mFleetNameLoc = from.mFleetNameLoc;
            mFleetPic = from.mFleetPic; // still just a reference
            mFleetPicLoc = from.mFleetPicLoc;
            mFleetSize = from.mFleetSize;
            mFleetSizeLoc = from.mFleetSizeLoc;
            mInfoLine1 = from.mInfoLine1;
            mInfoLine1Loc = from.mInfoLine1Loc;
            mInfoLine2 = from.mInfoLine2;
            mInfoLine2Loc = from.mInfoLine2Loc;
            mInfoLine3 = from.mInfoLine3;
            mInfoLine3Loc = from.mInfoLine3Loc;
        }

        /// <summary>
        /// Reports only whether each font is set, plus the title colour and box. The item colour
        /// and the fleet text are left out.
        /// </summary>
        public override string ToString()
        {
            string sFonts = "(null)";
            if (mTitleFont != null)
                sFonts = "(set)";
            string iFonts = "(null)";
            if (mItemFont != null)
                iFonts = "(set)";

            string temp = "IdentSysSidebar: " +
                            "TFont=" + sFonts +
                            ", IFont=" + iFonts +
                            ", TextColor=" + mTitleTextColor +
                            ", BorderBox=" + mBorderBox +
                            "\r\n";
            return temp;
        }

        /// <summary>
        /// Writes three separate log entries (header, values, footer), while LogitL puts the same
        /// values on a single entry.
        /// </summary>
        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            string sFonts = "(null)";
            if (mTitleFont != null)
                sFonts = "(set)";
            string iFonts = "(null)";
            if (mItemFont != null)
                iFonts = "(set)";

            logger.Log(lvl, indent + hdr + " IdentSysSidebar:");
            logger.Log(lvl, indent + "  BorderBox=" + mBorderBox +
                                     ", TFont=" + sFonts +
                                     ", IFont=" + iFonts +
                                     ", TextColor=" + mTitleTextColor);
            logger.Log(lvl, indent + "End of IdentSysSidebar");
        }
        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            string sFonts = "(null)";
            if (mTitleFont != null)
                sFonts = "(set)";
            string iFonts = "(null)";
            if (mItemFont != null)
                iFonts = "(set)";

            logger.Log(lvl, indent + hdr + " IdentSysSidebar: " +
                                           "BorderBox=" + mBorderBox +
                                           ", TFont=" + sFonts +
                                           ", IFont=" + iFonts +
                                           ", TextColor=" + mTitleTextColor);
        }

        /// <summary>
        /// Convert us to an XML string
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            string theXml;

            try
            {
                // Use helper function to correctly serialize this class
                MemoryStream stream1 = new MemoryStream();
                // XmlSerializer writes only public read/write members: the border box and colours.
                // The fonts are skipped, and the fleet strings, locations and picture are private,
                // so they are not saved or restored.
                XmlSerializer xs = new XmlSerializer(typeof(IdentFleetSidebar));
                // UTF8Encoding(false) writes no byte order mark, so the returned string does not
                // begin with one.
                XmlTextWriter writer = new XmlTextWriter(stream1, new UTF8Encoding(false));
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                xs.Serialize(writer, this);
                stream1 = (MemoryStream)writer.BaseStream;						// assignment rqrd
                theXml = UTF8ByteArrayToString(stream1.ToArray());
                return theXml;
            }
            catch (Exception e)
            {
                logger.Error("IdentSysSidebar.ToXML: Exception '" + e + "'");
                // The original exception is kept as the inner exception; WriteFile catches this
                // and returns false.
                throw new Exception("IdentSysSidebar_ToXML", e);
            }
        }

        /// <summary>
        /// Convert a UTF8 byte array to a string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            // Decodes the serializer's bytes as UTF-8 text.
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }

        /// <summary>
        /// Convert from XML to us
        /// </summary>
        /// <param name="xml"></param>
        public IdentFleetSidebar FromXML(string xml)
        {
            // Does not change this instance; it returns a new object, or null for null or empty
            // input. The serializer builds that object through the parameterless constructor, so
            // anything not in the XML keeps the Reset values.
            IdentFleetSidebar newObj = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(IdentFleetSidebar));
                    TextReader r = new StringReader(xml);
                    newObj = (IdentFleetSidebar)s.Deserialize(r);
                }
                catch (Exception e)
                {
                    logger.Error("IdentSysSidebar.FromXML: Got exception '" + e + "'");
                    throw new Exception("IdentSysSidebar_FromXML", e);
                }
            }
            return newObj;
        }

        /// <summary>
        /// Any failure, including the wrapped exception from ToXML, is logged and reported as
        /// false. StreamWriter(string) replaces an existing file.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                string sout = ToXML();
                StreamWriter fl = new StreamWriter(fileName);
                fl.Write(sout);
                fl.Close();
            }
            catch (Exception excp)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + excp + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// After a successful read, Set copies the deserialized object over this one. That leaves
        /// the fonts null and the fleet text at Reset values, so fonts must be reassigned and
        /// SetBarValues or PlacePieces called before Draw. An empty file makes FromXML return null,
        /// Set then throws, and the method returns false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader fl = new StreamReader(fileName);
                string sin = fl.ReadToEnd();
                fl.Close();
                Set(FromXML(sin));
            }
            catch (Exception excp)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + excp + "'");
                return false;
            }
            return true;
        }

        // placeholders for mouse processing
        public void GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            // The sidebar has no mouse areas, so both outputs are always -1.
            newX = -1;
            newY = -1;
        }
        public void ClearExisting(int aCurrentX, int aCurrentY)
        { }
        public void NewMouseLoc(int aCurrentX, int aCurrentY)
        { }
        /// <summary>
        /// Clicks are never handled; the result is always INVALID.
        /// </summary>
        public int MouseClick(int aCurrentX, int aCurrentY)
        {
            // Nothing here
            return IdentFleetSidebar.INVALID;
        }

        /// <summary>
        /// Must run between the SpriteBatch's Begin and End. All text uses the title font and
        /// colour at the positions from the last PlacePieces, and the picture is drawn untinted
        /// with Color.White.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            aSpriteBatch.DrawString(mTitleFont, mFleetSize, mFleetSizeLoc, mTitleTextColor);
            aSpriteBatch.DrawString(mTitleFont, mFleetName, mFleetNameLoc, mTitleTextColor);
            aSpriteBatch.Draw(mFleetPic, mFleetPicLoc, Color.White);
            aSpriteBatch.DrawString(mTitleFont, mInfoLine1, mInfoLine1Loc, mTitleTextColor);
            aSpriteBatch.DrawString(mTitleFont, mInfoLine2, mInfoLine2Loc, mTitleTextColor);
            aSpriteBatch.DrawString(mTitleFont, mInfoLine3, mInfoLine3Loc, mTitleTextColor);
        }

        /// <summary>
        /// Fills the panel from a fleet and re-centres it. For example, a moving fleet whose side
        /// maps to a player named Red shows "Red Fleet", its size text, "Destination:" and the
        /// destination string. An orbiting fleet shows "In Orbit" and an empty second line.
        /// </summary>
        public void SetBarValues(Fleet aItem)
        {
            // When no player is found for the side, the name falls back to "Unknown Fleet".
            Player p = Utility.mAllList.GetPlayerFromSide(aItem.Side);
            mFleetName = "Unknown Fleet";
            if (p != null)
                mFleetName = p.Name + " Fleet";
            mFleetSize = Fleet.FSizeToString(aItem.FSizeValue);

            // The fleet's icon area inside the shared "fleetstrip" texture is copied into its own
            // texture for the panel.
            Rectangle r = aItem.FindIconSourceRectangle();

            mFleetPic = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D("fleetstrip"),
                                                 r,
                                                 4);

            // An INVALID side gets black text; any other side gets its side colour for the title
            // and all lines.
            if (aItem.Side == Player.SideColor.INVALID)
                mTitleTextColor = Color.Black;
            else
                mTitleTextColor = Player.SideToColor(aItem.Side, false);

            if (aItem.IsMoving == true)
            {
                mInfoLine1 = "Destination:";
                mInfoLine2 = aItem.DestString(false);

                // The ship count appears only in debug view; otherwise the third line is empty.
                if (Utility.mDebugView == true)
                    mInfoLine3 = "(" + aItem.GetNumShips() + " ships)";
                else
                    mInfoLine3 = "";
            }
            else
            {
                mInfoLine1 = "In Orbit";
                mInfoLine2 = "";
                if (Utility.mDebugView == true)
                    mInfoLine3 = "(" + aItem.GetNumShips() + " ships)";
                else
                    mInfoLine3 = "";
            }

            // The text widths have changed, so the positions must be recomputed or Draw would use
            // stale centring.
            PlacePieces();
        }

        /// <summary>
        /// Returned by MouseClick to mean no action.
        /// </summary>
        public const int INVALID = -1;

        public const string TITLE = "Fleet Report";

        /// <summary>
        /// Each string is paired with the top-left draw position that PlacePieces computes for it.
        /// </summary>
        private string mFleetSize;
        private Vector2 mFleetSizeLoc;
        private Vector2 mFleetNameLoc;
        private string mFleetName;
        private Texture2D mFleetPic;
        private Vector2 mFleetPicLoc;
        private string mInfoLine1;
        private Vector2 mInfoLine1Loc;
        private string mInfoLine2;
        private Vector2 mInfoLine2Loc;
        private string mInfoLine3;
        private Vector2 mInfoLine3Loc;
    }


    /// <summary>
    /// The MainDisplayFleetList stores a list of fleets
    /// </summary>
    [Serializable()]
    public class MainDisplayFleetList
    {
        /// <summary>
        /// Type name including its namespace, used as a prefix in log messages.
        /// </summary>
        public static string CLASS_NAME = typeof(MainDisplayFleetList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Serves both as "no selection" for mCurIdx and as "not found" from FindFleetID.
        /// </summary>
        public const int INVALID = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainDisplayFleetList()
        {
            // Starts with an empty list and no selection.
            Reset();
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <param name="aList"></param>
        public MainDisplayFleetList(MainDisplayFleetList aList)
        {
            // The copy gets a new list of new MainDisplayFleet copies, so adding or removing here
            // does not affect aList.
            Set(aList);
        }

        /// <summary>
        /// Adds the item to the store (returns false if add fails)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem(MainDisplayFleet item)
        {
            // sanity check
            if (item == null)
            {
                // Null and invalid fleets are refused with a log entry instead of an exception.
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add null fleet, returning!");
                return false;
            }
            if (item.CheckValidity() == false)
            {
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add invalid fleet, returning!");
                return false;
            }

            // Otherwise, add it to the list
            mTheList.Add(item);

            // Existing DisplayFleetIDs are not checked, so a repeated ID is appended and the id
            // lookups only ever find the first entry with it.
            return true;
        }

        /// <summary>
        /// Removes the item via the prime key of FleetId
        /// </summary>
        /// <param name="aFleetId"></param>
        /// <returns></returns>
        public bool RemoveId(int aFleetId)
        {
            // Returns false when the id is not in the list.
            int idx = this.FindFleetID(aFleetId);
            if ((idx < 0) || (mTheList == null))
                return false;

            // The selection is cleared when the selected fleet itself is removed, and moves down
            // with its fleet when an earlier one is removed.
            if (idx == mCurIdx)
                mCurIdx = -1;
            else if (idx < mCurIdx)
                mCurIdx--;

            // The entry is found by index and then removed as an object, and UpdateStatus is run
            // on every remaining entry.
            MainDisplayFleet mp = this.GetItem(idx);
            mTheList.Remove(mp);
            this.UpdateStatus();    // update Icon selects

            return true;
        }

        /// <summary>
        /// A straightforward debug output
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // One line per entry using each entry's own ToString, between a count header and an
            // end marker.
            string temp = "MainDisplayFleetList item count=" + mTheList.Count() + "\r\n";

            for (int i = 0; i < mTheList.Count(); i++)
            {
                temp += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            temp += "End of MainDisplayFleetList";
            return temp;
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string sout = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, sout);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When the level is not enabled for this logger, nothing is built and the result is
            // empty.
            if (IdLibrary.WithinLoggerLevel(logger, aLevel) == false)
                return "";

            StringBuilder sb = new StringBuilder();
            // MINIMUM depth gives the single ToString summary, with no CurIdx.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
                return sb.ToString();
            }

            sb.AppendLine("");

            sb.AppendLine(aIndent + aHeader + " MainDisplayFleetList. " +
                          "CurIdx=" + mCurIdx +
                          ", item count=" + mTheList.Count +
                          " (" + aDepth + "):");
            // Each entry is logged one level shallower than the list: MAX stays MAX, FULL becomes
            // MODERATE and MODERATE becomes MINIMUM.
            for (int i = 0; i < mTheList.Count; i++)
            {
                string dtemp;
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        dtemp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                            "[" + i + "]:", IdLibrary.LogDocDepth.MAX);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        dtemp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                            "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        dtemp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                            "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    // MINIMUM is handled above, so only depths outside these cases end up here and
                    // print "unknown" per entry.
                    default:
                        dtemp = "unknown";
                        break;
                }
                sb.AppendLine(dtemp);
            }
            sb.Append(aIndent + "    End of MainDisplayFleetList");
            return sb.ToString();
        }


        /// <summary>
        /// Exposes the live list. Adds made through it skip AddItem's checks, and removals made
        /// through it do not adjust CurIdx.
        /// </summary>
        public System.Collections.Generic.List<MainDisplayFleet> TheList { get { return mTheList; } set { mTheList = value; } }
        private System.Collections.Generic.List<MainDisplayFleet> mTheList;

        /// <summary>
        /// Index into TheList of the selected fleet, or INVALID. RemoveId keeps it pointing at the
        /// same fleet, but SetFleetSelect and ToggleFleetSelect replace it outright.
        /// </summary>
        public int CurIdx { get { return mCurIdx; } set { mCurIdx = value; } }
        private int mCurIdx;



        // Function to update statuses that do not need to occur every tick
        public void UpdateStatus()
        {
            // Passes the update on to each entry; it is called from RemoveId as well.
            foreach (MainDisplayFleet item in mTheList)
            {
                item.UpdateStatus();
            }
        }

        /// <summary>
        /// Return the index of the item that matches this fleetId, returns INVALID if not found.
        /// </summary>
        /// <param name="aFleetID"></param>
        /// <returns></returns>
        public int FindFleetID(int aFleetID)
        {
            // A linear search that returns the index of the first entry with this id.
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet curItem = mTheList[i];
                if (curItem.DisplayFleetID == aFleetID)
                {
                    return i;
                }
            }

            return INVALID;
        }

        /// <summary>
        /// Return the item that matches this fleetId, returns null if not found.
        /// </summary>
        /// <param name="aFleetID"></param>
        /// <returns></returns>
        public MainDisplayFleet GetFleetID(int aFleetID)
        {
            // The same search as FindFleetID, but it returns the entry itself.
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet curItem = mTheList[i];
                if (curItem.DisplayFleetID == aFleetID)
                {
                    return curItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first fleet at a given cursor location.
        /// A fleet is only found if the components match (side & isMoving)
        /// Returns null if not found.
        /// </summary>
        /// <param name="aX"></param>
        /// <param name="aY"></param>
        /// <param name="aSide"></param>
        /// <param name="aIsMoving"></param>
        /// <returns></returns>
        public MainDisplayFleet FindFleetAtLoc(int aX, int aY, Player.SideColor aSide, bool aIsMoving)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet hItem = mTheList[i];
                // Display positions are truncated before comparison, so DispPos (120.7, 45.2)
                // matches only aX=120, aY=45.
                int hX = (int)hItem.DispPos.X;
                int hY = (int)hItem.DispPos.Y;
                Fleet hFleet = hItem.FleetValue;

                // Side and moving state must both match, so an orbiting fleet and a moving fleet
                // of the same side at one spot are told apart.
                if (aX == hX && aY == hY && 
                    hFleet.Side == aSide && hFleet.IsMoving == aIsMoving)
                {
                    return hItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first fleet at a given cursor location.
        /// A fleet is only found if the alliances differ
        /// Returns null if not found.
        /// </summary>
        /// <param name="aX"></param>
        /// <param name="aY"></param>
        /// <param name="aSide"></param>
        /// <returns></returns>
        public MainDisplayFleet FindEnemyFleetAtLoc(int aX, int aY, Player.SideColor aSide)
        {
            // A side with no alliance has no enemies, so the result is null.
            Alliance theA = Utility.mAllList.GetAllianceFromSide(aSide);
            if (theA == null)
                return null;

            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet hItem = mTheList[i];
                int hX = (int)hItem.DispPos.X;
                int hY = (int)hItem.DispPos.Y;
                Player.SideColor hSide;
                Alliance hAlly;

                if (aX == hX && aY == hY)
                {
                    Fleet hFleet = hItem.FleetValue;
                    hSide = hFleet.Side;
                    hAlly = Utility.mAllList.GetAllianceFromSide(hSide);
                    // Fleets whose side has no alliance are never counted as enemies, and
                    // alliances are compared by AllNum.
                    if (hAlly != null && hAlly.AllNum != theA.AllNum)
                    {
                        return hItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find us the nearest fleet so we can either select it or deselect it
        /// </summary>
        /// <param name="aCurrentX"></param>
        /// <param name="aCurrentY"></param>
        /// <returns></returns>
        public int FindNearestFleet(int aCurrentX, int aCurrentY, int aMaxDist)
        {

            // Starting at 999 means a fleet 999 or more away is never picked, whatever aMaxDist
            // is.
            double minDist = 999;
            double curDist;

            int returnVal = -1;
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet item = mTheList[i];
                curDist = Globals.Distance2D((double)aCurrentX, (double)aCurrentY, (double)item.DispPos.X, (double)item.DispPos.Y);
                // The comparison is strict, so on equal distances the earlier index wins.
                if (curDist < minDist)
                {
                    returnVal = i;
                    minDist = curDist;
                }
            }

            // The limit is inclusive. For example, with fleets 12 and 30 away, aMaxDist 20 returns
            // the index of the fleet 12 away, and aMaxDist 10 returns -1. An empty list returns
            // -1.
            if (minDist <= aMaxDist)
                return returnVal;
            return -1;
        }

        /// <summary>
        /// Called by GameTick while fleets are moving about on a regular basis
        /// using a side filter since that makes more sense for logging output,
        /// could otherwise use log count of all moving fleets.
        /// </summary>
        /// <param name="gameTime"></param>
        public bool PerformMoveUpdate(GameTime gameTime, Player.SideColor aSide, StringLog aLog)
        {

            // Only fleets of aSide are logged and moved. The return value is true when any of them
            // was moving.
            int i;
            int posChangeCnt = 0;
            for (i = 0; i < mTheList.Count; i++)
            {
                MainDisplayFleet item = mTheList[i];
                if (item.Side == aSide)
                {
                    aLog.Record("FL.PerformMoveUpdate: FleetId=" + item.DisplayFleetID + ", " +
                              "CurPos=" + item.CurrentPos + ", " +
                              "DestPos=" + item.DestPos + ", " +
                              "IsMoving=" + item.FleetValue.IsMoving,
                              LogLevel.Debug);
                    if (item.FleetValue.IsMoving == true)
                    {
                        // When UpdateDestination returns false, the fleet steps by Speed from
                        // FleetValue.CurrentPos. For example, (100,50) with Speed (2,-1) becomes
                        // (102,49). That map position is converted to screen space, and the sprite
                        // is moved to match.
                        if (item.UpdateDestination() == false)
                        {
                            Vector2 np = item.FleetValue.CurrentPos + item.Speed;
                            item.CurrentPos = np;
                            item.DispPos = Utility.MapToScreenPos(np);
                            item.SpriteValue.MoveSprite(item.DispPos);
                        }
                        // Counted for every moving fleet of the side, whether or not it stepped
                        // this tick.
                        posChangeCnt++;
                    }
                }
            }
            return (posChangeCnt > 0);
        }

        /// <summary>
        /// Returns the number of items in the list
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Returns null for indexes at or past the end.
        /// </summary>
        public MainDisplayFleet GetItem(int idx)
        {
            if (idx >= mTheList.Count)
                return null;

            return mTheList[idx];
        }

        /// <summary>
        /// Copies in the passed List to us
        /// </summary>
        /// <param name="from"></param>
        public void Set(MainDisplayFleetList from)
        {
            // CurIdx can be copied as a plain index because the list is rebuilt in the same order.
            mCurIdx = from.mCurIdx;
            mTheList = new System.Collections.Generic.List<MainDisplayFleet>();
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new MainDisplayFleet(from.mTheList[i]));
            }
        }

        /// <summary>
        /// Reset our variables
        /// </summary>
        public void Reset()
        {
            // Empties the list and clears the selection.
            mTheList = new System.Collections.Generic.List<MainDisplayFleet>();
            mCurIdx = INVALID;
        }

        /// <summary>
        /// Deselects without touching the list.
        /// </summary>
        public void ClearFleetSelect()
        {
            mCurIdx = INVALID;
        }

        /// <summary>
        /// An unknown id clears the selection rather than keeping the previous one.
        /// </summary>
        public void SetFleetSelect(int aFleetID)
        {
            int curIdx = this.FindFleetID(aFleetID);

            if (curIdx < 0)
            {
                mCurIdx = INVALID;
                return;
            }

            mCurIdx = curIdx;
        }

        /// <summary>
        /// Picks the nearest fleet within aMaxDist. For example, clicking near entry 3 while
        /// nothing is selected selects 3, clicking near it again clears the selection, and clicking
        /// where no fleet is within range also clears it.
        /// </summary>
        public void ToggleFleetSelect(int aCurrentX, int aCurrentY, int aMaxDist)
        {
            int theInt = FindNearestFleet(aCurrentX, aCurrentY, aMaxDist);

            if (theInt < 0)
            {
                mCurIdx = INVALID;
                return;
            }
            if (theInt == mCurIdx)
            {
                mCurIdx = INVALID;  // so we can click it a second time to toggle it off
                return;
            }
            mCurIdx = theInt;
        }


    }
}
