/*
 * Holds one technology definition (a tech type, a level and a cost) and turns it to and from XML
 * text and files. The constructors, Reset and both Set overloads are the only routes that fill all
 * three fields at once. WriteFile serializes through ToXML, and ReadFile parses through FromXML
 * and then copies the parsed values into the existing instance. AdjustedTechCost derives a
 * discounted cost from an outside research lookup. Tester runs these paths in order: construct,
 * log, write, read back.
 */
namespace MidaRo.DelusReach
{
    using NLog;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    public class TechDefItem
    {
        public static string CLASS_NAME = typeof(TechDefItem).ToString();
        /// <summary>
        /// Reset uses -1 for cost and level, so a negative value marks an item that has never been
        /// set.
        /// </summary>
        private int mCost;
        private int mLevel;
        private TechType mTechType;
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public TechDefItem()
        {
            // Without this call the type would default to ATK, because ATK is the enum's zero
            // member. Reset sets INVALID instead.
            this.Reset();
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public TechDefItem(TechType aTechType, int aLevel, int aCost)
        {
            this.Set(aTechType, aLevel, aCost);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public TechDefItem(TechDefItem aItem)
        {
            // A null aItem throws NullReferenceException inside Set.
            this.Set(aItem);
        }

        /// <summary>
        /// Charges full cost unless the lookup reports this tech as researched at a level above
        /// ti's current level. For example, with mCost 100, levelOut 5 and ti at 2, the gap of 3
        /// exceeds 2 and the result is 40. With ti at 3 the result is 70. The int cast truncates,
        /// so a cost of 5 at 0.7 gives 3. ti is only read when the lookup returns true.
        /// </summary>
        public int AdjustedTechCost(TechnologyItem ti)
        {
            int levelOut;
            bool isResearched = Utility.mAllList.IsTechResearched(this, out levelOut);
            if (!(isResearched && (ti.CurLevelValue < levelOut)))
            {
                return this.mCost;
            }
            if (((levelOut - ti.CurLevelValue) > 2))
            {
                return (int) (0.4 * this.mCost);
            }
            return (int) (0.7 * this.mCost);
        }

        /// <summary>
        /// Returns false at the first failing phase. On success it leaves testTechDef.xml in the
        /// current working directory.
        /// </summary>
        public static bool Tester()
        {
            string fileName = "testTechDef.xml";
            logger.Info(string.Empty);
            logger.Info("Tester:1:");
            TechDefItem fi;
            TechDefItem fi2;
            TechDefItem fi3;
            try
            {
                fi = new TechDefItem();
                fi2 = BuildSample(1);
                fi3 = new TechDefItem(fi2);
                fi3.TechTypeValue = TechType.ATK;
            }
            catch (Exception e)
            {
                logger.Error("Tester: Constructor test got ex: " + e);
                return false;
            }
            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info(string.Empty);
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.MAX);
                fi3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.MINIMUM);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Logit test got ex: " + e);
                return false;
            }
            try
            {
                logger.Info(string.Empty);
                if (!fi2.WriteFile(fileName))
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                // fi starts in the Reset state, so logging it after the read shows whether fi2's
                // values came back from the file.
                bool result = fi.ReadFile(fileName);
                if (!result)
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                fi.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Read/Write test got ex: " + e);
                return false;
            }
            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /// <summary>
        /// Uses no instance state and returns null for null or empty input. Any input containing a
        /// DTD makes the reader throw, and no external resources are resolved. Every failure is
        /// logged and rethrown wrapped in a plain Exception.
        /// </summary>
        public TechDefItem FromXML(string xml)
        {
            TechDefItem ret = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(TechDefItem));
                    TextReader tr = new StringReader(xml);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xr = XmlReader.Create(tr, settings))
                    {
                        ret = (TechDefItem) xs.Deserialize(xr);
                    }
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return ret;
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string res = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, res);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Returns an empty string when aLevel is below the logger's threshold. Logit still
            // passes that string to logger.Log, which filters it by the same level.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            // MINIMUM gives one line with no trailing newline. Every other depth gives three
            // lines, each ending in a newline.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
            }
            else
            {
                sb.AppendLine(aIndent + aHeader + " TechDefItem (" + aDepth + "):");
                sb.AppendLine(aIndent + "    mTechType=" + this.mTechType + ", mLevel=" + this.mLevel +
                              ", mCost="+this.mCost);
                sb.AppendLine(aIndent + "    End of TechDefItem");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets the sentinel state used by the default constructor: INVALID, -1, -1.
        /// </summary>
        public void Reset()
        {
            this.mTechType = TechType.INVALID;
            this.mLevel = -1;
            this.mCost = -1;
        }

        public void Set(TechType aTechType, int aLevel, int aCost)
        {
            this.mTechType = aTechType;
            this.mLevel = aLevel;
            this.mCost = aCost;
        }

        /// <summary>
        /// Copies the values field by field, so later changes to aFrom do not affect this item. A
        /// null aFrom throws.
        /// </summary>
        public void Set(TechDefItem aFrom)
        {
            this.mTechType = aFrom.mTechType;
            this.mLevel = aFrom.mLevel;
            this.mCost = aFrom.mCost;
        }

        /// <summary>
        /// Maps 1, 2 and 3 to ATK, DEF and MOVE, with level and cost both equal to aValue. Any
        /// other value gives INVALID, -1, -1.
        /// </summary>
        public static TechDefItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");
            TechType techType;
            int level;
            int cost;
            if (aValue == 1)
            {
                techType = TechType.ATK;
                level = 1;
                cost = 1;
            }
            else if (aValue == 2)
            {
                techType = TechType.DEF;
                level = 2;
                cost = 2;
            }
            else if (aValue == 3)
            {
                techType = TechType.MOVE;
                level = 3;
                cost = 3;
            }
            else
            {
                return new TechDefItem(TechType.INVALID, -1, -1);
            }
            return new TechDefItem(techType, level, cost);
        }

        /// <summary>
        /// Changes only the tech type and always returns true.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mTechType = " + TechType.TERRAFORM);
            this.mTechType = TechType.TERRAFORM;
            return true;
        }

        /// <summary>
        /// XmlSerializer writes only public read/write members, so the output holds CostValue,
        /// LevelValue and TechTypeValue. The private fields and the static CLASS_NAME are left out.
        /// Any failure is logged and rethrown wrapped.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(TechDefItem));
                using (StringWriter sw = new IdLibrary.Utf8StringWriter())
                {
                    xs.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }

        public static string ToStringP(TechDefItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }

        public override string ToString()
        {
            return "mTechType=" + this.mTechType + ", mLevel=" + this.mLevel + ", mCost=" + this.mCost;
        }

        /// <summary>
        /// Overwrites any existing file. Failures are logged at Info level and reported only
        /// through the false return.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter fs = new StreamWriter(fileName);
                fs.Write(this.ToXML());
                fs.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The item changes only after a successful parse. An empty file makes FromXML return null,
        /// Set(null) then throws, and the method returns false with the fields untouched.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                TechDefItem updated = this.FromXML(xml);
                this.Set(updated);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        // Properties
        public int CostValue
        {
            get { return this.mCost; }
            set { this.mCost = value; }
        }

        public int LevelValue
        {
            get { return this.mLevel; }
            set { this.mLevel = value; }
        }

        /// <summary>
        /// These three properties are the members XmlSerializer reads and writes, so renaming one
        /// changes the XML element names that existing files must match.
        /// </summary>
        public TechType TechTypeValue
        {
            get { return this.mTechType; }
            set { this.mTechType = value; }
        }

        /// <summary>
        /// Possible tech types.
        /// </summary>
        public enum TechType
        {
            /// <summary>
            /// ATK has value 0, making it default(TechType). INVALID is therefore set explicitly
            /// wherever an unset type is meant.
            /// </summary>
            ATK,
            DEF,
            MOVE,
            TERRAFORM,
            INVALID
        }
    }
}
