/*
 * Holds the game's players in order, with a current-player index, and offers lookup by side or
 * human owner, per-player counting, sorting by systems owned, log dumps and XML round-tripping.
 * AddPlayer allows only one player per side, while AddItem adds without that check. GetCurPlayer
 * and GetCurPlayerSide read CurIdx directly, so a valid index must be set before calling them;
 * Reset leaves it at -1. The three Count methods pass the call on to each Player, and
 * SortSysOwnedDown then orders players by the SysOwned values those counts produce. Tester runs a
 * scripted self-check of copying, finding and removing.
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
    //============================= PlayerList =========================================
    [Serializable()]
    public class PlayerList
	{
		public static string CLASS_NAME = typeof(PlayerList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Exposed through TheList so XmlSerializer can read and refill it along with CurIdx.
        /// </summary>
        private List<Player> mTheList;
		private int mCurIdx;

		//############################# GET/SET PROPERTIES ##############################
		public List <Player>TheList{
			get {return mTheList;}
			set {mTheList = value;}
		} // TheList
		
		public int CurIdx {
			get{return mCurIdx;}
			set{mCurIdx = value;}
		} // CurIdx

		//############################### METHODS #######################################
		public PlayerList()
		{
			// XmlSerializer needs this parameterless constructor to create instances in FromXML.
			this.Reset();
		}
		
		public PlayerList(PlayerList aList) {
			this.Set(aList);
		}

		public void Reset() {
			this.mTheList = new List <Player> ();
            this.mCurIdx = -1;
		} // Reset()

		public void Set(PlayerList from) {
			// Each Player is rebuilt through the Player constructor that takes a Player, so the
			// copy doesn't share its List object with the source.
			this.mTheList = new List <Player> ();
			for (int i=0; i < from.mTheList.Count; i++) {
				this.mTheList.Add (new Player (from.mTheList[i]));
			}
			this.mCurIdx = from.mCurIdx;
		}// Set()

	    public void AddItem(Player item) {
            this.mTheList.Add(item);
        } // AddItem()

		public int GetCount() {
			return this.mTheList.Count;
		}
		
		public Player GetItem (int idx) {
			// An index at or past the end gives null instead of an exception.
			if (idx >= this.mTheList.Count) {
                return null;
            }
            return (Player)this.mTheList[idx];
		} // GetItem()

        public bool RemoveAt(int aIdx) {
            // Out-of-range indexes give false; mCurIdx is not shifted, so it may name a different
            // player after a removal.
            if ((aIdx < 0) || (aIdx >= this.mTheList.Count)) {
                return false;
            }
            this.mTheList.RemoveAt(aIdx);
            return true;
        } // RemoveAt()

        public int FindSide(Player.SideColor aSide) {
            for (int i = 0; i < mTheList.Count; i++) {
                Player item = (Player)mTheList[i];
                // Returns the index of the first player on that side, or -1; AddPlayer keeps sides
                // unique, but AddItem does not.
                if (item.Side == aSide) {
                    return i;
                }
            } // for
            return -1;
        } // FindSide()

        public int FindHumanSide() {
            for (int i = 0; i < mTheList.Count; i++) {
                Player item = (Player)mTheList[i];
                // Owner is compared to the literal "h", and the first such player's index is
                // returned, or -1 if none has it.
                if (item.Owner == "h") {
                    return i;
                }
            } // for
            return -1;
        } // FindHumanSide()
		public override String ToString () {
			string sout = "PlayerList item: CurIdx=" + this.mCurIdx + ", count=" +  mTheList.Count() + "\r\n";
			for (int i = 0; i < mTheList.Count(); i++) {
				sout += "[" + i + "]:" + ((Player)mTheList[i]).ToString() + "\r\n";
			} // for
			sout += "End of PlayerList";
			return sout;
		} // ToString()

		public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
			String sout = LogitDetailToString (aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, sout);
		} // Logit()
		
		public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
			// Below the logger's enabled level, nothing is formatted and the empty string is
			// returned.
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
				return "";
			}
			StringBuilder sout = new StringBuilder();
			if (aDepth == LogDocDepth.MINIMUM) {
				sout.Append(aIndent + aHeader + " PlayerList. CurIdx=" + this.mCurIdx + ", item count=" + this.mTheList.Count + ":");
				return sout.ToString();
			}
			sout.AppendLine();
			sout.AppendLine(aIndent + aHeader + " PlayerList. CurIdx=" + this.mCurIdx + ", item count=" + this.mTheList.Count + " (" + aDepth + "):");
			for (int i = 0; i < mTheList.Count; i++) {
				String itemOut;
				// Players print one depth lower than the list (MAX stays MAX, FULL to MODERATE,
				// MODERATE to MINIMUM), each indented four more spaces; other depths print
				// "unknown".
				switch(aDepth) {
				case LogDocDepth.MAX:
					itemOut = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
					break;
				case LogDocDepth.FULL:
					itemOut = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.MODERATE);
					break;
				case LogDocDepth.MODERATE:
					itemOut = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.MINIMUM);
					break;
				default:
					itemOut = "unknown";
					break;
				}
				sout.AppendLine(itemOut);
			} // for
			sout.Append(aIndent + "    End of PlayerList");
			return sout.ToString();
		} // LogitDetailToString()

		public string ToXML()
		{
			try {
				MemoryStream memoryStream = new MemoryStream();
				XmlSerializer xs = new XmlSerializer(typeof(PlayerList));
				// UTF8Encoding(false) adds no byte-order mark to the output bytes.
				XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xs.Serialize(xmlTextWriter, this);
				memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
				string ret = UTF8ByteArrayToString(memoryStream.ToArray());
				return ret;
			} catch (Exception ex) {
				logger.Error("PlayerList.ToXML: Exception '" + ex + "'"); 
				throw new Exception("GunList_ToXML", ex);
			}
		}
		
		static string UTF8ByteArrayToString(byte[] characters)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return constructedString;
		}
		
		public PlayerList FromXML(string xml) {
			PlayerList rc = null;
			// A null or empty string returns null without parsing; the result is a new list and
			// this instance is unchanged.
			if (xml != null && xml.Length > 0)  {
				try {
					XmlSerializer xs = new XmlSerializer(typeof(PlayerList));
					rc = (PlayerList) xs.Deserialize( new StringReader(xml) );
				} catch (Exception ex) {
					logger.Error("PlayerList.FromXML: Got exception '" + ex + "'"); 
					throw new Exception("GunList_FromXML", ex);
				}
			}
			return rc;
		} // FromXML()

		//############################### TESTER ######################################	
		public static bool Tester() {
			Player ui1 = new Player();		// this should be an "empty" Unit - shouldn't crash!
			logger.Info(CLASS_NAME + ".Tester:2: empty ui1='" + ui1.ToString() + "'");	
			Player ui2 = new Player(Player.SideColor.BLUE, "Player 2", "h", Player.AiType.NORMAL, new TechnologyList());	
			ui2.Logit(LogLevel.Info, "", "Tester:3: gi2:", LogDocDepth.MODERATE);
			
			ui1 = new Player(ui2);	// Copy ui2 into ui1.
			ui1.Name = "Player 1";			// differentiate ui1 from ui2
			ui1.Side = Player.SideColor.BROWN;
			ui1.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester:3.5: gi1:", LogDocDepth.MODERATE);
			
			Player ui3 = new Player(Player.SideColor.RED,  "Player 3", "c", Player.AiType.DORMANT, new TechnologyList());
			ui3.Logit(LogLevel.Info, "", CLASS_NAME + ".Tester:3.7: ui3:", LogDocDepth.MODERATE);
			
			// Add items to list
			PlayerList pl1 = new PlayerList();
			// pl1 holds only ui1, which is the BROWN copy of ui2.
			pl1.AddItem(ui1);
			pl1.Logit(LogLevel.Info, "", "Tester:4: 1 item list:", LogDocDepth.MODERATE);
			
			// Copy list: include both Player constructors and add/Remove List items
			PlayerList gl2 = new PlayerList(pl1);
			gl2.AddItem(ui2);
			gl2.AddItem(ui3);
			logger.Info("Tester:4.5: 3 item list='" + gl2.ToString());
			// Find index for item @ name "RED"
			int idx = gl2.FindSide( Player.SideColor.RED);	// should be 2. -1 means "not found"
			if (idx < 0) {
				logger.Error("Tester: FindSide(RED) failed, returning false");
				return false;
			}
			// Try to Find items that don't exist
            int idxBad = gl2.FindSide(Player.SideColor.GREEN);	// should be -1
			if (idxBad >= 0) {
				logger.Error("Tester: FindSide(GREEN) succeeded, returning false");
				return false;
			}
			// Remove item
			bool isRemoved = gl2.RemoveAt(idx);
			if (!isRemoved) {
				logger.Error("Tester: gl2.RemoveAt(" + idx + ") failed, returning false");
				return false;
			}
			gl2.Logit(LogLevel.Info, "", "Tester:5: After remove, gl2:", LogDocDepth.MODERATE);
			return true;
		} // Tester()

		//============================ FUNCTIONS =====================================
		//
		// Get Player for particular side
		public Player GetSide(Player.SideColor aSide)
        {
			// Same search as FindSide, but returns the Player itself, or null when no player has
			// that side.
			for (int i = 0; i < mTheList.Count; i++) {
				Player item = (Player)mTheList[i];
				if (item.Side == aSide) {
					return item;
				}
			} // for
			return null;
		} // GetSide()
		
		//--------------------------------------------------------------------------------
		//->RM.Player
		// Add Player to PlayerList
		public Player AddPlayer(Player.SideColor aSide, String name, String owner, Player.AiType aAi, TechnologyList aTechnologies) {
			// Any existing player with the same side blocks the add, and null is returned; the
			// rejection is logged at Info level only.
			for (int i = 0; i < mTheList.Count; i++) {					// check for duplicate ID
				Player item = (Player)mTheList[i];
				if (item.Side == aSide) {
					logger.Info(CLASS_NAME + ".AddPlayer: aUnitID " + aSide + " is already taken!");
					return null;	// cannot add 2 items with duplicate ID
				}
			} // for
			Player p = new Player(aSide, name, owner, aAi, aTechnologies);
			mTheList.Add (p);				// add it
			return p;
		} // AddPlayer()

		//--------------------------------------------------------------------------------
		//RM.Player :->
		public Player.SideColor GetCurPlayerSide() {
			// There is no range check: with CurIdx still -1 after Reset, the list indexer throws
			// ArgumentOutOfRangeException.
			return ((Player)mTheList[mCurIdx]).Side;
		} // GetCurPlayerSide()
		
		//--------------------------------------------------------------------------------
		//RM.Player :->
		public Player GetCurPlayer() {
			// Same precondition as GetCurPlayerSide: CurIdx must already index an existing player.
			return ((Player)mTheList[mCurIdx]);
		} // GetCurPlayer()
		
		//->Player
		// Count # of Star Systems player owns
		public void CountPlayerSystems()
        {
            for (int i = 0; i < mTheList.Count; i++) {
                Player p = (Player)mTheList[i];
                // Each Player does its own counting; this loop only visits them in list order.
                p.CountPlayerSystems();
            }
        } // CountPlayerSystems()
	
		//->Player
		// Count each player's current ships
		public void CountPlayerCurShips()
        {
            for (int i = 0; i < mTheList.Count; i++) {
                Player p = (Player)mTheList[i];
                p.CountPlayerCurShips();
            }
        } // CountPlayerCurShips()
	
		//->Player
		// Count each player's coming ships
		public void CountPlayerComingShips()
        {
            for (int i = 0; i < mTheList.Count; i++) {
                Player p = (Player)mTheList[i];
                p.CountPlayerComingShips();
            }
        } // CountPlayerComingShips()

        //->Player
        // After you have all []SysOwned set for all the players, Sort them in descending order so we
        // show who has the most systems first!
        public void SortSysOwnedDown () {
            mTheList.Sort (delegate(Player user1, Player user2) {
                // Returning user2 minus user1 puts larger counts first: for counts 5 and 3 the
                // result is 3 - 5 = -2, so the player with 5 sorts ahead. List.Sort is not stable,
                // so ties may swap places, and CurIdx is left as it was, so afterwards it may name
                // a different player.
                return user2.SysOwned - user1.SysOwned;
            });
        }
		
	} // PlayerList{}

}
