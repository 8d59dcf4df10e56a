using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidaRo.ScXnaLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// One game for all tests, started in the folder that holds its content, XML and scenarios. The
    /// pointer and clicks reach it the way Game1.GetInput hands them on: GetMouseArea, then
    /// HandleMouseMove when the area changed, then HandleMouseClick.
    /// </summary>
    public class GameFixture : IDisposable {
        public Game1 Game { get; }
        // What the first frame showed: the screen, and the command of each File menu item (null if inactive).
        public Utility.GameScreen StartScreen { get; }
        public string[] StartFileCommands { get; }
        public Microsoft.Xna.Framework.Audio.SoundState StartMusic { get; }

        public GameFixture() {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = new Game1();
            // One update a frame, so no one-update phase is passed over when a busy machine falls behind.
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
            StartScreen = Utility.mCurrentScreen;
            StartMusic = Utility.mMainMusicInstance.State;
            StartFileCommands = new string[] { MenuCommand(0, 0), MenuCommand(0, 1), MenuCommand(0, 2), MenuCommand(0, 3) };
        }

        public void Dispose() {
            Game.Dispose();
        }

        public void MoveTo(int aX, int aY) {
            Mouse.SetPosition(aX, aY);
            Utility.mouseStatePrevious = Utility.mouseStateCurrent;
            Utility.mouseStateCurrent = new MouseState(aX, aY, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released);
            SurfaceItem area;
            int x, y;
            Game.GetMouseArea(out area, out x, out y);
            if (Utility.mCurrentArea != area || Utility.mCurrentX != x || Utility.mCurrentY != y)
                Game.HandleMouseMove(area, x, y);
        }

        public void Click(int aX, int aY) {
            MoveTo(aX, aY);
            typeof(Game1).GetMethod("HandleMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Game, null);
        }

        public void Click(Point aPoint) {
            Click(aPoint.X, aPoint.Y);
        }

        /// <summary>The centre of a screen's own surface (a button, box or bar), read from its field.</summary>
        public Point SurfaceCenter(object aScreen, string aField) {
            return Field<SurfaceItem>(aScreen, aField).ScreenAreaValue.Center;
        }

        public T Field<T>(object aObject, string aField) {
            return (T)aObject.GetType().GetField(aField, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .GetValue(aObject);
        }

        public void ClickSurface(object aScreen, string aField) {
            Click(SurfaceCenter(aScreen, aField));
        }

        /// <summary>File > New Scenario, the shipped scenario at the given complexity row, Start Game.</summary>
        public void StartNewGame(int aComplexityRow = 1) {
            ClickMenu(0, 0);
            SelectBox complexity = Field<SelectBox>(Utility.mNewScenarioScreen, "mChooseComplexityBox");
            Click(complexity.GetItem(aComplexityRow).Rect.Center);
            SelectBox scenarios = Field<SelectBox>(Utility.mNewScenarioScreen, "mChooseScenarioBox");
            Click(scenarios.GetItem(0).Rect.Center);
            ClickSurface(Utility.mNewScenarioScreen, "mStartButton");
        }

        /// <summary>A new game, run until the human (Blue) gives orders on the map in round 1.</summary>
        public Player StartAtOrders(int aComplexityRow = 1) {
            StartNewGame(aComplexityRow);
            Assert.True(RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS));
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal(Player.SideColor.BLUE, Utility.mAllList.GetCurPlayer().Side);
            return Utility.mAllList.GetCurPlayer();
        }

        /// <summary>Runs frames (update and draw) until the condition holds, at most aFrames.</summary>
        public bool RunUntil(Func<bool> aDone, int aFrames = 2000) {
            for (int i = 0; i < aFrames; i++) {
                if (aDone())
                    return true;
                Game.RunOneFrame();
            }
            return aDone();
        }

        /// <summary>Finds the point of menu aMenu's title (aItem -1) or of its item aItem on the menu bar.</summary>
        public Point MenuPoint(int aMenu, int aItem) {
            for (int y = 0; y < 60; y += 2) {
                for (int x = 0; x < 1280; x += 4) {
                    if (BarArea(x, y) == new Point(aMenu, -1)) {
                        if (aItem == -1)
                            return new Point(x, y);
                        MoveTo(x, y);
                        for (int iy = y; iy < 600; iy += 2) {
                            if (BarArea(x + 8, iy) == new Point(aMenu, aItem))
                                return new Point(x + 8, iy);
                        }
                    }
                }
            }
            throw new Exception("menu " + aMenu + " item " + aItem + " not found");
        }

        /// <summary>Opens the menu and clicks its item, as a player does.</summary>
        public void ClickMenu(int aMenu, int aItem) {
            Point title = MenuPoint(aMenu, -1);
            MoveTo(title.X, title.Y);
            Click(MenuPoint(aMenu, aItem));
        }

        /// <summary>The command the menu item gives, null when it is inactive.</summary>
        public string MenuCommand(int aMenu, int aItem) {
            Point p = MenuPoint(aMenu, aItem);
            MoveTo(p.X, p.Y);
            string cmd = Utility.mMenuBar.GetCommand(Utility.mCurrentX, Utility.mCurrentY);
            MoveTo(1200, 1000);
            return cmd;
        }

        private Point BarArea(int aX, int aY) {
            int x, y;
            Utility.mMenuBar.GetMouseArea(new MouseState(aX, aY, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released), out x, out y);
            return new Point(x, y);
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> {
    }
}
