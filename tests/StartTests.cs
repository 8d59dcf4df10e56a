/*
 * Check what the fixture recorded when the program started, and that the File menu's exit command
 * ends the game and stops the main music.
 */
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
            Assert.Equal(SoundState.Playing, mFix.StartMusic);
            Assert.Equal(new string[] { "newscen", "load", null, "exit" }, mFix.StartFileCommands);
        }

        [Fact]
        public void FileExitEndsTheGame() {
            bool exiting = false;
            mFix.Game.Exiting += (sender, args) => exiting = true;
            // Menu 0, item 3 is the "exit" command from the startup list.
            mFix.ClickMenu(0, 3);
            // One frame lets the exit command run, so Exiting can be raised.
            mFix.Game.RunOneFrame();
            Assert.True(exiting);
            Assert.Equal(SoundState.Stopped, Utility.mMainMusicInstance.State);
        }
    }
}
