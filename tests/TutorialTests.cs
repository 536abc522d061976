/*
 * Plays the first-run tutorial from a fresh device. The first game shows the aiming lesson with
 * its trajectory helper and saves lesson 1. The second game grants the card hero and its skill
 * lesson, saved as lesson 2.
 */
using GameHost;
using GameManagment;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        [Fact]
        public void TheFirstGameTeachesAimingAndTheSecondGrantsTheHeroWithItsSkillLesson()
        {
            var game = Sandbox.StartGame();
            game.Execute("tap Play");
            Sandbox.Until(game, () => game.Describe().Contains("[TutorialPanel]"), 20f);
            var screen = game.Describe();
            Assert.Contains("Drag back from your hero", screen);
            Assert.Contains("Catnip(Clone) (Player_1) at (-35.0, 1.6)", screen);
            Assert.True(TutorialManager.Instance.TrajectoryHelper.isActiveAndEnabled);
            Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_LESSON"));
            // The OK button is not yet visible when the panel first opens; after three seconds it
            // is, and tapping it closes the panel.
            Assert.StartsWith("no visible button", game.Execute("tap TutorialOK"));
            game.Wait(3f);
            game.Execute("tap TutorialOK");
            Assert.DoesNotContain("[TutorialPanel]", game.Describe());

            // The first game won, as GameManager counts it; the program starts again on this device.
            GameManager.Instance.GamesStats.PveGamesCount = 1;
            game = Game.Start();
            game.Execute("tap Play");
            // Checked right after Play, so the hero is already owned when the second game begins.
            Assert.True(GameDataBase.Instance.GetCharacterById("character_cardshark").IsBuyed);
            Sandbox.Until(game, () => game.Describe().Contains("Tap while your weapon flies"), 20f);
            screen = game.Describe();
            Assert.Contains("CardShark(Clone) (Player_1)", screen);
            Assert.Equal(2, PlayerPrefs.GetInt("TUTORIAL_LESSON"));
        }
    }
}
