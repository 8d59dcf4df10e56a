using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using MidaRo.ScLib;

namespace MidaRo.DelusReach
{
  /// <summary>
  /// Structure that holds the collection of All star systems in current universe
  /// </summary>
  [Serializable]
  public class StarList
  {
    /// <summary>
    /// This is the full type name, "MidaRo.DelusReach.StarList", used as a log prefix.
    /// </summary>
    public static String CLASS_NAME = typeof(StarList).ToString();
    private List<StarItem> mTheList;  // List of systems
    private int mCurIdx;        // which system is currently selected

    /// <summary>
    /// Type of filter used when selecting star systems
    /// </summary>
    public enum SYSFILTERTYPE
    {
      ENEMY = 0,
      LEADENEMY = 1,
      FRIENDLY = 2,
      ALL = 3,
    }

    public List<StarItem> TheListValue
    {
      get
      {
        return mTheList;
      }
      set
      {
        mTheList = value;
      }
    }

    public int CurIdxValue
    {
      get
      {
        return mCurIdx;
      }
      set
      {
        mCurIdx = value;
      }
    }

    /// <summary>
    /// Indexer for StarItem
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    [XmlIgnore]
    public StarItem this[int index]
    {
      set
      {
        // Out-of-range writes are dropped silently, and out-of-range reads return null instead of
        // throwing.
        if (index < 0 || index >= mTheList.Count)
        {
          return;
        }

        mTheList[index] = value;
      }
      get
      {
        if (index < 0 || index >= mTheList.Count)
        {
          return null;
        }

        return mTheList[index];
      }
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public StarList()
    {
      // XmlSerializer needs this public parameterless constructor. Reset gives it an empty,
      // non-null list and no selection.
      Reset();
    }

    /// <summary>
    /// Constructor passing list, idx
    /// </summary>
    /// <param name="aTheList"></param>
    /// <param name="aCurIdx"></param>
    public StarList(List<StarItem> aTheList, int aCurIdx)
    {
      Set(aTheList, aCurIdx);
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="aItem"></param>
    public StarList(StarList aItem)
    {
      Set(aItem);
    }

    private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Set list back to empty
    /// </summary>
    public void Reset()
    {
      mTheList = new List<StarItem>();
      // -1 means nothing is selected, and GetCurrentItem and Draw treat any negative value that
      // way.
      mCurIdx = -1;
    }

    /// <summary>
    /// Set star list from scratch
    /// </summary>
    /// <param name="aTheList"></param>
    /// <param name="aCurIdx"></param>
    public void Set(List<StarItem> aTheList, int aCurIdx)
    {
      mTheList = new List<StarItem>();

      foreach (StarItem si in aTheList)
      {
        // Each entry is built anew from the source item, so the source list object itself is not
        // shared. A null aTheList throws in the foreach.
        mTheList.Add(new StarItem(si));
      }

      // aCurIdx is not checked against the new count. The bounds-checked readers (GetCurrentItem
      // and the indexer) return null for an out-of-range value.
      mCurIdx = aCurIdx;
    }

    /// <summary>
    /// Set star item from other star item
    /// </summary>
    /// <param name="aFrom"></param>
    public void Set(StarList aFrom)
    {
      mTheList = new List<StarItem>();

      foreach (StarItem si in aFrom.mTheList)
      {
        mTheList.Add(new StarItem(si));
      }

      mCurIdx = aFrom.mCurIdx;
    }

    /// <summary>
    /// Add a star system to the collection
    /// </summary>
    /// <param name="item">StarItem to add</param>
    public void AddItem(StarItem item)
    {
      // A new StarItem built from item is stored, not item itself, so later lookups return a
      // different reference from the one passed in.
      StarItem newItem = new StarItem(item);
      mTheList.Add(newItem);
    }

    /// <summary>
    /// Get number of items in the collection
    /// </summary>
    /// <returns></returns>
    public int GetCount()
    {
      return mTheList.Count;
    }

    /// <summary>
    /// Get a specific star item from the collection
    /// </summary>
    /// <param name="idx">idx into the list</param>
    /// <returns></returns>
    public StarItem GetItem(int idx)
    {
      // Only the upper bound is checked. idx must not be negative, or the List indexer throws
      // ArgumentOutOfRangeException.
      if (idx >= mTheList.Count)
      {
        return null;
      }

      return mTheList[idx];
    }

    /// <summary>
    /// Remove item at idx passed in
    /// </summary>
    /// <param name="aIdx"></param>
    /// <returns>true if removed</returns>
    public bool RemoveAt(int aIdx)
    {
      if (aIdx < 0 || aIdx >= mTheList.Count)
      {
        return false;
      }

      mTheList.RemoveAt(aIdx);
      // The selection follows its star: cleared when that star goes, one down when an earlier one does.
      if (aIdx == mCurIdx)
      {
        mCurIdx = -1;
      }
      else if (aIdx < mCurIdx)
      {
        mCurIdx--;
      }

      return true;
    }

    /// <summary>
    /// Get an enumerator for the list. Note that this does not return a StarItem, it
    /// returns an object and the caller needs to cast to StarItem.
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEnumerator()
    {
      // This lets foreach run over a StarList. The list is read lazily, so adding or removing
      // systems during the loop makes the List enumerator throw InvalidOperationException.
      foreach (object si in mTheList)
      {
        yield return si;
      }
    }

    /// <summary>
    /// Find the position of an entry in the list based on the Y parameter
    /// </summary>
    /// <param name="aValue">Y value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindY(int aValue)
    {
      // Every Find and Get lookup returns the first match in list order, so later entries with the
      // same value cannot be reached through them.
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        if (curStar.Y == aValue)
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the Y parameter
    /// </summary>
    /// <param name="aValue">Y value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetY(int aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.Y == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Find the position of an entry in the list based on the X parameter
    /// </summary>
    /// <param name="aValue">X value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindX(int aValue)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        if (curStar.X == aValue)
        {
          return list;
        }
      }
      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the X parameter
    /// </summary>
    /// <param name="aValue">X value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetX(int aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.X == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Find the position of an entry in the list based on the Pop parameter
    /// </summary>
    /// <param name="aValue">Pop value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindPop(int aValue)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        if (curStar.Pop == aValue)
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the Pop parameter
    /// </summary>
    /// <param name="aValue">Pop value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetPop(int aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.Pop == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Find the position of an entry in the list based on the name parameter
    /// </summary>
    /// <param name="aValue">name value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindName(String aValue)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        // String == is ordinal and case-sensitive.
        if (curStar.StarName == aValue)
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the name parameter
    /// </summary>
    /// <param name="aValue">name value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetName(String aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.StarName == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Find the position of an entry in the list based on the owner parameter
    /// </summary>
    /// <param name="aValue">owner value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindOwner(Player.SideColor aValue)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        if (curStar.Owner == aValue)
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the owner parameter
    /// </summary>
    /// <param name="aValue">owner value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetOwner(Player.SideColor aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.Owner == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Find the position of an entry in the list based on the PlanetSprite parameter
    /// </summary>
    /// <param name="aValue">PlanetSprite value to find</param>
    /// <returns>index in List of star, -1 if not found</returns>
    public int FindPlanetSprite(GmSprite aValue)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        if (curStar.PlanetSpriteValue == aValue)
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Return a pointer to a StarItem based on the PlanetSprite parameter
    /// </summary>
    /// <param name="aValue">PlanetSprite value to find</param>
    /// <returns>StarItem, or null</returns>
    public StarItem GetPlanetSprite(GmSprite aValue)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.PlanetSpriteValue == aValue)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Get reference to current star system
    /// </summary>
    /// <returns>StarItem, or null</returns>
    public StarItem GetCurrentItem()
    {
      if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
      {
        return null;
      }

      return mTheList[mCurIdx];
    }

    public static String ToStringP(StarList aValue)
    {
      if (aValue == null)
      {
        return "null";
      }

      return aValue.ToString();
    }

    /// <summary>
    /// Return the object contents in a printable string
    /// </summary>
    /// <returns>String with object contents</returns>
    public override String ToString()
    {
      return "mTheList= " + 
        (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") +
        ", mCurIdx=" + mCurIdx;
    }

    /// <summary>
    /// Log the contents of the class to the information
    /// </summary>
    /// <param name="aIndent">(in) indentation to use when logging</param>
    /// <param name="aHeader">(in) header to use when logging</param>
    /// <param name="aDepth">(in) number of levels deep to write</param>
    public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
      String infoStr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);

      logger.Log(aLevel, infoStr);
    }

