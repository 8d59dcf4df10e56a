using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using NLog;


namespace MidaRo
{
namespace DelusReach
{
using LogDocDepth = IdLibrary.LogDocDepth;

/// <summary>
/// Holds the alliances in order plus the index of the current one, where -1 means none is current.
/// XmlSerializer needs the public default constructor and the public read/write properties below.
/// </summary>
[Serializable]
public class AllianceList
{
	
	// ========================================
	public static string CLASS_NAME = typeof(AllianceList).ToString();
	private static Logger logger = LogManager.GetCurrentClassLogger();
	
	//
	//
	// end class AllianceList Data members
	// ====================================

	//
	// Property for mAllList
	private List<Alliance> mAllList;
	public List<Alliance> AllList
	{
		get { return mAllList; }
		set { mAllList = value; }
	}



	//
	// Property for mCurIdx
	private int mCurIdx;
	public int CurIdx
	{
		get { return mCurIdx; }
		set { mCurIdx = value; }
	}



	// ********************************
	// constructors


	// MUST have a default constructor to serialize/deserialize
	public AllianceList()
	{
		Reset();
	}



	//
	// copy constructor
	//
	public AllianceList(AllianceList aList)
	{
		Set(aList);
	}   // end of AllianceList










	// ********************************
	// methods


	//
	// Reset to initial values
	//
	public void Reset()
	{
		mAllList = new List<Alliance>();
		// With -1, GetCurAlliance returns null through GetItem's range check until CurIdx is set.
		mCurIdx = -1;
	}   // end of Reset





	//
	// set this object to 'from'
	public void Set(AllianceList from)
	{
		// Each alliance goes through the Alliance copy constructor instead of sharing the
		// reference. The old list is dropped, and 'from' must not be null.
		mAllList = new List<Alliance>();
		for(int i = 0; i < from.mAllList.Count; i++)
		{
			mAllList.Add(new Alliance(from.mAllList[i]));
		}
		mCurIdx = from.mCurIdx;
	}   // end of Set





	//
	// AddItem
	//
	public void AddItem(Alliance item)
	{
		// No uniqueness check here, unlike Add, so duplicate alliance numbers can get in this way.
		mAllList.Add(item);
	}   // end of AddItem





	//
	// GetCount
	//
	public int GetCount()
	{
		return mAllList.Count;
	}   // end of GetCount





	//
	// GetItem
	//
	// Returns null iff bad index
	public Alliance GetItem(int idx)
	{
		if(idx < 0 || idx >= mAllList.Count)
		{
			return null;
		}
		return mAllList[idx];
	}   // end of GetItem





	//
	// RemoveAt
	//
	public bool RemoveAt(int aIdx)
	{
		if(aIdx < 0 || aIdx >= mAllList.Count)
		{
			return false;
		}
		mAllList.RemoveAt(aIdx);
		return true;
	}   // end of RemoveAt





	//
	// FindAlNum
	//
	// Returns -1 iff item not found
	public int FindAlNum(int aAlNum)
	{
		// Scans in list order, so with duplicate numbers the lowest index wins.
		for(int i = 0; i < mAllList.Count; i++)
		{
			Alliance ai = mAllList[i];
			if(ai.AllNum == aAlNum)
			{
				return i;
			}
		}
		return -1;
	}   // end of FindAlNum





	//
	// ToString
	//
	public override string ToString()
	{
		string rtnValue = "AllianceList. CurIdx=" + mCurIdx + ", item count=" + mAllList.Count() + "\r\n";
		for(int i = 0; i < mAllList.Count(); i++)
		{
			rtnValue += "[" + i + "]:" + mAllList[i].ToString() + "\r\n";
		}
		rtnValue += "End of AllianceList";
		return rtnValue;
	}   // end of ToString





	public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
	{
		string logString = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
		logger.Log(aLevel, logString);
	}   // end of Logit





