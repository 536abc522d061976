using CharacterModule;
using CharacterModule.Enums;
using GameHost;
using UnityEngine;
using Xunit;
using static Tests.Sandbox;
using static Tests.VsComputerTests;

namespace Tests
{
    // The fighters of a match against the computer, as the program spawns them.
    public class FightTests
    {
        // The player's Grenadier lands a grenade just before the computer's fighter: the blast knocks it down, its
        // joints hold the ragdoll together, so it gets up a little further on and takes its turn; a grenade at its head
        // then knocks it down by the blast and the hit.
        [Fact]
        public void AGrenadeBlastKnocksTheFighterDownAndItGetsUpNearWhereItStood()
        {
            NewReturningPlayer();
            PlayerPrefs.SetInt("TUTORIAL_LESSON", 2);
            PlayerPrefs.SetString("DATA_VERSION", "1");
            PlayerPrefs.SetString("PLAYERS_CHARACTERS_DATA", "{\"PlayerData\":[{\"Id\":\"character_grenadier\",\"State\":1}]}");
            UnityEngine.Random.InitState(1);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            for (int i = 0; i < 6; i++)
            {
                game.Execute("tap Next");
            }
            game.Execute("tap Select");
            PlayerTurn(game);
            var enemy = Fighter("Player_2");
            float x = enemy.transform.position.x;

            Throw(game, HeadShot);
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth < 100f);
            Assert.Equal(95f, enemy.HealthComponent.CurrentCharacterHealth);
            Assert.Equal(CharacterState.Standup, enemy.CurrentCharacterState);
            Until(game, () => enemy.CanShoot);
            Assert.InRange(enemy.transform.position.x, x + 0.5f, x + 3f);

            // A grenade at the head knocks it down twice in one frame, by the blast and by the hit: it stands up from the
            // later one, as from any hit.
            PlayerTurn(game);
            Throws.AtHead(game, Fighter("Player_1"));
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth < 90f);
            Assert.Equal(40f, enemy.HealthComponent.CurrentCharacterHealth);
            Assert.Equal(CharacterState.Standup, enemy.CurrentCharacterState);
            Until(game, () => enemy.CanShoot);
        }
    }
}
