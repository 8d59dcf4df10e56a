// Small working replacement for MidaRo.ScLib, a library of the game's maker that is not available.
using System.Collections.Generic;
using NLog;

namespace MidaRo.ScLib {
    /// <summary>
    /// Collects log lines with their levels, to be written out together later.
    /// </summary>
    public class StringLog {
        private List<string> mTexts;
        private List<LogLevel> mLevels;

        public StringLog() {
            mTexts = new List<string>();
            mLevels = new List<LogLevel>();
        }

        /// <summary>
        /// Adds one line, kept until Reset.
        /// </summary>
        public void Record(string aText, LogLevel aLevel) {
            mTexts.Add(aText);
            mLevels.Add(aLevel);
        }

        /// <summary>
        /// Drops all recorded lines.
        /// </summary>
        public void Reset() {
            mTexts.Clear();
            mLevels.Clear();
        }

        /// <summary>
        /// Writes every recorded line to aLogger at the level it was recorded with, in order.
        /// The lines are kept.
        /// </summary>
        public void Write(Logger aLogger) {
            for (int i = 0; i < mTexts.Count; i++) {
                aLogger.Log(mLevels[i], mTexts[i]);
            }
        }
    }
}
