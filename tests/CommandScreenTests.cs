/*
 * Plays the game's Command and Help screens through the shared GameFixture the way a player would.
 * Most tests start a new game at Blue's orders, open a screen by clicking its menu item, then
 * check the screen's private fields, read by reflection, against the model in Utility's static
 * lists. All tests in the "game" collection share one Game1, so each test builds its own starting
 * state by starting a new game. Changes a test makes to tech levels, classes or messages stay in
 * force only until the next new game. Several tests end by checking that the menu 4 title gives
 * "endturn" again once the sub-screen is closed.
 */
using System.Collections;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidaRo.ScXnaLib;
using Xunit;

namespace MidaRo.DelusReach.Tests {
    /// <summary>
    /// The Command menu's screens (Technology, Ship Design, Messages, Prod Report, Alliances) and the
    /// Help menu's About and Instructions, reached from their menu items as a player does.
    /// </summary>
    [Collection("game")]
    public class CommandScreenTests {
        /// <summary>
        /// The collection-wide fixture; the game it holds outlives each test, so its state carries
        /// from one test to the next.
        /// </summary>
        private readonly GameFixture mFix;

        public CommandScreenTests(GameFixture aFix) {
            mFix = aFix;
        }

        /// <summary>
        /// Reads mTechDraws from the Technology screen on every call rather than keeping it, so it
        /// follows whatever the screen holds at that moment.
        /// </summary>
        private TechDrawItem Column(TechDefItem.TechType aType) {
            TechDrawList draws = mFix.Field<TechDrawList>(Utility.mTechnologyScreen, "mTechDraws");
            return draws.GetType(aType);
        }

        /// <summary>
        /// Takes object because only the private mIsHighlighted field is read, whatever the
        /// button's type.
        /// </summary>
        private bool Highlighted(object aButton) {
            return mFix.Field<bool>(aButton, "mIsHighlighted");
        }

        private SelectBox ClassesBox() {
            return mFix.Field<SelectBox>(Utility.mShipDesignScreen, "mExistingClassesBox");
        }

        /// <summary>
        /// Counts the side's classes in the global class list, not in the screen's select box, so
        /// it also sees classes added or scrapped behind the screen's back.
        /// </summary>
        private int SideClassCount(Player.SideColor aSide) {
            return Utility.mClassList.TheList.Count(c => c.Side == aSide);
        }

        /// <summary>
        /// Sends one Backspace for each character now in the name box, then one key press per
        /// character. The shift state lives in Utility.keyboardStateCurrent, so upper-case letters
        /// are pressed with LeftShift held there.
        /// </summary>
        private void TypeName(string aName) {
            MyTextBox box = mFix.Field<MyTextBox>(Utility.mShipDesignScreen, "mClassNameBox");
            for (int i = box.Text.Length; i > 0; i--)
                mFix.Game.HandlePressedKey(Keys.Back);
            foreach (char c in aName) {
                Utility.keyboardStateCurrent = char.IsUpper(c) ? new KeyboardState(Keys.LeftShift) : new KeyboardState();
                // Letters map by their offset from 'a' (for example 'H' gives 'h' - 'a' = 7, so
                // Keys.A + 7 is Keys.H), and a space maps to Keys.Space.
                mFix.Game.HandlePressedKey(c == ' ' ? Keys.Space : Keys.A + (char.ToLower(c) - 'a'));
            }
            // Releases the shift so later input in other tests does not read as upper case.
            Utility.keyboardStateCurrent = new KeyboardState();
        }

