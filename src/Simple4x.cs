using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach
{
  // -----------------------------------------------------------------------------
  // -----------------------------------------------------------------------------
  // -----------------------------------------------------------------------------
  public class NewScenarioScreen : BaseScreen
  {
    // -----------------------------------------------------------------------------
    public static string CLASS_NAME = typeof(NewScenarioScreen).Name;

    // -----------------------------------------------------------------------------
    public const string SCREENTITLE = "New Scenario";
    public const string COMPLEXITYTITLE = "Complexity";
    public const string TITLE = "Title";
    public const string DESC = "Description";
    public const string DEFT_MSG = "Select a scenario and click the Start Game button";

    public const int STATUS_HEIGHT = 30;
    public const string STATUSBAR_SURFACE = "statusbarSurface";

    // -----------------------------------------------------------------------------
    private MyImageButton mUpArrow = null;
    private MyImageButton mDownArrow = null;
    private MyImageButton mCheckBox = null;

    private StatusBar mStatusBar = null;

    // surfaceItem
    private Vector2 mComplexityTitleLoc;
    private Rectangle mComplexityTitleArea;

    // surfaceItem
    private Vector2 mTitleLoc;
    private Rectangle mTitleArea;

    // surfaceItem
    private Vector2 mDescLoc;
    private Rectangle mDescArea;
    private SelectBox mScenDescBox = null;

    // surfaceItem
    private MyButton mStartButton = null;

    // surfaceItem
    private MyButton mCancelButton = null;

    // surfaceItem
    private SelectBox mChooseScenarioBox = null;

    // surfaceItem
    private SelectBox mChooseComplexityBox = null;

    // local memory
    private ScenParam.ComplexityLevel mComplexity;

    // surfaceFoundation
    private SurfaceItem mStatusbarSurface = null;

    // -----------------------------------------------------------------------------
    public NewScenarioScreen()
      : base()
    {
      // need this try-catch since some compilers don't realize the base class will override
      // the pure virtual function LoadContent
      try
      {
        // area on the top
        SpriteFont regFont = Utility.GetArialBoldFont(5);
        Title t = new Title(regFont, ScreenDimensions.mClientWidth, 50, SCREENTITLE,
                               Color.Black, Color.Olive, Color.Black);
        // work area on the bottom
        base.LoadUnder(t, Utility.mTextureList.GetTexture2D("mcloud"));

        // clear away existing
        mSurfaces = new List<SurfaceItem>();

        // set up images we need for arrows, boxes, etc
        mUpArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"),
                                     "uparrowstrip.xml");
        mDownArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"),
                                       "downarrowstrip.xml");
        mCheckBox = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"),
                                      "checkboxstrip.xml");

        // prepare location to place complexity levels, simply the empty rectangle to start (without any check boxes)
        mComplexityTitleArea = new Rectangle(50, 160, ScreenDimensions.mClientWidth / 3, 240);
        // prepare area to put complexity title, right above the title
        Vector2 size = Utility.mFontList.GetFont("Arial18Bold").MeasureString(COMPLEXITYTITLE);
        // Places the heading just above its box: the box top at 160, minus the text height, minus
        // a 10-pixel gap.
        mComplexityTitleLoc = new Vector2(80, mComplexityTitleArea.Y - size.Y - 10);

        // prepare location to place list of scenarios, simply the empty rectangle to start (without any check boxes)
        mTitleArea = new Rectangle(50, 440, ScreenDimensions.mClientWidth / 3, ScreenDimensions.mClientHeight - 580);
        // prepare area to put title, right above the title
        size = Utility.mFontList.GetFont("Arial18Bold").MeasureString(TITLE);
        mTitleLoc = new Vector2(80, mTitleArea.Y - size.Y - 10);

        // prepare location to place description
        int xLoc = mTitleArea.X + mTitleArea.Width + 50;
        mDescArea = new Rectangle(xLoc, 160, ScreenDimensions.mClientWidth - xLoc - 50,
                                     ScreenDimensions.mClientHeight - 300);
        // The description heading shares the complexity heading's row so the two headings line up.
        mDescLoc = new Vector2(mDescArea.X, mComplexityTitleLoc.Y);

        // create the bar
        mStatusBar = new StatusBar(Utility.mTextureList.GetTexture2D("black"),
                                   Utility.mTextureList.GetTexture2D("white"),
                                   Utility.mFontList.GetFont("Consolas12Bold"),
                                   Color.Black, "", ScreenDimensions.mClientWidth);

        // Start Game button
        int wide, high;
        wide = 20;
        high = 20;
        mStartButton = new MyButton("startbutton",
                                      new Vector2(wide, high),
                                      Utility.mTextureList.GetTexture2D("ltgray"),
                                      Utility.mTextureList.GetTexture2D("red"),
                                      Utility.mTextureList.GetTexture2D("ltgray"),
                                      Utility.mFontList.GetFont("Arial14Bold"),
                                      Color.Black,
                                      Color.Green,
                                      "Start Game");
        // specify exact lower-right corner of the area
        mStartButton.MoveTo(ScreenDimensions.mClientWidth - mStartButton.ScreenAreaValue.Width - 10,
                      ScreenDimensions.mClientHeight - mStartButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

        // Cancel button
        mCancelButton = new MyButton("cancelbutton",
                                       new Vector2(wide, high),
                                       Utility.mTextureList.GetTexture2D("ltgray"),
                                       Utility.mTextureList.GetTexture2D("red"),
                                       Utility.mTextureList.GetTexture2D("ltgray"),
                                       Utility.mFontList.GetFont("Arial14Bold"),
                                       Color.Black,
                                       Color.Green,
                                       "Cancel");
        // specify exact lower-left corner of the area
        mCancelButton.MoveTo(10,
                             ScreenDimensions.mClientHeight - mCancelButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

        // statusbar
        mStatusbarSurface = new SurfaceItem(STATUSBAR_SURFACE,
                             new Rectangle(-1000, -1000, 1, 1));

      } // try
      catch (Exception e)
      {
        logger.Error(CLASS_NAME + ".NewGameScreen: got ex: " + e);
        // Rethrows with only the message; the full exception, including the stack, is in the log
        // line above.
        throw new Exception(e.Message);
      }

    } // NewScenarioScreen ctor

    // -----------------------------------------------------------------------------
    public void EnterScreen()
    {
      // Complexity must be loaded first, because it sets mComplexity, which the scenario filter
      // reads.
      LoadComplexityChoices();
      LoadScenarioChoices();

      // update surfaces we can click
      SetupSurfaces();

      // update statusbar
      mStatusBar.SetText(DEFT_MSG, Color.Black);

      // active functions in the menubar
      Utility.OnlyActiveCommands(Globals.CreateStringList("load","exit","about","instruc"),
                                 Utility.mAllowDebugView);
    } // EnterScreen

    // -----------------------------------------------------------------------------
    private void SetupSurfaces()
    {
      // Cleared first because the boxes are recreated on each entry and click, and stale
      // references would otherwise remain clickable.
      mSurfaces.Clear();

      // only add to the list of surfaces that we can click on
      mSurfaces.Add(mStartButton);
      mSurfaces.Add(mCancelButton);
      mSurfaces.Add(mScenDescBox);
      mSurfaces.Add(mStatusbarSurface);
      mSurfaces.Add(mChooseScenarioBox);
      mSurfaces.Add(mChooseComplexityBox);

    } // SetupSurfaces

    // -----------------------------------------------------------------------------
    private void LoadComplexityChoices()
    {
      // area to place select boxes
      mChooseComplexityBox = new SelectBox("choosecomplexity",
                                            mUpArrow,
                                            mDownArrow,
                                            1, // one column
                                            mCheckBox,
                                            Utility.mFontList.GetFont("Arial18Bold"),
                                            Color.Yellow,
                                            Color.Gray,
                                            mComplexityTitleArea);
      // add boxes
      mChooseComplexityBox.AddNewItem("Basic", false, true);
      mChooseComplexityBox.AddNewItem("Intermediate", false, true);
      mChooseComplexityBox.AddNewItem("Advanced", false, true);

      // let the system know an initial box is checked so can draw properly
      SelectItem choose = mChooseComplexityBox.GetItem(1);
      choose.CheckBox.IsHighlighted = true;
      // Must match the highlighted row: index 1 is Intermediate in the order Basic, Intermediate,
      // Advanced added above.
      mComplexity = ScenParam.ComplexityLevel.Intermediate;
      // set pieces in actual final positions so can draw correctly
      mChooseComplexityBox.PlacePieces();

      mChooseComplexityBox.Logit("", "LoadComplexityChoices:", NLog.LogLevel.Debug);
    } // LoadComplexityChoices

    // -----------------------------------------------------------------------------
    // Note: clears old list first
    private void LoadScenarioChoices()
    {
      logger.Info(CLASS_NAME + ".LoadScenarioChoices:1:");
      mChooseScenarioBox = new SelectBox("choosescenario",
                                           mUpArrow,
                                           mDownArrow,
                                           1, // one column
                                           mCheckBox,
                                           Utility.mFontList.GetFont("Arial18Bold"),
                                           Color.Yellow,
                                           Color.Gray,
                                           mTitleArea);
      // re-read all scenarios
      Utility.mScenarioList.Reset();
      // The path is relative to the working directory; unreadable files are logged and skipped
      // rather than stopping the load.
      string[] files = System.IO.Directory.GetFiles("./Scenarios", "*.sce");
      // read each file
      for (int i = 0; i < files.Length; i++)
      {
        Scenario scen = new Scenario();
        if (!scen.ReadFile(files[i]))
        {
          logger.Error(CLASS_NAME + ".LoadScenarioChoices: Can't load scenario '" + files[i] + "', skipping...");
          continue;
        } // can't read file

        // skip applied economics scenario if selected basic complexicity
        if ((mComplexity == ScenParam.ComplexityLevel.Basic) && (scen.Parameters.Title.Contains("Applied Economics")))
        {
          continue;
        } // skip applied economics if on basic complexity level

        // else remember it
        Utility.mScenarioList.AddItem(scen);
      } // check each file

      // add new items
      for (int i = 0; i < Utility.mScenarioList.GetCount(); i++)
      {        
        // show simple scenario title
        mChooseScenarioBox.AddNewItem(Utility.mScenarioList.GetItem(i).Parameters.Title, false, true);
      } // each scenario

      // choose item 0 as current index
      Utility.mScenarioList.CurIdx = 0;

      // let the system know an initial box is checked so can draw properly
      SelectItem choose = mChooseScenarioBox.GetItem(0);
      choose.CheckBox.IsHighlighted = true;
      // set pieces in actual final positions so can draw correctly
      mChooseScenarioBox.PlacePieces();

      mChooseScenarioBox.Logit("", "LoadScenarioChoices:", NLog.LogLevel.Debug);

      // show description for scenario # 0
      Scenario scenario = Utility.mScenarioList.GetItem(Utility.mScenarioList.CurIdx);
      LoadDescFromScen(scenario);

      logger.Info("");
    } // LoadScenarioChoices

    // -----------------------------------------------------------------------------
    // make the item only
    private void LoadDescFromScen(Scenario aSc)
    {
      ScenParam param = aSc.Parameters;

      // Rebuilt on each selection; SetupSurfaces must run afterwards so the clickable list holds
      // the new box instead of the old one.
      mScenDescBox = new SelectBox("scendescbox",
                                     mUpArrow,
                                     mDownArrow,
                                     1, // one column
                                     null, // no check boxes
                                     Utility.mFontList.GetFont("Arial24Bold"),
                                     Color.Yellow,
                                     Color.White,
                                     mDescArea);
      mScenDescBox.AddNewItem(param.Title, false, false);
      // A blank, checkable row separates the title from the description lines.
      mScenDescBox.AddNewItem("", false, true);
      for (int i = 0; i < param.DescList.Count; i++)
      {
        mScenDescBox.AddNewItem(param.DescList[i], false, true);
      } // each description
      mScenDescBox.PlacePieces();
    } // LoadDescFromScen
    
    // -----------------------------------------------------------------------------
    // possible choices:
    // scenario, start button
    public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      int idx;
      Scenario scenario;
      if (aCurrentArea == null)
      {
        return;
      }
      switch (aCurrentArea.NameValue)
      {
        case "startbutton":
          {
            mStatusBar.SetText(DEFT_MSG, Color.Black);
            mStartButton.ClearExisting(aCurrentX, aCurrentY);            
            LeaveScreen();
            scenario = Utility.mScenarioList.GetCurScenario();
            // loads scenario parameters and star records
            Utility.LoadScenario(scenario);
            scenario.Parameters.Complexity = mComplexity;
            Utility.mStList.SetupUnexploredStars();
            Utility.mStList.SetDefaultBars(mComplexity);
            // Home systems are adjusted only for scenarios whose titles contain these phrases;
            // renaming a scenario file's title changes this behaviour.
            if (scenario.Parameters.Title.Contains("Classic 4X") || scenario.Parameters.Title.Contains("Spirit"))
            {
              Utility.mStList.AdjustHomeSystem(Utility.mAllList, Utility.mFleetList);
            } // need to force systems
            // change to the starting game
            StartNewGame();
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
            Utility.mCurrentScreen = Utility.GameScreen.MAIN;
            Utility.mCurrentArea = null;
            Utility.mCurrentX = Utility.NOT_SELECTED;
            Utility.mCurrentY = Utility.NOT_SELECTED;
            Utility.mMainScreen.EnterScreen();
            break;
          }
        case "cancelbutton":
          {
            mCancelButton.ClearExisting(aCurrentX, aCurrentY);
            LeaveScreen();
            Utility.mIntroScreen.EnterScreen();
            Utility.mCurrentScreen = Utility.GameScreen.INTRO;
            Utility.mCurrentArea = null;
            Utility.mCurrentX = Utility.NOT_SELECTED;
            Utility.mCurrentY = Utility.NOT_SELECTED;
            break;
          }
        case "choosescenario":
          {
            mStatusBar.SetText(DEFT_MSG, Color.Black);
            idx = mChooseScenarioBox.MouseClick(aCurrentX);
            if (idx >= 0)
            {
              // save new selected one
              Utility.mScenarioList.CurIdx = idx;
              // show description
              scenario = Utility.mScenarioList.GetCurScenario();
              LoadDescFromScen(scenario);
            } // user has selected one
            break;
          }
        case "scendescbox":
          {
            mStatusBar.SetText(DEFT_MSG, Color.Black);
            mScenDescBox.MouseClick(aCurrentX);
            break;
          }
        case "choosecomplexity":
          {
            mStatusBar.SetText(DEFT_MSG, Color.Black);
            // choose new complexity, affects scenario availability
            idx = mChooseComplexityBox.MouseClick(aCurrentX);
            if (idx >= 0)
            {
              switch(idx)
              {
                // The indices follow the order in which LoadComplexityChoices adds its rows.
                case 0:
                  mComplexity = ScenParam.ComplexityLevel.Basic;
                  break;
                case 1:
                  mComplexity = ScenParam.ComplexityLevel.Intermediate;
                  break;
                case 2:
                  mComplexity = ScenParam.ComplexityLevel.Advanced;
                  break;
                default:
                  logger.Error("HandleMouseClick: got unknown complexity " + idx);
                  // An unknown index falls back to Basic, the most restrictive level.
                  mComplexity = ScenParam.ComplexityLevel.Basic;
                  break;
              } // complexity choice
              // recreate choose boxes
              LoadScenarioChoices();
            } // user selected something
            break;
          }
      } // end switch

      // refresh surfaces
      SetupSurfaces();



    } // HandleMouseClick


    // -----------------------------------------------------------------------------
    public void StartNewGame()
    {
      Utility.mAllList.CurIdx = 0;
      // Assumes at least one alliance exists; that alliance and its first player become current.
      Utility.mAllList.GetItem(0).PlList.CurIdx = 0;

      Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
    } // StartNewGame


    // -----------------------------------------------------------------------------
    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      // this will call the derived class's "DrawUnder"
      base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

      SpriteFont smallFont = Utility.mFontList.GetFont("Arial18Bold");
      SpriteFont bigFont = Utility.mFontList.GetFont("Arial24Bold");

      // title areas
      aSpriteBatch.DrawString(smallFont, COMPLEXITYTITLE, mComplexityTitleLoc, Color.Green);
      aSpriteBatch.DrawString(smallFont, TITLE, mTitleLoc, Color.Green);
      aSpriteBatch.DrawString(bigFont, DESC, mDescLoc, Color.Green);

      // statusbar
      mStatusBar.Draw(gameTime, aSpriteBatch);

      // buttons, list choices, etc
      base.DrawSurfaces(gameTime, aSpriteBatch);
    } // Draw

  } // NewScenarioScreen

  // -----------------------------------------------------------------------------
  // -----------------------------------------------------------------------------
  // -----------------------------------------------------------------------------
  public class AllianceScreen : BaseScreen
  {
    // -----------------------------------------------------------------------------
    public static string CLASS_NAME = typeof(AllianceScreen).ToString();

    // -----------------------------------------------------------------------------
    public const string ATITLE = "Alliance List";
    public const string VTITLE = "Victory!";
    public const string DTITLE = "Defeat!";
    /// <summary>
    /// Sets the grid size; SetColumns lays out at most this many positions.
    /// </summary>
    public const int MAX_ALLIANCE = 9; // size of grid
    public const int DEFT_COL_WIDTH = 400;

    // -----------------------------------------------------------------------------
    // surface items - only one button here but more in the future

    private MyButton mGoBackButton;
    public const string GOBACK_SURFACE = "gobackSurface";

    // -----------------------------------------------------------------------------
    private Vector2[] mColumnPos;
    private Alliance[] mSortAll;

    // -----------------------------------------------------------------------------
    public AllianceScreen()
      : base()
    {
      Title title = SetTitle(ATITLE);

      // work area on the bottom
      base.LoadUnder(title, Utility.mTextureList.GetTexture2D("backbottom"));

      // define this early, used in "enter" to determine where to display scores
      SetButton("Go Back");

      // Placeholders of length 1 so Draw has at least one column position and an array to walk
      // before EnterScreen first runs.
      mColumnPos = new Vector2[1];
      mSortAll = new Alliance[1];
    } // "AllianceScreen" constructor


    // -----------------------------------------------------------------------------
    public void EnterScreen()
    {  
      // load values
      mSortAll = new Alliance[Utility.mAllList.GetCount()];
      for (int i = 0; i < Utility.mAllList.GetCount(); i++)
      {
        mSortAll[i] = Utility.mAllList.GetItem(i);
      } // load each one

      // arrange column order by number of systems, descending
      SortNumSystems();

      // choose columns according to # score
      SetColumns();

      // only if won did we arrive here
      if (Utility.mCurrentScreen == Utility.GameScreen.VICTORY)
      {
        // change the button to a "done" button, might have to revamp structure to handle this
        SetButton("Done");

        // adjust title
        if (mSortAll[0].HumanMember)
        {
          // Victory is shown only when the top-ranked alliance after sorting has a human member,
          // so SortNumSystems must run before this check.
          mTitle = SetTitle(VTITLE);
        } // I won
        else
        {
          mTitle = SetTitle(DTITLE);
        } // someone else won
      } // we just won
      else
      {
        SetButton("Go Back");
        mTitle = SetTitle(ATITLE);
      } // viewed from the intro screen, don't want done button, etc

      // update surfaces we can click
      SetupSurfaces();

      // shut off menubar items so don't go back to main menu
      Utility.mMenuBar.MakeCommandActive("endturn", false);
    } // EnterScreen

    // -----------------------------------------------------------------------------
    private void SetupSurfaces()
    {
      mSurfaces.Clear();

      // only add to the list of surfaces that we can click on
      mSurfaces.Add(mGoBackButton);
    } // SetupSurfaces

    // -----------------------------------------------------------------------------
    public void SortNumSystems()
    {
      // Sorts in place so the alliance owning the most star systems lands at index 0, which
      // EnterScreen then reads to decide between the victory and defeat title; for example
      // SysOwned values 3, 12, 7 come out as 12, 7, 3. Array.Sort is not stable, so alliances with
      // equal counts may swap order between visits.
      Array.Sort(mSortAll, delegate(Alliance user1, Alliance user2) { return user2.SysOwned - user1.SysOwned; });
    }

    // -----------------------------------------------------------------------------
    public void LeaveScreen()
    {
      Utility.mMenuBar.MakeCommandActive("endturn", true);
    } // LeaveScreen

    // -----------------------------------------------------------------------------
    // if it's in our list, return the surface
    // Note: this is virtual function so don't care if newX and newY always set in this function
    public override SurfaceItem GetMouseArea(MouseState aMouseState,  out int newX, out int newY)
    {
      // check list of surfaces we have
      SurfaceItem temp = base.GetMouseArea(aMouseState, out newX, out newY);
      if (temp != null)
      {
        return temp;
      } // we already found a match

      // didn't find a surface to adjust
      newX = Utility.NOT_SELECTED;
      newY = Utility.NOT_SELECTED;
      return null;
    } // GetMouseArea

    // -----------------------------------------------------------------------------
    // clear out any existing values
    public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      if (aCurrentArea == null)
      {
        return;
      } // nothing relevant

      // call base class
      base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);
      switch (aCurrentArea.NameValue)
      {
        case GOBACK_SURFACE:
          {
            mGoBackButton.ClearExisting(aCurrentX, aCurrentY);
            break;
          }
      } // end switch
    } // ClearExisting

    // -----------------------------------------------------------------------------
    // instead of calling base class, define it per class
    public override void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      if (aCurrentArea == null)
      {
        return;
      } // nothing relevant

      // call base class
      base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);
      switch (aCurrentArea.NameValue)
      {
        case GOBACK_SURFACE:
          {
            mGoBackButton.NewMouseLoc(aCurrentX);
            break;
          }
      } // end switch
    } // NewMouseLoc

    // -----------------------------------------------------------------------------
    // virtual function so doesn't care if aCurrentX and aCurrentY aren't set.
    public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      logger.Info(CLASS_NAME + ".HandleMouseClick: Start, CurrentArea=" + aCurrentArea);
      if (aCurrentArea == null)
      {
        return;
      } // nothing relevant
      switch (aCurrentArea.NameValue)
      {
        case GOBACK_SURFACE:
          {
            mGoBackButton.ClearExisting(aCurrentX, aCurrentY);
            LeaveScreen();
            // return to the appropriate caller
            if (Utility.mCurrentScreen == Utility.GameScreen.ALLIANCE)
            {
              Utility.mCurrentScreen = Utility.GameScreen.MAIN;
              Utility.mMainScreen.EnterScreen();
            }
            else
            {
              Utility.mCurrentScreen = Utility.GameScreen.INTRO;
              Utility.mIntroScreen.EnterScreen();
            } // coming from the intro screen
            // Clears the shared hover and selection state so the next screen does not act on a
            // surface from this one.
            Utility.mCurrentArea = null;
            Utility.mCurrentX = Utility.NOT_SELECTED;
            Utility.mCurrentY = Utility.NOT_SELECTED;
            break;
          }
      } // end switch
    } // HandleMouseClick

    // -----------------------------------------------------------------------------
    // spritebatch has been invoked already since don't know how many derived classes we'll have
    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      // this will call the derived class's "DrawUnder"
      base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

      // Every alliance is drawn, even past MAX_ALLIANCE; entries beyond the last column position
      // reuse that last position and its font, so they are drawn on top of each other.
      for (int i = 0; i < mSortAll.Length; i++)
      {
        SpriteFont allFont;
        SpriteFont plyFont;
        int idx;
        if (mColumnPos.Length > i)
        {
          idx = i;
        } // we have column position for the score
        else
        {
          // use default one we used on ctor
          idx = mColumnPos.Length-1;
        } // use default column, too many scores for the screen
        ChooseFont(idx, out allFont, out plyFont);
        // idx rather than i selects both the font and the position, which keeps extra alliances
        // matching the last laid-out slot.
        mSortAll[i].Draw(aSpriteBatch, allFont, plyFont, mColumnPos[idx]);
      } // draw 

      // buttons, list choices, etc
      base.DrawSurfaces(gameTime, aSpriteBatch);    
    } // Draw

    // -----------------------------------------------------------------------------
    // define the Num column for each player, use data we read from scenario file
    public void SetColumns()
    {
      // set limits
      if (Utility.mAllList.GetCount() > MAX_ALLIANCE)
      {
        // Caps the grid at MAX_ALLIANCE positions; with 12 alliances only 9 positions exist and
        // Draw folds entries 9 to 11 onto position 8.
        mColumnPos = new Vector2[MAX_ALLIANCE];
      } // too many customers
      else
      {
        mColumnPos = new Vector2[mSortAll.Length];
      } // use current amount

      // determined experimentally
      int offset = 10; // start 10 lower
      int xLoc = 100; // start  near left hand side and work our way right
      // Overwritten for every index by the switch below.
      int yLoc = ScreenDimensions.mClientHeight / 5;  // place top half

      // choose row locations, place from left to right
      for (int i = 0; i < mSortAll.Length && i < mColumnPos.Length; i++)
      {
        SpriteFont allFont;
        SpriteFont plyFont;
        ChooseFont(i, out allFont, out plyFont);

        switch (i)
        {
          // three on the top
          case 0:
            {
              // nudge it slightly from pure center
              xLoc = CenterLeftTwoThirds(mSortAll[i], allFont, plyFont);
              // Rows step down by a quarter of the height at a time (1/5, 1/2, 3/4), with small
              // per-slot offsets of a few pixels so neighbouring entries do not line up exactly.
              yLoc = ScreenDimensions.mClientHeight / 5;
              break;
            } // first
          case 1:
            {
              xLoc = CenterRightThird(mSortAll[i], allFont, plyFont);
              yLoc = ScreenDimensions.mClientHeight / 5 + offset;
              break;
            } // second
          case 2:
            {
              // With exactly three or four alliances the second row reuses the 60/40 split of the
              // top row; with five or more the rows switch to the narrower 30/30/20/20 slots.
              if ((mSortAll.Length == 3) || (mSortAll.Length == 4))
              {
                xLoc = CenterLeftTwoThirds(mSortAll[i], allFont, plyFont);
              }
              else
              {
                xLoc = CenterBottom1(mSortAll[i], allFont, plyFont);
              } // only two on bottom row
              yLoc = ScreenDimensions.mClientHeight / 2;
              break;
            } // third

          // four on the bottom layer
          case 3:
            {
              if (mSortAll.Length == 4)
              {
                xLoc = CenterRightThird(mSortAll[i], allFont, plyFont);
              }
              else
              {
                xLoc = CenterBottom2(mSortAll[i], allFont, plyFont);
              } // only two on bottom row
              yLoc = ScreenDimensions.mClientHeight / 2 + 5;
              break;
            } // fourth
          case 4:
            {
              xLoc = CenterBottom3(mSortAll[i], allFont, plyFont);
              yLoc = ScreenDimensions.mClientHeight / 2 + 8;
              break;
            } // fifth
          case 5:
            {
              xLoc = CenterBottom4(mSortAll[i], allFont, plyFont);
              yLoc = ScreenDimensions.mClientHeight / 2 + 8;
              break;
            } // fifth

          // at least two more on the third level
          case 6:
            {
              xLoc = CenterBottom1(mSortAll[i], allFont, plyFont);
              yLoc = (3*ScreenDimensions.mClientHeight)/4 + 8;
              break;
            }
          case 7:
            {
              xLoc = CenterBottom2(mSortAll[i], allFont, plyFont);
              yLoc = (3*ScreenDimensions.mClientHeight)/4 + 8;
              break;
            }
          // Every alliance from index 8 onward gets the same slot and overlaps; in practice only
          // index 8 reaches here because the loop stops at MAX_ALLIANCE.
          default:
            {
              // simply center them on the bottom so might overlap, oh well
              xLoc = CenterBottom3(mSortAll[i], allFont, plyFont);
              yLoc = (3*ScreenDimensions.mClientHeight)/4 + 8;
              break;
            } // get overlap
        } // select layout
        mColumnPos[i] = new Vector2(xLoc, yLoc);
      } // each one
    } // SetColumns

    // -----------------------------------------------------------------------------
    // select using max width
    public void ChooseFont(int aIdx, out SpriteFont aAllianceFont, out SpriteFont aPlayerFont)
    {
      int size;
      // Font size follows rank: the leader gets the largest fonts, and ranks share sizes in pairs
      // down the grid so each row looks uniform.
      switch (aIdx)
      {
        case 0:
          {
            // restricted to three on top, so is size 1
            size = 1;
            break;
          } // 1 top
        case 1:
          {
            size = 2;
            break;
          } // 2 top
        case 2:
        case 3:
          {
            size = 3;
            break;
          } // 3,4 bottom
        case 4:
        case 5:
          {
            size = 4;
            break;
          } // 5,6 bottom
        default:
          {
            size = 5;
            break;
          }
      } // select the correct zone

      // compensate for smaller screen sizes
      if (ScreenDimensions.mClientWidth < 1000)
      {
        // Screens narrower than 1000 pixels move one step down to smaller fonts, capped at 6, the
        // smallest pair; for example rank 0 uses Arial36Bold/Arial24Bold instead of
        // Arial48Bold/Arial36Bold.
        size = Math.Min(size + 1, 6);
      } // shrink the fonts

      // set the appropriate font and number
      switch (size)
      {
        case 1:
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial48Bold");
            aPlayerFont = Utility.mFontList.GetFont("Arial36Bold");
            break;
          }
        case 2:
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial36Bold");
            aPlayerFont = Utility.mFontList.GetFont("Arial24Bold");
            break;
          }
        case 3:
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial24Bold");
            aPlayerFont = Utility.mFontList.GetFont("Arial18Bold");
            break;
          }
        case 4:
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial18Bold");
            aPlayerFont = Utility.mFontList.GetFont("Arial14Bold");
            break;
          }
        case 5:
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial14Bold");
            aPlayerFont = Utility.mFontList.GetFont("Arial12");
            break;
          }
        default: // default is smallest font
          {
            aAllianceFont = Utility.mFontList.GetFont("Arial12");
            aPlayerFont = Utility.mFontList.GetFont("Arial10");
            break;
          }
      } // select the correct font
    }

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the left 60% region of the screen size
    public int CenterLeftTwoThirds(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use the left 60%
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.6 - 10.0);
      // choose the width of the text instead of the whole region
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      // Returns the left edge that centers the measured text inside the left 60% slot; at width
      // 1000, maxWidth is 590, and 400-pixel-wide text starts at x = 95.
      return (maxWidth - actWidth) / 2;      
    } // CenterLeftTwoThirds

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the right 40% region of the screen size
    public int CenterRightThird(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use the right 40%
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.4 - 10.0);
      // choose the width of the text instead of the whole region
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      // Offsets the centered text by 60% of the width so it starts inside the right 40% slot; at
      // width 1000, maxWidth is 390, and 200-pixel-wide text starts at x = 695.
      return (int)(ScreenDimensions.mClientWidth * 0.6 + (maxWidth - actWidth) / 2);
    } // CenterRightThird

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the first 30% region of the screen size
    public int CenterBottom1(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use the left 30%
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.3 - 5.0);
      // Keeps the width passed to DisplayWithinMax at least 1 pixel on very small screens, where
      // 30% minus 5 could be zero or negative.
      if (maxWidth < 1)
      {
        maxWidth = 1;
      }
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      return (maxWidth - actWidth) / 2;      
    } // CenterBottom1

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the second 30% region of the screen size
    public int CenterBottom2(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use the next 30%
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.3 - 5.0);
      if (maxWidth < 1)
      {
        maxWidth = 1;
      }
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      // The second bottom slot begins at 30% of the width; at width 1000 it spans 300 to 595.
      return (int)(ScreenDimensions.mClientWidth * 0.3 + (maxWidth - actWidth) / 2);      
    } // CenterBottom2

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the 20% region starting at 60% of the screen size
    public int CenterBottom3(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use a 20% slice
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.2 - 5.0);
      if (maxWidth < 1)
      {
        maxWidth = 1;
      }
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      // The third bottom slot starts at 60% and is 20% wide, so it sits directly after
      // CenterBottom2's slot.
      return (int)(ScreenDimensions.mClientWidth * 0.6 + (maxWidth - actWidth) / 2);
    } // CenterBottom3

    // -----------------------------------------------------------------------------
    // calculate the x location of the center of the right 20% region of the screen size
    public int CenterBottom4(Alliance aSortAll, SpriteFont aAllFont, SpriteFont aPlyFont)
    {
      // use the right 20%
      int maxWidth = (int)(ScreenDimensions.mClientWidth * 0.2 - 5.0);
      if (maxWidth < 1)
      {
        maxWidth = 1;
      }
      int actWidth = aSortAll.DisplayWithinMax(maxWidth, aAllFont, aPlyFont);
      // The fourth bottom slot starts at 80% and takes the last 20% of the width.
      return (int)(ScreenDimensions.mClientWidth * 0.8 + (maxWidth - actWidth) / 2);
    } // CenterBottom4

    // -----------------------------------------------------------------------------
    // simply uses the constructor
    private Title SetTitle(string aTitle)
    {
      // area on the top
      SpriteFont regFont = Utility.GetArialBoldFont(5);
      return new Title(regFont, ScreenDimensions.mClientWidth, 50, aTitle, Color.Blue);
    } // SetTitle

    // -----------------------------------------------------------------------------
    private void SetButton(string aTitle)
    {
      int wide = 20;
      int high = 20;
      mGoBackButton = new MyButton(GOBACK_SURFACE,
                                    new Vector2(wide, high),
                                    Utility.mTextureList.GetTexture2D("ltgray"),
                                    Utility.mTextureList.GetTexture2D("red"),
                                    Utility.mTextureList.GetTexture2D("ltgray"),
                                    Utility.mFontList.GetFont("Arial14Bold"),
                                    Color.Black,
                                    Color.Green,
                                    aTitle);

      // specify exact lower-right corner of the area
      mGoBackButton.MoveTo(ScreenDimensions.mClientWidth - mGoBackButton.ScreenAreaValue.Width - 10,
                    ScreenDimensions.mClientHeight - mGoBackButton.ScreenAreaValue.Height - 10);
    } // SetButton
  } // AllianceScreen

} // MidaRo.DelusReach
