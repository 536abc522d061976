/*
 * Carries a BirdController and a ProjectileController as one message for MessagesManager
 * listeners. The constructor takes the bird first and the projectile second, which is the reverse
 * of the field order.
 */
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;
using BirdsModule;

namespace Assets.Scripts.Events
{
    public class BirdHitMessage : IMessageParameter
    {
        public ProjectileController ProjectileController;
        public BirdController BirdController;

        public BirdHitMessage(BirdController birdController, ProjectileController projectileController)
        {
            ProjectileController = projectileController;
            BirdController = birdController;
        }
    }
}
