/*
 * Builds and runs a sidebar panel that reports one star system: its name, picture, planet type,
 * maximum population, up to three info lines, optional spending sliders, and a colonize or
 * relocate button with two message lines under it. SetBarValues fills the text and flags from a
 * StarItem and the viewing player, then PlacePieces lays every piece out top to bottom with a
 * running y value, handing it on to PlaceSpending and PlaceRelocation. Draw only paints what those
 * methods stored, so fonts must be set and a layout pass must run before drawing. Mouse input goes
 * through GetMouseArea first, and its result codes then go to NewMouseLoc, ClearExisting and
 * MouseClick, which colonizes, starts relocation, or rebalances the three spending bars and writes
 * them back to the star.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using MidaRo.ScLib;
using MidaRo.ScXnaLib;

namespace MidaRo.DelusReach {
	[System.Serializable]
	public class IdentSysSidebar
	{
		#region Variables
		/// <summary>
		/// Result codes shared by GetMouseArea and MouseClick; they are negative so MouseClick can
		/// tell them apart from the non-negative mouse coordinates that GetMouseArea passes through
		/// for a bar hit.
		/// </summary>
		public const int INVALID = -1;
		public const int B_RELOC = -2;
		public const int B_RELOCACCEPT = -3;

		public static string CLASS_NAME = typeof(IdentSysSidebar).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		//Title bar
		public const string TITLE = "System Report";
		Rectangle     mBorderBox; //Sets position for this box
		SpriteFont    mTitleFont;
		SpriteFont    mItemFont;
		Color         mTitleTextColor;
		Color         mItemTextColor;

		//Intel reports
		Vector2		  mSysNameLoc;
		string        mSysName;
		/// <summary>
		/// Controls both drawing and mouse hit tests of the three spending bars; only SetBarValues
		/// turns it on.
		/// </summary>
		bool		  mShowBars;
		public enum RelocButtonType {
			COLONIZE = 0,
			RELOC,
			RELOCACCEPT
		};
		/// <summary>
		/// Chosen in PlaceRelocation and read by MouseClick to decide whether a click on the button
		/// colonizes or starts relocation.
		/// </summary>
		RelocButtonType mButtonType;

		/// <summary>
		/// A 120-pixel-high band across the full width, filled black in Draw, holding the picture,
		/// type text and max-population text.
		/// </summary>
		Rectangle	  mSysPicBox;
		Texture2D     mSysPic;
		Vector2       mSysPicLoc;
		string        mSysType;
		Vector2       mSysTypeLoc;
		string		  mPopMax;
		Vector2       mPopMaxLoc;
		/// <summary>
		/// Set by SetBarValues; it supplies the spending percentages and receives the Colonize and
		/// SetSpending calls from MouseClick.
		/// </summary>
		StarItem      mStar;
		string		  mInfoLine1;
		Vector2		  mInfoLine1Loc;
		string		  mInfoLine2;
		Vector2		  mInfoLine2Loc;
		string		  mInfoLine3;
		Vector2		  mInfoLine3Loc;
		Player		  mPlayer;
		/// <summary>
		/// Rebuilt on every layout pass by PlaceRelocation, or set to null when the player does not
		/// own the current system; a null button hides the two reloc lines in Draw and is never
		/// reported by GetMouseArea.
		/// </summary>
		MyButton      mRelocButton;
		string		  mRelocLine1;
		Vector2		  mRelocLine1Loc;
		string		  mRelocLine2;
		Vector2		  mRelocLine2Loc;

		//Sliders for spending
		string mSpendTitle;
		Vector2       mSpendTitleLoc;
		string        mSpendGrow;
		Vector2       mSpendGrowLoc;
		string        mSpendShip;
		Vector2       mSpendShipLoc;
		string        mSpendTech;
		Vector2       mSpendTechLoc;
		/// <summary>
		/// Recreated by PlaceSpending on each layout pass, so bar positions and values always come
		/// from the latest star.
		/// </summary>
		MyPercentBar  mGrowBar;
		MyPercentBar  mShipBar;
		MyPercentBar  mTechBar;
		public Rectangle BorderBox {
			get { return mBorderBox; }
			set { mBorderBox = value; }
		}
		/// <summary>
		/// Fonts are excluded from XML, so an instance read back from XML has null fonts until they
		/// are assigned again.
		/// </summary>
		[XmlIgnore]
		public SpriteFont TitleFont {
			get { return mTitleFont; }
			set { mTitleFont = value; }
		}
		[XmlIgnore]
		public SpriteFont ItemFont {
			get { return mItemFont; }
			set { mItemFont = value; }
		}
		public Color TitleTextColor {
			get { return mTitleTextColor; }
			set { mTitleTextColor = value; }
		}
		public Color ItemTextColor {
			get { return mItemTextColor; }
			set { mItemTextColor = value; }
		}
		#endregion


		#region Creation Methods
		/// <summary>
		/// Needs Utility.mTextureList to be available, because Reset builds the placeholder bars
		/// from it; XmlSerializer also uses this constructor.
		/// </summary>
		public IdentSysSidebar() {
			Reset();
		}
		/// <summary>
		/// Reset runs first so every string has a value before PlacePieces measures it; the button
		/// passed in is replaced during that layout pass.
		/// </summary>
		public IdentSysSidebar(SpriteFont aTitleFont, SpriteFont aItemFont,
			Color aTitleColor, Color aItemColor, Rectangle aBorderBox, 
			Player aPlayer, MyButton aRelocButton, bool aRelocMode)
		{
			Reset();
			mTitleFont = aTitleFont;
			mItemFont = aItemFont;
			mTitleTextColor = aTitleColor;
			mItemTextColor = aItemColor;

			mBorderBox = aBorderBox;
			mPlayer = aPlayer;
			mRelocButton = aRelocButton;

			PlacePieces(aRelocMode);
		}
		/// <summary>
		/// Must run after the border box, fonts or any text change, since every position is
		/// computed once here and Draw only reads them; mTitleFont and mItemFont must be non-null.
		/// </summary>
		public void PlacePieces (bool aRelocMode) {
			//
			// Find positions for everything.  Do after resizing this box
			//
			int yCurrent = mBorderBox.Y + 5;    //Grow Y-location as we move along
			int x;

			// Centering: with mBorderBox.X 10, Width 300 and a name 100 pixels wide, x is 10 +
			// (300 - 100) / 2 = 110.
			x = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mSysName).X) / 2);
			mSysNameLoc = new Vector2(x, yCurrent);
			yCurrent += 40;

			x = mBorderBox.X;
			mSysPicBox = new Rectangle(x, yCurrent, mBorderBox.Width, 120);
			// Centers the picture vertically in the 120-pixel band; a 64-pixel-high picture lands
			// at band top + 28, while without a picture a height of 10 is used for the spot.
			if (mSysPic == null) {
				yCurrent = mSysPicBox.Y + (mSysPicBox.Height - 10) / 2;
			} else {
				yCurrent = mSysPicBox.Y + (mSysPicBox.Height - mSysPic.Height) / 2;
			}
			x = mSysPicBox.X;
			mSysPicLoc = new Vector2(x, yCurrent);
			yCurrent = mSysPicBox.Y + 10;
			// The type text sits in the top right corner, 10 pixels in, when there is a picture,
			// and at the top left otherwise.
			if (mSysPic == null) {
				x = mSysPicBox.X + 10;
			} else {
				x = mSysPicBox.X + mSysPicBox.Width - (int)mItemFont.MeasureString(mSysType).X - 10;
			}
			mSysTypeLoc = new Vector2(x, yCurrent);
			// Anchors the max-population text to the bottom right corner of the band with a
			// 10-pixel margin, using its measured height and width.
			yCurrent = mSysPicBox.Y + mSysPicBox.Height - (int)mItemFont.MeasureString (mPopMax).Y - 10;
			x = mSysPicBox.X + (mSysPicBox.Width - (int)mItemFont.MeasureString (mPopMax).X) - 10;
			mPopMaxLoc = new Vector2 (x, yCurrent);

			// The band starts 45 pixels below the box top and is 120 high, so the first info line
			// starts 30 pixels below it; the info lines are centered with the title font and
			// spaced 30 apart.
			yCurrent = mBorderBox.Y + mSysPicBox.Height + 75;
			x = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mInfoLine1).X) / 2);
			mInfoLine1Loc = new Vector2(x, yCurrent);
			yCurrent += 30;
			x = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mInfoLine2).X) / 2);
			mInfoLine2Loc = new Vector2(x, yCurrent);
			yCurrent += 30;
			x = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mInfoLine3).X) / 2);
			mInfoLine3Loc = new Vector2(x, yCurrent);

			// Spending and relocation positions are computed even when the bars or button will not
			// be drawn, and each advances yCurrent for whatever comes after it.
			yCurrent += 50;
			PlaceSpending(ref yCurrent);
			
			PlaceRelocation(ref yCurrent, aRelocMode);
		}
		/// <summary>
		/// Places the spending title and three label-and-bar rows 30 pixels apart, labels at 10 and
		/// bars at 120 pixels from the left edge, then leaves a 60-pixel gap for the relocation
		/// section.
		/// </summary>
		private void PlaceSpending (ref int yCurrent) {
			int x;

			x = mBorderBox.X + (int)((mBorderBox.Width - mItemFont.MeasureString(mSpendTitle).X) / 2);
			mSpendTitleLoc = new Vector2(x, yCurrent);

			yCurrent += 40;
			Texture2D cBlackTx = Utility.mTextureList.GetTexture2D("black");
			Texture2D cRedTx = Utility.mTextureList.GetTexture2D("red");
			Texture2D cGrayTx = Utility.mTextureList.GetTexture2D("dkgray");
			int cGrow;
			int cShip;
			int cTech;
			x = mBorderBox.X + 10;
			mSpendGrowLoc = new Vector2(x, yCurrent);
			// Without a star the bars show 30, 40 and 30, which add up to 100.
			cGrow = 30;
			if (mStar != null) cGrow = mStar.GrowPercentValue;
			// Each bar is 90 by 16 and sits 3 pixels below its label's y so the two line up.
			mGrowBar = new MyPercentBar(new Rectangle(mBorderBox.X + 120, yCurrent + 3, 90, 16),
				cGrow, cGrayTx, cRedTx, cBlackTx, cGrayTx, 10, 2);

			yCurrent += 30;
			x = mBorderBox.X + 10;
			mSpendShipLoc = new Vector2(x, yCurrent);
			cShip = 40;
			if (mStar != null) cShip = mStar.ShipPercentValue;
			mShipBar = new MyPercentBar(new Rectangle(mBorderBox.X + 120, yCurrent + 3, 90, 16),
				cShip, cGrayTx, cRedTx, cBlackTx, cGrayTx, 10, 2);

			yCurrent += 30;
			x = mBorderBox.X + 10;
			mSpendTechLoc = new Vector2(x, yCurrent);
			cTech = 30;
			if (mStar != null) cTech = mStar.TechPercentValue;
			mTechBar = new MyPercentBar(new Rectangle(mBorderBox.X + 120, yCurrent + 3, 90, 16),
				cTech, cGrayTx, cRedTx, cBlackTx, cGrayTx, 10, 2);

			yCurrent += 60;
		}

		/// <summary>
		/// Shows a button only when the player owns the system at the star list's current index;
		/// the button's label and action depend on the population, colonizing state and relocation
		/// mode.
		/// </summary>
		private void PlaceRelocation(ref int yCurrent, bool aRelocMode) {
			//Buttons to hangar at system, or to move self-controlled ships between systems
			int         x, y;
			Vector2     cSize;
			StarItem    cSSys = null;

			//Ugly hack get current star index if it makes sense
			if (Utility.mStList != null && Utility.mStList.CurIdxValue >= 0) {
				// The system comes from the global star list's current index rather than from
				// mStar, and a negative index leaves no system.
				cSSys = Utility.mStList.GetItem(Utility.mStList.CurIdxValue);
			}

			// Any missing player or system, or a system owned by another side, takes the else
			// branch and removes the button and its message lines.
			if (mPlayer != null && cSSys != null && mPlayer.Side == cSSys.Owner) {
				SpriteFont aFont = Utility.mFontList.GetFont("Arial14Bold");
				bool cTargetColonizable = cSSys.IsColonizable(mPlayer.Side);

				//Find out what buttons to show
				if ((cSSys.Pop < 1) || cSSys.IsColonizing) {
					// An empty or colonizing system always gets the colonize button, even in
					// relocation mode; relocation mode only picks between the two relocate labels
					// for populated systems.
					mButtonType = RelocButtonType.COLONIZE;
				} else if (aRelocMode) {
					mButtonType = RelocButtonType.RELOCACCEPT;
				} else {
					mButtonType = RelocButtonType.RELOC;
				}

				switch (mButtonType) {
				case RelocButtonType.COLONIZE:
					{
						string cText = "Colonize";
						if (cSSys.IsColonizing) { cText = "Landing"; }
						cSize = aFont.MeasureString(cText);
						x = mBorderBox.X + (int)((mBorderBox.Width - cSize.X) / 2);

						mRelocButton = new MyButton(new Vector2(x, yCurrent),
							Utility.mTextureList.GetTexture2D("black"),
							Utility.mTextureList.GetTexture2D("red"),
							Utility.mTextureList.GetTexture2D("ltgray"),
							aFont, Color.Black, Color.Green, cText);
						// The button still shows but cannot be used when the system cannot be
						// colonized by the player's side.
						mRelocButton.IsDisabled = !cTargetColonizable;
						// Each button variant moves the layout down by its label height plus 25
						// pixels, so the message lines fall below it.
						yCurrent = yCurrent + (int)cSize.Y + 25;
						break; 
					}
				case RelocButtonType.RELOCACCEPT:
					{
						cSize = aFont.MeasureString("Accept Relocate");
						x = mBorderBox.X + (int)((mBorderBox.Width - cSize.X) / 2);
						mRelocButton = new MyButton(new Vector2(x, yCurrent),
							Utility.mTextureList.GetTexture2D("black"),
							Utility.mTextureList.GetTexture2D("red"),
							Utility.mTextureList.GetTexture2D("ltgray"),
							aFont, Color.Black, Color.Green, "Accept Relocate");
						yCurrent = yCurrent + (int)cSize.Y + 25;
						break;
					}
				case RelocButtonType.RELOC:
				default:
					{
						cSize = aFont.MeasureString("Relocate Ships");
						x = mBorderBox.X + (int)((mBorderBox.Width - cSize.X) / 2);
						mRelocButton = new MyButton(new Vector2(x, yCurrent),
							Utility.mTextureList.GetTexture2D("black"),
							Utility.mTextureList.GetTexture2D("white"),
							Utility.mTextureList.GetTexture2D("ltgray"),
							aFont, Color.Black, Color.Green, "Relocate Ships");
						yCurrent = yCurrent + (int)cSize.Y + 25;
						break;
					}
				}

				// The two message lines are centered with the item font and placed 35 pixels apart
				// under the button.
				y = yCurrent;
				x = mBorderBox.X + (int)((mBorderBox.Width - mItemFont.MeasureString(mRelocLine1).X) / 2);
				mRelocLine1Loc = new Vector2(x, y);
				yCurrent = yCurrent + 35;

				y = yCurrent;
				x = mBorderBox.X + (int)((mBorderBox.Width - mItemFont.MeasureString(mRelocLine2).X) / 2);
				mRelocLine2Loc = new Vector2(x, y);
				yCurrent = yCurrent + 35;
			} else {
				// Clearing the lines here keeps Draw and GetMouseArea from showing or reporting a
				// button for a system the player does not own.
				mRelocButton = null;
				mRelocLine1 = "";
				mRelocLine1Loc = Vector2.Zero;
				mRelocLine2 = "";
				mRelocLine2Loc = Vector2.Zero;
			}
		}
		/// <summary>
		/// Picks the two message lines in a fixed order: no source star, then an unpopulated source
		/// (blank while colonizing, otherwise the colonize hint), then no target, then a target
		/// compared by StarName with the source.
		/// </summary>
		public void SetRelocSysMsg(StarItem aFromStar, StarItem aToStar, bool aDoPlace, bool aRelocMode) {
			if (aFromStar == null) {
				SetRelocLines("Relocation off (null)", "", aDoPlace, aRelocMode);
				return;
			}

			// Population is checked before the target, so an empty system never shows relocation
			// text even when it has a RelocTo value.
			if (aFromStar.Pop < 1) {
				if (aFromStar.IsColonizing) {
					SetRelocLines("", "", aDoPlace, aRelocMode);
					return;
				} else {
					SetRelocLines("Colonize requires at",
						"least 10 ships.", aDoPlace, aRelocMode);
					return;
				}
			}

			if (aToStar == null) {
				SetRelocLines("Relocation off. Click Relocate", "to issue automove orders.", aDoPlace, aRelocMode);
				return;
			}

			// Stars are matched by StarName only, so two different stars with the same name take
			// the self branch.
			if (aFromStar.StarName != aToStar.StarName) {
				SetRelocLines("Relocating all ships to ", aToStar.StarName + " each turn.", aDoPlace, aRelocMode);
			} else {
				SetRelocLines("Relocating all ships to ", "self (err) each turn.", aDoPlace, aRelocMode);
			}
		}
		/// <summary>
		/// aDoPlace lets callers skip the layout pass when they will run PlacePieces themselves, as
		/// SetBarValues does.
		/// </summary>
		private void SetRelocLines(string aLine1, string aLine2, bool aDoPlace, bool aRelocMode) {
			mRelocLine1 = aLine1;
			mRelocLine2 = aLine2;
			if (aDoPlace) PlacePieces(aRelocMode);
		}
		#endregion


		#region Object Methods
		/// <summary>
		/// Does not call Reset; every field comes from Set, so the copy shares fonts, player, star,
		/// picture, button and bars with the source.
		/// </summary>
		public IdentSysSidebar(IdentSysSidebar aBar) {
			Set(aBar);
		}
		/// <summary>
		/// Gives every string a value so MeasureString in PlacePieces has text to measure; the
		/// placeholder positions are overwritten by the next layout pass.
		/// </summary>
		public void Reset() {
			//Title bar
			mTitleFont = null;
			mItemFont  = null;
			mTitleTextColor = Color.Black;
			mItemTextColor  = Color.Black;
			// Default box of 300 by 50 at (10, 10) until a constructor or the BorderBox property
			// sets the real area.
			mBorderBox = new Rectangle(10, 10, 300, 50);
			mButtonType = RelocButtonType.RELOC;

			mSysName = "none";
			mSysNameLoc = new Vector2(40, 40);
			mPlayer = null;
			mStar = null;
			mShowBars = false;

			mSysPic = null;
			mSysPicBox = new Rectangle(10, 10, 10, 10);
			mSysPicLoc = new Vector2(10, 10);
			mSysType = "Unknown";
			mSysTypeLoc = new Vector2(10, 10);
			mPopMax = "Unknown";
			mPopMaxLoc = new Vector2(10, 10);
			mInfoLine1 = "Unknown";
			mInfoLine1Loc = new Vector2(10, 10);
			mInfoLine2 = "Unknown";
			mInfoLine2Loc = new Vector2(10, 10);
			mInfoLine3 = "Unknown";
			mInfoLine3Loc = new Vector2(10, 10);

			mSpendTitle = "Spending";
			mSpendTitleLoc = new Vector2(10, 10);
			mSpendGrow = "Grow";
			mSpendGrowLoc = new Vector2(10, 10);
			mSpendShip = "Ships";
			mSpendShipLoc = new Vector2(10, 10);
			mSpendTech = "Tech";
			mSpendTechLoc = new Vector2(10, 10);

			mRelocButton = null;
			mRelocLine1 = "";
			mRelocLine1Loc = Vector2.Zero;
			mRelocLine2 = "";
			mRelocLine2Loc = Vector2.Zero;

			//Create the growth, ship, and tech spending bars
			Texture2D cBlackTx = Utility.mTextureList.GetTexture2D("black");
			Texture2D cRedTx = Utility.mTextureList.GetTexture2D("red");
			Texture2D cGreyTx = Utility.mTextureList.GetTexture2D("ltgray");
			// Placeholder bars at 80 percent; PlaceSpending replaces them with bars sized and
			// filled from the star.
			mGrowBar = new MyPercentBar(new Rectangle(10, 10, 70, 16), 80,
											cGreyTx, cRedTx, cBlackTx, cGreyTx, 10, 2);
			mShipBar = new MyPercentBar(new Rectangle(10, 10, 70, 16), 80,
											cGreyTx, cRedTx, cBlackTx, cGreyTx, 10, 2);
			mTechBar = new MyPercentBar(new Rectangle(10, 10, 70, 16), 80,
											cGreyTx, cRedTx, cBlackTx, cGreyTx, 10, 2);
		}

		/// <summary>
		/// Copies references, so fonts, player, star, picture, button and spending bars are shared
		/// with the source.
		/// </summary>
		public void Set(IdentSysSidebar from) {
			mTitleFont = from.mTitleFont;			
			mItemFont  = from.mItemFont;
			mTitleTextColor = from.mTitleTextColor;
			mItemTextColor  = from.mItemTextColor;
			mBorderBox = from.mBorderBox;

			mSysName = from.mSysName;
			mSysNameLoc = from.mSysNameLoc;
			mPlayer = from.mPlayer;
			mStar = from.mStar;
			mShowBars = from.mShowBars;
			mButtonType = from.mButtonType;

			mSysPic = from.mSysPic;
			mSysPicLoc = from.mSysPicLoc;
			mSysPicBox = from.mSysPicBox;
			mSysType = from.mSysType;
			mSysTypeLoc = from.mSysTypeLoc;
			mPopMax = from.mPopMax;
			mPopMaxLoc = from.mPopMaxLoc;
			mInfoLine1 = from.mInfoLine1;
			mInfoLine1Loc = from.mInfoLine1Loc;
			mInfoLine2 = from.mInfoLine2;
			mInfoLine2Loc = from.mInfoLine2Loc;
			mInfoLine3 = from.mInfoLine3;
			mInfoLine3Loc = from.mInfoLine3Loc;

			mRelocButton = from.mRelocButton;
			mRelocLine1 = from.mRelocLine1;
			mRelocLine1Loc = from.mRelocLine1Loc;
			mRelocLine2 = from.mRelocLine2;
			mRelocLine2Loc = from.mRelocLine2Loc;

			mSpendTitle = from.mSpendTitle;
			mSpendTitleLoc = from.mSpendTitleLoc;
			mSpendGrow = from.mSpendGrow;
			mSpendGrowLoc = from.mSpendGrowLoc;
			mSpendShip = from.mSpendShip;
			mSpendShipLoc = from.mSpendShipLoc;
			mSpendTech = from.mSpendTech;
			mSpendTechLoc = from.mSpendTechLoc;
			mGrowBar = from.mGrowBar;
			mShipBar = from.mShipBar;
			mTechBar = from.mTechBar;
		}

		/// <summary>
		/// Reports fonts only as set or null and adds the player name, or "(null)" when there is no
		/// player; the result ends with a CR LF pair.
		/// </summary>
		public override string ToString() {
			string cS1 = "(null)";
			if (mTitleFont != null) cS1="(set)";
			string cS2 = "(null)";
			if (mItemFont != null) cS2="(set)";
			string cS3 = "(null)";
			if (mPlayer != null) cS3 = mPlayer.Name;
			string cRet = "IdentSysSidebar: TFont=" + cS1 + ", IFont=" + cS2 + ", TextColor=" + mTitleTextColor +
				", BorderBox=" + mBorderBox + ", PlayerName=" + cS3 + "\r\n";
			return cRet;			
		}
		/// <summary>
		/// Multi-line log dump of the same fields as ToString, bracketed by header and end lines at
		/// the given level.
		/// </summary>
		public void Logit(string indent, string hdr, LogLevel lvl) {
			string cS1 = "(null)";
			if (mTitleFont != null) cS1="(set)";
			string cS2 = "(null)";
			if (mItemFont != null) cS2="(set)";
			string cS3 = "(null)";
			if (mPlayer != null) cS3 = mPlayer.Name;
			logger.Log(lvl, indent + hdr + " IdentSysSidebar:");
			logger.Log(lvl, indent + "  BorderBox=" + mBorderBox + ", TFont=" + cS1 + ", IFont=" + cS2 + ", TextColor=" + mTitleTextColor);
			logger.Log(lvl, indent + "  PlayerName=" + cS3);
			logger.Log(lvl, indent + "End of IdentSysSidebar");
		}
		/// <summary>
		/// Single-line variant of Logit without the player name.
		/// </summary>
		public void LogitL(string indent, string hdr, LogLevel lvl) {
			string cS1 = "(null)";
			if (mTitleFont != null) cS1="(set)";
			string cS2 = "(null)";
			if (mItemFont != null) cS2="(set)";
			logger.Log(lvl, indent + hdr + " IdentSysSidebar: BorderBox=" + mBorderBox + ", TFont=" + cS1 + ", IFont=" + cS2 + ", TextColor=" + mTitleTextColor);
		}
		#endregion


		#region XML Serialization
		/// <summary>
		/// XmlSerializer writes only public read/write members that are not marked XmlIgnore, which
		/// here are BorderBox and the two colors; any failure is logged and rethrown wrapped in a
		/// new exception.
		/// </summary>
		public string ToXML()
		{
			try {
				MemoryStream cMemStr = new MemoryStream();
				XmlSerializer cSer = new XmlSerializer(typeof(IdentSysSidebar));
				// UTF8Encoding(false) writes no byte order mark, so the returned string does not
				// begin with a BOM character.
				XmlTextWriter cTWriter = new XmlTextWriter(cMemStr, new UTF8Encoding(false));
				cTWriter.Formatting = System.Xml.Formatting.Indented;
				cTWriter.Indentation = 2;
				
				cSer.Serialize(cTWriter, this);
				
				// BaseStream is the same MemoryStream passed to the writer, so ToArray returns the
				// serialized bytes.
				cMemStr = (MemoryStream)cTWriter.BaseStream;
				string cOut = IdentSysSidebar.UTF8ByteArrayToString(cMemStr.ToArray());
				return cOut;
			} catch (System.Exception cExc) {
				logger.Error("IdentSysSidebar.ToXML: Exception '" + cExc + "'");
				throw new System.Exception("IdentSysSidebar_ToXML", cExc);
			}
		}
		/// <summary>
		/// Decodes the serialized bytes back into a string for ToXML.
		/// </summary>
		static string UTF8ByteArrayToString(byte[] characters) {
			UTF8Encoding encoding = new UTF8Encoding();
			string cRet = encoding.GetString(characters);
			return cRet;
		}

		/// <summary>
		/// Does not change this instance; it returns a new one, or null for null or empty input,
		/// and callers copy it in with Set.
		/// </summary>
		public IdentSysSidebar FromXML(string xml) {
			IdentSysSidebar cRet = null;
			if (xml != null && xml.Length > 0) {
				try {
					XmlSerializer cSer = new XmlSerializer(typeof(IdentSysSidebar));
					XmlReaderSettings cSettings = new XmlReaderSettings();
					// Document type definitions are rejected and, with no resolver, no external
					// resources are fetched while reading.
					cSettings.DtdProcessing = DtdProcessing.Prohibit;
					cSettings.XmlResolver = null;
					cRet = (IdentSysSidebar)cSer.Deserialize(XmlReader.Create(new StringReader(xml), cSettings));
				} catch (System.Exception cExc) {
					logger.Error("IdentSysSidebar.FromXML: Got exception '" + cExc + "'");
					throw new System.Exception("IdentSysSidebar_FromXML", cExc);
				}
			}
			return cRet;
		}

		/// <summary>
		/// Returns false after logging on any exception, including the wrapped one rethrown by
		/// ToXML.
		/// </summary>
		public bool WriteFile(string fileName) {
			try {
				string cNewIt = ToXML();
				StreamWriter cWrStream = new StreamWriter(fileName);
				cWrStream.Write(cNewIt);
				cWrStream.Close();
			} catch (System.Exception cExc) {
				logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + cExc + "'");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only the border box and colors come from the file; all other fields, fonts included,
		/// take Reset defaults through Set.
		/// </summary>
		public bool ReadFile(string fileName) {
			try {
				StreamReader cRdStream = new StreamReader(fileName);
				string cFromStream = cRdStream.ReadToEnd();
				cRdStream.Close();
				// An empty file makes FromXML return null, so Set throws and the catch returns
				// false.
				Set(FromXML(cFromStream));
			} catch (System.Exception cExc) {
				logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + cExc + "'");
				return false;
			}
			return true;
		}
		#endregion


		#region Interface Methods
		/// <summary>
		/// The button is tested before the bars, and bars count only while mShowBars is true.
		/// </summary>
		public void GetMouseArea(MouseState aMouseState, out int newX, out int newY) {
			//Sets to B_RELOC etc or -1 if not in a box
			if ((mRelocButton != null) && mRelocButton.LocInButton(aMouseState.X, aMouseState.Y))
			{
				// B_RELOC in newX marks the button; newY is unused for it.
				newX = B_RELOC;
				newY = INVALID;
			}
			else if (mShowBars && mGrowBar.LocInPercentBox(aMouseState.X, aMouseState.Y))
			{
				// For a bar hit the raw mouse coordinates are returned so MouseClick can run its
				// own hit tests on the bars.
				newX = aMouseState.X;
				newY = aMouseState.Y;
			}
			else if (mShowBars && mShipBar.LocInPercentBox(aMouseState.X, aMouseState.Y))
			{
				newX = aMouseState.X;
				newY = aMouseState.Y;
			}
			else if (mShowBars && mTechBar.LocInPercentBox(aMouseState.X, aMouseState.Y))
			{
				newX = aMouseState.X;
				newY = aMouseState.Y;
			}
			else
			{
				//Not in buttons
				newX = INVALID;
				newY = INVALID;
			}
		}

		/// <summary>
		/// Both branches forward the same call to the button; the first assumes that a B_RELOC code
		/// means the button exists, as GetMouseArea only reports it then.
		/// </summary>
		public void ClearExisting(int aCurrentX, int aCurrentY) {
			if (aCurrentX == B_RELOC) {
				mRelocButton.ClearExisting(aCurrentX, 0);
			} else if (mRelocButton != null) {
				mRelocButton.ClearExisting(aCurrentX, 0);
			}
			Utility.mMainScreen.SetHelpLine1("");
		}

		/// <summary>
		/// Only the button has hover help and hover state; bar positions are ignored here.
		/// </summary>
		public void NewMouseLoc(int aCurrentX, int aCurrentY) {
			if (aCurrentX == B_RELOC)
			{
				Utility.mMainScreen.SetHelpLine1("Relocate ships to another system at start of turn.");
				mRelocButton.NewMouseLoc(aCurrentX);
			}	
		}

		/// <summary>
		/// Returns B_RELOC or B_RELOCACCEPT when relocation starts, and INVALID for colonizing, bar
		/// clicks and anything else.
		/// </summary>
		public int MouseClick(int aCurrentX, int aCurrentY, bool aRelocMode) {
            char cWhich;
			int yGrow;
			int yShip;
			int yTech;

			//Clicked on button
			Utility.mMainScreen.SetHelpLine1("");
			Utility.mMainScreen.SetHelpLine2("");

			// Both help lines are cleared before any action, so each click starts with an empty
			// help area.
			if (aCurrentX == B_RELOC) {
				//Clicked relocate button
				switch (mButtonType) {
				// Colonizes mStar for its current owner, rebuilds the main screen's fleet display
				// list and lays the panel out again, since the population and button type may have
				// changed.
				case RelocButtonType.COLONIZE:
					mStar.Colonize(mStar.Owner, Utility.mClassList);
					Utility.mMainScreen.CreateDisplayList(Utility.mFleetList);
					PlacePieces (aRelocMode);
					return INVALID;
				default: //RELOC or RELOCACCEPT
					logger.Info(CLASS_NAME + ".MouseClick: Relocate button clicked, RelocMode=" + aRelocMode);
					mRelocLine1 = "Click system in jump range";
					mRelocLine2 = "to move ships to each turn.";
					break;
				}
				// In relocation mode the prompt lines change but no layout pass runs before
				// returning B_RELOCACCEPT; otherwise the layout is redone and B_RELOC is returned.
				if (aRelocMode) {
					return B_RELOCACCEPT;
				} else {
					PlacePieces(aRelocMode);
					return B_RELOC;
				}
			} else if (aCurrentX >= 0 && aCurrentY >= 0) {
				//Clicked in bar
				cWhich = '?';
				// Only the first bar whose box holds the point takes the click, and the letter
				// records which one it was.
				if (mGrowBar.LocInPercentBox(aCurrentX, aCurrentY)) {
					cWhich = 'g';
					mGrowBar.HandleMouseClick(aCurrentX, aCurrentY);
				} else if (mShipBar.LocInPercentBox(aCurrentX, aCurrentY)) {
					cWhich = 's';
					mShipBar.HandleMouseClick(aCurrentX, aCurrentY);
				} else if (mTechBar.LocInPercentBox(aCurrentX, aCurrentY)) {
					cWhich = 't';
					mTechBar.HandleMouseClick(aCurrentX, aCurrentY);
				}

				// After a hit all three values are read, balanced together by
				// Utility.AdjustTo100Percent with the clicked bar's letter, stored on mStar and
				// written back into the bars so display and star agree; mStar must be non-null,
				// which holds whenever the bars are shown.
				if (cWhich != '?') {
					yGrow = mGrowBar.PercentUsed;
					yShip = mShipBar.PercentUsed;
					yTech = mTechBar.PercentUsed;
					Utility.AdjustTo100Percent(cWhich, ref yGrow, ref yShip, ref yTech);
					mStar.SetSpending(yGrow, yShip, yTech);
					mGrowBar.Set(yGrow);
					mShipBar.Set(yShip);
					mTechBar.Set(yTech);
				}
				return INVALID;
			}

			//Stay on this screen
			return INVALID;
		}

		/// <summary>
		/// Both fonts are drawn without null checks, so a font-setting constructor must come first.
		/// A null mSysPic is left out.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
			aSpriteBatch.DrawString(mTitleFont, mSysName, mSysNameLoc, mTitleTextColor);
	
			// The black band is drawn before the picture and the white type and population text,
			// so both appear on a black background.
			aSpriteBatch.Draw(Utility.mTextureList.GetTexture2D("black"), mSysPicBox, Color.White);
			if (mSysPic != null)
				aSpriteBatch.Draw(mSysPic, mSysPicLoc, Color.White);
			aSpriteBatch.DrawString(mItemFont, mSysType, mSysTypeLoc, Color.White);
			aSpriteBatch.DrawString(mItemFont, mPopMax, mPopMaxLoc, Color.White);
			aSpriteBatch.DrawString(mTitleFont, mInfoLine1, mInfoLine1Loc, mTitleTextColor);
			aSpriteBatch.DrawString(mTitleFont, mInfoLine2, mInfoLine2Loc, mTitleTextColor);
			aSpriteBatch.DrawString(mTitleFont, mInfoLine3, mInfoLine3Loc, mTitleTextColor);
			if (mRelocButton!=null) {
				mRelocButton.Draw(gameTime, aSpriteBatch);
				aSpriteBatch.DrawString(mItemFont, mRelocLine1, mRelocLine1Loc, Color.Black);
				aSpriteBatch.DrawString(mItemFont, mRelocLine2, mRelocLine2Loc, Color.Black);
			}

			if (mShowBars) {
				aSpriteBatch.DrawString(mItemFont, mSpendTitle, mSpendTitleLoc, Color.Blue);
				aSpriteBatch.DrawString(mItemFont, mSpendGrow, mSpendGrowLoc, Color.Black);
				mGrowBar.Draw(gameTime, aSpriteBatch);
				aSpriteBatch.DrawString(mItemFont, mSpendShip, mSpendShipLoc, Color.Black);
				mShipBar.Draw(gameTime, aSpriteBatch);
				aSpriteBatch.DrawString(mItemFont, mSpendTech, mSpendTechLoc, Color.Black);
				mTechBar.Draw(gameTime, aSpriteBatch);
			}
		}
		/// <summary>
		/// aItem must be non-null, since its sprite is fetched before any check; the method
		/// finishes with a full layout pass.
		/// </summary>
		public void SetBarValues(StarItem aItem, Player aPlayer, bool aRelocMode) {
			//Set values for spending bars and system info
			GmSprite cSSprite = aItem.GetSprite(aPlayer);
			// A null sprite is logged and leaves the report without a picture.
			if (cSSprite==null)
				logger.Error(CLASS_NAME + ".SetBarValues: sprite is null, no picture shown");
			mStar = aItem;
			mSysName = aItem.StarName;		
			mSysPic = null;
			// The sprite's texture is copied in full rather than referenced.
			if (cSSprite != null)
				mSysPic = MyGraphics.CopyTexture2D(cSSprite.Tx, 
					new Rectangle (0, 0, cSSprite.Tx.Width, cSSprite.Tx.Height), 2);
			mPlayer = aPlayer;

			//Proper color has to be set externally
			if (aItem.Owner == Player.SideColor.INVALID || !aItem.IsExploredBy(mPlayer)) { 
				// Unowned or unexplored systems get a black title; otherwise the owner's side
				// color is used.
				mTitleTextColor = Color.Black;
			} else {
				mTitleTextColor = Player.SideToColor(aItem.Owner, false);
			}

			//Show are turned on in certain circumstances
			if (mPlayer != null && mStar != null && mStar.Pop > 0 &&
				Utility.CurScenarioComplexity() == ScenParam.ComplexityLevel.Advanced) {
				// Bars show only for a populated system in an Advanced-complexity scenario, and
				// then only for the owner of a system that is not colonizing, or in debug view.
				if ((mPlayer.Side == mStar.Owner && !mStar.IsColonizing) || Utility.mDebugView) {
					mShowBars = true;
				} else {
					mShowBars = false;
				}
			} else {
				mShowBars = false;
			}

			if (aItem.IsExploredBy(mPlayer) || Utility.mDebugView) {
				// Type, max population and info lines appear only for explored systems or in debug
				// view; otherwise everything is blanked and the type shows "Unknown".
				mSysType = aItem.PlanetTypeValue.ToString();
				mPopMax = "POP " + aItem.GetMaxPop() + " MAX";
				if (aItem.Owner == Player.SideColor.INVALID) {
					mInfoLine1 = "Independent System";
					mInfoLine2 = "POP " + aItem.Pop;
					mInfoLine3 = "";
				} else {
					//Line one special case
					Player ownPlayer = Utility.mAllList.GetPlayerFromSide(aItem.Owner);
					// An owner side with no matching player falls back to "Unknown Colony"; a
					// known owner gets "Colony" when populated and "System" when empty.
					if (ownPlayer != null) {
						if (aItem.Pop > 0) {
							mInfoLine1 = ownPlayer.Name + " Colony";
						} else {
							mInfoLine1 = ownPlayer.Name + " System";
						}
					}
					else {
						mInfoLine1 = "Unknown Colony";					
					}

					//Line two special cases
					if (aItem.Pop > 0) {
						mInfoLine2 = "POP " + aItem.Pop;
					} else {
						mInfoLine2 = "";
					}

					mInfoLine3 = "";

					//Relocate
					if (mPlayer != null && mPlayer.Side == aItem.Owner) {
						// aDoPlace is false here because PlacePieces runs once at the end of this
						// method.
						SetRelocSysMsg(aItem, aItem.RelocTo, false, aRelocMode);
					}
				}
			} else {
				// Unexplored systems also lose their relocation text, so nothing about them leaks
				// into the report.
				mInfoLine1 = "";
				mInfoLine2 = "";
				mInfoLine3 = "";
				mRelocLine1 = "";
				mRelocLine2 = "";
				mSysType = "Unknown";
				mPopMax = "";
			}

			// Lays everything out again, since the name, picture and every text line may have
			// changed width or presence.
			PlacePieces(aRelocMode);
		}
		#endregion
	}
}
