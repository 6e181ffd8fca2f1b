/*
 * Checks the main menu's features, each test on a fresh data folder. They cover the daily reward
 * streak, the video reward, kept options and language, the About screen's skin, the menu's links,
 * sign-in and quit prompt, and the share sheet for solved and workshop levels. LastRewardAgo
 * rewrites the saved collection time and streak day, then starts the program again. That lets a
 * test stand a chosen number of hours after the last collection. Results are read from saved
 * values, manager state and the text the program prints.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Starts again as if the last reward had been collected hours ago, on that streak day.
    /// </summary>
    static void LastRewardAgo(Play play, int hours, int day)
    {
        // Saves the local time from hours ago as a string under the key read for the last
        // collection, with the streak day beside it.
        ES2.Save(DateTime.Now.AddHours(-hours).ToString(), "TimeRewardLocal");
        ES2.Save(day, "RewardDay");
        // Starts again so the saved values are read; the wait covers start-up.
        play.Restart();
        play.Run("wait 3");
    }

    [Fact]
    public void TheDailyRewardIsPaidOnceADayAlongItsStreak()
    {
        using (Play play = new Play())
        {
            // Collecting day 1's reward gives 100 coins and moves the streak to day 2.
            play.ToMainMenu();
            Assert.Equal(100, SaveManager.Instance.Money);
            Assert.Equal(2, ES2.Load<int>("RewardDay"));
            // The next reward's notification is due 21 hours on, compared to the hour.
            Assert.Contains("Notification 0 scheduled for " + DateTime.Now.AddHours(21).ToString("yyyy-MM-dd HH"), play.output.ToString());
            // Started again the same day, the program stays on the main menu without the reward
            // screen.
            play.Restart();
            play.Run("wait 3");
            Assert.Same(ScreenManager.Instance.screenMainMenu, ScreenManager.Instance.currentScreen);

            LastRewardAgo(play, 22, 2);
            Assert.Same(ScreenManager.Instance.screenDailyRewards, ScreenManager.Instance.currentScreen);
            // Day 2's reward, taken doubled, adds 300: 100 to 400.
            play.Run("wait 2\ntap ScreenDailyRewards.Button2xReward\nwait 2");
            Assert.Equal(400, SaveManager.Instance.Money);

            LastRewardAgo(play, 22, 5);
            play.Run("tap ScreenDailyRewards.ButtonCollect\nwait 2");
            // Day 5 pays 2 solutions and the streak returns to day 1.
            Assert.Equal(2, SaveManager.Instance.Solutions);
            Assert.Equal(1, ES2.Load<int>("RewardDay"));

            // A reward left a whole day after it was due starts the streak again.
            LastRewardAgo(play, 50, 4);
            play.Run("tap ScreenDailyRewards.ButtonCollect\nwait 2");
            // Day 1's 100 coins are paid again, 400 to 500, and the streak moves to day 2.
            Assert.Equal(500, SaveManager.Instance.Money);
            Assert.Equal(2, ES2.Load<int>("RewardDay"));
        }
    }

    [Fact]
    public void AWatchedVideoPaysItsCoinsOnceClaimed()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.Restart();
            // The first request finds no video; after two seconds one is available.
            play.Run("wait 2.5\ntap ScreenMainMenu.ButtonPlay\nwait 0.5\ntap ScreenChapterSelect.ButtonWatchVideo\nwait 0.5");
            Assert.Equal("No videos available right now.", PopupDalrimex.Instance.labelMessage.text);
            play.Run("tap PopupDalrimex.ButtonOk\nwait 2\ntap ScreenChapterSelect.ButtonWatchVideo\nwait 0.5");
            // The shown coins are added only on Claim: 100 before, 200 after.
            Assert.Equal("The video earned you 100 coins!", PopupBankManager.Instance.labelMessage.text);
            Assert.Equal(100, SaveManager.Instance.Money);
            play.Run("tap PopupBankManager.ButtonClaim\nwait 2");
            Assert.Equal(200, SaveManager.Instance.Money);

            play.Run("tap ScreenChapterSelect.ButtonChapter Chapter 1\nwait 1\ntap ScreenStageSelect.ButtonStage 00\nwait 2");
            // Solving chapter 1's first stage adds to the balance; with the next claimed video it
            // reaches 450.
            play.Swipes(StageManager.Instance.currentStageOriginal.solution);
            play.Run("tap ScreenChapterSelect.ButtonWatchVideo\nwait 0.5\ntap PopupBankManager.ButtonClaim\nwait 2");
            Assert.Equal(450, SaveManager.Instance.Money);
        }
    }

    [Fact]
    public void OptionsAreKeptAndTheLanguageChangesTheLabels()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            // One tap each turns music and sound off and switches to Spanish chapter names.
            play.Run("tap ScreenMainMenu.ButtonOptions\nwait 1\ntap ScreenOptions.ButtonMusic\ntap ScreenOptions.ButtonSound\ntap ScreenOptions.ButtonLanguage");
            Assert.Equal(0f, SoundManager.musicVolume);
            Assert.Equal("Primeros pasos", ScreenManager.Instance.screenChapterSelect.buttonsChapter[0].labelChapterName.text);
            // All three settings are read back from the save after restarting.
            play.Restart();
            Assert.False(SaveManager.Instance.Music);
            Assert.Equal(0f, SoundManager.musicVolume);
            Assert.False(SaveManager.Instance.Sound);
            Assert.Equal(0f, SoundManager.sfxVolume);
            Assert.Equal("Spanish", Localization.language);

            // The workshop's search shows the test button after the code TESTX.
            play.Run("wait 3\ntap ScreenMainMenu.ButtonWorkshop\nwait 1\ntap ScreenWorkshop.ButtonSearch\ntype ScreenWorkshop.inputStageCode testx\nwait 1\ntap PopupDalrimex.ButtonOk\nwait 1\ntap ScreenWorkshop.ButtonCloseSearch\ntap ScreenWorkshop.ButtonBack\nwait 1\ntap ScreenMainMenu.ButtonOptions\nwait 1\ntap ScreenMainMenu.ButtonTest\nwait 1");
            Assert.Contains("Share sheet: \"Teste\" with a screenshot", play.output.ToString());
        }
    }

    [Fact]
    public void AboutUnlocksItsSkinOnceAndOpensItsLinks()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.Run("tap ScreenMainMenu.ButtonAbout\nwait 1");
            // The first visit to About unlocks its skin and shows a popup.
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinAbout].unlocked);
            // A second visit opens About directly, with no popup.
            play.Run("tap ScreenPopup.ButtonOk\nwait 1\ntap ScreenAbout.ButtonMusic\ntap ScreenAbout.ButtonBack\nwait 1\ntap ScreenMainMenu.ButtonAbout\nwait 1");
            Assert.Same(ScreenManager.Instance.screenAbout, ScreenManager.Instance.currentScreen);
            Assert.Contains("OpenURL http://www.musician.example", play.output.ToString());
        }
    }

    [Fact]
    public void TheMainMenuExtrasAskForSignInLinkOutAndAskBeforeQuitting()
    {
        using (Play play = new Play(withServer: true))
        {
            play.Run("wait 3\ntap ScreenMainMenu.ButtonClickAd\nwait 1");
            // The ad click is counted by the server and opens its link.
            Assert.Equal(1, play.server.AdClicks);
            Assert.Contains("OpenURL http://www.example.com/", play.output.ToString());
            play.Run("tap ScreenDailyRewards.ButtonCollect\nwait 2\ntap ScreenMainMenu.ButtonSocial\nwait 1");
            // Clears the saved flag so the check below shows it set again.
            ES2.Save(false, "DeclinedLogin");
            play.Run("tap ScreenMainMenu.ButtonLeaderboard\ntap ScreenMainMenu.ButtonCloseSocialPopup\nwait 1\ntap ScreenMainMenu.ButtonFacebook");
            // Closing the social popup without signing in saves the decline.
            Assert.True(ES2.Load<bool>("DeclinedLogin"));
            Assert.False(ScreenManager.Instance.screenMainMenu.socialPopup.gameObject.activeSelf);
            Assert.Contains("OpenURL http://fb.com/ExampleStudio", play.output.ToString());
            // Escape asks before quitting: No keeps the program running, Yes quits.
            play.Run("key escape\nwait 1\ntap PopupDalrimex.ButtonNo\nwait 1");
            Assert.DoesNotContain("\nQuit", play.output.ToString());
            play.Run("key escape\nwait 1\ntap PopupDalrimex.ButtonYes\nwait 1");
            Assert.Contains("\nQuit", play.output.ToString());
        }
    }

    [Fact]
    public void SharingALevelOpensTheSheetAndBringsTheScreensBack()
    {
        using (Play play = new Play())
        {
            // Saves two workshop levels before start; My Levels lists them as 000 and 001.
            SaveManager.Instance.SaveMyStage("1000/4x4/PN E E E,B B B E,E E E E,E B B B/rdld");
            SaveManager.Instance.SaveMyStage("1001/4x4/PN E BH M,E E E E,E E E E,E E E E/r");
            play.ToMainMenu();
            play.OpenStage(1, 1);
            play.Swipes(StageManager.Instance.currentStageOriginal.solution);
            play.Run("tap ScreenLevelComplete.ButtonShare\nwait 1");
            Assert.Contains("Share sheet: \"I solved this level! \" with a screenshot", play.output.ToString());
            // After the screenshot, the level complete and in-game screens are back and the
            // screenshot content is hidden.
            Assert.True(ScreenManager.Instance.screenLevelComplete.gameObject.activeSelf);
            Assert.True(ScreenManager.Instance.screenIngame.gameObject.activeSelf);
            Assert.False(ScreenManager.Instance.screenshotContent.gameObject.activeSelf);

            play.Run("tap ScreenLevelComplete.ButtonMenu\nwait 1\ntap ScreenStageSelect.ButtonBack\nwait 1\ntap ScreenChapterSelect.ButtonBack\nwait 1\ntap ScreenMainMenu.ButtonWorkshop\nwait 1\ntap ScreenWorkshop.ButtonMyLevels\nwait 1\ntap ScreenWorkshop.ButtonShareMyLevel 000\nwait 1");
            // A workshop level's share text carries its code, and the workshop screen stays shown.
            Assert.Contains("Share sheet: \"Try my level, code 000RS!\" with a screenshot", play.output.ToString());
            Assert.True(ScreenManager.Instance.screenWorkshop.gameObject.activeSelf);

            // A picture drawn after one with a barrier and a magnet shows neither.
            play.Run("tap ScreenWorkshop.ButtonShareMyLevel 001\nwait 1\ntap ScreenWorkshop.ButtonShareMyLevel 000\nwait 1");
            Assert.DoesNotContain(ScreenManager.Instance.screenshotContent.stageParentPosition.Cast<Transform>(), t => t.gameObject.activeSelf && (t.name.StartsWith("Barrier") || t.name.StartsWith("Magnet")));
        }
    }
}
