/*
 * Play Intermediate and Advanced games through each player's start of turn and check its effects:
 * scenario events, production, research, the computer players' orders and the end-of-game screens.
 * Each test changes stars, techs, events or fleets in the global state, then runs frames until a
 * phase or screen is reached, so every expectation is read after the game code has acted on the
 * change. Fleets are found by the IDs the scenario gives them: 1 is Blue's home fleet, 3 is
 * Green's and 4 is the round-3 relief fleet.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MidaRo.ScXnaLib;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// End Turn as MainScreen drives it: the start of each player's turn (events, production,
    /// research), the computer players, and the end of the game.
    /// </summary>
    [Collection("game")]
    public class TurnStartTests {
        private const Player.SideColor BLUE = Player.SideColor.BLUE;
        private const Player.SideColor RED = Player.SideColor.RED;
        private const Player.SideColor GREEN = Player.SideColor.GREEN;
        private readonly GameFixture mFix;

        public TurnStartTests(GameFixture aFix) {
            mFix = aFix;
        }

        private static Player P(Player.SideColor aSide) {
            return Utility.mAllList.GetPlayerFromSide(aSide);
        }

        private static StarItem Star(string aName) {
            return Utility.mStList.GetName(aName);
        }

        private static WorkingValues.TurnPhase Phase {
            get { return Utility.mWorkingValues.TurnPhaseValue; }
        }

        /// <summary>A new Intermediate game, before Blue's first start of turn has run.</summary>
        private void NewGame() {
            mFix.StartNewGame(1);
            // StartNewGame stops with Blue at START, so a test can change the game before Blue's
            // first start of turn runs.
            Assert.Equal(WorkingValues.TurnPhase.START, Phase);
        }

        private void RunToBluesOrders() {
            Assert.True(mFix.RunUntil(() => Phase == WorkingValues.TurnPhase.ORDERS));
        }

        private void EndTurn() {
            mFix.ClickMenu(4, -1);
        }

        /// <summary>
        /// The texts shown on the message screen, from the top down.
        /// </summary>
        private List<string> ShownMessages() {
            return mFix.Field<SelectBox>(Utility.mMessageScreen, "mScenDescBox").TheList.Select(i => i.Desc).ToList();
        }

        /// <summary>
        /// Wraps aFleets in a new FleetList of their own, apart from the live fleet list.
        /// </summary>
        private static EventItem Event(EventItem.EVENTTYPE aType, Player.SideColor aSide, int aRound, string aS1,
            string aS2, string aS3, int aInt, string aText, params Fleet[] aFleets) {
            FleetList fleets = new FleetList();
            foreach (Fleet f in aFleets)
                fleets.AddItem(f);
            return new EventItem(aType, aSide, aRound, aS1, aS2, aS3, aInt, fleets, aText, false);
        }

        private static void AddEvents(params EventItem[] aEvents) {
            // Appended after the scenario's own events, so those keep their indices.
            EventList list = Utility.mScenarioList.GetCurScenario().EventListValue;
            foreach (EventItem e in aEvents)
                list.AddItem(e);
        }

        [Fact]
        public void EndTurnPlaysTheComputersAndBringsTheScenarioEventsOfRoundsTwoAndThree() {
            NewGame();
            RunToBluesOrders();
            EndTurn();
            // End Turn runs Red's and Green's turns without stopping. The next stop is Blue's
            // round-2 message.
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE));
            Assert.Equal(2, Utility.mWorkingValues.CurrentRound);
            Assert.Same(P(BLUE), Utility.mAllList.GetCurPlayer());
            Assert.Equal(new[] { "Scouts report Korvash and Thessalian warships beyond our borders." }, ShownMessages());
            // Red and Green took their turns: each sent its home fleet out and took the empty stars near it.
            Assert.Equal(RED, Star("Calyx").Owner);
            Assert.Equal(GREEN, Star("Quillon").Owner);

            // OK closes the messages, and Blue's start then goes on to its orders.
            mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            RunToBluesOrders();
            EndTurn();
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE));
            Assert.Equal(3, Utility.mWorkingValues.CurrentRound);
            Assert.Contains("A relief squadron from the core worlds has reached Avalon.", ShownMessages());
            Fleet relief = Utility.mFleetList.GetFleetID(4);
            Assert.Equal("Relief Squadron", relief.FleetName);
            Assert.Equal(new Vector2(Star("Avalon").X, Star("Avalon").Y), relief.CurrentPos);
            EventList events = Utility.mScenarioList.GetCurScenario().EventListValue;
            // Events 0 and 1 belong to rounds 2 and 3 and have fired, while event 2 is still
            // pending.
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => events.GetItem(i).ECompleted));
        }

        [Fact]
        public void ProductionGrowsPopulationAndBuildsShipsIntoTheFleetInOrbit() {
            NewGame();
            RunToBluesOrders();
            // 2 x pop 70 = 140 points: 60% for ships plus 2% for round 1 = 85, 14 Lancers at 6; growth 70 -> 78.
            Assert.Equal(78, Star("Avalon").Pop);
            Fleet home = Utility.mFleetList.GetFleetID(1);
            // 14 of these ships are the Lancers just built.
            Assert.Equal(16 + 4 + 14, home.GetNumShips());
            Assert.Contains(P(BLUE).ProdMessageL, m => m.StartsWith("Avalon>") && m.EndsWith("Built: 14 Lancer"));
        }

        [Fact]
        public void ProductionBuildsTheStrongestClassTheTechAllowsIntoANewFleet() {
            NewGame();
            // Paladin (2/2/1) needs ATK and DEF 2; with no fleet at Avalon the ships form a new one there.
            P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.ATK).CurLevelValue = 2;
            P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.DEF).CurLevelValue = 2;
            // Removes Blue's home fleet, ID 1, so that no fleet orbits Avalon.
            Utility.mFleetList.RemoveId(1);
            RunToBluesOrders();
            StarItem avalon = Star("Avalon");
            Fleet built = Utility.mFleetList.FindFleetAtLoc(avalon.X, avalon.Y, BLUE, false);
            Assert.NotNull(built);
            // A new fleet, not one reusing the removed fleet's ID.
            Assert.NotEqual(1, built.FleetID);
            Assert.True(built.GetNumShips() > 0);
            Assert.All(built.SquadronList, s => Assert.Equal("Paladin", s.ShipClass));
        }

        [Fact]
        public void ResearchCompletesAtMostThreeLevelsAndTellsThePlayer() {
            NewGame();
            // Progress enough for many levels, yet one start of turn completes only three, taking
            // ATK from 1 to 4.
            P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.ATK).ProgressValue = 10000;
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE));
            Assert.Equal(4, P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.ATK).CurLevelValue);
            Assert.Equal("*** ATK Level 2, ATK Level 3, ATK Level 4 Researched ***", ShownMessages()[0]);
        }

        [Fact]
        public void EventsOfTheRoundAndSideFireOnceAndChangeFleetsTechAndPlayer() {
            NewGame();
            StarItem avalon = Star("Avalon");
            // Fleet 60 with squadron 61 starts 20 units off Avalon on both axes. The event must
            // place it at a star within 150 of Avalon.
            Fleet scouts = new Fleet(new Vector2(avalon.X + 20, avalon.Y + 20), new Vector2(avalon.X + 20, avalon.Y + 20), 60,
                BLUE, "Scouts", new List<Squadron> { new Squadron(3, "Lancer", BLUE, 61, -1, 100, 29) }, false, Fleet.Facing.R, true);
            AddEvents(
                Event(EventItem.EVENTTYPE.ADDFLEETSNEARBY, BLUE, 1, "", "", "", 0, "Scouts arrive.", scouts),
                Event(EventItem.EVENTTYPE.CHANGETECH, BLUE, 1, "DEF", "", "", 3, "Shields improved."),
                Event(EventItem.EVENTTYPE.CHANGEPLAYER, BLUE, 1, "h", "STAGNANT", "", 0, ""),
                Event(EventItem.EVENTTYPE.CHANGETECH, RED, 1, "DEF", "", "", 5, "Not Blue's."),
                Event(EventItem.EVENTTYPE.CHANGETECH, BLUE, 2, "MOVE", "", "", 5, "Not yet."));
            // Blue's start of round 1 fires only Blue's round-1 events and then stops at the
            // message screen.
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE));

            // Each text goes on top of the messages, so the later event's text comes first.
            Assert.Equal(new[] { "Shields improved.", "Scouts arrive." }, ShownMessages());
            Fleet placed = Utility.mFleetList.GetFleetID(60);
            Assert.NotNull(placed);
            StarItem at = Utility.mStList.GetItem(Utility.mStList.FindSysAt(placed.CurrentPos));
            Assert.True(Vector2.Distance(new Vector2(at.X, at.Y), new Vector2(avalon.X, avalon.Y)) <= 150);
            // CHANGETECH sets the named tech to the event's number, so DEF becomes 3.
            Assert.Equal(3, P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.DEF).CurLevelValue);
            Assert.Equal(Player.AiType.STAGNANT, P(BLUE).Ai);
            // CHANGEPLAYER takes the owner from the first text and the AI type from the second.
            Assert.Equal("h", P(BLUE).Owner);
            // Red's event waits for Red's turn, and the MOVE event waits for round 2.
            Assert.Equal(1, P(RED).TechnologiesValue.GetTechType(TechDefItem.TechType.DEF).CurLevelValue);
            Assert.Equal(1, P(BLUE).TechnologiesValue.GetTechType(TechDefItem.TechType.MOVE).CurLevelValue);
            EventList events = Utility.mScenarioList.GetCurScenario().EventListValue;
            // The five added events are the last five in the list: the first three fired and the
            // last two did not.
            Assert.Equal(new[] { true, true, true, false, false },
                Enumerable.Range(events.GetCount() - 5, 5).Select(i => events.GetItem(i).ECompleted));
            Assert.Null(events.GetCurEventItem());
        }

        [Fact]
        public void LeaderDiedHandsTheHumanToTheLargestPlayerAndRevoltSplitsItsSecondStar() {
            NewGame();
            StarItem calyx = Star("Calyx");
            // Red gets a second star, Calyx, which the revolt then splits off.
            calyx.Owner = RED;
            calyx.Pop = 30;
            AddEvents(
                Event(EventItem.EVENTTYPE.LEADERDIED, BLUE, 1, "", "", "", 1, ""),
                Event(EventItem.EVENTTYPE.REVOLT, BLUE, 1, "YELLOW", "Rebels", "Free Rim", 0, ""));
            // One start of turn runs both events.
            Assert.True(mFix.RunUntil(() => Phase != WorkingValues.TurnPhase.START));

            // The human moved from Blue to Red, the largest player.
            Assert.Equal("c", P(BLUE).Owner);
            Assert.Equal("h", P(RED).Owner);
            Assert.False(Utility.mAllList.GetItem(0).HumanMember);
            Assert.True(Utility.mAllList.GetItem(1).HumanMember);
            // The revolt adds a fourth alliance, numbered 4. It is named by the event's third text
            // and holds one player named by the second.
            Assert.Equal(4, Utility.mAllList.GetCount());
            Alliance rebels = Utility.mAllList.GetItem(3);
            Assert.Equal("Free Rim", rebels.Name);
            Assert.Equal(4, rebels.AllNum);
            Assert.Equal("Rebels", rebels.PlList.GetItem(0).Name);
            // The first text names the rebels' side, which takes Calyx.
            Assert.Equal(Player.SideColor.YELLOW, calyx.Owner);
            Assert.Equal(25, calyx.Pop);
            Assert.Equal(RED, Star("Korvash").Owner);
            Assert.Equal(59, Star("Korvash").Pop);
            // The news is placed first in another player's messages.
            Assert.Equal("New alliance Free Rim has broken off from Red.", P(GREEN).MessageL[0]);
            Assert.Contains("Your leader died, but you inhabited the leader of Red", P(RED).MessageL);
            // Blue is a computer player now and gives its own orders.
            Assert.True(mFix.RunUntil(() => Phase == WorkingValues.TurnPhase.MOVEMENT));
            Assert.Same(P(BLUE), Utility.mAllList.GetCurPlayer());
        }

        [Fact]
        public void ComputerPlayersChooseResearchDesignSendFleetsSetSpendingAndEndTheirTurn() {
            NewGame();
            P(RED).TechnologiesValue.GetTechType(TechDefItem.TechType.ATK).CurLevelValue = 2;
            P(GREEN).TechnologiesValue.GetTechType(TechDefItem.TechType.ATK).CurLevelValue = 2;
            P(GREEN).Ai = Player.AiType.DORMANT;
            int classes = Utility.mClassList.GetCount();
            RunToBluesOrders();
            EndTurn();
            // Stops once Red has given its orders and its fleets start moving.
            Assert.True(mFix.RunUntil(() => Utility.mAllList.GetCurPlayer() == P(RED) && Phase == WorkingValues.TurnPhase.MOVEMENT));

            // Lowest tech first; a class for the new tech levels; ships to both empty stars in range.
            Assert.Equal(TechDefItem.TechType.DEF, P(RED).TechnologiesValue.CurrentAreaValue);
            // Red's new ATK level 2 brings one new design, added at the end of the class list.
            Assert.Equal(classes + 1, Utility.mClassList.GetCount());
            ShipClassItem designed = Utility.mClassList.GetItem(classes);
            Assert.Equal(new[] { 2, 1, 1 }, new[] { designed.Attack, designed.Defense, designed.Movement });
            Assert.Equal(RED, designed.Side);
            // Destinations of Red's fleets, sorted by name: one fleet to each empty star in range.
            Assert.Equal(new[] { "Calyx", "Vantor" }, Enumerable.Range(0, Utility.mFleetList.GetCount())
                .Select(i => Utility.mFleetList.GetItem(i)).Where(f => f.Side == RED)
                .Select(f => Utility.mStList.GetItem(Utility.mStList.FindSysAt(f.DestPos)).StarName).OrderBy(n => n));
            // Balanced weights at Korvash (pop 78 of 130, empty stars in range): growth 20, ships 80, research 30.
            StarItem korvash = Star("Korvash");
            // The weights sum to 130. Scaled to 100, 20 and 80 round down to 15 and 61, and 24 is
            // the rest of 100.
            Assert.Equal(new[] { 15, 61, 24 }, new[] { korvash.GrowPercentValue, korvash.ShipPercentValue, korvash.TechPercentValue });

            // A dormant computer player gives no orders but still ends its turn.
            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.CurrentRound == 2));
            // Green set its research to ATK, added no class, and left its home fleet's destination
            // at its own position.
            Assert.Equal(TechDefItem.TechType.ATK, P(GREEN).TechnologiesValue.CurrentAreaValue);
            Assert.Equal(classes + 1, Utility.mClassList.GetCount());
            Fleet greenHome = Utility.mFleetList.GetFleetID(3);
            Assert.Equal(greenHome.CurrentPos, greenHome.DestPos);
        }

        [Fact]
        public void InAdvancedGamesTerraformCompetesForResearchAtTwiceItsLevel() {
            mFix.StartNewGame(2);
            // Red's terraform comes first in its list: at level 2 it counts as 4, so ATK at 3 is lower.
            TechnologyList techs = P(RED).TechnologiesValue;
            // Terraform is moved to the front of the list. At level 2 a plain lowest-level pick
            // would choose it, so counting it as 4 must leave a level-3 tech, ATK, as the choice.
            TechnologyItem terraform = techs.GetTechType(TechDefItem.TechType.TERRAFORM);
            techs.TheListValue.Remove(terraform);
            techs.TheListValue.Insert(0, terraform);
            foreach (TechnologyItem t in techs.TheListValue)
                t.CurLevelValue = t == terraform ? 2 : 3;
            // Terraform starts as the current area, so the test sees Red change it.
            techs.CurrentAreaValue = TechDefItem.TechType.TERRAFORM;
            RunToBluesOrders();
            EndTurn();
            Assert.True(mFix.RunUntil(() => Utility.mAllList.GetCurPlayer() == P(RED) && Phase == WorkingValues.TurnPhase.MOVEMENT));
            Assert.Equal(TechDefItem.TechType.ATK, techs.CurrentAreaValue);
        }

        [Fact]
        public void AStarWrittenToAFileReadsBackWithItsDataAndANewStarsSpritesSitOnTheMap() {
            NewGame();
            RunToBluesOrders();
            // Avalon has grown since the scenario was loaded.
            StarItem avalon = Star("Avalon");
            // Round trip through a temporary file: ToString and the spending percentages must
            // match the live star.
            string file = System.IO.Path.GetTempFileName();
            Assert.True(avalon.WriteFile(file));
            StarItem read = new StarItem();
            Assert.True(read.ReadFile(file));
            System.IO.File.Delete(file);
            Assert.Equal(avalon.ToString(), read.ToString());
            Assert.Equal(new[] { avalon.GrowPercentValue, avalon.ShipPercentValue, avalon.TechPercentValue },
                new[] { read.GrowPercentValue, read.ShipPercentValue, read.TechPercentValue });

            // An unexplored star set up for a new game has its sprites where the map draws its name.
            StarItem star = new StarItem(300, 400);
            star.SetupUnexploredStar();
            Point starAt = star.StarSpriteValue.CenterPoint;
            Point planetAt = star.PlanetSpriteValue.CenterPoint;
            // GenerateSprite must not move the sprites that SetupUnexploredStar placed.
            star.GenerateSprite();
            Assert.Equal(star.StarSpriteValue.CenterPoint, starAt);
            Assert.Equal(star.PlanetSpriteValue.CenterPoint, planetAt);
        }

        [Fact]
        public void RemovingAStarKeepsTheSelectionOnItsStarAndTheMapStillDraws() {
            NewGame();
            RunToBluesOrders();
            StarList stars = Utility.mStList;
            StarItem picked = stars.GetItem(2);
            // Index 2 is selected and index 0 removed, so the selection must follow the star to
            // index 1.
            stars.CurIdxValue = 2;
            stars.RemoveAt(0);
            Assert.Same(picked, stars.GetCurrentItem());
            stars.CurIdxValue = stars.GetCount() - 1;
            // Removing the selected last star clears the selection to -1.
            stars.RemoveAt(stars.GetCount() - 1);
            Assert.Equal(-1, stars.CurIdxValue);
            // One frame must draw the map with no star selected.
            mFix.RunUntil(() => false, 1);
        }

        [Fact]
        public void TheFleetListAndPlayerListTestersPass() {
            // The fleet tester's IDs must not clash with a running game's fleets.
            FleetList live = Utility.mFleetList;
            Utility.mFleetList = new FleetList();
            try {
                Assert.True(FleetList.Tester());
            } finally {
                // Restored even if the tester fails, so later tests get the live fleets back.
                Utility.mFleetList = live;
            }
            Assert.True(PlayerList.Tester());
        }

        [Fact]
        public void AfterABattleBetweenComputersBlueCanStillEndItsTurn() {
            NewGame();
            RunToBluesOrders();
            // Green waits at Calyx, where Red sends a ship; no round-2 message takes Blue past the map first.
            StarItem calyx = Star("Calyx");
            Fleet green = Utility.mFleetList.GetFleetID(3);
            // Green's home fleet, ID 3, sits at Calyx with Calyx as its destination, so it stays
            // there.
            green.SetCurrentPos(new Vector2(calyx.X, calyx.Y));
            green.SetDest(calyx.X, calyx.Y);
            // Event 0 is the round-2 message.
            Utility.mScenarioList.GetCurScenario().EventListValue.GetItem(0).ECompleted = true;
            EndTurn();
            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.CurrentRound == 2 && Phase == WorkingValues.TurnPhase.ORDERS));
            // Green still holds Calyx after Red's ship arrives.
            Assert.Equal(GREEN, calyx.Owner);
            // End Turn is still offered after the background battle.
            Assert.Equal("endturn", mFix.MenuCommand(4, -1));
        }

        [Fact]
        public void PastTheEndRoundTheLeadingHumanAllianceSeesVictoryAndDoneReturnsToTitle() {
            NewGame();
            RunToBluesOrders();
            // Red and Green each end up with three stars.
            foreach (string name in new[] { "Miran", "Dunmore", "Ishtar", "Nexus" })
                Star(name).Owner = BLUE;
            // The last round itself is still played.
            Utility.mWorkingValues.CurrentRound = 60;
            EndTurn();
            // Stops at Red's turn past START, or earlier if the screen leaves the map, which the
            // next assert then rejects.
            Assert.True(mFix.RunUntil(() => Utility.mAllList.GetCurPlayer() == P(RED) && Phase != WorkingValues.TurnPhase.START
                || Utility.mCurrentScreen != Utility.GameScreen.MAIN));
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);

            // Once the round is past the end round, the victory screen follows.
            Utility.mWorkingValues.CurrentRound = 61;
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.VICTORY));
            Assert.Equal("Victory!", mFix.Field<string>(mFix.Field<Title>(Utility.mAllianceScreen, "mTitle"), "mText"));
            // Alliances are sorted with the leader first.
            Assert.Equal("Terran Accord", mFix.Field<Alliance[]>(Utility.mAllianceScreen, "mSortAll")[0].Name);
            // The victory screen offers no End Turn.
            Assert.Null(mFix.MenuCommand(4, -1));

            mFix.ClickSurface(Utility.mAllianceScreen, "mGoBackButton");
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
        }

        [Fact]
        public void WithOneAllianceLeftTheGameEndsInDefeatButShipsOnTheWayKeepASideIn() {
            NewGame();
            RunToBluesOrders();
            // Blue and Green lose every star, and their home fleets, 1 and 3, are removed.
            foreach (Player.SideColor side in new[] { BLUE, GREEN }) {
                for (int i = 0; i < Utility.mStList.GetCount(); i++) {
                    if (Utility.mStList.GetItem(i).Owner == side)
                        Utility.mStList.GetItem(i).Owner = Player.SideColor.INVALID;
                }
            }
            Utility.mFleetList.RemoveId(1);
            Utility.mFleetList.RemoveId(3);
            EndTurn();
            // Blue's relief squadron (round 3) still counts, so Red plays on; Green and Blue are skipped.
            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.CurrentRound == 2 && Utility.mAllList.GetCurPlayer() == P(RED)
                && Phase != WorkingValues.TurnPhase.START || Utility.mCurrentScreen != Utility.GameScreen.MAIN));
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            // Blue ran no start of turn, so it has no messages.
            Assert.Empty(P(BLUE).MessageL);

            // Marking the relief event as done leaves Blue with nothing, so only Red's alliance is
            // left.
            Utility.mScenarioList.GetCurScenario().EventListValue.GetItem(1).ECompleted = true;
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.VICTORY));
            // Blue, the human side, sees Defeat! with Red's Korvash Dominion leading.
            Assert.Equal("Defeat!", mFix.Field<string>(mFix.Field<Title>(Utility.mAllianceScreen, "mTitle"), "mText"));
            Assert.Equal("Korvash Dominion", mFix.Field<Alliance[]>(Utility.mAllianceScreen, "mSortAll")[0].Name);
        }
    }
}
