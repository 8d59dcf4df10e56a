/*
 * Holds two serializable scenario data types: an ordered list of technology definitions with a
 * current-position index, and a scenario's parameters (title, description lines, grid size, round
 * range, complexity, advanced delay). Both copy their contents in through Set and the copy
 * constructors, so a caller's lists are not shared with the stored ones. Each type can render
 * itself for NLog at a chosen depth. Each can also turn itself into XML with XmlSerializer, turn
 * that XML back into a new object, and write or read the XML as a file. Reading parses the text
 * into a fresh object and then copies that object into the current one with Set. Static Tester and
 * BuildSample methods build sample objects and run them through these paths.
 */
using System;
using System.Collections.Generic;
using static IdLibrary;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using NLog;

namespace MidaRo.DelusReach
{
	/// <summary>
	/// Lookups scan the list from the front and give the first match. Each search comes in two
	/// forms: one returns an index (-1 when absent), the other returns the stored item itself (null
	/// when absent).
	/// </summary>
	[Serializable]
	public class TechDefList
	{
		public static string CLASS_NAME = typeof(TechDefList).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The public TheListValue property exposes this list directly, so XmlSerializer writes and
		/// rebuilds it; a list assigned through that property is kept as is, not copied.
		/// </summary>
		private List<TechDefItem> mTheList;
		/// <summary>
		/// Index of the current item; -1 after Reset means there is none. Nothing keeps it within
		/// the list's range, so GetCurrentItem checks it on each call.
		/// </summary>
		private int mCurIdx;


		//================
		// Getters
		//================
		public List<TechDefItem> TheListValue{get{return mTheList; } set{ mTheList = (value); }}
		public int CurIdxValue{get{return mCurIdx; } set{ mCurIdx = (value); }}

		/// <summary>
		/// Reading out of range gives null and writing out of range is ignored, so list[5] on a
		/// three-item list returns null rather than throwing. The attribute keeps the indexer out
		/// of the XML.
		/// </summary>
		[XmlIgnoreAttribute]
		public TechDefItem this [int index] 
		{
			get{
				if ((index < 0) || (index >= mTheList.Count))
				{
					return null;
				}
				return mTheList[index];
			}
			set{
				if ((index < 0) || (index >= mTheList.Count))
				{ 
					return;
				}
				mTheList[index] = value;
			}
		}
 
		//================
		// Constructor
		//================
		public TechDefList()
		{
			// Starts with an empty list and no current item.
			Reset();
		}

		public TechDefList(List<TechDefItem> aTheList, int aCurIdx)
		{
			Set(aTheList, aCurIdx);
		}

		public TechDefList(TechDefList aItem)
		{
			Set(aItem);
		}

		public void Reset()
		{
			mTheList = new List<TechDefItem>();
			mCurIdx = -1;
		}

		/// <summary>
		/// Builds a new list holding a new TechDefItem made from each source item, so later changes
		/// to the caller's list do not reach this one. A null aTheList throws in the foreach after
		/// mTheList has already been replaced by the empty list.
		/// </summary>
		public void Set(List<TechDefItem> aTheList, int aCurIdx)
		{
			mTheList = new List<TechDefItem>();
			foreach(TechDefItem aItem in aTheList)
			{
				mTheList.Add(new TechDefItem(aItem));
			}
			mCurIdx = aCurIdx;
		}

		/// <summary>
		/// Same copying as the other Set, but it reads another TechDefList's fields directly;
		/// ReadFile relies on it to load parsed XML into this object. A null aFrom throws after
		/// mTheList has already been emptied, while mCurIdx keeps its old value.
		/// </summary>
		public void Set(TechDefList aFrom)
		{
			mTheList = new List<TechDefItem>();
			foreach(TechDefItem aItem in aFrom.mTheList)
			{
				mTheList.Add(new TechDefItem(aItem));
			}
			mCurIdx = aFrom.mCurIdx;
		}

		/// <summary>
		/// Stores a new TechDefItem made from aItem rather than aItem itself, so the caller's
		/// object and the stored entry are separate.
		/// </summary>
		public void AddItem(TechDefItem aItem)
		{
			TechDefItem tmpItem = new TechDefItem(aItem);
			mTheList.Add(tmpItem);
		}

