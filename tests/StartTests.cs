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
            Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
            Assert.Equal(SoundState.Playing, Utility.mMainMusicInstance.State);
            // File: New Scenario, Load Game, Save Game, Exit; Command: Alliances; Help: About; End Turn.
            Assert.Equal("newscen", mFix.MenuCommand(0, 0));
            Assert.Equal("load", mFix.MenuCommand(0, 1));
            Assert.Null(mFix.MenuCommand(0, 2));
            Assert.Equal("exit", mFix.MenuCommand(0, 3));
            Assert.Null(mFix.MenuCommand(1, 0));
            Assert.Equal("about", mFix.MenuCommand(2, 0));
            Assert.Null(mFix.MenuCommand(4, -1));
        }
    }
}
