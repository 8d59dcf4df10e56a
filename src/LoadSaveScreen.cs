/*
 * Lists the saved games found in ./Scenarios and lets the player either load one or save the
 * current scenario under an existing or new name, depending on Utility.mCurrentScreen. The
 * constructor builds the controls once, and EnterScreen must run each time the screen is shown: it
 * rebuilds the saved-game list, places or hides the new-save text box and checkbox, and
 * re-registers the clickable surfaces. GetMouseArea turns a mouse position into a named surface,
 * and HandleMouseClick switches on that name to select, load, save or cancel. The new-save
 * checkbox and the list's checkboxes are kept exclusive: choosing one clears the other.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach
{
  public class LoadSaveScreen : BaseScreen
  {
    /// <summary>
    /// Prefix used in log messages from this class.
    /// </summary>
    public static string CLASS_NAME = typeof(LoadSaveScreen).ToString();

    public const string SSCREENTITLE = "Save Game";
    public const string LSCREENTITLE = "Load Game";
    public const string NEWSAVETITLE = "New Save";
    public const string BOXTITLE1 = "Saved";
    public const string BOXTITLE2 = "Games";

    public const string DEFT_LMSG = "Select a game and click the Load Game button";
    public const string DEFT_SMSG = "Select a game and click the Save Game button";


    /// <summary>
    /// Height kept free at the bottom of the client area for the status bar; the buttons are raised
    /// by it and it is also passed to the text box.
    /// </summary>
    public const int STATUS_HEIGHT = 30;

    /// <summary>
    /// These names are the keys HandleMouseClick switches on, so they must stay const to be used as
    /// case labels.
    /// </summary>
    public const string CHECKBOX1_SURFACE  = "checkbox1Surface";
    public const string TEXTBOX1_SURFACE   = "textbox1Surface";
    public const string CANCEL_SURFACE     = "cancelbutton";
    public const string LOADSAVE_SURFACE   = "loadsavebutton";

    public const string LOADB_MSG          = "Load Game";
    public const string SAVEB_MESSAGE      = "Save Game";

    private StatusBar mStatusBar;

    private MyImageButton mUpArrow;
    private MyImageButton mDownArrow;
    /// <summary>
    /// mCheckBox is the template handed to the SelectBox for its items; the new-save option has its
    /// own checkbox below.
    /// </summary>
    private MyImageButton mCheckBox;

    private string mDeftMsg;

    /// <summary>
    /// Where the "New Save" label is drawn; parked at (-100,-100) in load mode so it is out of
    /// view.
    /// </summary>
    private Vector2 mNewSaveLoc;

    private Vector2 mTitleLoc1;
    private Vector2 mTitleLoc2;
    /// <summary>
    /// Bounds of the saved-game list; recomputed and centred by LoadScenarioChoices.
    /// </summary>
    private Rectangle mTitleArea;

    private MyTextBox       mSaveNameBox;
    private MyButton        mLoadSaveButton;
    private MyButton        mCancelButton;
    private MyImageButton   mSaveNameCheckBox;

    private SelectBox       mChooseScenarioBox;

    /// <summary>
    /// Placeholder surfaces with 1x1 rectangles far off screen; GetMouseArea returns them when the
    /// mouse is over the real checkbox or text box, which gives HandleMouseClick a name to switch
    /// on.
    /// </summary>
    private SurfaceItem     mCheckbox1Surface;
    private SurfaceItem     mTextbox1Surface;

    public LoadSaveScreen()
    {
      try
      {
        Title tTitle   = SetTitle(SSCREENTITLE);
        LoadUnder(tTitle, Utility.mTextureList.GetTexture2D("mcloud"));

        mUpArrow    = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
        mDownArrow  = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
        mCheckBox   = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
        mSaveNameCheckBox = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");

        // Starting list area, 300 wide and starting at y=250, with its height leaving 300 pixels
        // of the client height; LoadScenarioChoices replaces it.
        mTitleArea  = new Rectangle(50, 250, 300, ScreenDimensions.mClientHeight - 300);

        // No list box exists yet, so this takes the fixed fallback positions (100,100) and
        // (100,200).
        PlaceBoxTitle();

        //-------------------------------------------
        //  Load screen structures
        //-------------------------------------------

        string lTitleBtn;

        // The button label follows the current mode, but EnterScreen rebuilds the button with its
        // own label anyway.
        if (Utility.mCurrentScreen == Utility.GameScreen.LOAD)
        {
          lTitleBtn = LOADB_MSG;
        }
        else if (Utility.mCurrentScreen == Utility.GameScreen.SAVE)
        {
          lTitleBtn = SAVEB_MESSAGE;
        }
        else
        {
          lTitleBtn = "Unknown";
        }

        Texture2D black    = Utility.mTextureList.GetTexture2D("black");
        Texture2D white    = Utility.mTextureList.GetTexture2D("white");

        mStatusBar = new StatusBar(black, white, Utility.mFontList.GetFont("Consolas12Bold"), Color.Black, "",
            ScreenDimensions.mClientWidth);


        mSaveNameBox = new MyTextBox(black, white,
          new Rectangle(100, 100, 300, 40), "save1",
          Color.Black,
          Utility.mFontList.GetFont("Arial12"),
          STATUS_HEIGHT
          );
        mSaveNameBox.SetSelected(true);

        mLoadSaveButton = new MyButton(LOADSAVE_SURFACE,
          new Vector2(20, 20),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mTextureList.GetTexture2D("red"),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mFontList.GetFont("Arial14Bold"),
          Color.Black,
          Color.Green,
          lTitleBtn);

        // Right-aligned 10 pixels from the edge and above the status bar; for a 1024x768 client
        // and a 120x40 button it lands at (894, 688), since 768-40-30-10 = 688.
        mLoadSaveButton.MoveTo(ScreenDimensions.mClientWidth - mLoadSaveButton.ScreenAreaValue.Width - 10,
                               ScreenDimensions.mClientHeight - mLoadSaveButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

        //-------------------------------------------
        //  Main screen structures
        //-------------------------------------------

        mCancelButton = new MyButton(CANCEL_SURFACE,
          new Vector2(20, 20),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mTextureList.GetTexture2D("red"),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mFontList.GetFont("Arial14Bold"),
          Color.Black,
          Color.Green,
          "Cancel");
        // Same height as the load/save button but at the left edge.
        mCancelButton.MoveTo(10,ScreenDimensions.mClientHeight - mCancelButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

        mCheckbox1Surface   = new SurfaceItem(CHECKBOX1_SURFACE, new Rectangle(-1000, -1000, 1, 1));
        mTextbox1Surface    = new SurfaceItem(TEXTBOX1_SURFACE, new Rectangle(-1002, -1002, 1, 1));
      }
      catch (Exception ex)
      {
        // The full exception with stack trace goes only to the log; the rethrown exception carries
        // just the message.
        logger.Error(CLASS_NAME + ".LoadSaveScreen: got ex: " + ex.ToString());
        string errmsg = ex.Message;
        throw new Exception(errmsg);
      }
    }

    /// <summary>
    /// Sets up the screen for the current mode; Utility.mCurrentScreen must already be LOAD or SAVE
    /// before this is called.
    /// </summary>
    public void EnterScreen()
    {
      string lTitleBtn;
      if (Utility.mCurrentScreen == Utility.GameScreen.LOAD)
      {
        mTitle = SetTitle(LSCREENTITLE);
        mDeftMsg = DEFT_LMSG;
        lTitleBtn = LOADB_MSG;
        // Load mode has no new save, so the text box, its checkbox and the label are moved out of
        // view rather than removed.
        mSaveNameBox.Move(new Vector2(-100, -100));
        mSaveNameCheckBox.MoveTo(-100, -100);
        mNewSaveLoc = new Vector2(-100, -100);
      }
      else
      {
        mTitle = SetTitle(SSCREENTITLE);
        mDeftMsg = DEFT_SMSG;
        lTitleBtn = SAVEB_MESSAGE;
      }

      mStatusBar.SetText(mDeftMsg, Color.Black);

      // Must run before the save-mode block below, which reads the new list box's position and
      // items.
      LoadScenarioChoices();

      if (Utility.mCurrentScreen == Utility.GameScreen.SAVE)
      {
        // Restricts active commands to the listed names; the trailing nulls fill the remaining
        // arguments of CreateStringList.
        Utility.OnlyActiveCommands(Globals.CreateStringList("load", "newscen", "exit", null, null, null, null, null, null, null, null, null, null, null, null), Utility.mAllowDebugView);

        int lNewBoxX;
        int lNewBoxY;

        // With saves present, the new-save box lines up with the text of the first item and starts
        // unchecked; with none, it lines up with the list's left edge and starts checked, since
        // there is nothing else to pick. In both cases it sits 50 pixels above the list.
        if ((mChooseScenarioBox != null) && (mChooseScenarioBox.GetCount() > 0))
        {
          // Line up new game box with first saved Game
          lNewBoxX = (int)mChooseScenarioBox.GetItem(0).ULText.X;
          lNewBoxY = mChooseScenarioBox.ScreenAreaValue.Top - 50;
          mSaveNameCheckBox.IsHighlighted = false;
        }
        else
        {
          // Shift new game box above Saved games box
          lNewBoxX = mChooseScenarioBox.ScreenAreaValue.Left;
          lNewBoxY = mChooseScenarioBox.ScreenAreaValue.Top - 50;
          mSaveNameCheckBox.IsHighlighted = true;
        }
        mSaveNameBox.Move(new Vector2(lNewBoxX, lNewBoxY));

        // Centres the checkbox on the text box: a 40-high box and a 20-high checkbox give an
        // offset of 10, and the checkbox ends 5 pixels left of the box.
        int lNewCheckBoxY = lNewBoxY + ((mSaveNameBox.ScreenArea.Height - mSaveNameCheckBox.Height) / 2);
        mSaveNameCheckBox.MoveTo(lNewBoxX - mSaveNameCheckBox.Width - 5, lNewCheckBoxY);

        // Puts "New Save" 20 pixels left of the "Saved" title, level with the text box.
        mNewSaveLoc = new Vector2(mTitleLoc1.X - 20, mSaveNameBox.ScreenArea.Y);
      }
      else
      {
        Utility.OnlyActiveCommands(Globals.CreateStringList("newscen",   "exit", "about", "instruc", null, null, null, null, null, null, null, null, null, null, null), Utility.mAllowDebugView);

      }

      // Rebuilt on every entry so its label matches the mode, then placed as in the constructor.
      mLoadSaveButton = new MyButton(LOADSAVE_SURFACE,
          new Vector2(20, 20),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mTextureList.GetTexture2D("red"),
          Utility.mTextureList.GetTexture2D("ltgray"),
          Utility.mFontList.GetFont("Arial14Bold"),
          Color.Black,
          Color.Green,
          lTitleBtn);

      mLoadSaveButton.MoveTo(ScreenDimensions.mClientWidth - mLoadSaveButton.ScreenAreaValue.Width - 10,
                             ScreenDimensions.mClientHeight - mLoadSaveButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

      // Must follow the rebuild of the button and list box, because mSurfaces holds those object
      // references and would otherwise keep the old ones.
      SetupSurfaces();
    }

    /// <summary>
    /// Rebuilds the registered surface list from scratch; clearing first stops duplicates when it
    /// runs after every click.
    /// </summary>
    private void SetupSurfaces()
    {
      mSurfaces.Clear();

      mSurfaces.Add(mLoadSaveButton);
      mSurfaces.Add(mCancelButton);

      mSurfaces.Add(mCheckbox1Surface);
      mSurfaces.Add(mTextbox1Surface);

      mSurfaces.Add(mChooseScenarioBox);
    }

    /// <summary>
    /// Builds a title the full client width and 50 high, in blue.
    /// </summary>
    private Title SetTitle(string aTitle)
    {
        SpriteFont lFont = Utility.GetArialBoldFont(6);
        return new Title(lFont, ScreenDimensions.mClientWidth, 50, aTitle, Color.Blue);
    }

    /// <summary>
    /// Places the two-line "Saved"/"Games" label to the left of the list. X is the list's X minus
    /// the wider word minus 100, clamped at 0: a list at 362 with a 110-wide word gives 152. The
    /// first line sits 5 below the first item's top, or at -500 (out of view) when the list is
    /// empty; the second line goes below the first by the first line's height plus 5.
    /// </summary>
    public void PlaceBoxTitle()
    {
      SpriteFont lFont  = Utility.mFontList.GetFont("Arial24Bold");
      Vector2 lSize1    = lFont.MeasureString(BOXTITLE1);
      Vector2 lSize2    = lFont.MeasureString(BOXTITLE2);

      int lMaxWidth     = (int)Math.Max(lSize1.X, lSize2.X);

      int lTitleX       = mTitleArea.X - lMaxWidth - 100;
      if (lTitleX < 0)
      {
        lTitleX = 0;
      }

      if (mChooseScenarioBox != null)
      {
        SelectItem lSelItem = mChooseScenarioBox.GetItem(0);
        if (lSelItem == null)
        {
          mTitleLoc1 = new Vector2(lTitleX, -500);
        }
        else
        {
          mTitleLoc1 = new Vector2(lTitleX, lSelItem.Rect.Y + 5);
        }
        mTitleLoc2 = new Vector2(lTitleX, mTitleLoc1.Y + lSize1.Y + 5);
      }
      else
      {
        mTitleLoc1 = new Vector2(100, 100);
        mTitleLoc2 = new Vector2(100, 200);
      }
    }

    /// <summary>
    /// Builds a fresh SelectBox on each call, so any earlier selection is dropped. Each line reads
    /// "yyyy-MM-dd HH:mm --- name"; the load and save methods take the text after "--- " and append
    /// ".sav" to get the file name back.
    /// </summary>
    private void LoadScenarioChoices()
    {
        logger.Info(CLASS_NAME + ".LoadScenarioChoices:1:");

        mChooseScenarioBox = new SelectBox("choose", mUpArrow, mDownArrow, 1, mCheckBox,
          Utility.mFontList.GetFont("Arial24Bold"),
          Color.Yellow, Color.Gray,
          mTitleArea);

        // The path is relative to the working directory, and Directory.GetFiles throws if the
        // folder does not exist; nothing here catches that.
        string[] lFiles = Directory.GetFiles("./Scenarios", "*.sav");
        for (int i = 0; i < lFiles.Length; i++)
        {
            DateTime t = File.GetLastWriteTime(lFiles[i]);
            string lDisplayLine = t.ToString("yyyy-MM-dd HH:mm") + " --- " + Utility.StripFrontBack(lFiles[i]);
            mChooseScenarioBox.AddNewItem(lDisplayLine, false, true);
        }
        
        // Every line starts with a fixed-width timestamp, so alphabetic order of the lines is also
        // order by last write time.
        mChooseScenarioBox.SortAlphaDown();

        // Width is at least 300 and the list is centred: a 1024-wide client with a 300-wide list
        // gives X = 362.
        int lWidth = mChooseScenarioBox.FindLongestLine();
        if (lWidth < 300)
        {
          lWidth = 300;
        }

        int lWorkX    = (ScreenDimensions.mClientWidth - lWidth) / 2;
        mTitleArea    = new Rectangle(lWorkX, 250, lWidth, ScreenDimensions.mClientHeight - 300);
        mChooseScenarioBox.MoveBorderBox(mTitleArea);
        // Must follow MoveBorderBox so the titles line up with the moved first item.
        PlaceBoxTitle();

        SelectItem lSelItem = mChooseScenarioBox.GetItem(0);
        if (lSelItem != null)
        { 
          // Checks the first (sorted) item by default.
          lSelItem.CheckBox.IsHighlighted = true;
        }

        mChooseScenarioBox.PlacePieces();

        mChooseScenarioBox.Logit("", "LoadScenarioChoices:"
          , NLog.LogLevel.Info);
    }

    /// <summary>
    /// Surfaces registered with the base screen win; only if none matches are the new-save checkbox
    /// and text box tested. For the text box, newX is the character index under the mouse, which
    /// HandleMouseClick passes to the box to place the cursor. With no match, both outputs are -1
    /// and null is returned.
    /// </summary>
    public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
    {
      SurfaceItem lArea = base.GetMouseArea(aMouseState, out newX, out newY);
      if (lArea != null)
        return lArea;

      newX = -1;
      newY = -1;

      if (mSaveNameCheckBox.LocInButton(aMouseState.X, aMouseState.Y))
      {
        lArea = mCheckbox1Surface;
        newX  = 0;
        newY  = 0;
        return lArea;
      }
      else if (mSaveNameBox.LocInBox(aMouseState.X, aMouseState.Y))
      {
        lArea = mTextbox1Surface;
        newX  = mSaveNameBox.IndexOfMouse(aMouseState.X, aMouseState.Y);
        newY  = 0;
        return lArea;
      }

      return null;
    }

    public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      // Nothing to clear when no area is current.
      if (aCurrentArea == null) 
        return;

      base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);
    }

    public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey)
    {
      // Every key goes to the save-name box, in load mode too, where the box is out of view.
      mSaveNameBox.HandlePressedKey(aKeyboardStateCurrent, aKey);
    }

    public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      Player        lPlayer;
      if (aCurrentArea == null)
        return;

      switch (aCurrentArea.NameValue)
      {
        // Clicking the text box selects the new-save option, unchecks all list items and moves the
        // cursor.
        case TEXTBOX1_SURFACE:
          mSaveNameCheckBox.IsHighlighted = true;
          mChooseScenarioBox.ClearAllCheckBoxes();
          mSaveNameBox.HandleMouseClick(aCurrentX);
          break;
        case CHECKBOX1_SURFACE:
          {
            mSaveNameCheckBox.IsHighlighted = true;
            mChooseScenarioBox.ClearAllCheckBoxes();
            break;
          }
        // Load: the status text is reset first so an old error disappears. The file is read into
        // the scenario list, and only on success does the screen leave, load the scenario, recount
        // systems, update scanner range and refresh the turn phase. On failure it returns at once,
        // stays on this screen with the red message, and skips the SetupSurfaces call at the end.
        case LOADSAVE_SURFACE:
          if (Utility.mCurrentScreen == Utility.GameScreen.LOAD)
          {
            mLoadSaveButton.ClearExisting(aCurrentX, aCurrentY);
            mStatusBar.SetText(mDeftMsg, Color.Black);

            if (!LoadScenarioFromFile())
            {
              return;
            }
            LeaveScreen();
            Utility.LoadScenario(Utility.mScenarioList.GetCurScenario());
            lPlayer = Utility.mAllList.GetCurPlayer();
            Utility.mAllList.CountPlayerSystems();
            Utility.mStList.DetermineIfInScannerRange(lPlayer.Side, Utility.mFleetList, 180);
            Utility.mMainScreen.TurnPhaseStatus();
          }
          else
          {
            mLoadSaveButton.ClearExisting(aCurrentX, aCurrentY);
            mStatusBar.SetText(mDeftMsg, Color.Black);

            if (!SaveScenarioToFile())
            {
              return;
            }
            LeaveScreen();
          }
          // Both success paths go to the main screen and reset the current area and coordinates to
          // -1 so no stale hover remains.
          Utility.mMainScreen.EnterScreen();
          Utility.mCurrentScreen = Utility.GameScreen.MAIN;
          Utility.mCurrentArea   = null;
          Utility.mCurrentX      = -1;
          Utility.mCurrentY      = -1;
            break;

        // Cancel returns to the intro screen, not the main one.
        case CANCEL_SURFACE:
            mCancelButton.ClearExisting(aCurrentX, aCurrentY);
            LeaveScreen();
            Utility.mIntroScreen.EnterScreen();
            Utility.mCurrentScreen = Utility.GameScreen.INTRO;
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
          break;


       // "choose" is the name given to the SelectBox in LoadScenarioChoices; picking a list item
       // unchecks the new-save option.
       case "choose":
          {
            mStatusBar.SetText(mDeftMsg, Color.Black);

            mChooseScenarioBox.MouseClick(aCurrentX);
            mSaveNameCheckBox.IsHighlighted = false;
          }
          break;
      }
      // Re-registers surfaces after any click that did not return early.
      SetupSurfaces();
    }

    /// <summary>
    /// Rebuilds the file name from the selected item: IndexOf("---")+4 skips "--- ", so "stamp ---
    /// game1" gives "game1.sav". lFilename starts as "unknown" so error messages still show a name
    /// if parsing fails. Any exception becomes a false result with a red status message.
    /// </summary>
    public bool LoadScenarioFromFile()
    {
      string        lFilename   = "unknown";
      try
      {
        SelectItem lItem      = mChooseScenarioBox.GetItem(mChooseScenarioBox.CurIdx);
        string lStr           = lItem.Desc;
        int lWork             = lStr.IndexOf("---") + 4;
        lFilename             = lStr.Substring(lWork) + ".sav";

        Scenario newScenario  = new Scenario();
        if (!newScenario.ReadFile("./Scenarios/" + lFilename))
        {
          logger.Error("LoadScenarioFromFile: Failed to read '" + lFilename + "'");
          mStatusBar.SetText("Unable to read saved game '" + lFilename + "'", Color.Red);
          return false;
        }
        // The scenario list is replaced only after a successful read, so a failed load leaves the
        // current game untouched.
        Utility.mScenarioList.Reset();
        Utility.mScenarioList.AddItem(newScenario);
        Utility.mScenarioList.CurIdx = 0;
        return true;
      }
      catch (Exception ex)
      {
        logger.Error("LoadScenarioFromFile: Failed to read '" + lFilename + "'");
        logger.Error("LoadScenarioFromFile: Got ex: " + ex.Message);
        mStatusBar.SetText("Unable to read saved game '" + lFilename + "'", Color.Red);
        return false;
      }
    }

    /// <summary>
    /// When the new-save checkbox is on, the name comes from the text box and an empty name is
    /// refused; otherwise the selected existing save is overwritten. The current scenario's
    /// parameters, events and tech definitions are copied into a fresh Scenario, which is then
    /// written. Returns false with a red status message on any failure.
    /// </summary>
    public bool SaveScenarioToFile()
    {
      string        lFilename   = "unknown";

      try
      {
        if (mSaveNameCheckBox.IsHighlighted)
        {
          if (mSaveNameBox.Text.Length < 1)
          {
            logger.Error("SaveScenarioToFile: SaveNameBox is empty");
            mStatusBar.SetText("New Save Name is empty.", Color.Red);
            return false;
          }
          lFilename = mSaveNameBox.Text    + ".sav";
        }
        else
        {
          SelectItem lItem = mChooseScenarioBox.GetItem(mChooseScenarioBox.CurIdx);
          string lStr = lItem.Desc;
          int lWork = lStr.IndexOf("---") + 4;
          lFilename = lStr.Substring(lWork) + ".sav";
        }

        Scenario lScenario = Utility.mScenarioList.GetCurScenario();
        if (lScenario == null)
        {
          logger.Error("SaveScenarioToFile: CurScenario is null");
          mStatusBar.SetText("Current Scenario is missing", Color.Red);
          return false;
        }

        logger.Info("");
        logger.Debug("**************** SaveScenarioToFile *********************");
        Scenario newScenario = new Scenario();
        Utility.SaveToScenario(lScenario.Parameters, lScenario.EventListValue, lScenario.TechDefsValue, newScenario);

        logger.Info(CLASS_NAME + ".SaveScenarioToFile: new filename='" + lFilename + "'");
        if (!newScenario.WriteFile("./Scenarios/" + lFilename))
        {
          logger.Error("SaveScenarioToFile: Failed to write '" + lFilename + "'");
          mStatusBar.SetText("Unable to write saved game '" + lFilename + "'", Color.Red);
          return false;
        }
        return true;
      }
      catch (Exception ex)
      {
        logger.Error("SaveScenarioToFile: Failed to write '" + lFilename + "'");
        logger.Error("SaveScenarioToFile: Got ex: " + ex.Message);
        mStatusBar.SetText("Unable to write saved game '" + lFilename + "'", Color.Red);
        return false;
      }
    }

    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      // Order sets layering: background first, then the new-save controls and labels, the status
      // bar, and the registered surfaces last, on top.
      DrawUnder(gameTime, aSpriteBatch, aClientArea);

      mSaveNameBox.Draw(gameTime, aSpriteBatch);
      mSaveNameCheckBox.Draw(gameTime, aSpriteBatch);

      SpriteFont lFont = Utility.mFontList.GetFont("Arial24Bold"); 
      aSpriteBatch.DrawString(lFont, NEWSAVETITLE, mNewSaveLoc, Color.White);
      aSpriteBatch.DrawString(lFont, BOXTITLE1, mTitleLoc1, Color.White);
      aSpriteBatch.DrawString(lFont, BOXTITLE2, mTitleLoc2, Color.White);

      mStatusBar.Draw(gameTime, aSpriteBatch);
      DrawSurfaces(gameTime, aSpriteBatch);
    }
  }
}
