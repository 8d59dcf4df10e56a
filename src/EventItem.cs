using System;
using System.Text;
using System.IO; 
using System.Xml.Serialization;
using NLog;
using Microsoft.Xna.Framework;

namespace MidaRo.DelusReach
{
    ////////////////////////////////////////////////////////////////////////////////
    // the event item itself
    [Serializable]
    public class EventItem
    {
        // the class name of *this* class, to be accessed from outside
        public static string CLASS_NAME = typeof(EventItem).ToString();

        // the NLog.Logger instance we use
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public enum EVENTTYPE : int
        {
            /// <summary>
            /// XmlSerializer stores these by name, so renaming a member makes saved events fail to
            /// load. Inserting a new one only shifts the numeric values.
            /// </summary>
            ADDFLEETS = 0,
            ADDFLEETSNEARBY,
            MESSAGE,
            CHANGEPLAYER,
            CHANGETECH,
            LEADERDIED,
            REVOLT,
            INVALID
        };

		private EVENTTYPE	mEType;
        private Player.SideColor mESide;
		private bool		mECompleted;
        private int			mERound;
		private string		mEstring;
		private string		mEstring2;
		private string		mEstring3;
		private int			mEint;
        private FleetList   mEflist;
        private string		mText;

        // accessor functions

        public EVENTTYPE EType
        {
			get{ return mEType;}
			set{mEType = value;}
		}

        public Player.SideColor ESide
        {
            get { return mESide; }
            set { mESide = value; }
        }

        public int ERound
        {
			get{ return mERound;}
			set{mERound = value;}
		}

        public string Estring
        {
			get{ return mEstring;}
			set{mEstring = value;}
		}

        public string Estring2
        {
			get{ return mEstring2;}
			set{mEstring2 = value;}
		}

        public string Estring3
        {
			get{ return mEstring3;}
			set{mEstring3 = value;}
		}

        public int Eint
        {
			get{ return mEint;}
			set{mEint = value;}
		}

        public FleetList Eflist
        {
            get { return mEflist; }
            set { mEflist = value; }
        }

		public string Text
        {
			get{ return mText;}
			set{mText = value;}
		}

        public bool ECompleted
        {
			get{ return mECompleted;}
			set{mECompleted = value;}
		}

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to build items when loading.
        /// </summary>
        public EventItem()
        {
			// use the initializatino routine
			Reset();
		}

		public EventItem(EVENTTYPE aEType, Player.SideColor aESide, int aETurn, string aEstring, string aEstring2, string aEstring3, int aEint, FleetList aEflist, string aText, bool aECompleted)
        {
			// use the set routine
			Set(aEType, aESide, aETurn, aEstring, aEstring2, aEstring3, aEint, aEflist, aText, aECompleted);
		}

		public EventItem(EventItem aItem)
        {
			// use the copy routine
			Set(aItem);
		}

        public void Reset()
        {
			// no valid event type
			mEType = EVENTTYPE.INVALID;

            // no valid side or round
            mESide = Player.SideColor.INVALID;
			// INVALID type and side plus round -1 mark an item that was never filled in.
			mERound = -1;

			// start all strings empty
			mEstring = "";
			mEstring2 = "";
			mEstring3 = "";

			// start int counter at 0
			mEint = 0;

			// start with an emptly fleet list
			mEflist = new FleetList();

			// start the message empty
			mText = "";

			// and don't set as completed (yet)
			mECompleted = false;

		}

		public void Set(
			EVENTTYPE	aEType,
            Player.SideColor aESide,
			int			aETurn,
			string		aEstring,
			string		aEstring2,
			string		aEstring3,
			int			aEint,
            FleetList   aEulist,
			string		aText,
			bool		aECompleted)
        {
			// set what we are given

			mEType		= aEType;
            mESide = aESide;
			mERound		= aETurn;
			mEstring	= aEstring;
			mEstring2	= aEstring2;
			mEstring3	= aEstring3;
			mEint		= aEint;
			// A new FleetList is built from the given one, so the event doesn't hold the caller's
			// list object itself.
			mEflist		= new FleetList(aEulist);
			mText		= aText;
			mECompleted	= aECompleted;


		}

