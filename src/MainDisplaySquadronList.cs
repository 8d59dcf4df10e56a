using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NLog;

using MidaRo.ScXnaLib;
using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// The squadrons of one chosen fleet, in display order. mCurIdx indexes into this list, or is
    /// INVALID when none is selected.
    /// </summary>
    [Serializable()]
    public class MainDisplaySquadronList
    {
        /// <summary>
        /// Shared marker for "not found" and "no selection".
        /// </summary>
        public const int INVALID = -1;

        public static string CLASS_NAME = typeof(MainDisplaySquadronList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>Holds all squadron info</summary>
        private List<MainDisplaySquadron> mTheList;

        /// <summary>Current Fleet Index in selection</summary>
        private int mCurIdx;

        public List<MainDisplaySquadron> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MainDisplaySquadronList()
        {
            Reset();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="aList"></param>
        public MainDisplaySquadronList(MainDisplaySquadronList aList)
        {
            Set(aList);
        }

        /// <summary>
        /// Add an item to the list if it doesn't already exist
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddItem(MainDisplaySquadron item)
        {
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

            // Add item to the end since we want to preserve drawing order!
            mTheList.Add(item);
            return true;
        }

        public bool RemoveId(int aId)
        {
            // A selected entry that is removed clears the selection, so it never points at the
            // entry that slides into its place; an earlier removal moves the selection down with it.
            int tempInt = FindSquadronID(aId);
            if (tempInt < 0 || mTheList == null)
            {
                return false;
            }
            if (tempInt == mCurIdx)
            {
                mCurIdx = INVALID;
            }
            else if (tempInt < mCurIdx)
            {
                mCurIdx--;
            }
            MainDisplaySquadron item = GetItem(tempInt);
            mTheList.Remove(item);

            // Kept so callers can rely on a status pass after removal, though it currently does
            // nothing.
            UpdateStatus();
            return true;
        }

        /// <summary>
        /// Provides a string of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string returnString = "MainDisplaySquadronList item count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                returnString = returnString + "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            returnString += "End of MainDisplaySquadronList";
            return returnString;
        }

        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            // Logit prints each squadron's full log, while LogitL uses each squadron's one-line
            // form.
            logger.Log(lvl, indent + hdr + " MainDisplaySquadronList: item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].Logit(indent + "  ", "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of MainDisplaySquadronList\r\n");
        }

        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " MainDisplaySquadronList: item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of MainDisplaySquadronList\r\n");
        }

        public void UpdateStatus()
        {
            // nothing yet
        }

        public int FindSquadronID(int aID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplaySquadron temp = mTheList[i];
                if (temp.DisplaySquadronID == aID)
                {
                    return i;
                }
            }
            return INVALID;
        }

        public MainDisplaySquadron GetSquadronID(int aID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                MainDisplaySquadron temp = mTheList[i];
                if (temp.DisplaySquadronID == aID)
                {
                    return temp;
                }
            }
            return null;
        }

        public void LoadFromFleet(SpriteFont aFont, Fleet aFleet, Rectangle aBorderBox)
        {
            // Clears the old entries and the selection first, so the list mirrors only aFleet
            // afterwards.
            Reset();

            for (int i = 0; i < aFleet.GetCount(); i++)
            {
                Squadron tempSquad = aFleet.GetItem(i);
                // Each entry starts at Vector2.Zero with the four null arguments, so any position
                // or images must be set later.
                MainDisplaySquadron temp = new MainDisplaySquadron(tempSquad, Vector2.Zero, aFont, aBorderBox,
                    null, null, null, null);
                mTheList.Add(temp);
            }
        }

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
        public MainDisplaySquadron GetItem(int idx)
        {
            // Only the upper bound is checked, so an index past the end returns null.
            if (idx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[idx];
        }	// end of getItem() method

        /// <summary>
        /// Intializes our member variables on this object
        /// </summary>
        public void Reset()
        {
            mTheList = new List<MainDisplaySquadron>();
            mCurIdx = INVALID;
        }
        /// <summary>
        /// Alternate version of constructor
        /// </summary>
        /// <param name="from"></param>
        public void Set(MainDisplaySquadronList from)
        {
            // The index is copied as is, which stays valid because the entries are copied in the
            // same order.
            mCurIdx = from.mCurIdx;

            mTheList = new List<MainDisplaySquadron>();
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new MainDisplaySquadron(from.mTheList[i]));
            } // end for
        } // end of constructor

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Texture2D aStarImage)
        {
            // Drawn in list order, which is why AddItem only appends.
            for (int i = 0; i < mTheList.Count; i++)
            {
                mTheList[i].Draw(gameTime, aSpriteBatch, aStarImage);
            }
        }   // end of draw() method

        public void ClearFleetSelect()
        {
            // Clears the squadron selection index.
            mCurIdx = INVALID;
        }

        public void SetSquadronSelect(int aID)
        {
            int idx = FindSquadronID(aID);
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
        /// Call this to see if the mouse is inside one of the squadrons
        /// </summary>
        /// <param name="aMouseState"></param>
        /// <returns>We return the RECT-relative mouse position since that's all we care about at this point</returns>
        public bool GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                // newX is the list index, assigned before each test so it holds the hit entry when
                // returning true.
                newX = i;
                // The first entry hit, the lowest index, wins. newY comes from that entry's own
                // GetMouseArea.
                if (mTheList[i].GetMouseArea(aMouseState, out newY))
                {
                    return true;
                }
            }

            // No hit sets both outputs to INVALID.
            newX = INVALID;
            newY = INVALID;
            return false;
        }
    }   // end of MainDisplaySquadronList class
}   // end of namespace
