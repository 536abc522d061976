using System;
using System.Linq;
using CharacterModule;
using CharacterModule.Interfaces;
using GameHost;
using UnityEngine;

namespace Tests
{
    // Aimed throws as a player makes them: a full pull whose flight from the hand ends on the opponent's head.
    internal static class Throws
    {
        // The fighter with this tag when it is its turn to throw, else null.
        public static Character Shooter(string tag)
        {
            return UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => ((ICharacter)c).CanShoot && c.CompareTag(tag));
        }

        public static void AtHead(Game game, Character shooter)
        {
            ICharacter fighter = shooter;
            Vector2 from = shooter.transform.position;
            Vector2 head = (Vector2)GameObject.FindGameObjectWithTag(fighter.GetOppositePlayerTag()).transform.position + new Vector2(0f, 1.75f);
            float speed = fighter.GetWeapon().MaxShootingForce, gravity = -Physics2D.gravity.y, side = Math.Sign(head.x - from.x);
            var direction = Vector2.zero;
            double low = -0.2, high = 0.8;
            for (int i = 0; i < 30; i++)
            {
                double angle = (low + high) / 2;
                direction = new Vector2(side * (float)Math.Cos(angle), (float)Math.Sin(angle));
                // The projectile leaves the hand, about (1.1, 1.5) from the hips, 2.5 further along the aim.
                var launch = from + new Vector2(side * 1.1f, 1.5f) + direction * 2.5f;
                float time = (head.x - launch.x) / (speed * direction.x);
                if (launch.y + speed * direction.y * time - gravity * time * time / 2 < head.y)
                {
                    low = angle;
                }
                else
                {
                    high = angle;
                }
            }
            var start = from + Vector2.up;
            game.Drag(start, start - direction * fighter.MaxForceRadius);
        }
    }
}
