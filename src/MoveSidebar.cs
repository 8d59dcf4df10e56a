/*
 * Runs the fleet deployment sidebar: a title, one row per squadron of a fleet with arrow buttons
 * that set how many ships move, and optional Cancel and Accept buttons. The constructor or
 * EnterSidebar loads the squadron list from a fleet and then calls PlacePieces to lay everything
 * out inside the border box. Mouse input is a two-step protocol. GetMouseArea turns the pointer
 * position into an (x, y) code pair. That pair is then passed to ClearExisting, NewMouseLoc and
 * MouseClick, which update the help lines, button hover states and each squadron's count of moving
 * ships.
 */
namespace MidaRo.DelusReach
  {
  using System;
  using System.Linq;
  using NLog;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Input;
  using MidaRo.ScLib;
  using MidaRo.ScXnaLib;

  [Serializable]
  public class MoveSidebar
    {
    /// <summary>
    /// Area codes are negative so they never clash with squadron row indices, which start at 0.
    /// INVALID means no area. B_CANCEL and B_ACCEPT are x codes, while B_ABACK to B_AFORW are y
    /// codes naming an arrow within a squadron row.
    /// </summary>
    public const int INVALID = -1;
    public const int B_ABACK = -2;
    public const int B_BACK = -3;
    public const int B_FORW = -4;
    public const int B_AFORW = -5;
    public const int B_CANCEL = -6;
    public const int B_ACCEPT = -7;
    public const string TITLE = "Fleet Deployment";
  #region Instance Variables
    /// <summary>
    /// Screen rectangle that PlacePieces lays everything out within; changing it through BorderBox
    /// moves nothing until PlacePieces runs again.
    /// </summary>
    private Rectangle mBorderBox;
    /// <summary>
    /// Top-left of the title text, computed by PlacePieces so the title is centred horizontally in
    /// the border box.
    /// </summary>
    private Vector2 mTitleLoc;
    /// <summary>
    /// Both must be true for a click on Accept to return B_ACCEPT; EnterSidebar or the two
    /// properties set them.
    /// </summary>
    private bool mFleetSelected, mStarSelected;
    /// <summary>
    /// The parameterized constructor stores a new Fleet built from its argument, while EnterSidebar
    /// keeps the caller's own Fleet instance.
    /// </summary>
    private Fleet mFleet;
    /// <summary>
    /// One entry per squadron, built by LoadFromFleet; entry indices are the x codes that the mouse
    /// methods pass around.
    /// </summary>
    private MainDisplaySquadronList mDisplaySquadronList;
    /// <summary>
    /// The sidebar holds one of each arrow button and uses it for whichever row the x code names.
    /// </summary>
    private MyImageButton mABackArrow;
    private MyImageButton mBackArrow;
    private MyImageButton mAForwArrow;
    private MyImageButton mForwArrow;
    private MyButton mCancelButton;
    private MyButton mAcceptButton;
    private SpriteFont mTitleFont;
    private SpriteFont mItemFont;
    private Color mTextColor;
    /// <summary>
    /// Handed to the squadron list when drawing; Reset cuts it as a 90 by 90 piece from the
    /// top-left of the backbottom texture.
    /// </summary>
    private Texture2D mStarImage;
  #endregion // Instance Variables

  #region Instance Methods
    public Rectangle BorderBox
      {
      get { return mBorderBox; }
      set { mBorderBox = value; }
      }
    public SpriteFont TitleFont
      {
      get { return mTitleFont; }
      set { mTitleFont = value; }
      }
    public SpriteFont ItemFont
      {
      get { return mItemFont; }
      set { mItemFont = value; }
      }
    public Color TextColor
      {
      get { return mTextColor; }
      set { mTextColor = value; }
      }
    public bool FleetSelected
      {
      get { return mFleetSelected; }
      set { mFleetSelected = value; }
      }
    public bool StarSelected
      {
      get { return mStarSelected; }
      set { mStarSelected = value; }
      }
    // ------------------------------ Constructors ------------------------------
    public MoveSidebar()
      {
      // Leaves fonts, buttons and fleet unset; PlacePieces measures the title with TitleFont, so
      // that must be assigned before any layout.
      Reset();
      } // Constructor
    public MoveSidebar(Fleet aFleet, MyImageButton aABackArrow, MyImageButton aBackArrow,
                       MyImageButton aForwArrow, MyImageButton aAForwArrow,
                       MyButton aCancelButton, MyButton aAcceptButton,
                       SpriteFont aTitleFont, SpriteFont aItemFont, Color aTextColor,
                       Rectangle aBorderBox)
      {
      // Reset runs first so fields not given here, the star image and an empty squadron list, get
      // their defaults.
      Reset();
      mABackArrow = new MyImageButton(aABackArrow);
      mBackArrow = new MyImageButton(aBackArrow);
      mAForwArrow = new MyImageButton(aAForwArrow);
      mForwArrow = new MyImageButton(aForwArrow);
      mFleet = new Fleet(aFleet);
      // Cancel and Accept are optional: a null argument leaves that button out, and the drawing,
      // hit testing and catch-all clearing code check for null before using them.
      if (aCancelButton != null)
        mCancelButton = new MyButton(aCancelButton);
      else
        mCancelButton = null;
      if (aAcceptButton != null)
        mAcceptButton = new MyButton(aAcceptButton);
      else
        mAcceptButton = null;
      mTitleFont = aTitleFont;
      mItemFont = aItemFont;
      mTextColor = aTextColor;
      mBorderBox = aBorderBox;
      // Loading the list needs the item font and border box, so it comes after they are stored;
      // PlacePieces then needs the filled list to position rows.
      mDisplaySquadronList.LoadFromFleet(mItemFont, mFleet, mBorderBox);
      PlacePieces();
      } // Constructor with parameters
    public MoveSidebar(MoveSidebar aBar)
      {
      // Set assigns every instance field, so Reset is not needed before it.
      Set(aBar);
      } // Copy constructor
    /// <summary>
    /// Re-targets the sidebar to another fleet: SetCurShips(true) is called on the fleet before the
    /// list is rebuilt from it, and layout is redone because the row count may change.
    /// </summary>
    public void EnterSidebar(Fleet aItem, bool aFleetSelected, bool aStarSelected)
      {
      mFleet = aItem;
      mFleetSelected = aFleetSelected;
      mStarSelected = aStarSelected;
      mFleet.SetCurShips(true);
      mDisplaySquadronList.LoadFromFleet(mItemFont, mFleet, mBorderBox);
      PlacePieces();
      } // EnterSidebar
    // ------------------------------ Tester ------------------------------
    public static String CLASS_NAME = typeof(MoveSidebar).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Needs Utility's texture and font lists loaded, since it fetches arrow textures, button
    /// textures and fonts by name; it builds an empty sidebar and one around a new Fleet in a 300
    /// by 600 box at (50, 50), and logs both.
    /// </summary>
    public static void Tester()
      {
      logger.Info("");
      MoveSidebar ee1 = new MoveSidebar();
      logger.Info(CLASS_NAME + ".Tester: empty MoveSidebar='" + ee1.ToString() + "'");
      MyImageButton aBackArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerABack"),
                                     "playerabackstrip.xml");
      MyImageButton aBack = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerBack"),
                                     "playerbackstrip.xml");
      MyImageButton aForwArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerAForw"),
                                     "playeraforwstrip.xml");
      MyImageButton aForw = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerForw"),
                                     "playerforwstrip.xml");
      MyButton aCancelButton = new MyButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("ltgray"),
                                 Utility.mTextureList.GetTexture2D("red"), Utility.mTextureList.GetTexture2D("ltgray"),
                                 Utility.mFontList.GetFont("Consolas10"), Color.Black,
                                 Color.Green, "Cancel");
      MyButton aAcceptButton = new MyButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("ltgray"),
                                 Utility.mTextureList.GetTexture2D("red"), Utility.mTextureList.GetTexture2D("ltgray"),
                                 Utility.mFontList.GetFont("Consolas10"), Color.Black,
                                 Color.Green, "Accept");
      MoveSidebar ee2 = new MoveSidebar(new Fleet(), aBackArrow, aBack, aForw, aForwArrow,
                                      aCancelButton, aAcceptButton, Utility.mFontList.GetFont("Consolas12Bold"),
                                      Utility.mFontList.GetFont("Consolas10"),
                                      Color.Yellow, new Rectangle(50, 50, 300, 600));
      logger.Info("");
      ee2.PlacePieces();
      ee2.Logit("", "Tester: placed:", LogLevel.Info);
      logger.Info("");
      logger.Info("Tester: End");
      logger.Info("");
      } // Tester
    // ------------------------------ Drawing ------------------------------
    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
      {
      // Draws only the title, the squadron list with the star image, and whichever of Cancel and
      // Accept exist.
      aSpriteBatch.DrawString(mTitleFont, TITLE, mTitleLoc, mTextColor);
      mDisplaySquadronList.Draw(gameTime, aSpriteBatch, mStarImage);
      if (mCancelButton != null)
        mCancelButton.Draw(gameTime, aSpriteBatch);
      if (mAcceptButton != null)
        mAcceptButton.Draw(gameTime, aSpriteBatch);
      } // Draw
    // ------------------------------ Mouse Handling ------------------------------
    public void GetMouseArea(MouseState aMouseState, out int newX, out int newY)
      {
      // Buttons are tested before squadron rows, so a point over both counts as the button; y is
      // -1 for buttons and for no hit.
      if ((mCancelButton != null) && mCancelButton.LocInButton(aMouseState.X, aMouseState.Y))
        {
        newX = B_CANCEL;
        newY = -1;
        return;
        }
      if ((mAcceptButton != null) && mAcceptButton.LocInButton(aMouseState.X, aMouseState.Y))
        {
        newX = B_ACCEPT;
        newY = -1;
        return;
        }
      // Rows are tested in order and the first whose own GetMouseArea reports a hit wins; that
      // row's y code, such as an arrow code, comes back through newY.
      for (int iii = 0; iii < mDisplaySquadronList.GetCount(); iii++)
        {
        newX = iii;
        if (mDisplaySquadronList.GetItem(iii).GetMouseArea(aMouseState, out newY))
          return;
        } // for iii
      // No hit: both outputs are reset, overwriting whatever the last row tested wrote into newY.
      newX = INVALID;
      newY = -1;
      return;
      } // GetMouseArea
    public void ClearExisting(int aCurrentX, int aCurrentY)
      {
      int cnt;
      if (mDisplaySquadronList == null)
        {
        // With no list, x is forced to -1, which is INVALID, so neither the button branches nor
        // the row branch apply.
        aCurrentX = -1;
        cnt = 0;
        }
      else
        cnt = mDisplaySquadronList.GetCount();
      Utility.mMainScreen.SetHelpLine1("");
      if (aCurrentX == B_CANCEL)
        {
        // B_CANCEL only comes from GetMouseArea when the Cancel button exists, so this branch
        // relies on that and skips the null check; the same holds for B_ACCEPT.
        mCancelButton.ClearExisting(aCurrentX, 0);
        return;
        }
      if (aCurrentX == B_ACCEPT)
        {
        mAcceptButton.ClearExisting(aCurrentX, 0);
        return;
        }
      if ((aCurrentX >= 0) && (aCurrentX < cnt))
        {
        ClearGroupExisting(aCurrentX, aCurrentY);
        return;
        }
      // Any other code, such as INVALID, is a catch-all: both buttons are cleared, then the arrows
      // if the list has rows.
      if (mCancelButton != null)
        mCancelButton.ClearExisting(aCurrentX, 0);
      if (mAcceptButton != null)
        mAcceptButton.ClearExisting(aCurrentX, 0);
      if ((mDisplaySquadronList == null) || (mDisplaySquadronList.GetCount() < 1))
        return;
      for (int iii = 0; iii < mDisplaySquadronList.GetCount(); iii++)
        {
        mABackArrow.ClearExisting(aCurrentX, 0);
        mBackArrow.ClearExisting(aCurrentX, 0);
        mForwArrow.ClearExisting(aCurrentX, 0);
        mAForwArrow.ClearExisting(aCurrentX, 0);
        }
      } // ClearExisting
    public void NewMouseLoc(int aCurrentX, int aCurrentY)
      {
      int cnt;
      if (mDisplaySquadronList == null)
        {
        aCurrentX = -1;
        cnt = 0;
        }
      else
        cnt = mDisplaySquadronList.GetCount();
      Utility.mMainScreen.SetHelpLine2("");
      if (aCurrentX == B_CANCEL)
        {
        Utility.mMainScreen.SetHelpLine1("Cancel fleet move order");
        mCancelButton.NewMouseLoc(aCurrentX);
        return;
        }
      if (aCurrentX == B_ACCEPT)
        {
        Utility.mMainScreen.SetHelpLine1("Confirm fleet move order (carried out at end of turn)");
        mAcceptButton.NewMouseLoc(aCurrentX);
        return;
        }
      if ((aCurrentX >= 0) && (aCurrentX < cnt))
        NewGroupMouseLoc(aCurrentX, aCurrentY);
      } // NewMouseLoc
    /// <summary>
    /// Returns the code of what was acted on, or INVALID when the click does nothing.
    /// </summary>
    public int MouseClick(int aCurrentX, int aCurrentY)
      {
      // Negative codes such as B_CANCEL are below the count and pass this guard; only INVALID, a
      // missing list or a too-large index stop here, before the help lines are blanked.
      if ((aCurrentX == INVALID) || (mDisplaySquadronList == null) ||
          (aCurrentX >= mDisplaySquadronList.GetCount()))
        {
        return INVALID;
        }
      Utility.mMainScreen.SetHelpLine1("");
      Utility.mMainScreen.SetHelpLine2("");
      if (aCurrentX == B_CANCEL)
        return B_CANCEL;
      if (aCurrentX == B_ACCEPT)
        {
        // Accept stays inert until both a fleet and a star are selected.
        if (!mFleetSelected || !mStarSelected)
          return INVALID;
        return B_ACCEPT;
        }
      if ((aCurrentX >= 0) && (aCurrentX < mDisplaySquadronList.GetCount()))
        return GroupMouseClick(aCurrentX, aCurrentY);
      return INVALID;
      } // MouseClick
    // ------------------------------ Placement ------------------------------
    public void PlacePieces()
      {
      // Example with the box (50, 50, 300, 600) and a title 140 pixels wide: title x is 50 + (300
      // - 140) / 2 = 130, and y is 60.
      int xLoc, yLoc;
      int iii, hhh;
      // place title
      xLoc = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(TITLE).X) / 2f);
      yLoc = mBorderBox.Y + 10;
      mTitleLoc = new Vector2(xLoc, yLoc);
      // place squadron list
      xLoc = mBorderBox.X + 5;
      yLoc = mBorderBox.Y + 60;
      // Rows start 5 pixels in and 60 pixels down; with 40-pixel images, three rows sit at y 110,
      // 160 and 210, leaving yLoc at 260.
      for (iii = 0; iii < mDisplaySquadronList.GetCount(); iii++)
        {
        MainDisplaySquadron mss = mDisplaySquadronList.GetItem(iii);
        mss.UpdateLocation(new Vector2(xLoc, yLoc));
        mss.SetArrows();
        // Row height comes from the squadron image for the R facing, plus a 10-pixel gap.
        Texture2D squadImg = mss.GetMainDisplaySquadronImage(Fleet.Facing.R);
        yLoc += squadImg.Height + 10;
        }
      // place cancel/accept buttons
      xLoc = mBorderBox.X + 10;
      // Buttons go 10 pixels below the last row, so 270 in the example; hhh keeps that y so both
      // buttons share one line.
      yLoc += 10;
      hhh = yLoc;
      if (mCancelButton != null)
        mCancelButton.MoveTo(xLoc, yLoc);
      if (mAcceptButton != null)
        {
        // Accept is right-aligned with a 10-pixel margin: a 60-pixel button in the example box
        // lands at 50 + 300 - 60 - 10 = 280.
        xLoc = mBorderBox.X + mBorderBox.Width - ((SurfaceItem)mAcceptButton).ScreenAreaValue.Width - 10;
        yLoc = hhh;
        mAcceptButton.MoveTo(xLoc, yLoc);
        }
      } // PlacePieces
    // ------------------------------ Helper Methods ------------------------------
    private void ClearGroupExisting(int aCurrentX, int aCurrentY)
      {
      if (aCurrentY == B_ABACK)
        {
        mABackArrow.ClearExisting(aCurrentX, aCurrentY);
        return;
        }
      if (aCurrentY == B_BACK)
        {
        mBackArrow.ClearExisting(aCurrentX, aCurrentY);
        return;
        }
      if (aCurrentY == B_FORW)
        {
        mForwArrow.ClearExisting(aCurrentX, aCurrentY);
        return;
        }
      if (aCurrentY == B_AFORW)
        {
        mAForwArrow.ClearExisting(aCurrentX, aCurrentY);
        return;
        }
      mABackArrow.ClearExisting(aCurrentX, aCurrentY);
      mBackArrow.ClearExisting(aCurrentX, aCurrentY);
      mForwArrow.ClearExisting(aCurrentX, aCurrentY);
      mAForwArrow.ClearExisting(aCurrentX, aCurrentY);
      } // ClearGroupExisting
    /// <summary>
    /// Shows a hint and sets hover for the arrow named by the y code; other y values change
    /// nothing.
    /// </summary>
    private void NewGroupMouseLoc(int aCurrentX, int aCurrentY)
      {
      if (aCurrentY == B_ABACK)
        {
        Utility.mMainScreen.SetHelpLine1("No ships in this group move");
        mABackArrow.NewMouseLoc(aCurrentY);
        return;
        }
      if (aCurrentY == B_BACK)
        {
        Utility.mMainScreen.SetHelpLine1("Less ships in this group move");
        mBackArrow.NewMouseLoc(aCurrentY);
        return;
        }
      if (aCurrentY == B_AFORW)
        {
        Utility.mMainScreen.SetHelpLine1("All ships in this group move");
        mAForwArrow.NewMouseLoc(aCurrentY);
        return;
        }
      if (aCurrentY == B_FORW)
        {
        Utility.mMainScreen.SetHelpLine1("More ships in this group move");
        mForwArrow.NewMouseLoc(aCurrentY);
        return;
        }
      } // NewGroupMouseLoc
    /// <summary>
    /// Changes the number of moving ships, CurShips, of the row's squadron, always kept within 0 to
    /// NumShips, and updates the row's displayed count.
    /// </summary>
    private int GroupMouseClick(int aCurrentX, int aCurrentY)
      {
      Squadron sq;
      MainDisplaySquadron mds = mDisplaySquadronList.GetItem(aCurrentX);
      if ((mds == null) || (mds.SquadronValue == null))
        return INVALID;
      int decr;
      sq = mds.SquadronValue;
      // Step is a tenth of the squadron, at least one ship: 25 ships gives 2, while 5 ships gives
      // 0, raised to 1.
      decr = Math.Max((int)(sq.NumShips * 0.1), 1);
      if (aCurrentY == B_ABACK)
        {
        // Back-to-end sets zero moving ships; forward-to-end sets all NumShips.
        sq.CurShips = 0;
        mds.SetNumShipsLoc(sq.CurShips);
        return B_ABACK;
        }
      if (aCurrentY == B_BACK)
        {
        // Clamp at zero: with 1 moving ship and a step of 2, the result is 0, not -1.
        sq.CurShips -= decr;
        if (sq.CurShips < 0)
          sq.CurShips = 0;
        mds.SetNumShipsLoc(sq.CurShips);
        return B_BACK;
        }
      if (aCurrentY == B_AFORW)
        {
        sq.CurShips = sq.NumShips;
        mds.SetNumShipsLoc(sq.CurShips);
        return B_AFORW;
        }
      if (aCurrentY == B_FORW)
        {
        // Clamp at the top: with 24 of 25 moving and a step of 2, the result is 25.
        sq.CurShips += decr;
        if (sq.CurShips > sq.NumShips)
          sq.CurShips = sq.NumShips;
        mds.SetNumShipsLoc(sq.CurShips);
        return B_FORW;
        }
      return INVALID;
      } // GroupMouseClick
    /// <summary>
    /// Puts every field in its empty state except the star image and the list, which get fresh
    /// objects.
    /// </summary>
    private void Reset()
      {
      mStarImage = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D("backbottom"), new Rectangle(0, 0, 90, 90));
      mBackArrow = null;
      mABackArrow = null;
      mForwArrow = null;
      mAForwArrow = null;
      mFleetSelected = false;
      mStarSelected = false;
      mAcceptButton = null;
      mCancelButton = null;
      mTitleFont = null;
      mItemFont = null;
      mTextColor = Color.Black;
      // Default box until a constructor or the BorderBox property replaces it.
      mBorderBox = new Rectangle(10, 10, 300, 50);
      mDisplaySquadronList = new MainDisplaySquadronList();
      } // Reset
    /// <summary>
    /// Builds new button objects from the source's buttons; fonts and color are taken as they are.
    /// </summary>
    private void Set(MoveSidebar from)
      {
      mBackArrow = new MyImageButton(from.mBackArrow);
      mABackArrow = new MyImageButton(from.mABackArrow);
      mForwArrow = new MyImageButton(from.mForwArrow);
      mAForwArrow = new MyImageButton(from.mAForwArrow);
      mFleetSelected = from.mFleetSelected;
      mStarSelected = from.mStarSelected;
      if (from.mCancelButton != null)
        mCancelButton = new MyButton(from.mCancelButton);
      else
        mCancelButton = null;
      if (from.mAcceptButton != null)
        mAcceptButton = new MyButton(from.mAcceptButton);
      else
        mAcceptButton = null;
      mTitleFont = from.mTitleFont;
      mItemFont = from.mItemFont;
      mTextColor = from.mTextColor;
      mBorderBox = from.mBorderBox;
      mTitleLoc = from.mTitleLoc;
      // The squadron list is shared with the source, not copied, so changes to one sidebar's list
      // show in the other. So are the fleet and the star image.
      mDisplaySquadronList = from.mDisplaySquadronList;
      mFleet = from.mFleet;
      mStarImage = from.mStarImage;
      } // Set
    /// <summary>
    /// Reports only whether each reference is set, plus the color, border box and list size, ending
    /// with a CRLF.
    /// </summary>
    public override String ToString()
      {
      String abackset = "(null)";
      if (mABackArrow != null)
        abackset = "(set)";
      String backset = "(null)";
      if (mBackArrow != null)
        backset = "(set)";
      String forwset = "(null)";
      if (mForwArrow != null)
        forwset = "(set)";
      String aforwset = "(null)";
      if (mAForwArrow != null)
        aforwset = "(set)";
      String tfset = "(null)";
      if (mTitleFont != null)
        tfset = "(set)";
      String ifset = "(null)";
      if (mItemFont != null)
        ifset = "(set)";
      String dsqd = "(null)";
      if (mDisplaySquadronList != null)
        dsqd = "(" + mDisplaySquadronList.GetCount() + " items)";
      String str = "MoveSidebar: ABackArrow=" + abackset + ", BackArrow=" + backset +
                   "ForwArrow=" + forwset + ", AForwArrow=" + aforwset +
                   ", TFont=" + tfset + ", IFont=" + ifset + ", TextColor=" + mTextColor +
                   ", BorderBox=" + mBorderBox +
                   ", DispSqdList=" + dsqd + "\r\n";
      return str;
      } // ToString
    /// <summary>
    /// Same facts as ToString, written as several log lines at the given level under the indent and
    /// header.
    /// </summary>
    public void Logit(String indent, String hdr, NLog.LogLevel lvl)
      {
      String abackset = "(null)";
      if (mABackArrow != null)
        abackset = "(set)";
      String backset = "(null)";
      if (mBackArrow != null)
        backset = "(set)";
      String forwset = "(null)";
      if (mForwArrow != null)
        forwset = "(set)";
      String aforwset = "(null)";
      if (mAForwArrow != null)
        aforwset = "(set)";
      String tfset = "(null)";
      if (mTitleFont != null)
        tfset = "(set)";
      String ifset = "(null)";
      if (mItemFont != null)
        ifset = "(set)";
      String dsqd = "(null)";
      if (mDisplaySquadronList != null)
        dsqd = "(" + mDisplaySquadronList.GetCount() + " items)";
      logger.Log(lvl, indent + hdr + " MoveSidebar:");
      logger.Log(lvl, indent + "  ABackArrow=" + abackset + ", BackArrow=" + backset + "ForwArrow=" + forwset + ", AForwArrow=" + aforwset);
      logger.Log(lvl, indent + "  BorderBox=" + mBorderBox +
                  ", TFont=" + tfset + ", IFont=" + ifset + ", TextColor=" + mTextColor);
      logger.Log(lvl, indent + "  DispSqdList=" + dsqd);
      logger.Log(lvl, indent + "End of MoveSidebar");
      } // Logit
    /// <summary>
    /// Compact single-line form of Logit that leaves out the fonts and color.
    /// </summary>
    public void LogitL(String indent, String hdr, NLog.LogLevel lvl)
      {
      String abackset = "(null)";
      if (mABackArrow != null)
        abackset = "(set)";
      String backset = "(null)";
      if (mBackArrow != null)
        backset = "(set)";
      String forwset = "(null)";
      if (mForwArrow != null)
        forwset = "(set)";
      String aforwset = "(null)";
      if (mAForwArrow != null)
        aforwset = "(set)";
      String dsqd = "(null)";
      if (mDisplaySquadronList != null)
        dsqd = "(" + mDisplaySquadronList.GetCount() + " items)";
      logger.Log(lvl, indent + hdr + " MoveSidebar: AB=" + abackset + ", B=" + backset +
                       ", F=" + forwset + ", AF=" + aforwset +
                       ", BorderBox=" + mBorderBox + ", DispSqdList=" + dsqd);
      logger.Log(lvl, indent + "End of MoveSidebar\r\n");
      } // LogitL
  #endregion // Instance Methods
    } // MoveSidebar
  }
