/*
 * Holds one squadron's on-screen battle presentation: the ship image, its class name label and its
 * ship count, all placed around a stored centre point. Constructors and the private Set methods
 * assign the squadron, centre, font and facing, then call SetDerived. SetDerived fills in the
 * squadron ID and the image, label and count positions, and uses SetShipImageLoc as its first step
 * to centre the image on the centre point. Draw reads those positions each frame and MouseInImage
 * hit-tests against the image corner. LaunchTorpedo builds a Torpedo at the centre, counts down
 * the squadron's remaining torpedoes and schedules the next launch.
 */
namespace MidaRo.DelusReach {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System.Xml.Serialization;
    using NLog;
    using MidaRo.ScXnaLib;

    [Serializable]
    public class BattleDisplaySquadron : ScXnaLib.SurfaceItem {
        /// <summary>
        /// A reference type (Reset sets it to null), so the HP and torpedo changes made through it
        /// are seen by every holder of the same Squadron.
        /// </summary>
        private Squadron mSquadron;
        /// <summary>
        /// Top-left corner where the image is drawn, derived from mShipImageLocCenter by
        /// SetShipImageLoc; (-1, -1) means no position.
        /// </summary>
        private Vector2 mShipImageLoc;
        /// <summary>
        /// Centre point from which the image corner and both text positions are derived.
        /// </summary>
        private Vector2 mShipImageLocCenter;
        private SpriteFont mFont;
        private Fleet.Facing mFacing;
        private int mDisplaySquadronID;
        private Vector2 mDisplayClassLoc;
        private Vector2 mNumShipsLoc;

        /// <summary>
        /// Used as the prefix of this class's log messages and returned by GetDerivedType.
        /// </summary>
        public static string CLASS_NAME = typeof(BattleDisplaySquadron).Name;

        /**
         * ************************************************************
         * @return mDisplaySquadronID
         */
        public int DisplaySquadronID {
            get { return mDisplaySquadronID; }
            // A value set here is replaced by the squadron's GroupID, or by -1 without a squadron,
            // the next time SetDerived runs.
            set { mDisplaySquadronID = value; }
        } // DisplaySquadronID

        /**
         * ************************************************************
         * @return mFont
         */
        public SpriteFont FontValue {
            get { return mFont; }
            set { mFont = value; }
        } // FontValue

        /**
         * ************************************************************
         * @return mFacing
         */
        public Fleet.Facing FacingValue {
            get { return mFacing; }
            set { mFacing = value; }
        } // FacingValue

        /**
         * ************************************************************
         * @return mSquadron
         */
        public Squadron SquadronValue {
            get { return mSquadron; }
            set { mSquadron = value; }
        } // SquadronValue

        /**
         * ************************************************************
         * @return mNumShipsLoc
         */
        public Vector2 NumShipsLoc {
            get { return mNumShipsLoc; }
            set { mNumShipsLoc = value; }
        } // NumShipsLoc

        /**
         * ************************************************************
         * @return mShipImageLoc
         */
        [XmlIgnore]
        public Vector2 ShipImageLoc {
            get { return mShipImageLoc; }
        } // ShipImageLoc

        /// <summary>
        /// This attribute belongs to ShipImageLocCenter below; the doc comment between them does
        /// not change what it applies to.
        /// </summary>
        [XmlIgnore]
        /**
         * ************************************************************
         * @return mShipImageLocCenter
         */
        public Vector2 ShipImageLocCenter {
            get { return mShipImageLocCenter; }
            set {
                mShipImageLocCenter = value;
                // Only the image corner is recomputed here; the class label and count positions
                // keep their old values until SetDerived runs.
                SetShipImageLoc();
            }
        } // ShipImageLocCenter

        /**
         * ************************************************************
         * @return mDisplayClassLoc
         */
        public Vector2 DisplayClassLoc {
            get { return mDisplayClassLoc; }
            set { mDisplayClassLoc = value;}
        } // DisplayClassLoc

