//--------------------------------------------------
//	Squadron.cs
//--------------------------------------------------
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.DelusReach
//============================================================
//
//============================================================
{
  /// <summary>
  /// Holds a group of ships of one class on one side. Health is tracked for the first ship only,
  /// and the rest are treated as undamaged. Properties marked XmlIgnore are not written by ToXML.
  /// </summary>
  [Serializable]
  public class Squadron
  { //===== Squadron =====
    public const Int32 TORP_SPEED = 10;
    //----- Instance fields -----
    private Int32 mNumShips;           // contains number of ships
    private Int32 mCurShips;           // current selected number of ships
    private String mShipClass;         // class of ship - look up information in the ship class list
    /// <summary>
    /// Only the first ship is partly damaged. ShipDamage takes whole ships off first and applies
    /// what is left over to this value.
    /// </summary>
    private Int32 mCurrentHp;          // current health for the first ship in the squadron
    private Int32 mTorpLeft;           // number of torpedoes left in this round for each ship
    private Player.SideColor mSide;    // what side this squadron is on
    private Int32 mSquadronID;         // unique identifier for squadron
    /// <summary>
    /// Set by InitRound each round and by the constructors. It is not saved to XML.
    /// </summary>
    private Int32 mLaunchUpdate;

    //----- properties -----
    //***** GroupID *****
    public Int32 GroupID
    { get { return mSquadronID; }
      // The GroupID property reads and writes mSquadronID.
      set { mSquadronID = value; }
    }
    //***** Side *****
    public Player.SideColor Side
    { get { return mSide; }
      set { mSide = value; }
    }
    //***** NumShips *****
    public Int32 NumShips
    { get { return mNumShips; }
      set { mNumShips = value; }
    }
    //***** CurrentHp *****
    [XmlIgnore]
    public Int32 CurrentHp
    { get { return mCurrentHp; }
      set { mCurrentHp = value; }
    }
    //***** TorpLeft *****
    [XmlIgnore]
    public Int32 TorpLeft
    { get { return mTorpLeft; }
      set { mTorpLeft = value; }
    }
    //***** CurShips *****
    [XmlIgnore]
    public Int32 CurShips
    { get { return mCurShips; }
      set { mCurShips = value; }
    }
    //***** ShipClass *****
    public String ShipClass
    { get { return mShipClass; }
      set { mShipClass = value; }
    }
    //***** LaunchUpdate *****
    [XmlIgnore]
    public Int32 LaunchUpdate
    { get { return mLaunchUpdate; }
      set { mLaunchUpdate = value; }
    }

    public static String CLASS_NAME = typeof(Squadron).ToString();
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    //************************************************************
    //
    //************************************************************
    public Squadron()
    { //===== Squadron constructor =====
      // XmlSerializer calls this constructor, so after FromXML the XmlIgnore properties keep the
      // values Reset gives them.
      this.Reset();
    }
    //************************************************************
    //
    //************************************************************
    public Squadron(Int32 aNumShips, String aShipClass, Player.SideColor aSide, Int32 aGroupID, 
                    Int32 aLaunchRound, Int32 aCurrentHp, Int32 aTorpLeft)
    { //===== Squadron constructor =====
      this.Set(aNumShips, aShipClass, aSide, aGroupID, aLaunchRound, aCurrentHp, aTorpLeft);
    }
    //************************************************************
    //
    //************************************************************
    public Squadron(Squadron aItem)
    { //===== Squadron constructor =====
      this.Set(aItem);
    }

    //************************************************************
    //
    //************************************************************
    public static String ToStringP(Squadron aValue)
    { //===== ToStringP =====
      // Lets callers log a Squadron reference that may be null without checking it first.
      if (aValue == null)
      { return "null";
      }
      return aValue.ToString();
    }
    //************************************************************
    //
    //************************************************************
    public override String ToString()
    { //===== ToString =====
      return "NumShips=" + mNumShips + ", CurShips=" + mCurShips + ", ShipClass=" + mShipClass +
             ", Side=" + mSide + ", GroupID=" + mSquadronID;
    }
    //************************************************************
    //
    //************************************************************
    public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
    { //===== Logit =====
      String tMesg = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      Squadron.logger.Log(aLevel, tMesg);
    }
    //************************************************************
    //
    //************************************************************
    public String LogitDetailToString(NLog.LogLevel aLevel, String indent, String hdr,
                                      IdLibrary.LogDocDepth aDepth)
    { //===== LogitDetailToString =====
      StringBuilder tBldr;

      // Returns an empty string when the logger level is off, so the detail text is only built
      // when it will actually be logged.
      if (!IdLibrary.WithinLoggerLevel(Squadron.logger, aLevel))
      { return "";
      }
      tBldr = new StringBuilder();
      if (aDepth == IdLibrary.LogDocDepth.MINIMUM)
      { tBldr.Append(indent + hdr + " " + this.ToString());
        return tBldr.ToString();
      }

      tBldr.AppendLine(indent + hdr + " Squadron (" + aDepth + "):");
      tBldr.AppendLine(indent + hdr + "NumShips=" + mNumShips + ", CurShips=" + mCurShips + ", ShipClass=" + 
                       mShipClass + ", Side=" + mSide);
      tBldr.AppendLine(indent + "  GroupID=" + mSquadronID);

      return tBldr.ToString();
    }

    //************************************************************
    //
    //************************************************************
    public void AddShips(Int32 aNumShips)
    { //===== AddShips =====
      // The value is added with no check, so a negative count lowers NumShips.
      this.mNumShips += aNumShips;
    }
    //************************************************************
    // Damage this's ships.  Per the rules, if do more damage than the ship's hit points, Destroy 1
    //  squadron, and push the remainder onto the next ship.
    //************************************************************
    public void ShipDamage(Int32 aDamage)
    { //===== ShipDamage =====
      Int32 tNumLost;
      // The class maximum HP is looked up by both side and class name, so the same class name on
      // different sides can have different maximums.
      Int32 tMaxHp = Utility.mClassList.FindMaxHp(mSide, mShipClass);
      Int32 tRemainder;

      // Whole ships lost are counted against the full class HP, and only the remainder hits the
      // first ship's current HP. Example: max HP 10, 5 ships, current HP 4, damage 25 gives 2 lost
      // and a remainder of 5. Then 4 - 5 = -1, so a third ship is lost and the extra 1 point carries
      // onto the next ship, which is left at 9, leaving 2 ships. A class max HP of zero throws
      // DivideByZeroException.
      tNumLost = aDamage / tMaxHp;
      tRemainder = aDamage % tMaxHp;
      // When the whole-ship losses reach or pass the squadron size, every ship is removed and the
      // first ship's HP is left as it was.
      if (tNumLost >= mNumShips)
      { tNumLost = mNumShips;
      }
      else
      { this.mCurrentHp -= tRemainder;
        // A result of exactly 0 also costs a ship. Example: max 10, current 5, remainder 5 gives
        // 0, then 10, and one more ship is lost.
        if (this.mCurrentHp <= 0)
        { this.mCurrentHp += tMaxHp;
          tNumLost++;
        }
      }
      Squadron.logger.Debug(CLASS_NAME + ".ShipDamage:1: ID " + mSquadronID + " lost " + tNumLost + " ships" + 
                             ", " + tRemainder + " leftover points" +
                              ". " + this.mCurrentHp + " HP remaining on target");
      // RemoveShips is called only when at least one ship was lost. Its return value is not used
      // here.
      if (tNumLost > 0)
      { this.RemoveShips(tNumLost);
      }
    }
    //************************************************************
    // Returns true if ships are left in this squadron after removing aNumShips, else false.
    //************************************************************
    public Boolean RemoveShips(Int32 aNumShips)
    { //===== RemoveShips =====
      Int32 tRemain = aNumShips;

      // Removing fewer ships than are present leaves some ships and returns true. Removing as many
      // or more clears the squadron and returns false. Example: with 5 ships, removing 3 leaves 2
      // and returns true, and removing 5 leaves 0 and returns false.
      if (tRemain < this.mNumShips)
      { this.mNumShips -= tRemain;
        tRemain = 0;
        return true;
      }
      tRemain -= this.mNumShips;
      this.mNumShips = 0;
      return false;
    }
    //************************************************************
    //
    //************************************************************
    public ShipClassItem GetShipClassInfo()
    { //===== GetShipClassInfo =====
      Int32 tReqdIdx = Utility.mClassList.FindClass(this.mSide, this.mShipClass);
      ShipClassItem tShipClass;

      // A negative index means the side and class pair was not found. Entry 0 of the class list is
      // used in its place and the miss is logged at Info level.
      if (tReqdIdx >= 0)
      { tShipClass = Utility.mClassList.GetItem(tReqdIdx);
      }
      else
      { // Couldn't find it - give them this one
        tShipClass = Utility.mClassList.GetItem(0);
        Squadron.logger.Info(CLASS_NAME + ".GetShipClassInfo: Can't find side " + 
                              this.mSide + ", class '" + this.mShipClass + "', using 0");
      }

      return tShipClass;
    }
    //************************************************************
    // Returns image of mShipClass from point of view of aFacing.
    //************************************************************
    public Texture2D GetSquadronImage(Fleet.Facing aFacing)
    { //===== GetSquadronImage =====
      ShipClassItem tShip = this.GetShipClassInfo();

      // A null class entry gets the texture named "error" instead of a ship image.
      if (tShip == null)
      { return Utility.mTextureList.GetTexture2D( "error" );
      }
      // Only Facing L selects the left image. Every other facing gets the right image.
      if (aFacing == Fleet.Facing.L)
      { return tShip.LShipImage;
      }
      return tShip.RShipImage;
    }
    //************************************************************
    // Set mCurShips per fleet convention of aSelectAll false = 0, true = NumShips
    //************************************************************
    public void SetCurShips(Boolean aSelectAll)
    { //===== SetCurShips =====
      // Example: with 6 ships, true selects 6 and false selects 0.
      if (aSelectAll)
      { this.mCurShips = this.mNumShips;
      }
      else
      { this.mCurShips = 0;
      }
    }
    //************************************************************
    // Sets mCurShips to aCnt, at most mNumShips.
    //************************************************************
    public void SetCurShips(Int32 aCnt)
    { //===== SetCurShips =====
      // Values above NumShips are capped, so 7 with 5 ships gives 5. Only this upper bound is
      // applied.
      if (aCnt <= mNumShips)
      { this.mCurShips = aCnt;
      }
      else
      { this.mCurShips = mNumShips;
      }
    }
    //************************************************************
    //
    //************************************************************
    public void InitRound(Int32 aLaunchUpdate)
    { //===== InitRound =====
      // Refills the torpedo count to the class maximum for this side and class at the start of
      // each round.
      this.mLaunchUpdate = aLaunchUpdate;
      this.mTorpLeft = Utility.mClassList.FindMaxTorp(mSide, mShipClass);
    }

    //************************************************************
    //
    //************************************************************
    public String ToXML()
    { //===== ToXML =====
      try
      { XmlSerializer tSerializer = new XmlSerializer(typeof(Squadron));
        // Only GroupID, Side, NumShips and ShipClass are written, because the other properties
        // carry XmlIgnore. Failures are logged and rethrown, wrapped with a message built from
        // CLASS_NAME.
        TextWriter tTextWriter = new StringWriter();
        tSerializer.Serialize(tTextWriter, this);
        return tTextWriter.ToString();
      }
      catch (Exception exc)
      {
        Squadron.logger.Error(CLASS_NAME + ".ToXML: Exception '" + exc + "'");
        throw new Exception(CLASS_NAME + ".ToXML", exc);
      }
    }
    //************************************************************
    //
    //************************************************************
    public Squadron FromXML(String xml)
    { //===== FromXML =====
      Squadron tItem = null;

      // A null or empty string returns null. A deserialized squadron has CurShips 0, CurrentHp
      // 100, TorpLeft 29 and LaunchUpdate -1, the values Reset gives through the parameterless
      // constructor.
      if ((xml != null) && (xml.Length > 0))
      { try
        { XmlSerializer serializer = new XmlSerializer(typeof(Squadron));
          TextReader reader = new StringReader(xml);
          tItem = (Squadron)serializer.Deserialize(reader);
        }
        catch(Exception exc)
        {
          Squadron.logger.Error(CLASS_NAME + ".FromXML: Got exception '" + exc + "'");
          throw new Exception(CLASS_NAME + ".FromXML", exc);
        }
      }

      return tItem;
    }

    //************************************************************
    //
    //************************************************************
    private void Reset()
    { //===== Reset =====
      this.mNumShips = 0;
      this.mCurShips = 0;
      this.mShipClass = "";
      this.mSide = Player.SideColor.INVALID;
      this.mCurrentHp = 100;
      this.mTorpLeft = 29;
      this.mSquadronID = -1;
      this.mLaunchUpdate = -1;
    }
    //************************************************************
    //
    //************************************************************
    private void Set(Int32 aNumShips, String aShipClass, Player.SideColor aSide, Int32 aGroupID,
                     Int32 aLaunchRound, Int32 aCurrentHp, Int32 aTorpLeft)
    { //===== Set =====
      // Reset runs first and then every field is overwritten. CurShips starts equal to NumShips,
      // so all ships begin selected.
      this.Reset();
      this.mNumShips = aNumShips;
      this.mCurShips = aNumShips;
      this.mShipClass = aShipClass;
      this.mSide = aSide;
      this.mCurrentHp = aCurrentHp;
      this.mTorpLeft = aTorpLeft;
      this.mSquadronID = aGroupID;
      this.mLaunchUpdate = aLaunchRound;
    }
    //************************************************************
    //
    //************************************************************
    private void Set(Squadron from)
    { //===== Set =====
      // Copies all eight fields, including the XmlIgnore ones that an XML round trip would lose.
      this.mNumShips = from.mNumShips;
      this.mCurShips = from.mCurShips;
      this.mShipClass = from.mShipClass;
      this.mSide = from.mSide;
      this.mSquadronID = from.mSquadronID;
      this.mLaunchUpdate = from.mLaunchUpdate;
      this.mCurrentHp = from.mCurrentHp;
      this.mTorpLeft = from.mTorpLeft;
    }
  } //===== end Squadron =====

} //===== end of namespace MidaRo.DelusReach =====
