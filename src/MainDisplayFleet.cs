using System;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;
using NLog;

namespace MidaRo.DelusReach {
    /// <summary>
    /// 7/30/2014  Bring in version 2.1.2.0 here.
    /// </summary>
	public class MainDisplayFleet {
		/// <summary>
		/// Screen-side wrapper around one Fleet. It keeps the draw position, sprite, heading and
		/// per-update speed, while the fleet state itself stays in the referenced Fleet object.
		/// </summary>
		public static string CLASS_NAME = typeof( MainDisplayFleet ).ToString();
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// -1 marks an unset ID or sprite frame. Unset positions use (-1, -1).
		/// </summary>
		public const int INVALID = -1;

		public const int SHIP_SPEED = 1; // Must be greater then 0.

        private Vector2 mDispPos;
        /// <summary>
        /// Holds the position on which to draw the fleet, both when it is stationary,
        /// and when it is moving.
        /// 
        /// Mostly called from draw, MainMenu, MainAIPlayer and BattleManager
        /// </summary>
        [XmlIgnore()]
        public Vector2 DispPos {
            get { return mDispPos; }
            set { mDispPos = value; }
        }

        private Vector2 mDestDispPos;
        /// <summary>
        /// Used non-contextually for auto-location when a player is viewing
        /// the map, and advances his turn.  Moves the map (and the 
        /// origination fleet by the larger of the two screen height/width)
        /// until both the selected fleet and the destination star is in
        /// view.
        /// 
        /// Mostly called from MainMenu, Utility, DrawCritical and OpenFleetPanel
        /// </summary>
        [XmlIgnore()]
        public Vector2 DestDispPos {
            get { return mDestDispPos; }
            set { mDestDispPos = value; }
        }
        private GmMultiSprite mSprite;
        [XmlIgnore()]
        public GmMultiSprite SpriteValue {
            get { return mSprite; }
            set { mSprite = value; }
        }

		private int mDisplayFleetID = INVALID;
		/// <summary>
		/// Used principally to close a display fleet.
		/// </summary>
		public int DisplayFleetID {
			get { return mDisplayFleetID; }
			set { mDisplayFleetID = value; }
		}

        private Fleet mFleet = null;
        /// <summary>
        /// Holds a live pointer to fleet.  I.E.  If you change the information
        /// in this Display Fleet object, it will not be reflected in the original
        /// fleet sent in this way, unless you modify it directly, or call the 'Set'
        /// operation with the Fleet as a parameter.
        ///
        /// Call the main fleet to Set the mDisplayFleet to the current fleet in question.
        /// </summary>
        public Fleet FleetValue {
            get { return mFleet; }
            set { mFleet = value; }
        }

		private Vector2 mSpeed = Vector2.Zero;
		/// <summary>
		/// Holds the speed of the fleet.
		/// </summary>
		public Vector2 Speed {
			get { return mSpeed; }
			set { mSpeed = value; }
		}

		private float mAngle = 0;
		/// <summary>
		/// The angle is the angle going from the current location on the galaxy to the destination.
		/// </summary>
		public float Angle {
			get { return mAngle; }
			set { mAngle = value; }
		}

        /// <summary>
        /// These properties pass through to the wrapped Fleet. Without a fleet, the getters return
        /// false, INVALID or (-1, -1), and the setters do nothing.
        /// </summary>
        public bool InScannerRange {
            get {
                if (mFleet == null) {
                    return false;
                }
                return mFleet.InScannerRange;
            }
            set {
                if (mFleet != null) {
                    mFleet.InScannerRange = value;
                }
            }
        }

        public bool IsMoving {
            get {
                if (mFleet == null) {
                    return false;
                }
                return mFleet.IsMoving;
            }
            set {
                if (mFleet != null) {
                    mFleet.IsMoving = value;
                }
            }
        }

        public Player.SideColor Side {
            get {
                if (mFleet == null) {
                    return Player.SideColor.INVALID;
                }
                return mFleet.Side;
            }
            set {
                if (mFleet != null) {
                    mFleet.Side = value;
                }
            }
        }

        public Vector2 DestPos {
            get {
                if (mFleet == null) {
                    return new Vector2(INVALID, INVALID);
                }
                return mFleet.DestPos;
            }
            set {
                if (mFleet != null) {
                    mFleet.DestPos = value;
                }
            }
        }

