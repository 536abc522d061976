/*
 * Tests each weapon kind outside a real match. Arm starts the game, spawns the data's first hero
 * as shooter and copies as targets, equips the weapon and listens to the message system. Throw
 * calls the shooter's drag methods directly, and Activate presses while the projectile flies.
 * Checks read projectiles by clone name, target health, and the complete and piece-hit messages
 * kept in _messages. The first test instead plays a full match through the menus. xUnit makes a
 * new instance per test and calls Dispose afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;
using Assets.Scripts.WeaponModule.ResidualEffect;
using CharacterModule;
using CharacterModule.Interfaces;
using GameHost;
using GameManagment;
using UnityEngine;
using WeaponModule.Interfaces;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // Each weapon kind as the program builds it, thrown by a hero of the game data on the program's map.
    public class WeaponTests : IMessageListener, IDisposable
    {
        /// <summary>
        /// Every message received since Arm, in arrival order; it is never cleared, so counts cover
        /// all throws made in one test.
        /// </summary>
        private readonly List<IMessageParameter> _messages = new List<IMessageParameter>();
        private Game _game;
        private Character _shooter;
        private Character[] _targets;
        private BaseWeapon _weapon;

        [Fact]
        public void ACardThrownInAMatchFansOutOnADragAndTheTurnPasses()
        {
            Sandbox.NewReturningPlayer();
            PlayerPrefs.SetInt("TUTORIAL_LESSON", 2);
            PlayerPrefs.SetString("DATA_VERSION", "1");
            PlayerPrefs.SetString("PLAYERS_CHARACTERS_DATA", "{\"PlayerData\":[{\"Id\":\"character_cardshark\",\"State\":1}]}");
            var game = Game.Start();
            foreach (var command in new[] { "tap Play", "tap VsComputer", "wait 1", "tap Next", "tap Select" })
            {
                game.Execute(command);
            }
            // Ordering by tag puts Player_1 first and Player_2 second.
            var fighters = Object.FindObjectsOfType<Character>().OrderBy(c => c.tag).ToArray();
            Assert.True(EngineHost.RunUntil(() => fighters[0].CanShoot, 30f));
            var from = (Vector2)fighters[0].transform.position + new Vector2(0f, 1.4f);
            // A 45° pull of 0.8 units on each axis throws the card. After a second of flight, a
            // short second drag is the press that fans the card into pieces.
            game.Drag(from, from - new Vector2(0.8f, 0.8f));
            game.Wait(1f);
            game.Drag(from, from + Vector2.right * 0.1f);
            Assert.Equal(3, Projectiles("CardPiece").Length);
            Assert.True(EngineHost.RunUntil(() => fighters[1].CanShoot, 20f));
        }

        [Fact]
        public void ASkillLessKnifeCompletesOnceItLiesInTheGround()
        {
            Throw("weapon_knife", 0.4f, 30f);
            Assert.True(Completes(5f));
            Assert.False(Projectiles("Knife")[0].GetComponent<Rigidbody2D>().simulated);
        }

        [Fact]
        public void AnActivatedCardFansIntoThreePiecesThatEachHitAndCompletesAfterTheLast()
        {
            Throw("weapon_cards", 0.4f, 10f);
            Activate(1.7f);
            var pieces = Projectiles("CardPiece");
            // Expects three pieces at 0°, 120° and 240°, with the angles rounded and sorted so
            // their order does not matter.
            Assert.Equal(new[] { 0.0, 120.0, 240.0 }, pieces.Select(p => Math.Round(p.transform.eulerAngles.z)).OrderBy(a => a));
            Assert.All(pieces, p => Assert.Equal(12.5f, p.Damage));
            Assert.True(Completes(5f));
            Assert.Equal(3, PiecesHit());
            Assert.Equal(100f - 6.25f, Health(_targets[0]));
        }

        [Fact]
        public void AnActivatedPacManDashesLevelAndCompletesOnItsHitOrAfterItsTime()
        {
            Throw("weapon_pacman", 0.4f, 15f);
            Activate(1.8f);
            var body = Projectiles("PacMan")[0].GetComponent<Rigidbody2D>();
            // Activation makes the dash level, at 15 units a second with gravity turned off.
            Assert.Equal(new Vector2(15f, 0f), body.velocity);
            Assert.Equal(0f, body.gravityScale);
            Assert.True(Completes(2f));
            // The target at x 15 ends at 50 health.
            Assert.Equal(50f, Health(_targets[0]));

            _game.Wait(1.5f);
            // The second throw is activated after 0.5 s. The complete count, 1 from the first
            // throw, rises to 2 only between 1.45 s and 1.55 s after that.
            Throw(0.4f);
            Activate(0.5f);
            _game.Wait(1.45f);
            Assert.Equal(1, Completed(_weapon));
            _game.Wait(0.1f);
            Assert.Equal(2, Completed(_weapon));
        }

        [Fact]
        public void CardPiecesSplitInAFruitCountOnlyOnceTheyLand()
        {
            Throw("weapon_cards", 0.4f, 10f);
            _game.Wait(1.7f);
            // A fruit is placed where the card is after 1.7 s of flight, and the following press
            // fans the card out inside it.
            Object.Instantiate(Targets.Fruit(), Projectiles("Card")[0].transform.position, Quaternion.identity);
            _shooter.BeginDrag(Vector2.zero);
            Assert.True(Completes(5f));
            Assert.All(Projectiles("CardPiece"), p => Assert.False(p.GetComponent<Rigidbody2D>().simulated));
        }

        [Fact]
        public void AGrenadeLandingBlastsOneFighterInItsRadius()
        {
            // Two targets stand 0.5 units apart, at x 11 and x 11.5.
            Throw("weapon_grenade", 0.4f, 11f, 11.5f);
            Assert.True(Completes(5f));
            // A combined health of 195 means one target lost 5 and the other lost nothing.
            Assert.Equal(200f - 5f, Health(_targets[0]) + Health(_targets[1]));
        }

        [Fact]
        public void AWatermelonReleasesThreePiecesOnLandingAndCountsOnlyItsOwn()
        {
            Arm("weapon_watermelon", 10f);
            // The first target also holds a watermelon; its complete count must stay 0, so the
            // shooter's pieces are not credited to it.
            var targetsWatermelon = Equip(_targets[0], "weapon_watermelon");
            Throw(0.4f);
            Assert.True(Completes(5f));
            Assert.Equal(3, PiecesHit());
            Assert.Equal(100f - 6.25f, Health(_targets[0]));
            Assert.Equal(0, Completed(targetsWatermelon));
        }

        [Fact]
        public void AnActivatedSquidFiresOneFasterSecondShotWithInkAndCompletesWhenTheShotLands()
        {
            Throw("weapon_squid", 0.3f, 30f);
            _game.Wait(0.25f);
            // The squid's velocity is read 0.25 s into flight, just before activation, to compare
            // it with the shot's.
            var velocity = Projectiles("Squid")[0].GetComponent<Rigidbody2D>().velocity;
            Activate(0f);
            var shot = Projectiles("SquidShot")[0].GetComponent<Rigidbody2D>();
            Assert.Equal(velocity * 1.5f, shot.velocity);
            Assert.Equal(3, Projectiles("InkDrop").Length);
            Activate(0.1f);
            // A second press 0.1 s later fires no further shot.
            Assert.Single(Projectiles("SquidShot"));
            Assert.True(Completes(5f));
            Assert.False(shot.simulated);
        }

        [Fact]
        public void TheSquidsInkSpreadsWhereItLandsAndThenGoesBackToThePool()
        {
            Throw("weapon_squid", 0.3f, 30f);
            // Three ink effects appear within 5 s. After another 0.2 s each has grown past 0.9 on
            // x, and all are gone within 4 more seconds.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<LiquidResidualEffect>().Length == 3, 5f));
            _game.Wait(0.2f);
            Assert.All(Object.FindObjectsOfType<LiquidResidualEffect>(), ink => Assert.True(ink.transform.localScale.x > 0.9f));
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<LiquidResidualEffect>().Length == 0, 4f));
        }

        [Fact]
        public void ABombHitsAFighterInItsRadiusOnlyWhenActivatedInFlight()
        {
            Throw("weapon_bomb", 0.4f, 10f);
            // Activated 1.8 s into flight, the bomb takes 5 from the target at x 10 and completes
            // once.
            Activate(1.8f);
            Assert.Equal(95f, Health(_targets[0]));
            Assert.Equal(1, Completed(_weapon));

            _game.Wait(2f);
            Throw(0.4f);
            // Pressed 3 s into the second throw, the bomb neither damages the target further nor
            // adds a complete message.
            Activate(3f);
            Assert.Equal(95f, Health(_targets[0]));
            Assert.Equal(1, Completed(_weapon));
        }

        // The program's scene with the data's first hero at x -10 holding the weapon, and targets of the same hero.
        private void Arm(string weaponId, params float[] targetsX)
        {
            Sandbox.NewReturningPlayer();
            _game = Game.Start();
            var prefab = GameDataBase.Instance.Data.Characters[0].Prefab;
            Character Spawn(float x) => Object.Instantiate(prefab, new Vector3(x, 1.6f, 0f), Quaternion.identity).GetComponent<Character>();
            _shooter = Spawn(-10f);
            _targets = targetsX.Select(Spawn).ToArray();
            _weapon = Equip(_shooter, weaponId);
            _game.Wait(0.1f);
            // Listening starts only after the spawn and equip, so this listener receives nothing
            // from the setup.
            MessagesManager.StartListening(this);
        }

        private static BaseWeapon Equip(Character fighter, string weaponId)
        {
            var weapon = Object.Instantiate(GameDataBase.Instance.Data.Weapons.Find(w => w.Id == weaponId).Prefab).GetComponent<BaseWeapon>();
            fighter.EquipWeapon(weapon);
            return weapon;
        }

        private void Throw(string weaponId, float power, params float[] targetsX)
        {
            Arm(weaponId, targetsX);
            Throw(power);
        }

        // A drag as the input manager hands it on: press, pull back 2 units times the power against a 45° throw, release.
        private void Throw(float power)
        {
            var from = new Vector2(-10f, 3f);
            // Power 0.4 pulls 0.8 units along −(1,1)/√2, about 0.57 units on each axis.
            var to = from - new Vector2(1f, 1f).normalized * 2f * power;
            // CanShoot is set directly instead of waiting for a turn.
            _shooter.CanShoot = true;
            _shooter.BeginDrag(from);
            _game.Wait(0.05f);
            _shooter.UpdatePointerPosition(to);
            _shooter.EndDrag(to);
        }

        // A press while the projectile flies uses the weapon's skill.
        private void Activate(float afterSeconds)
        {
            _game.Wait(afterSeconds);
            _shooter.BeginDrag(Vector2.zero);
        }

        private static ProjectileController[] Projectiles(string name) =>
            Object.FindObjectsOfType<ProjectileController>().Where(p => p.name == name + "(Clone)").ToArray();

        /// <summary>
        /// True once the armed weapon has sent exactly one complete message within the given time.
        /// </summary>
        private bool Completes(float seconds) => EngineHost.RunUntil(() => Completed(_weapon) == 1, seconds);

        /// <summary>
        /// Counts only the complete messages for this weapon instance, so another fighter's weapon
        /// of the same kind is not mixed in.
        /// </summary>
        private int Completed(BaseWeapon weapon) => _messages.OfType<WeaponCompleteMessage>().Count(m => m.Weapon == (IWeapon)weapon);

        /// <summary>
        /// Each piece counts once, however many hit messages it sends.
        /// </summary>
        private int PiecesHit() => _messages.OfType<PieceHitMessage>().Select(m => m.ProjectileController).Distinct().Count();

        private static float Health(Character fighter) => ((ICharacter)fighter).HealthComponent.CurrentCharacterHealth;

        void IMessageListener.OnMessage(IMessageParameter parameter) => _messages.Add(parameter);

        void IMessageListener.Listen() => MessagesManager.StartListening(this);

        void IMessageListener.StopListening() => MessagesManager.StopListening(this);

        /// <summary>
        /// Called by xUnit after each test, so this instance stops listening.
        /// </summary>
        public void Dispose() => MessagesManager.StopListening(this);
    }
}
