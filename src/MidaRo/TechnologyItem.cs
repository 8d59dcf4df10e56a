using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using NLog;


namespace MidaRo
{
namespace DelusReach
{
using LogDocDepth = IdLibrary.LogDocDepth;
using Utf8StringWriter = IdLibrary.Utf8StringWriter;

/// <summary>
/// One technology's type, current level and progress. After Reset, INVALID with -1 and -1 marks an
/// unknown state.
/// </summary>
[Serializable]
public class TechnologyItem
{
	public const string NO_NEXT_TECH = "None";

	// ========================================
	public static string CLASS_NAME = typeof(TechnologyItem).ToString();
	private static Logger logger = LogManager.GetCurrentClassLogger();
	
	//
	// end class TechnologyItem Data members
	// ====================================



	//
	// Property for mTechType
	private TechDefItem.TechType mTechType;
	public TechDefItem.TechType TechTypeValue
	{
		get { return mTechType; }
		set { mTechType = value; }
	}   // end of mTechType propery



	//
	// Property for mCurLevel
	private int mCurLevel;
	public int CurLevelValue
	{
		get { return mCurLevel; }
		set { mCurLevel = value; }
	}   // end of CurLevelValue





	//
	// Property for mProgress
	private int mProgress;
	public int ProgressValue
	{
		get { return mProgress; }
		set { mProgress = value; }
	}   // end of mProgress propery












	// ********************************
	// constructors


	// MUST have a default constructor to serialize/deserialize
	public TechnologyItem()
	{
		Reset();
	}   // end of TechnologyItem #0





	// constructor 1
	public TechnologyItem(TechDefItem.TechType aTechType, int aCurLevel, int aProgress)
	{
		Set(aTechType, aCurLevel, aProgress);
	}   // end of TechnologyItem #1





	//
	// copy constructor
	//
	public TechnologyItem(TechnologyItem aItem)
	{
		Set(aItem);
	}   // end of TechnologyItem #3





	// ********************************
	// methods




	//
	// reset values to unknown state
	//
	public void Reset()
	{
		// -1 means level and progress are unset; the serializer's default constructor leaves these
		// values in place until XML fields overwrite them.
		mTechType = TechDefItem.TechType.INVALID;
		mCurLevel = -1;
		mProgress = -1;
	}   // end of Reset





	//
	// Set 'this' object from given values
	//
	public void Set(TechDefItem.TechType aTechType, int aCurLevel, int aProgress)
	{
		mTechType = aTechType;
		mCurLevel = aCurLevel;
		mProgress = aProgress;
	}   // end of Set #1





	//
	// Set 'this' object from given object
	//
	public void Set(TechnologyItem aFrom)
	{
		// aFrom must not be null; ReadFile relies on this throwing to report an empty file as
		// failure.
		mTechType = aFrom.mTechType;
		mCurLevel = aFrom.mCurLevel;
		mProgress = aFrom.mProgress;
	}   // end of Set #2





	//
	// ToStringP should probably be a static base method built into all kept objects
	//
	public static string ToStringP(TechnologyItem aValue)
	{
		// A null-tolerant ToString for log lines.
		if(aValue == null)
		{
			return "null";
		}   // end if
		return aValue.ToString();
	}   // end of ToStringP





	// For viewing, this function gives a string with next level value (instead of planet-y value)
	public String ReportString(bool aUseNextValue)
	{
		// The enum name is followed by the level. For example, ATK at level 1 gives "ATK LVL 2"
		// when aUseNextValue is set and "ATK LVL 1" when it is not.
		if(aUseNextValue)
		{
			return mTechType.ToString() + " LVL " + (mCurLevel + 1);
		}
		return mTechType.ToString() + " LVL " + mCurLevel;
	}   // end of ReportString





	//
	// To string was only created to be overridden!
	//
	public override string ToString()
	{
		return "mTechType=" + mTechType.ToString() +
			", mCurLevel=" + mCurLevel +
			", mProgress=" + mProgress;
	}   // end of ToString





	/*
	 * *************************
	 * Logging functions
	 */
	public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
	{
		string logString = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
		logger.Log(aLevel, logString);
	}   // end of Logit





	//
	// For the LogDocDepth.MAX version only call TechnologyItem currently...
	//
	public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
	{
		if(!IdLibrary.WithinLoggerLevel(logger, aLevel))
		{
			return "";
		}   // end if

		StringBuilder buildString = new StringBuilder();
		// MINIMUM gives one line with no trailing newline. Every other depth gives a block ending
		// in a newline.
		if(aDepth == LogDocDepth.MINIMUM)
		{
			buildString.Append(aIndent + aHeader + " " + ToString());
			return buildString.ToString();
		}   // end if

		buildString.AppendLine(aIndent + aHeader + " TechnologyItem (" + aDepth + "):");
		buildString.AppendLine(aIndent +
			"    mTechType=" + mTechType.ToString() +
			", mCurLevel=" + mCurLevel +
			", mProgress=" + mProgress);
		buildString.AppendLine(aIndent + "    End of TechnologyItem");

		return buildString.ToString();
	}   // end of LogitDetailToString




	
	//
	//
	//   XML serialization
	//
	//