		public int GetCount()
		{
			return mTheList.Count;
		}

		public TechDefItem GetItem(int aIdx)
		{
			if ((aIdx < 0) || (aIdx >= mTheList.Count))
			{
				return null;
			}
			return mTheList[aIdx];
		}

		/// <summary>
		/// Returns false instead of throwing for an index outside 0..Count-1. mCurIdx is left
		/// unchanged, so after a removal at or before it, GetCurrentItem may give the following
		/// item or null.
		/// </summary>
		public bool RemoveAt(int aIdx)
		{ 
			if (aIdx < 0) 
			{ 
				return false;
			}

			if (aIdx >= mTheList.Count) 
			{ 
				return false;
			}

			mTheList.RemoveAt(aIdx);
			return true;
		}

		/// <summary>
		/// Lets foreach run over the items directly; each item is yielded as object.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			foreach(object tech in mTheList) yield return tech;
		}


		// ========= Tests:

		// returns idx of item, -1 if not found
		public int FindTechType(TechDefItem.TechType aValue)
		{
			// Compares only the type, so when one type appears at several levels this gives the
			// earliest entry in list order, not the lowest level.
			int retVal = -1;
			int x;
			for (x = 0; x < mTheList.Count; x++)
			{
				TechDefItem qItem = mTheList[x];
				if (qItem.TechTypeValue == aValue)
				{
					retVal = x;
					break;
				}

			}
			return retVal;
		}

		// returns idx of item, -1 if not found
		public int FindTechTypeLevel(TechDefItem.TechType aTech, int aLevel)
		{
			int retVal = -1;
			int x;
			for (x = 0; x < mTheList.Count; x++)
			{
				TechDefItem qItem = mTheList[x];
				if ((qItem.TechTypeValue == aTech) && (qItem.LevelValue == aLevel))
				{
					retVal = x;
					break;
				}

			}
			return retVal;
		}

		// Variant: give object reference
		public TechDefItem GetTechType(TechDefItem.TechType aValue)
		{
			// Same search as FindTechType, but it returns the stored item itself, so changing the
			// result changes the list's entry.
			TechDefItem retVal = null;
			foreach (TechDefItem qItem in mTheList)
			{
				if (qItem.TechTypeValue == aValue)
				{
					retVal = qItem;
					break;
				}

			}
			return retVal;
		}

		// Variant: give object reference
		public TechDefItem GetTechTypeLevel(TechDefItem.TechType aTech, int aLevel)
		{
			TechDefItem retVal = null;
			foreach (TechDefItem qItem in mTheList)
			{
				if ((qItem.TechTypeValue == aTech) && (qItem.LevelValue == aLevel))
				{
					retVal = qItem;
					break;
				}

			}
			return retVal;
		}

		// The "extended" technology levels do not have Defs, Moves specified
		//   Broken out e.g. DEFx, MOVEx. This finds the most recent defined
		//   level tech of a type
		public TechDefItem GetExtendedTech(TechDefItem.TechType aTType, int aNextLevel)
		{
			TechDefItem extTech;
			// Highest level the fallback probes; levels above it, and level 0, are never reached
			// by the fallback.
			const int MAX_EXTENDED = 40;
 
			extTech = GetTechTypeLevel(aTType,aNextLevel);
			// An exact match wins. Otherwise, only for ATK, DEF and MOVE, levels are tried from 40
			// down to 1, and the first hit (the highest defined level of that type) is returned
			// whatever aNextLevel was. Example: with DEF defined at levels 1 to 5, asking for
			// level 7 gives the level 5 item. Other types, or no level found, give null.
			if (extTech == null)
			{ // Look for backup tech def, move definition
				if ((aTType == TechDefItem.TechType.ATK) ||
					(aTType == TechDefItem.TechType.DEF) ||
					(aTType == TechDefItem.TechType.MOVE))
				{
					for (int iBack = MAX_EXTENDED; iBack > 0; iBack--)
					{
						extTech = GetTechTypeLevel(aTType,iBack);
						if (extTech != null)
						{
							break;
						}
					}
				}
			}
			return extTech;
		}

