/*
 * Drives the game through scripted commands to check the coin and skin economy: buying a skin
 * first without and then with enough coins, the random-skin choice, skins earned by actions, the
 * skin for finishing the game, and store purchases. Each test opens a Play and feeds it
 * newline-separated commands, such as tapping a named button, waiting some seconds or centring a
 * skin on the carousel. It then reads the singleton managers and ES2 keys directly. Some tests set
 * coins or saved keys straight on SaveManager or through ES2 between commands, and Play.Restart is
 * used to check that bought state is kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    [Fact]
    public void ASkinIsBoughtWithEnoughCoinsThenSelectedAndKept()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            play.Run("tap ScreenMainMenu.ButtonCustomize\nwait 1\ncenter 5\nwait 1\ntap ScreenCustomize.ButtonBuy\nwait 1");
            // The purchase below costs 450 (1000 less the 550 left). So a 350 shortfall means the
            // balance at this point is 100.
            Assert.Equal("You need 350 more coins.", PopupBankManager.Instance.labelMessage.text);
            // Buying from the shortfall popup leads to the shop screen rather than completing
            // anything.
            play.Run("tap PopupBankManager.ButtonBuy\nwait 1");
            Assert.Same(ScreenManager.Instance.screenShop, ScreenManager.Instance.currentScreen);

            // Setting coins directly and going back to the customize screen lets the same skin be
            // bought again without replaying the first steps.
            SaveManager.Instance.Money = 1000;
            play.Run("tap ScreenShop.ButtonBack\nwait 1\ntap ScreenCustomize.ButtonBuy\nwait 1\ntap ScreenCustomize.ButtonConfirmBuy\nwait 1");
            Assert.Equal(550, SaveManager.Instance.Money);
            Assert.Equal(5, SaveManager.Instance.Skin);
            Assert.Equal("The grape look.", ScreenManager.Instance.screenCustomize.labelDescription.text);
            // The purchase counter counts only this one purchase. The achievement test relies on
            // this counter reaching ten.
            Assert.Equal(1, SaveManager.Instance.qtyPurchasedSkins);

            // The checks after the restart read only what was reloaded, so they show the skin, its
            // unlocked flag and the current-skin choice were all saved.
            play.Restart();
            Assert.Equal(5, SaveManager.Instance.Skin);
            Assert.True(StageManager.Instance.playerSkins[5].unlocked);
            Assert.Same(StageManager.Instance.playerSkins[5], StageManager.Instance.currentPlayerSkin);

            // Centring Classic on the first visit after the restart offers it, though the screen opened on Grape.
            play.Run("wait 3\ntap ScreenMainMenu.ButtonCustomize\nwait 1\ncenter 0\nwait 1");
            Assert.Equal("Classic", ScreenManager.Instance.screenCustomize.labelName.text);
            Assert.True(ScreenManager.Instance.screenCustomize.buttonSelect.activeSelf);
        }
    }

    [Fact]
    public void TheRandomSkinPicksAnUnlockedSkinAtEachStage()
    {
        using (Play play = new Play())
        {
            // Unlocking through SaveManager.BuySkin skips the buy flow and coin cost, so only
            // skins 3, 7 and 9 plus the default are owned.
            foreach (int skin in new[] { 3, 7, 9 })
            {
                SaveManager.Instance.BuySkin(skin);
            }
            play.ToMainMenu();
            play.Run("tap ScreenMainMenu.ButtonCustomize\nwait 1\ncenter ?\nwait 1\ntap ScreenCustomize.ButtonSelect\nwait 1\ntap ScreenCustomize.ButtonBack\nwait 1");
            // Selecting the carousel's "?" entry stores 999 as the skin. The real skin is then
            // chosen while playing.
            Assert.Equal(999, SaveManager.Instance.Skin);
            play.OpenStage(1, 1);
            // Each of the six restarts of stage 1-1 records which skin the random choice produced.
            int[] picked = Enumerable.Range(0, 6).Select(i =>
            {
                play.Run("tap ScreenIngame.ButtonRestart\nwait 1");
                return StageManager.Instance.currentPlayerSkin.id;
            }).ToArray();
            // Every pick must be an owned skin. Skin 0 counts as owned without being bought: it is
            // Classic, centred in the first test and offered to select there.
            Assert.All(picked, id => Assert.Contains(id, new[] { 0, 3, 7, 9 }));
            // The check asks for at least two different skins across the six picks, not a
            // particular spread.
            Assert.True(picked.Distinct().Count() > 1);
        }
    }

    [Fact]
    public void AchievementSkinsAreUnlockedByTheirDeeds()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            // Centring entry 31 and tapping Rate unlocks the rating skin at once and opens the
            // skin popup.
            play.Run("tap ScreenMainMenu.ButtonCustomize\nwait 1\ncenter 31\nwait 1\ntap ScreenCustomize.ButtonRate\nwait 1");
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinRate].unlocked);
            Assert.Equal("Star", ScreenPopup.Instance.labelSkinName.text);
            // Entry 32's Like button is reached only after the rating prompt is accepted. The test
            // then checks the saved Rated2 key and the URL written to the play output.
            play.Run("tap ScreenPopup.ButtonOk\nwait 4\ntap PopupDalrimex.ButtonYes\nwait 1\ncenter 32\nwait 1\ntap ScreenCustomize.ButtonLike\nwait 2");
            Assert.True(ES2.Load<bool>("Rated2"));
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinLike].unlocked);
            Assert.Contains("OpenURL http://facebook.com/", play.output.ToString());

            // Ten skins bought; each purchase counts once.
            play.Run("tap ScreenPopup.ButtonOk\nwait 1");
            // The balance covers all ten purchases, so no shortfall popup interrupts the loop.
            SaveManager.Instance.Money = 100000;
            for (int skin = 1; skin <= 10; skin++)
            {
                // The check runs before each purchase, so it proves the buying skin stays locked
                // through nine purchases and unlocks only on the tenth.
                Assert.False(StageManager.Instance.playerSkins[StoreManager.skinBuySkins].unlocked);
                play.Run("center " + skin + "\nwait 1\ntap ScreenCustomize.ButtonBuy\nwait 1\ntap ScreenCustomize.ButtonConfirmBuy\nwait 1");
            }
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinBuySkins].unlocked);
            Assert.Equal("Shopper", ScreenPopup.Instance.labelSkinName.text);
        }
    }

    [Fact]
    public void CompletingTheLastStageOfTheSixChaptersUnlocksItsSkin()
    {
        using (Play play = new Play())
        {
            // Saves the last-stage key of chapters 2 to 6, so chapter 2 writes "Stg8" and chapter
            // 6 writes "Stg24". Chapter 1 is then marked by its own key.
            for (int chapter = 2; chapter <= 6; chapter++)
            {
                ES2.Save("10011", "Stg" + chapter * 4);
            }
            ES2.Save(true, "Ch1-Stg4");
            // The restart makes the game load the keys written above before stage 1-4 is opened.
            play.Restart();
            play.ToMainMenu();
            play.OpenStage(1, 4);
            Assert.False(StageManager.Instance.playerSkins[StoreManager.skinCompletedGame].unlocked);
            // Solving 1-4 is the only stage completion left, and it must both unlock the skin and
            // bring up the skin popup.
            play.Swipes(StageManager.Instance.currentStageOriginal.solution);
            play.Run("wait 1");
            Assert.True(StageManager.Instance.playerSkins[StoreManager.skinCompletedGame].unlocked);
            Assert.Same(ScreenPopup.Instance, ScreenManager.Instance.currentScreen);
        }
    }

    /// <summary>
    /// The store stand-in declines every purchase; a test's own call completes the one asked for.
    /// </summary>
    static void Complete(string item)
    {
        // Picks the first purchasable item whose Id ends in "." plus the short name. For example
        // "coins2" matches an Id ending ".coins2". First throws if nothing matches.
        Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems.First(i => i.Id.EndsWith("." + item)).Id);
    }

    [Fact]
    public void TheStoreDeclinesUnpaidAndPaysWhatIsCompleted()
    {
        using (Play play = new Play())
        {
            play.ToMainMenu();
            // With nothing completed, a restore reports that there is nothing to restore.
            play.Run("tap ScreenMainMenu.ButtonOptions\nwait 1\ntap ScreenOptions.ButtonRestore\nwait 1");
            Assert.Equal("No purchases to restore.", PopupBankManager.Instance.labelMessage.text);
            play.Run("tap PopupBankManager.ButtonOk\nwait 1\ntap ScreenOptions.ButtonBack\nwait 1\ntap ScreenMainMenu.ButtonPlay\nwait 1\ntap ScreenChapterSelect.ButtonShop\nwait 1");
            // Taps a coin pack and then ad removal. The test expects each to be declined and its
            // popup closed before the next tap.
            foreach (string buy in new[] { "ButtonBuyCoins Button Buy 2", "ButtonRemoveAds" })
            {
                play.Run("tap ScreenShop." + buy + "\nwait 1");
                Assert.Equal("The payment was declined.", PopupBankManager.Instance.labelMessage.text);
                play.Run("tap PopupBankManager.ButtonOk\nwait 1");
            }
            Assert.Equal(100, SaveManager.Instance.Money);
            Assert.False(SaveManager.Instance.adsDisabled);
            // After the declines, the ad-removal price label still reads "Buy".
            Assert.Equal("Buy", ScreenManager.Instance.screenShop.labelsPrices[2].text);

            // A single completed coin pack both adds coins (100 + 13500 = 13600) and turns ads
            // off.
            Complete("coins2");
            Assert.Equal(13600, SaveManager.Instance.Money);
            Assert.Equal("You got 13500 coins!", PopupBankManager.Instance.labelMessage.text);
            Assert.True(SaveManager.Instance.adsDisabled);
            Complete("solutions1");
            Assert.Equal(16, SaveManager.Instance.Solutions);
            // An event purchase is checked both in memory and in its saved ES2 key.
            Complete("event1");
            Assert.True(EventManager.Instance.eventsPurchased[0]);
            Assert.True(ES2.Load<bool>("EventPurchased1"));
        }
    }
}
