/*
 * Models a fleet on the map: where it is and where it is heading, which side owns it, which way it
 * faces, and a list of squadrons grouped by ship class, with Power kept as the total ship count.
 * Adding and removing ships goes through FindClass to find the squadron for a class. SplitFleet
 * and MergeFleet build new fleets with the copying constructor, then move ship counts between them
 * with AddShips and RemoveShips. Display helpers turn the state into help text and a sprite-sheet
 * icon, and the logging methods dump it at a chosen depth. Several methods read shared static
 * state in Utility: the fleet, star and player lists, the fleet sprite sheet and the ID generator.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using NLog;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;

#endregion

namespace MidaRo.DelusReach {
    #region class Fleet

    [Serializable]
    public class Fleet : SurfaceItem {
        /// <summary>
        /// Used as the prefix of log messages and as the result of GetDerivedType.
        /// </summary>
        public static string CLASS_NAME = typeof(Fleet).Name;

        /// <summary>
        /// Marks a fleet with no ID yet. CheckValidity replaces it with a fresh ID from
        /// Utility.GetNextId.
        /// </summary>
        public const int INVALID = -1;

        public enum FSize {
            SML,
            MED,
            LRG
        }

        public enum Facing {
            L,
            R
        }

        private Vector2 mCurrentPos;
        private Vector2 mDestPos;
        private bool mIsMoving;
        private Player.SideColor mSide;
        private string mFleetName;
        private Facing mFacing;
        private int mFleetID;
        private List<Squadron> mSquadronList;
        private bool mInScannerRange;
        private int mPower;
        private FSize mFSize;

        #region Properties

        public Vector2 CurrentPos {
            get {
                return (mCurrentPos);
            }
            set {
                mCurrentPos = value;
            }
        }

        public Vector2 DestPos {
            get {
                return (mDestPos);
            }
            set {
                mDestPos = value;
            }
        }

        public int FleetID {
            get {
                return mFleetID;
            }
            set {
                mFleetID = value;
            }
        }

        public Player.SideColor Side {
            get {
                return (mSide);
            }
            set {
                mSide = value;
            }
        }

        public string FleetName {
            get {
                return (mFleetName);
            }
            set {
                mFleetName = value;
            }
        }

        public List<Squadron> SquadronList {
            get {
                return (mSquadronList);
            }
            set {
                mSquadronList = value;
            }
        }

        public bool IsMoving {
            get {
                return (mIsMoving);
            }
            set {
                mIsMoving = value;
            }
        }
        /// <summary>
        /// Left out of XML serialization, so a fleet read back through the default constructor gets
        /// SML from Reset until SetFleetSize runs again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public FSize FSizeValue {
            get {
                return mFSize;
            }
            set {
                mFSize = value;
            }
        }

        public Facing FacingValue {
            get {
                return (mFacing);
            }
            set {
                mFacing = value;
            }
        }
        /// <summary>
        /// Also left out of XML; it is recomputed by SetPower as the total ship count and is not
        /// stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Power {
            get {
                return (mPower);
            }
            set {
                mPower = value;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public bool InScannerRange {
            get {
                return (mInScannerRange);
            }
            set {
                mInScannerRange = value;
            }
        }
        #endregion

        #region Constructors
        public Fleet() {
            Reset();
        }
        /// <summary>
        /// Set copies each squadron into a new list and computes Power. CheckValidity may then swap
        /// the ID for a fresh one if it is INVALID or already used in Utility.mFleetList.
        /// </summary>
        public Fleet(Vector2 aCurrentPos, Vector2 aDestPos, int aFleetID, Player.SideColor aSide, string aName, List<Squadron> aSquadronList, bool aIsMoving, Facing aFacing, bool aInScannerRange) {
            Set(aCurrentPos, aDestPos, aFleetID, aSide, aName, aSquadronList, aIsMoving, aFacing, aInScannerRange);
            if (!CheckValidity()) {
                throw new Exception("Invalid fleet");
            }
        }

        /// <summary>
        /// Takes its values from aItem through Set(Fleet), including Power and FSize, without
        /// recomputing them.
        /// </summary>
        public Fleet(Fleet aItem) {
            Set(aItem);
        }
        #endregion

        #region Public Methods
        #region When changing this class you must also change:
        // ToString
        // LogitDetailToString
        #endregion

        public override string ToString() {
            // A null list is shown as "null", otherwise as its count, e.g. "(3)", not the
            // squadrons themselves.
            string squadlist = "null";
            if (mSquadronList != null) {
                squadlist = "(" + mSquadronList.Count + ")";
            }
            return "Current=" + mCurrentPos + ", Dest=" + mDestPos + "  FleetID=" + mFleetID + ", Side=" + mSide + ", Name='" + mFleetName +
                "', SquadronList=" + squadlist;
        }

        /// <summary>
        /// Any value other than LRG or MED, SML included, falls through to "Small".
        /// </summary>
        public static string FSizeToString(FSize aSz) {
            switch (aSz) {
                case FSize.LRG:
                    return "Large";
                case FSize.MED:
                    return "Medium";
            }
            return "Small";
        }

        /// <summary>
        /// Uses the player's name when the side maps to a player, else the side enum text. Uses the
        /// star name when the position matches a star system, else the raw vector.
        /// </summary>
        public string HelpString() {
            string sidestr;
            Player p = Utility.mAllList.GetPlayerFromSide(mSide);
            if (p == null) {
                sidestr = (mSide.ToString());
            }
            else {
                sidestr = p.Name;
            }

            string curloc = mCurrentPos.ToString();
            int curstar = Utility.mStList.FindSysAt(mCurrentPos);
            if (curstar >= 0) {
                curloc = Utility.mStList.GetItem(curstar).StarName;
            }

            string dest = DestString(true);

            // The ship count is shown only in debug view or when this fleet's side belongs to the
            // current player, so other fleets show size class only.
            if (Utility.mDebugView || sidestr == Utility.mAllList.GetCurPlayer().Name) {
                return FSizeToString(mFSize) + " " + sidestr + " fleet at " + curloc + " (" + GetNumShips() + " ships), " + dest;
            }
            return FSizeToString(mFSize) + " " + sidestr + " fleet at " + curloc + ", " + dest;
        }

        /// <summary>
        /// A stopped fleet always reads "in orbit". A moving one gives the star name at the
        /// destination or, off-star, the vector, with a "moving to " prefix only when aFull is
        /// true.
        /// </summary>
        public string DestString(bool aFull) {
            string str;
            if (mIsMoving) {
                string dstnm = mDestPos.ToString();
                int dstar = Utility.mStList.FindSysAt(mDestPos);
                if (dstar >= 0) {
                    dstnm = Utility.mStList.GetItem(dstar).StarName;
                }
                else {
                    dstnm = mDestPos.ToString();
                }
                if (aFull) {
                    str = "moving to " + dstnm;
                }
                else {
                    str = dstnm;
                }
            }
            else {
                str = "in orbit";
            }
            return str;
        }

        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            string str = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, str);
        }

        /// <summary>
        /// Returns an empty string when aLevel is not enabled for the logger, so no text is built.
        /// MINIMUM gives the one-line ToString form, and other depths give a multi-line block.
        /// </summary>
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }
            sb.AppendLine(aIndent + aHeader + " Fleet (" + aDepth + "):");
            sb.AppendLine(aIndent + "    Current=" + mCurrentPos + ", Dest=" + mDestPos);
            sb.AppendLine(aIndent + "    Side=" + mSide + ", Name='" + mFleetName + "', IsMoving=" + mIsMoving + ", FleetID=" + mFleetID);
            sb.AppendLine(aIndent + "    Facing=" + mFacing + ", FSize=" + mFSize + ", Power=" + Power);

            if (mSquadronList == null) {
                sb.AppendLine(aIndent + "    SquadronList: null");
            }
            else {
                sb.AppendLine(aIndent + "    SquadronList: item count=" + mSquadronList.Count() + ":");
                for (int ii = 0; ii < mSquadronList.Count; ii++) {
                    string xstr;
                    // Each squadron is logged one step shallower than the fleet: MAX stays MAX,
                    // FULL becomes MODERATE, MODERATE becomes MINIMUM. Any other depth prints
                    // "unknown" for each squadron.
                    switch (aDepth) {
                        case IdLibrary.LogDocDepth.MAX:
                            xstr = mSquadronList[ii].LogitDetailToString(aLevel, aIndent + "    ", "[" + ii + "]:", aDepth);
                            break;
                        case IdLibrary.LogDocDepth.FULL:
                            xstr = mSquadronList[ii].LogitDetailToString(aLevel, aIndent + "    ", "[" + ii + "]:", IdLibrary.LogDocDepth.MODERATE);
                            break;
                        case IdLibrary.LogDocDepth.MODERATE:
                            xstr = mSquadronList[ii].LogitDetailToString(aLevel, aIndent + "    ", "[" + ii + "]:", IdLibrary.LogDocDepth.MINIMUM);
                            break;
                        default:
                            xstr = "unknown";
                            break;
                    }
                    sb.AppendLine(xstr);
                }
                sb.AppendLine(aIndent + "End of SquadronList");
            }
            return (sb.ToString());
        }

        /// <summary>
        /// Returns the index of the first squadron whose ShipClass equals aShipClass, or -1.
        /// Callers rely on -1 to decide between creating a squadron and changing one.
        /// </summary>
        public int FindClass(string aShipClass) {
            for (int ii = 0; ii < mSquadronList.Count; ii++) {
                if (mSquadronList[ii].ShipClass == aShipClass) {
                    return ii;
                }
            }
            return -1;
        }

        /// <summary>
        /// A class not yet in the fleet gets a new squadron on this fleet's side with a fresh ID
        /// from Utility.GetNextId. Otherwise the existing squadron grows. Power is recomputed
        /// either way.
        /// </summary>
        public void AddShips(int aNumShips, string aShipClass) {
            int sqidx = FindClass(aShipClass);

            if (sqidx < 0) {
                Squadron sqd;
                int newid = Utility.GetNextId();
                sqd = new Squadron(aNumShips, aShipClass, mSide, newid, -1, 100, 29);
                mSquadronList.Add(sqd);
            }
            else {
                mSquadronList[sqidx].AddShips(aNumShips);
            }
            SetPower();
        }

        /// <summary>
        /// Returns false only when the squadron's RemoveShips returns false and the whole fleet
        /// then has fewer than one ship. An unknown class is logged and counts as success.
        /// </summary>
        public bool RemoveShips(int aNumShips, string aShipClass, bool aRemoveEmpty) {
            int ii = FindClass(aShipClass);
            if (ii < 0) {
                logger.Info(CLASS_NAME + ".RemoveShips: ShipClass '" + aShipClass + "' not present. Returning true");
                return true;
            }
            bool retv = mSquadronList[ii].RemoveShips(aNumShips);
            if (!retv) {
                // With aRemoveEmpty false the squadron stays in the list, which keeps index-based
                // loops over the list, as in SplitFleet, from shifting.
                if (aRemoveEmpty) {
                    mSquadronList.RemoveAt(ii);
                }
                // Power is not recomputed here, so it keeps the count from before the removal
                // until SetPower runs through another call.
                if (GetNumShips() < 1) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Remove all ships from the fleet
        /// </summary>
        public void RemoveAllShips() {

            // The increment clause decrements and then increments, so ii stays 0. Each pass
            // removes the head of the list until it is empty.
            for (int ii = 0; ii < mSquadronList.Count; ii--, ii++) {
                mSquadronList.RemoveAt(ii);
            }
        }

        /// <summary>
        /// Both results start as copies of this fleet; this fleet itself is not changed. The new
        /// fleet gets a fresh ID and is emptied, then each squadron's selected ships (CurShips)
        /// move from the depleted copy to the new one. Either result is set to null if it ends with
        /// no ships. It always returns true.
        /// </summary>
        public bool SplitFleet(ref Fleet aDepletedFleet, ref Fleet aNewFleet) {
            aDepletedFleet = new Fleet(this);
            aNewFleet = new Fleet(this);
            aNewFleet.FleetID = Utility.GetNextId();
            aNewFleet.RemoveAllShips();

            for (int ii = 0; ii < aDepletedFleet.SquadronList.Count; ii++) {
                Squadron sqd = aDepletedFleet.SquadronList[ii];
                int nmcur = sqd.CurShips;
                // The selection is capped at the squadron's size. For example, with NumShips 5 and
                // CurShips 3 the depleted fleet keeps 2 and the new fleet gets 3. With CurShips 7
                // all 5 move.
                if (nmcur > sqd.NumShips) {
                    nmcur = sqd.NumShips;
                }
                // The selection is cleared on the depleted copy so its squadrons come back with
                // nothing chosen.
                sqd.CurShips = 0;
                if (nmcur > 0) {
                    string scls = sqd.ShipClass;
                    aDepletedFleet.RemoveShips(nmcur, scls, false);
                    aNewFleet.AddShips(nmcur, scls);
                }
            }
            // Squadrons emptied by the moves were kept during the loop to keep indices stable, and
            // are dropped only now.
            aDepletedFleet.RemoveEmptySquadrons();
            aNewFleet.SetCurShips(false);

            if (aDepletedFleet.GetNumShips() < 1) {
                aDepletedFleet = null;
            }
            if (aNewFleet.GetNumShips() < 1) {
                aNewFleet = null;
            }
            return true;
        }

        /// <summary>
        /// Remove all squadrons that contain no ships
        /// </summary>
        private void RemoveEmptySquadrons() {
            // Empty squadrons are gathered first and removed afterwards, so the list is not
            // changed while the index loop walks it.
            List<Squadron> cleansqd = new List<Squadron>();
            int ii;

            for (ii = 0; ii < mSquadronList.Count; ii++) {
                if (mSquadronList[ii].NumShips < 1) {
                    cleansqd.Add(mSquadronList[ii]);
                }
            }
            foreach (Squadron sqd in cleansqd) {
                mSquadronList.Remove(sqd);
            }
        }

        /// <summary>
        /// The new list holds the same Squadron objects that aFleet returns from GetItem, so both
        /// fleets share them. Power is refreshed only when aUpdateStatus is true.
        /// </summary>
        public void CopySquadrons(Fleet aFleet, bool aUpdateStatus) {
            mSquadronList = new List<Squadron>();
            for (int ii = 0; ii < aFleet.GetCount(); ii++) {
                mSquadronList.Add(aFleet.GetItem(ii));
            }
            if (aUpdateStatus) {
                UpdateStatus();
            }
        }

        /// <summary>
        /// Add the squadrons and ships from aOtherFleet to "this" fleet, copying result to aEnhancedFleet
        /// </summary>
        public bool MergeFleet(ref Fleet aEnhancedFleet, Fleet aOtherFleet) {
            // The result starts as a copy of this fleet and takes each of aOtherFleet's squadrons
            // by class through AddShips. Classes already present grow, and new ones get new
            // squadrons with fresh IDs. Neither source fleet is changed.
            aEnhancedFleet = new Fleet(this);

            for (int ii = 0; ii < aOtherFleet.SquadronList.Count; ii++) {
                Squadron sqd = aOtherFleet.SquadronList[ii];
                aEnhancedFleet.AddShips(sqd.NumShips, sqd.ShipClass);
            }

            return true;
        }

        public override string GetDerivedType() {
            return CLASS_NAME;
        }

        public int GetCount() {
            return mSquadronList.Count;
        }

        /// <summary>
        /// An index at or beyond the count returns null instead of throwing.
        /// </summary>
        public Squadron GetItem(int idx) {
            if (idx >= mSquadronList.Count) {
                return null;
            }
            return mSquadronList[idx];
        }

        public void SetCurShips(bool aSelectAll) {
            foreach (Squadron sqd in mSquadronList) {
                sqd.SetCurShips(aSelectAll);
            }
        }

        public void SetCurShips(int aCnt) {
            foreach (Squadron sqd in mSquadronList) {
                sqd.SetCurShips(aCnt);
            }
        }

        /// <summary>
        /// Sums NumShips over all squadrons, which is the same figure SetPower stores in Power.
        /// </summary>
        public int GetNumShips() {
            int num = 0;

            for (int ii = 0; ii < mSquadronList.Count; ii++) {
                num += mSquadronList[ii].NumShips;
            }
            return num;
        }

        /// <summary>
        /// Compares the truncated integer coordinates. A fleet at (10.7, 5.2) given (10, 5) counts
        /// as already there, so it stops moving and its destination becomes its exact current
        /// position.
        /// </summary>
        public void SetDest(int aX, int aY) {
            int curx = (int)(CurrentPos.X);
            int cury = (int)(CurrentPos.Y);

            if ((curx == aX) && (cury == aY)) {
                mIsMoving = false;
                mDestPos = mCurrentPos;
                return;
            }

            mIsMoving = true;
            mDestPos = new Vector2(aX, aY);
        }

        /// <summary>
        /// Placing the fleet also ends any move, since the destination is set to the new position.
        /// </summary>
        public void SetCurrentPos(Vector2 aNewPos) {
            mCurrentPos = aNewPos;
            mIsMoving = false;
            mDestPos = mCurrentPos;
        }

        public int FindFleetIcon(SpriteSheetList aFleetSheet) {
            return FindFleetIcon(aFleetSheet, mSide, mIsMoving, mFSize, mFacing);
        }

        /// <summary>
        /// Builds the icon name from side, size, facing and motion, e.g. an unowned, small,
        /// right-facing, stopped fleet gives "GRAYSMLRSTILL". It returns -1 when the sheet is null
        /// or empty or has no such name.
        /// </summary>
        public static int FindFleetIcon(SpriteSheetList aFleetSheet, Player.SideColor aSide, bool aIsMoving, FSize aFSize, Facing aFacing) {
            if (aFleetSheet == null || aFleetSheet.GetCount() < 1) {
                logger.Error(CLASS_NAME + ".FindDisplayFleetIcon: Null/Empty fleet sheet. returning -1");
                return -1;
            }

            string side = "GRAY";
            if (aSide != Player.SideColor.INVALID) {
                side = aSide.ToString();
            }

            string dirn = "STILL";
            if (aIsMoving) {
                dirn = "MOV";
            }

            string str = side + aFSize.ToString() + aFacing.ToString() + dirn;
            int icon = aFleetSheet.FindName(str);
            if (icon < 0) {
                logger.Error(CLASS_NAME + ".FindFleetIcon: Can't find '" + str + "' in fleet sheet. returning -1");
                return -1;
            }
            return icon;
        }

        public static Rectangle FindIconSourceRectangle(Fleet aFleet) {
            return aFleet.FindIconSourceRectangle();
        }

        /// <summary>
        /// Falls back to a 44x44 rectangle at the origin when no icon is found, so drawing still
        /// has a source area.
        /// </summary>
        public Rectangle FindIconSourceRectangle() {
            int icon = FindFleetIcon(Utility.mFleetSheet);
            if (icon == -1) {
                return (new Rectangle(0, 0, 44, 44));
            }

            SpriteSheetItem ssi = Utility.mFleetSheet.GetItem(icon);
            return ssi.Rect;
        }

        public void UpdateStatus() {
            SetPower();
        }

        public void SetFleetID(int aNewId) {
            mFleetID = aNewId;
        }

        /// <summary>
        /// It returns true on every path. An ID that is INVALID, or that clashes with a fleet in
        /// Utility.mFleetList, is replaced with a fresh one from Utility.GetNextId.
        /// </summary>
        public bool CheckValidity() {
            if (FleetID != INVALID) {
                int idx = Utility.mFleetList.FindFleetID(FleetID);
                if (idx >= 0) {
                    int newid = Utility.GetNextId();
                    logger.Error(CLASS_NAME + ".AddItem: New fleet with ID " + mFleetID + " conflicts with existing fleet, using ID " + newid + "instead!");
                    SetFleetID(newid);
                }
            }
            else {
                int newid = Utility.GetNextId();
                logger.Debug(CLASS_NAME + ".AddItem: New fleet has no ID, using ID " + newid + "instead!");
                SetFleetID(newid);
            }
            return true;
        }

        /// <summary>
        /// Sizes the fleet against the strongest fleet's power. With aHighestPower 40, a power of
        /// 30 or more is LRG, 20 to 29 is MED, and below 20 is SML. A highest of 0 makes any
        /// non-negative power LRG.
        /// </summary>
        public void SetFleetSize(int aHighestPower) {

            if ((double)mPower >= (double)(0.75 * aHighestPower)) {
                mFSize = FSize.LRG;
                return;
            }
            if ((double)mPower >= (double)(0.5 * aHighestPower)) {
                mFSize = FSize.MED;
                return;
            }
            mFSize = FSize.SML;
            return;
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet checked. Returns true when no
        /// squadrons are left, in which case Power is not recomputed. Otherwise it recomputes Power
        /// and returns false.
        /// </summary>
        public bool CleanSlots() {

            for (int ii = mSquadronList.Count - 1; ii >= 0; ii--) {
                if (mSquadronList[ii].NumShips < 1) {
                    mSquadronList.RemoveAt(ii);
                }
            }
            if (mSquadronList.Count < 1) {
                return true;
            }
            SetPower();
            return false;
        }

        #endregion

        #region Private Methods
        #region When changing these values be sure to update appropriate methods:
        // Reset
        // Set
        // ToString
        // LogitDetailToString
        #endregion

        private void Reset() {
            // Sets the defaults used by the parameterless constructor: position and destination
            // (-1, -1), no ID and no side, an empty squadron list, facing right, small, power 0.
            base.Reset();
            mCurrentPos = new Vector2(-1, -1);
            mDestPos = new Vector2(-1, -1);
            mFleetID = INVALID;
            mSide = Player.SideColor.INVALID;
            mFleetName = "";
            mSquadronList = new List<Squadron>();
            mIsMoving = false;
            mFacing = Facing.R;
            mInScannerRange = false;
            mFSize = FSize.SML;
            mPower = 0;
        }

        /// <summary>
        /// Unlike Set(Fleet), this resets size to SML and recomputes Power from the copied
        /// squadrons, since the caller gives no size or power.
        /// </summary>
        private void Set(Vector2 aCurrentPos, Vector2 aDestPos, int aFleetID, Player.SideColor aSide, string aName, List<Squadron> aSquadronList, bool aIsMoving, Facing aFacing, bool aInScannerRange) {
            mCurrentPos = aCurrentPos;
            mDestPos = aDestPos;
            mFleetID = aFleetID;
            mSide = aSide;
            mFleetName = aName;
            mSquadronList = new List<Squadron>();
            if (aSquadronList != null) {
                foreach (Squadron sqd in aSquadronList) {
                    mSquadronList.Add(new Squadron(sqd));
                }
            }
            mIsMoving = aIsMoving;
            mFacing = aFacing;
            mInScannerRange = aInScannerRange;
            mFSize = FSize.SML;
            SetPower();
        }
        /// <summary>
        /// Builds a new list of new Squadron objects from the source's squadrons. Power and size
        /// are taken as stored, not recomputed.
        /// </summary>
        public void Set(Fleet from) {
            mCurrentPos = from.mCurrentPos;
            mDestPos = from.mDestPos;
            mFleetID = from.mFleetID;
            mSide = from.mSide;
            mFleetName = from.mFleetName;
            mSquadronList = new List<Squadron>();
            if (from.mSquadronList != null) {
                foreach (Squadron sqd in from.mSquadronList) {
                    mSquadronList.Add(new Squadron(sqd));
                }
            }
            mIsMoving = from.mIsMoving;
            mFacing = from.mFacing;
            mInScannerRange = from.mInScannerRange;
            mPower = from.mPower;
            mFSize = from.mFSize;
        }

        private void SetPower() {
            mPower = 0;
            for (int ii = 0; ii < mSquadronList.Count; ii++) {
                mPower += mSquadronList[ii].NumShips;
            }
        }

        /// <summary>
        /// Return true if successful
        /// </summary>
        public bool RemoveWeakestShips(int aCount, ShipClassList aClasses) {
            int cnt = 0;
            int maxloop = 0;
            // Checks up front that the fleet holds at least aCount ships. Each pass then removes
            // as many as possible from the squadron whose class has the lowest power, until aCount
            // ships are gone.
            if (GetNumShips() < aCount) {
                logger.Error("RemoveWeakestShips: Not enough ships (want " + aCount + ")");
                return false;
            }

            while (cnt < aCount) {
                maxloop++;
                // The loop stops after 100 passes, which bounds the work if a pass removes no
                // ships.
                if (maxloop > 100) {
                    logger.Error("RemoveWeakestShips: looped too many times");
                    return false;
                }
                int idx = FindWeakestClass(aClasses);
                if (idx < 0) {
                    logger.Error("RemoveWeakestShips: Cannot find weakest class");
                    return false;
                }
                Squadron sq = mSquadronList[idx];
                // The squadron's class must also be found in aClasses for this side. Otherwise the
                // removal stops and returns false, and ships already removed stay removed.
                int scdx = aClasses.FindClass(mSide, sq.ShipClass);
                if (scdx < 0) {
                    logger.Error("RemoveWeakestShips: Cannot find class '" + sq.ShipClass + "'");
                    return false;
                }
                ShipClassItem sci = aClasses.GetItem(scdx);

                try {
                    // Predicate delegate - an anonymous method to find the squadron containing this class
                    Squadron sx = mSquadronList.Find(delegate(Squadron x) { return x.ShipClass == sci.ShipClass; });
                    // Takes the smaller of what is still owed and what the squadron holds. For
                    // example, with 5 to remove and 3 ships in the weakest squadron, this pass
                    // removes 3 and the next pass takes 2 from the next weakest.
                    int num = aCount - cnt;
                    if (num > sx.NumShips) {
                        num = sx.NumShips;
                    }
                    cnt += num;

                    bool bv = sx.RemoveShips(num);
                    if (!bv) {
                        mSquadronList.Remove(sx);
                    }
                }
                catch (Exception ex) {
                    logger.Error("RemoveWeakestShips: Find class '" + sci.ShipClass + "' returned ex: " + ex.Message);
                    return false;
                }
            }
            return (true);
        }

        /// <summary>
        /// Returns the index of the squadron whose class has the lowest GetPower for this side,
        /// keeping the first on ties. Returns -1 if the list is empty or no class is found in
        /// aClasses. Classes with power of 999999 or more are never chosen.
        /// </summary>
        public int FindWeakestClass(ShipClassList aClasses) {
            int power = 999999;
            int retv = -1;
            for (int ii = 0; ii < mSquadronList.Count; ii++) {
                Squadron sq = mSquadronList[ii];
                int scdx = aClasses.FindClass(mSide, sq.ShipClass);
                if (scdx >= 0) {
                    ShipClassItem sci = aClasses.GetItem(scdx);
                    if (sci.GetPower() < power) {
                        power = sci.GetPower();
                        retv = ii;
                    }
                }
            }
            return retv;
        }

        /// <summary>
        /// The side is set on each squadron as well as on the fleet, so squadrons keep matching
        /// their fleet's owner.
        /// </summary>
        internal void ChangeOwner(Player.SideColor aToSide) {
            mSide = aToSide;
            for (int ii = 0; ii < mSquadronList.Count; ii++) {
                Squadron sqd = mSquadronList[ii];
                sqd.Side = aToSide;
            }
        }
        #endregion

    } // END - class Fleet
    #endregion

} // end namespace
