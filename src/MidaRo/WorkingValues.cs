/*
 * Holds the mutable per-session game state (round counter, initiative, turn phase, next id, zoom
 * level and map position) and persists it as XML. The constructors go through Reset or Set, so
 * both places must change together when a field is added. ToXML and WriteFile turn the public
 * properties into text in a file. ReadFile reads the file, FromXML parses it into a new instance,
 * and Set copies that instance's fields into this one. LogitDetailToString builds NLog text only
 * when the requested level is enabled, and Logit sends that text to the class logger.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NLog;

namespace MidaRo {
    namespace DelusReach {
        /// <summary>
        /// XmlSerializer ignores this attribute; what it writes and reads are the public read/write
        /// properties, and it needs the public parameterless constructor below.
        /// </summary>
        [Serializable()]
        public class WorkingValues {
            #region Constants
            /// <summary>
            /// This holds the full type name, MidaRo.DelusReach.WorkingValues. Static fields are
            /// not written to the XML.
            /// </summary>
            public static string CLASS_NAME = typeof(WorkingValues).ToString();
            private static Logger logger = LogManager.GetCurrentClassLogger();
            #endregion Constants

            /// <summary>
            /// Used for turn order
            /// </summary>
            public enum TurnPhase {
                /// <summary>
                /// XmlSerializer stores enum values by name, so renaming a member makes saved files
                /// fail to load, while reordering only changes the underlying integers.
                /// </summary>
                START
                , ORDERS
                , ORDERS_S
                , MOVEMENT
                , MOVEMENT_S
                , TAKEOVER
                , BATTLE_S
                , BATTLE
                , IDLE
                , FINISH
            }
            /// <summary>
            /// Used for Map and Icon sizing and visibility
            /// </summary>
            public enum ZoomLevel {
                Strategic
                , Operational
                , Tactical
            }
            #region Private
            /// <summary>
            /// Filled from the parameter named aCurrentDate in the constructor and Set, and printed
            /// with the label CurrentTurn.
            /// </summary>
            private int mCurrentRound;
            private int mInitiative;
            private TurnPhase mTurnPhase;
            /// <summary>
            /// Reset starts it at 100; nothing in this class advances it.
            /// </summary>
            private int mNextId;
            private ZoomLevel mZoom;
            /// <summary>
            /// Vector2 is an XNA struct, so assignments copy it and instances never share a
            /// position.
            /// </summary>
            private Vector2 mMapPos;
            #endregion Private

            #region Accessors
            public int CurrentRound {
                get {
                    return mCurrentRound;
                }
                set {
                    mCurrentRound = value;
                }
            }
            public int Initiative {
                get {
                    return mInitiative;
                }
                set {
                    mInitiative = value;
                }
            }
            public int NextId {
                get {
                    return mNextId;
                }
                set {
                    mNextId = value;
                }
            }
            public TurnPhase TurnPhaseValue {
                get {
                    return mTurnPhase;
                }
                set {
                    mTurnPhase = value;
                }
            }
            public ZoomLevel Zoom {
                get {
                    return mZoom;
                }
                set {
                    mZoom = value;
                }
            }
            public Vector2 MapPos {
                get {
                    return mMapPos;
                }
                set {
                    mMapPos = value;
                }
            }
            #endregion Accessors
            #region Constructor
            /// <summary>
            /// XmlSerializer calls this during FromXML before it assigns properties, so any element
            /// missing from the XML keeps its Reset default, e.g. NextId stays 100.
            /// </summary>
            public WorkingValues() {
                Reset();
            }
            /// <param name="aCurrentDate">Date Value</param>
            /// <param name="aPhase">Turn Phase</param>
            /// <param name="aZoom">How far zoomed in we are</param>
            /// <param name="aMapPos">Map location Vector (Not World coordinates)</param>
            public WorkingValues(int aCurrentDate, int aInitiative, TurnPhase aPhase, int aNextId, ZoomLevel aZoom, Vector2 aMapPos) {
                Set(aCurrentDate, aInitiative, aPhase, aNextId, aZoom, aMapPos);
            }
            /// <summary>
            /// Copies every field through Set, so a null argument throws NullReferenceException.
            /// </summary>
            public WorkingValues(WorkingValues aItem) {
                Set(aItem);
            }
            #endregion Constructor
            #region Set
            /// <summary>
            /// Defaults are round 1, initiative 0, START phase, next id 100, Strategic zoom and map
            /// origin (0,0).
            /// </summary>
            public void Reset() {
                mCurrentRound = 1;
                mInitiative = 0;
                mTurnPhase = TurnPhase.START;
                mNextId = 100;
                mZoom = ZoomLevel.Strategic;
                mMapPos = new Vector2(0, 0);
            }
            public void Set(int aCurrentDate, int aInitiative, TurnPhase aPhase, int aNextId, ZoomLevel aZoom, Vector2 aMapPos) {
                mCurrentRound = aCurrentDate;
                mInitiative = aInitiative;
                mTurnPhase = aPhase;
                mNextId = aNextId;
                mZoom = aZoom;
                mMapPos = aMapPos;
            }
            /// <summary>
            /// Reads the private fields of from directly and skips the property setters. When from
            /// is null, the first read throws before any field changes, so this instance keeps its
            /// old values.
            /// </summary>
            public void Set(WorkingValues from) {
                mCurrentRound = from.mCurrentRound;
                mInitiative = from.mInitiative;
                mTurnPhase = from.mTurnPhase;
                mNextId = from.mNextId;
                mZoom = from.mZoom;
                mMapPos = from.mMapPos;
            }
            #endregion Set

            #region ToString()
            /// <summary>
            /// Used on its own by MINIMUM-depth logging; unlike the detailed log text it includes
            /// MapPos.
            /// </summary>
            public override string ToString() {
                return "CurrentTurn=" + mCurrentRound +
                       ", Initiative=" + mInitiative + 
                       ", TurnPhase=" + mTurnPhase +
                       ", NextId=" + mNextId +
                       ", Zoom=" + mZoom +
                       ", MapPos=" + mMapPos
                       ;
            }
            #endregion ToString()
            #region Logit
            public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
                string msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
                logger.Log(aLevel, msg);
            }
            public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth) {
                // Returns an empty string when the logger would drop the message, so no text is
                // built.
                if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) {
                    return("");
                }
                StringBuilder builder = new StringBuilder();
                // MINIMUM depth gives a single line: indent, header, a space, then ToString().
                if (aDepth == IdLibrary.LogDocDepth.MINIMUM) {
                    builder.Append(aIndent + aHeader + " " + ToString());
                    return builder.ToString();
                }

                // Other depths begin with a newline so the block starts on its own line. They list
                // every field except MapPos, which only the MINIMUM form shows through ToString().
                builder.AppendLine("");

                builder.AppendLine(aIndent + aHeader + " WorkingValues (" + aDepth + "):");
                builder.AppendLine(aIndent + "    CurrentTurn=" + mCurrentRound +
                       ", Initiative=" + mInitiative +
                       ", TurnPhase=" + mTurnPhase +
                       ", NextId=" + mNextId +
                       ", Zoom=" + mZoom
                       );
                builder.Append(aIndent + "    End of WorkingValues");

                return builder.ToString();
            }
            #endregion Logit
            #region ToXML Methods
            /// <summary>
            /// Any serializer failure is logged and then rethrown, wrapped in a plain Exception
            /// whose message is the tag WorkingValues_ToXML and whose inner exception is the
            /// original.
            /// </summary>
            public String ToXML() {
                try {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WorkingValues));
                    StringWriter textWriter = new IdLibrary.Utf8StringWriter();
                    xmlSerializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
                catch (Exception ex) {
                    logger.Error("WorkingValues.ToXML: Exception '" + ex + "'");
                    throw new Exception("WorkingValues_ToXML", ex);
                }
            }
            /// <summary>
            /// Does not read or change this instance. It returns a new object, or null for null or
            /// empty input, and wraps parse errors in an Exception tagged WorkingValues_FromXML.
            /// </summary>
            public WorkingValues FromXML(string xml) {
                WorkingValues me = null;
                if ((xml != null) && (xml.Length > 0)) {
                    try {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(WorkingValues));
                        me = (WorkingValues)xmlSerializer.Deserialize(new StringReader(xml));
                    }
                    catch (Exception ex) {
                        logger.Error("WorkingValues.FromXML: Got exception '" + ex + "'");
                        throw new Exception("WorkingValues_FromXML", ex);
                    }
                }
                return me;
            }
            /// <summary>
            /// StreamWriter creates the file or overwrites it. Exceptions from ToXML and file
            /// errors are logged and reported as false, not thrown.
            /// </summary>
            public bool WriteFile(string fileName) {
                try {
                    using StreamWriter sw = new StreamWriter(fileName);
                    sw.Write(ToXML());
                    sw.Close();
                } catch (Exception ex) {
                    logger.Error("WorkingValues.WriteFile: Got exception '" + ex + "'");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// If the file is empty, FromXML returns null and Set throws. That failure and any
            /// parse or I/O error are logged and return false, and this instance keeps its previous
            /// values.
            /// </summary>
            public bool ReadFile(string fileName, bool translateClear) {
                try {
                    using StreamReader sr = new StreamReader(fileName);
                    String line = sr.ReadToEnd(); ;
                    sr.Close();
                    Set(FromXML(line));
                } catch (Exception ex) {
                    logger.Error("WorkingValues.ReadFile: Got exception '" + ex + "'");
                    return false;
                }
                return true;
            }
            #endregion ToXML Methods
        } //end class WorkingValues
    } //end namespace DelusReach
}