        /**
         * ************************************************************
         */
        public BattleDisplaySquadron()
            : base() {
            // Reset leaves the squadron null, so SetDerived sets every derived position to (-1,
            // -1) and the ID to -1.
            this.Reset();
        } // BattleDisplaySquadron

        /**
         * ************************************************************
         * @param aSquadron
         * @param aShipImageLoc
         * @param aFont
         * @param aFacing
         * @return
         */
        public BattleDisplaySquadron(Squadron aSquadron, Vector2 aShipImageLoc,
                                SpriteFont aFont, Fleet.Facing aFacing) {
            this.Set(aSquadron, aShipImageLoc, aFont, aFacing);
            // Runs after Set so the squadron is known; it overwrites the passed squadron's
            // CurrentHp with the class maximum, so building a display restores the squadron to
            // full HP.
            this.SetHpToMax();
        } // BattleDisplaySquadron

        /**
         * ************************************************************
         * @param aItem
         */
        public BattleDisplaySquadron(BattleDisplaySquadron aItem) {
            // Takes the source's squadron, centre, font and facing and recomputes the rest, so the
            // derived values match those four even if the source's were changed through their
            // setters.
            this.Set(aItem);
        } // BattleDisplaySquadron

        /**
         * ************************************************************
         */
        public bool CheckValidity() {
            // Only the font is checked; a null squadron still counts as valid.
            bool retVal = true;

            if (this.mFont == null) {
                retVal = false;
            }

            return retVal;
        } // CheckValidity

        /**
         * ************************************************************
         */
        public void SetShipImageLoc() {
            // A negative centre coordinate marks an unplaced item, and the corner gets the same
            // (-1, -1) sentinel.
            if (this.mShipImageLocCenter.X < 0 || this.mShipImageLocCenter.Y < 0) {
                this.mShipImageLoc = new Vector2(-1, -1);
                return;
            }
            if (this.mSquadron == null || this.mSquadron.ShipClass == null || this.mSquadron.ShipClass.Length < 1) {
                // Without a ship class the image is taken to be 90 by 90, so the corner sits 45
                // pixels up and left of the centre.
                this.mShipImageLoc = this.mShipImageLocCenter + new Vector2(-45, -45);
                return;
            }
            Texture2D tTex = this.mSquadron.GetSquadronImage(this.mFacing);
            if (tTex == null) {
                this.mShipImageLoc = this.mShipImageLocCenter + new Vector2(-45, -45);
                return;
            }
            // Centres the texture using integer halves: centre (200, 150) with an 81 by 60 texture
            // gives 81 / 2 = 40 and a corner of (160, 120).
            this.mShipImageLoc = new Vector2(this.mShipImageLocCenter.X - (tTex.Width / 2),
                this.mShipImageLocCenter.Y - (tTex.Height / 2));
        } // SetShipImageLoc

        /**
         * ************************************************************
         * @param aMouseState
         * 
         * Note: Could probably also be handled by SurfaceItem
         */
        public bool MouseInImage(MouseState aMouseState) {
            // The hit area is a 60 by 30 box offset 15 right and 30 down from the image corner,
            // not the whole image; with the corner at (100, 100) it covers x 115 to 174 and y 130
            // to 159.
            Rectangle rect = new Rectangle(((int)this.mShipImageLoc.X) + 15, ((int)this.mShipImageLoc.Y) + 30, 60, 30);

            if (rect.Contains(aMouseState.X, aMouseState.Y)) {
                return true;
            }

            return false;
        } // MouseInImage

        /**
         * ************************************************************
         * @param gameTime
         * @param aSpriteBatch
         */
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Color aColor) {
            // Needs a non-null squadron, since the image lookup and both text strings below read
            // from it.
            Texture2D tTex = this.GetBattleDisplaySquadronImage();
            if (tTex == null) {
                // A missing class image is replaced by the PlayerBack texture so something is
                // still drawn.
                tTex = Utility.mTextureList.GetTexture2D("PlayerBack");
            }
            // The image itself is never tinted; aColor only applies to the two text strings.
            aSpriteBatch.Draw(tTex, this.mShipImageLoc, Color.White);
            aSpriteBatch.DrawString(this.mFont, 
                this.mSquadron.ShipClass, this.mDisplayClassLoc, 
                aColor);
            aSpriteBatch.DrawString(this.mFont, 
                this.mSquadron.NumShips.ToString(), 
                this.mNumShipsLoc, aColor);
        } // Draw

