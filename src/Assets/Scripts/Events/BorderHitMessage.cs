/*
 * Carries a single ProjectileController reference, set at construction, as a message sent to all
 * MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;

namespace Assets.Scripts.Events
{
    public class BorderHitMessage : IMessageParameter
    {
        public ProjectileController ProjectileController;

        public BorderHitMessage(ProjectileController projectileController)
        {
            ProjectileController = projectileController;
        }
    }
}