    public String LogitDetailToString(NLog.LogLevel aLevel, 
      String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
      // When the level is off, this returns before any string is built.
      if (!IdLibrary.WithinLoggerLevel(StarList.logger, aLevel))
      {
        return "";
      }

      Int32 idx;
      String docListStr;

      StringBuilder sb = new StringBuilder();

      // MINIMUM writes the header only, with no items. The other depths log items one level
      // shallower: MAX passes MAX on, FULL uses MODERATE and MODERATE uses MINIMUM. Any other
      // depth writes "unknown" for each item.
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
      {
        sb.Append(aIndent + aHeader + " StarList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
        return sb.ToString();
      }

      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " StarList. CurIdx=" + mCurIdx + 
        ", item count=" + mTheList.Count + " (" + aDepth + "):");
      
      for (idx = 0; idx < mTheList.Count; idx++)
      {
        switch (aDepth)
        {
          case IdLibrary.LogDocDepth.MAX:
            docListStr = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:",
              aDepth);
            break;
          case IdLibrary.LogDocDepth.FULL:
            docListStr = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:",
              IdLibrary.LogDocDepth.MODERATE);
            break;
          case IdLibrary.LogDocDepth.MODERATE:
            docListStr = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:",
              IdLibrary.LogDocDepth.MINIMUM);
            break;
          default:
            docListStr = "unknown";
            break;
        }

