using GameHost;
using GameManagment;
using Scripts.UI.HeroSelection;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The hero roulette: browsing, buying a hero with coins, and a purchase for money the store refuses.
    public class HeroPurchaseTests
    {
        // A returning player (the tutorial is behind) with this many coins, at the VS computer hero roulette.
        private static Game AtRoulette(int coins = 1000)
        {
            Sandbox.NewReturningPlayer();
            PlayerPrefs.SetInt("USER_CURRENCY", coins);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            return game;
        }

        private static bool Owned(string id) => GameDataBase.Instance.GetCharacterById(id).IsBuyed;

        private static bool LockShown(string id) =>
            Object.FindObjectOfType<HeroSelector>().transform.Find($"Roulette/Content/{id}/LockIcon")?.gameObject.activeSelf == true;

        [Fact]
        public void ADragAndTheArrowsBringEachHeroWithItsLockAndItsWayToBuy()
        {
            var game = AtRoulette();
            game.Drag(new Vector2(1f, 0f), new Vector2(-1f, 0f));
            game.Wait(2f);
            var screen = game.Describe();
            Assert.Contains("Select \"buy for 800\", Buy \"$0.99\"", screen);
            Assert.Contains("texts: Chef", screen);
            Assert.True(LockShown("character_chef"));

            game.Execute("tap Prev");
            game.Wait(0.5f);
            Assert.Contains("Select \"buy for 300\", Prev", game.Describe());
            Assert.Contains("texts: Robin", game.Describe());
        }

        [Fact]
        public void AHeroBoughtWithCoinsCostsItsPriceAndIsStillOwnedAfterARestart()
        {
            var game = AtRoulette();
            game.Execute("tap Next");
            game.Execute("tap Next");
            game.Wait(0.5f);
            game.Execute("tap Select");
            Assert.Contains("Confirm \"Buy\"", game.Describe());

            game.Execute("tap Confirm");
            game.Wait(0.5f);
            var screen = game.Describe();
            Assert.Contains("coins: 700", screen);
            Assert.Contains("Select \"select\", Prev", screen);
            Assert.Contains("texts: Robin", screen);
            Assert.False(LockShown("character_robin"));

            // The player quits and starts the program again: a new GameDataBase reads the saved heroes and coins.
            game.Quit();
            game = Game.Start();
            Assert.True(Owned("character_robin"));
            Assert.False(Owned("character_chef"));
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            game.Execute("tap Next");
            game.Execute("tap Next");
            game.Wait(0.5f);
            Assert.Contains("Select \"select\"", game.Describe());
            Assert.Contains("coins: 700", game.Describe());
        }

        [Fact]
        public void WithTooFewCoinsTheBuyButtonStaysDisabled()
        {
            var game = AtRoulette(coins: 299);
            game.Execute("tap Next");
            game.Execute("tap Next");
            game.Wait(0.5f);
            game.Execute("tap Select");
            Assert.Contains("Confirm \"Not enough coins\" (disabled)", game.Describe());
        }

        [Fact]
        public void AHeroBoughtForMoneyShowsTheLoaderAndStaysLockedWhenTheStoreRefuses()
        {
            var game = AtRoulette();
            game.Execute("tap Next");
            game.Execute("tap Next");
            game.Execute("tap Next");
            game.Wait(0.5f);
            game.Execute("tap Buy");
            Assert.Contains("texts: Chef | $0.99", game.Describe());

            game.Execute("tap Confirm");
            Assert.Contains("Please wait...", game.Describe());
            game.Wait(0.5f);
            var screen = game.Describe();
            Assert.DoesNotContain("Please wait...", screen);
            Assert.Contains("Confirm \"Buy\", Close", screen);
            Assert.Contains("coins: 1000", screen);
            Assert.False(Owned("character_chef"));
            Assert.True(LockShown("character_chef"));
        }
    }
}