	public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
	{
		// When the level is filtered out, nothing is built and the caller gets an empty string.
		if(!IdLibrary.WithinLoggerLevel(logger, aLevel))
		{
			return "";
		}   // end if

		StringBuilder buildString = new StringBuilder();
		if(aDepth == LogDocDepth.MINIMUM)
		{
			buildString.Append(aIndent + aHeader +
				" AllianceList. CurIdx=" + mCurIdx + ", item count=" + mAllList.Count + ":");
			return buildString.ToString();
		}   // end if

		buildString.AppendLine();
		buildString.AppendLine(aIndent + aHeader +
			" AllianceList. CurIdx=" + mCurIdx + ", item count=" + mAllList.Count + " (" + aDepth + "):");
		for(int i = 0; i < mAllList.Count; i++)
		{
			string text = "";
			// Each alliance is logged one step shallower than the list: MAX stays MAX, FULL
			// becomes MODERATE, MODERATE becomes MINIMUM. Any other depth prints "unknown" for
			// every item.
			switch(aDepth)
			{
			case LogDocDepth.MAX:
				text = mAllList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + (i) + "]:", aDepth);
				break;
			case LogDocDepth.FULL:
				text = mAllList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + (i) + "]:", LogDocDepth.MODERATE);
				break;
			case LogDocDepth.MODERATE:
				text = mAllList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + (i) + "]:", LogDocDepth.MINIMUM);
				break;
			default:
				text = "unknown";
				break;
			}   // end of switch
			buildString.AppendLine(text);
		}   // end of for
		buildString.Append(aIndent + "    End of AllianceList");