        sb.AppendLine(docListStr);
      }

      sb.Append(aIndent + "    End of StarList");

      return sb.ToString();
    }

    /// <summary>
    /// Convert object contents to XML text
    /// </summary>
    /// <returns>XML string for contents</returns>
    public String ToXML()
    {
      try
      {
        XmlSerializer serial = new XmlSerializer(typeof(StarList));
        using (StringWriter writer = new IdLibrary.Utf8StringWriter())
        {
          serial.Serialize(writer, this);
          return writer.ToString();
        }
      }
      catch (Exception e)
      {
        logger.Error("ToXML: Exception '" + e + "'");
        throw new Exception("ToXML", e);
      }
    }

    /// <summary>
    /// Set object contents from XML
    /// </summary>
    /// <param name="xml">(in) XML string for contents</param>
    /// <returns>class object</returns>
    public StarList FromXML(String xml)
    {
      // A new StarList is built and returned, and this instance is left unchanged.
      StarList si = null;

      // A null or empty string returns null without parsing. ReadFile then passes that null to
      // Set, which throws, so an empty file makes ReadFile return false.
      if (xml != null && xml.Length > 0)
      {
        try
        {
          XmlSerializer serial = new XmlSerializer(typeof(StarList));
          StringReader reader = new StringReader(xml);
          XmlReaderSettings settings = new XmlReaderSettings();
          // DTDs are rejected, and with no resolver nothing external is fetched while parsing.
          settings.DtdProcessing = DtdProcessing.Prohibit;
          settings.XmlResolver = null;
          si = (StarList)serial.Deserialize(XmlReader.Create(reader, settings));

          //  Uncompress system list since SpriteBatch is not serialized for planets
          si.Uncompress();
        }
        catch (Exception e)
        {
          logger.Error("FromXML: Got exception '" + e + "'");
          throw new Exception("FromXML", e);
        }
      }

      return si;
    }

    /// <summary>
    /// Write star list to XML file
    /// </summary>
    /// <param name="fileName">(in) name of file to write to</param>
    /// <returns>true if no error</returns>
    public bool WriteFile(String fileName)
    {

      try
      {
        int idx;

        StreamWriter w = new StreamWriter(fileName);
        for (idx = 0; idx < mTheList.Count; idx++)
        {
          // Every item is compressed before ToXML runs, and the items stay compressed after the
          // write.
          mTheList[idx].Compress();
        }

        w.Write(ToXML());
        w.Close();
      }
      catch (Exception e)
      {
        // Failures are logged at Info and reported only through the false return.
        logger.Info("WriteFile: Got exception '" + e + "'");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Read star list from a file
    /// </summary>
    /// <param name="fileName">(in) name of file for read</param>
    /// <returns>true if no errors reading</returns>
    public bool ReadFile(String fileName)
    {
      try
      {
        StreamReader r = new StreamReader(fileName);
        String xmlStr = r.ReadToEnd();
        r.Close();

        // Set copies the loaded items into this list, replacing the previous contents and the
        // selection.
        StarList si = FromXML(xmlStr);
        Set(si);
      }
      catch (Exception e)
      {
        logger.Info("ReadFile: Got exception '" + e + "'");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Compress star list so it can be saved to a file
    /// </summary>
    public void Compress()
    {
      foreach (StarItem si in mTheList)
      {
        si.Compress();
      }
    }

    /// <summary>
    /// Uncompress star list after being read from a file
    /// </summary>
    public void Uncompress()
    {
      foreach (StarItem si in mTheList)
      {
        si.Uncompress();
      }

      // Set the relocate parameters for all the planets
      foreach (StarItem si in mTheList)
      {
        // Temporary relocation choices are never kept across a load.
        si.TempRelocTo = null;
        // RelocStr must be non-null here. Links are resolved by name in this second pass, after
        // every item has been uncompressed. A name that matches no system leaves RelocTo null, and
        // duplicate names resolve to the earliest entry.
        if (si.RelocStr.Length <= 0)
        {
          si.RelocTo = null;
        }
        else
        {
          int idx = FindName(si.RelocStr);
          if (idx >= 0)
          {
            si.RelocTo = GetItem(idx);
          }
          else
          {
            si.RelocTo = null;
          }
        }
      }
    }

    /// <summary>
    /// Get technology production for passed side
    /// </summary>
    /// <param name="aSide">(in) Player side</param>
    /// <returns>total production</returns>
    public int GetTecProduction(MidaRo.DelusReach.Player.SideColor aSide)
    {
      int totTecProduction = 0;

      Player play = Utility.mAllList.GetPlayerFromSide(aSide);

      foreach (StarItem si in mTheList)
      {
        if (si.Owner == aSide)
        {
          int climTec = si.GetTecProduction(play);
          totTecProduction += climTec;
        }
      }

      return totTecProduction;
    }

    /// <summary>
    /// Keep the starlist organized, building planets where necessary.
    /// </summary>
    /// <param name="aPlayer">(in) player to compare with</param>
    /// <param name="aBalance">balance type</param>
    public void OrganizePlanets(Player aPlayer, Player.Balance aBalance)
    {
      // Go through the star list looking for planets i currently own            
      for (int starIdx = 0; starIdx < Utility.mStList.GetCount(); starIdx++)
      {
        StarItem si = Utility.mStList.GetItem(starIdx);
        if (si.Owner == aPlayer.Side)
        {
          aPlayer.SystemBuildOrders(si, aBalance);
        }
      }
    }

    /// <summary>
    /// Finish colonizing flagged star systems for passed color
    /// </summary>
    /// <param name="aSide">(in) player to finish colonizing for</param>
    public void FinishColonize(MidaRo.DelusReach.Player.SideColor aSide)
    {
      foreach (StarItem si in mTheList)
      {
        if (si.IsColonizing == false || si.Owner != aSide)
        {
          continue;
        }

        int oldPop = si.Pop;
        if (si.Pop == 0)
        {
          // Only an empty system gets the starting population of 10. A colony that already has
          // people keeps its Pop, and the message below is sent only when Pop was 0.
          si.Pop = 10;
        }

        // add message only if first time
        Player play = Utility.mAllList.GetCurPlayer();
        // The message goes to whatever player GetCurPlayer returns, not to one looked up from
        // aSide.
        if ((play != null) && (oldPop == 0))
        {
          play.MessageL.Add("Colonized " + si.StarName + " system.");
        }

        // The flag is cleared for every matching system, whether or not Pop changed, so each
        // colonization finishes once.
        si.IsColonizing = false;
      }
    }

    /// <summary>
    /// Drop the list of entries down to a single random entry.
    /// </summary>
    public void DropToRandomEntry()
    {
      // Lists of 0 or 1 entries are left unchanged. Next(Count) gives 0 to Count-1, so every entry
      // is equally likely to remain.
      if (mTheList.Count < 2)
      {
        return;
      }

      int entryIdx = Utility.random.Next(mTheList.Count);
      StarItem curItem = mTheList[entryIdx];
      mTheList.Clear();
      mTheList.Add(curItem);
    }

    /// <summary>
    /// Find index in planet list of system at passed coordinates
    /// </summary>
    /// <param name="aCoord">(in) coordinate to find</param>
    /// <returns>index for planet list</returns>
    public int FindSysAt(Vector2 aCoord)
    {
      for (int list = 0; list < mTheList.Count; list++)
      {
        StarItem curStar = mTheList[list];
        // Coordinates are truncated, not rounded: (12.9, 3.2) matches a system at (12, 3), and
        // there is no other tolerance.
        if ((curStar.X == (int)aCoord.X) && 
          (curStar.Y == (int)aCoord.Y))
        {
          return list;
        }
      }

      return -1;
    }

    /// <summary>
    /// Determine if all the star systems and fleets are in range of the scanner
    /// </summary>
    /// <param name="aSide">(in) Side of player using scanner</param>
    /// <param name="aFleetList">(in) list of fleets</param>
    /// <param name="aRange">(in) range of scanner</param>
    public void DetermineIfInScannerRange(Player.SideColor aSide, FleetList aFleetList, int aRange)
    {
      int idx;

      // Find the alliance of the side
      Alliance al = Utility.mAllList.GetAllianceFromSide(aSide);
      // Without an alliance nothing is updated, and every InScannerRange flag keeps its previous
      // value.
      if (al == null)
      {
        logger.Error(CLASS_NAME + 
          ".DetermineIfInScannerRange: Can't find alliance for side '" + aSide + "'");
        return;
      }

      logger.Debug(CLASS_NAME +
        ".DetermineIfInScannerRange:1: aSide=" + aSide +
        ", al.Name='" + al.Name + "' (" + al.AllNum + ")");

      //  Do all star systems
      for (idx = 0; idx < mTheList.Count; ++idx)
      {
        StarItem curStar = mTheList[idx];

        // A side always sees its own systems. Other systems need another system within aRange held
        // by the same alliance.
        if (curStar.Owner == aSide)
        {
          curStar.InScannerRange = true;
        }
        else
        {
          curStar.InScannerRange =
            InScanningRange(curStar.StarName, curStar.X, curStar.Y, aSide, al, aRange);
        }
      }

      // Do all fleets
      for (idx = 0; idx < aFleetList.GetCount(); ++idx)
      {
        Fleet cur = aFleetList.GetItem(idx);
        // The fleet position is truncated to whole units to match the integer X and Y of systems
        // before the exact-coordinate lookup.
        int curPlIdx = FindSysAt(new Vector2((int)cur.CurrentPos.X, (int)cur.CurrentPos.Y));
        // A fleet on a system its alliance has explored is visible whatever its side, so this test
        // runs before the side test.
        if (curPlIdx >= 0)
        {
          StarItem curStar = mTheList[curPlIdx];
          if (curStar.ExploredBy.Contains(al.AllNum))
          {
            cur.InScannerRange = true;
            continue;
          }
        }
        if (cur.Side == aSide)
        {
          cur.InScannerRange = true;
        }
        else
        {
          cur.InScannerRange = 
            InScanningRange(cur.FleetName, (int)cur.CurrentPos.X, (int)cur.CurrentPos.Y, aSide, al, aRange);
        }
      }
    }

    /// <summary>
    /// Determines if passed location is in scanning range
    /// </summary>
    /// <param name="aName">(in) name being checked</param>
    /// <param name="aX">(in) integer location</param>
    /// <param name="aY">(in) integer location</param>
    /// <param name="aSide">(in) side passed in</param>
    /// <param name="aRange">(in) range of scanner</param>
    /// <returns>true if within scanner range</returns>
    public bool InScanningRange(String aName, Int32 aX, Int32 aY,
      Player.SideColor aSide, Int32 aRange)
    {
      //  Find the alliance of the side
      Alliance al = Utility.mAllList.GetAllianceFromSide(aSide);
      if (al == null)
      {
        return false;
      }

      // A side with no alliance can see nothing through this overload, so it returns false.
      return InScanningRange(aName, aX, aY, aSide, al, aRange);
    }

    /// <summary>
    /// Determines if passed location is in scanning range
    /// </summary>
    /// <param name="aName">(in) name being checked</param>
    /// <param name="aX">(in) integer location</param>
    /// <param name="aY">(in) integer location</param>
    /// <param name="aSide">(in) side passed in</param>
    /// <param name="aAlliance">(in) Alliance of side</param>
    /// <param name="aRange">(in) range of scanner</param>
    /// <returns>true if within scanner range</returns>
    public bool InScanningRange(String aName, Int32 aX, Int32 aY,
      Player.SideColor aSide, Alliance aAlliance, Int32 aRange)
    {
      Int32 idx;

      //  Determine if any owned systems are within the scanner range
      //  of this system
      StarList filtList = SysFilter(aX, aY, aSide, aAlliance, 
        StarList.SYSFILTERTYPE.ALL, aRange);

      for (idx = 0; idx < filtList.GetCount(); ++idx)
      {
        StarItem curPlanet = filtList.GetItem(idx);
        // An INVALID owner has no alliance to look up, so unowned systems never grant visibility.
        // A system counts when its owner's alliance has the same AllNum as aAlliance, so allied
        // systems extend the scan.
        if (curPlanet.Owner == Player.SideColor.INVALID)
        {
          continue;
        }
        Alliance al = Utility.mAllList.GetAllianceFromSide(curPlanet.Owner);
        if (al != null)
        {
          if (aAlliance.AllNum == al.AllNum)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Filter star systems based on range and type
    /// </summary>
    /// <param name="aX">X location of source</param>
    /// <param name="aY">Y location of source</param>
    /// <param name="aSide">(in) side we are checking for</param>
    /// <param name="aAlliance">(in) Alliance of side</param>
    /// <param name="aFilter">type of filter</param>
    /// <param name="aRange">distance filter</param>
    /// <returns>collection of matching planets</returns>
    public StarList SysFilter(int aX, int aY, 
      MidaRo.DelusReach.Player.SideColor aSide,
      Alliance aAlliance,
      SYSFILTERTYPE aFilter, 
      int aRange)
    {
      StarList filtList = new StarList();

      // aAlliance is dereferenced here for every filter type, so it must be non-null even for ALL
      // and FRIENDLY.
      logger.Trace(CLASS_NAME + ".SysFilter:1: From Loc=(" + 
        aX + "," + aY + ") [" + aAlliance.Name + "], Filter " + aFilter + ", Range=" + aRange);

      // For all systems
      for (int sysIdx = 0; sysIdx < mTheList.Count; ++sysIdx)
      {
        StarItem si = mTheList[sysIdx];

        // Skip self
        if ((si.X == aX) && (si.Y == aY))
        {
          continue;
        }

        // Find distance to this system
        int theDist = 
          (int)Globals.Distance2D((double)aX, (double)aY, (double)si.X, (double)si.Y);
        if (theDist > aRange)
        {
          continue;
        }

        // Add if matches filter
        switch (aFilter)
        {
          case SYSFILTERTYPE.ALL:
            {
              // A match is added as a new StarItem, and AddItem builds yet another. Entries in the
              // result are therefore never the same references as entries in mTheList.
              filtList.AddItem(new StarItem(si));
            }
            break;

          case SYSFILTERTYPE.ENEMY:
            {
              if (!si.NotInAlliance(aAlliance))
              {
                continue;
              }
              filtList.AddItem(new StarItem(si));
            }
            break;

          case SYSFILTERTYPE.FRIENDLY:
            {
              if (si.Owner != aSide)
              {
                continue;
              }
              filtList.AddItem(new StarItem(si));
            }
            break;

          // This keeps own systems in range that have at least one ENEMY system within aRange of
          // themselves. The nested call uses ENEMY, which does not recurse, so the search goes
          // only one level deep.
          case SYSFILTERTYPE.LEADENEMY:
            {
              if (si.Owner != aSide)
              {
                continue;
              }
              StarList enemyList = 
                SysFilter(si.X, si.Y, aSide, aAlliance, SYSFILTERTYPE.ENEMY, aRange);
              if (enemyList.GetCount() <= 0)
              {
                continue;
              }
              filtList.AddItem(new StarItem(si));
            }
            break;

          default:
            logger.Error(CLASS_NAME + ".SysFilter: Unknown filter type " + 
              aFilter + ", skipping to end");
            // break only leaves the switch. Pushing sysIdx to Count is what ends the for loop.
            sysIdx = mTheList.Count;
            break;
        }
      }

      logger.Trace(CLASS_NAME + ".SysFilter: returning list of " + filtList.GetCount() +
        " systems");

      // Return filtered results
      return filtList;
    }

    /// <summary>
    /// Toggle current star select to nearest one, or off if not within range
    /// </summary>
    public void ToggleStarSelect(Int32 aCurrentX, Int32 aCurrentY, Int32 aMaxDist)
    {
      int nearStar = NearestStar(aCurrentX, aCurrentY, aMaxDist);

      if (nearStar < 0)
      {
        mCurIdx = -1;
        return;
      }

      // Picking the star that is already selected deselects it, and a miss also clears the
      // selection.
      if (nearStar == mCurIdx)
      {
        // Toggle off
        mCurIdx = -1;
        return;
      }

      // Select closest star system
      mCurIdx = nearStar;
    }

    /// <summary>
    /// Set the curStar parameter the the nearest star within distance.
    /// </summary>
    /// <param name="aCurrentX">current x location</param>
    /// <param name="aCurrentY">current y location</param>
    /// <param name="aMaxDist">Max distance to return</param>
    /// <returns>curStar parameter index, or -1 if no valid one</returns>
    public int NearestStar(Int32 aCurrentX, Int32 aCurrentY, Int32 aMaxDist)
    {
      // find a close one
      Int32 idx;
      Int32 curDist;

      // minDist starts at 999, so only a star whose truncated distance is below 999 can become the
      // candidate, whatever aMaxDist is. The strict < keeps the lowest index when two stars are
      // equally close.
      Int32 minDist = 999;
      Int32 curStar = -1;

      for (idx = 0; idx < mTheList.Count; idx++)
      {
        StarItem curStarItem = mTheList[idx];
        curDist = (int)Globals.Distance2D(
          aCurrentX, aCurrentY,
          curStarItem.X, curStarItem.Y);
        if (curDist < minDist)
        {
          curStar = idx;
          minDist = curDist;
        }
      }

      if (curStar >= 0 && minDist <= aMaxDist)
      {
        logger.Trace("NearestStar: idx=" + curStar + " (" + mTheList[curStar] + ")");
        return curStar;
      }

      // Nope, couldn't find one
      return -1;
    }

    /// <summary>
    /// Update the planet sprite for all the systems
    /// </summary>
    public void GenerateSprites()
    {
      int idx;
      int totalCnt = mTheList.Count;

      for (idx = 0; idx < totalCnt; idx++)
      {
        mTheList[idx].GenerateSprite();
      }
    }

    /// <summary>
    /// Set the defaults bar values for all star systems
    /// </summary>
    /// <param name="mComplexity"></param>
    public void SetDefaultBars(ScenParam.ComplexityLevel mComplexity)
    {
      foreach (StarItem si in mTheList)
      {
        switch (mComplexity)
        {
          case ScenParam.ComplexityLevel.Basic:
            // Both presets sum to 100. Basic puts all 100 in the middle slot, and the other levels
            // split it 20/60/20.
            si.SetSpending(0, 100, 0);
            break;

          default:
            si.SetSpending(20, 60, 20);
            break;
        }
      }
    }

    /// <summary>
    /// Set a starting explored for unexplored star systems
    /// </summary>
    public void SetupUnexploredStars()
    {
      int idx;
      int totalCnt = mTheList.Count;

      logger.Trace("");
      logger.Trace(CLASS_NAME + ".SetupUnexploredStars: start");

      for (idx = 0; idx < totalCnt; idx++)
      { 
        StarItem si = mTheList[idx];
        si.SetupUnexploredStar();
      }
    }

    /// <summary>
    /// Randomly adjust home system location.
    /// </summary>
    /// <param name="aAllList"> list of alliances within scenario</param>
    public void AdjustHomeSystem(AllianceList aAllList, FleetList aFltList)
    {
      // For each alliance
      for (int allIdx = 0; allIdx < aAllList.GetCount(); allIdx++)
      {
        Alliance al = aAllList.GetItem(allIdx);

        // For each player in the alliance
        for (int plIdx = 0; plIdx < al.PlList.GetCount(); plIdx++)
        {
          Player pl = al.PlList.GetItem(plIdx);

          // If the random percent is not met, skip
          if (Utility.random.Next(100) < 40)
          {
            continue;
          }

          // Find the first owned system (the home)
          StarItem home = FirstOwnedSystem(pl.Side);
          if (home == null)
          {
            logger.Error("AdjustHomeSystem: Can't find home sys for " + 
              pl.Side + " side");
            continue;
          }

          // Find all the nearby systems
          StarList nearStList = FindNearbySys(home, 150);
          if (nearStList == null || nearStList.GetCount() < 1)
          {
            logger.Error("AdjustHomeSystem: No nearby sys for " + home.StarName + 
              " system");
            continue;
          }
          logger.Info("AdjustHomeSystem: Moving " + al.Name + 
            " home system of " + home.StarName);
          nearStList.Logit(NLog.LogLevel.Info, "", "AdjustHomeSystem: poss systems to move to:", 
            IdLibrary.LogDocDepth.MODERATE);

          // Pick one of the nearby ones randomly
          int cnt = nearStList.GetCount();
          int idx = Utility.random.Next(cnt);
          if (idx < 0 || idx >= nearStList.GetCount())
          {
            logger.Warn("AdjustHomeSystem: sys " + home.StarName + " got bad random system");
            continue;
          }

          // Swap the two systems with the alliance
          StarItem near = nearStList.GetItem(idx);
          // FindNearbySys fills its list through AddItem, which stores new StarItem objects. The
          // pick is looked up again by name so that the entry actually held in this list gets its
          // fields swapped.
          StarItem near2 = GetName(near.StarName);
          if (near2 == null)
          {
            logger.Error("AdjustHomeSystem: Can't find new home sys " + home.StarName);
            continue;
          }

          // Swap the two systems
          MoveHomeSystem(home, near2);

          // Swap any fleets at that location 
          aFltList.MoveFleets(home, near);
        }
      }
    }

    private void MoveHomeSystem(StarItem home, StarItem star)
    {
      // The snapshot must be taken before star is overwritten, because star's fields are written
      // first and home needs their old values. Only owner, planet type, exploration, scanner flag,
      // population and relocation are swapped. Names and coordinates stay put, so the home role
      // moves to the other location.
      StarItem tmp = new StarItem(star);

      // Change the "star" system to be the home system
      star.Owner = home.Owner;
      star.PlanetTypeValue = home.PlanetTypeValue;
      star.ExploredBy = home.ExploredBy;
      star.InScannerRange = home.InScannerRange;
      star.Pop = home.Pop;
      star.RelocStr = home.RelocStr;
      star.RelocTo = home.RelocTo;
      star.GenerateSprite();

      // Change the "home" system to be the "star" system
      home.Owner = tmp.Owner;
      home.PlanetTypeValue = tmp.PlanetTypeValue;
      home.ExploredBy = tmp.ExploredBy;
      home.InScannerRange = tmp.InScannerRange;
      home.Pop = tmp.Pop;
      home.RelocStr = tmp.RelocStr;
      home.RelocTo = tmp.RelocTo;
      home.GenerateSprite();
    }

    /// <summary>
    /// Find a StarList of star systems close to the passed star
    /// </summary>
    /// <param name="aStar">(in) Star to search around</param>
    /// <param name="aRange">(in) range in pixels</param>
    /// <returns>star list</returns>
    public StarList FindNearbySys(StarItem aStar, int aRange)
    {
      StarList nearList = new StarList();

      // For all systems
      for (int sysIdx = 0; sysIdx < mTheList.Count; ++sysIdx)
      {
        StarItem si = mTheList[sysIdx];

        // Skip self
        if (si.StarName == aStar.StarName)
        {
          continue;
        }

        // Find distance to this system
        int theDist =
          (int)Globals.Distance2D((double)aStar.X, (double)aStar.Y, (double)si.X, (double)si.Y);
        // The range here is exclusive, unlike SysFilter. With aRange 150, a distance of 149.7
        // truncates to 149 and is kept, while 150.2 truncates to 150 and is dropped.
        if (theDist >= aRange)
        {
          continue;
        }

        nearList.AddItem(si);
      }

      return nearList;
    }

    /// <summary>
    /// Find the first match for the player.
    /// </summary>
    /// <param name="sideColor">Color to find</param>
    /// <returns>first system owned by player, null if none</returns>
    private StarItem FirstOwnedSystem(Player.SideColor sideColor)
    {
      for (int sysIdx = 0; sysIdx < mTheList.Count; sysIdx++)
      {
        StarItem si = mTheList[sysIdx];
        if (si.Owner == sideColor)
        {
          return si;
        }
      }

      return null;
    }

    /// <summary>
    /// Draw star systems to the buffer.
    /// </summary>
    /// <param name="aSpriteBatch">spritebatch object to use to draw stars</param>
    /// <param name="aRelocMode">true if relocation mode</param>
    /// <param name="aShowRelocation">true if showing relocation</param>
    /// <param name="aAdjustedViewArea">drawing area, could be panned</param>
    public void Draw(SpriteBatch aSpriteBatch, bool aRelocMode, 
      bool aShowRelocation, Rectangle aAdjustedViewArea)
    {
      int idx;
      bool selected = false;
      bool related = false;
      StarItem curSelItem = null;

      // Find selected star if there is one
      if (mCurIdx >= 0)
      {
        // This access is not bounds-checked, so any non-negative mCurIdx must be below Count.
        curSelItem = mTheList[mCurIdx];
      }

      for (idx = 0; idx < mTheList.Count; idx++)
      {
        if (idx == mCurIdx)
        {
          selected = true;
        }
        else
        {
          selected = false;
        }

        // Now check if current relocation matches this system
        related = false;
        if (curSelItem != null)
        {
          StarItem relocTo;
          if (!aRelocMode)
          {
            relocTo = curSelItem.RelocTo;
          }
          else
          {
            relocTo = curSelItem.TempRelocTo;
          }

          // A system is drawn as related only when aShowRelocation is set and it is the selected
          // system's target, matched by name. The target is RelocTo normally and TempRelocTo in
          // relocation mode.
          if (relocTo != null && relocTo.StarName == mTheList[idx].StarName)
          {
            if (aShowRelocation)
            {
              related = true;
            }
          }
        }

        mTheList[idx].Draw(aSpriteBatch, selected, related, aAdjustedViewArea);
      }
    }

    /// <summary>
    /// Retrieve the star with the largest population, excluding one star if passed
    /// </summary>
    /// <param name="aCurPlayer">(in) player</param>
    /// <param name="aExceptSys">(in) may be null if all systems, or one to exclude</param>
    /// <returns></returns>
    internal StarItem GetLargestPop(Player aCurPlayer, StarItem aExceptSys)
    {
      int idx;

      // Starting at -1 lets a system with Pop 0 win. The strict > keeps the first of equal maxima,
      // and null comes back if the player owns nothing.
      int maxPop = -1;
      StarItem bigPopStar = null;

      if (aCurPlayer == null)
      {
        return null;
      }

      for (idx = 0; idx < mTheList.Count; idx++)
      {
        StarItem si = mTheList[idx];

        // The exclusion is by reference, so aExceptSys must be the entry from this list, not a
        // copy such as SysFilter returns.
        if (si == aExceptSys)
        {
          continue;
        }
        if (si.Owner != aCurPlayer.Side)
        {
          continue;
        }
        if (si.Pop > maxPop)
        {
          maxPop = si.Pop;
          bigPopStar = si;
        }
      }

      return bigPopStar;
    }

    /// <summary>
    /// Cancel all active planet relocations for one side
    /// </summary>
    /// <param name="sideColor">(in) player side</param>
    internal void CancelRelocation(Player.SideColor sideColor)
    {
      for (int idx = 0; idx < mTheList.Count; idx++)
      {
        StarItem si = mTheList[idx];
        if (si.Owner == sideColor)
        {
          // Only RelocTo is cleared; TempRelocTo is left as it is.
          si.RelocTo = null; 
        }
      }
    }

    internal void CopyExplored(AllianceList aAllList, Player.SideColor sideColor, 
      Player.SideColor newColor)
    {
      int idx;

      Alliance al = aAllList.GetAllianceFromSide(newColor);
      if (al == null)
      {
        logger.Error("CopyExplored: can't find alliance from side '" + newColor + "'");
        return;
      }

      //  Do all star systems
      for (idx = 0; idx < mTheList.Count; ++idx)
      {
        StarItem curStar = mTheList[idx];
        // Systems owned by sideColor are marked explored for newColor's alliance. If newColor has
        // no alliance, nothing changes.
        if (curStar.Owner == sideColor)
        {
          curStar.AddExplored(al.AllNum);
        }
      }
    }

    internal void ClearMessages()
    {
      //  Do all star systems
      for (int idx = 0; idx < mTheList.Count; ++idx)
      {
        StarItem si = mTheList[idx];
        // Messages must be non-null on every item.
        si.Messages.Clear();
      }
    }
  }
}