        [Fact]
        public void TechnologyShowsEachTechsNextLevelAndAClickMakesItTheResearchArea() {
            Player blue = mFix.StartAtOrders(1);
            TechnologyList techs = blue.TechnologiesValue;
            TechnologyItem def = techs.GetTechType(TechDefItem.TechType.DEF);
            // Progress leaves one point more than a turn's research: the turns are rounded up to 2.
            int cost = Utility.mScenarioList.GetCurScenario().TechDefsValue
                .GetExtendedTech(TechDefItem.TechType.DEF, def.CurLevelValue + 1).AdjustedTechCost(def);
            // Worked example: with a cost of 100 and 30 research a turn, progress is set to 69,
            // which leaves 31 points and therefore two turns.
            def.ProgressValue = cost - Utility.mStList.GetTecProduction(blue.Side) - 1;

            // Menu 1 is the Command menu; its item 1 opens Technology.
            mFix.ClickMenu(1, 1);
            Assert.Equal(Utility.GameScreen.TECHNOLOGY, Utility.mCurrentScreen);
            TechDrawList draws = mFix.Field<TechDrawList>(Utility.mTechnologyScreen, "mTechDraws");
            // At complexity row 1 there are exactly three columns, in ATK, DEF, MOVE order.
            Assert.Equal(new[] { TechDefItem.TechType.ATK, TechDefItem.TechType.DEF, TechDefItem.TechType.MOVE },
                Enumerable.Range(0, draws.GetCount()).Select(i => draws[i].TypeValue));
            Assert.Equal("Cur:  Level " + def.CurLevelValue, Column(TechDefItem.TechType.DEF).CurLineValue);
            Assert.Equal("Level " + (def.CurLevelValue + 1) + "   (2 turns)", Column(TechDefItem.TechType.DEF).ResLineValue);
            // While the Technology screen is open, the menu 4 title gives no command.
            Assert.Null(mFix.MenuCommand(4, -1));

            // Clicking the centre of a column's check box makes that tech the research area and
            // leaves only its box highlighted.
            mFix.Click(Column(TechDefItem.TechType.DEF).CheckBoxValue.ScreenAreaValue.Center);
            Assert.Equal(TechDefItem.TechType.DEF, techs.CurrentAreaValue);
            Assert.Equal(new[] { false, true, false },
                Enumerable.Range(0, draws.GetCount()).Select(i => draws[i].CheckBoxValue.IsHighlighted));

            // The choice lives in the player's TechnologyList, so it is still highlighted after
            // going back and reopening the screen.
            mFix.ClickSurface(Utility.mTechnologyScreen, "mGoBackButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal("endturn", mFix.MenuCommand(4, -1));
            mFix.ClickMenu(1, 1);
            Assert.True(Column(TechDefItem.TechType.DEF).CheckBoxValue.IsHighlighted);
        }

        [Fact]
        public void AdvancedAddsTerraformAndAFullyResearchedTechCannotBeTheResearchArea() {
            // Complexity row 2 adds TERRAFORM as a fourth column.
            Player blue = mFix.StartAtOrders(2);
            TechnologyList techs = blue.TechnologiesValue;
            TechDefList defs = Utility.mScenarioList.GetCurScenario().TechDefsValue;
            TechnologyItem terra = techs.GetTechType(TechDefItem.TechType.TERRAFORM);
            // Probes levels upward until GetExtendedTech returns null; if levels 1 to 5 are
            // defined, top ends at 5. The probe starts from level 1.
            int top = 1;
            while (defs.GetExtendedTech(TechDefItem.TechType.TERRAFORM, top + 1) != null)
                top++;
            // The maxed tech is made the stored area before the screen opens, so the test sees the
            // screen move it elsewhere.
            terra.CurLevelValue = top;
            techs.CurrentAreaValue = TechDefItem.TechType.TERRAFORM;

            mFix.ClickMenu(1, 1);
            TechDrawList draws = mFix.Field<TechDrawList>(Utility.mTechnologyScreen, "mTechDraws");
            Assert.Equal(4, draws.GetCount());
            Assert.Equal("None", Column(TechDefItem.TechType.TERRAFORM).ResLineValue);
            // The stored area moves to the first tech that still has a level to research.
            Assert.Equal(TechDefItem.TechType.ATK, techs.CurrentAreaValue);
            Assert.True(Column(TechDefItem.TechType.ATK).CheckBoxValue.IsHighlighted);

            // A click on a fully researched tech's box changes neither the stored area nor the
            // highlight.
            mFix.Click(Column(TechDefItem.TechType.TERRAFORM).CheckBoxValue.ScreenAreaValue.Center);
            Assert.Equal(TechDefItem.TechType.ATK, techs.CurrentAreaValue);
            Assert.False(Column(TechDefItem.TechType.TERRAFORM).CheckBoxValue.IsHighlighted);
        }

        [Fact]
        public void ShipDesignAddsTheProposedClassUnderTheTypedNameAndDeletesTheCheckedOne() {
            Player blue = mFix.StartAtOrders(1);
            TechnologyList techs = blue.TechnologiesValue;
            mFix.ClickMenu(1, 2);
            Assert.Equal(Utility.GameScreen.SHIPDESIGN, Utility.mCurrentScreen);
            // The proposed class takes its attack, defence and movement from the player's current
            // ATK, DEF and MOVE levels.
            ShipClassItem proposed = mFix.Field<ShipClassItem>(Utility.mShipDesignScreen, "mProposedClass");
            Assert.Equal((techs.GetTechType(TechDefItem.TechType.ATK).CurLevelValue, techs.GetTechType(TechDefItem.TechType.DEF).CurLevelValue,
                techs.GetTechType(TechDefItem.TechType.MOVE).CurLevelValue), (proposed.Attack, proposed.Defense, proposed.Movement));
            // The offered name is checked to differ from every class name in the list.
            string offered = mFix.Field<MyTextBox>(Utility.mShipDesignScreen, "mClassNameBox").Text;
            Assert.DoesNotContain(Utility.mClassList.TheList, c => c.ShipClass == offered);
            // The box lists Blue's classes in list order, as their summary strings.
            Assert.Equal(Utility.mClassList.TheList.Where(c => c.Side == blue.Side).Select(c => c.ToSummaryString()),
                ClassesBox().TheList.Select(item => item.Desc));

            // The scenario's first class has the starting levels: the same stats are refused.
            int before = Utility.mClassList.GetCount();
            // Levels are still the starting ones here, so Add leaves the class count unchanged.
            mFix.ClickSurface(Utility.mShipDesignScreen, "mAddButton");
            Assert.Equal(before, Utility.mClassList.GetCount());

            // A researched defence level gives a new design, added under the typed name.
            techs.GetTechType(TechDefItem.TechType.DEF).CurLevelValue++;
            // Going back and reopening lets the screen propose a class with the raised defence
            // level.
            mFix.ClickSurface(Utility.mShipDesignScreen, "mGoBackButton");
            mFix.ClickMenu(1, 2);
            TypeName("Star Hawk");
            mFix.ClickSurface(Utility.mShipDesignScreen, "mAddButton");
            int idx = Utility.mClassList.FindClass(blue.Side, "Star Hawk");
            Assert.True(idx >= 0);
            Assert.Equal(techs.GetTechType(TechDefItem.TechType.DEF).CurLevelValue, Utility.mClassList.GetItem(idx).Defense);
            // The newly added class becomes the box's current row.
            Assert.Equal(Utility.mClassList.GetItem(idx).ToSummaryString(), ClassesBox().TheList[ClassesBox().CurIdx].Desc);

            // Delete takes the checked (new) class out of the side's classes, whole name and all.
            mFix.ClickSurface(Utility.mShipDesignScreen, "mDeleteButton");
            // Delete removes the current (new) class from the list, which brings the count back to
            // its first value.
            Assert.Equal(-1, Utility.mClassList.FindClass(blue.Side, "Star Hawk"));
            Assert.Equal(before, Utility.mClassList.GetCount());
            Assert.DoesNotContain(ClassesBox().TheList, item => item.Desc.StartsWith("Star Hawk"));

            mFix.ClickSurface(Utility.mShipDesignScreen, "mGoBackButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal("endturn", mFix.MenuCommand(4, -1));
        }

        [Fact]
        public void ShipDesignRefusesASameNameASeventhClassAndDeletingTheLastClass() {
            Player blue = mFix.StartAtOrders(1);
            TechnologyList techs = blue.TechnologiesValue;
            // MOVE is raised so the stats differ from every existing class, leaving the clash of
            // names as the only reason to refuse.
            string existing = Utility.mClassList.TheList.First(c => c.Side == blue.Side).ShipClass;
            techs.GetTechType(TechDefItem.TechType.MOVE).CurLevelValue++;

            // Same name, other stats.
            mFix.ClickMenu(1, 2);
            int count = SideClassCount(blue.Side);
            TypeName(existing);
            mFix.ClickSurface(Utility.mShipDesignScreen, "mAddButton");
            Assert.Equal(count, SideClassCount(blue.Side));

            // Six classes is the most a side may have.
            for (int i = count; i < ShipClassList.MAX_CLASSES; i++)
                Utility.mClassList.AddItem(new ShipClassItem("filler" + i, blue.Side, i, 3, 1));
            // Reopening makes the screen see the filler classes.
            mFix.ClickSurface(Utility.mShipDesignScreen, "mGoBackButton");
            mFix.ClickMenu(1, 2);
            TypeName("seventh");
            mFix.ClickSurface(Utility.mShipDesignScreen, "mAddButton");
            Assert.Equal(ShipClassList.MAX_CLASSES, SideClassCount(blue.Side));
            Assert.Equal(-1, Utility.mClassList.FindClass(blue.Side, "seventh"));

            // The last class of a side stays.
            while (SideClassCount(blue.Side) > 1) {
                ShipClassItem gone = Utility.mClassList.TheList.Last(c => c.Side == blue.Side);
                Utility.ScrapClass(blue.Side, gone.ShipClass);
            }
            mFix.ClickSurface(Utility.mShipDesignScreen, "mGoBackButton");
            mFix.ClickMenu(1, 2);
            // With a single class, Delete keeps it, both in the list and in the box.
            mFix.ClickSurface(Utility.mShipDesignScreen, "mDeleteButton");
            Assert.Equal(1, SideClassCount(blue.Side));
            Assert.Equal(1, ClassesBox().GetCount());
        }

        [Fact]
        public void MessagesAndProdReportListThePlayersLinesAndOkReturnsInTheirPhase() {
            Player blue = mFix.StartAtOrders(1);
            // Replaces Blue's messages with two known lines so the box contents can be compared
            // exactly.
            blue.MessageL.Clear();
            blue.MessageL.Add("first line");
            blue.MessageL.Add("second line");
            // A local function reads the box field again at every use instead of holding one
            // instance.
            SelectBox Box() => mFix.Field<SelectBox>(Utility.mMessageScreen, "mScenDescBox");

            mFix.ClickMenu(1, 3);
            Assert.Equal(Utility.GameScreen.MESSAGE, Utility.mCurrentScreen);
            Assert.Equal(new[] { "first line", "second line" }, Box().TheList.Select(item => item.Desc));
            // The Messages screen's OK is its mStartButton; it returns to the map still in the
            // ORDERS phase.
            mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal(WorkingValues.TurnPhase.ORDERS, Utility.mWorkingValues.TurnPhaseValue);

            // Prod Report opens the same message screen and fills the same box, this time from
            // ProdMessageL.
            mFix.ClickMenu(1, 4);
            Assert.Equal(blue.ProdMessageL, Box().TheList.Select(item => item.Desc));
            Assert.Contains(Box().TheList, item => item.Desc.StartsWith("Avalon>"));
            mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);

            // At the start of Blue's next turn its messages come up by themselves; OK resumes that turn.
            mFix.Click(mFix.MenuPoint(4, -1));
            Assert.True(mFix.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.MESSAGE
                && Utility.mAllList.GetCurPlayer() == blue, 5000));
            Assert.Equal(blue.MessageL, Box().TheList.Select(item => item.Desc));
            mFix.ClickSurface(Utility.mMessageScreen, "mStartButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            // OK here returns in ORDERS_S, which later frames turn into ORDERS.
            Assert.Equal(WorkingValues.TurnPhase.ORDERS_S, Utility.mWorkingValues.TurnPhaseValue);
            Assert.True(mFix.RunUntil(() => Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS));
        }

        [Fact]
        public void AlliancesAreShownMostSystemsFirstAndGoBackHighlightsAndReturns() {
            mFix.StartAtOrders(1);
            int n = Utility.mAllList.GetCount();
            // Alliance i owns i + 1 systems, so the last alliance owns the most and the shown
            // order is expected reversed.
            for (int i = 0; i < n; i++)
                Utility.mAllList.GetItem(i).SysOwned = i + 1;

            mFix.ClickMenu(1, 0);
            Assert.Equal(Utility.GameScreen.ALLIANCE, Utility.mCurrentScreen);
            Alliance[] shown = mFix.Field<Alliance[]>(Utility.mAllianceScreen, "mSortAll");
            Assert.Equal(Enumerable.Range(0, n).Reverse().Select(i => Utility.mAllList.GetItem(i).Name), shown.Select(a => a.Name));
            Assert.Null(mFix.MenuCommand(4, -1));

            object goBack = mFix.Field<object>(Utility.mAllianceScreen, "mGoBackButton");
            // Hovering over the button's centre sets its highlight, and moving to 600, 600 clears
            // it again.
            Point center = mFix.SurfaceCenter(Utility.mAllianceScreen, "mGoBackButton");
            mFix.MoveTo(center.X, center.Y);
            Assert.True(Highlighted(goBack));
            mFix.MoveTo(600, 600);
            Assert.False(Highlighted(goBack));

            mFix.ClickSurface(Utility.mAllianceScreen, "mGoBackButton");
            Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
            Assert.Equal("endturn", mFix.MenuCommand(4, -1));
        }

        [Fact]
        public void HelpShowsAboutAndTheInstructionsReadFromHelpXml() {
            // File > New Scenario is opened before Help > About.
            mFix.ClickMenu(0, 0);
            mFix.ClickMenu(2, 0);
            Assert.Equal(Utility.GameScreen.ABOUT, Utility.mCurrentScreen);
            Title title = mFix.Field<Title>(Utility.mAboutScreen, "mTitle");
            Assert.Equal("About Delus Reach", mFix.Field<string>(title, "mText"));
            Assert.Equal("Copyright 2011-2015 by Jordan Vale", mFix.Field<string>(Utility.mAboutScreen, "mText"));
            // While About is open, the File menu's third item gives no command.
            Assert.Equal(new[] { "newscen", "load", null, "exit" },
                new[] { mFix.MenuCommand(0, 0), mFix.MenuCommand(0, 1), mFix.MenuCommand(0, 2), mFix.MenuCommand(0, 3) });

            mFix.ClickMenu(2, 1);
            Assert.Equal(Utility.GameScreen.INSTRUC, Utility.mCurrentScreen);
            // Instructions shows the very HelpList held by Utility, with one page for each Page
            // element under the root of XML/help.xml.
            HelpList help = mFix.Field<HelpList>(Utility.mInstrucScreen, "mHelp");
            Assert.Same(Utility.mHelpList, help);
            XmlDocument doc = new XmlDocument();
            doc.Load("XML/help.xml");
            Assert.Equal(doc.DocumentElement.SelectNodes("Page").Count, mFix.Field<IList>(help, "mPages").Count);
            Assert.True(mFix.Field<IList>(help, "mPages").Count > 0);
        }
    }
}
