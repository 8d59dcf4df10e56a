/*
 * Two list classes keep ordered collections of technology entries: TechnologyList holds
 * TechnologyItem records with a current index and a current area, and TechDrawList holds
 * TechDrawItem screen entries with a current index plus drawing and checkbox-highlight logic. Set
 * and AddItem store new item objects built from their inputs, while the indexers and the list
 * property setters store the references they are given. Each class turns itself into XML through
 * XmlSerializer, writes that XML to a file, and on ReadFile parses it back and copies the result
 * into the existing instance through Set. Logging goes through LogitDetailToString, which prints
 * item detail one depth level below the list's own.
 */
namespace MidaRo.DelusReach
{
    #region using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using NLog;
    using MidaRo.ScXnaLib;

    #endregion using directives

    /// <summary>
    /// Serializable list of TechnologyItem records; the public parameterless constructor and the
    /// public read/write properties are what XmlSerializer uses in ToXML and FromXML, and a CurIdx
    /// of -1 with an area of INVALID is the state Reset leaves.
    /// </summary>
    [Serializable]
    public class TechnologyList
    {

        #region member variables

        public static string CLASS_NAME = typeof(TechnologyList).ToString();
        /// <summary>
        /// One NLog logger shared by all instances; LogitDetailToString checks its level before
        /// building any text.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reset and Set always put a fresh List here, so only the TheListValue setter can make
        /// this share a caller's list or become null.
        /// </summary>
        private List<TechnologyItem> mTheList;
        /// <summary>
        /// Index into mTheList of the current item, -1 for none; nothing here keeps it in range, so
        /// GetCurrentItem checks bounds on each call.
        /// </summary>
        private int mCurIdx;
        private TechDefItem.TechType mCurrentArea;

        #endregion member variables

        #region properties

        /// <summary>
        /// XmlSerializer reads and writes the items through this property; the setter keeps the
        /// given reference, unlike Set, so the caller's later changes to that List show up here.
        /// </summary>
        public List<TechnologyItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Stored and serialized as given with no range check, and RemoveAt does not adjust it.
        /// </summary>
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        public TechDefItem.TechType CurrentAreaValue
        {
            get { return mCurrentArea; }
            set { mCurrentArea = value; }
        }

        #endregion properties

        #region access methods

