/*
 * Holds an ordered list of Scenario items and an index that marks the current one, where -1 means
 * none is selected. Callers add, remove, look up by position or by title, and fetch the current
 * item; out-of-range positions give null or false rather than throwing. The whole object can be
 * deep-copied through Set, turned into indented UTF-8 XML and read back, and written to NLog at a
 * chosen depth. Neither adding nor removing items changes the current index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace MidaRo.DelusReach
{
    [Serializable]
    public class ScenarioList
    {
        #region Class variables
        /// <summary>
        /// Holds the full type name, MidaRo.DelusReach.ScenarioList.
        /// </summary>
        public static string CLASS_NAME = typeof(ScenarioList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Attributes
        private List<Scenario> mTheList;
        /// <summary>
        /// Selected position in mTheList; -1 after Reset.
        /// </summary>
        private int mCurIdx;
        #endregion

        #region Properties
        public List<Scenario> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }
        #endregion

        #region Main methods
        public ScenarioList()
        {
            Reset();
        }

        /// <summary>
        /// A null aList throws NullReferenceException inside Set.
        /// </summary>
        public ScenarioList(ScenarioList aList)
        {
            Set(aList);
        }

        public void Reset()
        {
            mTheList = new List<Scenario>();
            mCurIdx = -1;
        }

        /// <summary>
        /// Replaces this list with a new one holding a new Scenario built from each item in the
        /// source, so the two lists share no list object.
        /// </summary>
        public void Set(ScenarioList from)
        {
            #region Deep copy
            mTheList = new List<Scenario>();
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new Scenario(from.mTheList[i]));
            }
            #endregion

            // The index is copied as is and is not checked against the new count.
            mCurIdx = from.mCurIdx;
        }
        #endregion

        #region Other methods
        public void AddItem(Scenario item)
        {
            mTheList.Add(item);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public Scenario GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Leaves mCurIdx as it is, so it may then name a different item or point past the end,
        /// which makes GetCurScenario return null.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Returns the position of the first item whose title matches by ordinal, case-sensitive
        /// string equality, or -1 if there is none; GetTitle does the same search but returns the
        /// item.
        /// </summary>
        public int FindTitle(string aTitle)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                Scenario s = mTheList[i];
                if (s.Parameters.Title == aTitle)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Produces one header line, one line per item prefixed "[i]:", and a closing line, with
        /// CRLF separators.
        /// </summary>
        public override string ToString()
        {
            string s = "ScenarioList item: CurIdx=" + mCurIdx +
                ", count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                s += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            s += "End of ScenarioList";
            return s;
        }

        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader,
            IdLibrary.LogDocDepth aDepth)
        {
            string sLine = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, sLine);
        }

        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader,
            IdLibrary.LogDocDepth aDepth)
        {
            // When the level is not enabled, the empty string is all that reaches logger.Log from
            // Logit.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            // MINIMUM gives only the one-line summary without listing items.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " ScenarioList. CurIdx=" + mCurIdx + ", " +
                    "item count=" + mTheList.Count + ":");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " ScenarioList. CurIdx=" + mCurIdx + ", " +
                "item count=" + mTheList.Count + " (" + aDepth + "):");
            // Each item is logged one depth lower and indented four more spaces: MAX stays MAX,
            // FULL becomes MODERATE and MODERATE becomes MINIMUM. For example, FULL with two items
            // gives a header, lines for "[0]:" and "[1]:" at MODERATE, then the end line; any
            // other depth prints "unknown" per item.
            for (int i = 0; i < mTheList.Count; i++)
            {
                string s;
                switch(aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        s = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                            "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        s = "unknown";
                        break;
                }
                sb.AppendLine(s);
            }
            sb.Append(aIndent + "    End of ScenarioList");
            return sb.ToString();
        }

        #region XML Serializing
        /// <summary>
        /// XmlSerializer writes the public read/write properties TheList and CurIdx and needs the
        /// parameterless constructor above.
        /// </summary>
        public string ToXML()
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                XmlSerializer serializer = new XmlSerializer(typeof(ScenarioList));
                XmlTextWriter xmlWriter = new XmlTextWriter(memStream,
                    new System.Text.UTF8Encoding(false));
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.Indentation = 2;
                serializer.Serialize(xmlWriter, this);

                // BaseStream is the same memStream passed to the writer, so this reads back the
                // bytes just written.
                memStream = (MemoryStream)xmlWriter.BaseStream;
                string xmlResult = UTF8ByteArrayToString(memStream.ToArray());
                return xmlResult;
            }
            catch(Exception e)
            {
                // Any failure is logged, then wrapped and thrown again.
                logger.Error("ScenarioList.ToXML: Exception '" + e + "'");
                throw new Exception("GunList_ToXML", e);
            }
        }

        static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Builds and returns a new ScenarioList and leaves this instance unchanged; null or empty
        /// input returns null.
        /// </summary>
        public ScenarioList FromXML(string xml)
        {
            ScenarioList reg = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer deserializer =
                        new XmlSerializer(typeof(ScenarioList));
                    TextReader textReader = new StringReader(xml);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // A DTD in the input raises an XmlException, which is wrapped and rethrown
                    // below, and with no resolver no external resources are fetched.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    XmlReader xmlReader = XmlReader.Create(textReader, settings);
                    reg = (ScenarioList)deserializer.Deserialize(xmlReader);
                }
                catch(Exception e)
                {
                    logger.Error("ScenarioList.FromXML: Got exception '" + e + "'");
                    throw new Exception("ScenarioList.FromXML", e);
                }
            }
            return reg;
        }
        #endregion

        public Scenario GetTitle(string aTitle)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                Scenario s = mTheList[i];
                if (s.Parameters.Title == aTitle)
                {
                    return s;
                }
            }
            return null;
        }

        public Scenario GetCurScenario()
        {
            // Returns null both when nothing is selected (-1) and when the index has gone past the
            // end after a removal.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[mCurIdx];
        }
        #endregion
    }
}
