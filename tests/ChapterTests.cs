/*
 * Drives the game end to end through Play, which runs text scripts of taps, swipes, key presses
 * and waits and returns what show prints, then checks screens, labels and saved values on the
 * game's singletons. Chapter tests play real stages with the solutions stored in SaveManager,
 * while testMode runs load one-off boards through Board and compare the cells left after a swipe.
 * Each test builds its own Play inside using, so it is disposed when the test ends, and later
 * asserts in a test rely on the money, unlocks and saves made by its earlier steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChapterTests
{
    /// <summary>
    /// Chapters are numbered from 1 here as on screen, while chapterStagesList is zero-based, so
    /// Chapter(1) is element 0; each entry's stage.solution is the swipe string that clears it.
    /// </summary>
    static ChapterStage[] Chapter(int chapter)
    {
        return SaveManager.Instance.chapterStagesList[chapter - 1];
    }

    [Fact]
    public void AChapterIsPlayedStageByStageAndCounted()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            Assert.Equal("1-1", ScreenManager.Instance.screenIngame.labelStage.text);
            // Playing the stored solution completes 1-1: the level-complete screen opens, 250
            // coins are credited and the second stage unlocks.
            play.Swipes(Chapter(1)[0].stage.solution);
            Assert.Same(ScreenManager.Instance.screenLevelComplete, ScreenManager.Instance.currentScreen);
            Assert.Equal(250, SaveManager.Instance.Money);
            Assert.True(Chapter(1)[1].unlocked);
            // Stages 2 to 4 (indices 1 to 3) are reached with ButtonNext; after the fourth,
            // ButtonNext goes back to stage select instead, matching the 4/4 label checked below.
            for (int i = 1; i < 4; i++)
            {
                play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
                Assert.Equal("1-" + (i + 1), ScreenManager.Instance.screenIngame.labelStage.text);
                play.Swipes(Chapter(1)[i].stage.solution);
            }
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
            Assert.Same(ScreenManager.Instance.screenStageSelect, ScreenManager.Instance.currentScreen);
            // Stage buttons are numbered from 00, so 03 is the fourth stage, which show lists with
            // (star) once it has been completed.
            Assert.Contains("ScreenStageSelect.ButtonStage 03 (star)", play.Run("show"));
            play.Run("tap ScreenStageSelect.ButtonBack\nwait 1");
            Assert.Equal("4/4", ScreenManager.Instance.screenChapterSelect.buttonsChapter[0].labelStages.text);
            Assert.Equal(4, SaveManager.Instance.qtyChapterStagesCompleted);

            // A stage completed before pays nothing; Restart and Menu leave the level.
            play.Run("tap ScreenChapterSelect.ButtonChapter Chapter 1\nwait 1\ntap ScreenStageSelect.ButtonStage 00\nwait 2");
            play.Swipes(Chapter(1)[0].stage.solution);
            // 700 is the balance left by the four first completions, so the replay adds nothing to
            // it.
            Assert.Equal(700, SaveManager.Instance.Money);
            play.Run("tap ScreenLevelComplete.ButtonRestart\nwait 2");
            // Restart sets the stepped-floor count back to 0, so the solution below is played from
            // the stage's start.
            Assert.Equal(0, GameManager.Instance.qtyEmptyFloorStepped);
            play.Swipes(Chapter(1)[0].stage.solution);
            play.Run("tap ScreenLevelComplete.ButtonMenu\nwait 2");
            Assert.Same(ScreenManager.Instance.screenStageSelect, ScreenManager.Instance.currentScreen);
        }
    }

    /// <summary>
    /// Test mode plays a stage made for the test; the board is shown as `show` prints it.
    /// </summary>
    static string Board(Play play, string stage, string swipes)
    {
        // The test layout gets the "90/" prefix before GetStageByString parses it into a stage for
        // LoadStage.
        StageManager.Instance.LoadStage(FileReader.Instance.GetStageByString("90/" + stage));
        play.Swipes(swipes);
        string shown = play.Run("show");
        // Rows are taken from the lines after the one containing "stepped", so show must print
        // that word or Substring throws; blank lines are dropped, runs of spaces become one and
        // rows are joined with commas, the same "cell cell,cell cell" form as the layout passed
        // in.
        return string.Join(",", shown.Substring(shown.IndexOf("stepped")).Split('\n').Skip(1).Where(l => l != string.Empty).Select(l => string.Join(" ", l.Split(' ').Where(c => c != string.Empty))));
    }

    [Fact]
    public void SlidesStopAtEdgesBlocksSteppedFloorsAndOtherCharacters()
    {
        using (Play play = new Play(testMode: true))
        {
            play.Run("wait 1");
            // A lone slide runs to the edge and each cell it leaves becomes FS: PN goes from
            // column 1 to column 4 of "PN E E E".
            Assert.Equal("FS FS FS PN", Board(play, "4x1/PN E E E", "r"));
            // B stops the slide in the cell just before it.
            Assert.Equal("FS PN B E", Board(play, "4x1/PN E B E", "r"));
            // Worked: PN starts at row 2 column 1, u takes it to row 1, r to column 3, d to row 2,
            // and l stops at column 2 because column 1 was already stepped; labelCurrentIndex then
            // reads 2x2.
            Assert.Equal("FS FS FS,FS PN FS", Board(play, "3x2/E E E,PN E E", "urdl"));
            Assert.Equal("2x2", GameManager.Instance.labelCurrentIndex.text);
            // One swipe moves every character: the PN in column 1 is already at the edge, and the
            // one in column 3 slides left until it meets it.
            Assert.Equal("PN PN FS E", Board(play, "4x1/PN E PN E", "l"));
            // PI ends one cell left of where it began, against the swipe, while PN moves right,
            // and both stop side by side, leaving FS in columns 1 and 4.
            Assert.Equal("FS PN PI FS", Board(play, "4x1/PN E E PI", "r"));
        }
    }

    [Fact]
    public void PortalsArrowsMagnetsAndBarriersSteerTheSlide()
    {
        using (Play play = new Play(testMode: true))
        {
            play.Run("wait 1");
            // PN enters the P in row 1 and comes out of the P in row 2, keeping its rightward
            // slide as far as column 3.
            Assert.Equal("FS P E,E P PN", Board(play, "3x2/PN P E,E P E", "r"));
            // At DD in column 3 the slide turns down and runs to row 3, stepping the cell in row 2
            // on the way.
            Assert.Equal("FS FS DD,E E FS,E E PN", Board(play, "3x3/PN E DD,E E E,E E E", "r"));
            // The slide stops in column 2 and PN ends on the M cell below it.
            Assert.Equal("FS FS E,E PN E", Board(play, "3x2/PN E E,E M E", "r"));
            // BH stops a downward slide before it and BV lets one through, while BV stops a
            // rightward slide, so each barrier blocks a single axis.
            Assert.Equal("PN,BH,E", Board(play, "1x3/PN,BH,E", "d"));
            Assert.Equal("FS,FS,PN", Board(play, "1x3/PN,BV,E", "d"));
            Assert.Equal("PN BV E", Board(play, "3x1/PN BV E", "r"));
        }
    }

    [Fact]
    public void ALockedChapterIsBoughtWithEnoughCoinsOnly()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            // With too few coins, tapping the locked chapter opens the bank popup instead of
            // buying it.
            play.Run("tap ScreenMainMenu.ButtonPlay\nwait 1\ncenter Chapter 2\ntap ScreenChapterSelect.ButtonChapter Chapter 2\nwait 1");
            Assert.Equal("You need 800 more coins.", PopupBankManager.Instance.labelMessage.text);
            play.Run("tap PopupBankManager.ButtonBuy\nwait 1");
            Assert.Same(ScreenManager.Instance.screenShop, ScreenManager.Instance.currentScreen);
            play.Run("tap ScreenShop.ButtonBack\nwait 1");
            // The trip to the shop buys nothing, so chapter 2, index 1, stays locked.
            Assert.False(SaveManager.chaptersUnlocked[1]);

            // Worked: buying takes 1000 down to 100, so the price is 900, and the earlier 800
            // shortfall means the balance was 100 at that point.
            SaveManager.Instance.Money = 1000;
            play.Run("tap ScreenChapterSelect.ButtonChapter Chapter 2\nwait 1");
            Assert.Equal(100, SaveManager.Instance.Money);
            Assert.True(SaveManager.chaptersUnlocked[1]);
            Assert.Equal("0/4", ScreenManager.Instance.screenChapterSelect.buttonsChapter[1].labelStages.text);
            // The tap that buys only unlocks; a further tap is needed to enter the chapter's stage
            // select.
            play.Run("tap ScreenChapterSelect.ButtonChapter Chapter 2\nwait 1");
            Assert.Same(ScreenManager.Instance.screenStageSelect, ScreenManager.Instance.currentScreen);
            Assert.Equal("Wider Floors", ScreenManager.Instance.screenStageSelect.labelChapterName.text);
        }
    }

    [Fact]
    public void ASolutionShowsTheNextMoveAndMarksAWrongOne()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            play.Swipes(Chapter(1)[0].stage.solution);
            // ButtonNext opens 1-2 and one move is made before UseSolution; the checks below show
            // the level restarted, with the step count at 0 and the first hint right.
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2\nswipe right\nwait 1\ntap ScreenIngame.ButtonSolution\nwait 1\ntap ScreenIngame.ButtonUseSolution\nwait 2");
            Assert.Equal(0, SaveManager.Instance.Solutions);
            Assert.Equal(0, GameManager.Instance.qtyEmptyFloorStepped);
            Assert.Contains("hint: right", play.Run("show"));
            play.Swipes("u");
            // A swipe off the solution turns the hint to "wrong move" until ButtonRestart brings
            // back the first step.
            Assert.Contains("hint: wrong move", play.Run("show"));
            play.Run("tap ScreenIngame.ButtonRestart\nwait 2");
            Assert.Contains("hint: right", play.Run("show"));
            play.Swipes("r");
            Assert.Contains("hint: up", play.Run("show"));
            // r followed by ulurd is the whole solution, rulurd, and completing it saves "11011"
            // under Stg2.
            play.Swipes("ulurd");
            Assert.Equal("11011", ES2.Load<string>("Stg2"));

            // With no solution left the buy popup opens, and the store declines.
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2\ntap ScreenIngame.ButtonSolution\nwait 1\ntap ScreenIngame.ButtonBuySolution Button Buy 1\nwait 1");
            Assert.Equal("The payment was declined.", PopupBankManager.Instance.labelMessage.text);
            Assert.Equal(0, SaveManager.Instance.Solutions);
        }
    }

    [Fact]
    public void TheSixthRestartOffersHelp()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            // The button is checked before each of restarts 1 to 6, so it stays absent through
            // five restarts and must appear after the sixth for the tap below.
            for (int i = 1; i <= 6; i++)
            {
                Assert.DoesNotContain("ScreenIngame.ButtonNeedHelp", play.Run("show"));
                play.Run("tap ScreenIngame.ButtonRestart\nwait 1");
            }
            play.Run("tap ScreenIngame.ButtonNeedHelp\nwait 1");
            Assert.True(ScreenManager.Instance.screenIngame.popupAskSolutionObjects.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheOtherThemeIsSavedUnderItsKey()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            play.Run("tap ScreenIngame.ButtonHalloween\nwait 1");
            Assert.Contains("Night theme", play.Run("show"));
            Assert.True(ES2.Load<bool>("NightActive"));
            // otherThemeActive is true after play.Restart, so the choice saved under NightActive
            // is read back.
            play.Restart();
            Assert.True(StageManager.Instance.otherThemeActive);
            play.Run("wait 3\ntap ScreenMainMenu.ButtonPlay\nwait 1\ntap ScreenChapterSelect.ButtonChapter Chapter 1\nwait 1\ntap ScreenStageSelect.ButtonStage 00\nwait 2\ntap ScreenIngame.ButtonHalloween\nwait 1");
            Assert.Contains("normal theme", play.Run("show"));
            Assert.False(ES2.Load<bool>("NightActive"));
        }
    }

    [Fact]
    public void TheBackKeyStepsBackAndLeavesAStageOnlyOnASecondPress()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            ScreenManager screens = ScreenManager.Instance;
            // An escape right after a swipe leaves the level alone, and so does one pressed three
            // seconds later; only the press that follows half a second after it returns to stage
            // select.
            play.Run("swipe right\nwait 1\nkey escape\nwait 0.5");
            Assert.Same(screens.screenIngame, screens.currentScreen);
            play.Run("wait 3\nkey escape\nwait 0.5");
            Assert.Same(screens.screenIngame, screens.currentScreen);
            play.Run("key escape\nwait 1");
            Assert.Same(screens.screenStageSelect, screens.currentScreen);
            play.Run("key escape\nwait 1");
            Assert.Same(screens.screenChapterSelect, screens.currentScreen);
            play.Run("key escape\nwait 1");
            Assert.Same(screens.screenMainMenu, screens.currentScreen);
            // About takes two escapes to close, while Options, Customize and Workshop close on
            // one.
            play.Run("tap ScreenMainMenu.ButtonAbout\nwait 1\nkey escape\nwait 1");
            Assert.Same(screens.screenAbout, screens.currentScreen);
            play.Run("key escape\nwait 1");
            Assert.Same(screens.screenMainMenu, screens.currentScreen);
            foreach (string screen in new[] { "Options", "Customize", "Workshop" })
            {
                play.Run("tap ScreenMainMenu.Button" + screen + "\nwait 1\nkey escape\nwait 1");
                Assert.Same(screens.screenMainMenu, screens.currentScreen);
            }
            // Escape on the main menu opens a quit question; a second escape closes it, and no
            // "Quit" text reaches the output.
            play.Run("key escape\nwait 1");
            Assert.Equal("Quit the game?", PopupDalrimex.Instance.labelMessage.text);
            play.Run("key escape\nwait 1");
            Assert.Same(screens.screenMainMenu, screens.currentScreen);
            Assert.DoesNotContain("Quit", play.output.ToString());

            // A screen shown over a stacked one takes the place of both.
            play.Run("tap ScreenMainMenu.ButtonOptions\nwait 1");
            screens.Show(screens.screenChapterSelect);
            play.Run("wait 1");
            Assert.Equal(new IScreen[] { screens.screenChapterSelect }, screens.openScreens);
            Assert.False(screens.screenOptions.gameObject.activeSelf);
        }
    }
}