		public void Set(EventItem from)
        {
			// do a plain copy

			mEType = from.mEType;
            mESide = from.mESide;
			mERound = from.mERound;

			mEstring = from.mEstring;
			mEstring2 = from.mEstring2;
			mEstring3 = from.mEstring3;

			mEint = from.mEint;
			// As in the other Set, the fleet list object isn't shared with the source item.
			mEflist	= new FleetList(from.mEflist);
			mText = from.mText;
			mECompleted = from.mECompleted;

		}

		public override string ToString()
        {
			// Estring3 is left out of this one-line form. The detailed log below does show it.
			return 	"EType=" + mEType +
					", ESide=[" + mESide +
					"], ETurn=[" + mERound +
					"], Estring=[" + mEstring +
					"], Estring2=[" + mEstring2 +
					"], Eint=" + mEint +
					", Eulist=[" + mEflist.ToString() +
					"], mText=[" + mText +
					"], mECompleted=" + mECompleted;

		}

        // logit - write logging for this instance
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }

        // logitToString - return logging for this instance, so they can write multi-instance log items
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // quickly bail out if not active
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                // When the level is not enabled nothing is built, and an empty string is returned
                // for the caller to skip.
                return "";
            }

            // need a mutable string to do this properly
            StringBuilder sb = new StringBuilder();

            // if we want minimum detail, just return a single string
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
                return sb.ToString();
            }

            // otherwise, give us all the gory details
            sb.AppendLine(aIndent + aHeader + " " + "EventItem" + " (" + aDepth + "):");

            // write out the ints
            sb.AppendLine(
               aIndent + "    " +
                "EType=" + mEType + ", " +
                "ESide=[" + mESide + "], " +
                "ETurn=[" + mERound + "]"
            );

            // the strings
            sb.AppendLine(
               aIndent + "    " +
                "Estring=[" + mEstring + "], " +
                "Estring2=[" + mEstring2 + "], " +
                "Estring3=[" + mEstring3 + "]"
            );

            // the amount and the message
            sb.AppendLine(
               aIndent + "    " +
                "Eint=" + mEint + ", " +
                "mText=[" + mText + "]"
            );

            sb.AppendLine(aIndent + "    " +
                "ECompleted=[" + mECompleted + "]"
            );

            // append the fleet list's own text, with an increased indent level
            sb.AppendLine(mEflist.LogitDetailToString(aLevel, aIndent + "  ", "EfList:", aDepth));

            // close off this item
            sb.AppendLine(aIndent + "    " + "End of EventItem");

            return sb.ToString();
        }

        // writing string XML
        public string ToXML()
        {
            try
            {
                XmlSerializer writer = new XmlSerializer(typeof(EventItem));
                StringWriter sw = new StringWriter();
                writer.Serialize(sw, this);
                return sw.ToString();
            }
            catch (Exception ex)
            {
                logger.Error("EventItem.ToXML: Exception '" + ex + "'");
                // The original exception is kept as the inner exception, so callers can still see
                // what the serializer reported.
                throw new Exception("EventItem_ToXML", ex);
            }
        }

        // reading to an EventItem object
        public EventItem FromXML(string xml)
        {
            // A null or empty string yields null rather than an exception. Only a parse failure
            // throws.
            EventItem data = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    // parse the XML string
                    XmlSerializer reader = new XmlSerializer(typeof(EventItem));
                    // The parsed object is a new item. This instance is not changed, which is why
                    // ReadFile copies the result in with Set.
                    data = (EventItem)reader.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("EventItem.FromXML: Got exception '" + ex + "'");
                    throw new Exception("EventItem_FromXML", ex);
                }
            }

            return data;
        }

        // writing string to XML file
        public bool WriteFile(string fileName)
        {
            try
            {
                // write the output area as XML to a file
                StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (Exception ex)
            {
                logger.Error("EventItem.WriteFile: Got exception '" + ex + "'");
                // Failures here are only logged and reported as false, never thrown.
                return false;
            }

            return true;
        }

        public bool ReadFile(string fileName, bool translateClear)
        {
            string xmlString;

            try
            {
                // read the XML file into a string
                StreamReader file = new StreamReader(fileName);
                xmlString = file.ReadToEnd();
                file.Close();

                // give that back to my party
                this.Set(FromXML(xmlString));
            }
            catch (Exception ex)
            {
                logger.Error("EventItem.ReadFile: Got exception '" + ex + "'");
                return false;
            }

            return true;
        }

        public int FindFleetId(int aFleetId)
        {
            // This searches only the fleets attached to this event, not the game's fleet list.
            return mEflist.FindFleetID(aFleetId);
        }


        public void AddFleets(AllianceList aAllianceList, FleetList aFleetList, StarList aStarList, bool aNearby)
        {
            // sanity test
            if (mEflist == null || mEflist.GetCount() < 1)
            {
                logger.Error("Event.AddFleets: No fleet list to add for side " + mESide + ", round " + mERound);
                return;
            }

            // go through that eventitems fleet list till its exhausted
            for (int i = 0; i < mEflist.GetCount(); i++)
            {
                Fleet f = mEflist.GetItem(i);

                // the side must exist
                if (aAllianceList.GetAllianceFromSide(f.Side) == null)
                {
                    // A skipped fleet stays in the event's own list and is not added to the game's
                    // fleet list.
                    logger.Warn("Event.AddFleets: side " + f.Side + " doesn't seem to exist, skipping");
                    continue;
                }

                // there must be a star at the fleet's location
                StarItem sys = GetFleetLocation(f, aStarList, aNearby);

                // if not, bail out
                if (sys == null) continue;

                // found it, put the fleet into position
                f.SetCurrentPos(new Vector2((float)sys.X, (float)sys.Y));
                // Current position and destination are both the star, so the fleet arrives parked
                // and doesn't set off.
                f.SetDest(sys.X, sys.Y);

                // and move it into the real fleetlist
                aFleetList.AddItem(f);
            }

        }

        // locate a star near a fleet
        private StarItem GetFleetLocation(Fleet aFlt, StarList aStarList, bool aNearby)
        {
            // first, take the fleet's current position, and see if there's a planet there
            int iStar = aStarList.FindSysAt(new Vector2(aFlt.CurrentPos.X, aFlt.CurrentPos.Y));

            // if not, look within 50 LY
            if (iStar < 0)
            {
                // An exact match is tried first. Only then is the nearest star within 50 LY taken,
                // so a fleet placed right on a star never moves to a nearer neighbour.
                iStar = aStarList.NearestStar((int)aFlt.CurrentPos.X, (int)aFlt.CurrentPos.Y, 50);
            }

            // if not found, bail out, returning nothing
            if (iStar < 0)
            {
                logger.Warn("Event.GetFleetLocation: side " + mESide + ", round " +
                    mERound + ", no star at loc " + (int)aFlt.CurrentPos.X + "," + (int)aFlt.CurrentPos.Y);
                return null;
            }

            // get the default location of this star
            StarItem sys = aStarList.GetItem(iStar);

            // if not using something random, return this one
            if (!aNearby || Utility.random.Next(100) < 30)
            {
                return sys;
            }

            // get the planets within 150 LY
            StarList slist = aStarList.FindNearbySys(sys, 150);

            // if nothing there, return the previously found star
            if (slist == null || slist.GetCount() < 1)
            {
                return sys;
            }

            // dump that list
            slist.Logit(LogLevel.Debug, "", "GetFleetLocation: poss systems to move '" + sys.StarName + "' to:", IdLibrary.LogDocDepth.MODERATE);

            // choose one randomly
            int slCnt = slist.GetCount();
            // Next(slCnt) gives 0 to slCnt-1, so any star in the 150 LY list can be picked.
            int randNum = Utility.random.Next(slCnt);

            // sanity test
            if (randNum < 0 || randNum >= slist.GetCount())
            {
                logger.Warn("GetFleetLocation: sys " + sys.StarName + " got bad random system");
                return sys;
            }

            sys = slist.GetItem(randNum);

            return sys;

        }

        // modify the AiType of a player, embodied by new owner and new ai strings
        public void ChangePlayer(AllianceList aAllianceList)
        {
            // get the player at this event's side
            Player playerAt = aAllianceList.GetPlayerFromSide(mESide);
            Player.AiType aiType = Player.AiType.DORMANT;

            // sanity check
            if (playerAt == null)
            {
                logger.Error("Event.ChangePlayer: side " + mESide + " not found, round " + mERound);
                return;
            }

            // does the specified Owner make sense?
            if (mEstring != "h" && mEstring != "c")
            {
                logger.Error("Event.ChangePlayer: side " + mESide + ", round " + mERound + ", invalid player type '" + mEstring + "'");
                return;
            }

            // does the specified aitype make sense?
            try
            {
                // The text must match an AiType name exactly. A null or empty Estring2 makes
                // Enum.Parse throw, which is logged here.
                aiType = (Player.AiType)Enum.Parse(typeof(Player.AiType), mEstring2);
            }
            catch (Exception )
            {
                logger.Error("Event.ChangePlayer: side " + mESide + ", round " + mERound + ", invalid ai type '" + mEstring2 + "'");
                return;
            }

            // put 'em there
            playerAt.Owner = mEstring;
            playerAt.Ai = aiType;

            logger.Info("Event.ChangePlayer: side " + mESide + ", round " + mERound +
                        ": Owner now '" + playerAt.Owner + ", Ai now '" + playerAt.Ai + "'");
        }


        public void LeaderDied(AllianceList aAllianceList, Player aCurPlayer)
        {
            int n;

            // get the player at the human side
            Player.SideColor humanSide = aAllianceList.GetHumanSide();

            // sanity check
            if (humanSide == Player.SideColor.INVALID)
            {
                logger.Error("Event.LeaderDied: human side not found, round " + mERound);
                return;
            }

            // get the player at the human side
            Player playerAt = aAllianceList.GetPlayerFromSide(humanSide);

            // sanity check
            if (playerAt == null)
            {
                logger.Error("Event.LeaderDied: side " + humanSide + " not found, round " + mERound);
                return;
            }

            // get the number of players
            n = mEint;
            // Eint is how many of the largest players may inherit the human leader. It is capped
            // at the player count, so Eint 5 with 3 players draws from index 0 to 2.
            int numPlayers = aAllianceList.GetPlayerCount();

            // make n into a max of the numPlayers
            if (n > numPlayers)
            {
                n = numPlayers;
            }
            // a negative Eint finds no candidate, as zero does
            if (n < 0)
            {
                n = 0;
            }

            // get a list of the n largest players
            PlayerList tempList = aAllianceList.GetLargestPlayers(n);

            // dump that list
            tempList.Logit(LogLevel.Info, "", "LeaderDied: new candidate empires:", IdLibrary.LogDocDepth.MODERATE);

            // take one of these at random
            Player newPlayerAt = tempList.GetItem(Utility.random.Next(n));

            // no new player found, fail
            if (newPlayerAt == null)
            {
                logger.Error("Event.LeaderDied: could not find new home of dying leader, round " + mERound);
                return;
            }

            logger.Info("LeaderDied: old player was '" + playerAt.Name + "', new player is '" + newPlayerAt.Name + "'");

            // visual indication we've changed
            if (newPlayerAt == playerAt)
            {
                // it's the same player - we're still in charge!
                aCurPlayer.MessageL.Insert(0, "Your leader died, but you inhabited his successor.");
                return;
            }

            // different player - add that message
            newPlayerAt.MessageL.Insert(0, "Your leader died, but you inhabited the leader of " + newPlayerAt.Name);

            // switch their ownership
            playerAt.Owner = "c";
            newPlayerAt.Owner = "h";
        }

        public void Revolt(AllianceList aAllianceList, StarList aStarList, FleetList aFleetList)
        {
            // get largest player(s)
            PlayerList largePL = aAllianceList.GetLargestPlayers(1);

            // we expect only the largest player
            Player revoltingPlayer = largePL.GetItem(0);
            revoltingPlayer.Logit(LogLevel.Info, "", "Revolt: revolting player:", IdLibrary.LogDocDepth.MODERATE);

            // cancel any relocation they might have been trying
            aStarList.CancelRelocation(revoltingPlayer.Side);

            // find player's best planet
            StarItem biggestSys = null;
            biggestSys = aStarList.GetLargestPop(revoltingPlayer, biggestSys);

            if (biggestSys == null)
            {
                logger.Error("Event.Revolt: no biggest planet found");
                return;
            }

            // find player's second-best planet
            StarItem secondBiggestSys = null;
            secondBiggestSys = aStarList.GetLargestPop(revoltingPlayer, biggestSys);

            if (secondBiggestSys == null)
            {
                logger.Error("Event.Revolt: no 2nd biggest planet found");
                return;
            }

            Player.SideColor newSide;

            // who is this rebellion attributed to?
            try
            {
                // Enum.Parse is case-sensitive, so Estring must spell a SideColor name exactly as
                // declared. It also accepts a plain number.
                newSide = (Player.SideColor)Enum.Parse(typeof(Player.SideColor), mEstring);
            }
            catch (Exception)
            {
                logger.Error("Event.Revolt: cannot convert '" + mEstring + "' to a side color");
                return;
            }

            // make 'em a player
            Player p = new Player(newSide, mEstring2, "c", Player.AiType.NORMAL, new TechnologyList(revoltingPlayer.TechnologiesValue));

            // make a new playerlist
            PlayerList newPlayerList = new PlayerList();
            newPlayerList.CurIdx = 0;
            newPlayerList.AddItem(p);

            // The alliance number is one above the highest in use, so it can't clash with an
            // existing alliance.
            Alliance newAl = new Alliance(mEstring3, aAllianceList.GetHighestAlNum() + 1, 0, 0, newPlayerList, false);

            newAl.Logit(LogLevel.Info, "", "Revolt: new revolution:", IdLibrary.LogDocDepth.FULL);

            // The new alliance is added before classes and explored stars are copied, so
            // CopyExplored gets a list that already holds the new side.
            aAllianceList.AddItem(newAl);

            // classes and explored stars belong to them now
            Utility.mClassList.CopyClasses(revoltingPlayer.Side, newSide);

            Utility.mStList.CopyExplored(aAllianceList, revoltingPlayer.Side, newSide);

            // go through all the planets
            for (int i = 0; i < aStarList.GetCount(); i++)
            {
                StarItem sys = aStarList.GetItem(i);

                if (sys.Owner == revoltingPlayer.Side)
                {
                    // we'll lose 1/6 of the planet's pop at least
                    int lose = sys.Pop / 6;
                    sys.Pop -= lose;

                    // will this planet also defect?
                    int defectProb = Utility.random.Next(100);

                    if (sys == biggestSys)
                    {
                        // Forcing the roll for the two largest systems fixes the split: the
                        // largest always stays with the old owner and the second largest always
                        // defects. Every other owned system defects only on a roll of 71 to 99,
                        // about 29 in 100.
                        defectProb = -100;  // will never defect
                    }
                    else if (sys == secondBiggestSys)
                    {
                        defectProb = 100;   // will always defect
                    }

                    if (defectProb > 70)
                    {
                        // it does defect - move to the new owner
                        sys.ChangeOwner(newSide, 0);
                        sys.ChangeShipsOverSystem(revoltingPlayer.Side, sys.Owner, aFleetList);
                    }
                }
            }

            string msg = "New alliance " + mEstring3 + " has broken off from " + revoltingPlayer.Name + ".";

            // inform everyone
            for (int i = 0; i < aAllianceList.GetCount(); i++)
            {
                Alliance al = aAllianceList.GetItem(i);
                al.AddMessage(msg, true);
            }

        }

        // change a tech level for one player
        public void ChangeTech(AllianceList aAllianceList)
        {
            TechDefItem.TechType tType = TechDefItem.TechType.INVALID;

            // get the player at this event's side
            Player playerAt = aAllianceList.GetPlayerFromSide(mESide);

            // sanity check
            if (playerAt == null)
            {
                logger.Error("Event.ChangeTech: side " + mESide + " not found, round " + mERound);
                return;
            }

            // does the specified Tech make sense?
            try
            {
                tType = (TechDefItem.TechType)Enum.Parse(typeof(TechDefItem.TechType), mEstring);
            }
            catch (Exception )
            {
                logger.Error("Event.ChangeTech: side " + mESide + ", round " + mERound + ", techtype " + mEstring + " not recognized");
                return;
            }

            // "INVALID" parses as a real enum name, so it has to be turned away separately after
            // the parse.
            if (tType == TechDefItem.TechType.INVALID)
            {
                logger.Error("Event.ChangeTech: side " + mESide + ", round " + mERound + ", techtype " + tType + " not allowed");
                return;
            }

            // Only the lower bound is checked here. A level of 1 or more is written straight into
            // the player's technology.
            if (mEint < 1)
            {
                logger.Error("Event.ChangeTech: side " + mESide + ", round " + mERound + ", invalid tech level " + mEint);
                return;
            }


            // retrieve the tech item we want
            TechnologyItem ti = playerAt.TechnologiesValue.GetTechType(tType);

            // put the requested tech level into it
            ti.CurLevelValue = mEint;

            logger.Info("Event.ChangeTech: side " + mESide + ", round " + mERound +
                        ": Tech '" + tType + "' now level " + ti.CurLevelValue);
        }


    }
}