	//
	// ToXML converts the present data into an independent string.
	//
	public string ToXML()
	{
		try
		{
			var serializer = new XmlSerializer(typeof(TechnologyItem));
			using (var stringWriter = new Utf8StringWriter())
			{
				serializer.Serialize(stringWriter, this);
				// The string is taken before the using block disposes the writer.
				return stringWriter.ToString();
			}
		}
		catch(Exception ex)
		{
			logger.Error("ToXML: Exception '" + ex + "'");
			// The cause is kept as InnerException. WriteFile turns this into a plain false.
			throw new Exception("ToXML", ex);
		}
	}   // end of ToXML





		// we should not have a static class so that the FromXML function can get called on a base class variable (THINK!)
    public TechnologyItem FromXML(string xml)
    {
		TechnologyItem rtnValue = null;
		// Null or empty input gives null without throwing.
		if((xml == null) || (xml.Length <= 0))
		{
			return rtnValue;
		}
        try
		{
			var serializer = new XmlSerializer(typeof(TechnologyItem));
			rtnValue = (TechnologyItem)serializer.Deserialize(new StringReader(xml));
		}
		catch(Exception ex)
		{
			logger.Error("FromXML: Got exception '" + ex + "'");
			throw new Exception("FromXML", ex);
		}
		return rtnValue;
    }   // end of FromXML





	//
	// File operations
	//
	public bool WriteFile(string fileName)
	{
		try
		{
			// An existing file is overwritten. Failures here are logged at Info level, not Error.
			using StreamWriter sw = new StreamWriter(fileName);
			string x = ToXML();  
			sw.Write(x);
			sw.Close();
		}
		catch(Exception ex)
		{
			logger.Info("WriteFile: Got exception '" + ex + "'");
			return false;
		}   // end catch
		return true;
	}   // end of WriteFile





	public bool ReadFile(string fileName)
	{
		try
		{
			using StreamReader sr = new StreamReader(fileName);
			string xml = sr.ReadToEnd();
			sr.Close();
			TechnologyItem fi = FromXML(xml);  
			// An empty file gives null from FromXML, which makes Set throw, so ReadFile returns
			// false.
			Set(fi);
		}
		catch(Exception ex)
		{
			logger.Info("ReadFile: Got exception '" + ex + "'");
			return false;
		}   // end catch
		return true;
	}   // end of ReadFile




	//
	// Testers
	//
	public static bool Tester()
	{
		// Written to the working directory. Sample 1 is saved and read back into fi1.
		string fName = "testTechnology.xml";

		logger.Info("");
		logger.Info("Tester:1:");
		// ------------- #1 ---------------
		TechnologyItem fi1, fi2, temp1;
		try
		{
			fi1 = new TechnologyItem();

			temp1 = BuildSample(1);

			fi2 = new TechnologyItem(temp1);
			fi2.TechTypeValue = TechDefItem.TechType.DEF;
		}
		catch(Exception ex)
		{
			logger.Error("Tester: Constructor test got ex: " + ex);
			return false;
		}

		// ------------- #2 ---------------
		try
		{
			logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(temp1) + "]");

			logger.Info("");
			temp1.Logit(LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.MAX);
			fi2.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.MINIMUM);
		}
		catch(Exception ex)
		{
			logger.Error("Tester: Logit test got ex: " + ex);
			return false;
		}


		// ------------- #3 ---------------
		try
		{
			logger.Info("");
			bool rc = temp1.WriteFile(fName);
			if(!rc)
			{
				logger.Info("Tester: WriteFile(" + fName + ") failed, returning false");
				return false;
			}   // end if

			rc = fi1.ReadFile(fName);
			if(!rc)
			{
				logger.Info("Tester: Read " + fName + " failed, returning false");
				return false;
			}   // end if
			fi1.Logit(LogLevel.Info, "", "Tester: Read " + fName + ":", LogDocDepth.MAX);
		}
		catch(Exception ex)
		{
			logger.Error("Tester: Read/Write test got ex: " + ex);
			return false;
		}

		logger.Info("Tester: tests completed successfully");
		return true;
	}   // end of Tester






	//
	// Build a sample
	//
	public static TechnologyItem BuildSample(int aValue)
	{
		logger.Info("BuildSample: aValue='" + aValue + "'");
		TechnologyItem rtnValue;
		// Values 1 to 3 give ATK, DEF and MOVE, with level and progress both equal to aValue. Any
		// other value gives the Reset values.
		if(aValue == 1)
		{
			TechDefItem.TechType techType = TechDefItem.TechType.ATK;
			int curLevel = 1;
			int progress = 1;
			rtnValue = new TechnologyItem(techType, curLevel, progress);
		}
		else if(aValue == 2)
		{
			TechDefItem.TechType techType = TechDefItem.TechType.DEF;
			int curLevel = 2;
			int progress = 2;
			rtnValue = new TechnologyItem(techType, curLevel, progress);
		}   // end if
		else if(aValue == 3)
		{
			TechDefItem.TechType techType = TechDefItem.TechType.MOVE;
			int curLevel = 3;
			int progress = 3;
			rtnValue = new TechnologyItem(techType, curLevel, progress);
		}   // end if
		else
		{
			rtnValue = new TechnologyItem(TechDefItem.TechType.INVALID,
				-1, -1);
		}   // end if
		return rtnValue;
	}   // end of BuildSample





	public bool UpdateSample()
	{
		logger.Info("UpdateSample:1: mTechType = 2");
		mTechType = TechDefItem.TechType.TERRAFORM;
		return true;
	}   // end of UpdateSample
}   // end of TechnologyItem





} // end of namespace DelusReach
} // end of namespace MidaRo
