// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using System;
using System.Collections.Generic;

namespace MidaRo.ScLib {
    /// <summary>
    /// Static helpers shared by the game.
    /// </summary>
    public static class Globals {
        /// <summary>
        /// Builds a list of the given strings in argument order; null arguments (the unused
        /// slots) are left out.
        /// </summary>
        public static List<string> CreateStringList(string s1 = null, string s2 = null, string s3 = null,
                                                    string s4 = null, string s5 = null, string s6 = null,
                                                    string s7 = null, string s8 = null, string s9 = null,
                                                    string s10 = null, string s11 = null, string s12 = null,
                                                    string s13 = null, string s14 = null, string s15 = null) {
            List<string> result = new List<string>();
            string[] all = { s1, s2, s3, s4, s5, s6, s7, s8, s9, s10, s11, s12, s13, s14, s15 };
            foreach (string s in all) {
                if (s != null) {
                    result.Add(s);
                }
            }
            return result;
        }

        /// <summary>
        /// Straight-line distance between (x1, y1) and (x2, y2).
        /// </summary>
        public static double Distance2D(double x1, double y1, double x2, double y2) {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