        /// <summary>
        /// Kept out of the XML. Reads out of range give null and writes out of range are dropped,
        /// so the indexer can replace an existing item but never grow the list; it returns and
        /// stores references, not new objects.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TechnologyItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value;
            }
        }

        #region Reset

        /// <summary>
        /// XmlSerializer needs this parameterless form and calls it in FromXML before filling the
        /// properties from the XML.
        /// </summary>
        public TechnologyList()
        {
            Reset();
        }

        public TechnologyList(List<TechnologyItem> aTheList, int aCurIdx, 
                              TechDefItem.TechType aCurrentArea)
        {
            Set(aTheList, aCurIdx, aCurrentArea);
        }

        public TechnologyList(TechnologyList aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Assigns a new List rather than clearing the old one, so a List obtained earlier from
        /// TheListValue keeps its items.
        /// </summary>
        public void Reset()
        {
            mTheList = new List<TechnologyItem>();
            mCurIdx = -1;
            mCurrentArea = TechDefItem.TechType.INVALID;
        }

        #endregion Reset

        #region Set

        /// <summary>
        /// Stores a new TechnologyItem built from each input element in a new List, so later adds
        /// or removes on aTheList do not change this list; a null aTheList throws
        /// NullReferenceException after mTheList has already been replaced by an empty list, with
        /// index and area left as they were.
        /// </summary>
        public void Set(List<TechnologyItem> aTheList, int aCurIdx,
                        TechDefItem.TechType aCurrentArea)
        {
            mTheList = new List<TechnologyItem>();
            foreach (TechnologyItem item in aTheList)
            {
                mTheList.Add(new TechnologyItem(item));
            }

            mCurIdx = aCurIdx;
            mCurrentArea = aCurrentArea;
        }

        /// <summary>
        /// Takes the other instance's private fields directly; a null aFrom throws
        /// NullReferenceException once mTheList is already empty, and ReadFile's catch turns that
        /// into a false result when FromXML returns null.
        /// </summary>
        public void Set(TechnologyList aFrom)
        {
            mTheList = new List<TechnologyItem>();
            foreach (TechnologyItem item in aFrom.mTheList)
            {
                mTheList.Add(new TechnologyItem(item));
            }
            mCurIdx = aFrom.mCurIdx;
            mCurrentArea = aFrom.mCurrentArea;
        }

        #endregion Set

        #region item Access Methods

        /// <summary>
        /// Appends a new TechnologyItem built from the argument, so the stored object is never the
        /// caller's instance; GetItem and the indexer later hand back this stored object.
        /// </summary>
        public void AddItem(TechnologyItem item)
        {
            TechnologyItem tempItem = new TechnologyItem(item);
            mTheList.Add(tempItem);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Same result as the indexer getter: null for any index outside 0..Count-1, which on an
        /// empty list means every index.
        /// </summary>
        public TechnologyItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Returns false instead of throwing for a bad index; later items shift down by one while
        /// mCurIdx keeps its number. Example: three items with CurIdx 2, RemoveAt(0) leaves two
        /// items and GetCurrentItem then returns null because 2 is not below 2.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Lets C#'s pattern-based foreach walk the items as object without the class declaring
        /// IEnumerable; changing mTheList during that walk makes the List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (object item in mTheList)
            {
                yield return item;
            }
        }

        #endregion item Access Methods

        #region Find & Get Methods

        /// <summary>
        /// Linear search from index 0 returning the first index whose TechTypeValue equals aValue,
        /// or -1; with duplicate types the lowest index wins.
        /// </summary>
        public int FindTechType(TechDefItem.TechType aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechnologyItem tempItem = mTheList[idx];
                if (tempItem.TechTypeValue == aValue) { return idx; }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match search as FindTechType but returns the stored item itself, or null when
        /// nothing matches.
        /// </summary>
        public TechnologyItem GetTechType(TechDefItem.TechType aValue)
        {
            foreach (TechnologyItem item in mTheList)
            {
                if (item.TechTypeValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// FindCurLevel, GetCurLevel, FindProgress and GetProgress repeat the same first-match
        /// search on the integer CurLevelValue and ProgressValue fields, returning -1 or null on no
        /// match.
        /// </summary>
        public int FindCurLevel(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechnologyItem tempItem = mTheList[idx];
                if (tempItem.CurLevelValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechnologyItem GetCurLevel(int aValue)
        {
            foreach (TechnologyItem item in mTheList)
            {
                if (item.CurLevelValue == aValue) { return item; }
            }
            return null;
        }

        public int FindProgress(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechnologyItem tempItem = mTheList[idx];
                if (tempItem.ProgressValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechnologyItem GetProgress(int aValue)
        {
            foreach (TechnologyItem item in mTheList)
            {
                if (item.ProgressValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Null when CurIdx is -1 or past the end. Example: BuildSample leaves three items with
        /// CurIdx 1, so this returns the second item.
        /// </summary>
        public TechnologyItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count) { return null; }
            return mTheList[mCurIdx];
        }

        #endregion Find & Get Methods

        #endregion access methods

        #region conversion methods

        /// <summary>
        /// Null-safe wrapper so callers can print a list reference that may be null.
        /// </summary>
        public static string ToStringP(TechnologyList aValue)
        {
            if (aValue == null) { return "null"; }
            return aValue.ToString();
        }

        /// <summary>
        /// Convert class data into a single line string.
        /// </summary>
        public override string ToString()
        {
            // Reports only the item count, not item contents; the null branch covers a null stored
            // through TheListValue.
            return "mTheList= " + ((mTheList == null) ? "null"
                                                : "(Cnt=" + mTheList.Count + ")") +
                ", mCurIdx=" + mCurIdx +
                ", CurrentArea=" + mCurrentArea.ToString();
        } // end of ToString()

        #endregion conversion methods

        #region logit methods

        /// <summary>
        /// Builds the full text first and logs it at the same level it was built for; when that
        /// level is outside the logger's range the text is empty.
        /// </summary>
        public void Logit(NLog.LogLevel aLevel, string aIndent,
                          string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string temp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, temp);
        }

        /// <summary>
        /// Log contents of a class instance.
        /// </summary>
        /// <param name="aLevel">The detailed level for the message.</param>
        /// <param name="aIndent">The indent level for TechnologyList.</param>
        /// <param name="aHeader">The header to log in front of the detail.</param>
        /// <param name="aDepth">How much detail is desired.</param>
        /// <returns>The detail of the TechnologyList.</returns>
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent,
                                          string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Returning before the loop avoids formatting every item when the message would be
            // dropped anyway.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder template = new StringBuilder();
            // MINIMUM yields one line with the list's own fields and no item lines.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM) // don't nest min detail
            {
                template.Append(aIndent + aHeader +
                                " TechnologyList. CurIdx=" + mCurIdx +
                                ", item count=" + mTheList.Count +
                                ", CurrentArea=" + mCurrentArea.ToString());
                return template.ToString();
            }

            // Starts the block on a fresh line so the multi-line detail doesn't run on after a log
            // prefix.
            template.AppendLine();
            template.AppendLine(aIndent + aHeader +
                                " TechnologyList. CurIdx=" + mCurIdx +
                                ", item count=" + mTheList.Count + " (" + aDepth + "), " +
                                "CurrentArea=" + mCurrentArea.ToString() + ":");
            // Each item line is indented four more spaces and headed with its index, and its depth
            // steps down one level: MAX stays MAX, FULL becomes MODERATE, MODERATE becomes
            // MINIMUM. Example: FULL with two items gives the header line, lines headed "[0]:" and
            // "[1]:" at MODERATE, then the closing line.
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                string temp = "";
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    // Only enum values other than MAX, FULL and MODERATE reach here, since MINIMUM
                    // returned above; each item line then reads "unknown".
                    default:
                        temp = "unknown";
                        break;
                }
                template.AppendLine(temp);
            }
            template.Append(aIndent + "    End of TechnologyList");
            return template.ToString();
        } // end of LogitDetailToString()

        #endregion logit methods

        #region File & XML Serialize Methods

        /// <summary>
        /// Serializes the public read/write properties; any failure is logged and rethrown wrapped
        /// in an Exception whose message is "ToXML", which WriteFile catches and turns into false.
        /// </summary>
        public string ToXML()
        {
            try
            {
                System.Xml.Serialization.XmlSerializer s =
                    new System.Xml.Serialization.XmlSerializer(
                                    typeof(TechnologyList));
                using (StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    s.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Does not touch this instance; it returns a new instance parsed from the text, null for
        /// null or empty input, and rethrows parse failures wrapped in an Exception whose message
        /// is "FromXML" after logging them.
        /// </summary>
        public TechnologyList FromXML(string xml)
        {
            TechnologyList temp = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TechnologyList));
                    temp = (TechnologyList)
                            serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return temp;
        }

        /// <summary>
        /// StreamWriter on a path creates the file or overwrites an existing one; every error is
        /// logged at Info and reported only as false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter f = new StreamWriter(fileName);
                f.Write(this.ToXML());
                f.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the whole file, parses it into a temporary instance and copies that into this one
        /// through Set, so code holding a reference to this instance sees the new contents. An
        /// empty file makes FromXML return null, Set then throws, and the method returns false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();

                TechnologyList temp = this.FromXML(xml);
                this.Set(temp);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        #endregion File & XML Serialize Methods

        #region tester methods

        /// <summary>
        /// Self-check that builds two lists, searches and removes, then writes and reads a file; it
        /// returns false at the first failing step, and the relative file name resolves against the
        /// current working directory.
        /// </summary>
        public static bool Tester()
        {
            TechnologyItem item;

            string fileName = "testTechnology.xml";
            TechnologyList list1, list2;
            int idx;
            bool retcode;

            try
            {
                logger.Info("");
                // list1 starts empty with CurIdx 2 and area ATK, then receives one sample item.
                list1 = new TechnologyList(new List<TechnologyItem>(),
                                       2, TechDefItem.TechType.ATK);
                item = TechnologyItem.BuildSample(1);
                list1.AddItem(item); // accepts deep copy
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 starts as a copy of list1's one item, index and area; two more additions
                // give it three items.
                list2 = new TechnologyList(list1);
                item = TechnologyItem.BuildSample(2);
                list2.AddItem(item);

                item = TechnologyItem.BuildSample(3);
                list2.AddItem(item);
                list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:", 
                            IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:", 
                            IdLibrary.LogDocDepth.MAX);
                // INVALID is expected to match nothing, so any hit counts as failure.
                idx = list2.FindTechType(TechDefItem.TechType.INVALID);
                if (idx >= 0)
                {
                    logger.Info("Tester: FindTechType(TechDefItem.TechType.INVALID)" +
                                " succeeded, returning false");
                    return false;
                }
                // Searching for the first item's own type must succeed and returns 0, since the
                // search stops at the lowest matching index; RemoveAt(0) then leaves two items.
                idx = list2.FindTechType(list2[0].TechTypeValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindTechType(list2[0].TechTypeValue) " +
                                "failed, returning false");
                    return false;
                }

                retcode = list2.RemoveAt(idx);
                if (!retcode)
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, " +
                                "returning false");
                    return false;
                }
                list2.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:", 
                            IdLibrary.LogDocDepth.MINIMUM);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            // Test file read/write
            try
            {
                // Round trip: list2 is written, then read into list1, which replaces list1's
                // single item with list2's two items while CurIdx 2 and ATK come back unchanged.
                retcode = list2.WriteFile(fileName);
                if (!retcode)
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName +
                                ") failed, returning false");
                    return false;
                }
                retcode = list1.ReadFile(fileName);
                if (!retcode)
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, " +
                                "returning false");
                    return false;
                }
                list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":", 
                            IdLibrary.LogDocDepth.MAX);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds three items: values 1, 2 and 3 pass through to TechnologyItem.BuildSample, and
        /// any other value uses -1 for all three; the list gets CurIdx 1 and area DEF.
        /// </summary>
        public static TechnologyList BuildSample(int aValue)
        {
            TechnologyItem item;
            TechnologyList sample = new TechnologyList(new List<TechnologyItem>(),
                                                  1, TechDefItem.TechType.DEF);
            if (aValue == 1
                || aValue == 2
                || aValue == 3)
            {
                item = TechnologyItem.BuildSample(aValue);
                sample.AddItem(item); // accepts deep copy

                item = TechnologyItem.BuildSample(aValue);
                sample.AddItem(item); // accepts deep copy

                item = TechnologyItem.BuildSample(aValue);
                sample.AddItem(item); // accepts deep copy
            }
            else 
            {
                item = TechnologyItem.BuildSample(-1);
                sample.AddItem(item); // accepts deep copy

                item = TechnologyItem.BuildSample(-1);
                sample.AddItem(item); // accepts deep copy

                item = TechnologyItem.BuildSample(-1);
                sample.AddItem(item); // accepts deep copy
            }

            return sample;
        }

        /// <summary>
        /// Stops at the first item whose UpdateSample returns false; items before it have already
        /// been updated and items after it are untouched.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (TechnologyItem item in mTheList)
            {
                if (!item.UpdateSample()) { return false; }
            }
            return true;
        }

        #endregion tester methods

    } // end of class TechnologyList

    /// <summary>
    /// Serializable list of TechDrawItem screen entries with a current index; copying, lookup,
    /// logging and XML follow the same rules as TechnologyList, and it adds per-item drawing, mouse
    /// hit-testing and checkbox highlighting.
    /// </summary>
    [Serializable]
    public class TechDrawList
    {

        #region member variables

        public static string CLASS_NAME = typeof(TechDrawList).ToString();
        static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reset and Set always put a fresh List here; only the TheListValue setter shares a
        /// caller's list or stores null.
        /// </summary>
        private List<TechDrawItem> mTheList;
        /// <summary>
        /// Index of the current item, -1 for none; neither SetCheckBox overload updates it.
        /// </summary>
        private int mCurIdx;

        #endregion member variables

        #region properties

        public List<TechDrawItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        #endregion properties

        #region access methods

        /// <summary>
        /// Kept out of the XML; out-of-range reads give null, out-of-range writes are dropped, and
        /// references are returned and stored as they are.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TechDrawItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value;
            }
        }

        #region Reset

        public TechDrawList()
        {
            Reset();
        }

        public TechDrawList(List<TechDrawItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }

        public TechDrawList(TechDrawList aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Assigns a new List rather than clearing, so a List obtained earlier from TheListValue
        /// keeps its items.
        /// </summary>
        public void Reset()
        {
            mTheList = new List<TechDrawItem>();
            mCurIdx = -1;
        }

        #endregion Reset

        #region Set

        /// <summary>
        /// Stores a new TechDrawItem built from each input element; a null aTheList throws
        /// NullReferenceException after mTheList is already an empty list.
        /// </summary>
        public void Set(List<TechDrawItem> aTheList, int aCurIdx)
        {
            mTheList = new List<TechDrawItem>();
            foreach (TechDrawItem item in aTheList)
            {
                mTheList.Add(new TechDrawItem(item));
            }

            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// A null aFrom throws once mTheList is already empty; ReadFile's catch reports that as
        /// false.
        /// </summary>
        public void Set(TechDrawList aFrom)
        {
            mTheList = new List<TechDrawItem>();
            foreach (TechDrawItem item in aFrom.mTheList)
            {
                mTheList.Add(new TechDrawItem(item));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        #endregion Set

        #region item Access Methods

        /// <summary>
        /// The stored object is a new TechDrawItem built from the argument, never the caller's
        /// instance.
        /// </summary>
        public void AddItem(TechDrawItem item)
        {
            TechDrawItem tempItem = new TechDrawItem(item);
            mTheList.Add(tempItem);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public TechDrawItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Returns false for a bad index; later items shift down and mCurIdx keeps its number.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (object item in mTheList)
            {
                yield return item;
            }
        }

        #endregion item Access Methods

        #region Find & Get Methods

        /// <summary>
        /// First-match search on TypeValue; with duplicate types the lowest index wins and -1 means
        /// none.
        /// </summary>
        public int FindType(TechDefItem.TechType aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.TypeValue == aValue) { return idx; }
            }
            return -1;
        }

        /// <summary>
        /// An overload with a parameter, so it sits beside object.GetType() instead of replacing
        /// it; SetCheckBox uses it to look up the requested area.
        /// </summary>
        public TechDrawItem GetType(TechDefItem.TechType aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.TypeValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// String == compares text, so different string objects with equal contents match, and null
        /// matches null.
        /// </summary>
        public int FindCurLine(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.CurLineValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechDrawItem GetCurLine(string aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.CurLineValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Vector2 == needs both components exactly equal, so positions that differ by
        /// floating-point rounding do not match.
        /// </summary>
        public int FindCurLoc(Vector2 aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.CurLocValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechDrawItem GetCurLoc(Vector2 aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.CurLocValue == aValue) { return item; }
            }
            return null;
        }

        public int FindResLine(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.ResLineValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechDrawItem GetResLine(string aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.ResLineValue == aValue) { return item; }
            }
            return null;
        }

        public int FindResLoc(Vector2 aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.ResLocValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechDrawItem GetResLoc(Vector2 aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.ResLocValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Same first-match search on the CheckBoxValue field.
        /// </summary>
        public int FindCheckBox(MyImageButton aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem tempItem = mTheList[idx];
                if (tempItem.CheckBoxValue == aValue) { return idx; }
            }
            return -1;
        }

        public TechDrawItem GetCheckBox(MyImageButton aValue)
        {
            foreach (TechDrawItem item in mTheList)
            {
                if (item.CheckBoxValue == aValue) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Null when CurIdx is -1 or past the end.
        /// </summary>
        public TechDrawItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count) { return null; }
            return mTheList[mCurIdx];
        }

        #endregion Find & Get Methods

        #endregion access methods

        #region conversion methods

        public static string ToStringP(TechDrawList aValue)
        {
            if (aValue == null) { return "null"; }
            return aValue.ToString();
        }

        /// <summary>
        /// Convert class data into a single line string.
        /// </summary>
        public override string ToString()
        {
            // Reports only the item count and index, with a null branch for a null stored through
            // TheListValue.
            return "mTheList= " + ((mTheList == null) ? "null"
                                                : "(Cnt=" + mTheList.Count + ")") +
                    ", mCurIdx=" + mCurIdx;
        } // end of ToString()

        #endregion conversion methods

        #region logit methods

        /// <summary>
        /// Builds the detail text and logs it at the requested level.
        /// </summary>
        public void Logit(NLog.LogLevel aLevel, string aIndent,
                          string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string temp = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, temp);
        }

        /// <summary>
        /// Log contents of a class instance.
        /// </summary>
        /// <param name="aIndent">The indent level for TechDrawList.</param>
        /// <param name="aHeader">The header to log in front of the detail.</param>
        /// <param name="aDepth">How much detail is desired.</param>
        /// <returns>The detail of the TechDrawList.</returns>
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent,
                                          string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Skips building per-item text when the level is outside the logger's range.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder template = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM) // don't nest min detail
            {
                template.Append(aIndent + aHeader +
                                " TechDrawList. CurIdx=" + mCurIdx +
                                ", item count=" + mTheList.Count + ":");
                return template.ToString();
            }

            template.AppendLine();
            template.AppendLine(aIndent + aHeader +
                                " TechDrawList. CurIdx=" + mCurIdx +
                                ", item count=" + mTheList.Count + " (" + aDepth + "):");
            // Item depth steps down one level as in TechnologyList: MAX stays MAX, FULL gives
            // MODERATE, MODERATE gives MINIMUM, and other values print "unknown".
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                string temp = "";
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        temp = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ",
                                                       "[" + idx + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        temp = "unknown";
                        break;
                }
                template.AppendLine(temp);
            }
            template.Append(aIndent + "    End of TechDrawList");
            return template.ToString();
        } // end of LogitDetailToString()

        #endregion logit methods

        #region File & XML Serialize Methods

        /// <summary>
        /// Failures are logged and rethrown wrapped in an Exception whose message is "ToXML".
        /// </summary>
        public string ToXML()
        {
            try
            {
                System.Xml.Serialization.XmlSerializer s =
                    new System.Xml.Serialization.XmlSerializer(
                                    typeof(TechDrawList));
                using (StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    s.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Returns a new instance or null for null or empty text; this instance is not changed.
        /// </summary>
        public TechDrawList FromXML(string xml)
        {
            TechDrawList temp = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TechDrawList));
                    temp = (TechDrawList)
                            serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return temp;
        }

        /// <summary>
        /// Creates or overwrites the file; every error becomes a logged false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter f = new StreamWriter(fileName);
                f.Write(this.ToXML());
                f.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the file and copies it into this instance through Set; an empty file gives null
        /// from FromXML, Set throws, and the result is false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();

                TechDrawList temp = this.FromXML(xml);
                this.Set(temp);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        #endregion File & XML Serialize Methods

        #region Draw Methods

        /// <summary>
        /// Loop through the list of items and call Draw for
        /// each one in turn.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // Draws every item in list order with the same SpriteBatch.
            foreach (TechDrawItem item in mTheList)
            {
                item.Draw(gameTime, aSpriteBatch);
            }
        }

        /// <summary>
        /// Find the item whose checkbox the mouse is in.
        /// </summary>
        /// <param name="aMouseState">The current mouse state.</param>
        /// <param name="aNewX">
        /// The index of the item whose checkbox holds the mouse, or -1.
        /// </param>
        public void GetMouseArea(MouseState aMouseState, out int aNewX)
        {
            // Stays -1 when no checkbox holds the mouse; the loop breaks on the first hit, so with
            // overlapping checkboxes the lowest index wins.
            aNewX = -1;
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem item = mTheList[idx];

                if (item.MouseInCheckBox(aMouseState))
                {
                    aNewX = idx;
                    break;
                }
            }
        }

        /// <summary>
        /// Update priorities and checkbox screen values.
        /// </summary>
        /// <param name="techType">The area that corresponds to the button clicked.</param>
        public TechDefItem.TechType SetCheckBox(TechDefItem.TechType techType)
        {
            // A missing type, or an item whose ResLineValue is exactly "None", makes the requested
            // area unusable, so SetFirstAvailable picks a replacement.
            TechDrawItem item = GetType(techType);
            if (item == null || item.ResLineValue == "None")
            {
                techType = SetFirstAvailable();
            }
            // Clears every highlight, then highlights each item whose type equals the final area.
            // Example: items ATK and DEF, ATK's ResLineValue "None", a request for ATK highlights
            // DEF and returns DEF. Each item's CheckBoxValue must be non-null here.
            foreach (TechDrawItem drawItem in mTheList)
            {
                drawItem.CheckBoxValue.IsHighlighted = false;
                if (drawItem.TypeValue == techType)
                {
                    drawItem.CheckBoxValue.IsHighlighted = true;
                }
            }

            // Returns the area actually chosen, which can differ from the argument, so callers can
            // keep their own area in step with the highlight.
            return techType;
        }

        /// <summary>
        /// Examine items until an available line is found or we
        /// fall off the end of the list.
        /// </summary>
        /// <returns>
        /// The area that is available.
        /// </returns>
        private TechDefItem.TechType SetFirstAvailable()
        {
            // Returns the first item whose ResLineValue is not "None"; when every item is "None"
            // it falls back to the first item's type, and an empty list throws
            // ArgumentOutOfRangeException on that fallback.
            foreach (TechDrawItem item in mTheList)
            {
                if (item.ResLineValue != "None")
                {
                    return item.TypeValue;
                }
            }
            // there always is at least one available, but not sure which
            return mTheList[0].TypeValue;
        }

        /// <summary>
        /// Update screen values for current button pressed.
        /// </summary>
        /// <param name="aIdx">The index of the item whose button was clicked.</param>
        public void SetCheckBox(int aIdx)
        {
            // Only the upper bound is checked: a negative aIdx, such as the -1 GetMouseArea gives
            // for no hit, passes through and the loop clears every highlight.
            if (aIdx >= mTheList.Count)
            {
                return;
            }

            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                TechDrawItem item = mTheList[idx];
                item.CheckBoxValue.IsHighlighted = false;
                if (idx == aIdx)
                {
                    item.CheckBoxValue.IsHighlighted = true;
                }
            }
        }

        #endregion Draw Methods

    } // end of class TechDrawList

} // end of namespace DelusReach
