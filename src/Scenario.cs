/*
 * Holds a complete scenario as eight component objects: parameters, alliances, tech definitions,
 * working values, fleets, ship classes, stars and events. It moves that scenario between memory,
 * log text, XML strings and files. The constructors and both Set overloads build a new instance of
 * every component from the given one. Saving runs WriteFile to ToXML; loading runs ReadFile to
 * FromXML to Set. FromXML also uncompresses the star list and gives a new ID to each fleet whose
 * FleetID is -1.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using System.Xml.Serialization;

using MidaRo.ScLib;

using NLog;


namespace MidaRo.DelusReach
{
  /// <summary>
  /// An entire Scenario. Consists of the ScenParam, the alliances, the tech definitions, the working values,
  /// the fleets, the ship classes, the stars and the events.
  /// </summary>
  [Serializable]
  public class Scenario
  {
    /// <summary>
    /// Prefix for error log text and for the message of each exception wrapped by ToXML and
    /// FromXML.
    /// </summary>
    public static String CLASS_NAME = typeof(Scenario).ToString();

    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// XmlSerializer works through the public read/write properties below, so their names become
    /// the XML element names; renaming a property changes the file format.
    /// </summary>
    private ScenParam mParameters;
    private AllianceList mAllianceList;
    private TechDefList mTechDefs;
    private FleetList mFlList;
    private ShipClassList mShipClassList;
    private StarList mStList;
    private WorkingValues mMiscVars;
    private EventList mEventList;
    
    /// <summary>
    /// Scenario access
    /// </summary>
    public ScenParam Parameters { get { return mParameters;  } set { mParameters = value;  } }
    public AllianceList AllianceListValue { get { return mAllianceList; } set { mAllianceList = value;  } }
    public TechDefList TechDefsValue { get { return mTechDefs;  } set { mTechDefs = value;  } }
    public WorkingValues MiscVarsValue { get { return mMiscVars;  } set { mMiscVars = value;  } }
    public FleetList FlList { get { return mFlList;  } set { mFlList = value;  } }
    public ShipClassList ShipClassListValue { get { return mShipClassList;  } set { mShipClassList = value;  } }
    public StarList SqList { get { return mStList;  } set { mStList = value;  } }
    public EventList EventListValue { get { return mEventList;  } set { mEventList = value;  } }

    
    /// <summary>
    /// Constructor with Reset.
    /// </summary>
    public
    Scenario()
    {
      // Every field gets a fresh empty component, so none is null after default construction;
      // XmlSerializer also needs this public parameterless constructor before it assigns
      // properties.
      Reset();
    }
    
    /// <summary>
    /// Constructor with valued parameters.
    /// </summary>
    /// <param name="aParameters">Scenario parameters</param>
    /// <param name="aAllList">Alliances</param>
    /// <param name="aTechDefs">Tech definitions</param>
    /// <param name="aMiscVars">Working values</param>
    /// <param name="aFlList">Fleets</param>
    /// <param name="aClassList">Ship classes</param>
    /// <param name="aSqList">Stars</param>
    /// <param name="aEvList">Events</param>
    public
    Scenario(
      ScenParam aParameters, AllianceList aAllList, TechDefList aTechDefs, WorkingValues aMiscVars,
      FleetList aFlList, ShipClassList aClassList, StarList aSqList, EventList aEvList)
    {
      Set(aParameters, aAllList, aTechDefs, aMiscVars, aFlList, aClassList, aSqList, aEvList);
    }

    /// <summary>
    /// Copy constructor. Deep dopy.
    /// </summary>
    /// <param name="aItem">Object to copy</param>
    public 
    Scenario(Scenario aItem)
    {
      Set(aItem);
    }
    
    /// <summary>
    /// Reset.
    /// </summary>
    public void 
    Reset()
    {
      // Fields are replaced rather than cleared, so code still holding an old component keeps its
      // old content.
      mParameters = new ScenParam();
      mAllianceList = new AllianceList();
      mTechDefs = new TechDefList();
      mMiscVars = new WorkingValues();
      mFlList = new FleetList();
      mShipClassList = new ShipClassList();
      mStList = new StarList();
      mEventList = new EventList();
    }
    
    public void
    Set(
      ScenParam aParameters, AllianceList aAllList, TechDefList aTechDefs, WorkingValues aMiscVars,
      FleetList aFlList, ShipClassList aClassList, StarList aSqList, EventList aEvList)
    {
      // Each field is built with its type's constructor that takes an instance, so the scenario
      // holds new objects rather than the arguments themselves.
      mParameters = new ScenParam(aParameters);
      mAllianceList = new AllianceList(aAllList);
      mTechDefs = new TechDefList(aTechDefs);
      mMiscVars = new WorkingValues(aMiscVars);
      mFlList = new FleetList(aFlList);
      mShipClassList = new ShipClassList(aClassList);
      mStList = new StarList(aSqList);
      mEventList = new EventList(aEvList);
    }
    
    /// <summary>
    /// Deep copy.
    /// </summary>
    /// <param name="from">Object to copy</param>
    public void
    Set(Scenario from)
    {
      // Reads the other scenario's private fields directly, so a null argument throws
      // NullReferenceException at the first assignment; ReadFile depends on that to report
      // failure.
      mParameters = new ScenParam(from.mParameters);
      mAllianceList = new AllianceList(from.mAllianceList);
      mTechDefs = new TechDefList(from.mTechDefs);     
      mMiscVars = new WorkingValues(from.mMiscVars);     
      mFlList = new FleetList(from.mFlList);     
      mShipClassList = new ShipClassList(from.mShipClassList);     
      mStList = new StarList(from.mStList);     
      mEventList = new EventList(from.mEventList);     
    }
    
    /// <returns>String with number of elements in each array</returns>
    public override String 
    ToString()
    {
      // Parameters appear through their own ToString, the lists only as counts; working values are
      // left out. The MINIMUM logging depth also uses this summary.
      return "mParameters='" + mParameters +
        "', mAllianceList cnt=" + mAllianceList.GetCount() +
        ", mTechDefs cnt=" + mTechDefs.GetCount() +
        ", mFlList cnt=" + mFlList.GetCount() +
        ", mClassList cnt=" + mShipClassList.GetCount() +
        ", mSqList cnt=" + mStList.GetCount() +
        ", mEvList cnt=" + mEventList.GetCount();
    }

    public void
    Logit(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
      // Writes the text at the level the caller asked for.
      String line = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, line);
    }

    public String
    LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    {
      // Returns an empty string early so no text is built when the level is not enabled.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
        return "";

      StringBuilder sb = new StringBuilder();

      // MINIMUM depth gives one line: indent, header and the ToString summary, with no leading
      // newline.
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
      {
        sb.Append(aIndent + aHeader + " " + this);
        return sb.ToString();
      }

      // Other depths start on a fresh line; every component is indented two more spaces and gets
      // the caller's depth.
      sb.AppendLine("");
      sb.AppendLine(aIndent + aHeader + " Scenario (" + aDepth + "):");

      sb.AppendLine(mParameters.LogitDetailToString(aLevel, aIndent + "  ", "Parameters:", aDepth));
      sb.AppendLine(mAllianceList.LogitDetailToString(aLevel, aIndent + "  ", "Alliances:", aDepth));
      sb.AppendLine(mTechDefs.LogitDetailToString(aLevel, aIndent + "  ", "TechDefs:", aDepth));
      sb.AppendLine(mMiscVars.LogitDetailToString(aLevel, aIndent + "  ", "WorkingValues:", aDepth));
      sb.AppendLine(mFlList.LogitDetailToString(aLevel, aIndent + "  ", "Fleets:", aDepth));
      sb.AppendLine(mShipClassList.LogitDetailToString(aLevel, aIndent + "  ", "Classes:", aDepth));
      sb.AppendLine(mStList.LogitDetailToString(aLevel, aIndent + "  ", "Stars:", aDepth));
      sb.AppendLine(mEventList.LogitDetailToString(aLevel, aIndent + "  ", "Events:", aDepth));
      sb.AppendLine("End of Scenario");

      return sb.ToString();
    }

    public void
    VariableLogit(LogLevel aLevel, String aIndent, String aHeader)
    {
      String line = VariableLogitDetailToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, line);
    }

    public String
    VariableLogitDetailToString(LogLevel aLevel, String aIndent, String aHeader)
    {
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
        return "";

      StringBuilder sb = new StringBuilder();

      // The depth does not come from the caller: fleets are always FULL, alliances use their own
      // variable dump, all other components are MODERATE.
      sb.AppendLine("");
      sb.AppendLine(aIndent + aHeader + " Scenario (variable):");

      sb.AppendLine(mParameters.LogitDetailToString(aLevel, aIndent + "  ", "Parameters:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine(mAllianceList.VariableLogitDetailToString(aLevel, aIndent + "  ", "Alliances:"));
      sb.AppendLine(mTechDefs.LogitDetailToString(aLevel, aIndent + "  ", "mTechDefs:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine(mMiscVars.LogitDetailToString(aLevel, aIndent + "  ", "WorkingValues:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine(mFlList.LogitDetailToString(aLevel, aIndent + "  ", "Fleets:", IdLibrary.LogDocDepth.FULL));
      sb.AppendLine(mShipClassList.LogitDetailToString(aLevel, aIndent + "  ", "Classes:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine(mStList.LogitDetailToString(aLevel, aIndent + "  ", "Stars:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine(mEventList.LogitDetailToString(aLevel, aIndent + "  ", "Events:", IdLibrary.LogDocDepth.MODERATE));
      sb.AppendLine("End of Scenario");

      return sb.ToString();
    }
    
    /// <summary>
    /// Convert to XML
    /// </summary>
    /// <returns>XML string</returns>
    public 
    String 
    ToXML()
    {
      try {
        MemoryStream stream = new MemoryStream();
        XmlSerializer m = new XmlSerializer(typeof(Scenario));
        // UTF8Encoding(false) writes no byte order mark, so the decoded string does not start with
        // one; output is indented by two spaces per level.
        XmlTextWriter w = new XmlTextWriter(stream, new UTF8Encoding(false));
        w.Formatting = Formatting.Indented;
        w.Indentation = 2;
        m.Serialize(w, this);
        // BaseStream is the MemoryStream the writer was created on; ToArray returns every byte
        // written to it.
        stream = (MemoryStream)w.BaseStream;
        String r = UTF8ByteArrayToString(stream.ToArray());
        return r;
      }
      catch (Exception ex)
      {
        logger.Error(CLASS_NAME + ".ToXML: Exception '" + ex + "'");
        // The failure is logged in full, then rethrown with the class and method name and the
        // original as InnerException.
        throw new Exception(CLASS_NAME + ".ToXML", ex);
      }
    }

    private 
    static 
    String 
    UTF8ByteArrayToString(Byte[] characters)
    {
      // Decodes the serializer's bytes back into a .NET string.
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }

    /// <summary>
    /// Convert from XML
    /// </summary>
    /// <param name="xml">Source string</param>
    /// <returns>Converted object</returns>
    public Scenario
    FromXML(String xml)
    {
      // Stays null for null or empty input, so the caller gets null rather than an exception in
      // that case.
      Scenario r = null;

      if ((xml != null) && (xml.Length > 0))
      {
        try
        {
          XmlSerializer m = new XmlSerializer(typeof(Scenario));
          // The serializer starts from the parameterless constructor, so a component missing from
          // the XML keeps the empty instance Reset gave it.
          r = (Scenario)m.Deserialize(new StringReader(xml));
          FleetList mdul = r.FlList;
          // The star list must be uncompressed after deserialization, before the scenario is used.
          r.SqList.Uncompress();
          // Gives IDs to loaded fleets, both top-level and inside events, that carry -1.
          FixUnitID(mdul, r.mEventList);
        }
        catch (Exception ex)
        {
          logger.Error(CLASS_NAME + ".FromXML: Got exception '" + ex + "'");
          throw new Exception(CLASS_NAME + ".FromXML", ex);
        }
      }
      return r;
    }    
    
    public Boolean 
    WriteFile(String fileName)
    {
      try
      {
        using StreamWriter w = new StreamWriter(fileName);
        // Any exception from ToXML or from the file is caught here; the caller sees only false,
        // and the full exception goes to the log.
        w.Write(ToXML());
        w.Close();
      }
      catch (Exception e)
      {
        logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }
   
    public 
    Boolean 
    ReadFile(String fileName)
    {
      try
      {
        using StreamReader r = new StreamReader(fileName);
        String xml = r.ReadToEnd();
        r.Close();
        // A parse error throws inside FromXML before Set runs, so the current scenario is
        // unchanged. An empty file makes FromXML return null, Set(null) throws, and the method
        // returns false.
        Set(FromXML(xml));
      }
      catch (Exception e)
      {
        // Only the exception message is logged here, unlike WriteFile, which logs the whole
        // exception.
        logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e.Message + "'");
        return false;
      }
      return true;
    }

    private 
    void 
    FixUnitID(FleetList aMduL, EventList aEventList)
    {
      int i;
      // -1 marks a fleet without an ID, both as stored and as the failure value from
      // Utility.GetNextId.
      int newid = -1;
      for (i=0; i<aMduL.GetCount(); i++)
      {
        Fleet a = aMduL.GetItem(i);
        if (a.FleetID == -1)
        {
          // When no new ID is available, the fleet stays at -1 and an error naming the fleet is
          // logged.
          newid = Utility.GetNextId();
          if (newid != -1)
          {
            a.FleetID = newid;
          }
          else
          {
            logger.Error("FixUnitID: Could not find unique ID for unit '" + a.FleetName + "', setting to invalid");
            a.FleetID = -1;            
          }
        }
      }

      // Same rule for the fleets held in each event's Eflist; their IDs come from the same
      // Utility.GetNextId source as the top-level fleets.
      for (i=0; i<aEventList.GetCount(); i++)
      {
        EventItem ei = aEventList.GetItem(i);
        FleetList eol = ei.Eflist;
        for (int k=0; k<eol.GetCount(); k++)
        {
          Fleet a = eol.GetItem(k);
          if (a.FleetID == -1)
          {
            newid = Utility.GetNextId();
            if (newid != -1)
            {
              a.FleetID = newid;
            }
            else
            {
              logger.Error("FixUnitID: Could not find unique ID for unit '" + a.FleetName + "', setting to invalid");
              a.FleetID = -1;            
            }
          }
        }
      }
    }

    internal
    int 
    GetEffectiveRound(int aValue)
    {
      // Adds the delay only when it is positive and complexity is Advanced. For example, 5 with
      // DelayAdvanced 3 at Advanced gives 8; at any other complexity, or with a delay of 0 or
      // less, the result is 5.
      int r = aValue;
      if (mParameters.DelayAdvanced > 0)
      {
        if (mParameters.Complexity == ScenParam.ComplexityLevel.Advanced)
        {
          r += mParameters.DelayAdvanced;
        }
      }
      return r;
    }
  }
  
  
  
}
