using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// Ship classes for all sides are kept in one list, and each entry is identified by ShipClass
    /// name together with Side. XmlSerializer writes the public TheList and CurIdx properties and
    /// rebuilds the object through the parameterless constructor.
    /// </summary>
    [Serializable]
    public class ShipClassList
    {
        /// <summary>
        /// ClassName for logging
        /// </summary>
        public static String CLASS_NAME = typeof(ShipClassList).ToString();

        /// <summary>
        /// Current logger
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Max classes that can be defined. Each class defines the stats for a 
        /// type of starship to build
        /// </summary>
        public const int MAX_CLASSES = 6;

        /// <summary>
        /// List of ship classes
        /// </summary>
        List<ShipClassItem> mTheList;

        /// <summary>
        /// TheList accessor
        /// </summary>
        public List<ShipClassItem> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Current index
        /// </summary>
        int mCurIdx;

        /// <summary>
        /// CurIdx accessor
        /// </summary>
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ShipClassList()
        {
            // Starts with an empty list and CurIdx -1.
            Reset();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="aList">List to copy</param>
        public ShipClassList(ShipClassList aList)
        {
            // Set assigns every field, so no Reset is needed first.
            Set(aList);
        }

        /// <summary>
        /// Reset the list
        /// </summary>
        public void Reset()
        {
            mTheList = new List<ShipClassItem>();
            mCurIdx = -1;
        }

        /// <summary>
        /// Set the value
        /// </summary>
        /// <param name="from">the src value</param>
        public void Set(ShipClassList from)
        {
            // Items are rebuilt through the ShipClassItem copy constructor into a new list, so
            // adding or removing entries here leaves from's list untouched. A null from throws
            // before any field changes, and ReadFile relies on that.
            mCurIdx = from.mCurIdx;
            mTheList = new List<ShipClassItem>();
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new ShipClassItem(from.mTheList[i]));
            }
        }

        /// <summary>
        /// Add an item
        /// </summary>
        /// <param name="item">the item to add</param>
        public void AddItem(ShipClassItem item)
        {
            mTheList.Add(item);
        }

        /// <summary>
        /// Get count of items in list
        /// </summary>
        /// <returns>count of items</returns>
        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Get the item at idx
        /// </summary>
        /// <param name="idx">index of item</param>
        /// <returns>the item or null</returns>
        public ShipClassItem GetItem(int idx)
        {
            // An index below 0 or at or past Count yields null.
            if (idx >= 0 && idx < mTheList.Count)
            {
                return mTheList[idx];
            }
            return null;
        }

        /// <summary>
        /// Remove the item
        /// </summary>
        /// <param name="aIdx">index of item to remove</param>
        /// <returns>success</returns>
        public bool RemoveAt(int aIdx)
        {
            // Out-of-range indexes, including -1 from FindClass, give false instead of throwing.
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Find class index
        /// </summary>
        /// <param name="aSide"></param>
        /// <param name="aClass">Ship class name</param>
        /// <returns>index of class, or -1 if not found</returns>
        public int FindClass(Player.SideColor aSide, String aClass)
        {
            // Both name and side must match, and the first such entry wins. The name comparison is
            // ordinal and case-sensitive.
            for (int i = 0; i < mTheList.Count; i++)
            {
                ShipClassItem shipClassItem = mTheList[i];
                if ((shipClassItem.ShipClass == aClass) && 
                    (shipClassItem.Side == aSide))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Get Attack Strength of named ship class
        /// </summary>
        /// <param name="aSide">side</param>
        /// <param name="aClass">Ship Class name</param>
        /// <returns>Attack Strength of named ship class</returns>
        public int FindAttack(Player.SideColor aSide, String aClass)
        {
            int idx = FindClass(aSide, aClass);
            // An unknown class for that side falls back to a fixed default rather than an error,
            // so callers always get a usable number.
            if (idx < 0)
            {
                return 5;
            }
            return mTheList[idx].Attack;
        }

        /// <summary>
        /// Get Defensive Strength of named ship class
        /// </summary>
        /// <param name="aSide">side</param>
        /// <param name="aClass">Ship Class name</param>
        /// <returns>Defensive Strength of named ship class</returns>
        public int FindDefense(Player.SideColor aSide, String aClass)
        {
            int idx = FindClass(aSide, aClass);
            // Same fallback as FindAttack; the default is 5.
            if (idx < 0)
            {
                return 5;
            }
            return mTheList[idx].Defense;
        }

        /// <summary>
        /// Get starting hp of named ship class
        /// </summary>
        /// <param name="aSide">side</param>
        /// <param name="aClass">Ship Class name</param>
        /// <returns>starting hp of named ship class</returns>
        public int FindMaxHp(Player.SideColor aSide, String aClass)
        {
            int idx = FindClass(aSide, aClass);
            // Same fallback as FindAttack; here the default is 100.
            if (idx < 0)
            {
                return 100;
            }
            return mTheList[idx].MaxHp;
        }

        /// <summary>
        /// Get starting torpedo counts of named ship class
        /// </summary>
        /// <param name="aSide">side</param>
        /// <param name="aClass">Ship Class name</param>
        /// <returns>torpedo count of named ship class</returns>
        public int FindMaxTorp(Player.SideColor aSide, String aClass)
        {
            int idx = FindClass(aSide, aClass);
            // Same fallback as FindAttack; here the default is 29.
            if (idx < 0)
            {
                return 29;
            }
            return mTheList[idx].MaxTorp;
        }

        /// <summary>
        /// Convert object to string
        /// </summary>
        /// <returns>string describing the list</returns>
        public override String ToString()
        {
            String ret = "ShipClassList item count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                ret += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            ret += "End of ShipClassList";

            return ret;
        }

        /// <summary>
        /// Write this object to log file, if level permits
        /// </summary>
        /// <param name="aLevel">Log level</param>
        /// <param name="aIndent">indent to use</param>
        /// <param name="aHeader">Header to apply</param>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            String returningString = LogitDetailToString(
                aLevel, aIndent, aHeader, aDepth);

            logger.Log(aLevel, returningString);
        }

        /// <summary>
        /// Write this object to log file, if level permits
        /// </summary>
        /// <param name="aLevel">Log level</param>
        /// <param name="aIndent">indent to use</param>
        /// <param name="aHeader">Header to apply</param>
        /// <returns>resulting string</returns>
        public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When the logger would drop this level, the string is never built and an empty one is
            // returned.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            // MINIMUM prints only the header with CurIdx and the count, without the items.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " ShipClassList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }

            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " ShipClassList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int i = 0; i < mTheList.Count; i++)
            {
                String resultString;
                // Each nesting level drops one step of detail. MAX stays MAX, FULL becomes
                // MODERATE for the items, and MODERATE becomes MINIMUM. Any other depth that
                // reaches here prints "unknown" for each item.
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        resultString = mTheList[i].LogitDetailToString( aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        resultString = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        resultString = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default: 
                        resultString = "unknown"; 
                        break;
                }
                sb.AppendLine(resultString);
            }
            sb.Append(aIndent + "    End of ShipClassList");

            return sb.ToString();
        }

        /// <summary>
        /// Convert this object to XML string
        /// </summary>
        /// <returns>string with XML</returns>
        public String ToXML()
        {
            try
            {
                MemoryStream stream1 = new MemoryStream();
                XmlSerializer serializer = new XmlSerializer(typeof(ShipClassList));
                // An encoding without a byte order mark keeps the string readable by FromXML.
                XmlTextWriter writer = new XmlTextWriter(stream1, new UTF8Encoding(false));
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                serializer.Serialize(writer, this);
                stream1 = (MemoryStream)writer.BaseStream;
                String res = UTF8ByteArrayToString(stream1.ToArray());
                return res;
            }
            catch (Exception e)
            {
                // The failure is logged, then rethrown wrapped with the method name, and the
                // original exception is kept as InnerException.
                logger.Error(CLASS_NAME + ".ToXML: Exception '" + e + "'");
                throw new Exception(CLASS_NAME + ".ToXML", e);
            }
        }

        /// <summary>
        /// Convert a byte array to string
        /// </summary>
        /// <param name="characters">byte array</param>
        /// <returns>string result</returns>
        static String UTF8ByteArrayToString(Byte[] characters)
        {
            // GetString does not strip a leading byte order mark; ToXML writes none.
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Build object from XML string
        /// </summary>
        /// <param name="xml">serialized version of XmlFile object</param>
        /// <returns>actual object</returns>
        public ShipClassList FromXML(String xml)
        {
            ShipClassList deserializedInstance1 = null;
            // Null or empty input yields null rather than an exception. ReadFile passes that null
            // to Set, which throws, so an empty file makes ReadFile return false.
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    // The result is a new instance, and this object is not changed.
                    XmlSerializer deserializer = new XmlSerializer(typeof(ShipClassList));
                    deserializedInstance1 = (ShipClassList)deserializer.Deserialize(new StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error(CLASS_NAME + ".FromXML: Got exception '" + e + "'");
                    throw new Exception(CLASS_NAME + ".FromXML", e);
                }
            }
            return deserializedInstance1;
        }

        /// <summary>
        /// Write the object to a file
        /// </summary>
        /// <param name="fileName">the file name</param>
        public bool WriteFile(String fileName)
        {
            //open the file for writing. If it doesn't exist, create a new one; if it does, write over it.
            try
            {
                // A relative fileName resolves against the process working directory.
                StreamWriter writer = new StreamWriter(fileName);
                String fileContents = ToXML();
                writer.Write(fileContents);
                writer.Close();
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
                // Any failure, including one thrown from ToXML, is logged and reported as false;
                // nothing is thrown to the caller.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Build the object from a file
        /// </summary>
        /// <param name="fileName">the file name</param>
        public bool ReadFile(String fileName)
        {
            //open the file for reading.
            try
            {
                StreamReader reader = new StreamReader(fileName);
                String fileContents = reader.ReadToEnd();
                reader.Close();
                // Set is reached only after the whole file is read and parsed, so on any failure
                // this list keeps its previous contents.
                Set(FromXML(fileContents));
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Self-check run inside the game. It needs Utility.mTextureList loaded, writes
        /// shipclasslist.xml to the working directory, and returns false at the first failed step.
        /// </summary>
        public static bool Tester()
        {
            ShipClassItem fsi1 = new ShipClassItem();
            logger.Info(CLASS_NAME + ".Tester:2: empty ui1='" + fsi1.ToString() + "'");

            ShipClassItem tempShipClassItem1 = new ShipClassItem(
                "Starship", Player.SideColor.BLUE,
                Utility.mTextureList.GetTexture2D("PlayerABack"),
                Utility.mTextureList.GetTexture2D("PlayerAForw"), 5, 6, 7, 100, 29, 10);
            tempShipClassItem1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3: gi2:", IdLibrary.LogDocDepth.MODERATE);

            fsi1 = new ShipClassItem(tempShipClassItem1);
            fsi1.Attack = 12;
            fsi1.ShipClass = "ShipClassItem 1";
            fsi1.Side = Player.SideColor.WHITE;
            fsi1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3.5: gi1:", IdLibrary.LogDocDepth.MODERATE);

            ShipClassItem fsi3 = new ShipClassItem(
                "Starship 3", Player.SideColor.RED,
                Utility.mTextureList.GetTexture2D("PlayerForw"),
                Utility.mTextureList.GetTexture2D("PlayerAForw"), 2, 3, 3, 100, 29, 10);
            fsi3.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3.7: ui3:", IdLibrary.LogDocDepth.MODERATE);

            ShipClassList fl1 = new ShipClassList();
            fl1.AddItem(fsi1);

            fl1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:4: 1 item list:", IdLibrary.LogDocDepth.MODERATE);
            // fl2 starts as a copy of fl1 with 1 item and grows to 3, while fl1 stays at 1.
            ShipClassList fl2 = new ShipClassList(fl1);
            fl2.AddItem(tempShipClassItem1);
            fl2.AddItem(fsi3);
            logger.Info(CLASS_NAME + ".Tester:4.5: 3 item list='" + fl2.ToString());

            int idx = fl2.FindClass(Player.SideColor.RED, "Starship 3");
            if (idx < 0)
            {
                logger.Error(CLASS_NAME + ".Tester: FindClass(Starship 3) failed, returning false");
                return false;
            }

            // No BLUE class is named 10, so the expected result is -1.
            int idx2 = fl2.FindClass(Player.SideColor.BLUE, "10");
            if (idx2 >= 0)
            {
                logger.Error(CLASS_NAME + ".Tester: FindClass(10) succeeded, returning false");
                return false;
            }

            // Removing Starship 3 at index 2 leaves 2 items, and after ReadFile fl1 should hold
            // those 2 in place of its single item.
            if (!fl2.RemoveAt(idx))
            {
                logger.Error(CLASS_NAME + ".Tester: gl2.RemoveAt(" + idx + ") failed, returning false");
                return false;
            }

            fl2.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:5: After remove, gl2:", IdLibrary.LogDocDepth.MODERATE);

            if (!fl2.WriteFile("shipclasslist.xml"))
            {
                logger.Error(CLASS_NAME + ".Tester: gl2.WriteFile(shipclasslist.xml) failed, returning false");
                return false;
            }

            if (!fl1.ReadFile("shipclasslist.xml"))
            {
                logger.Error(CLASS_NAME + ".Tester: gl1.ReadFile(shipclasslist.xml) failed, returning false");
                return false;
            }

            fl1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:6: After ReadFile, gl1:", IdLibrary.LogDocDepth.MODERATE);

            return true;
        }

        /// <summary>
        /// List of ship class names
        /// </summary>
        static String[] ClassNames = {
                "Archon",
                "Avalon",
                "Avalanche",
                "Ankara",
                "Albacore",
                "Brandon",
                "Boca",
                "Brandeis",
                "Beholder",
                "Carnivore",
                "Charleston",
                "Chevron",
                "Cordon",
                "Constellation",
                "Decker",
                "Demi",
                "Delus",
                "Doppler",
                "Duster",
                "Elfin",
                "Easton",
                "Eagle",
                "Edic",
                "Eonic",
                "Eustice",
                "Frost",
                "Fingel",
                "Farragut",
                "Fin",
                "Ghost",
                "Gargoyle",
                "George",
                "Ginsel",
                "Harpy",
                "Hellman",
                "Hardcore",
                "Hevvy",
                "Hotter",
                "Hunter",
                "Imp",
                "Ingora",
                "Innocuous",
                "Indian",
                "Inferno",
                "Isotope",
                "Ithica",
                "Jackson",
                "Jester",
                "Justinian",
                "Jorge",
                "Kate",
                "Kestrel",
                "Killer",
                "Knight",
                "Kite",
                "Knave",
                "Larsen",
                "Leopard",
                "Losse",
                "Lynx",
                "Lubock",
                "Lunar",
                "Manston",
                "Mystic",
                "Menace",
                "Modal",
                "National",
                "Nevada",
                "Nile",
                "Norman",
                "Opium",
                "Onus",
                "Oath",
                "Oscelot",
                "Panther",
                "Peeling",
                "Puma",
                "Pinnacle",
                "Posterity",
                "Pristine",
                "Queen",
                "Quorum",
                "Quentin",
                "Qwerty",
                "Raiden",
                "Recital",
                "Reckoner",
                "Robin",
                "Rubix",
                "Seahawk",
                "Stalwart",
                "Seagull",
                "Sardonyx",
                "Sherman",
                "Solvent",
                "Tabernacle",
                "Teller",
                "Taskmaster",
                "Tiger",
                "Twilight",
                "Trent",
                "Udet",
                "Ullar",
                "Umber",
                "Umpirage",
                "Vampire",
                "Visionary",
                "Villain",
                "Vindictive",
                "Wright",
                "Warthog",
                "Warlock",
                "Wing",
                "Xenon",
                "Xavier",
                "Xanthate",
                "Xerox",
                "Yamato",
                "Yeoman",
                "Yakitori",
                "Yardarm",
                "Yonker",
                "Zenith",
                "Zaibatsu",
                "Zeolitic",
                "Zeppelin"
            };

        /// <summary>
        /// Generate a unique and not currently in use class name
        /// </summary>
        /// <returns>class name</returns>
        public String UniqueClassName()
        {
            // Up to 100 random draws with replacement; a drawn name already in use is simply
            // retried.
            for (int i = 0; i < 100; i++)
            {
                String generatedString = ClassNames[Utility.random.Next(ClassNames.Length)];
                // Uniqueness is checked against the shared Utility.mClassList, not this instance,
                // and ignores side, so a name held by either side is rejected. With no shared
                // list, or an empty one, the first draw is taken.
                if ((Utility.mClassList == null) || (Utility.mClassList.GetCount() < 1))
                {
                    return generatedString;
                }
                if (!Utility.mClassList.ContainsClassName(generatedString))
                {
                    return generatedString;
                }
            }
            // Fallback after 100 misses. This value is not checked against the list, so it can
            // repeat.
            return "Unknown";
        }

        /// <summary>
        /// Set derived members after restoring from XML
        /// </summary>
        /// <param name="aAtkStrip">Attack strip</param>
        /// <param name="aAtkSheet">Attack spritesheet</param>
        /// <param name="aDefStrip">Defense strip</param>
        /// <param name="aDefSheet">Defense spritesheet</param>
        /// <param name="aMovStrip">Movement strip</param>
        /// <param name="aMovSheet">Movement spritesheet</param>
        internal void SetDerived(Texture2D aAtkStrip, SpriteSheetList aAtkSheet,
            Texture2D aDefStrip, SpriteSheetList aDefSheet,
            Texture2D aMovStrip, SpriteSheetList aMovSheet)
        {
            int i;
            // Each item's starting image is a 90x90 area taken from the transparent texture.
            Rectangle r = new Rectangle(0, 0, 90, 90);

            for (i = 0; i < mTheList.Count; i++)
            {
                // A fresh CopyTexture2D call for each item, unlike the two-argument overload.
                Texture2D origImg = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D("transparent"), r);
                mTheList[i].SetDerived(origImg, aAtkStrip, aAtkSheet, aDefStrip, aDefSheet, aMovStrip, aMovSheet);
            }
        }

        /// <summary>
        /// Set derived members after restoring from XML
        /// </summary>
        /// <param name="aFleetStrip">Attack strip</param>
        /// <param name="aFleetSheet">Attack spritesheet</param>
        internal void SetDerived(Texture2D aFleetStrip, SpriteSheetList aFleetSheet)
        {
            int i;
            Rectangle r = new Rectangle(0, 0, 90, 90);

            // CopyTexture2D is called once here, so every item receives this same Texture2D
            // reference.
            Texture2D origImg = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D("transparent"), r);

            for (i = 0; i < mTheList.Count; i++)
            {
                mTheList[i].SetDerived(origImg, aFleetStrip, aFleetSheet);
            }
        }

        /// <summary>
        /// Checks if ship class list contains class name
        /// </summary>
        /// <param name="aValue">class name to test for</param>
        /// <returns>boolean result</returns>
        public bool ContainsClassName(string aValue)
        {
            // Matches the name on any side, ordinal and case-sensitive.
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].ShipClass == aValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if ship class list contains class with same stats
        /// </summary>
        /// <param name="aProposedClass">proposed ship class container</param>
        /// <returns>boolean result</returns>
        internal bool SameStats(ShipClassItem aProposedClass, Player.SideColor aSide)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                ShipClassItem scItem = mTheList[i];
                // Only entries of aSide are compared; aProposedClass.Side is ignored.
                if (scItem.Side == aSide)
                {
                    // A same-named class on this side counts as a duplicate even if its stats
                    // differ.
                    if (scItem.ShipClass == aProposedClass.ShipClass)
                    {
                        return true;
                    }
                    // Stat duplicates compare Attack, Defense and Movement only; MaxHp and MaxTorp
                    // are not considered.
                    if ((scItem.Attack == aProposedClass.Attack) &&
                        (scItem.Defense == aProposedClass.Defense) &&
                        (scItem.Movement == aProposedClass.Movement))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get the most powerful class in the list
        /// </summary>
        /// <returns>Pointer to the most powerful class, or null if none found</returns>
        public ShipClassItem GetMostPowerfulClass(Player.SideColor aSide, TechnologyList aTechList)
        {
            // Starting at 0 means a class with power 0 or less is never chosen, and ties keep the
            // earlier entry. Example: buildable powers 12, 18, 18 return the first 18. The result
            // is null when nothing on the side can be built.
            int maxPower = 0;
            int curPower = 0;
            ShipClassItem maxPowerClass = null;
            for (int i = 0; i < mTheList.Count; i++)
            {
                ShipClassItem scItem = mTheList[i];
                if ((scItem.Side == aSide) && scItem.CanBuild(aTechList)) // if we don't have the appropriate tech to build a particular class, we also have to skip it for most powerful logic
                {
                    curPower = scItem.GetPower();
                    if (curPower > maxPower)
                    {
                        maxPower = curPower;
                        maxPowerClass = scItem;
                    }
                }
            }
            return maxPowerClass;
        }

        /// <summary>
        /// Determines if we'd be at the max number of classes if we added one
        /// </summary>
        /// <returns>true if at the limit</returns>
        public bool AtMaxClasses(Player.SideColor aSide)
        {
            int sidesClassCount = 0;
            foreach (ShipClassItem scItem in mTheList)
            {
                if (scItem.Side == aSide)
                {
                    sidesClassCount++;
                }
            }
            // True when the side already has 6 or more classes. With 5 it is false, so one more
            // may still be added.
            if (sidesClassCount >= ShipClassList.MAX_CLASSES)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the weakest class in the list
        /// </summary>
        /// <returns>Pointer to the weakest class, or null if none found</returns>
        internal ShipClassItem GetWeakestClass(Player.SideColor aSide)
        {
            // Classes with power 9999 or more are never returned, and ties keep the first.
            // Example: powers 30, 20, 20 pick the first 20. The result is null when the side has
            // no classes.
            int minPower = 9999;
            ShipClassItem minPowerClass = null;
            foreach (ShipClassItem scItem in mTheList)
            {
                if (aSide == scItem.Side)
                {
                    if (scItem.GetPower() < minPower)
                    {
                        minPower = scItem.GetPower();
                        minPowerClass = scItem;
                    }
                }
            }
            return minPowerClass;
        }

        /// <summary>
        /// Copies a side of classes to another side (used if one side defaults to a random class generated for the other side)
        /// </summary>
        /// <param name="aFromSide">Source side</param>
        /// <param name="aToSide">Destination side</param>
        internal void CopyClasses(Player.SideColor aFromSide, Player.SideColor aToSide)
        {
            // first generate a copy list so we don't mess up the main list while reading it
            List<ShipClassItem> tempList = new List<ShipClassItem>();
            // Adding to mTheList inside this loop would make the enumerator throw
            // InvalidOperationException.
            foreach (ShipClassItem scItem in mTheList)
            {
                if (aFromSide == scItem.Side)
                {
                    // The five-argument constructor carries only name, attack, defense and
                    // movement; anything else comes from that constructor. The name is kept, so
                    // both sides end up with the same class name, told apart by Side.
                    ShipClassItem copyShipClassItem = new ShipClassItem(
                        scItem.ShipClass, aToSide, scItem.Attack,
                        scItem.Defense, scItem.Movement);
                    tempList.Add(copyShipClassItem);
                }
            }

            // now that the temp list is built, copy the temps into main list
            foreach (ShipClassItem scItem in tempList)
            {
                mTheList.Add(scItem);
            }
        }

    } // End of ShipClassList
} // End of namespace
