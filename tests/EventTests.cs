/*
 * Drives the events screen and the three event minigames through Play's typed commands, with the
 * server's clock frozen at a chosen hour after its event epoch. StartAt builds each test's Play
 * and leaves it on the events screen. The other helpers read that screen's labels and button
 * order, open an event by its shown position and id, and play each minigame: Minigame1 by hold
 * length, Minigame2 by tapping on landing and Minigame3 by swiping at the nearest enemy. Tests
 * move time by replacing the server clock and by waiting, then check scores, coins, prizes and
 * which screen is current.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The events screen and the three minigames, with the server's clock set so that a chosen event
/// runs: with 72-hour events, event 1 runs from hour 0, event 2 from 72, event 3 from 144.
/// </summary>
public class EventTests
{
    /// <summary>
    /// Returns a Play whose server gives turns of eventHours each and whose clock answers the epoch
    /// plus hours, already on the events screen; the final assertion makes every caller start from
    /// that screen.
    /// </summary>
    static Play StartAt(double hours, int eventHours = 72)
    {
        Play play = new Play(withServer: true);
        play.server.EventHours = eventHours;
        // The clock returns a constant, so waits never move server time; tests reassign Clock to
        // jump ahead, while on-screen countdowns still fall as game time passes.
        play.server.Clock = () => GameServer.EventEpoch.AddHours(hours);
        // The constructor started the program before these settings were made, so it is started
        // again on the same data folder to fetch the configured schedule.
        play.Restart();
        // Closes the start ad, collects the daily reward a fresh data folder has due, then opens
        // the events screen; each wait covers a screen transition.
        play.Run("wait 3\ntap ScreenMainMenu.ButtonCloseAd\nwait 3\ntap ScreenDailyRewards.ButtonCollect\nwait 2\ntap ScreenMainMenu.ButtonEvents\nwait 2");
        Assert.Same(ScreenManager.Instance.screenEvents, ScreenManager.Instance.currentScreen);
        return play;
    }

    /// <summary>
    /// Indexes buttonsEvent by event id counted from one, not by shown position; label is the last
    /// word of the label's name, Title or Time.
    /// </summary>
    static string EventLabel(int id, string label)
    {
        return ScreenManager.Instance.screenEvents.buttonsEvent[id - 1].FindChild("Button/Button Content/Time Remaining/Label " + label).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Sorting the grid's children by x gives left-to-right order; each name begins with its
    /// position, as 0Button Event 2.
    /// </summary>
    static string[] Order()
    {
        return ScreenManager.Instance.screenEvents.gridTransform.Cast<Transform>().OrderBy(t => t.localPosition.x).Select(t => t.name).ToArray();
    }

    /// <summary>
    /// Builds the same name Order returns. A tap on an unselected event only selects it, while the
    /// event shown first is already selected when the screen opens.
    /// </summary>
    static void Open(Play play, int position, int id)
    {
        play.Run("tap ScreenEvents.ButtonEvent " + position + "Button Event " + id + "\nwait 1.5");
    }

    /// <summary>
    /// Charges for hold seconds, then launches; here a 0.5 hold scores 100, 0.3 scores 50 and 0.1
    /// scores 10, and the 2-second wait lets each shot land.
    /// </summary>
    static void Launch(Play play, string hold)
    {
        play.Run("press down Minigame1\nwait " + hold + "\npress up Minigame1\nwait 2");
    }

    /// <summary>
    /// Each launch uses the 0.5 hold worth 100, so five make 500.
    /// </summary>
    static void Launches(Play play, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Launch(play, "0.5");
        }
    }

    /// <summary>
    /// Each launch uses the 0.1 hold worth 10.
    /// </summary>
    static void Weak(Play play, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Launch(play, "0.1");
        }
    }

    /// <summary>
    /// Taps as the character lands on the trampoline.
    /// </summary>
    static void BounceOnLanding(Play play, Minigame2 game)
    {
        // The short wait moves on from the bounce just tapped, so the loop below waits for the
        // next descent.
        play.Run("wait 0.1");
        // Steps in 0.01-second waits until the character is at or below y -50, then taps; this
        // loop has no step limit.
        while (game.player.localPosition.y > -50f)
        {
            play.Run("wait 0.01");
        }
        play.Run("press down Minigame2\npress up Minigame2");
    }

    /// <summary>
    /// Swipes towards the nearest enemy in reach until the score is reached.
    /// </summary>
    static void Strike(Play play, Minigame3 game, int target)
    {
        // Capped at 5000 steps, so a score that never reaches target ends in the failed assertion
        // below.
        for (int i = 0; i < 5000 && game.score < target; i++)
        {
            // Picks the closest active enemy within 60 units of the panel's origin, or null when
            // none is in reach.
            Transform near = game.panelEnemies.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.localPosition.magnitude <= 60f).OrderBy(t => t.localPosition.magnitude).FirstOrDefault();
            Vector3 at = near == null ? Vector3.zero : near.localPosition;
            // Swipes along the larger axis of the enemy's offset: at (30, -50), |x| < |y| and y is
            // negative, so the swipe is down; with nothing in reach it waits 0.05 seconds.
            play.Run(near == null ? "wait 0.05" : "swipe " + (Mathf.Abs(at.x) > Mathf.Abs(at.y) ? (at.x > 0 ? "right" : "left") : (at.y > 0 ? "up" : "down")));
        }
        // An exact match, so overshooting the target fails too.
        Assert.Equal(target, game.score);
    }

    static void AssertComplete(int score, int best, bool record, int coins)
    {
        ScreenMinigameComplete complete = ScreenManager.Instance.screenMinigameComplete;
        Assert.Same(complete, ScreenManager.Instance.currentScreen);
        Assert.Equal(score.ToString(), complete.labelScore.text);
        Assert.Equal(best.ToString(), complete.labelBestScore.text);
        Assert.Equal(record, complete.newRecordObject.activeSelf);
        Assert.Equal("+" + coins + " coins", complete.labelEarnedCoins.text);
    }

    [Fact]
    public void TheEventsScreenShowsTheServersOrderCountsDownAndOpensTheRunningEvent()
    {
        // 72 + 10 - 5/60 hours is 81h 55m, inside event 2's turn from hour 72 to 144.
        using (Play play = StartAt(72 + 10 - 5 / 60.0))
        {
            ScreenEvents events = ScreenManager.Instance.screenEvents;
            // The running event comes first, then the next, then the one that just ran.
            Assert.Equal(new[] { "0Button Event 2", "1Button Event 3", "2Button Event 1" }, Order());
            // Event 2 ends at 144h, which is 62h 5m away; the seconds already waited truncate it
            // to 2d 14h 4m. Event 3 begins at that same hour.
            Assert.Equal(new[] { "Time remaining", "2d 14h 4m" }, new[] { EventLabel(2, "Title"), EventLabel(2, "Time") });
            Assert.Equal(new[] { "Begins in", "2d 14h 4m" }, new[] { EventLabel(3, "Title"), EventLabel(3, "Time") });
            // Event 1's next turn starts at 216h, 134h 5m away, shown as 5d 14h 4m.
            Assert.Equal("5d 14h 4m", EventLabel(1, "Time"));
            // Two minutes of waiting take two minutes off each countdown, though the server clock
            // stays fixed.
            play.Run("wait 120");
            Assert.Equal("2d 14h 2m", EventLabel(2, "Time"));
            Assert.Equal("5d 14h 2m", EventLabel(1, "Time"));

            play.Run("tap ScreenEvents.ButtonEvent 1Button Event 3\nwait 0.5");
            Assert.True(events.lockTransform.gameObject.activeSelf);
            Assert.False(events.screenUnlockEvent.activeSelf);
            // The second tap opens the unlock screen. Buying is refused without payment and the
            // bank popup opens.
            play.Run("tap ScreenEvents.ButtonEvent 1Button Event 3\nwait 0.5\ntap ScreenEvents.ButtonUnlockThisEvent\nwait 0.5");
            Assert.Contains("purchase of event3 declined (unpaid)", play.output.ToString());
            Assert.Same(PopupBankManager.Instance, ScreenManager.Instance.currentScreen);
            play.Run("tap PopupBankManager.ButtonOk\nwait 0.5\ntap ScreenEvents.ButtonNotNow\nwait 0.5");
            Assert.False(events.screenUnlockEvent.activeSelf);
            // Index 2 is event 3, as eventsPurchased counts from zero.
            Assert.False(EventManager.Instance.eventsPurchased[2]);

            // Selecting event 2 hides event 3's lock, and Open's tap then starts minigame 2.
            play.Run("tap ScreenEvents.ButtonEvent 0Button Event 2\nwait 0.5");
            Assert.False(events.lockTransform.gameObject.activeSelf);
            Open(play, 0, 2);
            Assert.Same(ScreenManager.Instance.screenMinigame, ScreenManager.Instance.currentScreen);
            Assert.Same(EventManager.Instance.minigame2, EventManager.Instance.currentMinigame);
            Assert.True(EventManager.Instance.minigame2.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AnEndedEventFetchesTheScheduleAgainFromTheScreenAndFromTheMenu()
    {
        // One-hour turns, started 58 minutes in, leave event 1 two minutes.
        using (Play play = StartAt(1 - 2 / 60.0, 1))
        {
            // 150 seconds later the turn is over and its countdown rests at zero.
            play.Run("wait 150");
            Assert.Equal("0d 0h 0m", EventLabel(1, "Time"));
            // 1.05 hours is inside event 2's turn, from 1 to 2 hours.
            play.server.Clock = () => GameServer.EventEpoch.AddHours(1.05);
            // Opening the ended event starts no minigame; the screen stays and fetches the
            // schedule again, which puts event 2 first.
            Open(play, 0, 1);
            Assert.Same(ScreenManager.Instance.screenEvents, ScreenManager.Instance.currentScreen);
            Assert.Equal(new[] { "0Button Event 2", "1Button Event 3", "2Button Event 1" }, Order());
            Assert.Equal("0d 0h 59m", EventLabel(2, "Time"));

            // An hour passes on the main menu, and the clock moves to 2.05 hours, event 3's turn.
            play.Run("tap ScreenEvents.ButtonBack\nwait 3600");
            play.server.Clock = () => GameServer.EventEpoch.AddHours(2.05);
            // A likes fetch started while the events request is pending reads its own reply.
            ScreenManager.Instance.screenMainMenu.ButtonEvents();
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetLikesDislikes", new[] { "1" }, false);
            play.Run("wait 2");
            Assert.Same(ScreenManager.Instance.screenEvents, ScreenManager.Instance.currentScreen);
            Assert.Equal(new[] { "0Button Event 3", "1Button Event 1", "2Button Event 2" }, Order());
        }
    }

    [Fact]
    public void ABoughtEventPlaysOutsideItsTurnAndShowsWhenItsPrizesRefresh()
    {
        // Hour 10 is event 1's turn, so event 3 sits last, at position 2.
        using (Play play = StartAt(10))
        {
            // Selects event 3, opens its unlock screen, starts the purchase and closes the bank
            // popup; the unlock screen stays while the purchase is pending.
            play.Run("tap ScreenEvents.ButtonEvent 2Button Event 3\nwait 0.5\ntap ScreenEvents.ButtonEvent 2Button Event 3\nwait 0.5\ntap ScreenEvents.ButtonUnlockThisEvent\nwait 0.5\ntap PopupBankManager.ButtonOk\nwait 0.5");
            Assert.True(ScreenManager.Instance.screenEvents.screenUnlockEvent.activeSelf);
            // Finishes the pending store purchase whose id ends in .event3.
            Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems.First(i => i.Id.EndsWith(".event3")).Id);
            play.Run("wait 1\ntap PopupBankManager.ButtonOk\nwait 0.5");
            Assert.False(ScreenManager.Instance.screenEvents.screenUnlockEvent.activeSelf);
            Assert.False(ScreenManager.Instance.screenEvents.lockTransform.gameObject.activeSelf);
            // A bought event that isn't running shows when its prizes refresh, which matches the
            // running event 1's end.
            Assert.Equal("Prizes refresh in", EventLabel(3, "Title"));
            Assert.Equal(EventLabel(1, "Time"), EventLabel(3, "Time"));
            // Minigame 3 starts although its turn has not come.
            Open(play, 2, 3);
            Assert.Same(EventManager.Instance.minigame3, EventManager.Instance.currentMinigame);
            Assert.Same(ScreenManager.Instance.screenMinigame, ScreenManager.Instance.currentScreen);
        }
    }

    [Fact]
    public void LaunchScoresByLanePaysCoinsAndPrizesWithOneContinue()
    {
        using (Play play = StartAt(10))
        {
            Minigame1 game = (Minigame1)EventManager.Instance.minigame1;
            Open(play, 0, 1);
            Assert.Equal("Hold to charge, release to launch!", game.labelTutorial.text);
            int money = SaveManager.Instance.Money;
            play.Run("wait 1");
            // A 0.5 hold scores 100 and leaves 4 launches.
            Launch(play, "0.5");
            Assert.Equal(100, game.score);
            Assert.Equal("4", game.labelRemainingAttemps.text);
            Assert.Equal("Land in the middle lane for the most points!", game.labelTutorial.text);
            Launch(play, "0.1");
            Assert.Equal(110, game.score);
            // Three more at 100 make 410 and use the last launch, so the continue offer appears.
            Launches(play, 3);
            Assert.Same(ScreenManager.Instance.screenMinigameContinue, ScreenManager.Instance.currentScreen);
            Assert.Equal("One more launch?", ScreenManager.Instance.screenMinigameContinue.labelContinue.text);

            // The video continue grants one launch.
            play.Run("tap ScreenMinigameContinue.ButtonContinueVideo\nwait 1");
            Assert.Contains("Rewarded video shown", play.output.ToString());
            Assert.Equal("1", game.labelRemainingAttemps.text);
            Launch(play, "0.5");
            // 410 + 100 = 510, a new best, paying 16 coins.
            AssertComplete(510, 510, true, 16);
            play.Run("wait 2");
            // The 16 coins plus prizes of 100 and 300; event 1's skin is unlocked as well, opening
            // a popup.
            Assert.Equal(money + 16 + 100 + 300, SaveManager.Instance.Money);
            Assert.Contains(StoreManager.skinsEvents[0], SaveManager.Instance.unlockedSkins);
            Assert.Same(ScreenPopup.Instance, ScreenManager.Instance.currentScreen);

            // A restarted run no longer shows the tutorial.
            play.Run("tap ScreenPopup.ButtonOk\nwait 1\ntap ScreenMinigameComplete.ButtonRestart\nwait 1");
            Assert.Equal(0f, game.labelTutorial.alpha);
            Launch(play, "0.3");
            Assert.Equal(50, game.score);
            // Leaving mid-run returns to the events screen, keeps the 510 best and hides the
            // minigame.
            play.Run("tap ScreenMinigame.ButtonBack\nwait 1");
            Assert.Same(ScreenManager.Instance.screenEvents, ScreenManager.Instance.currentScreen);
            Assert.Equal("510", ScreenManager.Instance.screenEvents.labelHighscore.text);
            Assert.False(game.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheContinueTakesCoinsOnlyWhenThereAreEnoughAndTheCountdownDeclines()
    {
        using (Play play = StartAt(10))
        {
            Minigame1 game = (Minigame1)EventManager.Instance.minigame1;
            Open(play, 0, 1);
            int money = SaveManager.Instance.Money;
            play.Run("wait 1");
            Weak(play, 4);
            // The fifth 0.1 launch makes 50. The continue is then paid in coins, and the run goes
            // on through the 7-second wait.
            play.Run("press down Minigame1\nwait 0.1\npress up Minigame1\nwait 1.45\ntap ScreenMinigameContinue.ButtonContinueCoins\nwait 7");
            Assert.Same(ScreenManager.Instance.screenMinigame, ScreenManager.Instance.currentScreen);
            // The coin continue cost 100.
            Assert.Equal(money + 5 - 100, SaveManager.Instance.Money);
            Assert.Equal("1", game.labelRemainingAttemps.text);
            Weak(play, 1);
            // One more 10 ends the run at 60, a new best, for 6 coins.
            AssertComplete(60, 60, true, 6);

            play.Run("tap ScreenMinigameComplete.ButtonRestart\nwait 1");
            Weak(play, 5);
            // With the balance after the first continue, paying in coins opens the bank popup
            // instead.
            play.Run("tap ScreenMinigameContinue.ButtonContinueCoins\nwait 0.5");
            Assert.Same(PopupBankManager.Instance, ScreenManager.Instance.currentScreen);
            play.Run("tap PopupBankManager.ButtonNo\nwait 6");
            Assert.Same(ScreenManager.Instance.screenMinigameContinue, ScreenManager.Instance.currentScreen);
            play.Run("tap ScreenMinigameContinue.ButtonNoThanks\nwait 1");
            // No Thanks ends at 50, under the best of 60, for 5 coins; both runs paid 11 in all,
            // less the 100 spent.
            AssertComplete(50, 60, false, 5);
            Assert.Equal(money + 11 - 100, SaveManager.Instance.Money);

            play.Run("tap ScreenMinigameComplete.ButtonRestart\nwait 1");
            Weak(play, 5);
            // With no tap, the continue offer declines on its own within six seconds.
            play.Run("wait 6");
            AssertComplete(50, 60, false, 5);
        }
    }

    [Fact]
    public void PrizesArePaidOnceAndTheOwnedSkinPaysCoinsAfterTheEventComesAgain()
    {
        using (Play play = StartAt(10))
        {
            Open(play, 0, 1);
            play.Run("wait 1");
            int money = SaveManager.Instance.Money;
            Launches(play, 3);
            // Three 0.5 holds and two 0.1 holds make 320.
            Launch(play, "0.1");
            Launch(play, "0.1");
            play.Run("tap ScreenMinigameContinue.ButtonNoThanks\nwait 3");
            // 11 coins plus prizes of 100 and 300, but 320 doesn't earn the skin.
            Assert.Equal(money + 11 + 100 + 300, SaveManager.Instance.Money);
            Assert.DoesNotContain(StoreManager.skinsEvents[0], SaveManager.Instance.unlockedSkins);

            play.Run("tap ScreenMinigameComplete.ButtonRestart\nwait 1");
            money = SaveManager.Instance.Money;
            Launches(play, 5);
            play.Run("tap ScreenMinigameContinue.ButtonNoThanks\nwait 3");
            // A 500 run pays 15 coins and the skin; the 100 and 300 prizes are not paid again.
            Assert.Equal(money + 15, SaveManager.Instance.Money);
            Assert.Contains(StoreManager.skinsEvents[0], SaveManager.Instance.unlockedSkins);

            play.Run("tap ScreenPopup.ButtonOk\nwait 1\ntap ScreenMinigameComplete.ButtonRestart\nwait 1");
            Launches(play, 5);
            play.Run("tap ScreenMinigameContinue.ButtonNoThanks\nwait 3");
            AssertComplete(500, 500, false, 15);
            // A second 500 only matches the best and pays only its 15, so 30 over both runs.
            Assert.Equal(money + 30, SaveManager.Instance.Money);

            // 3 * 72 + 10 = 226 hours, ten hours into event 1's next turn from 216.
            play.server.Clock = () => GameServer.EventEpoch.AddHours(3 * 72 + 10);
            play.Restart();
            play.Run("wait 3\ntap ScreenMainMenu.ButtonCloseAd\nwait 3\ntap ScreenMainMenu.ButtonEvents\nwait 2");
            // The new turn clears the prizes received and hides the owned skin's prize row.
            Assert.All(EventManager.Instance.minigame1.prizesReceived, Assert.False);
            Assert.False(ScreenManager.Instance.screenEvents.prizesContent[2].parent.gameObject.activeSelf);
            Open(play, 0, 1);
            money = SaveManager.Instance.Money;
            Launches(play, 5);
            play.Run("tap ScreenMinigameContinue.ButtonNoThanks\nwait 3");
            // Every prize is paid again, with the owned skin paid as 300 coins: 15 + 100 + 300 +
            // 300.
            Assert.Equal(money + 15 + 100 + 300 + 300, SaveManager.Instance.Money);
            Assert.True(ScreenManager.Instance.screenMinigameComplete.prizesCompleted[3].gameObject.activeSelf);
            Assert.Same(ScreenManager.Instance.screenMinigameComplete, ScreenManager.Instance.currentScreen);
        }
    }

    [Fact]
    public void TrampolineScoresTimedTapsEndsOnALateOrEarlyTapAndContinuesOnce()
    {
        using (Play play = StartAt(72 + 10))
        {
            Minigame2 game = (Minigame2)EventManager.Instance.minigame2;
            Open(play, 0, 2);
            Assert.Equal("Tap to jump on the trampoline!", game.labelTutorial.text);
            int money = SaveManager.Instance.Money;
            // The first tap jumps; the loop waits, at most 200 steps of 0.01 seconds, until time
            // is paused for the tutorial.
            play.Run("wait 1\npress down Minigame2\npress up Minigame2");
            for (int i = 0; i < 200 && Time.timeScale > 0f; i++)
            {
                play.Run("wait 0.01");
            }
            Assert.Equal("Tap again just before you land!", game.labelTutorial.text);
            // The timed tap resumes time and scores 1.
            play.Run("press down Minigame2\npress up Minigame2\nwait 0.3");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, game.score);
            // Eleven taps on landing bring the score to 12.
            for (int i = 0; i < 11; i++)
            {
                BounceOnLanding(play, game);
            }
            Assert.Equal("12", ScreenManager.Instance.screenMinigame.labelScore.text);
            // With no tap the landing ends the run and offers a continue.
            play.Run("wait 3");
            Assert.Same(ScreenManager.Instance.screenMinigameContinue, ScreenManager.Instance.currentScreen);

            // After the video continue, a tap 0.2 seconds after a jump is too early and ends the
            // run.
            play.Run("tap ScreenMinigameContinue.ButtonContinueVideo\nwait 1\npress down Minigame2\npress up Minigame2\nwait 0.2\npress down Minigame2\npress up Minigame2");
            Assert.Equal("Too early!", game.labelTooEarly.text);
            play.Run("wait 1.5");
            AssertComplete(12, 12, true, game.earnedCoins);
            play.Run("wait 2");
            Assert.Equal(money + game.earnedCoins + 100, SaveManager.Instance.Money);

            play.Run("tap ScreenMinigameComplete.ButtonRestart\nwait 1");
            Assert.Equal(0f, game.labelTutorial.alpha);
            // Too early at score 0 goes straight to the complete screen, with no continue offer
            // and nothing paid.
            play.Run("press down Minigame2\npress up Minigame2\nwait 0.2\npress down Minigame2\npress up Minigame2\nwait 2");
            AssertComplete(0, 12, false, 0);
            play.Run("tap ScreenMinigameComplete.ButtonMenu\nwait 1");
            Assert.Same(ScreenManager.Instance.screenEvents, ScreenManager.Instance.currentScreen);
            Assert.Equal("12", ScreenManager.Instance.screenEvents.labelHighscore.text);
        }
    }

    [Fact]
    public void EnemiesAreStruckBySwipesComeFasterAndEndTheRunWhenOneArrives()
    {
        // Hour 154 is ten hours into event 3's turn from 144.
        using (Play play = StartAt(144 + 10))
        {
            Minigame3 game = (Minigame3)EventManager.Instance.minigame3;
            Open(play, 0, 3);
            int money = SaveManager.Instance.Money;
            Assert.True(game.maskTutorial.activeSelf);
            play.Run("wait 3");
            Assert.Equal(4, game.panelEnemies.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            // Striking the first four hides the tutorial mask and raises the attack distance to
            // 80.
            Strike(play, game, 4);
            Assert.False(game.maskTutorial.activeSelf);
            Assert.Equal(80, game.playerAttackDistance);
            Strike(play, game, 11);
            // Five seconds without swipes let an enemy arrive, ending the run with a continue
            // offer.
            play.Run("wait 5");
            Assert.Same(ScreenManager.Instance.screenMinigameContinue, ScreenManager.Instance.currentScreen);
            // After the video continue, 6.5 seconds without swipes end the run at 11, a new best.
            play.Run("tap ScreenMinigameContinue.ButtonContinueVideo\nwait 6.5");
            AssertComplete(11, 11, true, game.earnedCoins);
            play.Run("wait 2");
            Assert.Equal(money + game.earnedCoins + 100, SaveManager.Instance.Money);

            // A restarted run skips the tutorial and has no enemies out half a second in.
            play.Run("tap ScreenMinigameComplete.ButtonRestart\nwait 0.5");
            Assert.False(game.maskTutorial.activeSelf);
            Assert.Equal(0, game.panelEnemies.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            play.Run("wait 6");
            Assert.Same(ScreenManager.Instance.screenMinigame, ScreenManager.Instance.currentScreen);
            play.Run("wait 3");
            AssertComplete(0, 11, false, 0);
        }
    }
}
