/*
 * Keeps an ordered list of event items plus a current-position index, with copying, lookup by
 * event type or fleet id, indented log dumps and XML save and load. CurIdx starts at -1 after
 * Reset, and nothing in this class moves it; only GetCurEventItem and the text dumps read it.
 * ToXML and FromXML run XmlSerializer over the public EvList and CurIdx properties. WriteFile and
 * ReadFile wrap those with file streams and turn any exception into a logged false result, and
 * ReadFile copies the parsed list into this one through Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using NLog;
using LogDocDepth = IdLibrary.LogDocDepth;

namespace MidaRo.DelusReach
{
    //===================================== EventList ===========================================
    // Purpose: to keep track of a list of "Events".  We'll attach events that are relevant to our
    //	turn (e.g. attacked/going to attack) to help us understand what's happening during our turn
    [Serializable()]
    public class EventList
	{
		/// <summary>
		/// Used as the prefix of every error message logged or rethrown by the XML and file methods
		/// below.
		/// </summary>
		public static string CLASS_NAME = "EventList";
        static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Exposed directly through EvList so the XML serializer can read and refill it; a caller
        /// that assigns a new list through the setter replaces it wholesale.
        /// </summary>
        private List<EventItem> mEvList;
		/// <summary>
		/// Position into mEvList, with -1 meaning no current item; the setter stores any value
		/// without a range check.
		/// </summary>
		private int mCurIdx;
        public List<EventItem> EvList
        {
            get { return mEvList; }
            set { mEvList = value; }
        }
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

		//----------------------------------------------------------------------------------------
		public EventList()
		{
			// XmlSerializer needs this parameterless constructor to create instances in FromXML;
			// Reset leaves an empty list and CurIdx -1.
			this.Reset();
		}

		//----------------------------------------------------------------------------------------
		public EventList(EventList aList) {
			this.Set(aList);
		}

		//----------------------------------------------------------------------------------------
		public void Reset() {
			this.mEvList = new List <EventItem> ();
            this.mCurIdx = -1;
		} // Reset()

		//----------------------------------------------------------------------------------------
		public void Set(EventList from) {
			// A new list is built and each item is passed through the EventItem constructor that
			// takes an item, so this list never shares its List object with the source.
			this.mEvList = new List <EventItem> ();
			for (int i=0; i < from.mEvList.Count; i++) {
				this.mEvList.Add (new EventItem (from.mEvList[i]));
			}
			this.mCurIdx = from.mCurIdx;
		}// Set()

		//----------------------------------------------------------------------------------------
	    public void AddItem(EventItem item) {
            this.mEvList.Add(item);
        } // AddItem()

		//----------------------------------------------------------------------------------------
		public int GetCount() {
			return this.mEvList.Count;
		}
		
		//----------------------------------------------------------------------------------------
		public EventItem GetItem (int idx) {
			// An index at or past the end gives null instead of an exception, which
			// GetCurEventItem relies on together with its own lower-bound check.
			if (idx >= this.mEvList.Count) {
                return null;
            }
            return (EventItem)this.mEvList [idx];
		} // GetItem()

		//----------------------------------------------------------------------------------------
        public bool RemoveAt(int aIdx) {
            // Out-of-range indexes give false and leave the list as it was. mCurIdx is not
            // adjusted here, so removing at or before it shifts which item it names, or leaves it
            // past the end.
            if ((aIdx < 0) || (aIdx >= this.mEvList.Count)) {
                return false;
            }
            this.mEvList.RemoveAt(aIdx);
            return true;
        } // RemoveAt()
	
		//----------------------------------------------------------------------------------------
		public int FindEvType(EventItem.EVENTTYPE aEType) {
			// Returns the index of the first item with the matching type, or -1 if none matches,
			// so later items of the same type are not reached.
			for (int i = 0; i < mEvList.Count; i++) {
				EventItem item = (EventItem)mEvList[i];
				if (item.EType == aEType) {
					return i;
				}
			} // for
			return -1;
		} // FindEvType()

		//----------------------------------------------------------------------------------------
		public int FindFleetId(int aFleetId) {		//->EventList
			for (int i = 0; i < mEvList.Count; i++) {
				EventItem item = (EventItem)mEvList[i];
				// Each item searches its own fleets and answers -1 for no match; the first item
				// that holds the fleet wins.
				if (item.FindFleetId(aFleetId) != -1) {
					return i;
				}
			} // for
			return -1;
		} // FindFleetId()

		//----------------------------------------------------------------------------------------
		public override String ToString () {
			// Each item goes on its own line prefixed with its index, for example "[0]:" and then
			// "[1]:" for two items, ending with a closing marker line.
			string sout = "EventList. CurIdx=" + this.mCurIdx + ", item count=" +  mEvList.Count() + "\r\n";
			for (int i = 0; i < mEvList.Count(); i++) {
				sout += "[" + i + "]:" + ((EventItem)mEvList[i]).ToString() + "\r\n";
			} // for
			sout += "End of EventList";
			return sout;
		} // ToString()

		//----------------------------------------------------------------------------------------
		public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
			String sout = LogitDetailToString (aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, sout);
		} // Logit()
		
		//----------------------------------------------------------------------------------------
		public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
			// When the logger would drop this level, nothing is formatted and the empty string
			// comes back, so Logit logs an empty message.
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
				return "";
			}
			StringBuilder sout = new StringBuilder();
			// MINIMUM gives a single header line with the index and count and no items, which is
			// what nested lists print at the lowest depth.
			if (aDepth == LogDocDepth.MINIMUM) {
				sout.Append(aIndent + aHeader + " StarList. CurIdx=" + this.mCurIdx + ", item count=" + this.mEvList.Count() + ":");
				return sout.ToString();
			}
			sout.AppendLine();
			sout.AppendLine(aIndent + aHeader + " EventList. CurIdx=" + this.mCurIdx + ", item count=" + this.mEvList.Count() + " (" + aDepth + "):");
			for (int i = 0; i < mEvList.Count(); i++) {
				String itemOut;
				// Items are printed one depth lower than the list: MAX stays MAX, FULL becomes
				// MODERATE and MODERATE becomes MINIMUM, each indented four more spaces; any other
				// depth prints "unknown" for every item.
				switch(aDepth) {
				case LogDocDepth.MAX:
					itemOut = mEvList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
					break;
				case LogDocDepth.FULL:
					itemOut = mEvList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.MODERATE);
					break;
				case LogDocDepth.MODERATE:
					itemOut = mEvList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.MINIMUM);
					break;
				default:
					itemOut = "unknown";
					break;
				}
				sout.AppendLine(itemOut);
			} // for
			sout.Append(aIndent + "    End of EventList");
			return sout.ToString();
		} // LogitDetailToString()

		//----------------------------------------------------------------------------------------
		//-> EventList
		public string ToXML()
		{
			try {
				MemoryStream memoryStream = new MemoryStream();
				XmlSerializer xs = new XmlSerializer(typeof(EventList));
				// UTF8Encoding(false) writes no byte-order mark, so the decoded string starts
				// directly with the XML declaration.
				XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xs.Serialize(xmlTextWriter, this);
				// BaseStream is the memory stream passed in above, so its bytes hold the
				// serialized document.
				memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
				string ret = UTF8ByteArrayToString(memoryStream.ToArray());
				return ret;
			} catch (Exception ex) {
				logger.Error(CLASS_NAME + ".ToXML: Exception '" + ex + "'"); 
				// The original exception is kept as the inner exception so callers such as
				// WriteFile can log the full chain.
				throw new Exception(CLASS_NAME + ".ToXML", ex);
			}
		}

		//--------------------------------------------------------------------------------
		static string UTF8ByteArrayToString(byte[] characters)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return constructedString;
		}
		
		//--------------------------------------------------------------------------------
		//-> EventList
		public EventList FromXML(string xml) {
			EventList rc = null;
			// A null or empty string skips parsing and gives null. FromXML never changes this
			// instance; it returns a separate, newly built list.
			if (xml != null && xml.Length > 0)  {
				try {
					XmlSerializer xs = new XmlSerializer(typeof(EventList));
					rc = (EventList) xs.Deserialize( new StringReader(xml) );
				} catch (Exception ex) {
					logger.Error(CLASS_NAME + ".FromXML: Got exception '" + ex + "'"); 
					throw new Exception(CLASS_NAME + ".FromXML", ex);
				}
			}
			return rc;
		} // FromXML()

		//--------------------------------------------------------------------------------
		//-> EventList
		public bool WriteFile(String fileName) {
			try {
				// Any failure here, including an exception from ToXML, is logged and reported as
				// false instead of being thrown.
				TextWriter tw = new StreamWriter(fileName);
				string sout = ToXML();
				tw.Write (sout);
				tw.Close ();
			}
			catch (Exception ex) {
				logger.Error (CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
				return false;
			}
			return true;
		} // WriteFile()

		//--------------------------------------------------------------------------------
		//-> EventList
		public bool ReadFile(String fileName) {
			try {
				TextReader tr = new StreamReader(fileName);
				string sin = tr.ReadToEnd ();
				tr.Close ();
				// Set copies the parsed items into this instance; if FromXML gives null for an
				// empty file, Set throws and the catch below returns false.
				Set (FromXML(sin));
			}
			catch (Exception ex) {
				logger.Error (CLASS_NAME + ".ReadFile: Got exception '" + ex + "'");
				return false;
			}
			return true;
		} // ReadFile()

		//--------------------------------------------------------------------------------
		//-> EventList
		public EventItem GetCurEventItem() {
			// No current event (CurIdx -1) or a CurIdx at or past the count gives null instead of throwing.
			if (mCurIdx < 0 || mCurIdx >= this.mEvList.Count) {
                return null;
            }
            return GetItem(mCurIdx);
		} // GetCurEventItem()

	} // EventList
}
