/*
 * Holds one player side's state (side, names, colors, message lists, owned-system and ship counts,
 * technologies) and runs that side's computer turn. IssueOrders is the turn entry point. It first
 * lets EmpireOrders pick a research area and possibly a new ship class, then handles each owned
 * star: ships move first, then the star's spending is split between growth, production and
 * research. The Count methods rebuild their totals from the shared lists on Utility.
 * DisplayWithinMax turns the latest system count into the display name. ToXML and FromXML
 * round-trip the public properties through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using static IdLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.DelusReach
{
   /// <summary>
   /// XmlSerializer needs the parameterless constructor and public read/write properties. Every
   /// property below is serialized except the two colors, which carry XmlIgnore.
   /// </summary>
   [Serializable]
   public class Player
   {
      /// <summary>
      /// Static, so it is not serialized. It only prefixes log messages.
      /// </summary>
      public static string CLASS_NAME = typeof( Player ).ToString( );

      static Logger logger = LogManager.GetCurrentClassLogger( );

      /// <summary>
      /// The values are explicit. IssueOrders acts on STAGNANT and NORMAL and does nothing for
      /// DORMANT.
      /// </summary>
      public enum AiType
         {
         DORMANT            = 0,
         STAGNANT           = 1,
         NORMAL             = 2
         };

      /// <summary>
      /// Selects which weight gets a bonus in SystemBuildOrders. IssueOrders always passes
      /// BALANCED, which adds no bonus.
      /// </summary>
      public enum Balance
         {
         BALANCED          = 0,
         GROWTH            = 1,
         PRODUCTION        = 2,
         RESEARCH          = 3
         };

      /// <summary>
      /// IntToSideColor relies on these explicit numbers. INVALID is the value Reset sets and the
      /// fallback for failed conversions.
      /// </summary>
      public enum SideColor
         {
         BLUE     = 0,
         RED      = 1,
         WHITE    = 2,
         GREEN    = 3,
         GRAY     = 4,
         YELLOW   = 5,
         PURPLE   = 6,
         BROWN    = 7,
         CYAN     = 8,
         INVALID  = 9,
         };

      /// <summary>
      /// The range passed to every destination search in this class, both for spending weights and
      /// for fleet moves.
      /// </summary>
      public const int  DEFT_JUMP_RANGE = 180;

      /* Used by ship, star, nebula, and wormhole */
      SideColor mSide;
      public SideColor Side
         {
         get { return mSide; }
         set { mSide = value; }
         }
      string mName;
      public string Name        // humans colors, not alien names
         {
         get { return mName; }
         set { mName = value; }
         }
      string mDisplayName;          // used to sort for GUI display
      public string DisplayName     // humans colors, including number of owned stars
         {
         get { return mDisplayName; }
         set { mDisplayName = value; }
         }
      string mOwner;
      public string Owner       // owner name
         {
         get { return mOwner; }
         set { mOwner = value; }
         }
      AiType mAi;
      public AiType Ai
         {
         get { return mAi; }
         set { mAi = value; }
         }

      Color mDrawColor;
      [XmlIgnore]
      public Color DrawColor
         {
         get { return mDrawColor; }
         set { mDrawColor = value; }
         }
      Color mDrawDarkColor;
      [XmlIgnore]
      public Color DrawDarkColor
         {
         get { return mDrawDarkColor; }
         set { mDrawDarkColor = value; }
         }

      /// <summary>
      /// Set by CountPlayerSystems. DisplayWithinMax and ToString read it as it was last counted.
      /// </summary>
      int mSysOwned;    // number of star systems owned
      public int SysOwned
            {
            get { return mSysOwned; }
            set { mSysOwned = value; }
            }
      int mCurShips;
      public int CurShips
         {
         get { return mCurShips; }
         set { mCurShips = value; }
         }
      int mComingShips;
      public int ComingShips
         {
         get { return mComingShips; }
         set { mComingShips = value; }
         }
      /// <summary>
      /// Filled by AddMessage. ToString and the log output report only its count.
      /// </summary>
      List<string> mMessageL;   // game play messages
      public List<string> MessageL
         {
         get { return mMessageL; }
         set { mMessageL = value; }
         }
      /// <summary>
      /// Filled by ResearchCurrentProject with one line per research step, whether or not the step
      /// finishes a level.
      /// </summary>
      List<string> mProdMessageL;   // arrived at, so production messages
      public List<string> ProdMessageL
         {
         get { return mProdMessageL; }
         set { mProdMessageL = value; }
         }

      TechnologyList mTechnologies;
      public TechnologyList TechnologiesValue
         {
         get { return mTechnologies; }
         set { mTechnologies = value; }
         }

      /* Initialize data members - default */
      public Player()
      {
         Reset( );
      }

      /* Initialize data members - parameters */
      public Player( SideColor aSide, string aName, string aOwner, AiType aAi,
                     TechnologyList aTechnologies )
      {
         Set( aSide, aName, aOwner, aAi, aTechnologies );
      }

      /* Initialize data members - From */
      public Player( Player aItem )
      {
         Set( aItem );
      }

      /// <summary>
      /// Does not touch the system and ship counts. Fresh lists and a fresh TechnologyList mean no
      /// collection is shared with an earlier state.
      /// </summary>
      public void Reset()
      {
         mSide = SideColor.INVALID;
         mName = "";
         mOwner = "?";
         mAi = AiType.NORMAL;
         mDrawColor = Color.Gray;
         mDrawDarkColor = Color.Gray;
         mMessageL = new List<string>( );
         mProdMessageL = new List<string>( );

         mTechnologies = new TechnologyList();
      }

      /// <summary>
      /// Reset runs first, so the message lists start empty. Both draw colors come from the side,
      /// and the tech list is built through the copying constructor of TechnologyList.
      /// </summary>
      public void Set( SideColor aSide, string aName, string aOwner, AiType aAi,
                       TechnologyList aTechnologies )
      {
         Reset( );

         mSide = aSide;
         mName = aName;
         mOwner = aOwner;
         mAi = aAi;
         mDrawColor = SideToColor( mSide, false );
         mDrawDarkColor = SideToColor( mSide, true );

         mTechnologies = new TechnologyList( aTechnologies );
      }

      /// <summary>
      /// The message lists are assigned by reference, so this player and the source share them
      /// afterwards. The tech list is rebuilt through the TechnologyList constructor. Counts are
      /// not copied.
      /// </summary>
      public void Set( Player from )
      {
         mSide = from.mSide;
         mName = from.mName;
         mOwner = from.mOwner;
         mAi = from.mAi;
         mDrawColor = from.mDrawColor;
         mDrawDarkColor = from.mDrawDarkColor;
         mMessageL = from.mMessageL;
         mProdMessageL = from.mProdMessageL;

         mTechnologies = new TechnologyList( from.mTechnologies );
       }

      /// <summary>
      /// Single-line summary. LogitDetailToString reuses it for MINIMUM depth.
      /// </summary>
      public override string ToString()
      {
         return "Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner + ", DrawColor=" + mDrawColor +
                      ", DrawDarkColor=" + mDrawDarkColor + ", Msg Cnt=" + mMessageL.Count + ", ProdMsg Cnt=" + mProdMessageL.Count +
                      ", Ai=" + mAi + ", SysOwned=" + mSysOwned + ", Tech Cnt=" + mTechnologies.GetCount();
      }

      /// <summary>
      /// Logs whatever LogitDetailToString returns at the given level.
      /// </summary>
      public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
         {
         string line = LogitDetailToString( aLevel, aIndent, aHeader, aDepth );
         logger.Log( aLevel, line );
         }

      /// <summary>
      /// Returns an empty string when the logger would drop aLevel, so no text is built in that
      /// case. MINIMUM gives one line. Any other depth gives a header, a field line, the technology
      /// block indented four more spaces, and a closing line.
      /// </summary>
      public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
         {
         if ( !IdLibrary.WithinLoggerLevel( logger, aLevel ) )
            return "";

         StringBuilder sr = new StringBuilder( );

         if ( aDepth == LogDocDepth.MINIMUM )
            {
            sr.Append( aIndent + aHeader + " " + ToString( ) );
            return sr.ToString( );
            }

         sr.AppendLine( aIndent + aHeader + " Player (" + aDepth + "):" );
         sr.AppendLine( aIndent + "    Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner + ", DrawColor=" + mDrawColor +
                         ", DrawDarkColor=" + mDrawDarkColor + ", Msg Cnt=" + mMessageL.Count + ", ProdMsg Cnt=" + mProdMessageL.Count +
                         ", Ai=" + mAi + ", SysOwned=" + mSysOwned );

         sr.AppendLine( mTechnologies.LogitDetailToString( aLevel, aIndent + "    ", "Technologies:", aDepth ) );

         sr.AppendLine( aIndent + "    End of Player" );

         return sr.ToString( );
         }

      /// <summary>
      /// Serializer failures are logged with the full exception and rethrown wrapped, with the
      /// original as the inner exception.
      /// </summary>
      public string ToXML()
      {
         try
            {
            XmlSerializer ser = new XmlSerializer( typeof( Player ) );
            StringWriter tr = new StringWriter( );
            ser.Serialize( tr, this );

            return tr.ToString( );
            }
         catch ( Exception ex )
         {
            logger.Error( "Player.ToXML: Exception '" + ex + "'" );
            throw new Exception( "Player_ToXML", ex ); // rethrow
         }

      }

      /// <summary>
      /// Does not read or change this instance; it returns a new Player. Null or empty input
      /// returns null without throwing. Parse failures are logged and rethrown wrapped.
      /// </summary>
      public Player FromXML(string xml)
      {
         Player loadedPlayer = null;

         if ( xml != null && xml.Length > 0 )
         {
            try
            {
               XmlSerializer ser = new XmlSerializer( typeof( Player ) );
               loadedPlayer = (Player)ser.Deserialize( new StringReader( xml ) );
            }
            catch ( Exception ex )
            {
               logger.Error( "Player.FromXML: Got exception '" + ex + "'" );
               throw new Exception( "Player_FromXML", ex );   // rethrow
            }
         }

         return loadedPlayer;
      }

      /// <summary>
      /// One letter per side. GRAY maps to 'A' and BROWN to 'O', so no letter is used twice.
      /// INVALID and any other value give '?'.
      /// </summary>
      public static char ColorChar(SideColor aSide)
      {
         switch ( aSide )
            {
            case SideColor.BLUE:       return 'B';
            case SideColor.RED:        return 'R';
            case SideColor.WHITE:      return 'W';
            case SideColor.GREEN:      return 'G';
            case SideColor.GRAY:       return 'A';
            case SideColor.BROWN:      return 'O';
            case SideColor.YELLOW:     return 'Y';
            case SideColor.PURPLE:     return 'P';
            case SideColor.CYAN:       return 'C';
            default:                   return '?';
            }
      }

      /// <summary>
      /// Only CYAN and PURPLE give different colors for the two flags. For example, CYAN gives Cyan
      /// when the flag is true and DarkCyan when false. INVALID and unknown values give Gray.
      /// </summary>
      public static Color SideToColor(SideColor aSide, bool aDarkBackground)
      {
         switch ( aSide )
            {
            case SideColor.BLUE:          if ( aDarkBackground ) return Color.DodgerBlue;
                                          else return Color.DodgerBlue;
            case SideColor.RED:           if ( aDarkBackground ) return Color.Red;
                                          else return Color.Red;
            case SideColor.WHITE:         if ( aDarkBackground ) return Color.White;
                                          else return Color.White;
            case SideColor.CYAN:          if ( aDarkBackground ) return Color.Cyan;
                                          else return Color.DarkCyan;
            case SideColor.PURPLE:        if ( aDarkBackground ) return Color.Violet;
                                          else return Color.Purple;
            case SideColor.YELLOW:        if ( aDarkBackground ) return Color.Yellow;
                                          else return Color.Yellow;
            case SideColor.GREEN:         if ( aDarkBackground ) return Color.Green;
                                          else return Color.Green;

            case SideColor.GRAY:          if ( aDarkBackground ) return Color.Gray;
                                          else return Color.Gray;
            case SideColor.BROWN:         if ( aDarkBackground ) return Color.Chocolate;
                                          else return Color.Chocolate;
            default:                      if ( aDarkBackground ) return Color.Gray;
                                          else return Color.Gray;
            }
      }

      /// <summary>
      /// Parses the number's text with Enum.Parse. On an exception it logs and returns INVALID
      /// instead of throwing.
      /// </summary>
      public static SideColor IntToSideColor(int aValue)
      {
         SideColor temp;
         try
            {
            temp = (SideColor)Enum.Parse( typeof( SideColor ), aValue.ToString( ), true );
            }
         catch ( Exception )
            {
            logger.Error( CLASS_NAME + ".IntToSideColor: value " + aValue + " got exception, returning INVALID" );
            temp = SideColor.INVALID;
            }
         return temp;
      }

      /// <summary>
      /// aCurLvl stays 0 unless the tech is at or above aLvl. A missing tech entry counts as not
      /// researched. Example: current level 3 with aLvl 2 returns true and sets aCurLvl to 3.
      /// </summary>
      public bool IsTechResearched(TechDefItem.TechType aType, int aLvl, out int aCurLvl)
      {
         /* assumes at least 0 */
         aCurLvl = 0;

         TechnologyItem ourTech = mTechnologies.GetTechType( aType );
         if ( ourTech == null )
            return false;
         if ( ourTech.CurLevelValue >= aLvl )
            {
            aCurLvl = ourTech.CurLevelValue;
            return true;
            }

         return false;
      }

      /// <summary>
      /// Adds this turn's points to the tech in the current research area. Returns a name like "ATK
      /// Level 3" when a level completes. Returns null when research is still in progress, when
      /// there is no usable current area, or when the scenario defines no next level.
      /// </summary>
      public String ResearchCurrentProject(int totTecPoints)
      {
         bool finished = false;
         String techName;

         TechnologyItem ourTech = mTechnologies.GetTechType( mTechnologies.CurrentAreaValue );
         if ( ourTech == null || ourTech.TechTypeValue == TechDefItem.TechType.INVALID )
            return null;
         Scenario curSc = Utility.mScenarioList.GetCurScenario( );
         // Looks up the definition for the level being worked toward, one above the current level.
         TechDefItem ourTechDef = curSc.TechDefsValue.GetExtendedTech( ourTech.TechTypeValue, ourTech.CurLevelValue + 1 );
         if ( ourTechDef == null )
            return null;
         int before = ourTech.ProgressValue;
         int cost = totTecPoints;
         // Progress is increased before the cost is asked for, so AdjustedTechCost sees the
         // updated item.
         ourTech.ProgressValue += cost;
         int cost2 = ourTechDef.AdjustedTechCost( ourTech );
         // Example: 30 progress plus 50 points gives 80. With a cost of 70 the level completes and
         // 10 carries over. With a cost of 90 the points stay banked and an in-progress message is
         // added.
         if ( ourTech.ProgressValue < cost2 )
            {
            mProdMessageL.Add( totTecPoints + " tech pts (+" + before + " progress). Researching " + ourTech.ReportString(true) + " (cost " + cost2 + ")" );
            finished = false;
            techName = null;
            }
         else
            {
            finished = true;
            ourTech.ProgressValue -= cost2;
            // Keeps progress from going negative whatever AdjustedTechCost returns.
            if ( ourTech.ProgressValue < 0 )
               ourTech.ProgressValue = 0;
            ourTech.CurLevelValue += 1;
            techName = ourTech.TechTypeValue.ToString() + " Level " + ourTech.CurLevelValue;
            mProdMessageL.Add( totTecPoints + " tech pts (+" + before + " progress). Researched " + ourTech.ReportString(false) + " (cost " + cost2 + ")" );
            }

         logger.Info( "ResearchCurrent: tdi='" + ourTechDef.ToString( ) + "', tecPoints=" + totTecPoints + ", cost=" + cost2 + ", finished=" + finished );

         return techName;
      }

      /// <summary>
      /// Starts from zero, so calling it again recounts rather than adds. Counts every star on
      /// Utility.mStList whose Owner equals this Side.
      /// </summary>
      public void CountPlayerSystems()
      {
         mSysOwned = 0;
         for ( int i = 0; i < Utility.mStList.GetCount( ); ++i )
            {
            if ( Utility.mStList.GetItem( i ).Owner == Side )
               mSysOwned += 1;
            }
      }

      /// <summary>
      /// Recounted from zero on each call. Sums the ship counts of all fleets in Utility.mFleetList
      /// that belong to this side.
      /// </summary>
      public void CountPlayerCurShips()
      {
         mCurShips = 0;
         for ( int i = 0; i < Utility.mFleetList.GetCount( ); ++i )
            {
            Fleet flet = Utility.mFleetList.GetItem( i );
            if ( flet.Side == Side )
               mCurShips += flet.GetNumShips( );
            }
      }

      /// <summary>
      /// Recounted from zero. Only fleets inside pending events of the current scenario are
      /// counted, not fleets already on the map.
      /// </summary>
      public void CountPlayerComingShips()
      {
         mComingShips = 0;
         Scenario curSc = Utility.mScenarioList.GetCurScenario( );
         for ( int i = 0; i < curSc.EventListValue.GetCount( ); ++i )
            {
            EventItem eItem = curSc.EventListValue.GetItem( i );
            // Only ADDFLEETS and ADDFLEETSNEARBY events that are not yet completed count as ships on the way.
            if ( ( eItem.EType != EventItem.EVENTTYPE.ADDFLEETS && eItem.EType != EventItem.EVENTTYPE.ADDFLEETSNEARBY ) || eItem.ECompleted )
               continue;
            // One event can hold fleets of several sides, so each fleet's Side is checked.
            FleetList fl = eItem.Eflist;
            for ( int j = 0; j < fl.GetCount( ); ++j )
               {
               Fleet flet = fl.GetItem( j );
               if ( flet.Side == Side )
                  mComingShips += flet.GetNumShips( );
               }
            }
      }

      /// <summary>
      /// With aInsertFirst the message goes to index 0 and moves the others down; otherwise it is
      /// appended.
      /// </summary>
      public void AddMessage(string mesg, bool aInsertFirst)
      {
         if ( aInsertFirst )
            mMessageL.Insert( 0, mesg );
         else
            mMessageL.Add( mesg );
      }

      /// <summary>
      /// Builds "&gt; Name (Owner) - N Sys" and stores the fitted version in DisplayName. Returns
      /// its measured pixel width in the given font. Any shortening is done by Utility.SetPixelFit.
      /// </summary>
      public int DisplayWithinMax(int aMaxWidth, SpriteFont aPlyFont)
      {
         int fitWidth;

         String mesg = "> " + mName + " (" + mOwner + ") - " + mSysOwned + " Sys";

         mDisplayName = Utility.SetPixelFit( mesg, aPlyFont, aMaxWidth );
         fitWidth = (int)(aPlyFont.MeasureString( mDisplayName )).X;

         return fitWidth;
      }

      /// <summary>
      /// Only STAGNANT and NORMAL issue orders; DORMANT and any other value return without action.
      /// STAGNANT stars set spending but never move ships.
      /// </summary>
      public void IssueOrders()
      {
         logger.Info( CLASS_NAME + ".IssueOrders: start, Name='" + mName + "', AiType=" + mAi );
         switch ( mAi )
            {
            case AiType.STAGNANT:  /* fall-through */
               // no break
            case AiType.NORMAL:
               EmpireOrders( mAi );
               for ( int k = 0; k < Utility.mStList.GetCount( ); ++k )
                  {
                  StarItem st = Utility.mStList.GetItem( k );
                  if ( st.Owner != mSide )
                     continue;
                  // Moving first lets SystemMovementOrders colonize or dispatch fleets before the
                  // star's spending is set.
                  if ( mAi != AiType.STAGNANT )
                     SystemMovementOrders( st ); /* ships move first */
                  SystemBuildOrders( st, Balance.BALANCED );  /* then buildings */
                  }
               break;
            default:
               break;
            }
      }

      /// <summary>
      /// Turns the three weights into percentages that always add up to 100, because research takes
      /// the remainder from integer division. Example: growth 20, production 60, research 30 gives
      /// a sum of 110. Growth is 2000/110 = 18, production is 6000/110 = 54, and research is 100 -
      /// 18 - 54 = 28. The sum is never zero, since production is at least 60.
      /// </summary>
      public void SystemBuildOrders(StarItem st, Balance balance)
      {
        int growthWeight = GetGrowthWeight( st, balance );
        int prodWeight = GetProdWeight( st, balance );
        int researchWeight = GetResearchWeight( st, balance );

        int weightSum = prodWeight + growthWeight + researchWeight;
        int growthPct = growthWeight * 100 / weightSum;
        int prodPct = prodWeight * 100 / weightSum;
        int researchPct = 100 - growthPct - prodPct;

        st.SetSpending( growthPct, prodPct, researchPct );
      }

      /// <summary>
      /// Returns 0 when the star is at or above max population and cannot terraform. Otherwise it
      /// starts at 20 and adds bonuses. Example: BALANCED, population 20 of 100, a planet that
      /// cannot terraform: 20 + 40 = 60.
      /// </summary>
      private int GetGrowthWeight(StarItem st, Balance balance)
      {
        int weight = 20;
        bool canTerraForm = st.CanTerraForm();
        int maxPop = st.GetMaxPop();

        if ( st.Pop >= maxPop && !canTerraForm )
            return 0;
        if (balance == Balance.GROWTH)
            weight += 40;
        // Only one population bonus applies. Below 30% of max adds 40, below 60% adds 25,
        // otherwise nothing.
        if (st.Pop < 0.3 * maxPop)
            weight += 40;
        else
            if (st.Pop < 0.6 * maxPop)
                weight += 25;
        // Only one planet-type bonus applies, and only when terraforming is possible: RADIATED
        // adds 40, TOXIC adds 20, INFERNO adds 10.
        if (st.PlanetTypeValue == StarItem.PlanetType.RADIATED && canTerraForm)
            weight += 40;
        else
            if (st.PlanetTypeValue == StarItem.PlanetType.TOXIC && canTerraForm)
                weight += 20;
            else
                if (st.PlanetTypeValue == StarItem.PlanetType.INFERNO)
                {
                if ( canTerraForm )  
                    weight += 10;
                }
        return weight;
      }

      /// <summary>
      /// Base 60, plus 20 for PRODUCTION balance and 20 when the ENEMY filter finds any star in
      /// range, so 60 to 100.
      /// </summary>
      private int GetProdWeight( StarItem st, Balance balance )
      {
         int weight = 60;
         if ( balance == Balance.PRODUCTION )
            weight += 20;

         StarList enemyList = BuildDestinationList( st, StarList.SYSFILTERTYPE.ENEMY, DEFT_JUMP_RANGE );
         if ( enemyList.GetCount() > 0 )
            weight += 20;

         return weight;
      }

      /// <summary>
      /// Base 20, plus 20 for RESEARCH balance and 10 when the LEADENEMY filter finds nothing in
      /// range, so 20 to 50.
      /// </summary>
      private int GetResearchWeight( StarItem st, Balance balance )
      {
        int weight = 20;
        if ( balance == Balance.RESEARCH )
            weight += 20;

        StarList enemyList = BuildDestinationList( st, StarList.SYSFILTERTYPE.LEADENEMY, DEFT_JUMP_RANGE );
        if ( enemyList.GetCount() < 1 )
            weight += 10;

        return weight;
      }

      /// <summary>
      /// Basic-complexity scenarios skip both steps, so the research area and ship classes stay as
      /// they are.
      /// </summary>
      private void EmpireOrders(AiType aAi)
      {
         Scenario curSc = Utility.mScenarioList.GetCurScenario( );
         if ( curSc.Parameters.Complexity != ScenParam.ComplexityLevel.Basic )
            DetermineResearch( aAi, curSc.Parameters.Complexity );
         if ( curSc.Parameters.Complexity != ScenParam.ComplexityLevel.Basic )
            DesignShipClass( aAi );
      }

      /// <summary>
      /// Builds a candidate class from the current ATK, DEF and MOVE levels. It is added only when
      /// no class of this side already has the same stats. If the side is at its class limit, the
      /// class returned by GetWeakestClass is scrapped before the new one is added.
      /// </summary>
      private void DesignShipClass(AiType aAi)
      {
         /* do this part only during Mid and Advanced games */
         TechnologyItem curAtk, curDef, curMove;
         curAtk = mTechnologies.GetTechType( TechDefItem.TechType.ATK );
         curDef = mTechnologies.GetTechType( TechDefItem.TechType.DEF );
         curMove = mTechnologies.GetTechType( TechDefItem.TechType.MOVE );
         if ( curAtk == null || curDef == null || curMove == null )
            {
            logger.Error( "DesignShipClass: missing at least one tech area" );
            return;
            }
         ShipClassItem desShip = new ShipClassItem( null, mSide, curAtk.CurLevelValue, curDef.CurLevelValue, curMove.CurLevelValue );
         if ( Utility.mClassList.SameStats( desShip, mSide ) )
            return;  /* already have it */
         /* New design, delete any oldest class if maxed per player */
         if ( Utility.mClassList.AtMaxClasses( mSide ) )
            {
            /* free the weakest non-standard ship class */
            ShipClassItem weakest = Utility.mClassList.GetWeakestClass( mSide );
            Utility.ScrapClass( mSide, weakest.ShipClass );
            }
         Utility.mClassList.AddItem( desShip );
      }

      /// <summary>
      /// Picks the tech with the lowest current level as the next research area. Ties keep the
      /// first one found, because the comparison is strict. TERRAFORM counts at double its level,
      /// and only in Advanced games, for AIs that are neither STAGNANT nor DORMANT, and only when a
      /// next level is defined. Example: ATK 3, DEF 2, TERRAFORM 1 gives DEF 2 against TERRAFORM 2,
      /// so whichever comes first wins. ATK is the fallback when nothing qualifies.
      /// </summary>
      private void DetermineResearch(AiType aAi, ScenParam.ComplexityLevel aComplexity)
         {
         /* foreach technology */
         int lowest = 99999;
         TechnologyItem best = null;

         Scenario curSc = Utility.mScenarioList.GetCurScenario();

         foreach ( TechnologyItem us in mTechnologies )
            {
            if ( us.TechTypeValue == TechDefItem.TechType.INVALID )
               continue;

            if ( us.TechTypeValue == TechDefItem.TechType.TERRAFORM )
               {
               if ( aComplexity == ScenParam.ComplexityLevel.Advanced && aAi != AiType.STAGNANT && aAi != AiType.DORMANT )
                  {
                  TechDefItem nextTech = curSc.TechDefsValue.GetTechTypeLevel( us.TechTypeValue, us.CurLevelValue + 1 );
                  if ( nextTech != null && ( us.CurLevelValue * 2 ) < lowest )
                     {
                     lowest = us.CurLevelValue * 2;
                     best = us;
                     }
                  }
               }
            else
               {
               if ( us.CurLevelValue < lowest )
                  {
                  lowest = us.CurLevelValue;
                  best = us;
                  }
               }
            }

         if ( best != null )
            mTechnologies.CurrentAreaValue = best.TechTypeValue;
         else
            mTechnologies.CurrentAreaValue = TechDefItem.TechType.ATK;
         }

      /// <summary>
      /// Works on this side's fleet at the star; with no fleet there, nothing happens. In Advanced
      /// games an unpopulated star only tries to colonize. A star that is colonizing keeps its
      /// fleet.
      /// </summary>
      private void SystemMovementOrders(StarItem st)
      {
        Fleet f1 = Utility.mFleetList.FindFleetAtLoc( st.X, st.Y, mSide, false );
        if ( f1 == null )
            return;

        logger.Info( CLASS_NAME + ".SystemOrders:1: Star='" + st.StarName + "', Fleet=" + f1.ToString() );

        if (st.Pop < 1 && Utility.CurScenarioComplexity( ) == ScenParam.ComplexityLevel.Advanced)
        {
            if (st.IsColonizable( mSide ))
                st.Colonize( mSide, Utility.mClassList );
            return;
        }

        if ( st.IsColonizing )
            return;

        // ENEMY targets are tried first, and LEADENEMY targets only when ENEMY finds none.
        StarList slist = BuildDestinationList( st, StarList.SYSFILTERTYPE.ENEMY, DEFT_JUMP_RANGE );
        if ( slist.GetCount() < 1 )
            {
            slist = BuildDestinationList( st, StarList.SYSFILTERTYPE.LEADENEMY, DEFT_JUMP_RANGE );
            if ( slist.GetCount() < 1 )
               {
               logger.Info( CLASS_NAME + ".SystemOrders: no destinations in range" );
               return;
               }
            }

        // From the second round on, a list with several targets is trimmed by DropToRandomEntry.
        // In round 1, or with a single target, the list is used as built.
        if ( slist.GetCount() > 1 && Utility.mWorkingValues.CurrentRound > 1 )
            slist.DropToRandomEntry();

        /* make it nondeterministic (but seeded, so repeatable) */
        for ( int i = 0; i < slist.GetCount( ); ++i )
            {
            StarItem dest = slist.GetItem( i );

            /* Move one ship there if more than one target */
            if ( i == slist.GetCount() - 1 )
                f1.SetCurShips( true );
            else
                f1.SetCurShips( 1 );
            Utility.mFleetList.SplitFleet( f1, dest );
            }
      }

      /// <summary>
      /// The alliance is looked up from the star's owner, not from this player's side. Without an
      /// alliance an empty list is returned, so callers see no destinations rather than null.
      /// </summary>
      private StarList BuildDestinationList(StarItem aFromStar, StarList.SYSFILTERTYPE aFilterType, int aRange)
      {
         Alliance myAll = Utility.mAllList.GetAllianceFromSide( aFromStar.Owner );
         if ( myAll == null )
            {
            logger.Error( CLASS_NAME + ".BuildDestinationList: alliance is null, returning" );
            return new StarList();
            }
         StarList slist = Utility.mStList.SysFilter( aFromStar.X, aFromStar.Y,
                                               aFromStar.Owner, myAll, aFilterType, aRange );
         return slist;
      }

      }
   }
