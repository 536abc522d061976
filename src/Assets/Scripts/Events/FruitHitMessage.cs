/*
 * Carries a FruitController and a ProjectileController as one message for MessagesManager
 * listeners. The constructor takes the fruit first and the projectile second, which is the reverse
 * of the field order.
 */
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;
using FruitsModule;

namespace Assets.Scripts.Events
{
    public class FruitHitMessage : IMessageParameter
    {
        public ProjectileController ProjectileController;
        public FruitController FruitController;

        public FruitHitMessage(FruitController fruitController, ProjectileController projectileController)
        {
            ProjectileController = projectileController;
            FruitController = fruitController;
        }
    }
}