		// Find idx of technology. Are some levels skipped in the tech table?
		public int FindLevel(int aValue)
		{
			// Matches on level alone, across all tech types; the first entry in list order wins.
			int retVal = -1;
			int x;
			for (x = 0; x < mTheList.Count; x++)
			{
				TechDefItem qItem = mTheList[x];
				if (qItem.LevelValue == aValue)
				{
					retVal = x;
					break;
				}

			}
			return retVal;
		}

		// Variant: give object reference
		public TechDefItem GetLevel(int aValue)
		{
			TechDefItem retVal = null;
			foreach (TechDefItem qItem in mTheList)
			{
				if (qItem.LevelValue == aValue)
				{
					retVal = qItem;
					break;
				}

			}
			return retVal;
		}

		// idx of technology for a given research cost:
		public int FindCost(int aValue)
		{
			// The cost must be exactly equal; the first entry with that cost wins.
			int retVal = -1;
			int x;
			for (x = 0; x < mTheList.Count; x++)
			{
				TechDefItem qItem = mTheList[x];
				if (qItem.CostValue == aValue)
				{
					retVal = x;
					break;
				}

			}
			return retVal;
		}

		// Variant: give object reference
		public TechDefItem GetCost(int aValue)
		{
			TechDefItem retVal = null;
			foreach (TechDefItem qItem in mTheList)
			{
				if (qItem.CostValue == aValue)
				{
					retVal = qItem;
					break;
				}

			}
			return retVal;
		}

