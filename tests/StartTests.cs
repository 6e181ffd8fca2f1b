/*
 * Checks how the game starts. A normal start reaches the main menu with its music, the
 * cross-promotion ad and then the daily reward. Test mode opens a stage chosen by typed id, and
 * progress is kept across a restart. A final test replays every stage's stored solution. Each test
 * drives a Play through scripted commands and then reads the singleton managers, ES2 keys and,
 * where a server runs, its view count.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartOpensTheMainMenuWithItsMusicTheCrossAdThenTheDueReward()
    {
        using (Play play = new Play(withServer: true))
        {
            play.Run("wait 3");
            Assert.False(EventManager.Instance.minigame1.gameObject.activeSelf);
            ScreenManager screens = ScreenManager.Instance;
            Assert.Same(screens.screenMainMenu, screens.currentScreen);
            Assert.Equal(0f, screens.widgetLoading.alpha);
            Assert.Equal("menu loop", SoundManager.GetCurrentAudioSource().clip.name);
            // A start without interaction records that login was declined.
            Assert.True(ES2.Load<bool>("DeclinedLogin"));
            Assert.True(screens.screenMainMenu.popupCrossAd.activeSelf);
            // Exactly one ad view reaches the server during the start.
            Assert.Equal(1, play.server.AdViews);

            play.Run("tap ScreenMainMenu.ButtonCloseAd\nwait 1");
            // Closing the ad is what opens the daily rewards screen.
            Assert.Same(screens.screenDailyRewards, screens.currentScreen);
        }
    }

    [Fact]
    public void TestModeStartsInGameAndLoadsTheTypedStage()
    {
        using (Play play = new Play(testMode: true))
        {
            // Typing into the stage input loads that stage directly and shows the developer
            // content.
            play.Run("wait 1\ntype StageManager.InputSelectStage 3");
            Assert.True(ScreenManager.Instance.screenIngame.devContent.activeSelf);
            Assert.Equal(3, StageManager.Instance.currentStageOriginal.id);
            // Next, Next, Previous from stage 3 gives 3 + 1 + 1 - 1 = 4.
            play.Run("tap ScreenManager.ButtonNext\ntap ScreenManager.ButtonNext\ntap ScreenManager.ButtonPrevious");
            Assert.Equal(4, StageManager.Instance.currentStageOriginal.id);
        }
    }

    [Fact]
    public void ARestartKeepsCoinsAndTheCompletedStage()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.OpenStage(1, 1);
            // Solving 1-1 by its own solution completes it before the restart.
            play.Swipes(StageManager.Instance.currentStageOriginal.solution);
            int money = SaveManager.Instance.Money;

            play.Restart();
            play.Run("wait 3");
            Assert.Equal(money, SaveManager.Instance.Money);
            Assert.True(SaveManager.Instance.chapterStagesList[0][0].stage.Completed);
            // Completing stage 1 unlocks only the next stage: the second is open and the third
            // stays locked.
            Assert.True(SaveManager.Instance.chapterStagesList[0][1].unlocked);
            Assert.False(SaveManager.Instance.chapterStagesList[0][2].unlocked);
        }
    }

    [Fact]
    public void EveryChapterStageIsSolvedByItsOwnSolution()
    {
        using (Play play = new Play(testMode: true))
        {
            play.Run("wait 1");
            // Each stage is loaded by its id through the test-mode input and solved by its own
            // solution.
            foreach (Stage stage in StageManager.Instance.stagesList)
            {
                play.Run("type StageManager.InputSelectStage " + stage.id + "\nwait 1");
                play.Swipes(stage.solution);
                // A stage counts as solved when more empty floor has been stepped on than the
                // stage holds. The stage id in the message names the failing stage.
                Assert.True(GameManager.Instance.qtyEmptyFloorStepped > GameManager.Instance.currentStage.qtyEmptyFloor, "stage " + stage.id);
            }
        }
    }
}
