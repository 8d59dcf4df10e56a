/*
 * Tests drive the map screen through a shared GameFixture. Each test starts a game at the orders
 * phase, then clicks or moves the pointer at screen points worked out from star and fleet
 * positions. It then reads private fields of the main screen and its sidebars through mFix.Field
 * to check what they show. Star points come from Utility.MapToScreenPos and fleet points from the
 * drawn fleet list, so both follow the current map scroll. All game state lives in Utility
 * statics, so the tests share one "game" collection, which xUnit runs one after another, and every
 * test begins with StartAtOrders.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.ScXnaLib;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// The map screen and its sidebars, driven by clicks and pointer moves the way Game1 hands them on.
    /// </summary>
    [Collection("game")]
    public class MapTests {
        /// <summary>
        /// Fixture that xUnit passes through the constructor; it owns the running game and the
        /// click, move and field-reading helpers the tests use.
        /// </summary>
        private readonly GameFixture mFix;

        public MapTests(GameFixture aFix) {
            mFix = aFix;
        }

        /// <summary>End Turn, then frames until the human's orders of the next round, each message screen closed by OK.</summary>
        private void PlayTurn() {
            // The round is taken before End Turn because the screen is already MAIN and ORDERS at
            // this point; only the round + 1 check makes the loop wait for the next round.
            int round = Utility.mWorkingValues.CurrentRound;
            mFix.ClickMenu(4, -1);
            // The test fails if the predicate is still false when the frame budget runs out.
            Assert.True(mFix.RunUntil(() => {
                // Message screens between phases stop the game advancing, so each one is closed
                // with its start button and the loop carries on.
                if (Utility.mCurrentScreen == Utility.GameScreen.MESSAGE)
                    mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
                return Utility.mCurrentScreen == Utility.GameScreen.MAIN && Utility.mWorkingValues.CurrentRound == round + 1
                    && Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS;
            }, 6000));
        }

        /// <summary>
        /// Looks a star up by the name used on the map.
        /// </summary>
        private static StarItem Star(string aName) {
            return Utility.mStList.GetName(aName);
        }

        private static Point ScreenOf(StarItem aStar) {
            // Converts through the current map scroll, so the same star gives a different point
            // after MapPos changes; fractions are truncated to whole pixels.
            Vector2 pos = Utility.MapToScreenPos(new Vector2(aStar.X, aStar.Y));
            return new Point((int)pos.X, (int)pos.Y);
        }

        private static Fleet FleetAt(StarItem aStar, Player.SideColor aSide, bool aMoving = false) {
            // aMoving picks a fleet leaving that spot instead of one in orbit there; the
            // relocation test uses true to find the fleet built at Avalon once it has set off.
            return Utility.mFleetList.FindFleetAtLoc(aStar.X, aStar.Y, aSide, aMoving);
        }

        /// <summary>
        /// The main screen's private list of fleets as drawn; its entries carry DispPos and the
        /// selection index CurIdx.
        /// </summary>
        private MainDisplayFleetList Shown() {
            return mFix.Field<MainDisplayFleetList>(Utility.mMainScreen, "mDisplayFleetList");
        }

        /// <summary>Where the map draws aFleet.</summary>
        private Point ScreenOf(Fleet aFleet) {
            // Single throws unless aFleet appears exactly once in the drawn list, so tests that
            // move or change fleets call CreateDisplayList first.
            Vector2 pos = Shown().TheList.Single(item => item.FleetValue == aFleet).DispPos;
            return new Point((int)pos.X, (int)pos.Y);
        }

        /// <summary>
        /// Reads the field afresh on each call, so the value reflects every click made before it.
        /// </summary>
        private T Main<T>(string aField) {
            return mFix.Field<T>(Utility.mMainScreen, aField);
        }

        private IdentSysSidebar SysSide() {
            return Main<IdentSysSidebar>("mIdentSysSidebar");
        }

        private MoveSidebar MoveSide() {
            return Main<MoveSidebar>("mMoveSidebar");
        }

        /// <summary>
        /// INVALID means no sidebar is open, as the asserts after deselects and cancels show.
        /// </summary>
        private MainScreen.SidebarType Sidebar() {
            return Main<MainScreen.SidebarType>("mSidebarType");
        }

        /// <summary>The point of a spending bar at aPercent of its inside.</summary>
        private Point BarAt(string aBar, int aPercent) {
            // mInner is the bar's inside rectangle. With X 100 and Width 200, 80 gives 100 + 200 *
            // 80 / 100 = 260. Multiplying before dividing keeps the integer result exact for
            // whole-percent steps.
            Rectangle area = mFix.Field<Rectangle>(mFix.Field<MyPercentBar>(SysSide(), aBar), "mInner");
            return new Point(area.X + area.Width * aPercent / 100, area.Center.Y);
        }

        /// <summary>A point of the view that lies away from every star and fleet.</summary>
        private static Point EmptyViewPoint() {
            // Five pixels in from the view's top-right corner.
            return new Point(Utility.mViewArea.Right - 5, Utility.mViewArea.Y + 5);
        }

        /// <summary>Draws with a sprite batch of the game's own device, as a frame does.</summary>
        private void DrawOnce(System.Action<SpriteBatch> aDraw) {
            // XNA requires Draw calls to come between Begin and End, so the callback is wrapped in
            // both.
            SpriteBatch batch = new SpriteBatch(mFix.Game.GraphicsDevice);
            batch.Begin();
            aDraw(batch);
            batch.End();
        }

        [Fact]
        public void MapShowsTurnStatusAndHoverHelp() {
            // In the first game the home fleet is clicked, which would open a sidebar; the second
            // StartAtOrders checks that none is carried over.
            mFix.StartAtOrders(1);
            mFix.Click(ScreenOf(FleetAt(Star("Avalon"), Player.SideColor.BLUE)));
            // A new game opens with the default sidebar, not the last game's.
            mFix.StartAtOrders(1);
            // The status line reads "Turn <round> --- <side> <phase>".
            Assert.Equal("Turn 1 --- Blue ORDERS", Main<string>("mDisplayStatus"));
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());

            StarItem avalon = Star("Avalon");
            mFix.MoveTo(ScreenOf(avalon).X, ScreenOf(avalon).Y);
            Assert.Equal("Star:Avalon (Pop " + avalon.Pop + "), Owner:Blue", Main<string>("mHelpLine1"));
            // An unexplored star shows only its name and colour.
            mFix.MoveTo(ScreenOf(Star("Korvash")).X, ScreenOf(Star("Korvash")).Y);
            Assert.Equal("Star:Korvash (YELLOW)", Main<string>("mHelpLine1"));

            Fleet home = FleetAt(avalon, Player.SideColor.BLUE);
            Point fleetPoint = ScreenOf(home);
            mFix.MoveTo(fleetPoint.X, fleetPoint.Y);
            Assert.Equal(Fleet.FSizeToString(home.FSizeValue) + " Blue fleet at Avalon (" + home.GetNumShips() + " ships), in orbit",
                Main<string>("mHelpLine2"));
            // Pointing at an empty part of the view clears both help lines.
            mFix.MoveTo(EmptyViewPoint().X, EmptyViewPoint().Y);
            Assert.Equal("", Main<string>("mHelpLine1"));
            Assert.Equal("", Main<string>("mHelpLine2"));
            // Draws a frame in this state, so it must not throw.
            mFix.Game.RunOneFrame();
        }

        [Fact]
        public void EmptyMapClickRecentresWithinTheMap() {
            mFix.StartAtOrders(1);
            // The "backbottom" texture's size is the map size the scroll is clamped to; MapPos is
            // the map point at the view's top-left corner, starting at zero.
            Texture2D map = Utility.mTextureList.GetTexture2D("backbottom");
            Point corner = new Point(Utility.mViewArea.Right - 5, Utility.mViewArea.Bottom - 5);
            Assert.Equal(Vector2.Zero, Utility.mWorkingValues.MapPos);

            // The clicked map point becomes the centre, as far as the map reaches.
            mFix.Click(corner);
            // The first click is at map point (Width - 5, Height - 5). X becomes that point minus
            // half the view width. Y would be Height - 5 - Height / 2, but it is clamped to the
            // lowest scroll, map.Height minus the view height.
            Assert.Equal(new Vector2(Utility.mViewArea.Width - 5 - Utility.mViewArea.Width / 2,
                map.Height - Utility.mViewArea.Height), Utility.mWorkingValues.MapPos);
            // The same screen point is now further right on the map, so X reaches its limit, map
            // width minus view width.
            mFix.Click(corner);
            Assert.Equal(new Vector2(map.Width - Utility.mViewArea.Width, map.Height - Utility.mViewArea.Height),
                Utility.mWorkingValues.MapPos);
            // A click near the top-left pulls Y back and clamps it at 0; X is not checked here.
            mFix.Click(Utility.mViewArea.X + 5, Utility.mViewArea.Y + 5);
            Assert.Equal(0, Utility.mWorkingValues.MapPos.Y);

            // Stars are drawn, hovered and clicked where the moved map puts them.
            StarItem avalon = Star("Avalon");
            // A second top-left click brings X back to 0 as well.
            mFix.Click(Utility.mViewArea.X + 5, Utility.mViewArea.Y + 5);
            Assert.Equal(Vector2.Zero, Utility.mWorkingValues.MapPos);
            // Clicks 300 pixels right of and above Avalon's point, moving the scroll away from the
            // origin.
            mFix.Click(ScreenOf(avalon).X + 300, ScreenOf(avalon).Y - 300);
            Point seen = ScreenOf(avalon);
            // Screen X equals view left plus the star's map X minus the scroll X, which confirms
            // that ScreenOf tracks the scrolled map.
            Assert.Equal(Utility.mViewArea.X + avalon.X - (int)Utility.mWorkingValues.MapPos.X, seen.X);
            mFix.MoveTo(seen.X, seen.Y);
            Assert.StartsWith("Star:Avalon ", Main<string>("mHelpLine1"));
            // Clicking a star at its moved position selects it and opens the system report.
            mFix.Click(seen);
            Assert.Equal(MainScreen.SidebarType.IDENT_SYS, Sidebar());
            Assert.Equal("Avalon", mFix.Field<string>(SysSide(), "mSysName"));
            mFix.Game.RunOneFrame();
        }

        [Fact]
        public void StarClickShowsSystemReport() {
            mFix.StartAtOrders(1);
            StarItem avalon = Star("Avalon");
            mFix.Click(ScreenOf(avalon));
            Assert.Equal(MainScreen.SidebarType.IDENT_SYS, Sidebar());
            Assert.Equal("Avalon", mFix.Field<string>(SysSide(), "mSysName"));
            Assert.Equal("TERRAN", mFix.Field<string>(SysSide(), "mSysType"));
            // The report gives the star's maximum population next to its current one on the info
            // lines.
            Assert.Equal("POP " + avalon.GetMaxPop() + " MAX", mFix.Field<string>(SysSide(), "mPopMax"));
            Assert.Equal("Blue Colony", mFix.Field<string>(SysSide(), "mInfoLine1"));
            Assert.Equal("POP " + avalon.Pop, mFix.Field<string>(SysSide(), "mInfoLine2"));
            Assert.NotNull(mFix.Field<Texture2D>(SysSide(), "mSysPic"));
            // Spending bars are for Advanced games only.
            Assert.False(mFix.Field<bool>(SysSide(), "mShowBars"));
            mFix.Game.RunOneFrame();

            // A star nobody of ours has explored.
            mFix.Click(ScreenOf(Star("Korvash")));
            Assert.Equal("Korvash", mFix.Field<string>(SysSide(), "mSysName"));
            Assert.Equal("Unknown", mFix.Field<string>(SysSide(), "mSysType"));
            Assert.Equal("", mFix.Field<string>(SysSide(), "mInfoLine1"));
            Assert.Null(mFix.Field<MyButton>(SysSide(), "mRelocButton"));
        }

        [Fact]
        public void DeselectingAStarHidesItsSystemReport() {
            mFix.StartAtOrders(1);
            mFix.Click(ScreenOf(Star("Avalon")));
            // The button centre is taken while the report is open and reused after the deselect,
            // to check that a click there no longer reaches the hidden button.
            Point reloc = mFix.SurfaceCenter(SysSide(), "mRelocButton");
            // Clicking the selected star again deselects it, and its report goes with it.
            mFix.Click(ScreenOf(Star("Avalon")));
            // -1 marks no selected star.
            Assert.Equal(-1, Utility.mStList.CurIdxValue);
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());
            mFix.Click(reloc);
            Assert.False(Main<bool>("mRelocMode"));
        }

        [Fact]
        public void SpendingBarClickKeepsTheSharesAt100() {
            // A game started with 2 shows spending bars, unlike the game started with 1 in the
            // previous tests.
            mFix.StartAtOrders(2);
            StarItem avalon = Star("Avalon");
            // Sets a known 20/60/20 split before the bar is clicked.
            avalon.SetSpending(20, 60, 20);
            mFix.Click(ScreenOf(avalon));
            Assert.True(mFix.Field<bool>(SysSide(), "mShowBars"));

            // Grow set to 80: the other two share the rest in their old 60:20 proportion.
            mFix.Click(BarAt("mGrowBar", 80));
            Assert.Equal(new[] { 80, 15, 5 }, new[] { avalon.GrowPercentValue, avalon.ShipPercentValue, avalon.TechPercentValue });
            Assert.Equal(15, mFix.Field<MyPercentBar>(SysSide(), "mShipBar").PercentUsed);
            // Tech set to 100 leaves nothing for the others; then ships to 50 splits the rest evenly.
            mFix.Click(BarAt("mTechBar", 100));
            Assert.Equal(new[] { 0, 0, 100 }, new[] { avalon.GrowPercentValue, avalon.ShipPercentValue, avalon.TechPercentValue });
            // The asserts show growth staying at 0 while tech takes the other 50.
            mFix.Click(BarAt("mShipBar", 50));
            Assert.Equal(new[] { 0, 50, 50 }, new[] { avalon.GrowPercentValue, avalon.ShipPercentValue, avalon.TechPercentValue });

            // No bars for a colonising star.
            avalon.IsColonizing = true;
            // The first click deselects the already selected Avalon and the second selects it
            // again, so the report is rebuilt with the new flag.
            mFix.Click(ScreenOf(avalon));
            mFix.Click(ScreenOf(avalon));
            Assert.False(mFix.Field<bool>(SysSide(), "mShowBars"));
            // With the bars hidden, a click where the grow bar was changes nothing.
            mFix.Click(BarAt("mGrowBar", 80));
            Assert.Equal(0, avalon.GrowPercentValue);
        }

        [Fact]
        public void RelocationSendsTheShipsBuiltThereEachTurn() {
            mFix.StartAtOrders(1);
            StarItem avalon = Star("Avalon");
            StarItem dunmore = Star("Dunmore");
            StarItem miran = Star("Miran");
            // Relocation keeps only while both stars have one owner.
            dunmore.ChangeOwner(Player.SideColor.BLUE, 0);
            mFix.Click(ScreenOf(avalon));
            mFix.ClickSurface(SysSide(), "mRelocButton");
            Assert.True(Main<bool>("mRelocMode"));

            // The range is 180, the distance cut to whole units.
            miran.X = avalon.X + 181;
            miran.Y = avalon.Y;
            mFix.Click(ScreenOf(miran));
            Assert.Equal("Destination system out of range.", Main<string>("mDisplayStatus"));
            Assert.Null(avalon.TempRelocTo);
            // The offset (180, 18) gives a distance of √32724 ≈ 180.9, which is cut to 180 and so
            // is in range.
            miran.Y = avalon.Y + 18;
            miran.X = avalon.X + 180;
            mFix.Click(ScreenOf(miran));
            // TempRelocTo holds the pending pick; RelocTo is set only when Accept is clicked.
            Assert.Same(miran, avalon.TempRelocTo);
            Assert.Equal("Turn 1 --- Blue ORDERS", Main<string>("mDisplayStatus"));

            // A click on the source star drops the choice; then Dunmore, and Accept.
            mFix.Click(ScreenOf(avalon));
            Assert.Null(avalon.TempRelocTo);
            Assert.False(Main<bool>("mRelocMode"));
            // The button text goes back to "Relocate Ships" once the pick is dropped, and to
            // "Accept Relocate" after a new one.
            Assert.Equal("Relocate Ships", mFix.Field<string>(mFix.Field<MyButton>(SysSide(), "mRelocButton"), "mText"));
            mFix.ClickSurface(SysSide(), "mRelocButton");
            mFix.Click(ScreenOf(dunmore));
            Assert.Equal("Accept Relocate", mFix.Field<string>(mFix.Field<MyButton>(SysSide(), "mRelocButton"), "mText"));
            mFix.ClickSurface(SysSide(), "mRelocButton");
            Assert.Same(dunmore, avalon.RelocTo);
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());

            // After the turn, the ships built at Avalon leave as a moving fleet headed for
            // Dunmore, and none stay in orbit. RelocTo stays set, so this repeats in later turns.
            PlayTurn();
            Fleet leaving = FleetAt(avalon, Player.SideColor.BLUE, true);
            Assert.Null(FleetAt(avalon, Player.SideColor.BLUE));
            Assert.Equal(new Vector2(dunmore.X, dunmore.Y), leaving.DestPos);
            Assert.Same(dunmore, avalon.RelocTo);
        }

        [Fact]
        public void ColonizeLandsTenShipsAndPopulatesTheStarNextTurn() {
            mFix.StartAtOrders(2);
            StarItem dunmore = Star("Dunmore");
            dunmore.ChangeOwner(Player.SideColor.BLUE, 0);
            Fleet fleet = FleetAt(Star("Avalon"), Player.SideColor.BLUE);
            // Places the home fleet over Dunmore, which has just been made Blue.
            fleet.SetCurrentPos(new Vector2(dunmore.X, dunmore.Y));
            // Removes Lancers until the fleet holds 4 + 5 = 9 ships in all.
            fleet.RemoveShips(fleet.GetNumShips() - 4 - 5, "Lancer", false);
            // Rebuilds the drawn fleet list so the moved fleet is found at its new position.
            Utility.mMainScreen.CreateDisplayList(Utility.mFleetList);

            // Nine ships are too few.
            mFix.Click(ScreenOf(dunmore));
            MyButton button = mFix.Field<MyButton>(SysSide(), "mRelocButton");
            Assert.Equal("Colonize", mFix.Field<string>(button, "mText"));
            Assert.True(button.IsDisabled);
            // Clicking a disabled Colonize button leaves the star uncolonised.
            mFix.Click(button.ScreenAreaValue.Center);
            Assert.False(dunmore.IsColonizing);

            // With ten they all land, and the emptied fleet leaves the map.
            fleet.AddShips(1, "Lancer");
            mFix.Click(ScreenOf(dunmore));
            mFix.Click(ScreenOf(dunmore));
            mFix.ClickSurface(SysSide(), "mRelocButton");
            Assert.True(dunmore.IsColonizing);
            // A colonising star starts with spending of 80/20/0.
            Assert.Equal(new[] { 80, 20, 0 }, new[] { dunmore.GrowPercentValue, dunmore.ShipPercentValue, dunmore.TechPercentValue });
            Assert.Null(FleetAt(dunmore, Player.SideColor.BLUE));
            // The fleet is removed from both the fleet list and the drawn list.
            Assert.DoesNotContain(Shown().TheList, item => item.FleetValue == fleet);
            Assert.Equal("Landing", mFix.Field<string>(mFix.Field<MyButton>(SysSide(), "mRelocButton"), "mText"));

            PlayTurn();
            Assert.False(dunmore.IsColonizing);
            Assert.True(dunmore.Pop >= 10);
            Assert.Equal(Player.SideColor.BLUE, dunmore.Owner);
        }

        [Fact]
        public void ForeignFleetClickShowsFleetReport() {
            mFix.StartAtOrders(1);
            Fleet red = FleetAt(Star("Korvash"), Player.SideColor.RED);
            // Out of scanner range: nothing to report.
            mFix.Click(ScreenOf(red));
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());
            Assert.Equal(-1, Shown().CurIdx);

            // Setting the flag and a destination, then rebuilding the display list, makes the
            // fleet clickable and gives it something to report.
            red.InScannerRange = true;
            red.SetDest(Star("Calyx").X, Star("Calyx").Y);
            Utility.mMainScreen.CreateDisplayList(Utility.mFleetList);
            mFix.Click(ScreenOf(red));
            Assert.Equal(MainScreen.SidebarType.IDENT_FLEET, Sidebar());
            IdentFleetSidebar side = Main<IdentFleetSidebar>("mIdentFleetSidebar");
            Assert.Equal(Fleet.FSizeToString(red.FSizeValue), mFix.Field<string>(side, "mFleetSize"));
            Assert.Equal("Red Fleet", mFix.Field<string>(side, "mFleetName"));
            Assert.Equal("Destination:", mFix.Field<string>(side, "mInfoLine1"));
            Assert.Equal("Calyx", mFix.Field<string>(side, "mInfoLine2"));
            // The ship count is not told.
            Assert.Equal("", mFix.Field<string>(side, "mInfoLine3"));
            mFix.Game.RunOneFrame();
        }

        [Fact]
        public void FleetOrderSendsTheChosenShips() {
            mFix.StartAtOrders(1);
            StarItem avalon = Star("Avalon");
            StarItem dunmore = Star("Dunmore");
            Fleet home = FleetAt(avalon, Player.SideColor.BLUE);
            // Counts of the first two squadrons, read before any change.
            int lancers = home.GetItem(0).NumShips;
            int paladins = home.GetItem(1).NumShips;

            mFix.Click(ScreenOf(home));
            Assert.Equal(MainScreen.SidebarType.MOVE, Sidebar());
            // Accept needs a destination.
            mFix.ClickSurface(MoveSide(), "mAcceptButton");
            Assert.Equal(1, Utility.mFleetList.TheList.Count(fleet => fleet.Side == Player.SideColor.BLUE));
            mFix.Click(ScreenOf(Star("Korvash")));
            Assert.Equal("Destination system out of range.", Main<string>("mDisplayStatus"));
            Assert.False(MoveSide().StarSelected);
            mFix.Click(ScreenOf(dunmore));
            Assert.True(MoveSide().StarSelected);

            // Two clicks on "Less" hold back two tenths of the first squadron, "No" all of the second.
            MainDisplaySquadronList rows = mFix.Field<MainDisplaySquadronList>(MoveSide(), "mDisplaySquadronList");
            // Each back-arrow click on the first row holds back lancers / 10 ships. With 25, the
            // step is 2 and 21 go.
            mFix.Click(mFix.SurfaceCenter(rows.GetItem(0), "mBackArrow"));
            mFix.Click(mFix.SurfaceCenter(rows.GetItem(0), "mBackArrow"));
            // mABackArrow drops the second row to zero and mForwArrow then adds one back, so one
            // ship of that squadron goes.
            mFix.Click(mFix.SurfaceCenter(rows.GetItem(1), "mABackArrow"));
            mFix.Click(mFix.SurfaceCenter(rows.GetItem(1), "mForwArrow"));
            int step = lancers / 10;
            Assert.Equal(lancers - 2 * step, home.GetItem(0).CurShips);
            Assert.Equal(1, home.GetItem(1).CurShips);
            // Accept splits the fleet: the chosen ships form a new moving fleet and the rest stay
            // in orbit at Avalon.
            mFix.ClickSurface(MoveSide(), "mAcceptButton");

            Fleet going = Utility.mFleetList.TheList.Single(fleet => fleet.Side == Player.SideColor.BLUE && fleet.IsMoving);
            Assert.Equal(new Vector2(dunmore.X, dunmore.Y), going.DestPos);
            Assert.Equal(lancers - 2 * step + 1, going.GetNumShips());
            Assert.Equal(2 * step + paladins - 1, FleetAt(avalon, Player.SideColor.BLUE).GetNumShips());
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());
            Assert.Contains(Shown().TheList, item => item.FleetValue == going);

            // Cancel drops the selection and orders nothing.
            Fleet staying = FleetAt(avalon, Player.SideColor.BLUE);
            // Selects the remaining fleet and a destination, then cancels.
            mFix.Click(ScreenOf(staying));
            mFix.Click(ScreenOf(Star("Miran")));
            mFix.ClickSurface(MoveSide(), "mCancelButton");
            Assert.Equal(MainScreen.SidebarType.INVALID, Sidebar());
            Assert.Equal(-1, Shown().CurIdx);
            Assert.Equal(-1, Utility.mStList.CurIdxValue);
            Assert.False(staying.IsMoving);
        }

        [Fact]
        public void FleetIsRefusedAnAllysSystem() {
            mFix.StartAtOrders(1);
            // Puts Yellow in Blue's alliance before Dunmore is given to Yellow.
            Utility.mAllList.GetAllianceFromSide(Player.SideColor.BLUE).AddPlayer(Player.SideColor.YELLOW, "Yellow", "c",
                Player.AiType.NORMAL, new TechnologyList());
            StarItem dunmore = Star("Dunmore");
            dunmore.ChangeOwner(Player.SideColor.YELLOW, 0);
            mFix.Click(ScreenOf(FleetAt(Star("Avalon"), Player.SideColor.BLUE)));
            mFix.Click(ScreenOf(dunmore));
            Assert.Equal("Cannot move into ally system.", Main<string>("mDisplayStatus"));
            Assert.False(MoveSide().StarSelected);
            // An enemy's system is a fair destination.
            dunmore.Owner = Player.SideColor.RED;
            mFix.Click(ScreenOf(dunmore));
            Assert.True(MoveSide().StarSelected);
        }

        [Fact]
        public void OrgCommandsSetEveryOwnStarsSpending() {
            mFix.StartAtOrders(1);
            // In a game started with 1 the organisation commands are absent from the menu.
            Assert.Null(mFix.MenuCommand(1, 5));
            mFix.StartAtOrders(2);
            StarItem avalon = Star("Avalon");
            StarItem dunmore = Star("Dunmore");
            StarItem korvash = Star("Korvash");
            dunmore.ChangeOwner(Player.SideColor.BLUE, 0);
            // Korvash is not Blue, so its spending is left unchanged, as the last assert shows.
            korvash.SetSpending(10, 10, 80);
            // Weights at a half-full terran star: growth 20 + 25; production 60 + 20, as unowned stars in
            // jump range count as enemies; research 20 with no + 10, as Dunmore, an own star in range, has
            // such stars in range. Each command adds to its own share (40, 20, 20).
            avalon.Pop = avalon.GetMaxPop() / 2;
            // Growth and production shares are truncated and research takes the rest. Balance:
            // 45/145 → 31, 80/145 → 55, 100 - 86 = 14. Growth: 85/185 → 45, 80/185 → 43, 100 - 88
            // = 12.
            int[][] expected = {
                new[] { 31, 55, 14 },  // Balance: 45/80/20
                new[] { 45, 43, 12 },  // Growth: 85/80/20
                new[] { 27, 60, 13 },  // Production: 45/100/20
                new[] { 27, 48, 25 }   // Research: 45/80/40
            };
            // Both stars are reset to 100/0/0 before each command, so each result comes from that
            // command alone (menu items 5 to 8).
            for (int i = 0; i < 4; i++) {
                avalon.SetSpending(100, 0, 0);
                dunmore.SetSpending(100, 0, 0);
                mFix.ClickMenu(1, 5 + i);
                Assert.Equal(expected[i], new[] { avalon.GrowPercentValue, avalon.ShipPercentValue, avalon.TechPercentValue });
                // Dunmore's exact split is not fixed here, only that it changed and still sums to
                // 100.
                Assert.NotEqual(100, dunmore.GrowPercentValue);
                Assert.Equal(100, dunmore.GrowPercentValue + dunmore.ShipPercentValue + dunmore.TechPercentValue);
            }
            Assert.Equal(new[] { 10, 10, 80 }, new[] { korvash.GrowPercentValue, korvash.ShipPercentValue, korvash.TechPercentValue });
        }

        [Fact]
        public void DebugViewShowsAllStarsAndFleetsWithShipCounts() {
            // The debug flags are statics, so the finally block clears them even if an assert
            // fails, keeping them out of other tests.
            try {
                mFix.StartAtOrders(2);
                // The debug view command exists only once mAllowDebugView is set, and a new game
                // is started after setting it.
                Assert.Null(mFix.MenuCommand(1, 9));
                Utility.mAllowDebugView = true;
                mFix.StartAtOrders(2);
                mFix.ClickMenu(1, 9);
                Assert.True(Utility.mDebugView);

                Fleet red = FleetAt(Star("Korvash"), Player.SideColor.RED);
                Utility.mMainScreen.CreateDisplayList(Utility.mFleetList);
                Point redPoint = ScreenOf(red);
                mFix.MoveTo(redPoint.X, redPoint.Y);
                // EndsWith is used because the text starts with the fleet's size.
                Assert.EndsWith("Red fleet at Korvash (" + red.GetNumShips() + " ships), in orbit", Main<string>("mHelpLine2"));
                mFix.MoveTo(ScreenOf(Star("Korvash")).X, ScreenOf(Star("Korvash")).Y);
                Assert.StartsWith("Star:Korvash (Pop ", Main<string>("mHelpLine1"));
                mFix.Click(redPoint);
                // In the debug view the fleet report gives the ship count that is otherwise left
                // out.
                Assert.Equal("(" + red.GetNumShips() + " ships)",
                    mFix.Field<string>(Main<IdentFleetSidebar>("mIdentFleetSidebar"), "mInfoLine3"));

                // A foreign star shows its spending too; pointing at a bar and away again is harmless.
                mFix.Click(ScreenOf(Star("Korvash")));
                Assert.Equal("TERRAN", mFix.Field<string>(SysSide(), "mSysType"));
                Assert.True(mFix.Field<bool>(SysSide(), "mShowBars"));
                Point bar = BarAt("mGrowBar", 50);
                mFix.MoveTo(bar.X, bar.Y);
                // Moves the pointer 200 pixels below the bar to leave it.
                mFix.MoveTo(bar.X, bar.Y + 200);
                mFix.Game.RunOneFrame();

                // The same menu command turns the debug view off again.
                mFix.ClickMenu(1, 9);
                Assert.False(Utility.mDebugView);
            } finally {
                Utility.mDebugView = false;
                Utility.mAllowDebugView = false;
            }
        }

        [Fact]
        public void SidebarButtonsLoseTheirHighlightWhenThePointerLeaves() {
            mFix.StartAtOrders(1);
            mFix.Click(ScreenOf(Star("Avalon")));
            MyButton reloc = mFix.Field<MyButton>(SysSide(), "mRelocButton");
            mFix.MoveTo(reloc.ScreenAreaValue.Center.X, reloc.ScreenAreaValue.Center.Y);
            Assert.True(mFix.Field<bool>(reloc, "mIsHighlighted"));
            Assert.Equal("Relocate ships to another system at start of turn.", Main<string>("mHelpLine1"));
            mFix.MoveTo(reloc.ScreenAreaValue.Center.X, reloc.ScreenAreaValue.Bottom + 200);
            Assert.False(mFix.Field<bool>(reloc, "mIsHighlighted"));
            Assert.Equal("", Main<string>("mHelpLine1"));

            mFix.Click(ScreenOf(FleetAt(Star("Avalon"), Player.SideColor.BLUE)));
            MyButton accept = mFix.Field<MyButton>(MoveSide(), "mAcceptButton");
            mFix.MoveTo(accept.ScreenAreaValue.Center.X, accept.ScreenAreaValue.Center.Y);
            Assert.True(mFix.Field<bool>(accept, "mIsHighlighted"));
            Assert.StartsWith("Confirm fleet move order", Main<string>("mHelpLine1"));
            mFix.MoveTo(accept.ScreenAreaValue.Center.X, accept.ScreenAreaValue.Bottom + 200);
            Assert.False(mFix.Field<bool>(accept, "mIsHighlighted"));
            Assert.Equal("", Main<string>("mHelpLine1"));
        }

        [Fact]
        public void SystemReportCopiesAndStarsWithoutPicture() {
            mFix.StartAtOrders(2);
            StarItem avalon = Star("Avalon");
            mFix.Click(ScreenOf(avalon));
            // A copy keeps the button's kind and the spending bars: a relocate click starts relocation.
            IdentSysSidebar copy = new IdentSysSidebar(SysSide());
            Assert.True(mFix.Field<bool>(copy, "mShowBars"));
            DrawOnce(batch => copy.Draw(new GameTime(), batch));
            // For a star that is not colonising, the copy's relocate click returns B_RELOC and
            // does not start colonising.
            Assert.Equal(IdentSysSidebar.B_RELOC, copy.MouseClick(IdentSysSidebar.B_RELOC, IdentSysSidebar.INVALID, false));
            Assert.False(avalon.IsColonizing);

            // A star with no sprite is reported with no picture.
            StarItem miran = Star("Miran");
            // Both sprites are cleared, so the report has no picture to show.
            miran.StarSpriteValue = null;
            miran.PlanetSpriteValue = null;
            mFix.Click(ScreenOf(miran));
            Assert.Equal("Miran", mFix.Field<string>(SysSide(), "mSysName"));
            Assert.Null(mFix.Field<Texture2D>(SysSide(), "mSysPic"));
            mFix.Game.RunOneFrame();
        }

        [Fact]
        public void MoveSidebarCopyAndOneWithoutCancelOrAccept() {
            mFix.StartAtOrders(1);
            Fleet home = FleetAt(Star("Avalon"), Player.SideColor.BLUE);
            mFix.Click(ScreenOf(home));
            // The copy keeps the layout of the original, such as the title position.
            MoveSidebar copy = new MoveSidebar(MoveSide());
            Assert.Equal(mFix.Field<Vector2>(MoveSide(), "mTitleLoc"), mFix.Field<Vector2>(copy, "mTitleLoc"));
            DrawOnce(batch => copy.Draw(new GameTime(), batch));

            // Cancel and Accept may be left out: the rest is laid out, drawn and pointed at.
            MyImageButton arrow = mFix.Field<MyImageButton>(MoveSide(), "mBackArrow");
            // Null Cancel and Accept buttons; the same arrow button is passed for all four arrows.
            MoveSidebar bare = new MoveSidebar(home, arrow, arrow, arrow, arrow, null, null,
                MoveSide().TitleFont, MoveSide().ItemFont, Color.Blue, MoveSide().BorderBox);
            DrawOnce(batch => bare.Draw(new GameTime(), batch));
            int x, y;
            // A pointer at (1, 1) lies outside the sidebar, so the area found is INVALID.
            bare.GetMouseArea(new MouseState(1, 1, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released), out x, out y);
            Assert.Equal(MoveSidebar.INVALID, x);
            // ClearExisting must accept the INVALID indices without throwing.
            bare.ClearExisting(x, y);
        }

        [Fact]
        public void SidebarsWriteAndReadTheirSettings() {
            mFix.StartAtOrders(1);
            // One temp file is reused for each sidebar's write and read, and the finally block
            // deletes it.
            string file = Path.GetTempFileName();
            try {
                DeftSidebar deft = Main<DeftSidebar>("mDeftSidebar");
                DeftSidebar deftRead = new DeftSidebar();
                Assert.True(deft.WriteFile(file));
                Assert.True(deftRead.ReadFile(file));
                Assert.Equal(deft.BorderBox, deftRead.BorderBox);
                Assert.Equal(deft.TextColor, deftRead.TextColor);
                IdentSysSidebar sysRead = new IdentSysSidebar();
                Assert.True(SysSide().WriteFile(file));
                Assert.True(sysRead.ReadFile(file));
                Assert.Equal(SysSide().BorderBox, sysRead.BorderBox);
                IdentFleetSidebar fleetRead = new IdentFleetSidebar();
                Assert.True(Main<IdentFleetSidebar>("mIdentFleetSidebar").WriteFile(file));
                Assert.True(fleetRead.ReadFile(file));
                Assert.Equal(Main<IdentFleetSidebar>("mIdentFleetSidebar").ItemTextColor, fleetRead.ItemTextColor);
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void RemovingAnEarlierFleetKeepsTheSelection() {
            mFix.StartAtOrders(1);
            MainDisplayFleetList shown = Shown();
            MainDisplayFleet last = shown.GetItem(shown.GetCount() - 1);
            // Selects the last drawn fleet by its ID, not its index.
            shown.SetFleetSelect(last.DisplayFleetID);
            Assert.True(shown.RemoveId(shown.GetItem(0).DisplayFleetID));
            // Removing the first entry shifts every index down by one, so CurIdx must be moved
            // with it to keep pointing at the same fleet.
            Assert.Same(last, shown.GetItem(shown.CurIdx));
        }
    }
}
