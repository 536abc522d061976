/*
 * Carries the IWeapon this message refers to, for delivery to all MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using WeaponModule.Interfaces;

namespace Assets.Scripts.Events
{
    public class WeaponCompleteMessage : IMessageParameter
    {
        public IWeapon Weapon;

        public WeaponCompleteMessage(IWeapon weapon)
        {
            Weapon = weapon;
        }
    }
}
