/*
 * Carries a single ProjectileController reference, set at construction, as a message sent to all
 * MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;

namespace Assets.Scripts.Events
{
    public class GroundHitMessage : IMessageParameter
    {
        public ProjectileController ProjectileController;

        public GroundHitMessage(ProjectileController projectileController)
        {
            ProjectileController = projectileController;
        }
    }
}