        /**
         * ************************************************************
         * @return
         */
        public override string ToString() {
            // Checks both the font and the squadron for null, so it can describe a freshly reset
            // item.
            string tStr = (this.mFont != null) ? "set" : "null";
            return String.Format("Squadron=[{0}], mShipImageLoc={1}, Font={2}', DisplayClassLoc={3}, " +
                "NumShipsLoc={4}, Facing={5}", 
                (this.mSquadron != null) ? this.mSquadron.ToString() : "null", this.mShipImageLoc, tStr, this.mDisplayClassLoc,
                this.mNumShipsLoc, this.mFacing);
        } // ToString

        /**
         * ************************************************************
         * Log it
         * @param indent
         * @param hdr
         * @param lvl
         * 
         * Logs the DelusReach.BattleDisplaySquadron object
         */
        public void Logit(string indent, string hdr, LogLevel lvl) {
            string tFontimp = (this.mFont != null) ? "set" : "null";
            // Requires a squadron to be set, since the squadron logs its own details first; the
            // lines after add this item's positions, font state, ID and facing.
            this.mSquadron.Logit(lvl, indent, "BSqd:", IdLibrary.LogDocDepth.MODERATE);
            logger.Log(lvl, "{0}  ShipImageLoc={1}, Font={2}'", 
                indent, this.mShipImageLoc, tFontimp);
            logger.Log(lvl, "{0}  DisplayClassLoc={1}, NumShipsLoc={2}",
                indent, this.mDisplayClassLoc, this.mNumShipsLoc);
            logger.Log(lvl, "{0}  DisplaySquadronID={1}, Facing={2}", 
                indent, this.mDisplaySquadronID, 
                this.mFacing);
        } // Logit

        /**
         * ************************************************************
         * Abbreviated logit
         * @param indent
         * @param hdr
         * @param lvl
         * 
         * Logs the DelusReach.BattleDisplaySquadron object
         */
        public void LogitL(string indent, string hdr, LogLevel lvl) {
            // Shows the squadron only as its CurShips count, or null when none is set.
            string tStr = (this.mSquadron != null) ? "(" + this.mSquadron.CurShips + " ships)" : "null";
            logger.Log(lvl, "{0}{1}Squadron={2}, ShipImageLoc={3}, DisplaySquadronID={4}",
                indent, hdr, tStr, this.mShipImageLoc, this.mDisplaySquadronID);
        } // LogitL

        /**
         * ************************************************************
         * @return CLASS_NAME
         */
        public override string GetDerivedType() {
            // Returns the shared class name so callers can tell this SurfaceItem subtype apart.
            return BattleDisplaySquadron.CLASS_NAME;
        } // GetDerivedType

