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

        private static Vector2 RoulettePosition() => ((RectTransform)Object.FindObjectOfType<HeroSelector>().transform.Find("Roulette/Content")).anchoredPosition;

        [Fact]
        public void ADragAndTheArrowsBringEachHeroWithItsLockAndItsWayToBuy()
        {
            var game = AtRoulette();
            game.Drag(new Vector2(1f, 5f), new Vector2(-1f, 5f));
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

        // The roulette lies across the middle of the screen (world y 3.75 to 6.25 at the menus' camera) and turns only by
        // a drag that starts on it while it is shown: not by a drag below it, nor by a throw in a saved tournament's fight
        // pressed in the middle of the screen, where the roulette, not shown since the start, lies hidden.
        [Fact]
        public void OnlyADragThatStartsOnTheShownRouletteTurnsIt()
        {
            var game = AtRoulette();
            var picked = RoulettePosition();
            game.Drag(new Vector2(1f, 3f), new Vector2(-1f, 3f));
            game.Wait(1f);
            Assert.Equal(picked, RoulettePosition());

            Sandbox.NewReturningPlayer();
            PlayerPrefs.SetString("PLAYERS_TOURNAMENT_DATA", "{\"Type\":0,\"EnemiesId\":[\"character_robin\",\"character_chef\",\"character_ninja\",\"character_amazon\",\"character_farmer\"],\"SelectedCharacterID\":\"character_catnip\",\"CurrentState\":1}");
            game = Game.Start();
            foreach (var command in new[] { "tap Play", "tap Tournament", "tap Continue" })
            {
                game.Execute(command);
            }
            Sandbox.Until(game, () => game.Describe().Contains("to shoot"));
            Vector2 middle = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
            game.Drag(middle, middle - new Vector2(3f, 3f));
            game.Wait(1f);
            Assert.Equal(picked, RoulettePosition());
        }

        // Offline, the hero after Chef, sold only for money, shows its price disabled; back on Chef, bought with coins,
        // Select works again.
        [Fact]
        public void OfflineAHeroBoughtIsSelectableAfterAHeroSoldForMoney()
        {
            System.Environment.SetEnvironmentVariable("GAME_INTERNET", "none");
            try
            {
                var game = AtRoulette();
                foreach (var command in new[] { "tap Next", "tap Next", "tap Next", "wait 0.5", "tap Select", "tap Confirm", "tap Next", "wait 0.5" })
                {
                    game.Execute(command);
                }
                Assert.Contains("Select \"$0.99\" (disabled)", game.Describe());
                game.Execute("tap Prev");
                game.Wait(0.5f);
                Assert.Contains("Select \"select\", Prev", game.Describe());
                Assert.Contains("texts: Chef", game.Describe());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("GAME_INTERNET", null);
            }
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
