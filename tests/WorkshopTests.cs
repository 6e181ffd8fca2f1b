/*
 * Tests the level workshop against a local server. It covers the editor's placement and resize
 * rules, the checks before testing and saving, saving a level and getting its code, playing and
 * deleting one's own levels, top-10 voting, runs of random levels, and search with promo codes and
 * without a connection. Workshop starts every test at the workshop screen. Cells and Popup build
 * and run command text, and Editor reads the editor's state from the show output. SaveRing and
 * Post put stages on the server, the first through the game and the second directly over HTTP, and
 * Solve plays the Ring layout to completion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;

/// <summary>
/// The workshop: the editor and its rules, test and save, my levels, top 10, random levels and
/// search, against the server stand-in.
/// </summary>
public class WorkshopTests
{
    // A 4x4 ring around four blocks, solved by "rdlu".
    const string Ring = "4x4/PN E E E,E B B E,E B B E,E E E E";

    /// <summary>
    /// Runs the start sequence past the cross ad and daily reward, then opens the workshop. The
    /// assert fails the test early if any step left another screen open. The caller owns the
    /// returned Play and must dispose it.
    /// </summary>
    static Play Workshop()
    {
        Play play = new Play(withServer: true);
        play.Run("wait 3\ntap ScreenMainMenu.ButtonCloseAd\nwait 3\ntap ScreenDailyRewards.ButtonCollect\nwait 2\ntap ScreenMainMenu.ButtonWorkshop\nwait 1");
        Assert.Same(ScreenManager.Instance.screenWorkshop, ScreenManager.Instance.currentScreen);
        return play;
    }

    /// <summary>
    /// Builds commands that select a floor kind and tap each cell. Cells("B", "1,1") gives "tap
    /// ScreenWorkshop.ButtonSelectFloor Select B" and then "tap ScreenWorkshop.ButtonFloorWorkshop
    /// 1,1", each ending with a newline. With no cells it only selects the kind.
    /// </summary>
    static string Cells(string floor, params string[] cells)
    {
        return "tap ScreenWorkshop.ButtonSelectFloor Select " + floor + "\n" + string.Concat(cells.Select(c => "tap ScreenWorkshop.ButtonFloorWorkshop " + c + "\n"));
    }

    /// <summary>
    /// Runs the commands and returns the message of the popup they open, closing it.
    /// </summary>
    static string Popup(Play play, string commands)
    {
        // The added wait gives the popup time to open before the assert.
        play.Run(commands + "\nwait 1");
        Assert.Same(PopupDalrimex.Instance, ScreenManager.Instance.currentScreen);
        string message = PopupDalrimex.Instance.labelMessage.text;
        play.Run("tap PopupDalrimex.ButtonOk\nwait 1");
        return message;
    }

    static string Editor(Play play)
    {
        string show = play.Run("show");
        // Keeps the show output from the word "editor" onward. If "editor" is missing, IndexOf
        // returns -1 and Substring throws.
        return show.Substring(show.IndexOf("editor"));
    }

    /// <summary>
    /// Builds the ring in the editor, tests it, solves it and saves it; returns the popup's text.
    /// </summary>
    static string SaveRing(Play play)
    {
        // The editor opens at 5x5, so one width and one height decrease make 4x4. Then the
        // character goes in the corner and the blocks in the middle.
        play.Run("tap ScreenWorkshop.ButtonCreate\nwait 1\ntap ScreenWorkshop.ButtonResize\nwait 1\ntap ScreenWorkshop.ButtonDecreaseWidth\ntap ScreenWorkshop.ButtonDecreaseHeight\ntap ScreenWorkshop.ButtonConfirmRezise\nwait 1\n"
            + Cells("PN", "0,0") + Cells("B", "1,1", "1,2", "2,1", "2,2") + "tap ScreenWorkshop.ButtonTestStage\nwait 2");
        play.Swipes("rdlu");
        // Yes on the post-test popup saves the level. The save message is read before the popups
        // are closed.
        play.Run("wait 2\ntap PopupDalrimex.ButtonYes\nwait 3");
        string saved = PopupDalrimex.Instance.labelMessage.text;
        // The first save also unlocks a skin, so the skin popup is closed before the save popup.
        play.Run("tap ScreenPopup.ButtonOk\nwait 1\ntap PopupDalrimex.ButtonOk\nwait 1");
        return saved;
    }

    /// <summary>
    /// Stores stages on the server through its HTTP API, as other players' saves would.
    /// </summary>
    static void Post(Play play, int count)
    {
        using (HttpClient http = new HttpClient())
        {
            for (int i = 0; i < count; i++)
            {
                // Each post sends the Ring layout with its solution. Three calls store three
                // stages.
                FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "stringStage", Ring }, { "solution", "rdlu" }, { "hash", "" } });
                // Result blocks until the response arrives. EnsureSuccessStatusCode throws on a
                // non-success status, which fails the test.
                http.PostAsync(play.server.Url + "/server_mr/SaveStage.php", form).Result.EnsureSuccessStatusCode();
            }
        }
    }

    static void Solve(Play play)
    {
        play.Run("wait 1");
        // Works only for the Ring layout, which "rdlu" solves.
        play.Swipes("rdlu");
        play.Run("wait 2");
        Assert.True(ScreenManager.Instance.screenLevelComplete.gameObject.activeSelf);
    }

    [Fact]
    public void TheEditorRefusesWhatItsPlacementRulesForbid()
    {
        using (Play play = Workshop())
        {
            // Two characters are placed, at 0,0 and 0,2, to reach the limit.
            play.Run("tap ScreenWorkshop.ButtonCreate\nwait 1\n" + Cells("PN", "0,0", "0,2"));
            Assert.Equal("A level has at most 2 characters.", Popup(play, Cells("PI", "4,4")));
            // The first two portals are placed and the third is refused.
            Assert.Equal("A level has at most 2 portals.", Popup(play, Cells("P", "1,0", "1,1", "1,2")));
            // Selecting the magnet kind without tapping a cell changes the reported count of
            // blocked areas.
            play.Run(Cells("M"));
            Assert.Contains("blocked areas 2", Editor(play));
            Assert.Equal("A magnet can't go next to a character.", Popup(play, Cells("M", "0,1")));
            play.Run(Cells("M", "3,3"));
            Assert.Contains("blocked areas 3", Editor(play));
            // Both 3,1 and 4,2 lie near the magnet at 3,3, so both are refused.
            Assert.Equal("A magnet can't go next to another magnet or in its area.", Popup(play, Cells("M", "3,1")));
            Assert.Equal("A magnet can't go next to another magnet or in its area.", Popup(play, Cells("M", "4,2")));
            // Tapping a floor with its own kind clears it.
            play.Run(Cells("PN", "0,0"));
            // Removing one character drops the blocked areas from 3 to 1.
            Assert.Contains("players 1, portals 2, blocked areas 1", Editor(play));
            Assert.Equal("A character can't go next to a magnet.", Popup(play, Cells("PN", "2,3")));
            // The dump shows a cell "r,c" at row r, column c. For example "0,2" puts PN third in
            // the first row, and the refused portal at 1,2 is absent.
            Assert.Contains("  E  E  PN E  E\n  P  P  E  E  E\n  E  E  E  E  E\n  E  E  E  M  E\n", Editor(play).Replace("\r", ""));
        }
    }

    [Fact]
    public void ResizeStaysWithinFourToEightAndKeepsMagnetAreasToTheBoard()
    {
        using (Play play = Workshop())
        {
            // The magnet at 2,4 sits in column 4, which a width of 4 cuts off.
            play.Run("tap ScreenWorkshop.ButtonCreate\nwait 1\n" + Cells("M", "2,4") + "tap ScreenWorkshop.ButtonResize\nwait 1");
            // From width 5 the first decrease reaches 4, and the second is reported as disabled.
            // So 4 is the lower bound.
            Assert.Equal("ScreenWorkshop.ButtonDecreaseWidth is disabled\n", play.Run("tap ScreenWorkshop.ButtonDecreaseWidth\ntap ScreenWorkshop.ButtonDecreaseWidth"));
            // From height 5, three increases reach 8 and the fourth is disabled. TrimEnd drops the
            // last newline so no empty command runs.
            Assert.Equal("ScreenWorkshop.ButtonIncreaseHeight is disabled\n", play.Run(string.Concat(Enumerable.Repeat("tap ScreenWorkshop.ButtonIncreaseHeight\n", 4)).TrimEnd()));
            play.Run("tap ScreenWorkshop.ButtonConfirmRezise\nwait 1");
            Assert.StartsWith("editor 4x8, players 0, portals 0", Editor(play));
            // The magnet cut off by the resize leaves no area behind.
            play.Run(Cells("M", "2,2") + "wait 1");
            Assert.Equal("M", WorkshopManager.Instance.floorsString[2, 2]);
            play.Run("tap ScreenWorkshop.ButtonClearBoard\nwait 1");
            Assert.StartsWith("editor 4x8, players 0, portals 0, blocked areas 0", Editor(play));
            // Substring(6) skips the word "editor", so the check looks only for M in the counts
            // and grid.
            Assert.DoesNotContain("M", Editor(play).Substring(6));
        }
    }

    [Fact]
    public void ATestedLevelIsSavedListedUnlocksItsSkinAndIsFoundByItsCode()
    {
        using (Play play = Workshop())
        {
            play.Run("tap ScreenWorkshop.ButtonCreate\nwait 1\n" + Cells("B", "1,1"));
            // A character is checked first: blocks alone are refused.
            Assert.Equal("A level needs a character.", Popup(play, "tap ScreenWorkshop.ButtonTestStage"));
            play.Run(Cells("PN", "0,0") + Cells("P", "3,3"));
            Assert.Equal("Portals come in pairs.", Popup(play, "tap ScreenWorkshop.ButtonTestStage"));
            // Tapping 3,3 with P again clears the lone portal, so the level tested has no portals.
            play.Run(Cells("P", "3,3") + "tap ScreenWorkshop.ButtonTestStage\nwait 2");
            Assert.True(GameManager.Instance.workshopMode);
            // Saving while the test level is still unsolved is refused.
            Assert.Equal("Complete your level before saving it.", Popup(play, "tap ScreenWorkshop.ButtonSaveStage"));
            play.Run("tap ScreenWorkshop.ButtonStopTest\nwait 1\ntap ScreenWorkshop.ButtonBack\nwait 1");
            // None of the refused attempts reached the server.
            Assert.Empty(play.server.Stages);

            Assert.Equal("Level saved! Its code is 000RS.", SaveRing(play));
            StoredStage stored = play.server.Stages.Single();
            // The server stores exactly the layout and solution that were built and swiped.
            Assert.Equal(Ring + "/rdlu", stored.Layout + "/" + stored.Solution);
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinCreateWorkshop].unlocked);
            Assert.Contains("Label Code: 000RS", play.Run("show"));

            // The editor opens at 5x5 again with every resize button working.
            play.Run("tap ScreenWorkshop.ButtonBack\nwait 1\ntap ScreenWorkshop.ButtonCreate\nwait 1\ntap ScreenWorkshop.ButtonResize\nwait 1\ntap ScreenWorkshop.ButtonDecreaseWidth\ntap ScreenWorkshop.ButtonConfirmRezise\nwait 1");
            Assert.StartsWith("editor 4x5", Editor(play));

            // The code is typed in lower case and still finds the level.
            play.Run("tap ScreenWorkshop.ButtonBack\nwait 1\ntap ScreenWorkshop.ButtonSearch\ntype ScreenWorkshop.inputStageCode 000rs\nwait 3");
            Assert.Equal(GameManager.StageType.Search, GameManager.Instance.currentStageType);
            // The first saved stage gets id 1000.
            Assert.Equal(1000, StageManager.Instance.currentStageOriginal.id);
            Solve(play);
        }
    }

    [Fact]
    public void MyLevelsPlayOneAfterAnotherAndAreSharedAndDeletedOnConfirmation()
    {
        using (Play play = Workshop())
        {
            SaveRing(play);
            play.Run("tap ScreenWorkshop.ButtonBack\nwait 1");
            SaveRing(play);
            // My levels are tapped by index, so "000" plays the first, id 1000.
            play.Run("tap ScreenWorkshop.ButtonPlayMyLevel 000\nwait 2");
            Assert.Equal(1000, StageManager.Instance.currentStageOriginal.id);
            Solve(play);
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
            Assert.Equal(1001, StageManager.Instance.currentStageOriginal.id);
            Solve(play);
            // Next after the last of my levels returns to the my-levels list instead of playing
            // another stage.
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
            Assert.Same(ScreenManager.Instance.screenWorkshop, ScreenManager.Instance.currentScreen);
            Assert.True(ScreenManager.Instance.screenWorkshop.myLevels.activeSelf);

            play.Run("tap ScreenWorkshop.ButtonShareMyLevel 001\nwait 2");
            // Sharing the second level writes its code, 000RT, to the play output.
            Assert.Contains("000RT", play.output.ToString());
            // No on the confirmation keeps both levels; Yes then deletes only the first.
            play.Run("tap ScreenWorkshop.ButtonDeleteMyLevel 000\nwait 1\ntap PopupDalrimex.ButtonNo\nwait 1");
            Assert.Equal(2, SaveManager.Instance.myStages.Count);
            play.Run("tap ScreenWorkshop.ButtonDeleteMyLevel 000\nwait 1\ntap PopupDalrimex.ButtonYes\nwait 2");
            Assert.Equal(1001, SaveManager.Instance.myStages.Single().id);
            string show = play.Run("show");
            Assert.Contains("Label Code: 000RT", show);
            Assert.DoesNotContain("000RS", show);
        }
    }

    [Fact]
    public void TopTenListsTheServersRankingTakesOneVoteAndMovesOn()
    {
        using (Play play = Workshop())
        {
            // The three posted stages receive ids 1000 to 1002 in order.
            Post(play, 3);
            play.Run("tap ScreenWorkshop.ButtonTop10\nwait 2");
            // Splitting on "New!" gives one more piece than there are occurrences, so subtracting
            // one counts the three new stages.
            Assert.Equal(3, play.Run("show").Split("New!").Length - 1);
            play.Run("tap ScreenWorkshop.ButtonPlayTop10 02\nwait 2");
            Assert.Equal(1002, StageManager.Instance.currentStageOriginal.id);
            Solve(play);
            // Like and then Dislike are tapped, but only the like is recorded. Each stage takes
            // one vote.
            play.Run("tap ScreenLevelComplete.ButtonLike\nwait 1\ntap ScreenLevelComplete.ButtonDislike\nwait 1");
            // Only the third stage, id 1002, has a like.
            Assert.Equal(new[] { 0, 0, 1 }, play.server.Stages.Select(s => s.Likes));
            Assert.All(play.server.Stages, s => Assert.Equal(0, s.Dislikes));
            play.Run("tap ScreenLevelComplete.ButtonMenu\nwait 2");
            // After the menu, the button of the stage just played shows its one like and the
            // crown.
            ButtonStageTop10 third = ScreenManager.Instance.screenWorkshop.currentButtonTop10;
            Assert.Equal("1", third.labelLikes.text);
            Assert.True(third.crown.activeSelf);

            // Fetched again, the liked stage leads, and it takes no second vote.
            play.Run("tap ScreenWorkshop.ButtonBack\nwait 1\ntap ScreenWorkshop.ButtonTop10\nwait 2\ntap ScreenWorkshop.ButtonPlayTop10 00\nwait 2");
            Assert.Equal(1002, StageManager.Instance.currentStageOriginal.id);
            Solve(play);
            Assert.False(ScreenManager.Instance.screenLevelComplete.buttonsVote.activeSelf);
            // Next moves to the following stage in the list, id 1000.
            play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
            Assert.Equal(1000, StageManager.Instance.currentStageOriginal.id);
        }
    }

    [Fact]
    public void TenRandomLevelsInARunUnlockTheRandomSkin()
    {
        using (Play play = Workshop())
        {
            Post(play, 10);
            play.Run("tap ScreenWorkshop.ButtonRandom\nwait 2");
            List<int> played = new List<int>();
            // The skin is checked before each of the ten solves, so it unlocks only after the
            // tenth.
            for (int i = 0; i < 10; i++)
            {
                Assert.False(StageManager.Instance.playerSkins[StoreManager.skinRandomLevels].unlocked);
                played.Add(StageManager.Instance.currentStageOriginal.id);
                Solve(play);
                play.Run("tap ScreenLevelComplete.ButtonNext\nwait 2");
            }
            // Sorting the played ids shows that each of 1000 to 1009 came up exactly once.
            Assert.Equal(Enumerable.Range(1000, 10), played.OrderBy(id => id));
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinRandomLevels].unlocked);
            // After the skin popup, Next keeps serving random stages in game.
            play.Run("tap ScreenPopup.ButtonOk\nwait 1\ntap ScreenLevelComplete.ButtonNext\nwait 2");
            Assert.Equal(GameManager.StageType.Random, GameManager.Instance.currentStageType);
            Assert.Same(ScreenManager.Instance.screenIngame, ScreenManager.Instance.currentScreen);
        }
    }

    [Fact]
    public void SearchRefusesShortAndUnknownCodesRedeemsPromoCodesAndNeedsTheConnection()
    {
        using (Play play = Workshop())
        {
            // The test expects this promo to give 500 coins, 3 solutions and every event purchase.
            play.server.AddPromo("GIFT1", "3/500/1");
            int money = SaveManager.Instance.Money, solutions = SaveManager.Instance.Solutions;
            play.Run("tap ScreenWorkshop.ButtonSearch");
            // Two characters are refused before any lookup.
            Assert.Equal("A code has at least 5 characters.", Popup(play, "type ScreenWorkshop.inputStageCode RS"));
            Assert.Equal("No level has this code.", Popup(play, "type ScreenWorkshop.inputStageCode ZZZZZ\nwait 1"));
            // A leading "#" sends the code to promo lookup instead of level lookup.
            Assert.Equal("This code doesn't exist.", Popup(play, "type ScreenWorkshop.inputStageCode #nope\nwait 1"));
            Assert.Equal("You got 500 coins and 3 solutions!", Popup(play, "type ScreenWorkshop.inputStageCode #gift1\nwait 1"));
            Assert.Equal(money + 500, SaveManager.Instance.Money);
            Assert.Equal(solutions + 3, SaveManager.Instance.Solutions);
            // Only the first minigames.Length flags of eventsPurchased are checked.
            Assert.All(EventManager.Instance.eventsPurchased.Take(EventManager.Instance.minigames.Length), b => Assert.True(b));

            // After "offline", both the search and the top-10 fetch fail with the connection
            // message.
            play.Run("offline\ntap ScreenWorkshop.ButtonSearch");
            Assert.Equal("No internet connection.", Popup(play, "type ScreenWorkshop.inputStageCode 000RS"));
            Assert.Equal("No internet connection.", Popup(play, "tap ScreenWorkshop.ButtonCloseSearch\ntap ScreenWorkshop.ButtonTop10"));
            // The top-10 panel stays closed after the failed fetch.
            Assert.False(ScreenManager.Instance.screenWorkshop.top10.activeSelf);
        }
    }
}