        /**
         * ************************************************************
         * @param aToList - the targetlist (the targetlist of the 
         *      receiving ship, the launching ship is on the
         *      opposite list)
         * @param aTargetId
         * @param aDisplay
         * 
         * Note: The launching ship is on the opposite list from the target
         *
         * After the call, the int mSquadron.TorpLeft is decremented by 1
         */
        public Torpedo LaunchTorpedo(BattleDisplaySquadronList aToList, int aTargetId, bool aDisplay) {
            // Class data supplies both the per-ship payload and the Movement value used to delay
            // the next launch.
            ShipClassItem tType = this.SquadronValue.GetShipClassInfo();
            // One torpedo object carries the whole squadron's payload: a payload of 2 per ship
            // with 3 ships gives 6.
            int tNumTorps = tType.MaxPayload * this.mSquadron.NumShips;
            tType.Logit(LogLevel.Debug, "", "LaunchTorpedo:",
                IdLibrary.LogDocDepth.MODERATE);
            // The torpedo starts at the image centre and is given the receiving side's list and
            // the target ID.
            Torpedo tTorp = new Torpedo(this.mShipImageLocCenter, 
                true, Utility.mTextureList.GetTexture2D("torpedostrip"), "torpedostrip.png", "XML/torpedostrip.xml", 
                aToList, aTargetId, 
                true, tNumTorps, 10, 
                aDisplay
                );
            // Reading the first item of aToList means the target list must not be empty when this
            // runs.
            logger.Debug(CLASS_NAME + ".LaunchTorpedo:1: Upd=" + this.mSquadron.LaunchUpdate + ", NumShips=" +
                    this.mSquadron.NumShips + " (Pay " + tNumTorps + "), TargetId=" + aTargetId + 
                    " (" + aToList.GetItem(0).SquadronValue.Side + "), TorpLeft=" + this.mSquadron.TorpLeft);
            // Decremented before the check, so the launch that uses the last torpedo schedules
            // nothing further.
            this.mSquadron.TorpLeft--;
            if (this.mSquadron.TorpLeft > 0) {
                int tWidth = ScreenDimensions.mClientWidth / 10;
                // The next launch is pushed back by a tenth of the client width divided by three,
                // plus Utility.random.Next(40) minus 10, minus the class Movement; with width
                // 1200, a draw of 30 and Movement 5 that is 40 + 20 - 5 = 55.
                this.mSquadron.LaunchUpdate += ((tWidth / 3) + (Utility.random.Next(40) - 10) - tType.Movement);
                logger.Debug(CLASS_NAME + ".LaunchTorpedo:2: Next Torp at Upd=" + this.mSquadron.LaunchUpdate);
            }
            return tTorp;
        } // LaunchTorpedo

        /**
         * ************************************************************
         * @return
         */
        public Texture2D GetBattleDisplaySquadronImage() {
            // Looks the class up by side and class name in the global class list; a negative index
            // means it was not found.
            int i = Utility.mClassList.FindClass(this.mSquadron.Side, this.mSquadron.ShipClass);
            ShipClassItem sc;

            if (i >= 0) {
                sc = Utility.mClassList.GetItem(i);
            } else {
                // Falls back to the first class in the list and logs a warning, so an unknown
                // class still draws a ship image.
                sc = Utility.mClassList.GetItem(0);
                logger.Warn(CLASS_NAME + ".GetBattleDisplaySquadronImage: Can't find side " + this.mSquadron.Side + ", class '"
                    + this.mSquadron.ShipClass + "', using 0");
            }
            // Any facing other than L uses the right-facing image.
            if (this.mFacing == Fleet.Facing.L) {
                return sc.LShipImage;
            } else {
                return sc.RShipImage;
            }
        } // GetBattleDisplaySquadronImage

        /**
         * ************************************************************
         * @param aNewLoc
         * 
         * Updates the ship's image location to aNewLoc
         */
        public void UpdateLocation(Vector2 aNewLoc) {
            // SetDerived recomputes the image location from the stored centre, so the centre is
            // moved by the same step as the image.
            this.mShipImageLocCenter += aNewLoc - this.mShipImageLoc;
            this.SetDerived();
        } // UpdateLocation

        /**
         * ************************************************************
         * 
         * Sets mSquad.CurrentHp to the Max for that ship
         */
        public void SetHpToMax() {
            // Without a squadron there is nothing to update.
            if (this.mSquadron == null) {
                return;
            }
            ShipClassItem sc = this.mSquadron.GetShipClassInfo();
            if (sc == null) {
                // Without class data the squadron gets a fixed 100 HP.
                this.mSquadron.CurrentHp = 100;
                return;
            }
            this.mSquadron.CurrentHp = sc.MaxHp;
        } // SetHpToMax

