//--------------------------------------------------
//	Alliance.cs
//--------------------------------------------------
using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace MidaRo.DelusReach
{
  /// <summary>
  /// Groups the players of one alliance in a PlayerList and keeps alliance-wide totals built from
  /// those players. Most game operations are passed straight through to the list. The public
  /// read/write properties are what XmlSerializer writes in ToXML and reads back in FromXML.
  /// </summary>
  [Serializable]
  public class Alliance
  { //===== Alliance =====
    //----- Instance fields -----
    private String mName;        // read only
    /// <summary>
    /// The alliance title used for drawing. DisplayWithinMax builds it from the name and the system
    /// count, fitted to a pixel width. Reset and both Set overloads leave it untouched.
    /// </summary>
    private String mDisplayName;
    private Int32 mAllNum;       // as seen in sc3s.cef
    private Int32 mKills;        // read only
    private Int32 mScore;        // read only
    /// <summary>
    /// Sum of every player's SysOwned after the last CountPlayerSystems call. It is not recounted
    /// when players change.
    /// </summary>
    private Int32 mSysOwned;
    private Int32 mCurShips;     // current # of ships, used in GetTotalShipCount
    private Int32 mComingShips;  // total of ships coming, used in GetTotalShipCount
    private PlayerList mPlList;  // read only - list of subsidiary players, all from sc3s.cef
    /// <summary>
    /// Set directly by the constructors and Set, or derived from the players by
    /// DetermineHumanMember.
    /// </summary>
    private Boolean mHumanMember;

    //----- properties -----
    //***** Name *****
    public String Name
    { get { return this.mName; }
      set { this.mName = value; }
    }
    //***** DisplayName *****
    public String DisplayName
    { get { return this.mDisplayName; }
      set { this.mDisplayName = value; }
    }
    //***** AllNum *****
    public Int32 AllNum
    { get { return this.mAllNum; }
      set { this.mAllNum = value; }
    }
    //***** Kills *****
    public Int32 Kills
    { get { return this.mKills; }
      set { this.mKills = value; }
    }
    //***** Score *****
    public Int32 Score
    { get { return this.mScore; }
      set { this.mScore = value; }
    }
    //***** PlList *****
    public PlayerList PlList
    { get { return this.mPlList; }
      set { this.mPlList = value; }
    }
    //***** HumanMember *****
    public Boolean HumanMember
    { get { return this.mHumanMember; }
      set { this.mHumanMember = value; }
    }
    //***** SysOwned *****
    public Int32 SysOwned
    { get { return this.mSysOwned; }
      set { this.mSysOwned = value; }
    }
    //***** CurShips *****
    public Int32 CurShips
    { get { return this.mCurShips; }
      set { this.mCurShips = value; }
    }
    //***** ComingShips *****
    public Int32 ComingShips
    { get { return this.mComingShips; }
      set { this.mComingShips = value; }
    }

    public static String CLASS_NAME = typeof(Alliance).ToString();
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    //************************************************************
    //
    //************************************************************
    public Alliance()
    { //===== Alliance constructor =====
      // XmlSerializer needs this parameterless constructor to create the object before it fills in
      // the properties from the XML.
      this.Reset();
    }
    //************************************************************
    //
    //************************************************************
    public Alliance(String aName, Int32 aAllNum, Int32 aKills, Int32 aScore, PlayerList aPlList,
                    Boolean aHumanMember)
    { //===== Alliance constructor =====
      this.Set(aName, aAllNum, aKills, aScore, aPlList, aHumanMember);
    }
    //************************************************************
    //
    //************************************************************
    public Alliance(Alliance aItem)
    { //===== Alliance constructor =====
      // Copies from aItem through Set(Alliance), so a null aItem throws NullReferenceException on
      // the first field read.
      this.Set(aItem);
    }

    //************************************************************
    //
    //************************************************************
    public void Reset()
    { //===== Reset =====
      this.mName = "";
      // AllNum starts at -1 and Kills and Score start at zero.
      this.mAllNum = -1;
      this.mKills = 0;
      this.mScore = 0;
      // A fresh empty list, not null, so the list-based methods such as Draw and the Count methods
      // can run right after default construction.
      this.mPlList = new PlayerList();
      this.mHumanMember = false;
    }
    //************************************************************
    //
    //************************************************************
    public void Set(String aName, Int32 aAllNum, Int32 aKills, Int32 aScore, PlayerList aPlList,
                    Boolean aHumanMember)
    { //===== Set =====
      this.mName = aName;
      this.mAllNum = aAllNum;
      this.mKills = aKills;
      this.mScore = aScore;
      // The caller's list is not kept. A new PlayerList is built from it, and a null argument
      // leaves mPlList null. Only these six fields are assigned, so DisplayName and the three
      // count fields keep whatever they already held.
      if (aPlList != null)
      { this.mPlList = new PlayerList(aPlList);
      }
      else
      { this.mPlList = null;
      }
      this.mHumanMember = aHumanMember;
    }
    //************************************************************
    //
    //************************************************************
    public void Set(Alliance from)
    { //===== Set =====
      this.mName = from.mName;
      this.mAllNum = from.mAllNum;
      this.mKills = from.mKills;
      this.mScore = from.mScore;
      // Builds a new PlayerList from the source's list, the same way the six-argument Set does,
      // and keeps null as null.
      if (from.mPlList != null)
      { this.mPlList = new PlayerList(from.mPlList);
      }
      else
      { this.mPlList = null;
      }
      this.mHumanMember = from.mHumanMember;
    }
    //************************************************************
    // Scan mPlList and return the side of this belonging to a human.  Return invalid if none found.
    //************************************************************
    public Player.SideColor FindHumanSide()
    { //===== FindHumanSide =====
      // PlayerList returns the index of the human player, or a negative number when there is none.
      // The index is turned into that player's side here.
      Int32 tIdx = this.mPlList.FindHumanSide();

      if (tIdx < 0)
      { return Player.SideColor.INVALID;
      }
      return this.mPlList.GetItem(tIdx).Side;
    }
    //************************************************************
    //
    //************************************************************
    public override String ToString()
    { //===== ToString =====
      String tInfoS;
      
      // Only the player count goes into the text, not the players themselves, which keeps ToString
      // to one line.
      if (this.mPlList != null)
      { tInfoS = "(Cnt=" + this.mPlList.GetCount() + ")";
      }
      else
      { tInfoS = "null";
      }
      return "Name=[" + this.mName + "], AllNum=" + this.mAllNum + ", Kills=" + this.mKills +
             ", Score=" + this.mScore + ", HumanMember=" + this.mHumanMember + 
             ", PlList=" + tInfoS;
    }
    //************************************************************
    //
    //************************************************************
    public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    { //===== Logit =====
      // LogitDetailToString returns an empty string when the level is not enabled, so no detail
      // text is built for a message that is off.
      String tMesg = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      Alliance.logger.Log(aLevel, tMesg);
    }
    //************************************************************
    //
    //************************************************************
    public String LogitDetailToString(NLog.LogLevel aLevel, String aIndent, String aHeader, 
                                      IdLibrary.LogDocDepth aDepth)
    { //===== LogitDetailToString =====
      StringBuilder tBldr;

      if (!IdLibrary.WithinLoggerLevel(Alliance.logger, aLevel))
      { return "";
      }
      tBldr = new StringBuilder();
      // At MINIMUM depth the output is the single ToString line. Any other depth produces a
      // multi-line block in which each line begins with aIndent.
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
      { tBldr.Append(aIndent + aHeader + " " + this.ToString());
        return tBldr.ToString();
      }

      tBldr.AppendLine(aIndent + aHeader + " Alliance (" + aDepth + "):");
      tBldr.AppendLine(aIndent + "    Name=[" + this.mName + "], AllNum=" + this.mAllNum + ", Kills=" + this.mKills +
                       ", Score=" + this.mScore);
      tBldr.AppendLine(aIndent + "     HumanMember=" + this.mHumanMember);
      // The same depth is passed on to the player list, with the indent grown by four spaces, so
      // the players nest under the alliance lines.
      if (this.mPlList != null)
      { tBldr.AppendLine(this.mPlList.LogitDetailToString(aLevel, aIndent + "    ", "PlList:", aDepth));
      }
      else
      { tBldr.AppendLine("    PlList: null");
      }
      tBldr.AppendLine(aIndent + "    End of Alliance");

      return tBldr.ToString();
    }

    //************************************************************
    //
    //************************************************************
    public String ToXML()
    { //===== ToXML =====
      try
      { XmlSerializer tSerializer = new XmlSerializer(typeof(Alliance));
        // The writer is IdLibrary's Utf8StringWriter rather than a plain StringWriter. Any
        // serializer failure is logged and then rethrown, wrapped with the message
        // "Alliance_ToXML".
        TextWriter tTextWriter = new IdLibrary.Utf8StringWriter();

        tSerializer.Serialize(tTextWriter, this);
        return tTextWriter.ToString();
      }
      catch (Exception exc)
      {
        Alliance.logger.Error("Alliance.ToXML: Exception '" + exc + "'");
        throw new Exception("Alliance_ToXML", exc);
      }
    }
    //************************************************************
    //
    //************************************************************
    public Alliance FromXML(String xml)
    { //===== FromXML =====
      Alliance tItem = null;

      // A null or empty string skips deserializing and returns null. The result is always a new
      // object, and this instance is not changed.
      if ((xml != null) && (xml.Length > 0))
      { try
        {  XmlSerializer serializer = new XmlSerializer(typeof(Alliance));
           TextReader reader = new StringReader(xml);
           tItem= (Alliance)serializer.Deserialize(reader);
        }
        catch(Exception exc)
        {
          Alliance.logger.Error("Alliance.FromXML: Got exception '" + exc + "'");
          throw new Exception("Alliance_FromXML", exc);
        }
      }

      return tItem as Alliance;
    }
    //************************************************************
    //
    //************************************************************
    public bool WriteFile(string fileName)
    { //===== WriteFile =====
      try
      { using StreamWriter tFile = new StreamWriter(fileName);
        tFile.Write(this.ToXML());
        tFile.Close();
      }
      catch (Exception exc)
      {
        Alliance.logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + exc + "'");
        return false;
      }
      return true;
    }
    //************************************************************
    //
    //************************************************************
    public bool ReadFile(string fileName, Boolean translateClear)
    { //===== ReadFile =====
      String tText;

      try
      { using StreamReader tFile = new StreamReader(fileName);
        tText = tFile.ReadToEnd();
        tFile.Close();
        // The whole file is read first and then deserialized into a temporary Alliance. Set copies
        // that object's fields into this one, so DisplayName and the count fields are not taken
        // from the file. Any failure is logged and gives false.
        this.Set(this.FromXML(tText));
      }
      catch (Exception exc)
      {
        Alliance.logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + exc + "'");
        return false;
      }
      return true;
    }
    //************************************************************
    //
    //************************************************************
    public Player GetSide(Player.SideColor aSide)
    { //===== GetSide =====
      return this.mPlList.GetSide(aSide);
    }
    //************************************************************
    // aTechnologies contains all the technologies we already have, either from a previous turn
    //  or from applying the rank freebies.  We pass technologies around to each AI to allow them
    //  to avoid duplicates as they buy stuff.
    //************************************************************
    public Player AddPlayer(Player.SideColor aSide, String name, String owner, Player.AiType aAi, 
                            TechnologyList aTechnologies)
    { //===== AddPlayer =====
      // aTechnologies goes to the player list unchanged, so every AI added sees the same shared
      // list of technologies already owned.
      return this.mPlList.AddPlayer(aSide, name, owner, aAi, aTechnologies);
    }
    //************************************************************
    //
    //************************************************************
    public Player.SideColor GetCurPlayerSide()
    { //===== GetCurPlayerSide =====
      return this.mPlList.GetCurPlayerSide();
    }
    //************************************************************
    //
    //************************************************************
    public Player GetCurPlayer()
    { //===== GetCurPlayer =====
      return this.mPlList.GetCurPlayer();
    }
    //************************************************************
    //
    //************************************************************
    public void Draw(SpriteBatch aSpriteBatch, SpriteFont aTitleFont, SpriteFont aItemFont,
                     Vector2 aColumnPos)
    { //===== Draw =====
      Int32 i;
      Color tAllColor = Color.Yellow;
      Player tPly;
      Vector2 tItemPos;

      // The title is yellow when the list is empty. Otherwise it takes the side colour of the
      // first player in the list.
      if (this.mPlList.GetCount() > 0)
      { tAllColor = Player.SideToColor(this.mPlList.GetItem(0).Side, true);
      }
      // Draws mDisplayName, which DisplayWithinMax fills in, so that call is expected to run
      // before Draw.
      aSpriteBatch.DrawString(aTitleFont, this.mDisplayName, aColumnPos, tAllColor);

      // Player lines start under the title, measured from mName, plus 5 pixels, with coordinates
      // cut to whole pixels. Example: a column at Y 50 with a title height of 24 starts the first
      // player at 79, and an item height of 18 puts the next player at 97.
      tItemPos = new Vector2( (Int32)aColumnPos.X, 
                             (Int32)(aColumnPos.Y + aTitleFont.MeasureString(mName).Y + 5));
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { tPly = this.mPlList.GetItem(i);
        String tS = tPly.DisplayName;
        aSpriteBatch.DrawString(aItemFont, tS, tItemPos, Player.SideToColor(tPly.Side, true));
        tItemPos.Y += (Int32)aItemFont.MeasureString(tS).Y;
      }
    }
    //************************************************************
    // Set that if any players in mPlList are human, that we are a human member.
    //************************************************************
    public void DetermineHumanMember()
    { //===== DetermineHumanMember =====
      Int32 i;

      // Cleared first so that a stale true cannot survive once the list has no human-owned player.
      // The loop stops at the first player whose Owner is "h".
      this.mHumanMember = false;
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { if (this.mPlList.GetItem(i).Owner == "h")
        { this.mHumanMember = true;
          break;
        }
      }
    }
    //************************************************************
    //
    //************************************************************
    public void CountPlayerSystems()
    { //===== CountPlayerSystems =====
      Int32 i;

      // Each player is recounted before the sum is taken. Summing first would add up the previous
      // per-player values.
      this.mPlList.CountPlayerSystems();
      // Add them together
      this.mSysOwned = 0;
      // The total is zeroed before summing so repeated calls do not pile up. Example: players with
      // 3 and 5 systems give 8.
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { this.mSysOwned += this.mPlList.GetItem(i).SysOwned;
      }
    }
    //************************************************************
    //
    //************************************************************
    public void CountPlayerCurShips()
    { //===== CountPlayerCurShips =====
      Int32 i;

      // Same order as CountPlayerSystems: recount each player, zero the total, then add up every
      // player's CurShips.
      this.mPlList.CountPlayerCurShips();
      // Add them together
      this.mCurShips = 0;
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { this.mCurShips += this.mPlList.GetItem(i).CurShips;
      }
    }
    //************************************************************
    //
    //************************************************************
    public void CountPlayerComingShips()
    { //===== CountPlayerComingShips =====
      Int32 i;

      // Same order as CountPlayerSystems, applied to ComingShips.
      this.mPlList.CountPlayerComingShips();
      // Add them together
      this.mComingShips = 0;
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { this.mComingShips += this.mPlList.GetItem(i).ComingShips;
      }
    }
    //************************************************************
    //
    //************************************************************
    public Int32 DisplayWithinMax(Int32 aMaxWidth, SpriteFont aAllFont, SpriteFont aPlyFont)
    { //===== DisplayWithinMax =====
      Int32 i;
      Int32 tWidth = 1;

      // The title reads like "Red (8)", using mSysOwned, so CountPlayerSystems should run first
      // for the number to be current. Utility.SetPixelFit fits the text to aMaxWidth.
      this.mDisplayName = Utility.SetPixelFit(this.mName + " (" + this.mSysOwned + ")", aAllFont, aMaxWidth);
      tWidth = (Int32)aAllFont.MeasureString(this.mDisplayName).X;
      // Returns the widest of the alliance title and every player's fitted width. Each player's
      // DisplayWithinMax also sets that player's own display text as a side effect.
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { Int32 tPlyWidth = this.mPlList.GetItem(i).DisplayWithinMax(aMaxWidth, aPlyFont);
        if (tPlyWidth > tWidth)
        { tWidth = tPlyWidth;
        }
      }

      return tWidth;
    }
    //************************************************************
    // Write mesg to all players.
    //************************************************************
    public void AddMessage(String mesg, Boolean aInsertFirst)
    { //===== AddMessage =====
      Int32 i;

      // Every player receives the same message with the same aInsertFirst flag.
      for (i = 0; i < this.mPlList.GetCount(); i++)
      { this.mPlList.GetItem(i).AddMessage(mesg, aInsertFirst);
      }
    }
  } //===== end Alliance =====

} //===== end of namespace MidaRo.DelusReach
