using BirdsModule;
using BirdsModule.Enums;
using FruitsModule;
using UnityEngine;

namespace GameHost
{
    // The targets of the shooting modes: the fruit on the target's head, the birds and the bonuses (all pooled).
    public static class Targets
    {
        // Sits on the target's head, kinematic and a trigger, until a hit on the body drops it.
        public static GameObject Fruit()
        {
            var fruit = Make.Prefab("Apple");
            fruit.tag = "Fruit";
            Make.Add<FruitController>(fruit, ("_destroyDelayAfterHitBody", 3f), ("_minMoneyBonus", 5), ("_maxMoneyBonus", 5));
            Make.Add<SpriteRenderer>(fruit);
            Make.Add<Rigidbody2D>(fruit, ("bodyType", RigidbodyType2D.Kinematic));
            Make.Add<CircleCollider2D>(fruit, ("radius", 0.35f), ("isTrigger", true));
            var particles = Make.Add<ParticleSystem>(Make.Object("Particles", fruit.transform));
            var main = particles.main;
            main.duration = 1f;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.5f);
            return fruit;
        }

        public static GameObject Dove()
        {
            return Bird("Dove", BirdType.Dove, 2, 0, 1, 4f);
        }

        public static GameObject TimeBonus()
        {
            return Bird("TimeBonus", BirdType.Timer, 0, 5, 0, 5f);
        }

        public static GameObject MoneyBonus()
        {
            return Bird("MoneyBonus", BirdType.Coins, 10, 0, 0, 5f);
        }

        // Flies by moving its transform; a thrown projectile finds it by its trigger and the Bird tag.
        private static GameObject Bird(string name, BirdType type, int money, int time, int points, float speed)
        {
            var bird = Make.Prefab(name);
            bird.tag = "Bird";
            Make.Add<CircleCollider2D>(bird, ("radius", 0.4f), ("isTrigger", true));
            Make.Add<SpriteRenderer>(bird);
            Make.Add<BirdController>(bird, ("_birdType", type), ("_moneyBonus", money), ("_timeBonus", time), ("_pointsBonus", points), ("_speed", speed));
            return bird;
        }
    }
}
