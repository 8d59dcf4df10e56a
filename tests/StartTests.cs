using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    [Collection("game")]
    public class StartTests {
        private readonly GameFixture mFix;

        public StartTests(GameFixture aFix) {
            mFix = aFix;
        }

        [Fact]
        public void StartsOnTitleScreenWithStartupCommands() {
            Assert.Equal(Utility.GameScreen.INTRO, mFix.StartScreen);
            Assert.Equal(SoundState.Playing, Utility.mMainMusicInstance.State);
            Assert.Equal(new string[] { "newscen", "load", null, "exit" }, mFix.StartFileCommands);
        }

        [Fact]
        public void NewScenarioStartsTheShippedGameOnTheMap() {
            mFix.StartNewGame();
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal(ScenParam.ComplexityLevel.Intermediate, Utility.mScenarioList.GetCurScenario().Parameters.Complexity);
            Assert.Equal(13, Utility.mStList.GetCount());
            Assert.Equal(1, Utility.mWorkingValues.CurrentRound);
            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS
                || Utility.mCurrentScreen != Utility.GameScreen.MAIN));
        }
    }
}