		return buildString.ToString();
	}   // end of LogitDetailToString





	
	//
	//
	//   XML serialization
	//
	//



	//
	// ToXML()
	//
	public string ToXML()
	{
		try
		{
			var stream = new MemoryStream();
			var serializer = new XmlSerializer(typeof(AllianceList));
			XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, new UTF8Encoding(false));
			// Indentation only makes the saved file readable; it does not change what FromXML
			// accepts.
			xmlTextWriter.Formatting = Formatting.Indented;
			xmlTextWriter.Indentation = 2;
			serializer.Serialize(xmlTextWriter, this);
			// BaseStream is the MemoryStream given above. ToArray copies its whole contents
			// whatever the stream position is.
			stream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
			var result = UTF8ByteArrayToString(stream.ToArray());
			return result;
		}
		catch(Exception ex)
		{
			logger.Error(CLASS_NAME + ".ToXML: Exception '" + ex + "'");
			throw new Exception(CLASS_NAME + ".ToXML", ex);
		}
	}   // end of ToXML





	/// <summary>
	/// Decodes as UTF-8 to match the encoding the writer was created with.
	/// </summary>
	static String UTF8ByteArrayToString(Byte[] characters) 
	{
		UTF8Encoding encoding = new UTF8Encoding();
		String constructedString = encoding.GetString(characters);
		return (constructedString);
	}   // end of UTF8ByteArrayToString





		// we should not have a static class so that the FromXML function can get called on a base class variable (THINK!)
    public AllianceList FromXML(string xml)
    {
		AllianceList rtnValue = null;
		// Null or empty input gives null without throwing. Malformed XML is logged and rethrown
		// wrapped, with the cause as InnerException.
		if((xml == null) || (xml.Length <= 0))
		{
			return rtnValue;
		}
        try
		{
			var serializer = new XmlSerializer(typeof(AllianceList));
			// Builds a new object and leaves this one as it was; ReadFile copies the result in
			// with Set.
			rtnValue = (AllianceList)serializer.Deserialize(new StringReader(xml));
		}
		catch(Exception ex)
		{
			logger.Error(CLASS_NAME + ".FromXML: Got exception '" + ex + "'");
			throw new Exception(CLASS_NAME + ".FromXML", ex);
		}
		return rtnValue;
    }   // end of FromXML





	//
	// File operations
	//
	public bool WriteFile(string fileName)
	{
		try
		{
			// An existing file is overwritten. Any failure, in serializing or in I/O, is logged
			// and reported only as false.
			using StreamWriter sw = new StreamWriter(fileName);
			string x = ToXML();  
			sw.Write(x);
			sw.Close();
		}
		catch(Exception ex)
		{
			logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
			return false;
		}   // end catch
		return true;
	}   // end of WriteFile





	public bool ReadFile(string fileName)
	{
		try
		{
			using StreamReader sr = new StreamReader(fileName);
			string xml = sr.ReadToEnd();
			sr.Close();
			var al = FromXML(xml);  
			// An empty file makes FromXML return null, and Set then throws on it, so ReadFile
			// reports false.
			Set(al);
		}
		catch(Exception ex)
		{
			logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + ex + "'");
			return false;
		}   // end catch
		return true;
	}   // end of ReadFile





	public void VariableLogit(LogLevel aLevel, string aIndent, string aHeader)
	{
		string logString = VariableLogitDetailToString(aLevel, aIndent, aHeader);
		logger.Log(aLevel, logString);
	}   // end of VariableLogit





	//
	// Only link with the important (variable) values
	public string VariableLogitDetailToString(LogLevel aLevel, string aIndent, string aHeader)
	{
		if(!IdLibrary.WithinLoggerLevel(logger, aLevel))
		{
			return "";
		}   // end if

		StringBuilder buildString = new StringBuilder();
		buildString.AppendLine();
		buildString.AppendLine(aIndent + aHeader + " AllianceList. CurIdx=" +
			mCurIdx + ", item count=" + mAllList.Count + " (variable):");
		for(int i = 0; i < mAllList.Count; i++)
		{
			// Each alliance is always logged at FULL depth, whatever depth the plain Logit would
			// use.
			string text = mAllList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + (i) + "]:", LogDocDepth.FULL);
			buildString.AppendLine(text);
		}   // end of for
		buildString.Append(aIndent + "    End of AllianceList");

		return buildString.ToString();
	}   // end of VariableLogitDetailToString






	public void DetermineHumanMember()
	{
		for(int i = 0; i < mAllList.Count; i++)
		{
			mAllList[i].DetermineHumanMember();
		}   // end for
	}   // end of DetermineHumanMember





	public Alliance GetCurAlliance()
	{
		// GetItem also returns null for CurIdx -1, so both "none selected" and "past the end" give
		// null.
		if(mCurIdx >= mAllList.Count)
		{
			return null;
		}
		return GetItem(mCurIdx);
	}   // end of GetCurAlliance





	public Player GetCurPlayer()
	{
		Alliance curAlliance = GetCurAlliance();
		if(curAlliance == null)
		{
			return null;
		}
		// Delegates to the alliance's own current player index.
		return curAlliance.GetCurPlayer();
	}   // end of GetCurPlayer





	//
	// Add an Alliance to the Alliance List.  On success, returns the alliance that is added.
	//
	// aName    The name of the alliance
	// aAllNum  The alliance number
	//
	public Alliance Add(string name, int allnum)
	{
		Alliance pNew;
		PlayerList pl = new PlayerList();     // to start with, the new alliance has no players

		// PLAYBOOK: if alliance number already exists, error and return
		if(FindAlNum(allnum) != -1)
		{
			// Alliance numbers must be unique. A duplicate is rejected with null and the list is
			// left unchanged.
			logger.Error("Alliance:add: allnum " + allnum + " is already in use!");
			return null;
		}   // end if

		// A new alliance starts with an empty player list.
		pNew = new Alliance(name, allnum, 0, 0, pl, false);
		if(pNew == null)
		{
			return null;
		}   // end if
		mAllList.Add(pNew);
		return pNew;
	}   // end of Add




	//
	// GetAllianceFromSide
	//
	// For the given side, search thru the array to find the matching alliance name
	//
	public Alliance GetAllianceFromSide(Player.SideColor aSide)
	{
		// The first alliance in list order that has a player of this side is returned.
		for(int i = 0; i < mAllList.Count; i++)
		{
			Alliance curAl = mAllList[i];
			Player player = curAl.GetSide(aSide);
			// PLAYBOOK: If array has a player of aSide, it is on that alliance, return this alliance
			if(player != null)
			{
				return curAl;
			}
		}   // end for
		// PLAYBOOK: no players on this side, return null
		return null;
	}   // end of GetAllianceFromSide





	public void CountPlayerSystems()
	{
		// Onto the plan... create a counter for each player (initialize to 0)
		// Onto the plan... increment for each star whose side belongs to the player

		// set all players in alliance to 0
		for(int i = 0; i < mAllList.Count; i++)
		{
			// note: if player has no systems, he will get counted thru pending CountIncomingShips
			mAllList[i].CountPlayerSystems();
			// Per alliance, counts run in this order: systems, then current ships, then incoming
			// ships.
			mAllList[i].CountPlayerCurShips();
			mAllList[i].CountPlayerComingShips();
		}   // end for
	}   // end of CountPlayerSystems





	//
	// This should be called just after a call to GetLargestPlayers.
	// *MUST* be in that order!
	// These functions use that global information
	//
	public void SortNumSystems()
	{
		// Sorts ascending by SysOwned, fewest systems first. List.Sort is not stable, so alliances
		// with equal counts may change places.
		mAllList.Sort(CompareByNumSystems);
	}   // end of SortNumSystems





	//
	// Function used by main SortNumSystems() to help sort the alliances
	//
	private static int CompareByNumSystems(Alliance x, Alliance y)
	{
		// Negative when x owns fewer systems. For example, 3 and 7 give -4, so x sorts first.
		return (x.SysOwned - y.SysOwned);
	}   // end of CompareByNumSystems





	//
	// Given a SideColor, we want to find the Player that represents it (if found)
	//
	public Player GetPlayerFromSide(Player.SideColor aSide)
	{
		for(int i = 0; i < mAllList.Count; i++)
		{
			Alliance curAl = mAllList[i];
			Player player = curAl.GetSide(aSide);
			if(player != null)
			{
				return player;
			}
		}   // end for
		return null;
	}   // end of GetPlayerFromSide





	//
	// Find the side of the human player (if found)
	//
	public Player.SideColor GetHumanSide()
	{
		for(int i = 0; i < mAllList.Count; i++)
		{
			Alliance curAl = mAllList[i];
			Player.SideColor humSide = curAl.FindHumanSide();
			if(humSide != Player.SideColor.INVALID)
			{
				return humSide;
			}
		}   // end for
		return Player.SideColor.INVALID;
	}   // end of GetHumanSide





	//
	// NextPlayer: advance to the next player in the Alliance List
	//
	// If moving to new index, returns true (changed index)
	// Else, returns false (no change)
	public bool NextPlayer()
	{
		Alliance curAlliance = Utility.mAllList.GetCurAlliance();
		PlayerList curPlayerList = curAlliance.PlList;
		// The current alliance must exist; otherwise curAlliance is null and this line throws. For
		// example, with 3 players at index 2, the index goes to 3, which equals the count. The
		// player index then resets to 0 and the alliance index advances.
		curPlayerList.CurIdx += 1;
		if(curPlayerList.CurIdx < curPlayerList.GetCount())
		{
			return false;   // no more Alliances to worry about
		}
		// else, we incrememnet the alliance index, reset the player index
		curPlayerList.CurIdx = 0;

		Utility.mAllList.CurIdx += 1;
		if(Utility.mAllList.CurIdx < Utility.mAllList.GetCount())
		{
			return false;   // no more Alliances to worry about
		}

		// else, we've wrapped past the last alliance, reset to the first one
		Utility.mAllList.CurIdx = 0;
		// True only when the alliance index has wrapped back to 0, which means a full round has
		// been completed.
		return true;
	}   // end of NextPlayer





	//
	// Tester
	//
	public static bool Tester()
	{
		// Build p1
		logger.Info("");
		Player p1 = new Player(Player.SideColor.BLUE, "Core Force", "h", Player.AiType.NORMAL, new TechnologyList());
		logger.Info(CLASS_NAME + ".Tester: Created p1='" + p1.ToString() + "'");

		// Build p2, copy p1 and set values explicitly
		Player p2 = new Player(p1);
		p2.Name = "Copy Force";
		p2.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester: Copy force:", LogDocDepth.MODERATE);
		p2.Set(Player.SideColor.BLUE, "Support Force", "c", Player.AiType.NORMAL, new TechnologyList());

		Player p3 = new Player(Player.SideColor.RED, "Defense Force", "c", Player.AiType.DORMANT, new TechnologyList());
		p3.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester: p3:", LogDocDepth.MODERATE);

		// Build playerList
		PlayerList pl = new PlayerList();
		pl.AddItem(p1);
		pl.AddItem(p2);
		pl.AddItem(p3);

		// Build 2nd player list
		PlayerList pl2 = new PlayerList();
		pl2.AddItem(new Player(Player.SideColor.RED, "Extra", "h", Player.AiType.NORMAL, new TechnologyList()));

		// Build Alliance
		Alliance al1 = new Alliance("alliance1", 1, 5, 5, pl, true);
		logger.Info(CLASS_NAME + ".Tester: a1='" + al1.ToString() + "'");

		Alliance al2 = new Alliance(al1);
		al2.Name = "alliance2";
		al2.AllNum = 2;
		al2.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester:a2:", LogDocDepth.MODERATE);
		// (can't test id since it was generated at construct, would have to call LogitDetailToString() with MAX)

		Alliance al3 = new Alliance("alliance3", 3, 5, 5, pl2, false);

		// Build AllianceList, add first one
		AllianceList al = new AllianceList();
		al.AddItem(al1);
		logger.Info(CLASS_NAME + ".Tester:4: 1 item list='" + al.ToString() + "'");

		// Build Alliance List, copy al and insert two more
		AllianceList al5 = new AllianceList(al);
		al5.AddItem(al2);
		al5.AddItem(al3);
		al5.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester:5:", LogDocDepth.MODERATE);

		// Call FindAlNum() on first item
		int idx = al5.FindAlNum(1);
		if(idx < 0)
		{
			logger.Error(CLASS_NAME + ".Tester: FindAlNum(1) failed, returning false");
			return false;
		}

		// Call FindAlNum() on non-present item
		int badIdx = al5.FindAlNum(11);
		if(badIdx >= 0)
		{
			logger.Error(CLASS_NAME + ".Tester: FindAlNum(11) succeeded, returning false");
			return false;
		}

		// Remove the first item from the list
		bool rc = al5.RemoveAt(idx);
		if(!rc)
		{
			logger.Error(CLASS_NAME + ".Tester: al2.RemoveAt(" + idx + ") failed, returning false");
			return false;
		}
		al5.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester:5: After remove, al2:", LogDocDepth.MODERATE);

		//  Write A5 to file
		rc = al5.WriteFile("test.xml");
		if(!rc)
		{
			logger.Error(CLASS_NAME + ".Tester: gl2 WriteFile failed, returning false");
			return false;
		}

		// Read file into another object
		rc = al.ReadFile("test.xml");
		if(!rc)
		{
			logger.Error(CLASS_NAME + ".Tester: Read test.xml failed, returning false");
			return false;
		}
		al.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester: Read test.xml:", LogDocDepth.MODERATE);

		return true;
	}   // end of Tester






	//
	// IsTechResearched
	//
	// tdi      The tech this call is checking to see if it has been researched
	// Returns true if any player has researched it, false if not
	// Returns via aHighestLevel the highest level of this tech type researched thus far
	internal bool IsTechResearched(TechDefItem tdi, out int aHighestLevel)
	{
		// Starting at 0 means a tech counts as researched only if some player reports a level
		// above 0.
		aHighestLevel = 0;
		int tempLevel;

		// go thru each alliance
		foreach(Alliance al in mAllList)
		{
			// go thru each player
			foreach(Player pl in al.PlList.TheList)
			{
				// For example, if players report levels 2 and 4, aHighestLevel ends at 4 and the
				// method returns true.
				if(pl.IsTechResearched(tdi.TechTypeValue, tdi.LevelValue, out tempLevel) && tempLevel > aHighestLevel)
				{
					aHighestLevel = tempLevel;
				}   // end if
			}   // end foreach pl
		}   // end foreach al

		if(aHighestLevel > 0)
		{
			return true;
		}   // end if

		// tech was not found
		return false;
	}   // end of IsTechResearched





	//
	// Get the highest alliance number value.  Return -1 if none are found
	//
	public int GetHighestAlNum()
	{
		int i;
		// An empty list gives -1. The result also stays -1 if every alliance number is -1 or
		// lower.
		int largestValue = -1;
		for(i=0; i < mAllList.Count; i++)
		{
			if(mAllList[i].AllNum > largestValue)
			{
				largestValue = mAllList[i].AllNum;
			}   // end if
		}   // end for i
		return largestValue;
	}   // end of GetHighestAlNum





	//
	// Create a player list from the top scoring players.
	//
	// aCount   The number of players we want in the final list
	//
	// Do not assume there are more players than the number requested... indeed, take what we can get!
	internal PlayerList GetLargestPlayers(int aCount)
	{
		int i;

		PlayerList rtnVal = new PlayerList();

		// update player counters
		CountPlayerSystems();

		// first, create a playerList with all the players in it
		foreach(Alliance al in mAllList)
		{
			for(i = 0; i < al.PlList.GetCount(); i++)
			{
				rtnVal.AddItem(al.PlList.GetItem(i));
			}   // end for
		}   // end foreach

		// sort list greatest first
		rtnVal.SortSysOwnedDown();

		// remove all but what we need, starting at bottom of list
		for(i = rtnVal.GetCount() - 1; i >= aCount; i--)
		{
			rtnVal.RemoveAt(i);
		}

		return rtnVal;
	}   // end of GetLargestPlayers





	// 
	// Count the number of players that own any amount of systems
	//
	internal int GetPlayerCount()
	{
		// Counts only players owning at least one system. It does not recount, so it reads
		// whatever SysOwned last held.
		int rtnValue = 0;

		foreach(Alliance al in mAllList)
		{
			for(int i = 0; i < al.PlList.GetCount(); i++)
			{
				Player pl = al.PlList.GetItem(i);
				if(pl.SysOwned > 0)
				{
					rtnValue += 1;
				}
			}   // end for
		}   // end foreach

		return rtnValue;
	}   // end of GetPlayerCount
}   // end of class AllianceList

} // end of namespace DelusReach
} // end of namespace MidaRo
