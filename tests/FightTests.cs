using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;
using CharacterModule;
using CharacterModule.Enums;
using GameHost;
using UnityEngine;
using Xunit;
using static Tests.Sandbox;
using static Tests.VsComputerTests;

namespace Tests
{
    // The fighters and weapons of a match against the computer (Catnip with a bow), as the program spawns them. That a
    // skill-less weapon completes once its projectile lies is WeaponTests.ASkillLessKnifeCompletesOnceItLiesInTheGround.
    public class FightTests
    {
        private class Messages : IMessageListener
        {
            public readonly List<IMessageParameter> Received = new List<IMessageParameter>();

            public Messages() => Listen();

            public void Listen() => MessagesManager.StartListening(this);

            public void OnMessage(IMessageParameter parameter) => Received.Add(parameter);

            public void StopListening() => MessagesManager.StopListening(this);

            public T First<T>() => Received.OfType<T>().FirstOrDefault();
        }

        [Fact]
        public void AThrownProjectileFliesOnTheMoversPathAndReportsItsGroundHit()
        {
            var game = StartMatch(1);
            var weapon = (BaseWeapon)Fighter("Player_1").GetWeapon();
            var messages = new Messages();
            Throw(game, Short);
            var arrow = Fighter("Player_1").CurrentWeaponProjectile;
            var mover = arrow.GetComponent<BaseMover>();
            float force = Make.Get<float>(weapon, "_currentForce");
            var direction = Make.Get<Vector2>(weapon, "_direction");
            var start = Make.Get<Vector2>(weapon, "_startingPosition");
            Assert.Equal(start, (Vector2)arrow.position);

            var path = new List<(float time, Vector2 position)>();
            void Record()
            {
                if (messages.First<GroundHitMessage>() == null)
                {
                    path.Add(((path.Count + 1) * Time.fixedDeltaTime, arrow.position));
                }
            }
            EngineHost.FixedStep += Record;
            Until(game, () => messages.First<GroundHitMessage>() != null, 5f);
            EngineHost.FixedStep -= Record;
            messages.StopListening();

            Assert.Same(arrow.GetComponent<ProjectileController>(), messages.First<GroundHitMessage>().ProjectileController);
            Assert.True(arrow.position.y < 0.5f && arrow.position.x < -10f);
            Assert.True(path.Count > 50);
            foreach (var (time, position) in path)
            {
                Assert.True(Vector2.Distance(mover.GetPositionInPath(force, direction, start, time), position) < 0.01f);
            }
            var (lastTime, last) = path[path.Count - 1];
            Assert.True(Vector2.Distance(mover.GetVelocity(force, direction), mover.CalculateTrajectoryVelocity(start, last, lastTime)) < 0.01f);
        }

        [Fact]
        public void ABodyPartHitTakesTheDamageTimesItsMultiplierAndAtZeroHealthTheFighterStaysDown()
        {
            var game = StartMatch(1);
            var enemy = Fighter("Player_2");
            var messages = new Messages();
            var damage = new List<float>();
            enemy.HealthComponent.OnCharacterHealthChanged += (before, after) => damage.Add(before - after);
            Throw(game, LegShot);
            PlayerTurn(game);
            Throw(game, HeadShot);
            Until(game, () => damage.Count == 2);
            messages.StopListening();

            var hits = messages.Received.OfType<BodyPartHitMessage>().ToList();
            Assert.Equal(new[] { BodyPartType.Leg, BodyPartType.Head }, hits.Select(h => h.BodyPartController.HandlerBodyType));
            Assert.Equal(hits.Select(h => h.ProjectileController.Damage * h.BodyPartController.GetMultiplier()), damage);
            Assert.Equal(new[] { 12.5f, 50f }, damage);

            PlayerTurn(game);
            Throw(game, HeadShot);
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth == 0f);
            PlayerTurn(game);
            Assert.Equal(CharacterModule.AnimationState.Fatality, enemy.GetComponent<CharacterAnimation>().CurrentState);
        }

        // The player's Grenadier lands a grenade just before the computer's fighter: the blast knocks it down, its
        // joints hold the ragdoll together, so it gets up a little further on and takes its turn.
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
        }
    }
}
