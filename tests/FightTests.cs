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
using static Tests.VsComputerTests;

namespace Tests
{
    // The fighters and weapons of a match against the computer (Catnip's bow, which has no skill), as the program spawns them.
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
            Assert.Equal(new[] { 25f * 0.5f, 25f * 2f }, hits.Select(h => h.ProjectileController.Damage * h.BodyPartController.GetMultiplier()));
            Assert.Equal(new[] { 12.5f, 50f }, damage);

            PlayerTurn(game);
            Throw(game, HeadShot);
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth == 0f);
            PlayerTurn(game);
            Assert.Equal(CharacterModule.AnimationState.Fatality, enemy.GetComponent<CharacterAnimation>().CurrentState);
        }

        [Fact]
        public void ASkilllessWeaponsShotEndsInWeaponCompleteOnceItLies()
        {
            var game = StartMatch(1);
            var weapon = Fighter("Player_1").GetWeapon();
            Assert.Null(weapon.GetWeaponSkill());
            var messages = new Messages();
            Throw(game, Short);
            var arrow = Fighter("Player_1").CurrentWeaponProjectile.GetComponent<Rigidbody2D>();
            Until(game, () => messages.First<WeaponCompleteMessage>() != null, 5f);
            messages.StopListening();

            var landed = messages.Received.IndexOf(messages.First<GroundHitMessage>());
            Assert.InRange(landed, 0, messages.Received.IndexOf(messages.First<WeaponCompleteMessage>()) - 1);
            Assert.Same(weapon, messages.First<WeaponCompleteMessage>().Weapon);
            Assert.True(arrow.velocity.magnitude < 0.1f);
        }
    }
}
