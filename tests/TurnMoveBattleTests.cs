/*
 * Set up fleets and stars directly in a running game, then click End Turn and advance frames while
 * watching the phase pass through MOVEMENT_S, MOVEMENT, TAKEOVER, BATTLE_S and BATTLE to the next
 * player's START. NewFleet registers its fleets in the global fleet list, so the turn pipeline
 * treats them like any other fleet. Two tests work on display lists and the fleet list alone,
 * without running frames, and check that a selected item stays selected when items before it are
 * removed or merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// End Turn and the turn pipeline MainScreen.PerformUpdates runs after it: movement, takeover,
    /// battles (in the background and on the battle screen) and the passing of the turn.
    /// </summary>
    [Collection("game")]
    public class TurnMoveBattleTests {
        /// <summary>
        /// Short names for the three sides the scenario plays.
        /// </summary>
        private const Player.SideColor BLUE = Player.SideColor.BLUE;
        private const Player.SideColor RED = Player.SideColor.RED;
        private const Player.SideColor GREEN = Player.SideColor.GREEN;

        private readonly GameFixture mFix;

        public TurnMoveBattleTests(GameFixture aFix) {
            mFix = aFix;
        }

        /// <summary>
        /// Read on each access, because the phase lives in the global working values and changes as
        /// frames run.
        /// </summary>
        private static WorkingValues.TurnPhase Phase {
            get { return Utility.mWorkingValues.TurnPhaseValue; }
        }

        private void EndTurn() {
            mFix.ClickMenu(4, -1);
        }

        private static StarItem Star(string aName) {
            return Utility.mStList.GetName(aName);
        }

        private static Vector2 Pos(StarItem aStar) {
            return new Vector2(aStar.X, aStar.Y);
        }

        private static Player PlayerOf(Player.SideColor aSide) {
            return Utility.mAllList.GetPlayerFromSide(aSide);
        }

        /// <summary>A fleet in orbit at aStar, made the way StarItem.AddShipsToFleet makes one.</summary>
        private static Fleet NewFleet(Player.SideColor aSide, StarItem aStar, int aShips, string aClass) {
            List<Squadron> squadrons = new List<Squadron>();
            squadrons.Add(new Squadron(aShips, aClass, aSide, Utility.GetNextId(), -1, 100, 29));
            // Current and destination positions are both the star, so the fleet is in orbit and
            // not moving.
            Fleet fleet = new Fleet(Pos(aStar), Pos(aStar), Utility.GetNextId(), aSide, "Test fleet", squadrons,
                false, Fleet.Facing.R, true);
            Utility.mFleetList.AddItem(fleet);
            Utility.mFleetList.UpdateStatus();
            return fleet;
        }

        [Fact]
        public void EndTurnGlidesTheOrderedFleetToItsStarWhereItMergesAndTakesItOver() {
            mFix.StartAtOrders();
            StarItem miran = Star("Miran");
            // Blue's starting fleet at its home star, Avalon.
            Fleet home = Utility.mFleetList.FindFleetAtLoc(Star("Avalon").X, Star("Avalon").Y, BLUE, false);
            int homeShips = home.GetNumShips();
            // A second Blue fleet already orbits Miran, so the arriving fleet has a fleet to merge
            // with.
            NewFleet(BLUE, miran, 5, "Lancer");

            // Click the fleet on the map, then the star, then Accept in the Fleet Deployment sidebar.
            MainDisplayFleetList shown = mFix.Field<MainDisplayFleetList>(Utility.mMainScreen, "mDisplayFleetList");
            MainDisplayFleet icon = Enumerable.Range(0, shown.GetCount()).Select(i => shown.GetItem(i))
                .First(d => d.FleetValue == home);
            // Clicks go through the map as a player's would: first the icon's drawn position, then
            // Miran's map position converted by MapToScreenPos.
            mFix.Click((int)icon.DispPos.X, (int)icon.DispPos.Y);
            Vector2 starPoint = Utility.MapToScreenPos(Pos(miran));
            mFix.Click((int)starPoint.X, (int)starPoint.Y);
            mFix.ClickSurface(mFix.Field<MoveSidebar>(Utility.mMainScreen, "mMoveSidebar"), "mAcceptButton");
            // Single: Accept must leave exactly one moving Blue fleet, and it carries all of the
            // home fleet's ships.
            Fleet moving = Utility.mFleetList.TheList.Single(f => f.Side == BLUE && f.IsMoving);
            Assert.Equal(Pos(miran), moving.DestPos);
            Assert.Equal(homeShips, moving.GetNumShips());

            EndTurn();
            // End Turn enters MOVEMENT_S within the click itself, before any frame runs.
            Assert.Equal(WorkingValues.TurnPhase.MOVEMENT_S, Phase);
            List<Vector2> path = new List<Vector2>();
            Assert.True(mFix.RunUntil(() => {
                // Positions are sampled only during MOVEMENT, one per frame.
                if (Phase == WorkingValues.TurnPhase.MOVEMENT)
                    path.Add(moving.CurrentPos);
                return Phase == WorkingValues.TurnPhase.TAKEOVER;
            }));
            // One step a frame, not a jump; on arrival the two fleets in orbit became one.
            Assert.True(path.Distinct().Count() > 20);
            List<Fleet> atMiran = Utility.mFleetList.TheList.Where(f => f.Side == BLUE && f.CurrentPos == Pos(miran)).ToList();
            Assert.Single(atMiran);
            Assert.Equal(homeShips + 5, atMiran[0].GetNumShips());
            Assert.False(atMiran[0].IsMoving);

            Assert.True(mFix.RunUntil(() => Phase == WorkingValues.TurnPhase.BATTLE_S));
            Assert.Equal(BLUE, miran.Owner);
            // The takeover message goes to the side that took the star.
            Assert.Contains("Blue takes over Miran (0 Pop lost)", PlayerOf(BLUE).MessageL);
        }

        [Fact]
        public void TakeoverCostsATenthOfMaxPopKeepsTenTellsTheLoserAndSkipsStarsWithEnemyFleets() {
            mFix.StartAtOrders();
            StarItem rich = Star("Calyx");
            StarItem poor = Star("Vantor");
            StarItem guarded = Star("Korvash");
            foreach (StarItem star in new StarItem[] { rich, poor }) {
                star.SetPlanetType(StarItem.PlanetType.TERRAN);
                // Both stars are Red's, with a Blue fleet in orbit and no Red fleet.
                star.ChangeOwner(RED, 0);
                NewFleet(BLUE, star, 10, "Lancer");
            }
            // Pop is set after ChangeOwner, so these are the values takeover starts from.
            rich.Pop = 130;
            poor.Pop = 12;
            NewFleet(BLUE, guarded, 10, "Lancer");

            EndTurn();
            Assert.True(mFix.RunUntil(() => Phase == WorkingValues.TurnPhase.BATTLE_S));
            Assert.Equal(BLUE, rich.Owner);
            // 130 minus the 13 lost gives 117.
            Assert.Equal(117, rich.Pop);
            Assert.Equal(BLUE, poor.Owner);
            // 12 could lose only 2, because takeover leaves at least 10.
            Assert.Equal(10, poor.Pop);
            // Korvash has its owner's fleet in orbit: no takeover, a battle comes next.
            Assert.Equal(RED, guarded.Owner);
            Assert.Contains("Blue takes over Calyx (13 Pop lost)", PlayerOf(BLUE).MessageL);
            // The loser receives the same message as the winner.
            Assert.Contains("Blue takes over Calyx (13 Pop lost)", PlayerOf(RED).MessageL);
            Assert.Contains("Blue takes over Vantor (2 Pop lost)", PlayerOf(RED).MessageL);
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.BATTLE));
        }

        [Fact]
        public void ComputerSidesFightInTheBackgroundTheWinnerConquersAndTheHumanCanStillEndTurn() {
            // Basic game (index 0).
            mFix.StartAtOrders(0);
            // Without messages Blue's next turn goes straight to orders, not through the message screen.
            EventList events = Utility.mScenarioList.GetCurScenario().EventListValue;
            for (int i = 0; i < events.GetCount(); i++)
                events.GetItem(i).ECompleted = true;
            StarItem thessaly = Star("Thessaly");
            // Green's fleet at Thessaly. Its ID is checked later to show that it was destroyed.
            Fleet defenders = Utility.mFleetList.FindFleetAtLoc(thessaly.X, thessaly.Y, GREEN, false);
            NewFleet(RED, thessaly, 300, "Raider");
            int pop = thessaly.Pop;
            // At an unowned star the winner conquers with no loser to tell.
            StarItem pellucid = Star("Pellucid");
            NewFleet(RED, pellucid, 300, "Raider");
            NewFleet(GREEN, pellucid, 2, "Warden");

            EndTurn();
            bool battleScreen = false;
            Assert.True(mFix.RunUntil(() => {
                // Checked on every frame. No battle involves Blue, so the battle screen must never
                // appear.
                battleScreen |= Utility.mCurrentScreen == Utility.GameScreen.BATTLE;
                return Phase == WorkingValues.TurnPhase.ORDERS && Utility.mWorkingValues.CurrentRound == 2;
            }));
            Assert.False(battleScreen);
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            // FindFleetID returns -1 once the fleet is gone.
            Assert.Equal(-1, Utility.mFleetList.FindFleetID(defenders.FleetID));
            Assert.Equal(RED, thessaly.Owner);
            // A conquest after a won battle costs a fifth of MaxPop, keeping at least 10.
            int lost = Math.Min(thessaly.GetMaxPop() / 5, pop - 10);
            // For example, with MaxPop 130 and Pop 30 the loss is min(26, 20) = 20, which leaves
            // 10.
            Assert.Equal(pop - lost, thessaly.Pop);
            Assert.Contains(PlayerOf(RED).MessageL, m => m.StartsWith("Red victorious at Thessaly ("));
            Assert.Contains("Red conquered Thessaly (" + lost + " Pop lost)", PlayerOf(RED).MessageL);
            Assert.Equal(RED, pellucid.Owner);
            Assert.Contains(PlayerOf(RED).MessageL, m => m.StartsWith("Red conquered Pellucid ("));

            // End Turn is still offered after background battles, and it starts Blue's movement
            // again.
            Assert.Equal("endturn", mFix.MenuCommand(4, -1));
            EndTurn();
            Assert.Equal(WorkingValues.TurnPhase.MOVEMENT_S, Phase);
        }

        [Fact]
        public void BattleScreenOkFightsRoundsUntilOneSideIsGoneThenTheMapConquersTheStar() {
            mFix.StartAtOrders();
            StarItem korvash = Star("Korvash");
            // Red's fleet at Korvash. Blue is the attacker, so this battle opens the battle
            // screen.
            Fleet defenders = Utility.mFleetList.FindFleetAtLoc(korvash.X, korvash.Y, RED, false);
            NewFleet(BLUE, korvash, 300, "Lancer");
            int pop = korvash.Pop;

            EndTurn();
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.BATTLE));
            BattleScreen battle = Utility.mBattleScreen;
            BattleDisplaySquadronList atk = mFix.Field<BattleDisplaySquadronList>(battle, "mAtkDisplaySquadronList");
            BattleDisplaySquadronList def = mFix.Field<BattleDisplaySquadronList>(battle, "mDefDisplaySquadronList");
            // The attacker list shows the arriving side and the defender list shows the star's
            // side.
            Assert.Equal(BLUE, atk.Side);
            Assert.Equal(RED, def.Side);

            // Hovering a squadron shows its class.
            Vector2 image = mFix.Field<Vector2>(atk.GetItem(0), "mShipImageLoc");
            // A point inside the first attacking squadron's ship image.
            mFix.MoveTo((int)image.X + 45, (int)image.Y + 45);
            Assert.StartsWith("Blue \"Lancer\" class: Atk=1, Def=1, Move=1, HP=",
                mFix.Field<StatusBar>(battle, "mHelpBar").Text);

            int ships = atk.GetNumShips() + def.GetNumShips();
            // OK starts a round. After one frame mCurrentUpdateNumber is non-zero while the round
            // runs, and it returns to -1 when the round ends.
            mFix.ClickSurface(battle, "mStartButton");
            mFix.RunUntil(() => false, 1);
            // OK does nothing while the round runs.
            mFix.ClickSurface(battle, "mStartButton");
            Assert.NotEqual(0, mFix.Field<int>(battle, "mCurrentUpdateNumber"));
            bool torpedoes = false;
            Assert.True(mFix.RunUntil(() => {
                // Torpedoes must appear in at least one frame of the round.
                torpedoes |= mFix.Field<List<Torpedo>>(battle, "mTorpedoList").Count > 0;
                return mFix.Field<int>(battle, "mCurrentUpdateNumber") == -1;
            }));
            Assert.True(torpedoes);
            // The round destroyed ships on at least one side.
            Assert.True(atk.GetNumShips() + def.GetNumShips() < ships);

            // Further rounds are fought until mEndSequence is set. The cap of 20 makes a battle
            // that never ends fail the test instead of hanging it.
            for (int round = 0; round < 20 && !mFix.Field<bool>(battle, "mEndSequence"); round++) {
                mFix.ClickSurface(battle, "mStartButton");
                Assert.True(mFix.RunUntil(() => mFix.Field<int>(battle, "mCurrentUpdateNumber") == -1));
            }
            Assert.Equal("Blue Victory!", mFix.Field<string>(battle, "mMessageText"));
            // The defeated Red fleet is removed from the global list before the screen closes.
            Assert.Equal(-1, Utility.mFleetList.FindFleetID(defenders.FleetID));

            // OK goes back to the map, which goes on scanning: the star is now conquered.
            mFix.ClickSurface(battle, "mStartButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            // The map resumes in the BATTLE phase and finishes it on later frames, where the
            // conquest happens.
            Assert.Equal(WorkingValues.TurnPhase.BATTLE, Phase);
            Assert.True(mFix.RunUntil(() => Phase != WorkingValues.TurnPhase.BATTLE));
            // Same conquest cost as in the background battle: a fifth of MaxPop, keeping at least
            // 10.
            int lost = Math.Min(korvash.GetMaxPop() / 5, pop - 10);
            Assert.Equal(BLUE, korvash.Owner);
            Assert.Equal(pop - lost, korvash.Pop);
            // The conquest is reported to the loser, Red.
            Assert.Contains("Blue conquered Korvash (" + lost + " Pop lost)", PlayerOf(RED).MessageL);
        }

        [Fact]
        public void DisplayListsKeepTheSelectedSquadronWhenAnEarlierOneGoesAndAMovedSquadronIsDrawnThere() {
            mFix.StartAtOrders();
            // Three Lancer squadrons in a fleet built only for the display lists; it is never
            // added to the game.
            List<Squadron> squadrons = new List<Squadron>();
            for (int i = 0; i < 3; i++)
                squadrons.Add(new Squadron(5, "Lancer", BLUE, Utility.GetNextId(), -1, 100, 29));
            Fleet fleet = new Fleet(Vector2.Zero, Vector2.Zero, Utility.GetNextId(), BLUE, "Test fleet", squadrons,
                false, Fleet.Facing.R, true);
            SpriteFont font = Utility.mFontList.GetFont("Consolas12Bold");
            Squadron last = fleet.GetItem(2);

            BattleDisplaySquadronList battle = new BattleDisplaySquadronList();
            battle.LoadFromFleet(font, fleet, Fleet.Facing.R);
            // The third squadron is selected and then the first is removed, so the selected index
            // must shift down from 2 to 1 with it.
            battle.SetSquadronSelect(last.GroupID);
            battle.RemoveId(fleet.GetItem(0).GroupID);
            Assert.Same(last, battle.GetItem(battle.CurIdx).SquadronValue);
            // Item 0 is now the fleet's second squadron. Emptying it lets CleanSlots drop it,
            // which moves the selection down once more.
            battle.GetItem(0).SquadronValue.NumShips = 0;
            battle.CleanSlots();
            Assert.Same(last, battle.GetItem(battle.CurIdx).SquadronValue);

            MainDisplaySquadronList main = new MainDisplaySquadronList();
            // The map-side list must keep the selection the same way when RemoveId drops an
            // earlier squadron.
            main.LoadFromFleet(font, fleet, new Rectangle(0, 0, 300, 300));
            main.SetSquadronSelect(last.GroupID);
            main.RemoveId(fleet.GetItem(0).GroupID);
            Assert.Same(last, main.GetItem(main.CurIdx).SquadronValue);

            BattleDisplaySquadron shown = battle.GetItem(0);
            // Moving a squadron also moves the spot where its ship image is drawn.
            shown.UpdateLocation(new Vector2(300, 200));
            Assert.Equal(new Vector2(300, 200), shown.ShipImageLoc);
        }

        [Fact]
        public void RemovingOrMergingAnEarlierFleetKeepsTheSelectionOnItsFleetAndMergingItAwayClearsIt() {
            mFix.StartAtOrders();
            FleetList fleets = Utility.mFleetList;
            Fleet from = NewFleet(BLUE, Star("Miran"), 5, "Lancer");
            Fleet into = NewFleet(BLUE, Star("Miran"), 3, "Lancer");
            Fleet picked = NewFleet(BLUE, Star("Dunmore"), 2, "Lancer");
            // picked was added last, after the scenario's fleets, so every removal and merge below
            // happens at an earlier index.
            fleets.SetFleetSelect(picked.FleetID);
            // Removes the scenario's first fleet, which sits before picked.
            fleets.RemoveId(fleets.GetItem(0).FleetID);
            Assert.Same(picked, fleets.GetItem(fleets.CurIdx));
            // Merging from into the other fleet removes from, which also sits before picked.
            Assert.True(fleets.MergeInto(fleets.FindFleetID(from.FleetID), fleets.FindFleetID(into.FleetID)));
            Assert.Same(picked, fleets.GetItem(fleets.CurIdx));
            // Merging the selected fleet itself away leaves nothing selected.
            Assert.True(fleets.MergeInto(fleets.FindFleetID(picked.FleetID), fleets.FindFleetID(into.FleetID)));
            Assert.Equal(FleetList.INVALID, fleets.CurIdx);
        }

        [Fact]
        public void EachSideTakesItsTurnInOrderAndTheRoundGrowsWhenTheOrderWraps() {
            mFix.StartAtOrders();
            List<string> starts = new List<string>();
            // Blue's own START is already over after StartAtOrders, so the first three starts seen
            // are Red's and Green's in round 1 and then Blue's in round 2.
            EndTurn();
            Assert.True(mFix.RunUntil(() => {
                if (Phase == WorkingValues.TurnPhase.START)
                    starts.Add(Utility.mAllList.GetCurPlayer().Name + " " + Utility.mWorkingValues.CurrentRound);
                return starts.Count == 3;
            }));
            Assert.Equal(new string[] { "Red 1", "Green 1", "Blue 2" }, starts);
        }
    }
}
