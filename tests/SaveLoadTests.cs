/*
 * Exercise saving and loading games through the load/save screen, along with the XML round trips
 * the save format relies on. Helpers type into the name box with simulated key presses, play turns
 * through any message screens, and turn the live game into the XML a save would hold, so that two
 * games can be compared as strings. Tests that create .sav files in the Scenarios folder delete
 * them in a finally block. They also set file times, because the save list puts the newest save
 * first and each test needs a known order.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidaRo.ScXnaLib;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    [Collection("game")]
    public class SaveLoadTests {
        private readonly GameFixture mFix;

        public SaveLoadTests(GameFixture aFix) {
            mFix = aFix;
        }

        private MyTextBox NameBox() {
            return mFix.Field<MyTextBox>(Utility.mLoadSaveScreen, "mSaveNameBox");
        }

        /// <summary>
        /// On the load/save screen the list of saves is the box named mChooseScenarioBox.
        /// </summary>
        private SelectBox SaveList() {
            return mFix.Field<SelectBox>(Utility.mLoadSaveScreen, "mChooseScenarioBox");
        }

        private StatusBar Status() {
            return mFix.Field<StatusBar>(Utility.mLoadSaveScreen, "mStatusBar");
        }

        private void Press(Keys aKey) {
            // The keyboard state is set before the key is handled, so any code that reads the
            // state sees this key as pressed.
            Utility.keyboardStateCurrent = new KeyboardState(aKey);
            mFix.Game.HandlePressedKey(aKey);
        }

        /// <summary>Clicks the name box, empties it from its end and types aName (lower-case letters).</summary>
        private void TypeName(string aName) {
            // The click focuses the box. Right is then pressed once per character to put the caret
            // at the end, so the same number of Back presses deletes the whole text, for example 9
            // of each for "roundtrip".
            mFix.Click(NameBox().ScreenArea.Center);
            int length = NameBox().Text.Length;
            for (int i = 0; i < length; i++) {
                Press(Keys.Right);
            }
            for (int i = 0; i < length; i++) {
                Press(Keys.Back);
            }
            foreach (char c in aName) {
                // Keys.A to Keys.Z are consecutive, so 'r' becomes Keys.A + 17, which is Keys.R.
                // Only lower-case letters map correctly this way.
                Press(Keys.A + (c - 'a'));
            }
        }

        /// <summary>The live game as a save would hold it.</summary>
        private string LiveGame() {
            Scenario cur = Utility.mScenarioList.GetCurScenario();
            Scenario copy = new Scenario();
            // A fresh Scenario receives the current scenario's parameters, events and tech
            // definitions together with the live game, which gives one string per game. The
            // NotEqual check later shows that this string changes with the live game.
            Utility.SaveToScenario(cur.Parameters, cur.EventListValue, cur.TechDefsValue, copy);
            return copy.ToXML();
        }

        /// <summary>End Turn, then frames until the human's orders of aRound, with each message screen closed by OK.</summary>
        private bool PlayTo(int aRound) {
            // Waits for the current orders phase first, so End Turn is never clicked while the
            // previous turn is still running.
            mFix.RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS);
            // Menu 4 with no item is End Turn, the command that MenuCommand reports as "endturn".
            mFix.ClickMenu(4, -1);
            return mFix.RunUntil(() => {
                // A message screen appears at the start of any turn that has messages. Pressing OK
                // on each one lets the turn go on until the wanted round's orders.
                if (Utility.mCurrentScreen == Utility.GameScreen.MESSAGE)
                    mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
                return Utility.mCurrentScreen == Utility.GameScreen.MAIN && Utility.mWorkingValues.CurrentRound == aRound
                    && Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS;
            });
        }

        [Fact]
        public void SavedGameLoadsBackAndPlaysOn() {
            string file = "Scenarios/roundtrip.sav";
            try {
                // Intermediate game (index 1), played on to round 2 so that the save holds a round
                // past the first.
                mFix.StartNewGame(1);
                Assert.True(PlayTo(2));
                // A fleet order, a standing relocation order and a spending split, all to be kept.
                Fleet fleet = Utility.mFleetList.GetItem(0);
                StarItem target = Utility.mStList.GetItem(Utility.mStList.FindName("Miran"));
                fleet.DestPos = new Vector2(target.X, target.Y);
                StarItem home = Utility.mStList.GetItem(Utility.mStList.FindName("Avalon"));
                home.SetSpending(10, 50, 40);
                home.RelocTo = target;
                // Captured before saving, so the loaded game can be compared with exactly this
                // state.
                string saved = LiveGame();

                // File menu item 2 opens the save screen. At startup this slot has no command.
                mFix.ClickMenu(0, 2);
                Assert.Equal(Utility.GameScreen.SAVE, Utility.mCurrentScreen);
                TypeName("roundtrip");
                mFix.ClickSurface(Utility.mLoadSaveScreen, "mLoadSaveButton");
                Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
                Assert.True(File.Exists(file));

                // Another game is running when the save is loaded.
                mFix.StartNewGame(0);
                Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS));
                // Guards the final comparison: the new game must differ from the saved one, so an
                // equal string after loading shows that the load replaced it.
                Assert.NotEqual(saved, LiveGame());
                mFix.ClickMenu(0, 1);
                Assert.Equal(Utility.GameScreen.LOAD, Utility.mCurrentScreen);
                // Each line is the file's last write time, then " --- ", then the name without
                // .sav. Single fails if the save is listed twice or not at all.
                SelectItem line = SaveList().TheList.Single(item => item.Desc.EndsWith(" --- roundtrip"));
                Assert.Equal(File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm") + " --- roundtrip", line.Desc);
                // The line is selected first, and Load then acts on the selected save.
                mFix.Click(line.Rect.Center);
                mFix.ClickSurface(Utility.mLoadSaveScreen, "mLoadSaveButton");

                Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
                Assert.Equal(saved, LiveGame());
                Assert.Equal((2, WorkingValues.TurnPhase.ORDERS), (Utility.mWorkingValues.CurrentRound, Utility.mWorkingValues.TurnPhaseValue));
                // The fleet order comes back as a position, and the relocation order comes back as
                // a reference to the live Miran star object.
                Assert.Equal(new Vector2(target.X, target.Y), Utility.mFleetList.GetItem(0).DestPos);
                Assert.Same(Utility.mStList.GetItem(Utility.mStList.FindName("Miran")),
                    Utility.mStList.GetItem(Utility.mStList.FindName("Avalon")).RelocTo);
                // The map acts for the loaded game's player, as after a fresh start of the program.
                Assert.Same(Utility.mAllList.GetCurPlayer(), mFix.Field<Player>(Utility.mMainScreen, "curPlayer"));
                Assert.Equal("Turn 2 --- Blue ORDERS", mFix.Field<string>(Utility.mMainScreen, "mDisplayStatus"));
                // The loaded game must also play through a whole turn.
                Assert.True(PlayTo(3));
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void GameXmlStringsReadBack() {
            mFix.StartNewGame(1);
            string xml = LiveGame();
            // The whole game must give identical XML after a round trip. The lists below compare
            // only their item counts.
            Assert.Equal(xml, new Scenario().FromXML(xml).ToXML());
            Assert.Equal(Utility.mScenarioList.GetCount(), Utility.mScenarioList.FromXML(Utility.mScenarioList.ToXML()).GetCount());
            Assert.Equal(Utility.mAllList.GetCount(), Utility.mAllList.FromXML(Utility.mAllList.ToXML()).GetCount());
            Assert.Equal(Utility.mClassList.GetCount(), Utility.mClassList.FromXML(Utility.mClassList.ToXML()).GetCount());
            PlayerList players = Utility.mAllList.GetItem(0).PlList;
            Assert.Equal(players.GetCount(), players.FromXML(players.ToXML()).GetCount());
            EventList events = Utility.mScenarioList.GetCurScenario().EventListValue;
            Assert.Equal(events.GetCount(), events.FromXML(events.ToXML()).GetCount());
        }

        [Fact]
        public void SaveRefusesAnEmptyNameAndOverwritesAPickedSave() {
            string file = "Scenarios/picked.sav";
            try {
                // Dated a day ahead so it heads the save list. Its content is replaced when the
                // test saves over it.
                File.WriteAllText(file, "old");
                File.SetLastWriteTime(file, DateTime.Now.AddDays(1));
                mFix.StartNewGame(1);
                mFix.ClickMenu(0, 2);
                Assert.Equal(Utility.GameScreen.SAVE, Utility.mCurrentScreen);
                int saves = Directory.GetFiles("Scenarios", "*.sav").Length;

                // An empty name only clears the box, leaving nothing to save under.
                TypeName("");
                mFix.ClickSurface(Utility.mLoadSaveScreen, "mLoadSaveButton");
                Assert.Equal(Utility.GameScreen.SAVE, Utility.mCurrentScreen);
                Assert.Equal(("New Save Name is empty.", Color.Red), (Status().Text, Status().TextColor));
                // No file was written for the empty name.
                Assert.Equal(saves, Directory.GetFiles("Scenarios", "*.sav").Length);

                // The newest save heads the list; picking it saves over it.
                mFix.Click(SaveList().GetItem(0).Rect.Center);
                mFix.ClickSurface(Utility.mLoadSaveScreen, "mLoadSaveButton");
                Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
                Scenario read = new Scenario();
                // The overwritten file now reads as a scenario holding the live round.
                Assert.True(read.ReadFile(file));
                Assert.Equal(Utility.mWorkingValues.CurrentRound, read.MiscVarsValue.CurrentRound);
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void UnreadableSaveIsReportedAndTheGameStays() {
            string older = "Scenarios/older.sav";
            string broken = "Scenarios/broken.sav";
            try {
                // older is dated a day back, so it sorts last. broken is dated a day ahead, so it
                // sorts first and is already selected when the screen opens.
                File.WriteAllText(older, "<Scenario>");
                File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));
                File.WriteAllText(broken, "not a saved game");
                File.SetLastWriteTime(broken, DateTime.Now.AddDays(1));
                mFix.StartNewGame(1);
                AllianceList live = Utility.mAllList;

                mFix.ClickMenu(0, 1);
                string[] lines = SaveList().TheList.Select(item => item.Desc).ToArray();
                Assert.EndsWith(" --- broken", lines[0]);
                Assert.EndsWith(" --- older", lines[lines.Length - 1]);
                // The newest is picked already.
                mFix.ClickSurface(Utility.mLoadSaveScreen, "mLoadSaveButton");
                Assert.Equal(Utility.GameScreen.LOAD, Utility.mCurrentScreen);
                Assert.Equal(("Unable to read saved game 'broken.sav'", Color.Red), (Status().Text, Status().TextColor));
                // Same instance: the failed load left the live alliance list untouched.
                Assert.Same(live, Utility.mAllList);
            } finally {
                File.Delete(older);
                File.Delete(broken);
            }
        }
    }
}
