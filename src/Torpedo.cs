/*
 * Models a homing torpedo sprite that chases one squadron, picked by ID, in a shared squadron
 * list. Constructors and both Set overloads funnel through DestSet, which stores the target data
 * and calls UpdateDestination to aim from the current center. PerformUpdates is meant to be called
 * once per frame: it re-aims at the target's current ship image center, steps toward it, and on
 * arrival deals randomized damage once, goes inactive and picks a sound. Draw renders only while
 * the torpedo is active, so a spent or targetless torpedo vanishes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.ScLib;

using NLog;

namespace MidaRo.DelusReach
{
    [Serializable]
    public class Torpedo : GmMultiSprite
    {
        // class name to use for logging
        public static string CLASS_NAME = typeof(Torpedo).ToString();
        // get logger instance
        private static Logger logger = LogManager.GetCurrentClassLogger();

        
        /// <summary>
        /// Squadron ID looked up in mSgl on every aim; -1 after Reset.
        /// </summary>
        private int mTargetId;
        /// <summary>
        /// List searched for the target on every re-aim and again on impact.
        /// </summary>
        private BattleDisplaySquadronList mSgl;
        private bool mIsActive;
        private int mPayload;
        /// <summary>
        /// Upper bound on the length of the per-update step vector mSpeed.
        /// </summary>
        private int mMaxSpeed;
        /// <summary>
        /// Gates the explosion sound and is passed on to PlayProvisional for the hit sound.
        /// </summary>
        private bool mDisplay;
        private Vector2 mDestination;
        /// <summary>
        /// Per-update displacement added to the center, not a scalar speed.
        /// </summary>
        private Vector2 mSpeed;
        private float mAngle;

        public Vector2 Destination
        {
            get { return mDestination; }
            set { mDestination = value; }
        }


        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }


        public int Payload
        {
            get { return mPayload; }
            set { mPayload = value; }
        }


        public Vector2 Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }


        public float Angle
        {
            get { return mAngle; }
            set { mAngle = value; }
        }


        public Torpedo()
        {
            base.Reset();
            Reset();
        }


        public Torpedo(Vector2 aCenterPoint, bool aIsCenter, Texture2D aTx, string aName, string aSheetName,
                        BattleDisplaySquadronList aSgl, int aTargetId, bool aIsActive, 
                        int aPayload, int aMaxSpeed, bool aDisplay) :
                base (aCenterPoint, aIsCenter, aTx, aName, aSheetName)
        {
            mDisplay = aDisplay;
            // The base constructor has already set the center, so DestSet can aim from the right
            // start point.
            DestSet (aSgl, aTargetId, aIsActive, aPayload, aMaxSpeed);
			
		}

        
        public Torpedo(Torpedo aItem)
        {
            Set (aItem);
		}

        
        public override void Reset()
        {
 		    base.Reset ();
            mDestination = Vector2.Zero;
            mSgl = new BattleDisplaySquadronList ();
            mTargetId = -1;
            mIsActive = false;
            mPayload = 0;
            mSpeed = Vector2.Zero;
            mMaxSpeed = 0;
            mAngle = 0.0f;
            mDisplay = false;
		}

        public void Set(Vector2 aCenterPoint, Texture2D aTx, string aName, SpriteSheetList aSheet,  
                        BattleDisplaySquadronList aSgl, int aTargetId, bool aIsActive,
                        int aPayload, int aMaxSpeed)
        {
            // The base position must be set before DestSet, because UpdateDestination measures
            // from CenterVector2.
            base.Set (aCenterPoint, aTx, aSheet);
            DestSet (aSgl, aTargetId, aIsActive, aPayload, aMaxSpeed);;
        }


        /// <summary>
        /// Stores the list and target before calling UpdateDestination, which reads both; a target
        /// that is missing or has no ships leaves the torpedo inactive.
        /// </summary>
        private void DestSet(BattleDisplaySquadronList aSgl, int aTargetId, 
                            bool aIsActive, int aPayload, int aMaxSpeed)
        {
            mIsActive = aIsActive;
            mPayload = aPayload;
            mMaxSpeed = aMaxSpeed;
			mSgl = aSgl;
			mTargetId = aTargetId;
            UpdateDestination ();
        }


        public void Set(Torpedo from) {
            base.Set(from.mCenterVector2, from.mTx, from.mSheet);
            mDisplay = from.mDisplay;
            DestSet (from.mSgl, from.mTargetId, from.mIsActive, from.mPayload, from.mMaxSpeed);
        }


        public override string ToString()
        {
            string result = "Dest=" + mDestination + 
                            ", IsActive=" + mIsActive + 
                            ", Payload=" + mPayload +
                            ", Speed=" + mSpeed +
                            ", Angle=" + mAngle;
            return result;
		}


        public void Logit (String indent, String hdr, LogLevel lvl)
        {
            logger.Log (lvl, indent + hdr + 
                        " Dest=" + mDestination + 
                        ", IsActive=" + mIsActive +
                        ", Payload=" + mPayload + 
                        ", Speed=" + mSpeed + 
                        ", Angle=" + mAngle + 
                        ", Display=" + mDisplay);
        }

        
        /// <summary>
        /// Logs the base sprite details first, then a shorter torpedo line than Logit.
        /// </summary>
        public override void LogitL(String indent, String hdr, LogLevel lvl)
        {
            base.LogitL (indent, hdr + " Base:", lvl);
            logger.Log (lvl, indent + hdr + 
                        " Destination=" + mDestination + 
                        ", IsActive=" + mIsActive);
        }

        /// <summary>
        /// Aims at the target's current ship image center, so a moving target is tracked each
        /// update.
        /// </summary>
        private void UpdateDestination()
        {
            int iid = mSgl.FindSquadronID (mTargetId);
            if (iid < 0)
            {
                mIsActive = false;
                return;
            }

            BattleDisplaySquadron dif = mSgl.GetItem (iid);
            if (dif.SquadronValue.NumShips < 1)
            {
                mIsActive = false;
                return;
            }

            mDestination = dif.ShipImageLocCenter;
            // Angle is kept only for rotating the sprite in Draw.
            mAngle = (float) Utility.Angle (CenterVector2.X, CenterVector2.Y, mDestination.X, mDestination.Y);
            double dist = Globals.Distance2D (CenterVector2.X, CenterVector2.Y, mDestination.X, mDestination.Y);
            Vector2 target = mDestination - CenterVector2;
            target.Normalize ();
            // Clamps the step so it cannot overshoot: with mMaxSpeed 5 and dist 3, the step length
            // is 3 and the next move lands on the destination; with dist 40 it is 5.
            if (dist < mMaxSpeed)
            {
                mSpeed = target * (float) dist; // This lets the torpedo stop at the destination	            
            }
            else
            {
                mSpeed = target * mMaxSpeed;
            }
        }

        
        /// <summary>
        /// Re-aims before moving, so a target destroyed by something else deactivates the torpedo
        /// before it moves.
        /// </summary>
        public void PerformUpdates (GameTime gameTime)
        {
            if (mIsActive == false)
                {
                return;
            }
            // A deactivation inside UpdateDestination is not checked here, so one more move with
            // the previous mSpeed still happens in that update.
            UpdateDestination ();

            Vector2 newLoc = mCenterVector2 + mSpeed;
            MoveSprite (newLoc);
            // Advances the sprite sheet frame, which animates the torpedo while it flies.
            base.IncrIdx ();

            double dist = Globals.Distance2D (newLoc.X, newLoc.Y, mDestination.X, mDestination.Y);
            // Three units is the arrival tolerance; because mIsActive is cleared below, damage is
            // applied at most once per launch.
            if (dist < 3.0)
            {
                // We've reached the destination        
                newLoc.X = mDestination.X;
                newLoc.Y = mDestination.Y;
                mIsActive = false;

                // need to hit something
                BattleDisplaySquadron s = mSgl.GetSquadronID (mTargetId);
                if (s != null)
                {
                    // If Next(20) yields 0 to 19, the multiplier runs from 0.80 to 0.99; a payload
                    // of 100 then deals 80 to 99 damage after truncation.
                    double multiplier = (Utility.random.Next (20) - 10 + 90)/100.0;
            
                    int damage = (int) (mPayload * multiplier);
                    logger.Trace ("T.PerformUpdates: mPayload=" + mPayload + ", perc=" + multiplier);
                    logger.Debug (CLASS_NAME + ".PerformUpdates:1: Torpedo hit ID " + 
                                  mTargetId + " (" + s.SquadronValue.Side + ") for " + damage + 
                                  " damage (Perc=" + multiplier + ")");
                    s.SquadronValue.ShipDamage (damage);

                    if (s.SquadronValue.NumShips < 1) 
                    {
                        logger.Debug (CLASS_NAME + ".PerformUpdates:2a: Target destroyed");
                        // The explosion sound plays only when the hit empties the squadron,
                        // display is on and no explosion is already playing.
                        if ((Utility.mBoomInstance.State == SoundState.Stopped) && mDisplay)
                        {
                            Utility.mBoomInstance.Play();
                        }
                    }
                    else
                    {
                        // The hit sound is skipped while an explosion is still playing, so it
                        // never cuts over it.
                        if (Utility.mBoomInstance.State == SoundState.Stopped)
                        {
                            Utility.PlayProvisional (s.SquadronValue.Side, 
                                                     false, 
                                                     Utility.mZzzt, 
                                                     (float) 0.7, 
                                                     mDisplay);
                        }
                        logger.Debug (CLASS_NAME + ".PerformUpdates:2b: " + 
                                      s.SquadronValue.NumShips + " left");
                    }
                }
            }
        }

        
        public override void Draw(SpriteBatch aSpriteBatch)
        {
            if (mIsActive == false)
            {
                return;
            }
            // Rotates by the angle set in UpdateDestination so the sprite faces its target.
            base.RotateStretchDraw (aSpriteBatch, mAngle, 1);
		}
	}
}
