// Small working replacement for the IdLibrary of the game's maker, which is not available.
// Holds the logging helpers and the UTF-8 string writer the game uses.
using System.IO;
using System.Text;
using NLog;

/// <summary>
/// Global logging helpers used by the game as IdLibrary.WithinLoggerLevel, IdLibrary.LogDocDepth
/// and IdLibrary.Utf8StringWriter.
/// </summary>
public static class IdLibrary {
    /// <summary>
    /// How deep a Logit call documents an object: MINIMUM is one line, MAX is everything.
    /// </summary>
    public enum LogDocDepth {
        MINIMUM,
        MODERATE,
        FULL,
        MAX
    }

    /// <summary>
    /// StringWriter that reports UTF-8, so XmlSerializer writes encoding="utf-8" into the
    /// XML declaration instead of UTF-16.
    /// </summary>
    public class Utf8StringWriter : StringWriter {
        public override Encoding Encoding {
            get { return Encoding.UTF8; }
        }
    }

    /// <summary>
    /// True when aLogger would write a message at aLevel.
    /// </summary>
    public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel) {
        return aLogger.IsEnabled(aLevel);
    }
}