        public Vector2 CurrentPos {
            get {
                if (mFleet == null) {
                    return new Vector2(INVALID, INVALID);
                }
                return mFleet.CurrentPos;
            }
            set {
                if (mFleet != null) {
                    mFleet.CurrentPos = value;
                }
            }
        }

		/// <summary>
		/// Constructor for a null Display Fleet item.
		/// </summary>
		public MainDisplayFleet( ) {
			Reset();
		}

        public MainDisplayFleet(Fleet aFleet, Vector2 aDispPos, GmMultiSprite aSprite, int aDisplayFleetID, Vector2 aDestDispPos) {
            Set(aFleet, aDispPos, aSprite, aDisplayFleetID, aDestDispPos);
		}

		public MainDisplayFleet( MainDisplayFleet aItem ) {
			Set( aItem );
		}

        /// <summary>
        /// 7/31/2014   Adding first cut at this method.  Currently does nothing.
        /// </summary>
        public void UpdateStatus() {
        }

        public override string ToString() {
            string spriteStr = "null";
            if (mSprite != null) {
                spriteStr = mSprite.ShortString();
            }

            String fleetStr = "null";
            if (mFleet != null) {
                fleetStr = mFleet.FleetID.ToString();
            }

            string result = "" +
                "Disp=" + mDispPos +
                ", Sprite=" + spriteStr +
                "  DisplayFleetID=" + mDisplayFleetID +
                "', FleetID=" + fleetStr +
                ", Speed=" + mSpeed +
                ", Angle=" + mAngle;
            return result;
        }

        public string HelpString() {
            if (mFleet == null) {
                return "Fleet is null";
            }
            return mFleet.HelpString();
        }

        /// <summary>
        /// Base method for logging this entire MainDisplayFleet object.
        /// </summary>
        /// <param name="aLevel">The logging level: Trace, Debug, Info, Warn, Error, or Fatal</param>
        /// <param name="aIndent">Indentation string, normally a fixed number of spaces.</param>
        /// <param name="aHeader">What string to write with this header.</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            string buffer = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, buffer);
        }