		//================
		// GetCurrentItem
		//================
		public TechDefItem GetCurrentItem()
		{
			// The range is checked here because mCurIdx can be set freely through CurIdxValue or
			// left stale by RemoveAt; the initial -1 gives null.
			if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count))
			{
				return null;
			}
			return mTheList[mCurIdx];
		}

		//======
		// OVERRIDES
		//======

		//=======
		// ToStringP
		//========
		public static string ToStringP(TechDefList aValue)
		{
			// Lets callers log a list that may be null without checking first.
			if (aValue == null)
			{
				return "null";
			}
			return aValue.ToString();
		}

		//=========
		// TO-STRING
		//=========
		public override string ToString()
		{
			// Shows only the item count, not the items; LogitDetailToString gives those.
			return "mTheList= " + ((mTheList == null) ? "null" : "(Cnt=" + mTheList.Count + ")")
					+ ", mCurIdx=" + mCurIdx;
		}

		//=======
		// LogitAction
		//=======
		public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
		{
			string txt = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, txt);
		}

		public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
		{
			string detxt;
			// When the logger would drop this level, no text is built and an empty string is
			// returned.
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();
			// MINIMUM gives a single header line with no items.
			if (aDepth == LogDocDepth.MINIMUM)
			{
				sb.Append(aIndent + aHeader + " TechDefList. CurIdx=" + mCurIdx
					+ ", item count=" + mTheList.Count + ":");
				return sb.ToString();
			}

			sb.AppendLine();
			sb.AppendLine(aIndent + aHeader + " TechDefList. CurIdx=" + mCurIdx
				+ ", item count=" + mTheList.Count + " (" + aDepth + "):");
			for (int ix02 = 0; ix02 < mTheList.Count; ix02++)
			{
				TechDefItem ptechItem = mTheList[ix02];
				// Each item is rendered one depth less detailed than the list, except MAX, which
				// stays MAX: FULL gives MODERATE items, MODERATE gives MINIMUM items. Any other
				// depth writes 'unknown' for each item.
				switch(aDepth)
				{
					case (LogDocDepth.MAX) :
						detxt = ptechItem.LogitDetailToString(aLevel, aIndent + "    ", "[" + ix02 + "]:", aDepth);
						break;
					case (LogDocDepth.FULL) :
						detxt = ptechItem.LogitDetailToString(aLevel, aIndent + "    ", "[" + ix02 + "]:", LogDocDepth.MODERATE);
						break;
					case (LogDocDepth.MODERATE) :
						detxt = ptechItem.LogitDetailToString(aLevel, aIndent + "    ", "[" + ix02 + "]:", LogDocDepth.MINIMUM);
						break;
					default :
						detxt = "unknown";
						break;
				} 
				sb.AppendLine(detxt);
			}
			sb.Append(aIndent + "    End of TechDefList");
			return sb.ToString();
		}

		//
		//========
		// ToXML
		//========
		public string ToXML()
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(TechDefList));
				// A plain StringWriter was giving a preamble, like "\xef\xbb,\xbf".
				// From: https://stackoverflow.com/questions/16193322/xmlserializer-unwanted-bom-and-how-to-avoid-using-the-hard-coded-xml-version
				using (StringWriter textWriter = new Utf8StringWriter())
				{
					// XmlSerializer writes the public read/write properties, so the stored XML
					// holds the list and the current index.
					serializer.Serialize(textWriter, this);
					return textWriter.ToString(); 
				}
			}
			catch (Exception e)
			{
				// The error is logged and rethrown wrapped, so WriteFile's catch sees the failure
				// and returns false.
				logger.Error("ToXML: Exception '" + e + "'");
				throw new Exception("ToXML", e);
			}
		} 

		//========
		// FromXML
		//========
		public TechDefList FromXML(string xml)
		{
			// Null or empty text gives null without parsing; malformed XML is logged and rethrown
			// wrapped.
			TechDefList retDescInfo = null;
			if ((xml != null) && (xml.Length > 0))
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(TechDefList));
					// Produces a new object and leaves this instance unchanged, which is why
					// ReadFile copies the result in with Set.
					retDescInfo = (TechDefList)serializer.Deserialize(new StringReader(xml));
				}
				catch (Exception e)
				{
					logger.Error("FromXML: Got exception '" + e + "'");
					throw new Exception("FromXML", e);
				}
			}
			return retDescInfo;
		}

		//===========
		// WriteFile
		//===========
		public bool WriteFile(string fileName)
		{
			// Any failure in opening, serializing or writing is logged and reported as false
			// instead of being thrown.
			try
			{
				using StreamWriter sw = new StreamWriter(fileName);
				sw.Write(ToXML()); 
				sw.Close();
			}
			catch (Exception e)
			{
				logger.Info("WriteFile: Got exception '" + e + "'");
				return false;
			}
			return true;
		}

		//==========
		// ReadFile
		//========== 
		public bool ReadFile(string fileName)
		{
			try
			{
				using StreamReader sr = new StreamReader(fileName);
				string data = sr.ReadToEnd(); 
				sr.Close();
 
				TechDefList tlist = FromXML(data);
				// An empty file makes FromXML return null, so Set throws after emptying the list
				// and ReadFile returns false. A failure before this line, such as a missing file,
				// leaves the earlier contents untouched.
				Set(tlist);
			}
			catch (Exception e)
			{
				logger.Info("ReadFile: Got exception '" + e + "'");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs the list through copy, add, find, remove, logging and a file round trip. It returns
		/// false at the first failed step or exception, and writes testTechDef.xml in the working
		/// directory.
		/// </summary>
		public static bool Tester()
		{
			string fileName = "testTechDef.xml";
			TechDefItem tItem1, tItem2, tItem3;
			TechDefList list1;
			TechDefList list2;
			int idx;
			bool boo;

			try
			{
				logger.Info("");
				// Begins with current index 2 on an empty list; the copy made below takes both
				// that index and the one item.
				list2 = new TechDefList(new List<TechDefItem>(), 2);
				tItem1 = DelusReach.TechDefItem.BuildSample(1); 
				list2.AddItem(tItem1);
				logger.Info("Tester:2: 1 item list string=[" + list2.ToString() + "]");

				// list1 gets its own copies, so the two items added next do not appear in list2.
				list1 = new TechDefList(list2);

				tItem2 =  TechDefItem.BuildSample(2);
				list1.AddItem(tItem2);
				tItem3 = TechDefItem.BuildSample(3);
				list1.AddItem(tItem3);
				list1.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.MAX);
			}
			catch(Exception e)
			{ 
				logger.Error("Tester: Build list section got ex: " + e);
				return false;
			} 

			try
			{
				list1.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.MAX);
				// No sample item is expected to have type INVALID, so finding one counts as
				// failure.
				idx = list1.FindTechType (TechDefItem.TechType.INVALID);
				if (idx >= 0)
				{
					logger.Info ("Tester: FindTechType(TechDefItem.TechType.INVALID) succeeded, returning false");
					return false;
				}

				// Looks up the first item's own type, which must be found; since it is the first
				// item's type, the index found is 0.
				idx = list1.FindTechType (list1[0].TechTypeValue);
				if (idx < 0) 
				{
					logger.Info ("Tester:5: FindTechType(list2[0].TechTypeValue) failed, returning false");
					return false;
				}

				boo = list1.RemoveAt (idx); 
				if (!boo)
				{
					logger.Info ("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
					return false;
				}
				list1.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.MINIMUM);
			}
			catch(Exception e)
			{ 
				logger.Error("Tester: Build list section got ex: " + e);
				return false;
			} 

			try
			{
				boo = list1.WriteFile(fileName);
				if (!boo)
				{
					logger.Info ("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
					return false;
				}

				// Reading into list2 replaces its single item and its index with what list1 wrote:
				// the two remaining items and index 2.
				boo = list2.ReadFile(fileName);
				if (!boo)
				{
					logger.Info ("Tester:8: ReadFile(" + fileName + ") failed, returning false");
					return false;
				}
				list2.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.MAX);
			}
			catch (Exception e)
			{ 
				logger.Error("Tester: Read/Write list section got ex: " + e);
				return false;
			} 
			return true; 
		} // end of Tester()
		/// <summary>
		/// Values 1 to 3 give three items built from that sample number; any other value gives
		/// three items from sample -1. The current index is set to 1, the middle item.
		/// </summary>
		public static TechDefList BuildSample(int aValue)
		{
			TechDefItem item;
			TechDefList list = new TechDefList(new List<TechDefItem>(), 1);

			if ((aValue == 1) || (aValue == 2) || (aValue == 3))
			{
				item = TechDefItem.BuildSample(aValue);
				list.AddItem(item);
				item = TechDefItem.BuildSample(aValue);
				list.AddItem(item);
				item = TechDefItem.BuildSample(aValue);
				list.AddItem(item);
			}
			else
			{ 
				item = TechDefItem.BuildSample(-1);
				list.AddItem(item);
				item = TechDefItem.BuildSample(-1);
				list.AddItem(item);
				item = TechDefItem.BuildSample(-1);
				list.AddItem(item);
			}
			return list;
		}

		/// <summary>
		/// Updates each item in order and stops at the first one that reports false; an empty list
		/// gives true.
		/// </summary>
		public bool UpdateSample()
		{
			logger.Trace("UpdateSample:1:");
			foreach(TechDefItem myItem in mTheList)
			{
				if (!myItem.UpdateSample())
				{
					return false;
				}
			}
			return true;
		}
	} // end of class TechDefList

	//===============
	// class ScenParam
	//===============
	[Serializable]
	public class ScenParam
	{
		public static string CLASS_NAME = typeof(ScenParam).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		public enum ComplexityLevel { Basic, Intermediate, Advanced } ;

		private string mTitle;
		/// <summary>
		/// Description lines; Set keeps a null source as null instead of making an empty list.
		/// </summary>
		private List<string> mDescList;
		private int mRowSize;
		private int mColSize;
		private int mStartRound;
		private int mEndRound;
		private ScenParam.ComplexityLevel mComplexity;
		private int mDelayAdvanced;

		//================
		// Getters
		//================
		public string Title{ get{return mTitle;} set{ mTitle=value;} }
		public List<string> DescList{ get{return mDescList;} set{ mDescList=value;} }
		public int RowSize{ get{return mRowSize;} set{ mRowSize=value;} }
		public int ColSize{ get{return mColSize;} set{ mColSize=value;} }
		public int StartRound{ get{return mStartRound;} set{ mStartRound=value;} }
		public int EndRound{ get{return mEndRound;} set{ mEndRound=value;} }
		public int DelayAdvanced{ get{return mDelayAdvanced;} set{ mDelayAdvanced=value;} }
		public ScenParam.ComplexityLevel Complexity{ get{return mComplexity;} set{mComplexity = value;} }

		//================
		// Constructor
		//================
		public ScenParam()
		{
			Reset();
		}

		/// <summary>
		/// The start and end turn arguments fill the StartRound and EndRound fields.
		/// </summary>
		public ScenParam(string aTitle
		, List<string> aDescList
		, int aRowSize
		, int aColSize
		, int aStartTurn
		, int aEndTurn
		, ComplexityLevel aComplexity
		, int aDelayAdvanced)
		{
			Set(aTitle, aDescList, aRowSize, aColSize, aStartTurn, aEndTurn, aComplexity, aDelayAdvanced);
		}

		public ScenParam(ScenParam aItem)
		{
			Set(aItem);
		} 

		/// <summary>
		/// Defaults: empty title and description list, zero grid size, -1 for both rounds, Basic
		/// complexity and zero delay.
		/// </summary>
		public void Reset()
		{ 
			mTitle = "";
			mDescList = new List<string>();
			mRowSize = 0;
			mColSize = 0;
			mStartRound = -1;
			mEndRound = -1;
			mComplexity = ComplexityLevel.Basic;
			mDelayAdvanced = 0;
		}

		/// <summary>
		/// Copies the description strings into a new list, so adding to or removing from the
		/// caller's list afterwards does not change this one.
		/// </summary>
		public void Set(string aTitle
			, List<string> aDescList
			, int aRowSize
			, int aColSize
			, int aStartTurn
			, int aEndTurn
			, ComplexityLevel aComplexity
			, int aDelayAdvanced)
		{ 
			mTitle = aTitle;
			if (aDescList == null)
			{
				mDescList = null;
			}
			else
			{ 
				mDescList = new List<string>();
				for (int ix1 = 0; ix1 < aDescList.Count; ix1++)
				{
					mDescList.Add(aDescList[ix1]);
				}
			}
			mRowSize = aRowSize;
			mColSize = aColSize;
			mStartRound = aStartTurn;
			mEndRound = aEndTurn;
			mComplexity = aComplexity;
			mDelayAdvanced = aDelayAdvanced;
		}

		/// <summary>
		/// Same copy as the other Set, but it reads another ScenParam's fields. ReadFile passes it
		/// the parsed XML; a null argument throws on the first line, before any field changes.
		/// </summary>
		public void Set(ScenParam from) 
		{ 
			mTitle = from.mTitle;
			if (from.mDescList == null)
			{
				mDescList = null;
			}
			else
			{ 
				mDescList = new List<string>();
				for (int ix1 = 0; ix1 < from.mDescList.Count; ix1++)
				{ 
					mDescList.Add(from.mDescList[ix1]);
				}
			}
			mRowSize = from.mRowSize;
			mColSize = from.mColSize;
			mStartRound = from.mStartRound;
			mEndRound = from.mEndRound;
			mComplexity = from.mComplexity;
			mDelayAdvanced = from.mDelayAdvanced;
		}
 
		//======
		// OVERRIDES
		//======

		//========
		// TO-STRING
		//========
		public override string ToString()
		{  
			return "mTitle='" + mTitle
				+ ", mDescList Cnt=" + mDescList.Count
				+ ", mRowSize=" + mRowSize
				+ ", mColSize=" + mColSize
				+ ", mStartTurn=" + mStartRound
				+ ", mEndTurn=" + mEndRound
				+ ", mDelayAdvanced=" + mDelayAdvanced
				;
		}

		//=======
		// LogitAction
		//=======
		public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
		{
			string txt = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, txt);
		}

		public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
		{ 
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();
			// MINIMUM puts ToString on one line. Every other depth lists each field and every
			// description line, with no difference among those depths.
			if (aDepth == LogDocDepth.MINIMUM)
			{ 
				sb.Append(aIndent + aHeader + " " + ToString());
				return sb.ToString();
			}
			sb.AppendLine();
			sb.AppendLine(aIndent + aHeader + " ScenParam (" + aDepth + "):");
			sb.AppendLine(aIndent + "    mTitle='" + mTitle + "', mStartTurn=" + mStartRound
				+ ", mEndTurn=" + mEndRound);
			sb.AppendLine(aIndent + "    mDelayAdvanced=" + mDelayAdvanced);
			sb.AppendLine(aIndent + "    mRowSize=" + mRowSize + ", mColSize=" + mColSize
				+ ", DescList(cnt=" + mDescList.Count + "):");
			for (int ix02 = 0; ix02 < mDescList.Count; ix02++)
			{
				sb.AppendLine(aIndent + "    [" + ix02 + "]:" + mDescList[ix02]);
			}
			sb.Append(aIndent + "    End of ScenParam");
			return sb.ToString();
		}

		//
		//========
		// ToXML
		//========
		public string ToXML()
		{
			try
			{
				// Utf8StringWriter makes the XML declaration say utf-8, the StreamWriter default
				// that WriteFile stores the text with.
				XmlSerializer serializer = new XmlSerializer(typeof(ScenParam));
				StringWriter textWriter = new Utf8StringWriter();
			 
				serializer.Serialize(textWriter, this);
				return textWriter.ToString(); 
			}
			catch (Exception e)
			{
				logger.Error("ScenParam.ToXML: Exception '" + e + "'");
				throw new Exception("ScenParam_ToXML", e);
			}
		} 

		//========
		// FromXML
		//========
		public ScenParam FromXML(string xml)
		{
			ScenParam retDescInfo = null;
			// Null or empty text gives null without parsing; a parse failure is logged and
			// rethrown wrapped.
			if ((xml != null) && (xml.Length > 0))
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ScenParam));
					retDescInfo = (ScenParam)serializer.Deserialize(new StringReader(xml));
				}
				catch (Exception e)
				{
					logger.Error("ScenParam.FromXML: Got exception '" + e + "'");
					throw new Exception("ScenParam_FromXML", e);
				}
			}
			return retDescInfo;
		}

		//===========
		// WriteFile
		//===========
		public bool WriteFile(string fileName)
		{
			try
			{
				using StreamWriter sw = new StreamWriter(fileName);
				sw.Write(ToXML()); 
				sw.Close();
			}
			catch (Exception e)
			{
				logger.Error("ScenParam.WriteFile: Got exception '" + e + "'");
				return false;
			}
			return true;
		}

		//==========
		// ReadFile
		//========== 
		public bool ReadFile(string fileName, bool translateClear)
		{
			try
			{
				using StreamReader sr = new StreamReader(fileName);
				string data = sr.ReadToEnd(); 
				sr.Close();
				// Empty file text makes FromXML return null, and Set(null) then throws. The method
				// returns false and leaves this object as it was.
				Set(FromXML(data));
			}
			catch (Exception e)
			{
				logger.Error("ScenParam.ReadFile: Got exception '" + e + "'");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds an empty, an argument-built, a copied and a second argument-built parameter set
		/// and logs them. It has no try block, so an exception reaches the caller; otherwise it
		/// returns true.
		/// </summary>
		public static bool Tester()
		{
			ScenParam msp;
			ScenParam msp2;
			ScenParam msp3;
			List<string> retList = new List<string>();
			retList.Add("This line 1.");
			retList.Add("This line 2.");
			retList.Add("This line 3.");

			msp = new ScenParam();
			logger.Info(CLASS_NAME + ".Tester:2: empty ui1='" + msp.ToString() + "'");

			msp2 = new ScenParam("Title", retList, 10, 5, 1, 12
				, ScenParam.ComplexityLevel.Basic, 0);
			msp2.Logit(NLog.LogLevel.Info, "", CLASS_NAME + ".Tester:3: arg constructor:", LogDocDepth.MODERATE);
			msp = new ScenParam(msp2);
			// Changing the copy's StartRound leaves msp2 at 1, showing that the copy constructor
			// took the values rather than sharing msp2.
			msp.StartRound = 2;
			msp.Logit(NLog.LogLevel.Info, "", CLASS_NAME + ".Tester:3.5: copy construc:", LogDocDepth.MODERATE);

			msp3 = new ScenParam("Title2", retList, 10, 5, 3, 30
			, ScenParam.ComplexityLevel.Intermediate, 1);
			msp3.Logit(NLog.LogLevel.Info, "", CLASS_NAME + ".Tester:3.7: Logit:", LogDocDepth.MODERATE);
			return true;
		}
	} // end of class ScenParam
 
} // end of namespace MidaRo.DelusReach