        /**
         * ************************************************************
         * Set the derived local variables, based on the squadron value, etc.
         */
        public void SetDerived() {
            int tImgwd, tImgHt;

            // Everything derived is first set to sentinels, so a null squadron leaves the item
            // with ID -1 and all positions at (-1, -1).
            this.mDisplaySquadronID = -1;
            this.mDisplayClassLoc = new Vector2(-1, -1);
            this.mNumShipsLoc = new Vector2(-1, -1);
            this.mShipImageLoc = new Vector2(-1, -1);
            if (this.mSquadron == null) {
                return;
            }
            this.mDisplaySquadronID = this.mSquadron.GroupID;
            // The image corner must be computed first because the label and count positions below
            // are offsets from it.
            this.SetShipImageLoc();
            Texture2D tTex = this.mSquadron.GetSquadronImage(this.mFacing);
            if (tTex == null) {
                // A missing texture falls back to a 60 by 60 size, used for the layout below.
                tImgwd = 60;
                tImgHt = 60;
            } else {
                tImgwd = tTex.Width;
                tImgHt = tTex.Height;
            }
            // The font must be set here, since a non-null squadron always reaches MeasureString;
            // the label is centred vertically on the centre Y.
            Vector2 tXys = this.mFont.MeasureString(this.mSquadron.ShipClass);
            int tLoc2Yy = (int)(this.mShipImageLocCenter.Y - (tXys.Y / 2));
            int tLoc2Xx;
            if (this.mFacing == Fleet.Facing.L) {
                //Ship is Facing left, Squadron ID to the right of the ship
                tLoc2Xx = (int)(this.mShipImageLoc.X + tImgwd + 5);
            } else {
                //Ship is Facing right, Squadron ID to the left of the ship
                tLoc2Xx = (int)(this.mShipImageLoc.X - tXys.X - 5);
            }
            this.mDisplayClassLoc = new Vector2(tLoc2Xx, tLoc2Yy);

            int tNumXx, tNumYy;
            Vector2 tNums = this.mFont.MeasureString(this.mSquadron.NumShips.ToString());
            // The ship count sits inside the image's bottom-right corner with a 5 pixel inset:
            // corner (100, 100), an 80 by 60 image and text 10 by 14 give (165, 141).
            tNumXx = (int)this.mShipImageLoc.X + tImgwd - (int)tNums.X - 5;
            tNumYy = (int)this.mShipImageLoc.Y + tImgHt - (int)tNums.Y - 5;
            this.mNumShipsLoc = new Vector2(tNumXx, tNumYy);
        } // SetDerived

        /**
         * ************************************************************
         * Sets the squadron object to empty values
         */
        private void Reset() {
            // Clears the base SurfaceItem state before this class's fields are given defaults.
            base.Reset();
            this.mSquadron = null;
            this.mShipImageLocCenter = Vector2.Zero;
            // A default font is loaded even though no squadron is set, so CheckValidity passes
            // after a reset whenever GetFont returns a font.
            this.mFont = Utility.mFontList.GetFont("Consolas12Bold");
            this.mFacing = Fleet.Facing.R;
            // The squadron is null here, so this only writes the sentinel values.
            this.SetDerived();
        } // Reset

        /**
         * ************************************************************
         * Sets the squadron with the given info
         */
        private void Set(Squadron aSquadron, Vector2 aShipImageLocCenter,
                        SpriteFont aFont, Fleet.Facing aFacing) {
            // Reset first, so the base state and the derived fields start from defaults before the
            // new values are applied.
            this.Reset();
            this.mSquadron = aSquadron;
            this.mShipImageLocCenter = aShipImageLocCenter;
            this.mFont = aFont;
            this.mFacing = aFacing;
            // Must run after all four fields are assigned, since the positions depend on squadron,
            // centre, font and facing together.
            this.SetDerived();
        } // Set

        /**
         * ************************************************************
         * Sets the squadron to the passed aItem
         */
        private void Set(BattleDisplaySquadron from) {
            // Unlike the other Set, this does not call Reset, so the base SurfaceItem state is
            // left as constructed.
            this.mSquadron = from.mSquadron;
            this.mShipImageLocCenter = from.mShipImageLocCenter;
            this.mFont = from.mFont;
            this.mFacing = from.mFacing;
            this.SetDerived();
        } // Set
    } // BattleDisplaySquadron
} // MidaRo.DelusReach
