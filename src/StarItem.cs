/*
 * Models one star system on the galaxy map: its map position, star color, planet type, population,
 * owning side, the alliances that have explored it, its grow/ship/tech spending shares and its
 * stored production. Most state is persisted through one colon-delimited string that Compress
 * builds and Uncompress parses, and ToXML/FromXML, WriteFile and ReadFile wrap that string in XML.
 * Random setup runs SetupUnexploredStar, which calls GetRandomStarColor, then GenPlanetFromStar
 * (which feeds GenPlanetType), then GeneratePopulation. Each turn DoProduction splits production
 * between growth, ships and tech, grows or terraforms the planet and puts built ships into a fleet
 * at the star. Colonization, capture, visibility and drawing read and change the shared lists held
 * on Utility.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;            // StreamReader, StreamWriter, StringReader
using System.Xml.Serialization;     // XmlSerializer
using System.Diagnostics;   // StackTrace
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach
{
    [Serializable]
    public class StarItem : SurfaceItem
    {
        public static string CLASS_NAME = typeof(StarItem).Name;

        /// <summary>
        /// The three detection levels rise in order, so callers test them with &gt;= (for example
        /// "msgState &gt;= DETECTED" also accepts VISIBLE).
        /// </summary>
        public const int NOTDETECTED        = 0;
        public const int DETECTED           = 1;
        public const int VISIBLE            = 2;

        /// <summary>
        /// XmlIgnore on this private field has no effect, because XmlSerializer only writes public
        /// members; the public Compressed property below is what carries the packed fields into
        /// XML.
        /// </summary>
        [XmlIgnore]
        private string mCompressed = "";
        /// <summary>
        /// Holds the 13 colon-separated fields written by Compress and read by Uncompress: X, Y,
        /// star color, planet type, population, name, owner, explored-by list, relocation star
        /// name, grow %, ship %, tech %, colonizing flag.
        /// </summary>
        public string Compressed
        {
            get { return mCompressed; }
            set { mCompressed = value; }
        }

        /// <summary>
        /// The numeric values matter: IntToStarColor maps 0..4 onto these members in this order.
        /// </summary>
        public enum StarColor
        {
            BLUE                = 0,
            GREEN               = 1,
            RED                 = 2,
            WHITE               = 3,
            YELLOW              = 4,
            INVALID             = 5
        }
        [XmlIgnore]
        private StarColor mStarColor = StarColor.INVALID;
        [XmlIgnore]
        public StarColor StarColorValue
        {
            get { return mStarColor; }
            set { mStarColor = value; }
        }
 
        //    0 = gaia    (green with O2N2 sky, human-designed terraformed system)
        //    1 = megacity (grey with McCarthy-Walsh population cap)
        //    2 = terran  (green with O2N2 sky)
        //    3 = ocean (blue with O1N3 sky)
        //    4 = steppe (light brown with C1N2O1 sky)
        //    5 = desert (tan with C1N2O1 sky)
        //    6 = dead   (grey with no atmosphere)
        //    7 = inferno (red with O4 sky)
        //    8 = toxic  (green w/ Cl F F2 Cl2 F2O atmosphere)
        //    9 = radiated (browninsh/yellow Po rich atmosphere)
        //   10 = invalid
        public enum PlanetType
        {
            /// <summary>
            /// INVALID (10) also serves as the count of real planet types: GenPlanetFromStar sizes
            /// its weight array with it and GenPlanetType loops up to it, so the real types must
            /// stay numbered 0..9 with no gaps.
            /// </summary>
            GAIA            = 0,
            MEGACITY        = 1,
            TERRAN          = 2,
            OCEAN           = 3,
            STEPPE          = 4,
            DESERT          = 5,
            DEAD            = 6,
            INFERNO         = 7,
            TOXIC           = 8,
            RADIATED        = 9,
            INVALID         = 10
        }
        [XmlIgnore]
        private PlanetType mPlanetType = PlanetType.INVALID;
        [XmlIgnore]
        public PlanetType PlanetTypeValue
        {
            get { return mPlanetType; }
            set { mPlanetType = value; }
        }

        /// <summary>
        /// Star that ships built here are sent to; DoProduction points the local fleet at its X/Y
        /// each turn while it is set.
        /// </summary>
        [XmlIgnore]
        private StarItem mRelocTo = null;
        [XmlIgnore]
        public StarItem RelocTo
        {
            get { return mRelocTo; }
            set { mRelocTo = value; }
        }

        /// <summary>
        /// Only copied by Set(StarItem) and cleared by Set and Reset in this class.
        /// </summary>
        [XmlIgnore]
        private StarItem mTempRelocTo = null;
        [XmlIgnore]
        public StarItem TempRelocTo
        {
            get { return mTempRelocTo; }
            set { mTempRelocTo = value; }
        }

        /// <summary>
        /// Relocation target by name, as restored by Uncompress from field 8; Uncompress does not
        /// turn it back into the mRelocTo reference.
        /// </summary>
        [XmlIgnore]
        private string mRelocStr = "";
        [XmlIgnore]
        public string RelocStr
        {
            get { return mRelocStr; }
            set { mRelocStr = value; }
        }
        
        /// <summary>
        /// Map row and column; -1 means no position yet. The constructors take row first, which
        /// goes to Y.
        /// </summary>
        [XmlIgnore]
        private int mY = -1;
        [XmlIgnore]
        public int Y
        {
            get { return mY; }
            set { mY = value; }
        }

        [XmlIgnore]
        private int mX = -1;
        [XmlIgnore]
        public int X
        {
            get { return mX; }
            set { mX = value; }
        }
        
        /// <summary>
        /// -1 marks an unset population (Reset, SetClear, failed parse in Uncompress); 0 means
        /// uninhabited, which IsColonizable requires.
        /// </summary>
        [XmlIgnore]
        private int mPop = -1;
        [XmlIgnore]
        public int Pop
        {
            get { return mPop; }
            set { mPop = value; }
        }

        [XmlIgnore]
        private bool mIsColonizing = false;
        [XmlIgnore]
        public bool IsColonizing
        {
            get { return mIsColonizing; }
            set { mIsColonizing = value; }
        }

        [XmlIgnore]
        private string mStarName = "";
        [XmlIgnore]
        public string StarName
        {
            get { return mStarName; }
            set { mStarName = value; }
        }

        // mOwner identifies which side runs this star
        [XmlIgnore]
        private Player.SideColor mOwner = Player.SideColor.INVALID;
        [XmlIgnore]
        public Player.SideColor Owner
        {
            get { return mOwner; }
            set { mOwner = value; }
        }

        // mExploredBy contains list of AllNums (i.e. Alliances) who have explored this planet
        [NonSerialized]
        private List<int> mExploredBy = null;
        /// <summary>
        /// Holds alliance numbers, not side colors; the IsExploredBy overloads first turn a side or
        /// player into its alliance's AllNum.
        /// </summary>
        [XmlIgnore]
        public List<int> ExploredBy
        {
            get { return mExploredBy; }
            set { mExploredBy = value; }
        }

        // mStarSprite is what we see of the system if we are not living there
        [XmlIgnore]
        private GmSprite mStarSprite = null;
        [XmlIgnore]
        public GmSprite StarSpriteValue
        {
            get { return mStarSprite; }
            set { mStarSprite = value; }
        }

        // mPlanetSprite is what we see of the system if we live there.
        [XmlIgnore]
        private GmSprite mPlanetSprite = null;
        [XmlIgnore]
        public GmSprite PlanetSpriteValue
        {
            get { return mPlanetSprite; }
            set { mPlanetSprite = value; }
        }

        [XmlIgnore]
        private bool mInScannerRange = false;
        [XmlIgnore]
        public bool InScannerRange
        {
            get { return mInScannerRange; }
            set { mInScannerRange = value; }
        }

        [XmlIgnore]
        private int mGrowPercent = 0;
        /// <summary>
        /// Grow, ship and tech shares are percentages of the production points from
        /// GetProductionPoints, split in DoProduction, StoreShipProduction and GetTecProduction.
        /// </summary>
        [XmlIgnore]
        public int GrowPercentValue
        {
            get { return mGrowPercent; }
            set { mGrowPercent = value; }
        }

        /// <summary>
        /// The three stored counters have no XmlIgnore, so XML writes them as their own elements;
        /// they are not part of the Compressed string.
        /// </summary>
        private int mGrowStored = 0;
        /// <summary>
        /// Growth points banked each turn; GrowPopulation turns every 10 of them into one extra
        /// person, or moves them all into mTerraStored while terraforming.
        /// </summary>
        public int GrowStoredValue
        {
            get { return mGrowStored; }
            set { mGrowStored = value; }
        }
        [XmlIgnore]
        private int mShipPercent = 0;
        [XmlIgnore]
        public int ShipPercentValue
        {
            get { return mShipPercent; }
            set { mShipPercent = value; }
        }

        /// <summary>
        /// Ship points banked each turn; DoProduction builds as many ships as this covers and keeps
        /// the remainder.
        /// </summary>
        private int mShipStored = 0;
        public int ShipStoredValue
        {
            get { return mShipStored; }
            set { mShipStored = value; }
        }

        /// <summary>
        /// Terraforming progress; GrowPopulation upgrades the planet one level when it reaches
        /// twice the planet's maximum population.
        /// </summary>
        private int mTerraStored = 0;
        public int TerraStoredValue
        {
            get { return mTerraStored; }
            set { mTerraStored = value; }
        }
        [XmlIgnore]
        private int mTechPercent = 0;
        [XmlIgnore]
        public int TechPercentValue
        {
            get { return mTechPercent; }
            set { mTechPercent = value; }
        }

        /// <summary>
        /// NonSerialized only affects binary serialization; the public Messages property is still
        /// written by XmlSerializer.
        /// </summary>
        [NonSerialized]
        private List<string> mMessages = null;
        /// <summary>
        /// GetLastMessage expects entries shaped as a side name, an underscore, then the message
        /// text.
        /// </summary>
        public List<string> Messages
        {
            get { return mMessages; }
            set { mMessages = value; }
        }

        //---------------- functions --------------------
        public StarItem()
        {
            Reset();
        }

        /// <summary>
        /// Row becomes Y and column becomes X; every other field gets the same cleared values as
        /// Reset, with ship spending at 100%.
        /// </summary>
        public StarItem(int aRow, int aCol)
        {
            SetClear(aRow, aCol);
        }

        public StarItem(int aRow, int aCol, StarColor aStarColor, PlanetType aPlanetType, int aPop,
                        string aName, Player.SideColor aOwner, List<int> aExploredBy,
                        Texture2D aStarTx, Texture2D aPlanetTx, bool aInScannerRange, StarItem aRelocTo,
                        int aGrowPercent, int aShipPercent, int aTechPercent, 
                        int aGrowStored, int aShipStored, int aTerraStored, bool aIsColonizing, List<string> aMessages)
        {
            this.Set(aRow, aCol, aStarColor, aPlanetType, aPop, aName, aOwner, aExploredBy, aStarTx, aPlanetTx, aInScannerRange, aRelocTo,
                     aGrowPercent, aShipPercent, aTechPercent, aGrowStored, aShipStored, aTerraStored, aIsColonizing, aMessages);
        }

        /// <summary>
        /// Copy constructor. Set(StarItem) does not copy sprites, so the new item's sprites stay
        /// null until GenerateSprite or a full Set builds them.
        /// </summary>
        public StarItem(StarItem aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Restores every field to the unset state: INVALID enums, -1 position and population,
        /// empty lists, no sprites, all spending on ships, stored counters at zero. Uncompress and
        /// Set(null) fall back to this when input can't be used.
        /// </summary>
        public new void Reset()
        {
            base.Reset();
            mStarColor = StarColor.INVALID;
            mPlanetType = PlanetType.INVALID;
            mRelocTo = null;
            mTempRelocTo = null;
            mRelocStr = "";
            mY = -1;
            mX = -1;
            mPop = -1;
            mStarName = "";
            mOwner = Player.SideColor.INVALID;
            // Fresh lists instead of null, so ExploredString, IsExploredBy and Compress can walk
            // them without null checks.
            mExploredBy = new List<int>();
            mStarSprite = null;
            mPlanetSprite = null;
            mInScannerRange = false;
            mMessages = new List<string>();
            mGrowPercent = 0;
            mShipPercent = 100;
            mTechPercent = 0;
            Utility.AdjustTo100Percent('s', ref mGrowPercent, ref mShipPercent, ref mTechPercent);
            mGrowStored = 0;
            mShipStored = 0;
            mTerraStored = 0;
            mIsColonizing = false;
            // Keeps mCompressed matching the cleared fields, so a following ToXML writes the reset
            // state.
            this.Compress();
        }

        /// <summary>
        /// The full Set with cleared values; it also builds two sprites with null textures at the
        /// mapped screen position.
        /// </summary>
        public void SetClear(int aRow, int aCol)
        {
            this.Set(aRow, aCol, StarColor.INVALID, PlanetType.INVALID, -1, "", Player.SideColor.INVALID, new List<int>(),
                     (Texture2D)null, (Texture2D)null, false, (StarItem)null, 0, 100, 0, 0, 0, 0,
                     false, new List<string>());
        }
        /// <summary>
        /// Overwrites every field from the arguments, builds both sprites at the screen position of
        /// (X, Y), passes the spending shares to Utility.AdjustTo100Percent, and ends by refreshing
        /// mCompressed. The relocation string is left as it was.
        /// </summary>
        public void Set(int aRow, int aCol, StarColor aStarColor, PlanetType aPlanetType, int aPop,
                        string aName, Player.SideColor aOwner, List<int> aExploredBy,
                        Texture2D aStarTx, Texture2D aPlanetTx, bool aInScannerRange, StarItem aRelocTo,
                        int aGrowPercent, int aShipPercent, int aTechPercent,
                        int aGrowStored, int aShipStored, int aTerraStored, bool aIsColonizing, List<string> aMessages)
        {
            mY = aRow;
            mX = aCol;
            mStarColor = aStarColor;
            mPlanetType = aPlanetType;
            mPop = aPop;
            mStarName = aName;
            mOwner = aOwner;
            // The two lists are copied, so later changes to the caller's lists do not reach this
            // star.
            mExploredBy = new List<int>(aExploredBy);
            mInScannerRange = aInScannerRange;
            mRelocTo = aRelocTo;
            mIsColonizing = aIsColonizing;
            mTempRelocTo = null;
            mMessages = new List<string>(aMessages);

            // Both sprites share one screen position; GetSprite later picks which of the two to
            // show.
            Vector2 screenPos = Utility.MapToScreenPos(new Vector2(mX, mY));
            mStarSprite = new GmSprite(screenPos, aStarTx, aName);
            mPlanetSprite = new GmSprite(screenPos, aPlanetTx, aName);

            mGrowPercent = aGrowPercent;
            mShipPercent = aShipPercent;
            mTechPercent = aTechPercent;
            Utility.AdjustTo100Percent('s', ref mGrowPercent, ref mShipPercent, ref mTechPercent);
            mGrowStored = aGrowStored;
            mShipStored = aShipStored;
            mTerraStored = aTerraStored;
            this.Compress();
        }

        /// <summary>
        /// Copies game state from another star, including mRelocStr, mTempRelocTo and the stored
        /// counters, but keeps this item's own sprites. A null source logs an error and resets this
        /// item instead.
        /// </summary>
        public void Set(StarItem aFrom)
        {
            if (aFrom == null)
            {
                logger.Error(CLASS_NAME + "Set: argument from is null. Skipping");
                Reset();
                return;
            }

            mY = aFrom.mY;
            mX = aFrom.mX;
            mRelocTo = aFrom.mRelocTo;
            mTempRelocTo = aFrom.mTempRelocTo;
            mStarColor = aFrom.mStarColor;
            mPlanetType = aFrom.mPlanetType;
            mRelocStr = aFrom.mRelocStr;
            mPop = aFrom.mPop;
            mStarName = aFrom.mStarName;
            mOwner = aFrom.mOwner;
            mExploredBy = new List<int>(aFrom.mExploredBy);
            // A fresh list copy, so the source and this star never share an explored-by or message
            // list.
            mMessages = new List<string>(aFrom.mMessages);
            mInScannerRange = aFrom.mInScannerRange;
            mIsColonizing = aFrom.mIsColonizing;
            mGrowPercent = aFrom.mGrowPercent;
            mShipPercent = aFrom.mShipPercent;
            mTechPercent = aFrom.mTechPercent;
            Utility.AdjustTo100Percent('s', ref mGrowPercent, ref mShipPercent, ref mTechPercent);
            mGrowStored = aFrom.mGrowStored;
            mShipStored = aFrom.mShipStored;
            mTerraStored = aFrom.mTerraStored;

            // Builds mCompressed from the copied fields instead of copying the source's string, so
            // it also matches the shares as changed by AdjustTo100Percent.
            this.Compress();
        }
        
        /// <summary>
        /// A ToString that also accepts null and returns "null", for use in log lines.
        /// </summary>
        public static string ToStringP(StarItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }
    
        /// <summary>
        /// A short one-line form; LogitDetailToString with MINIMUM depth uses it.
        /// </summary>
        public override string ToString()
        {
            return ("Compressed='" + mCompressed + "', X=" + mX + ", Y=" + mY + ", StarColor=" + mStarColor + ", PlanetType=" + 
                   mPlanetType + ", Pop=" + mPop + ", Name='" + mStarName + "', Owner=" + mOwner);
        }

        /// <summary>
        /// Joins the alliance numbers with commas and no spaces: [1, 3] gives "1,3", and an empty
        /// list gives "". Compress stores this as field 7, which Uncompress splits on commas again.
        /// </summary>
        public string ExploredString()
        {
            int loop;
            StringBuilder sb = new StringBuilder(50);

            for (loop = 0; loop < mExploredBy.Count; loop++)
            {
                if (loop == 0)
                    sb.Append(mExploredBy[loop].ToString());
                else
                    sb.Append("," + mExploredBy[loop].ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats the detail text and writes it to the logger at the given level.
        /// </summary>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string str = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, str);
        }

        /// <summary>
        /// Returns "" without building anything when the logger would drop this level. MINIMUM
        /// depth yields one line built from ToString; any other depth lists the fields over several
        /// lines, printing "(null)" for a missing relocation target or sprite.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }
            String strRelocTo = "(null)";
            if (mRelocTo != null)
                strRelocTo = mRelocTo.StarName;
            String strStarSprite = "(null)";
            if (mStarSprite != null)
                strStarSprite = mStarSprite.CenterPoint.ToString();
            String strPlanetSprite = "(null)";
            if (mPlanetSprite != null)
                strPlanetSprite = mPlanetSprite.CenterPoint.ToString();

            sb.AppendLine(aIndent + aHeader + " StarItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mCompressed='" + mCompressed + "', mStarColor=" + mStarColor + ", mPlanetType=" + mPlanetType);
            sb.AppendLine(aIndent + "    mY=" + mY + ", mX=" + mX + ", mRelocTo='" + strRelocTo + "', mPop=" + mPop + ", mName='" + mStarName +
                          "', mOwner=" + mOwner);
            sb.AppendLine(aIndent + "    mExploredBy='" + ExploredString() + "', mStarSprite=" + strStarSprite +
                          ", mPlanetSprite=" + strPlanetSprite + ", mInScannerRange=" + mInScannerRange);
            sb.AppendLine(aIndent + "    GrowPercent=" + mGrowPercent + ", ShipPercent=" + mShipPercent +
                          ", TechPercent=" + mTechPercent);
            sb.AppendLine(aIndent + "    GrowStored=" + mGrowStored + ", ShipStored=" + mShipStored);
            sb.AppendLine(aIndent + "    Messages='" + string.Join(", ", mMessages) + "'");
            sb.AppendLine(aIndent + "    End of StarItem");
            return sb.ToString();
        }
        
        //---------- xml procs ---------------
        public string ToXML()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(StarItem));
                using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }

        /// <summary>
        /// Builds a new StarItem from XML and leaves this instance untouched; a null or empty
        /// string gives null. ReadFile copies the result into this item with Set.
        /// </summary>
        public StarItem FromXML(string xml)
        {
            StarItem item = null;
            if (xml == null || xml.Length < 1)
                return item;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(StarItem));
                item = (StarItem)serializer.Deserialize(new StringReader(xml));
                // Deserializing only fills Compressed and the non-ignored members; Uncompress then
                // rebuilds position, enums, population, name, owner, explored-by list and shares
                // from that string.
                item.Uncompress();
            }
            catch (Exception e)
            {
                logger.Error("FromXML: Got exception '" + e + "'");
                throw new Exception("FromXML", e);
            }
            return item;
        }

        //----------- serialization ------------
        public void Compress()
        {
            string str = "";
            if (mRelocTo != null)
                str = mRelocTo.StarName;
            mCompressed = mX + ":" + mY + ":" + mStarColor + ":" + mPlanetType + ":" + mPop + 
                          ":" + mStarName + ":" + mOwner + ":" + ExploredString() + ":" + str + ":" +
                          mGrowPercent + ":" + mShipPercent + ":" + mTechPercent + ":" + mIsColonizing;
        }

        /// <summary>
        /// Parses mCompressed back into fields. Shorter strings from older layouts are extended
        /// with default values first; any other field count, or a parse failure in the position,
        /// shares or colonizing flag, resets the whole star. Bad color, type, population, owner or
        /// explored-by entries are replaced or skipped with a log line instead.
        /// </summary>
        public void Uncompress()
        {
            char[] splitters = { ':' };
            string[] flds = mCompressed.Split(splitters);
            // A 9-field string gets 20/60/20 spending and "false" for colonizing, giving 13
            // fields.
            if (flds.Length == 9)        // old version < add in terraforming and spending fields
            {
                mCompressed = mCompressed + ":20:60:20:false";
                flds = mCompressed.Split(splitters);
            }
            // A 12-field string, which includes the 9-field case just extended, gets only the
            // colonizing flag added.
            if (flds.Length == 12)      // old version < add in IsColonizing
            {
                mCompressed = mCompressed + ":false";
                flds = mCompressed.Split(splitters);
            }
            // Only the 13-field layout is accepted from here on; any other count resets the star.
            if (flds.Length != 13)
            {
                logger.Error(CLASS_NAME + ".Uncompress: star '" + mCompressed + "' has wrong num of fields (" +
                             flds.Length + "), reseting");
                Reset();
                return;
            }
            try
            {
                mX = int.Parse(flds[0]);
                mY = int.Parse(flds[1]);
                // Enum.TryParse accepts the member names Compress writes, and also numeric
                // strings.
                if (!Enum.TryParse<StarColor>(flds[2], out mStarColor))
                {
                    logger.Warn(CLASS_NAME + ".Uncompress: Unable to convert StarColor '" + flds[2] + "', setting to WHITE");
                    mStarColor = StarColor.WHITE;
                }
                if (!Enum.TryParse<PlanetType>(flds[3], out mPlanetType))
                {
                    logger.Warn(CLASS_NAME + ".Uncompress: Unable to convert PlanetType '" + flds[3] + "', setting to DEAD");
                    mPlanetType = PlanetType.DEAD;
                }
                if (!int.TryParse(flds[4], out mPop))
                {
                    logger.Error(CLASS_NAME + ".Uncompress: Unable to convert mPop '" + flds[4] + "', setting to -1");
                    mPop = -1;
                }
                mStarName = flds[5];
                if (!Enum.TryParse<Player.SideColor>(flds[6], out mOwner))
                {
                    logger.Warn(CLASS_NAME + ".Uncompress: Unable to convert Owner '" + flds[6] + "', setting to INVALID");
                    mOwner = Player.SideColor.INVALID;
                }
                int loop;
                string exploredByStr = flds[7];
                mExploredBy = new List<int>();
                // An empty field 7 means no alliance has explored the star; splitting it would
                // give one empty entry that fails the int parse.
                if (exploredByStr.Length > 0)
                {
                    char[] exploredSplitters = { ',' };
                    string[] exploredByList = exploredByStr.Split(exploredSplitters);
                    for (loop = 0; loop < exploredByList.Length; loop++)
                    {
                        int allNum;
                        if (!int.TryParse(exploredByList[loop], out allNum))
                        {
                            logger.Warn(CLASS_NAME + ".Uncompress: Unable to convert alFlds '" + exploredByList[loop] + "', skipping");
                        }
                        else
                        {
                            mExploredBy.Add(allNum);
                        }
                    }
                }

                // Only the name is kept; mRelocTo stays as it was before this call.
                mRelocStr = flds[8];

                // int.Parse and bool.Parse throw on bad text, so a bad share or flag sends control
                // to the catch below and resets the star.
                mGrowPercent = int.Parse(flds[9]);
                mShipPercent = int.Parse(flds[10]);
                mTechPercent = int.Parse(flds[11]);
                mIsColonizing = bool.Parse(flds[12]);
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".Uncompress: got ex:" + e + ", resetting");
                Reset();
            }
        }
    
        /// <summary>
        /// Refreshes mCompressed, then writes the XML form to the file. Returns false instead of
        /// throwing, and logs the exception at Info level.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                this.Compress();
                sw.Write(ToXML());              // use default Encoding (UTF8)
                sw.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// Reads the whole file, decodes it with FromXML and copies the result in with Set. An
        /// empty file gives a null item, which Set turns into a Reset while the method still
        /// returns true.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string file = sr.ReadToEnd();
                sr.Close();
                StarItem item = FromXML(file);
                Set(item);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports this subclass's name to code that works through the SurfaceItem base.
        /// </summary>
        public override string GetDerivedType()
        {
            return CLASS_NAME;
        }
        //------------ game procs ------------
        //    0 = gaia    (green with O2N2 sky, human-designed terraformed system)
        //    1 = megacity (grey with McCarthy-Walsh population cap)
        //    2 = terran  (green with O2N2 sky)
        //    3 = ocean (blue with O1N3 sky)
        //    4 = steppe (light brown with C1N2O1 sky)
        //    5 = desert (tan with C1N2O1 sky)
        //    6 = dead   (grey with no atmosphere)
        //    7 = inferno (red with O4 sky)
        //    8 = toxic  (green w/ Cl F F2 Cl2 F2O atmosphere)
        //    9 = radiated (browninsh/yellow Po rich atmosphere)
        //   10 = invalid

        public static int TypeToTerraformLevel(PlanetType aType)
        {
            // Places the planet types on a 1..10 terraforming ladder from RADIATED (1) up to GAIA
            // (10); INVALID gives -1. TerraformLevelToType is its inverse.
            switch (aType)
            {
                case PlanetType.RADIATED:
                    return 1;
                case PlanetType.TOXIC:
                    return 2;
                case PlanetType.INFERNO:
                    return 3;
                case PlanetType.DEAD:
                    return 4;
                case PlanetType.DESERT:
                    return 5;
                case PlanetType.STEPPE:
                    return 6;
                case PlanetType.OCEAN:
                    return 7;
                case PlanetType.TERRAN:
                    return 8;
                case PlanetType.MEGACITY:
                    return 9;
                case PlanetType.GAIA:
                    return 10;
                default:
                    return -1;
            }
        }

        public static PlanetType TerraformLevelToType(int aLevel)
        {
            // Inverse of TypeToTerraformLevel; any level outside 1..10 gives INVALID.
            switch (aLevel)
            {
                case 1:
                    return PlanetType.RADIATED;
                case 2:
                    return PlanetType.TOXIC;
                case 3:
                    return PlanetType.INFERNO;
                case 4:
                    return PlanetType.DEAD;
                case 5:
                    return PlanetType.DESERT;
                case 6:
                    return PlanetType.STEPPE;
                case 7:
                    return PlanetType.OCEAN;
                case 8:
                    return PlanetType.TERRAN;
                case 9:
                    return PlanetType.MEGACITY;
                case 10:
                    return PlanetType.GAIA;
                default:
                    return PlanetType.INVALID;
            }

        }

        /// <summary>
        /// Takes 10 ships from the side's fleet at this star to start a colony. It needs at least
        /// 10 ships, and fails if RemoveWeakestShips fails; it doesn't repeat the population and
        /// colonizing checks of IsColonizable.
        /// </summary>
        public bool Colonize(Player.SideColor aSideColor, ShipClassList aClasses)
        {
            Fleet fleet = Utility.mFleetList.FindFleetAtLoc(mX, mY, aSideColor, false);
            if (fleet == null || fleet.GetNumShips() < 10)
                return false;

            if (!fleet.RemoveWeakestShips(10, aClasses))
                return false;

            // A new colony puts 80% into growth and 20% into ships; these three shares already add
            // up to 100.
            mIsColonizing = true;
            mGrowPercent = 80;
            mShipPercent = 20;
            mTechPercent = 0;
            // A fleet left with no ships after giving up its 10 is removed from the global fleet
            // list.
            if (fleet.GetNumShips() < 1)
            {
                Utility.mFleetList.RemoveId(fleet.FleetID);
            }
            return true;
        }

        /// <summary>
        /// True only for an uninhabited star (pop 0 or less) that isn't already being colonized and
        /// holds a fleet of the side with at least 10 ships, which is the same threshold Colonize
        /// uses.
        /// </summary>
        public bool IsColonizable(Player.SideColor aSideColor)
        {
            if (mPop > 0)
                return false;

            if (mIsColonizing)
                return false;

            Fleet fleet = Utility.mFleetList.FindFleetAtLoc(mX, mY, aSideColor, false);
            if (fleet != null && fleet.GetNumShips() >= 10)
                return true;
            return false;
        }

        /// <summary>
        /// With no player the star sprite is shown. Otherwise the planet sprite is shown only at
        /// VISIBLE level, and the star sprite at DETECTED or NOTDETECTED.
        /// </summary>
        public GmSprite GetSprite(Player aPlayer)
        {
            if (aPlayer == null)
                return mStarSprite;

            GmSprite retSprite = null;
            string dbgStr = "null";

            if (this.IsHumanVisible(aPlayer) >= VISIBLE)
            {
                dbgStr = "PlanetSprite";
                retSprite = mPlanetSprite;
            }
            else
            {
                dbgStr = "StarSprite";
                retSprite = mStarSprite;
            }
            logger.Trace(CLASS_NAME + ".GetSprite: Star=" + mStarName + ", resultStr=" + dbgStr);
            return retSprite;
        }

        /// <summary>
        /// Works out how much the given player sees of this star. Debug view shows everything. A
        /// player with no alliance sees nothing. Stars owned by an alliance with a human member are
        /// fully visible. A star explored by the player's alliance is visible only when that
        /// player's Owner is "h". Otherwise scanner range gives DETECTED, else NOTDETECTED.
        /// </summary>
        private int IsHumanVisible(Player aPlayer)
        {
            if (Utility.mDebugView)
                return VISIBLE;

            Alliance curAlliance = Utility.mAllList.GetAllianceFromSide(aPlayer.Side);
            if (curAlliance == null)
                return NOTDETECTED;

            Alliance planetAlliance = Utility.mAllList.GetAllianceFromSide(mOwner);
            if (planetAlliance != null && planetAlliance.HumanMember)
                return VISIBLE;
            if (this.IsExploredBy(curAlliance.AllNum) && aPlayer.Owner == "h")
                return VISIBLE;

            if (mInScannerRange)
                return DETECTED;
            return NOTDETECTED;
        }
        
        /// <summary>
        /// Draws the star for the current player: the sprite chosen by visibility, an optional
        /// marker cross, and a name label. Nothing is drawn when there is no sprite or when the
        /// sprite centre lies outside the view area.
        /// </summary>
        public void Draw(SpriteBatch aSpriteBatch, bool aIsSelected, bool aIsRelocDest, Rectangle aAdjustedViewArea)
        {
            Vector2 planetNameSize;
            Player curPlayer = Utility.mAllList.GetCurPlayer();
            GmSprite curSprite = GetSprite(curPlayer);
            if (curSprite == null)
                return;

            Point ptCenter = new Point(curSprite.CenterPoint.X, curSprite.CenterPoint.Y);
            if (!aAdjustedViewArea.Contains(ptCenter))
                return;

            // The relocation-target cross takes priority over the selection cross; both sit 4
            // pixels up and left of the sprite's area.
            if (aIsRelocDest)
            {
                Vector2 relocDestPos = new Vector2(curSprite.ScreenArea.X - 4, curSprite.ScreenArea.Y - 4);
                aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("relocCross"), relocDestPos, Color.White);
            }
            else if (aIsSelected)
            {
                Vector2 selectPos = new Vector2(curSprite.ScreenArea.X - 4, curSprite.ScreenArea.Y - 4);
                aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("planetCross"), selectPos, Color.White);
            }

            curSprite.Draw(aSpriteBatch);

            SpriteFont curFont = Utility.mFontList.GetFont("Consolas10Bold");
            string msgStr = mStarName;
            int msgState = IsHumanVisible(curPlayer);
            // Labels are decorated only when the player detects the star: an owned star with
            // population below 1 shows as "<name>", and a colonizing star shows as "name*".
            if (mPop < 1 && msgState >= DETECTED && mOwner != Player.SideColor.INVALID)
                msgStr = "<" + mStarName + ">";
            else if (mIsColonizing && msgState >= DETECTED)
                msgStr = mStarName + "*";
            planetNameSize = curFont.MeasureString(msgStr);

            Vector2 namePos = Utility.MapToScreenPos(new Vector2(mX, mY));
            if (msgState >= DETECTED)
            {
                // Centers the label under the star: with a map point at screen x = 300 and a label
                // 40 pixels wide, text starts at x = 280, 25 pixels below. Detected stars use the
                // owner's color; undetected ones are gray.
                aSpriteBatch.DrawString(curFont, msgStr, new Vector2(namePos.X - (planetNameSize.X / 2), namePos.Y + 25),
                                        Player.SideToColor(mOwner, true));
            }
            else
            {
                aSpriteBatch.DrawString(curFont, msgStr, new Vector2(namePos.X - (planetNameSize.X / 2), namePos.Y + 25),
                                        Color.Gray);
            }
        }

        /// <summary>
        /// Maps a side to its alliance and checks that alliance's number; a side without an
        /// alliance counts as not having explored.
        /// </summary>
        public bool IsExploredBy(Player.SideColor aSide)
        {
            Alliance alliance = Utility.mAllList.GetAllianceFromSide(aSide);
            if (alliance == null)
                return false;
            return IsExploredBy(alliance.AllNum);
        }

        public bool IsExploredBy(Player aPlayer)
        {
            if (aPlayer == null)
                return false;

            Alliance alliance = Utility.mAllList.GetAllianceFromSide(aPlayer.Side);
            if (alliance == null)
                return false;
            return IsExploredBy(alliance.AllNum);
        }

        /// <summary>
        /// Linear search of the explored-by list for one alliance number.
        /// </summary>
        public bool IsExploredBy(int aAllNum)
        {
            for (int loop = 0; loop < mExploredBy.Count; loop++)
            {
                if (mExploredBy[loop] == aAllNum)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the star is not held by the given alliance, which includes a null alliance, an
        /// unowned star, or an owner that has no alliance. Only when both alliance numbers match is
        /// the result false.
        /// </summary>
        public bool NotInAlliance(Alliance aAl)
        {
            if (aAl == null || mOwner == Player.SideColor.INVALID)
                return true;
            Alliance mStarAl = Utility.mAllList.GetAllianceFromSide(mOwner);
            if (mStarAl == null)
                return true;
            logger.Debug(CLASS_NAME + ".NotInAlliance: aAl=" + aAl.AllNum + ", star=" + mStarName + " (Al " + mStarAl.AllNum +")");
            if (aAl.AllNum != mStarAl.AllNum)
                return true;
            return false;
        }

        /// <summary>
        /// Rebuilds both sprites from the current color and type at the mapped screen position,
        /// using the small planet texture. An INVALID star color is first replaced by WHITE.
        /// </summary>
        public void GenerateSprite()
        {
            if (mStarColor == StarColor.INVALID)
            {
                logger.Warn(CLASS_NAME + ".Set: mStarColor is invalid, setting it to white");
                mStarColor = StarColor.WHITE;
            }
            String texName = PlanetTypeToTxContent(mPlanetType, false);
            string starTex = StarColorToTxContent(mStarColor);

            Vector2 mapPos = new Vector2(mX, mY);
            Vector2 screenPos = Utility.MapToScreenPos(mapPos);
            mPlanetSprite = new GmSprite(screenPos, Utility.mTextureList.GetTexture2D(texName), mStarName);
            mStarSprite = new GmSprite(screenPos, Utility.mTextureList.GetTexture2D(starTex), mStarName);
        }

        /// <summary>
        /// Returns the content name of a planet texture; the large form is the small name plus "l".
        /// INVALID and any other value fall back to "dead", even when large is asked for.
        /// </summary>
        public static String PlanetTypeToTxContent(PlanetType aPlanet, bool aUseLarge)
        {
            switch (aPlanet)
            {
                case PlanetType.DEAD:
                    if (!aUseLarge)
                        return "dead";
                    else
                        return "deadl";
                case PlanetType.DESERT:
                    if (!aUseLarge)
                        return "desert";
                    else
                        return "desertl";
                case PlanetType.GAIA:
                    if (!aUseLarge)
                        return "gaia";
                    else
                        return "gaial";
                case PlanetType.MEGACITY:
                    if (!aUseLarge)
                        return "megacity";
                    else
                        return "megacityl";
                case PlanetType.INFERNO:
                    if (!aUseLarge)
                        return "inferno";
                    else
                        return "infernol";
                case PlanetType.OCEAN:
                    if (!aUseLarge)
                        return "ocean";
                    else
                        return "oceanl";
                case PlanetType.RADIATED:
                    if (!aUseLarge)
                        return "radiated";
                    else
                        return "radiatedl";
                case PlanetType.STEPPE:
                    if (!aUseLarge)
                        return "steppe";
                    else
                        return "steppel";
                case PlanetType.TERRAN:
                    if (!aUseLarge)
                        return "terran";
                    else
                        return "terranl";
                case PlanetType.TOXIC:
                    if (!aUseLarge)
                        return "toxic";
                    else
                        return "toxicl";
                default:
                    return "dead";
            }
        }

        /// <summary>
        /// Star texture names; INVALID and any unknown value fall back to "bluestar".
        /// </summary>
        public static String StarColorToTxContent(StarColor aColor)
        {
            switch (aColor)
            {
                case StarColor.BLUE:
                    return "bluestar";
                case StarColor.GREEN:
                    return "greenstar";
                case StarColor.RED:
                    return "redstar";
                case StarColor.WHITE:
                    return "whitestar";
                case StarColor.YELLOW:
                    return "yellowstar";
            }
            return "bluestar";
        }

        /// <summary>
        /// Population lost when a side takes this star: a tenth of the maximum, or a fifth with
        /// extra damage, capped so at least 10 remain. Example: TERRAN (max 130) with pop 20 and
        /// extra damage gives 26, cut to 20 - 10 = 10. The result is 0 when pop is below 10, the
        /// attacker is INVALID or already the owner, or the star is unowned.
        /// </summary>
        public int GetCasualties(Player.SideColor aSide, bool aExtraDamage)
        {
            if (mPop < 10)
                return 0;

            int casualties;
            if (aExtraDamage)
                casualties = this.GetMaxPop()/5;
            else
                casualties = this.GetMaxPop()/10;
            if ((mPop - casualties) < 10)
            {
                casualties = mPop - 10;
            }
            if (aSide == Player.SideColor.INVALID)
                return 0;
            if (aSide == mOwner)
                return 0;
            if (mOwner == Player.SideColor.INVALID)
                return 0;

            return casualties;
        }

        /// <summary>
        /// Hands the star to a new side: its alliance is recorded as explorer, the owner changes
        /// and the casualties are subtracted. Nothing happens for INVALID or for the current owner.
        /// </summary>
        public void ChangeOwner(Player.SideColor aSide, int aCasualties)
        {
            if (aSide == Player.SideColor.INVALID)
                return;
            if (aSide == mOwner)
                return;
            Alliance curAl = Utility.mAllList.GetAllianceFromSide(aSide);
            this.AddExplored(curAl.AllNum);
            mOwner = aSide;
            mPop -= aCasualties;
        }

        public bool IsLocationHere(Vector2 aMapPos)
        {
            // Both coordinates are truncated to int before comparing, so (12.9, 4.2) matches a
            // star at (12, 4).
            if (mX ==  (int)aMapPos.X && mY == (int)aMapPos.Y)      // This puts the fleet on the star
                return true;
            return false;
        }

        /// <summary>
        /// Transfers every fleet of one side whose destination is this star to the other side;
        /// fleets are matched by DestPos, not by their current position.
        /// </summary>
        public void ChangeShipsOverSystem(Player.SideColor aFromSide, Player.SideColor aToSide, FleetList aFleets)
        {
            for (int i = 0; i < aFleets.GetCount(); i++)
            {
                Fleet curFleet = aFleets.GetItem(i);
                if (this.IsLocationHere(curFleet.DestPos) && curFleet.Side == aFromSide)
                {
                    curFleet.ChangeOwner(aToSide);
                }
            }
        }

        /// <summary>
        /// Changes only the type; sprites and mCompressed are not refreshed here.
        /// </summary>
        public void SetPlanetType(PlanetType aValue)
        {
            mPlanetType = aValue;
        }

        /// <summary>
        /// Maps 0..4 to the StarColor members with the same numeric value; anything else logs an
        /// error and gives INVALID.
        /// </summary>
        public StarColor IntToStarColor(int aValue)
        {
            if (aValue == 0)
                return StarColor.BLUE;
            if (aValue == 1)
                return StarColor.GREEN;
            if (aValue == 2)
                return StarColor.RED;
            if (aValue == 3)
                return StarColor.WHITE;
            if (aValue == 4)
                return StarColor.YELLOW;
            logger.Error(CLASS_NAME + ".IntToStarColor: Unidentified value " + aValue);
            return StarColor.INVALID;
        }

        /// <summary>
        /// Maps 0..9 to the PlanetType member with the same numeric value; anything else logs an
        /// error and gives INVALID. GenPlanetType relies on this to turn an array index back into a
        /// type.
        /// </summary>
        public PlanetType IntToPlanetType(int aValue)
        {
            if (aValue == 6)
                return PlanetType.DEAD;
            if (aValue == 5)
                return PlanetType.DESERT;
            if (aValue == 0)
                return PlanetType.GAIA;
            if (aValue == 7)
                return PlanetType.INFERNO;
            if (aValue == 1)
                return PlanetType.MEGACITY;
            if (aValue == 3)
                return PlanetType.OCEAN;
            if (aValue == 9)
                return PlanetType.RADIATED;
            if (aValue == 4)
                return PlanetType.STEPPE;
            if (aValue == 2)
                return PlanetType.TERRAN;
            if (aValue == 8)
                return PlanetType.TOXIC;
            logger.Error(CLASS_NAME + ".IntToPlanetType: Unidentified value " + aValue);
            return PlanetType.INVALID;
        }

        /// <summary>
        /// Population cap by type, rising with the terraforming ladder from 20 (RADIATED) to 200
        /// (GAIA); INVALID gets 30. GrowPopulation, GetCasualties and the terraforming threshold
        /// all use it.
        /// </summary>
        public int GetMaxPop()
        {
            switch (mPlanetType)
            {
                case PlanetType.RADIATED:
                    return 20;
                case PlanetType.TOXIC:
                    return 30;
                case PlanetType.INFERNO:
                    return 40;
                case PlanetType.DEAD:
                    return 50;
                case PlanetType.DESERT:
                    return 70;
                case PlanetType.STEPPE:
                    return 90;
                case PlanetType.OCEAN:
                    return 110;
                case PlanetType.TERRAN:
                    return 130;
                case PlanetType.MEGACITY:
                    return 160;
                case PlanetType.GAIA:
                    return 200;
                default:
                    return 30;
            }
        }

        /// <summary>
        /// Gives an unexplored star a random position offset, color, planet type and population.
        /// Stars that any alliance has already explored are left as they are.
        /// </summary>
        public void SetupUnexploredStar()
        {
            if (mExploredBy.Count > 0)
                return;

            // Jitters the position by -20 to +19 in each axis. The sprites are placed at its
            // MapToScreenPos, as in Set.
            mX = mX + Utility.random.Next(40) - 20;
            mY = mY + Utility.random.Next(40) - 20;
            mStarColor = GetRandomStarColor();
            String texName = StarColorToTxContent(mStarColor);
            mStarSprite = new GmSprite(Utility.MapToScreenPos(new Vector2(mX, mY)), Utility.mTextureList.GetTexture2D(texName), mStarName);
            // The planet type has to be chosen before GeneratePopulation, because the starting
            // population depends on it.
            mPlanetType = GenPlanetFromStar(mStarColor);
            texName = PlanetTypeToTxContent(mPlanetType, false);
            mPlanetSprite = new GmSprite(Utility.MapToScreenPos(new Vector2(mX, mY)), Utility.mTextureList.GetTexture2D(texName), mStarName);
            GeneratePopulation();
            // Refreshes the compressed string so it reflects the new random values before anything
            // serializes the star.
            this.Compress();
            this.Logit(NLog.LogLevel.Debug, "  ", "SetupUnexploredStar:", IdLibrary.LogDocDepth.MODERATE);
        }

        /// <summary>
        /// Sets the starting population. In Advanced complexity stars start empty. Otherwise a base
        /// value per type applies, plus the bonus when the roll is 76..99, which happens 24 times
        /// in 100. Example: OCEAN starts at 60, or 75 with the bonus.
        /// </summary>
        private void GeneratePopulation()
        {
            Scenario curScen = Utility.mScenarioList.GetCurScenario();
            if (curScen != null && curScen.Parameters.Complexity == ScenParam.ComplexityLevel.Advanced)
            {
                mPop = 0;
                return;
            }

            int rndNum = Utility.random.Next(100);
            int bonusPop = 0;
            switch (mPlanetType)
            {
                case PlanetType.RADIATED:    // 20/int(0.1 * 20)
                    mPop = 10;
                    bonusPop = 0;
                    break;
                case PlanetType.TOXIC:      // 30/int(0.1 * 30)
                    mPop = 18;
                    bonusPop = 8;
                    break;
                case PlanetType.INFERNO:    // 40/int(0.1 * 40)
                    mPop = 25;
                    bonusPop = 8;
                    break;
                case PlanetType.DEAD:       // 50/int(0.1 * 50)
                    mPop = 33;
                    bonusPop = 8;
                    break;
                case PlanetType.DESERT:     // 70/int(0.1 * 70)
                    mPop = 40;
                    bonusPop = 8;
                    break;
                case PlanetType.STEPPE:     // 90/int(0.1 * 90)
                    mPop = 50;
                    bonusPop = 8;
                    break;
                case PlanetType.OCEAN:      // 110/int(0.1 * 110)
                    mPop = 60;
                    bonusPop = 15;
                    break;
                case PlanetType.TERRAN:     // 130/int(0.1 * 130)
                    mPop = 70;
                    bonusPop = 15;
                    break;
                // GenPlanetFromStar never weights GAIA or MEGACITY, so this branch is reached only
                // for types set some other way.
                default:
                    logger.Error(CLASS_NAME + ".GeneratePopulation: unknown planet type " + mPlanetType);
                    mPop = 10;          // default
                    bonusPop = 2;
                    break;
            }
            if (rndNum > 75)
                mPop += bonusPop;
        }

        /// <summary>
        /// Next(100) returns 0..99, so each threshold covers the share noted next to it.
        /// </summary>
        public static StarItem.StarColor GetRandomStarColor()
        {
            int rndNum = Utility.random.Next(100);
            if (rndNum > 85)        // 14%
                return StarColor.YELLOW;
            if (rndNum > 70)        // 15%
                return StarColor.GREEN;
            if (rndNum > 40)        // 30%
                return StarColor.RED;
            if (rndNum > 20)        // 20%
                return StarColor.WHITE;
            return StarColor.BLUE;  // 21%
        }
        
        /// <summary>
        /// Chooses a planet type by star color using relative weights indexed by PlanetType; GAIA
        /// and MEGACITY stay at 0, so random setup never produces them. GenPlanetType divides by
        /// the actual total, so a table may sum to something other than 100 (the red one sums to
        /// 101). Any other color always gives RADIATED.
        /// </summary>
        public StarItem.PlanetType GenPlanetFromStar(StarItem.StarColor aStarColor)
        {
            int[] typePercArray = new int[(int)PlanetType.INVALID];
            if (aStarColor == StarColor.YELLOW)
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 10;
                typePercArray[(int)PlanetType.OCEAN             ] = 15;
                typePercArray[(int)PlanetType.STEPPE            ] = 15;
                typePercArray[(int)PlanetType.DESERT            ] = 15;
                typePercArray[(int)PlanetType.DEAD              ] = 25;
                typePercArray[(int)PlanetType.INFERNO           ] = 14;
                typePercArray[(int)PlanetType.TOXIC             ] = 3;
                typePercArray[(int)PlanetType.RADIATED          ] = 3;
            }
            else if (aStarColor == StarColor.GREEN)
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 7;
                typePercArray[(int)PlanetType.OCEAN             ] = 10;
                typePercArray[(int)PlanetType.STEPPE            ] = 10;
                typePercArray[(int)PlanetType.DESERT            ] = 15;
                typePercArray[(int)PlanetType.DEAD              ] = 23;
                typePercArray[(int)PlanetType.INFERNO           ] = 15;
                typePercArray[(int)PlanetType.TOXIC             ] = 10;
                typePercArray[(int)PlanetType.RADIATED          ] = 10;
            }
            else if (aStarColor == StarColor.RED)
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 3;
                typePercArray[(int)PlanetType.OCEAN             ] = 10;
                typePercArray[(int)PlanetType.STEPPE            ] = 8;
                typePercArray[(int)PlanetType.DESERT            ] = 20;
                typePercArray[(int)PlanetType.DEAD              ] = 20;
                typePercArray[(int)PlanetType.INFERNO           ] = 15;
                typePercArray[(int)PlanetType.TOXIC             ] = 15;
                typePercArray[(int)PlanetType.RADIATED          ] = 10;
            }
            else if (aStarColor == StarColor.WHITE)
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 0;
                typePercArray[(int)PlanetType.OCEAN             ] = 5;
                typePercArray[(int)PlanetType.STEPPE            ] = 8;
                typePercArray[(int)PlanetType.DESERT            ] = 12;
                typePercArray[(int)PlanetType.DEAD              ] = 20;
                typePercArray[(int)PlanetType.INFERNO           ] = 20;
                typePercArray[(int)PlanetType.TOXIC             ] = 15;
                typePercArray[(int)PlanetType.RADIATED          ] = 20;
            }
            else if (aStarColor == StarColor.BLUE)
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 0;
                typePercArray[(int)PlanetType.OCEAN             ] = 0;
                typePercArray[(int)PlanetType.STEPPE            ] = 5;
                typePercArray[(int)PlanetType.DESERT            ] = 5;
                typePercArray[(int)PlanetType.DEAD              ] = 20;
                typePercArray[(int)PlanetType.INFERNO           ] = 20;
                typePercArray[(int)PlanetType.TOXIC             ] = 20;
                typePercArray[(int)PlanetType.RADIATED          ] = 30;
            }
            else
            {
                typePercArray[(int)PlanetType.TERRAN            ] = 0;
                typePercArray[(int)PlanetType.OCEAN             ] = 0;
                typePercArray[(int)PlanetType.STEPPE            ] = 0;
                typePercArray[(int)PlanetType.DESERT            ] = 0;
                typePercArray[(int)PlanetType.DEAD              ] = 0;
                typePercArray[(int)PlanetType.INFERNO           ] = 0;
                typePercArray[(int)PlanetType.TOXIC             ] = 0;
                typePercArray[(int)PlanetType.RADIATED          ] = 100;
            }
            return GenPlanetType(typePercArray);
        }    
    
        /// <summary>
        /// Runs one turn of production for this star. Gross production is split into growth
        /// (banked), ships (banked with bonuses) and tech (returned). The population is then grown,
        /// as many ships of the side's strongest class as the ship bank covers are built into the
        /// fleet here, and the summary line is built. Tech and ship points come from the population
        /// before this turn's growth.
        /// </summary>
        public void DoProduction(Player.SideColor curSide, out int tecPoints, out string aSummaryMessage, TechnologyList aTechList)
        {
            string popMessage;
            Player curPlayer = Utility.mAllList.GetPlayerFromSide(curSide);

            int grossProd = this.GetProductionPoints(curPlayer);
            int growPoints = grossProd * mGrowPercent / 100;
            mGrowStored += growPoints;
            int shipPoints;
            StoreShipProduction(grossProd, out shipPoints);
            tecPoints = GetTecProduction(curPlayer);
            int curPop;
            int maxPop;
            this.GrowPopulation(curPlayer, out curPop, out maxPop, out popMessage);

            ShipClassItem shipClass = Utility.mClassList.GetMostPowerfulClass(curSide, aTechList);
            // With no ship class the method stops here: tecPoints has already been set and the
            // ship points stay banked for a later turn.
            if (shipClass == null)
            {
                aSummaryMessage = mStarName + ">   No ship classes";
                logger.Error("DoProduction: curSide=" + curSide + " has no classes");
                return;
            }
            int shipCost = shipClass.GetCost();
            // Integer division builds whole ships and keeps the rest: with 57 banked and a cost of
            // 20, two ships are built and 17 stay.
            int numShips = mShipStored / shipCost;
            mShipStored -= (numShips*shipCost);

            // Fixed pad widths keep the summary columns lined up across stars; names longer than
            // the width push later columns right.
            string summaryStr = (mStarName + ">").PadRight(11);
            string prodStr = ("Prod: Gr=" + growPoints + "/Sh=" + shipPoints + "/Te=" + tecPoints).PadRight(29);
            string popStr = popMessage.PadRight(16);
            string builtStr = ("Built: " + numShips + " " + shipClass.ShipClass);
            aSummaryMessage = summaryStr + " " + prodStr + "  " + popStr + " " + builtStr;

            Fleet curFleet = null;
            // With no new ships the existing fleet at this star is still looked up, so a
            // relocation order also moves ships already waiting here.
            if (numShips > 0)
                curFleet = AddShipsToFleet(curSide, numShips, shipClass.ShipClass);
            else
                curFleet = Utility.mFleetList.FindFleetAtLoc(mX, mY, curSide, false);

            if (curFleet != null && mRelocTo != null)
            {
                curFleet.SetDest(mRelocTo.X, mRelocTo.Y);
            }

            logger.Info("SI.DoProduction: name='" + mStarName + "' (" + mOwner + "): Prod=" + grossProd + "(g=" + growPoints +
                        ", s=" + shipPoints + ", t=" + tecPoints + ") --- startPop=" + curPop + ", max=" + maxPop +
                        ", new=" + mPop + ") --- shcost=" + shipCost + ", num=" + numShips + " --- tecPoints=" + tecPoints);
        }

        /// <summary>
        /// Ship points are the ship share of production plus 2% per elapsed round, then +20% on
        /// GAIA or +10% on MEGACITY, each step truncated. Example: 100 production at 60% gives 60;
        /// round 5 adds 6 (66); GAIA adds 13, so 79 points are banked.
        /// </summary>
        private void StoreShipProduction(int prodPoints, out int shipPoints)
        {
            int shipCalc = (int)((prodPoints * mShipPercent) / 100);

            // each round gives 2% more bonus
            int curRound = Utility.mWorkingValues.CurrentRound;
            int roundBonus = (int)(shipCalc * (curRound * 0.02));
            shipCalc += roundBonus;

            int bonusCalc = 0;
            if (mPlanetType == PlanetType.GAIA)
                bonusCalc = (int)(shipCalc * 0.2f);
            else if (mPlanetType == PlanetType.MEGACITY)
                bonusCalc = (int)(shipCalc * 0.1f);

            shipPoints = shipCalc + bonusCalc;
            mShipStored += shipPoints;
        }

        /// <summary>
        /// Two points per inhabitant, halved (integer division) for a computer player (Owner "c")
        /// with the STAGNANT AI. Example: pop 25 gives 50, or 25 when halved.
        /// </summary>
        public int GetProductionPoints(Player curPlayer)
        {
            int retVal = (int)(mPop * 2.0);
            if (curPlayer.Owner == "c" && curPlayer.Ai == Player.AiType.STAGNANT)
                retVal /= 2;
            return retVal;
        }

        /// <summary>
        /// Recomputes production and takes the tech share: pop 30 gives 60 points, and at 20% tech
        /// that is 12.
        /// </summary>
        public int GetTecProduction(Player curPlayer)
        {
            int productPoints = this.GetProductionPoints(curPlayer);
            int tecPoints = productPoints * mTechPercent / 100;
            return tecPoints;
        }

        /// <summary>
        /// Terraforming needs an owned, non-GAIA star in an Advanced scenario whose owner's
        /// TERRAFORM tech level is at least the planet's ladder level. Example: a DESERT (level 5)
        /// needs tech level 5 or more.
        /// </summary>
        public bool CanTerraForm()
        {
            if (mOwner == Player.SideColor.INVALID)
                return false;
            if (mPlanetType == PlanetType.GAIA)
                return false;
            Scenario scen = Utility.mScenarioList.GetCurScenario();
            if (scen.Parameters.Complexity != ScenParam.ComplexityLevel.Advanced)
                return false;
            Player aPlayer = Utility.mAllList.GetPlayerFromSide(mOwner);
            TechnologyList techList = aPlayer.TechnologiesValue;
            TechnologyItem tItem = techList.GetTechType(TechDefItem.TechType.TERRAFORM);
            int techLevel = tItem.CurLevelValue;
            int requiredPlanetLevel = StarItem.TypeToTerraformLevel(mPlanetType);
            if (requiredPlanetLevel <= techLevel)
                return true;
            return false;
        }

        /// <summary>
        /// Stores the three shares exactly as given, without the AdjustTo100Percent call that Set
        /// and GrowPopulation make.
        /// </summary>
        public void SetSpending(int grow, int ship, int tech)
        {
            mGrowPercent = grow;
            mShipPercent = ship;
            mTechPercent = tech;
        }

        /// <summary>
        /// Weighted random pick over the PlanetType indices. It draws a value below the total
        /// weight and walks the types in index order, skipping zero weights. If the total is 0 no
        /// type matches and the method falls through to RADIATED.
        /// </summary>
        private PlanetType GenPlanetType(int[] perc)
        {
            int totPerc = 0;
            int loop;
            int runTotal = 0;
            for (loop = 0; loop < (int)PlanetType.INVALID; loop++)
            {
                totPerc += perc[loop];
            }

            int randomValue = Utility.random.Next(totPerc);
            for (loop = 0; loop < (int)PlanetType.INVALID; loop++)
            {
                if (perc[loop] < 1)
                    continue;
                // The running total uses >, so each type gets as many rolls as its weight.
                // Example: yellow weights in index order are terran 10, ocean 15, so a roll of 9
                // gives TERRAN and 10 gives OCEAN.
                if (perc[loop] + runTotal > randomValue)
                {
                    return IntToPlanetType(loop);
                }
                runTotal += perc[loop];
            }
            return IntToPlanetType((int)PlanetType.RADIATED);
        }

        /// <summary>
        /// Grows the population by 5% of the maximum (at least 1, plus 2 while pop is under 20),
        /// and adds one extra person per 10 banked growth points when that still stays below the
        /// maximum. Example: TERRAN max 130, pop 60, 35 banked: 6 + 3, leaving 5 banked and pop 69.
        /// A full planet that can terraform banks growth toward the next type instead.
        /// </summary>
        private void GrowPopulation(Player curPlayer, out int popCur, out int popMax, out string popMessage)
        {
            int growCalc = 0;
            int bonusCalc = 0;
            bool terraFormed = false;

            popCur = mPop;
            popMax = GetMaxPop();

            if (popCur < popMax)
            {
                growCalc = popMax / 20;     // 5% growth
                if (growCalc < 1)
                    growCalc = 1;
                if (mPop < 20)
                    growCalc += 2;              // boost growth for low pop planets

                if (mGrowStored >= 10 && (popCur + growCalc) < popMax)  // give people something to do if greatly grown
                {
                    bonusCalc = mGrowStored / 10;
                    mGrowStored -= bonusCalc*10;
                }
            }
            else if (this.CanTerraForm())
            {
                terraFormed = true;
                // All banked growth goes into terraforming; the planet moves up one ladder level
                // once the total reaches twice its current maximum (TERRAN needs 260) and the bank
                // then restarts from 0.
                mTerraStored += mGrowStored;
                mGrowStored = 0;
                int terraLevelStored = popMax * 2;
                if (mTerraStored >= terraLevelStored)
                {
                    int myTerraLevel = StarItem.TypeToTerraformLevel(this.mPlanetType);
                    mPlanetType = StarItem.TerraformLevelToType(myTerraLevel + 1);
                    mTerraStored = 0;
                    curPlayer.MessageL.Insert(0, "*** " + mStarName + " terraformed to " + mPlanetType + " ***");
                }
            }
            else
            {
                // A full planet that cannot terraform has its growth bank set to 10.
                mGrowStored = 10;
            }
            mPop += growCalc + bonusCalc;
            // Caps the population at the maximum. If the planet is full and cannot terraform, its
            // growth share is zeroed and handed to AdjustTo100Percent with 'g' so the other shares
            // can take it.
            if (mPop >= popMax)
            {
                mPop = popMax;
                if (mGrowPercent > 0 && !this.CanTerraForm())
                {
                    mGrowPercent = 0;
                    Utility.AdjustTo100Percent('g', ref mGrowPercent, ref mShipPercent, ref mTechPercent);
                }
            }

            // The message shows the change ("Pop: 60->69"), or the plain value when nothing
            // changed, with "(TF)" when the turn's growth went into terraforming.
            popMessage = "Pop: " + popCur + "->" + mPop;
            if (popCur == mPop)
            {
                popMessage = "Pop: " + popCur;
                if (terraFormed)
                    popMessage += " (TF)";
            }
        }

        /// <summary>
        /// Adds the ships to this side's fleet at the star if one exists. Otherwise it makes a new
        /// fleet holding one squadron, with start and destination both at the star, and registers
        /// it in the global fleet list. Returns null when no new fleet or squadron id can be had.
        /// </summary>
        private Fleet AddShipsToFleet(Player.SideColor aSide, int aNumShips, string aClass)
        {
            Fleet aFleet = Utility.mFleetList.FindFleetAtLoc(mX, mY, aSide, false);
            if (aFleet != null)
            {
                logger.Debug(CLASS_NAME + ".AddShipsToFleet: Add " + aNumShips + " to FleetID=" + aFleet.FleetID);
                aFleet.AddShips(aNumShips, aClass);
                return aFleet;
            }
            
            Scenario curScen = Utility.mScenarioList.GetCurScenario();
            int newFleetId = Utility.GetNextId();
            if (newFleetId < 0)
            {
                logger.Error(CLASS_NAME + ".AddShipsToFleet: Can't find next FleetID");
                return null;
            }

            int newGroupId = Utility.GetNextId();
            if (newGroupId < 0)
            {
                logger.Error(CLASS_NAME + ".AddShipsToFleet: Can't find next GroupID");
                return null;
            }
            logger.Debug("AddShipsToFleet: Got newFleetId=" + newFleetId + ", newGroupId=" + newGroupId);
            List<Squadron> nList = new List<Squadron>();
            Squadron aGroup = new Squadron(aNumShips, aClass, aSide, newGroupId, -1, 100, 29);   // 29 should be retreat
            nList.Add(aGroup);
            aFleet = new Fleet(new Vector2(mX, mY), new Vector2(mX, mY),
                                newFleetId, aSide, "Fleet #" + newFleetId, nList, false, Fleet.Facing.R, true);
            
            logger.Info(CLASS_NAME + ".AddShipsToFleet: Adding fleet: " + aFleet.HelpString());
            Utility.mFleetList.AddItem(aFleet);
            return aFleet;
        }

        /// <summary>
        /// Records an alliance as an explorer once; repeated calls with the same number leave the
        /// list unchanged.
        /// </summary>
        public void AddExplored(int aAllId)
        {
            if (!mExploredBy.Contains(aAllId))
                mExploredBy.Add(aAllId);
        }

        /// <summary>
        /// Walks the messages from the last entry back and returns the text after the underscore of
        /// the newest one whose prefix equals the side's name. Returns null when the list is null
        /// or empty, or when no entry matches.
        /// </summary>
        internal string GetLastMessage(Player.SideColor sideColor)
        {
            if (mMessages == null || mMessages.Count < 1)
                return null;

            for (int loop = mMessages.Count - 1; loop >= 0 ; loop--)
            {
                string[] flds = mMessages[loop].Split('_');
                if (flds[0] == sideColor.ToString())
                    return flds[1];
            }
            return null;
        }
    }
}
