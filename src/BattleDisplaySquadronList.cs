using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MidaRo.DelusReach
{
    /// <summary>
    /// BattleStar squadron list container class
    /// </summary>
    [Serializable]
    public class BattleDisplaySquadronList
    {
        /// <summary>
        /// ClassName for logging
        /// </summary>
        public static String CLASS_NAME = typeof(BattleDisplaySquadronList).ToString();

        /// <summary>
        /// Current logger
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constant invalid
        /// </summary>
        public const int INVALID = -1;

        /// <summary>
        /// List of squadrons
        /// </summary>
        List<BattleDisplaySquadron> mTheList;

        /// <summary>
        /// TheList accessor
        /// </summary>
        public List<BattleDisplaySquadron> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Current index
        /// </summary>
        int mCurIdx;

        /// <summary>
        /// CurIdx accessor
        /// </summary>
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Maintain the side (red or white) for this fleet
        /// </summary>
        private Player.SideColor mSide;

        /// <summary>
        /// Side accessor
        /// </summary>
        public Player.SideColor Side
        {
            get { return mSide; }
            set { mSide = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BattleDisplaySquadronList()
        {
            // Starts with an empty list and both the selection and the side set to invalid. Side
            // must be set before Draw, because it picks the drawing color.
            Reset();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="aList">List to copy</param>
        public BattleDisplaySquadronList(BattleDisplaySquadronList aList)
        {
            // Set assigns every field, so no Reset is needed first.
            Set(aList);
        }

        /// <summary>
        /// Add Squadron
        /// </summary>
        /// <param name="item">Squadron to add</param>
        public bool AddItem(BattleDisplaySquadron item)
        {
            if (item == null)
            {
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add null fleet, returning!");
                return false;
            }

            // Squadrons that fail CheckValidity are refused here. LoadFromFleet and Set add to
            // mTheList directly and skip this check.
            if (!item.CheckValidity())
            {
                logger.Error(CLASS_NAME + ".AddItem: Attempted to add invalid fleet, returning!");
                return false;
            }

            mTheList.Add(item);
            return true;
        }

        /// <summary>
        /// Removes the specified Squadron
        /// </summary>
        /// <param name="aId">SquadronID to remove</param>
        /// <returns>Success on remove</returns> 
        public bool RemoveId(int aId)
        {
            int idx = FindSquadronID(aId);
            if ((idx < 0) || (mTheList == null))
            {
                return false;
            }
            // The selection is cleared when the removed squadron is the selected one, and moves
            // down with it when an earlier squadron goes.
            if (idx == mCurIdx)
            {
                mCurIdx = -1;
            }
            else if (idx < mCurIdx)
            {
                mCurIdx--;
            }
            BattleDisplaySquadron d = GetItem(idx);
            mTheList.Remove(d);
            UpdateStatus();
            return true;
        }

        /// <summary>
        /// Convert object to string
        /// </summary>
        /// <returns>string describing the list</returns>
        public override String ToString()
        {
            String ret = "BattleDisplaySquadronList item count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                ret += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            ret += "End of BattleDisplaySquadronList";

            return ret;
        }

        /// <summary>
        /// Write this object to log file
        /// </summary>
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " BattleDisplaySquadronList: item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].Logit(indent + "  ", "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of BattleDisplaySquadronList\r\n");
        }

        /// <summary>
        /// Write this object to log file after lookup
        /// </summary>
        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " BattleDisplaySquadronList: item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of BattleDisplaySquadronList\r\n");
        }

        /// <summary>
        /// Update status after a change to the list
        /// </summary>
        public void UpdateStatus()
        {
        }

        /// <summary>
        /// Get the index of the specified squadron
        /// </summary>
        /// <param name="aID">squadron id to find</param>
        /// <returns>index of the specified squadron or INVALID</returns>
        public int FindSquadronID(int aID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                // The first squadron with a matching DisplaySquadronID wins; INVALID is returned
                // when none matches.
                if (mTheList[i].DisplaySquadronID == aID)
                {
                    return i;
                }
            }
            return INVALID;
        }

        /// <summary>
        /// Get the item at the specified squadron
        /// </summary>
        /// <returns>null or the squadron item</returns>
        public BattleDisplaySquadron GetSquadronID(int aID)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].DisplaySquadronID == aID)
                {
                    return mTheList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get count of ships
        /// </summary>
        /// <returns>count of ships</returns>
        public int GetNumShips()
        {
            int count = 0;
            for (int i = 0; i < mTheList.Count; i++)
            {
                // Squadrons with zero ships stay in the list until CleanSlots and add 0. Example:
                // 4, 0 and 2 ships give 6.
                count += mTheList[i].SquadronValue.NumShips;
            }
            return count;
        }

        /// <summary>
        /// Load up my items from passed fleet
        /// </summary>
        /// <param name="aFont">Font in use</param>
        /// <param name="aFleet">fleet containing squadrons</param>
        public void LoadFromFleet(SpriteFont aFont, Fleet aFleet, Fleet.Facing aFacing)
        {
            // Reset also sets Side to INVALID and clears the selection, so Side must be set again
            // after loading because Draw colors by it.
            Reset();
            for (int i = 0; i < aFleet.GetCount(); i++)
            {
                Squadron s = aFleet.GetItem(i);
                // All squadrons start at Vector2.Zero. List order follows the fleet, so indexes
                // here match aFleet.GetItem.
                BattleDisplaySquadron d = new BattleDisplaySquadron(s, Vector2.Zero, aFont, aFacing);
                mTheList.Add(d);
            }
        }

        /// <summary>
        /// Get count of items in list
        /// </summary>
        /// <returns>count of items in list</returns>
        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Get the item at idx
        /// </summary>
        /// <param name="idx">index of item, 0 based</param>
        /// <returns>the item or null</returns>
        public BattleDisplaySquadron GetItem(int idx)
        {
            if (idx < mTheList.Count)
            {
                return mTheList[idx];
            }
            return null;
        }

        /// <summary>
        /// Cleans up squadrons with no ships
        /// </summary>
        public void CleanSlots()
        {
            // Squadrons are collected first and removed afterwards, because removing from mTheList
            // inside the foreach would throw.
            List<BattleDisplaySquadron> remList = new List<BattleDisplaySquadron>();
            foreach (BattleDisplaySquadron sq in mTheList)
            {
                if (sq.SquadronValue.NumShips < 1)
                {
                    remList.Add(sq);
                }
            }
            foreach (BattleDisplaySquadron sq in remList)
            {
                int idx = mTheList.IndexOf(sq);
                if (idx == mCurIdx)
                {
                    mCurIdx = -1;
                }
                else if (idx < mCurIdx)
                {
                    mCurIdx--;
                }
                mTheList.Remove(sq);
            }
        }

        /// <summary>
        /// Reset the list
        /// </summary>
        public void Reset()
        {
            mTheList = new List<BattleDisplaySquadron>();
            mCurIdx = BattleDisplaySquadronList.INVALID;
            mSide = Player.SideColor.INVALID;
        }

        /// <summary>
        /// Set the value
        /// </summary>
        /// <param name="from">the src value</param>
        public void Set(BattleDisplaySquadronList from)
        {
            mCurIdx = from.mCurIdx;
            mTheList = new List<BattleDisplaySquadron>();
            // Side and the selected index are copied as they are, and squadrons are rebuilt with
            // the copy constructor into a new list.
            mSide = from.mSide;
            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new BattleDisplaySquadron(from.mTheList[i]));
            }
        }

        /// <summary>
        /// Test for mouse input
        /// </summary>
        /// <param name="aMouseState">Current mouse state</param>
        /// <param name="newX">new index, if found</param>
        /// <returns>boolean result</returns>
        public bool GetMouseArea(MouseState aMouseState, out int newX)
        {
            // newX is a list index, not a squadron ID. Where images overlap, the first hit in list
            // order wins, and newX is -1 when nothing is under the mouse.
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].MouseInImage(aMouseState))
                {
                    newX = i;
                    return true;
                }
            }
            newX = -1;
            return false;
        }

        /// <summary>
        /// set the selection to the specified squadron
        /// </summary>
        /// <param name="aID">Squadron ID to set selection to</param>
        public void SetSquadronSelect(int aID)
        {
            // Takes a squadron ID, not an index, and stores the matching index. An unknown ID
            // clears the selection to -1.
            int idx = FindSquadronID(aID);
            if (idx < 0)
            {
                mCurIdx = -1;
                return;
            }
            mCurIdx = idx;
        }

        /// <summary>
        /// Draw the list
        /// </summary>
        /// <param name="gameTime">Time</param>
        /// <param name="aSpriteBatch">Sprite batch</param>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                BattleDisplaySquadron bds = mTheList[i];
                // Empty squadrons stay in the list but are not drawn.
                if (bds.SquadronValue.NumShips >= 1)
                {
                    // Every squadron is drawn in the one color derived from Side.
                    bds.Draw(gameTime, aSpriteBatch, Player.SideToColor(mSide, true));
                }
            }
        }

    } // End of BattleDisplaySquadronList
} // End of namespace
