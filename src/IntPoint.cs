/*
 * Holds a mutable pair of integer coordinates that can be built from, or converted to, the XNA
 * Vector2 and Point types. It also offers null-tolerant string and equality helpers and NLog
 * output. All constructors go through Reset or one of the Set overloads, so each way of filling a
 * point writes both fields together.
 */
using System;

using MidaRo.ScLib;
using NLog;

namespace MidaRo.DelusReach
{
    [Serializable]
    public class IntPoint
    {
        #region ======== CLASS METHODS/VARIABLES =============
        #region --- static vars ---
        public static string CLASS_NAME = typeof(IntPoint).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion
        #endregion

        #region ======== INSTANCE VARIABLES =============
        #region --- member variables ---
        private int mX;
        private int mY;
        #endregion

        #region --- properties ---
        public int X { get { return (mX); } set { mX = value; } }
        public int Y { get { return (mY); } set { mY = value; } }
        #endregion

        #region --- contructors/destructors ---
        //-------- CONSTRUCTORS ----------------
        /// <summary>
        /// Create IntPoint and initialize it to (0,0)
        /// </summary>
        public IntPoint()
        {
            Reset();
            /* end public IntPoint ctor() */
        }

        public IntPoint(int aX, int aY)
        {
            Set(aX, aY);
            /* end public IntPoint ctor() */
        }
        public IntPoint(IntPoint aItem)
        {
            // Set reads the source's private fields directly, so passing a null IntPoint here
            // throws a NullReferenceException rather than producing (0,0).
            Set(aItem);
            /* end public IntPoint copy ctor() */
        }
        public IntPoint(Microsoft.Xna.Framework.Vector2 aItem)
        {
            Set(aItem);
            /* end public IntPoint copy ctor() */
        }

        public void Reset()
        {
            mX = 0;
            mY = 0;
        }
        public void Set(int aX, int aY)
        {
            mX = aX;
            mY = aY;
        }

        public void Set(IntPoint from)
        {
            mX = from.mX;
            mY = from.mY;
        }

        public void Set(Microsoft.Xna.Framework.Vector2 from)
        {
            // The int casts truncate toward zero rather than rounding, so a Vector2 of (2.7, -1.9)
            // becomes X=2, Y=-1.
            mX = (int)from.X;
            mY = (int)from.Y;
        }

        public override string ToString()
        {
            return ("(X=" + mX + ", Y=" + mY + ")");
            /* end public override string ToString() */
        }

        /// <summary>
        /// Static so it can be called on a possibly null reference while building log text; a null
        /// point prints as the word null instead of throwing.
        /// </summary>
        public static string ToStringP(IntPoint aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            else
            {
                return aValue.ToString();
            }
            /* end static public string ToStringP */
        }
        #endregion

        #region --- Logit --- 
        /*-----------------------------------------------
         * --              LOGGING METHODS              - *
         * ----------------------------------------------*/
        public void Logit(LogLevel lvl, string indent, string hdr)
        {
            // Writes one line, the indent, then the header, then the coordinates, at the given
            // NLog level; the logger decides whether the level is enabled.
            logger.Log(lvl, (indent + hdr + " IntPoint: X=" + mX + ", Y=" + mY));
            /* end public void Logit */
        }

        public void LogitL(LogLevel lvl, string indent, string hdr)
        {
            logger.Log(lvl, (indent + hdr + " IntPoint: X=" + mX + ", Y=" + mY));
            /* end public void LogitL */
        }
        #endregion

        #region --- other methods ---
        /// <summary>
        /// Compares by value: two nulls count as equal, exactly one null as unequal, and otherwise
        /// both coordinates must match. The == operator is not overloaded here, so it only compares
        /// references and would call two separate (3,4) points different.
        /// </summary>
        public static bool IsEqual(IntPoint x, IntPoint y)
        {
            if (x == null && y == null)
            {
                return (true);
            }
            if (x == null || y == null)
            {
                return (false);
            }
            if (x.X == y.X && x.Y == y.Y)
            {
                return (true);
            }
            return (false);
        }

        public Microsoft.Xna.Framework.Vector2 ToVector2()
        {
            // Integers convert to float exactly for magnitudes up to 2^24, so a round trip through
            // Set(Vector2) returns the same point in that range.
            return(new Microsoft.Xna.Framework.Vector2(mX, mY));
        }

        public Microsoft.Xna.Framework.Point ToPoint()
        {
            return (new Microsoft.Xna.Framework.Point(mX, mY));
            /* end public Microsoft.Xna.Framework.Point ToPoint */
        }
        #endregion

        #endregion /* end of Instance Methods */
    }
}
