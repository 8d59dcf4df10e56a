using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using Microsoft.Xna.Framework;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// Holds every side's fleets in one list. mCurIdx is an index into that list, or INVALID when
    /// nothing is selected.
    /// </summary>
    [Serializable()]
    public class FleetList
    {
        public const int INVALID = -1;

        public static string CLASS_NAME = typeof(FleetList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>Holds all squadron info</summary>
        private List<Fleet> mTheList;

        /// <summary>Current Fleet Index in selection</summary>
        private int mCurIdx;

        public List<Fleet> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public int CurIdx
        {
            get { return mCurIdx; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FleetList()
        {
            Reset();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="aList"></param>
        public FleetList(FleetList aList)
        {
            Set(aList);
        }

        /// <summary>
        /// Add an item to the list if it doesn't already exist
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem(Fleet item)
        {
            // A null or invalid fleet is logged and rejected. There is no duplicate check, so the
            // same fleet or fleet ID can be added twice.
            if (item == null)
            {
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add null fleet, returning!");
                return false;
            }
            if (!item.CheckValidity())
            {
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add invalid fleet, returning!");
                return false;
            }

            mTheList.Add(item);
            return true;
        }

        public bool RemoveId(int aFleetId)
        {
            int tempInt = FindFleetID(aFleetId);
            if (tempInt < 0 || mTheList == null)
            {
                return false;
            }
            // If the removed fleet was the selected one, the selection is cleared so it never
            // points at the fleet that slides into its slot. An earlier fleet's removal moves the
            // selected one down a slot, so the index follows it.
            if (tempInt == mCurIdx)
            {
                mCurIdx = INVALID;
            }
            else if (tempInt < mCurIdx)
            {
                mCurIdx--;
            }
            Fleet item = GetItem(tempInt);
            mTheList.Remove(item);

            // Re-runs the status pass so fleet sizes are recomputed against whatever fleets
            // remain.
            UpdateStatus();
            return true;
        }

        /// <summary>
        /// Provides a string of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string returnString = "FleetList item count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                returnString = returnString + "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            returnString += "End of FleetList";
            return returnString;
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string logString = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);

            logger.Log(aLevel, logString);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Returns an empty string when the level is filtered out, so no text is built for a
            // log line that will not be written.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder returnString = new StringBuilder();
            // MINIMUM gives only the one-line header. Deeper levels also list each fleet, mostly
            // one depth lower.
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
            {
                returnString.Append(aIndent + aHeader + " FleetList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return returnString.ToString();
            }

            // else print the entire thing
            returnString.AppendLine();
            returnString.AppendLine(aIndent + aHeader + " FleetList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth.ToString() + "):");
            for (int i = 0; i < mTheList.Count; i++)
            {
                string tempString;
                // Mapping is MAX to MAX, FULL to MODERATE and MODERATE to MINIMUM. Any other depth
                // reaches default and prints "unknown" per fleet.
                switch (aDepth)
                {
                    case IdLibrary.LogDocDepth.MAX:
                        tempString = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case IdLibrary.LogDocDepth.FULL:
                        tempString = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MODERATE);
                        break;
                    case IdLibrary.LogDocDepth.MODERATE:
                        tempString = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.MINIMUM);
                        break;
                    default:
                        tempString = "unknown";
                        break;
                }   // end switch
                returnString.AppendLine(tempString);
            }   // end for loop
            returnString.Append(aIndent + "    End of FleetList");

            return returnString.ToString();
        }

        public void UpdateStatus()
        {
            foreach (Fleet item in mTheList)
            {
                item.UpdateStatus();
            }
            // Must run after each fleet's own UpdateStatus so the sizes use the refreshed Power
            // values.
            SetFleetSizes();
        }

        public int FindFleetID(int aFleetID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                Fleet temp = mTheList[i];
                if (temp.FleetID == aFleetID)
                {
                    return i;
                }
            }
            return INVALID;
        }

        public Fleet GetFleetID(int aFleetID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                Fleet temp = mTheList[i];
                if (temp.FleetID == aFleetID)
                {
                    return temp;
                }
            }
            return null;
        }

        public Fleet FindFleetAtLoc(int aX, int aY, Player.SideColor aSide, bool aIsMoving)
        {
            int thisX, thisY;
            for (int i = 0; i < mTheList.Count; i++)
            {
                Fleet temp = mTheList[i];
                // Positions are truncated to whole numbers before comparing. For example, a fleet
                // at (30.7, 30.2) matches (30, 30).
                thisX = (int)(temp.CurrentPos.X);
                thisY = (int)(temp.CurrentPos.Y);
                if (aX == thisX && aY == thisY)
                {
                    // see if this is one of our fleets
                    if (temp.Side == aSide && temp.IsMoving == aIsMoving)
                    {
                        return temp;
                    }
                } // end if (aX == thisX && aY == thisY)
            } // end for (int i = 0; i < gl.mCnt; i++)
            return null;
        } // end of FindFleetAtLoc()

        public Fleet FindEnemyFleetAtLoc(int aX, int aY, Player.SideColor aSide)
        {
            int i;
            int s1x, s1y;

            // With no alliance for the asking side, no fleet counts as an enemy.
            Alliance myAlliance = Utility.mAllList.GetAllianceFromSide(aSide);
            if (myAlliance == null)
            {
                return null;
            }

            for (i = 0; i < mTheList.Count; i++)          // for primary fleets
            {
                Fleet temp = mTheList[i];
                s1x = (int)(temp.CurrentPos.X);
                s1y = (int)(temp.CurrentPos.Y);
                if (aX == s1x && aY == s1y)
                {
                    // see if this is one of our enemys fleets
                    Player.SideColor fleetSide = temp.Side;
                    Alliance fleetAlliance = Utility.mAllList.GetAllianceFromSide(fleetSide);
                    // A fleet whose side has no alliance is skipped. Fleets sharing an alliance
                    // number, including the caller's own side, are never returned. The first match
                    // in list order wins.
                    if (fleetAlliance != null)
                    {
                        if (fleetAlliance.AllNum != myAlliance.AllNum)
                        {
                            return temp;
                        }   // allies don't count!
                    }   // end if (fleetAlliance != null)
                } // end if (aX == s1x && aY == s1y)
            } // end for (i = 0; i < mTheList.Count; i++)
            return null;
        } // end of FindEnemyFleetAtLoc()

        /// <summary>
        /// Find the index of the closest fleet to the given position within our range
        /// </summary>
        /// <param name="aCurrentX"></param>
        /// <param name="aCurrentY"></param>
        /// <param name="aMaxDist"></param>
        /// <returns></returns>
        public int FindNearestFleet(int aCurrentX, int aCurrentY, int aMaxDist)
        {
            // The search starts at 999, so a fleet 999 or more away is never picked even when
            // aMaxDist is larger. Among equal distances the lowest index wins.
            double nearestRange = 999;
            double currentRange;
            int currentIdx;
            int nearestIdx = INVALID;

            // Find the closest fleet that's within our range
            for (currentIdx = 0; currentIdx < mTheList.Count; ++currentIdx)
            {
                Fleet temp = mTheList[currentIdx];

                // Check to see if we're closer, since we'll at least be in range of something
                currentRange = MidaRo.ScLib.Globals.Distance2D(aCurrentX, aCurrentY, temp.CurrentPos.X, temp.CurrentPos.Y);
                if (currentRange < nearestRange)
                {
                    nearestIdx = currentIdx;
                    nearestRange = currentRange;
                }
            }   // end for loop

            // Returns INVALID when the list is empty, or when the nearest fleet is farther than
            // aMaxDist. For example, nearest 12 with max 10 gives INVALID.
            if (nearestRange <= aMaxDist)
            {
                return nearestIdx;
            }
            else
            {
                return INVALID;
            }
        }   // end of FindNearestFleet()

        public Fleet SplitFleet(Fleet aFi, StarItem aStar)
        {
            // Split the selected FleetItem
            Fleet tempFi1 = null;
            Fleet tempFi2 = null;
            bool splitSuccessful = aFi.SplitFleet(ref tempFi1, ref tempFi2);
            // No new fleet means nothing moves, so the list is left as it was.
            if (!splitSuccessful || tempFi2 == null)
            {
                return null;
            }

            // replace the old selected fi from fl with the split fi1 = tempFi1
            if (tempFi1 == null)
            {
                // Old fleet is gone
                mTheList.Remove(aFi);  // remove our old manual select fleet item 
            }
            else // if (tempFi1 != null)
            {
                // The part that stays behind is written back into the existing fleet object, so
                // outside references to aFi still see the staying fleet.
                aFi.CopySquadrons(tempFi1, false);
            }    // end else: if (tempFi1 == null)


            // set the destination for fl1 and add it to the end of the mThelist as new fleet
            tempFi2.SetDest(aStar.X, aStar.Y);
            // We add this fleet to the end of the gl list, since it's a new moving fleet!
            mTheList.Add(tempFi2);                 // add this to the end
            // Returns the departing fleet, which is already in the list with its destination set.
            UpdateStatus();
            return tempFi2;
        }   // end of SplitFleet ()

        /// <summary>
        /// This routine will merge the item at fromIdx into the item at toIdx
        /// The item at fromIdx will be removed
        /// </summary>
        /// <param name="aFromIdx"></param>
        /// <param name="aToIdx"></param>
        public bool MergeInto(int aFromIdx, int aToIdx)
        {
            // Both indices must lie inside the list. Out of range and equal indices both return
            // false with no change.
            if (aFromIdx < 0 || aFromIdx >= mTheList.Count ||
                aToIdx < 0 || aToIdx >= mTheList.Count)
            {
                return false;
            }

            if (aFromIdx == aToIdx)
            {
                // same idx, don't do anything!
                return false;
            }

            // merge squadrons from from into to!
            Fleet aFrom = mTheList[aFromIdx];
            Fleet aTo = mTheList[aToIdx];
            Fleet tempFleet = null;
            // Merges into tempFleet rather than straight into aTo, then copies the result over aTo
            // so the object in the list keeps its identity.
            aTo.MergeFleet(ref tempFleet, aFrom);
            // Removing aFrom only moves later entries down. When aFromIdx is greater than aToIdx,
            // aTo keeps its index. The selection moves down with them, and is cleared when it was aFrom.
            mTheList.Remove(aFrom);
            if (aFromIdx == mCurIdx)
            {
                mCurIdx = INVALID;
            }
            else if (aFromIdx < mCurIdx)
            {
                mCurIdx--;
            }

            // copy new to into new idx!
            aTo.Set(tempFleet);

            UpdateStatus();
            return true;
        }   // end of MergeInto()

        /// <summary>
        /// Merge fleets that are very similiar into 1 fleet
        /// NOTE:  We *must* do this after a UpdateStatus since we don't save the updated squadron to system!
        /// </summary>
        public void MergeSimiliarFleets()
        {
            int i, j;
            Fleet iFi;
            Fleet jFi;
            bool mergeSucessful;
            bool didUpdateStatus = false;

            for (i = 0; i < mTheList.Count; ++i)
            {
                iFi = mTheList[i];
                // j always starts past i, so MergeInto removes the later fleet and i stays valid.
                for (j = i + 1; j < mTheList.Count; ++j)
                {
                    jFi = mTheList[j];
                    // we compare the current position rather than the destination
                    // position since it needs to be here to merge
                    // ie, new and old fleets can have same dest, but they won't be
                    // at the same current pos
                    if (iFi.CurrentPos != jFi.CurrentPos)
                    {
                        continue;
                    }
                    if (iFi.DestPos != jFi.DestPos)
                    {
                        continue;
                    }
                    // Skip fleets of different players, since we might have same two fleets of 2 diff players
                    if (iFi.Side != jFi.Side)
                    {
                        continue;
                    }
                    mergeSucessful = MergeInto(j, i);
                    if (mergeSucessful)
                    {
                        // The removal moved the next fleet into slot j, so j is stepped back to
                        // check that fleet too.
                        j--;
                        didUpdateStatus = true;
                    }
                }   // end for j
            } // end for  i

            if (didUpdateStatus)
            {
                UpdateStatus();
            }
        }   // end of MergeSimilarFleets()

        /// <summary>
        /// Goes through the fleet array and moves any fleets located
        /// on fromSys to toSys
        /// </summary>
        /// <param name="aFromSys"></param>
        /// <param name="aToSys"></param>
        public void MoveFleets(StarItem aFromSys, StarItem aToSys)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                Fleet temp = mTheList[i];
                // Matches on exact float equality with the star's coordinates, so a fleet only
                // slightly off the star is not moved.
                if (temp.CurrentPos.X == aFromSys.X && temp.CurrentPos.Y == aFromSys.Y)
                {
                    logger.Info("MoveFleets: Moving FltId=" + temp.FleetID + " from " + temp.CurrentPos.ToString() +
                        " to sys " + aToSys.StarName);
                    temp.SetCurrentPos(new Vector2(aToSys.X, aToSys.Y));
                }
            } // end for i
        } //end of MoveFleets()

        /// <summary>
        /// Returns the count of the item in the list
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return mTheList.Count;
        }	// end of getCount() method

        /// <summary>
        /// Returns the item in the list at the specified index
        /// </summary>
        /// <returns></returns>
        public Fleet GetItem(int idx)
        {
            // Only the upper bound is checked, so an index past the end returns null.
            if (idx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[idx];
        }	// end of getItem() method

        /// <summary>
        /// Main tester - called by other test routines
        /// </summary>
        /// <returns></returns>
        public static bool Tester()
        { 
            Fleet fi1, fi2, fi3;
            List<Squadron> sqList = new List<Squadron>();
            Squadron s1 = new Squadron(5, "Starship", Player.SideColor.BLUE, 10, 5, 75, 29);
            sqList.Add(s1);

            fi1 = new Fleet();
            logger.Info(CLASS_NAME + ".Tester:2: empty ui1='" + fi1.ToString() + "'");

            fi2 = new Fleet(new Vector2(30, 30), new Vector2(30, 30), 2, Player.SideColor.BLUE, "FleetItem 2", sqList, false, Fleet.Facing.R, false);
            fi2.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3: gi2:", IdLibrary.LogDocDepth.MODERATE);
            fi1 = new Fleet(fi2);
            fi1.FleetID = 1;
            fi1.FleetName = "FleetItem 1";
            fi1.Side = Player.SideColor.WHITE;
            fi1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3.5: gi1:", IdLibrary.LogDocDepth.MODERATE);

            fi3 = new Fleet(new Vector2(50, 50), new Vector2(55, 55), 3, Player.SideColor.RED, "FleetItem 3", sqList, false, Fleet.Facing.R, false);
            fi3.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:3.7: ui3:", IdLibrary.LogDocDepth.MODERATE);

            FleetList gl1 = new FleetList();
            gl1.AddItem(fi1);
            gl1.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:4: 1 item list:", IdLibrary.LogDocDepth.MODERATE);

            FleetList gl2 = new FleetList(gl1);
            gl2.AddItem(fi2);
            gl2.AddItem(fi3);
            logger.Info(CLASS_NAME + ".Tester:4.5: 3 item list='" + gl2.ToString());

            int tempInt = gl2.FindFleetID(2);
            if (tempInt < 0)
            {
                logger.Info(CLASS_NAME + ".Tester: FindFleetID(2) failed, returning false");
                return false;
            }

            // Test not found
            int tempInt2 = gl2.FindFleetID(10);
            if (tempInt2 >= 0)
            {
                logger.Error(CLASS_NAME + ".Tester: FindFleetID(10) succeeded, returning false");
                return false;
            }

            bool rmSuccess = gl2.RemoveId(2);
            if (!rmSuccess)
            {
                logger.Error(CLASS_NAME + ".Tester: gl2.RemoveId(2) failed, returning false");
                return false;
            }
            gl2.Logit(LogLevel.Info, "  ", CLASS_NAME + ".Tester:5: After remove, gl2:", IdLibrary.LogDocDepth.MODERATE);

            return true;
        }// end of tester() method

        /// <summary>
        /// Intializes our member variables on this object
        /// </summary>
        public void Reset()
        {
            mTheList = new List<Fleet>();
            mCurIdx = INVALID;
        }
        /// <summary>
        /// Alternate version of constructor
        /// </summary>
        /// <param name="from"></param>
        public void Set(FleetList from)
        {
            // The selection index is copied as is, which stays valid because the fleets are copied
            // in the same order.
            mCurIdx = from.mCurIdx;

            // Builds a new list of newly constructed fleets, so adding or removing in one
            // FleetList never changes the other.
            mTheList = new List<Fleet>();
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new Fleet(from.mTheList[i]));
            } // end for
        } // end of constructor

        public void SetFleetSelect(int aFleetID)
        {
            int idx = FindFleetID(aFleetID);
            if (idx < 0)
            {
                mCurIdx = INVALID;
                return;
            }
            else
            {
                mCurIdx = idx;
            }

        }

        /// <summary>
        /// A pick with nothing in range clears the selection. Picking the already selected fleet
        /// also clears it, so a second click toggles it off.
        /// </summary>
        public void ToggleFleetSelect(int aCurrentX, int aCurrentY, int aMaxDist)
        {
            int foundIdx = FindNearestFleet(aCurrentX, aCurrentY, aMaxDist);
            if (foundIdx < 0)
            {
                mCurIdx = INVALID;
                return;
            }

            if (foundIdx == mCurIdx)
            {
                mCurIdx = -1;
            }
            else
            {
                mCurIdx = foundIdx;
            }
        }

        /// <summary>
        /// Determines the next fleet Id based on the current player's Fleet Ids (for new Ids)
        /// RETURNS:  new FleetIdx or -1 if all are full
        /// </summary>
        /// <param name="aEventList"></param>
        /// <returns></returns>
        public int GetNextFleetId(EventList aEventList)
        {
            // IDs are tried from 1 to 9999, skipping any used by a fleet here or pending in the
            // event list, so the smallest free ID is returned. For example, fleets 1 and 2 with
            // event 3 give 4.
            for (int i = 1; i < 10000; i++)
            {
                // find current fleet id first
                int cfoundIdx = FindFleetID(i);
                if (cfoundIdx != INVALID) 
                {
                    continue;
                }
                // Now find it in our event list!
                int foundIdx = aEventList.FindFleetId(i);
                if (foundIdx != FleetList.INVALID)
                {
                    continue;
                }
                return i;
            }   // end for i

            logger.Error(CLASS_NAME + ".GetNextFleetId: No empty slots for FleetID!");

            // All 9999 IDs are taken. Callers must check for INVALID before using the result.
            return INVALID;
        }   // end of getNextFleetId()

        /// <summary>
        /// Figure out the largest fleet and size the other fleets relative to it.
        /// </summary>
        private void SetFleetSizes()
        {
            int bigFleetPower = -1;
            int i;

            // Find largest fleet
            for (i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Power > bigFleetPower)
                {
                    bigFleetPower = mTheList[i].Power;
                }
            }   // end for
            logger.Debug("SetFleetSizes:1: highestPower=" + bigFleetPower);

            // The reference size has a floor of 50. For example, powers 20 and 35 size against 50,
            // and powers 80 and 40 size against 80. An empty list leaves nothing to size.
            if (bigFleetPower < 50)
            {
                // So the minimum fleet size is 50 which will be the default 'Fleet'
                bigFleetPower = 50;
            }

            // Now loop through all and set the size to the largest
            for (i = 0; i < mTheList.Count; i++)
            {
                mTheList[i].SetFleetSize(bigFleetPower);
            }   // end for
        }   // end of setFleetSizes()

        internal void RemoveClass(Player.SideColor sideColor, string aClass)
        {
            // Walks backwards at both levels so RemoveAt never skips the element that shifts into
            // the freed slot.
            for (int i = mTheList.Count - 1; i >= 0; i--)
            {
                Fleet temp = mTheList[i];
                if (temp.Side == sideColor)
                {
                    // remove the specified class from this current fleet
                    for (int j = temp.SquadronList.Count - 1; j >= 0; j--)
                    {
                        if (temp.SquadronList[j].ShipClass == aClass)
                        {
                            temp.SquadronList.RemoveAt(j);
                        }
                    }
                }
            }

            // Fleets emptied by the class removal are dropped first, so the status pass and sizing
            // run only over fleets that still have squadrons.
            RemoveEmptyFleets();
            UpdateStatus();
        }

        public void RemoveEmptyFleets()
        {
            // Walks backwards so RemoveAt does not skip the element that moves down.
            for (int i = mTheList.Count - 1; i >= 0; i--)
            {
                Fleet temp = mTheList[i];
                if (temp.SquadronList.Count < 1)
                {
                    mTheList.RemoveAt(i);
                }
            }
        }   // end of RemoveEmptyFleets()

    }   // end of FleetList class
}   // end of namespace
