/*
 * Drive the new-scenario screen and then a new game through the shared fixture, using clicks on
 * the title menu and on select boxes, and check the screen state and the global lists the game
 * keeps in Utility. The second test reads the scenario file on its own and compares it with the
 * live game that StartNewGame builds from the same file. A change to the scenario file or to
 * new-game setup therefore shows up here.
 */
using System;
using System.Linq;
using MidaRo.ScXnaLib;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// Tests in the "game" collection run one at a time, and xUnit passes each of them the same
    /// GameFixture through the constructor, so they all share one fixture and the static Utility
    /// state.
    /// </summary>
    [Collection("game")]
    public class NewGameTests {
        private readonly GameFixture mFix;

        public NewGameTests(GameFixture aFix) {
            mFix = aFix;
        }

        /// <summary>
        /// Fetched again on every use, because choosing another complexity replaces the scenario
        /// box with a new object.
        /// </summary>
        private SelectBox Box(string aField) {
            return mFix.Field<SelectBox>(Utility.mNewScenarioScreen, aField);
        }

        [Fact]
        public void NewScenarioListsTheScenarioShowsItsDescriptionAndCancelReturnsToTitle() {
            // Menu 0, item 0 is the new-scenario command, the first of the startup commands that
            // StartTests checks.
            mFix.ClickMenu(0, 0);
            Assert.Equal(Utility.GameScreen.NEWSCEN, Utility.mCurrentScreen);
            Assert.Equal(new[] { "Basic", "Intermediate", "Advanced" },
                Enumerable.Range(0, 3).Select(i => Box("mChooseComplexityBox").GetItem(i).Desc));
            // Index 1, Intermediate, is already selected when the screen opens.
            Assert.Equal(1, Box("mChooseComplexityBox").CurIdx);
            Assert.Equal("Embers of the Rim", Box("mChooseScenarioBox").GetItem(0).Desc);
            // The scenario list must fit inside the window's client height.
            Assert.True(Box("mChooseScenarioBox").ScreenAreaValue.Bottom <= ScreenDimensions.mClientHeight);

            mFix.Click(Box("mChooseScenarioBox").GetItem(0).Rect.Center);
            Assert.Equal("Embers of the Rim", Box("mScenDescBox").GetItem(0).Desc);
            Assert.Contains("Three powers meet in a small cluster.",
                Box("mScenDescBox").TheList.Select(item => item.Desc));

            // Another complexity rebuilds the scenario list.
            SelectBox before = Box("mChooseScenarioBox");
            mFix.Click(Box("mChooseComplexityBox").GetItem(0).Rect.Center);
            Assert.NotSame(before, Box("mChooseScenarioBox"));
            Assert.Equal("Embers of the Rim", Box("mChooseScenarioBox").GetItem(0).Desc);

            mFix.ClickSurface(Utility.mNewScenarioScreen, "mCancelButton");
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
        }

        [Fact]
        public void StartGameMakesTheScenarioTheLiveGame() {
            Scenario file = new Scenario();
            Assert.True(file.ReadFile("Scenarios/EmbersOfTheRim.sce"));
            // StartNewGame takes a complexity index, and 0 is Basic, as the next assert checks.
            mFix.StartNewGame(0);
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal(ScenParam.ComplexityLevel.Basic, Utility.mScenarioList.GetCurScenario().Parameters.Complexity);
            Assert.Equal(file.AllianceListValue.GetCount(), Utility.mAllList.GetCount());
            Assert.Equal(file.FlList.GetCount(), Utility.mFleetList.GetCount());
            Assert.Equal(file.SqList.GetCount(), Utility.mStList.GetCount());
            Assert.Same(Utility.mAllList.GetItem(0).PlList.GetItem(0), Utility.mAllList.GetCurPlayer());

            // Unexplored stars are re-rolled within 20 of their place; home stars stay. Basic bars are 0/100/0.
            bool moved = false;
            for (int i = 0; i < file.SqList.GetCount(); i++) {
                StarItem from = file.SqList.GetItem(i);
                // Stars are matched by name, not by index, between the file and the live list.
                StarItem live = Utility.mStList.GetItem(Utility.mStList.FindName(from.StarName));
                Assert.True(Math.Abs(live.X - from.X) <= 20 && Math.Abs(live.Y - from.Y) <= 20);
                if (from.ExploredBy.Count > 0)
                    Assert.Equal((from.X, from.Y, from.Pop), (live.X, live.Y, live.Pop));
                else
                    moved |= live.X != from.X || live.Y != from.Y;
                Assert.Equal((0, 100, 0), (live.GrowPercentValue, live.ShipPercentValue, live.TechPercentValue));
            }
            // At least one unexplored star must really have moved, so the 20-unit check above is
            // not passed only by stars that kept their place.
            Assert.True(moved);

            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS));
            // The status line shows the round, the current side and its phase.
            Assert.Equal("Turn 1 --- Blue ORDERS", mFix.Field<string>(Utility.mMainScreen, "mDisplayStatus"));
        }
    }
}