        /// <summary>
        /// Base method for getting the logging string documenting this entire MainDisplayFleet object.
        /// </summary>
        /// <param name="aLevel">The logging level: Trace, Debug, Info, Warn, Error, or Fatal</param>
        /// <param name="aIndent">Indentation string, normally a fixed number of spaces.</param>
        /// <param name="aHeader">What string to write with this header.</param>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
            // Returns an empty string when aLevel is below what the logger writes, so nothing is
            // built. MINIMUM depth gives one line from ToString; any other depth gives a header
            // and two detail lines.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
                return "";
            }

            StringBuilder buffer = new StringBuilder();

            if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
                buffer.Append(aIndent + aHeader + " " + this.ToString());
                return buffer.ToString();
            }

            String spriteStr = "null";
            if (mSprite != null) {
                spriteStr = mSprite.ShortString();
            };

            String fleetStr = "null";
            if (mFleet != null) {
                fleetStr = mFleet.FleetID.ToString();
            }

            buffer.AppendLine(aIndent + aHeader + " MainDisplayFleet (" + aDepth + "):");
            buffer.AppendLine(aIndent +
                "    Disp=" + mDispPos +
                ", Sprite=" + spriteStr +
                ", DisplayFleetID=" + mDisplayFleetID
                );

            buffer.AppendLine(aIndent + "      " +
                "FleetID=" + fleetStr +
                ", Speed=" + mSpeed +
                ", Angle=" + mAngle +
                ", Dest=" + DestPos
                );

            return buffer.ToString();
        }

		public void SetDisplayFleetSize( Fleet aFleet, int aHighestPower ) {
			// The fleet is resized before the icon is picked, so the icon lookup runs against the
			// new size.
			aFleet.SetFleetSize(aHighestPower);
			SetCurrentSprite(aFleet);
		}

        /// <summary>
        /// mDispPos is the location to draw the fleet on the screen.  In order to smooth out the drawing
        /// of a fleet on the galaxy, we actually have to keep track of what square the fleet is on, 
        /// but also where it is within the square, so we can animate it visually.
        ///
        /// This method is called whenever it is decided that the mDispPos needs to be updated.
        /// A stationary fleet sitting on a star is drawn offset from that star.
        /// </summary>
        /// <param name="aFleet">aFleet.CurrentPos is the logical location of the fleet on the map.</param>
        /// <returns></returns>
        public static Vector2 DetermineDispPos(Fleet aFleet, StarList aStarList) {
            int i;
			// A moving fleet is drawn exactly at its mapped CurrentPos, so the animation follows
			// the fleet's logical position.
			Vector2 tempV = Utility.MapToScreenPos(aFleet.CurrentPos);
			if (aFleet.IsMoving) {
				return tempV;
			}

            // Only a stationary fleet is matched against the stars. CurrentPos is truncated to int
            // before comparing, and the first matching star wins. With no match, the plain mapped
            // position is returned.
            for (i = 0; i < aStarList.GetCount(); i++) {
                StarItem tempStar = aStarList.GetItem(i);
                if (tempStar.X == (int)aFleet.CurrentPos.X && tempStar.Y == (int)aFleet.CurrentPos.Y) {
                    IntPoint tempIPV;
					// For example, a fleet on an explored star at (500, 400) is drawn from map
					// point (530, 370), and on an unexplored one from (520, 375). Debug view
					// always uses the larger offset.
					if (tempStar.IsExploredBy(aFleet.Side) || Utility.mDebugView) {
						tempIPV = new IntPoint( (tempStar.X + 30), (tempStar.Y - 30));
					} else {
						tempIPV = new IntPoint( (tempStar.X + 20), (tempStar.Y - 25));
					}
                    tempV = Utility.MapToScreenPos(tempIPV);
                    break;
                }
            }
            return tempV;
        }

        /// <summary>
        /// 2.1.8.5   Normally called when the fleet is sent to a new destination.  Writes into mAngle and mSpeed directly.
        /// </summary>
        /// <returns>true if the fleet has arrived at its destination and stopped moving,
        /// false if it is still moving.</returns>
        public bool UpdateDestination() {
            // mAngle is the heading from CurrentPos towards DestPos.
            this.mAngle = (float)Utility.Angle(
                mFleet.CurrentPos.X,
                mFleet.CurrentPos.Y,
                mFleet.DestPos.X,
                mFleet.DestPos.Y
                );

            double dist = Globals.Distance2D(mFleet.CurrentPos.X, mFleet.CurrentPos.Y, mFleet.DestPos.X, mFleet.DestPos.Y);
            // temp is the unit direction. For example, from (0, 0) to (3, 4), dist is 5 and temp
            // becomes (0.6, 0.8).
            Vector2 temp = (Vector2)mFleet.DestPos - (Vector2)mFleet.CurrentPos;
            temp.Normalize();


            // Each update steps SHIP_SPEED map units along temp, so the example above gives mSpeed
            // (0.6, 0.8). Below one unit, the step is cut to the remaining distance.
            if (dist < 1.0) {
                mSpeed = temp * (float)dist;
            } else {
                mSpeed = temp * SHIP_SPEED;
            }


            // Anything within 3 units counts as arrived: the fleet stops and snaps onto DestPos.
            // mSpeed keeps the value written above.
            if (dist < 3.0) {
                mFleet.IsMoving = false;
                mFleet.CurrentPos = mFleet.DestPos;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// 7/31/2014  Created the aAdjustedViewArea parameter to ensure that the deselected ships other than the selected one don't show crosses.
        /// </summary>
        /// <param name="aSpriteBatch"></param>
        /// <param name="aIsSelected"></param>
        /// <param name="aAdjustedViewArea"></param>
        public void Draw(SpriteBatch aSpriteBatch, bool aIsSelected, Rectangle aAdjustedViewArea) {
			if (mSprite == null) {
				return;
			}

            // Determine whether the sprite is in the visible view port.  If it isn't, return.
            if (!aAdjustedViewArea.Contains(mSprite.CenterPoint)) {
                // Only the sprite's centre is tested, so a fleet that is partly inside the view
                // but centred outside it is not drawn.
                return;
            }

			if (aIsSelected) {
				// The cross sits 4 pixels up and left of the sprite area so it frames the fleet.
				// It is drawn for the selected fleet even when the scanner check below hides the
				// fleet itself.
				Vector2 temp = new Vector2(mSprite.ScreenArea.X - 4, mSprite.ScreenArea.Y - 4);
				aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("shipCross"), temp, Color.White);
			}
            // Outside scanner range, the fleet is drawn only in debug view.
            if (mFleet.InScannerRange || Utility.mDebugView) {
                mSprite.Draw(aSpriteBatch, mSprite.CurIdx);
            }
        }

        public void SetDisplayFleetID(int aNewId) {
            mDisplayFleetID = aNewId;
        }

		/// <summary>
		/// 7/30/2014   Brought back in 2.1.2 from 17
		/// </summary>
		/// <returns></returns>
		public bool CheckValidity() {
			// Valid only when a fleet and a sprite exist and the display ID equals the fleet's own
			// ID.
			if (mFleet == null) {
				return false;
			}
			if (mSprite == null) {
				return false;
			}
			if (mDisplayFleetID != mFleet.FleetID) {
				return false;
			}
			return true;
		}

        /// <summary>
        /// 2.1.3.3
        /// </summary>
        public void Reset() {
            // Reset leaves no fleet and no sprite, so the pass-through properties fall back to
            // their defaults.
            mDispPos = new Vector2(INVALID, INVALID);
            mDestDispPos = new Vector2(INVALID, INVALID);
            mDisplayFleetID = INVALID;
            mSprite = null;
			mFleet = null;
			mAngle = 0;
			mSpeed = Vector2.Zero;
        }

        /// <summary>
        /// 7/30/2014   Brought back in 2.1.2 from 17
        /// </summary>
        /// <param name="aFleet"></param>
        /// <param name="aDispPos"></param>
        /// <param name="aSprite"></param>
        /// <param name="aDisplayFleetID"></param>
        /// <param name="aDestDispPos"></param>
		public void Set(Fleet aFleet, Vector2 aDispPos, GmMultiSprite aSprite, int aDisplayFleetID, Vector2 aDestDispPos) {
            mDispPos = aDispPos;
            mDestDispPos = aDestDispPos;
            mDisplayFleetID = aDisplayFleetID;
            mFleet = aFleet;
            // A fresh fleetstrip sprite is always built at aDispPos, replacing any earlier one.
            // aFleet must not be null, since SetCurrentSprite reads its fields.
            mSprite = new GmMultiSprite(new Vector2(mDispPos.X, mDispPos.Y), true, Utility.mTextureList.GetTexture2D("fleetstrip"), "fleetstrip.png", "XML/fleetstrip.xml" );
            SetCurrentSprite(aFleet);
        }

		public void Set( MainDisplayFleet from ) {
            mDispPos = from.mDispPos;
            mDestDispPos = from.mDestDispPos;
			mDisplayFleetID = from.mDisplayFleetID;
			// The Fleet reference is shared with the source rather than copied, so changes made
			// through either object reach the same fleet.
			mFleet = from.mFleet;
			if (from.mSprite == null) {
				mSprite = new GmMultiSprite(new Vector2(mDispPos.X, mDispPos.Y), true, Utility.mTextureList.GetTexture2D("fleetstrip"), "fleetstrip.png", "XML/fleetstrip.xml");
			} else {
				mSprite = new GmMultiSprite(from.mSprite); // Create a new one on purpose, so we have our own version.
			}
            // from must hold a fleet. The frame is picked again from that fleet instead of being
            // taken from the copied sprite.
            SetCurrentSprite(mFleet);
		}

        /// <summary>
        /// 7/30/2014   Brought back in 2.1.2 from 17
        /// </summary>
        /// <param name="aFleet"></param>
        private void SetCurrentSprite(Fleet aFleet) {
			String tempTS = "(null)";
			if (Utility.mFleetSheet != null) {
				tempTS = "( " + Utility.mFleetSheet.GetCount() + " items)";
			}
            logger.Trace(CLASS_NAME + ".SetCurrentSprite:1: SideColor=" + aFleet.Side +
				", FSize=" + aFleet.FSizeValue +
				", Facing=" + aFleet.FacingValue +
				", IsMoving=" + aFleet.IsMoving +
				", DisplayFleetSheet=" + tempTS
				);

            int curIdx = aFleet.FindFleetIcon( Utility.mFleetSheet );
            // When no icon matches, CurIdx is set to INVALID instead of keeping the previous
            // frame.
            if (curIdx == INVALID) {
                logger.Error(CLASS_NAME + ".SetCurrentSprite: FindDisplayFleetIcon returned null. returning");
				if (mSprite != null) {
					mSprite.CurIdx = INVALID;
				}
                return;
            }
			if (mSprite != null) {
				mSprite.CurIdx = curIdx;
			}
        }

	}
}
