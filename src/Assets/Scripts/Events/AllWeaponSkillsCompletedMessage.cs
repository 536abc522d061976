/*
 * Carries the IWeapon a message concerns; MessagesManager.SendMessage passes it to every
 * registered listener.
 */
using Assets.Scripts.Utils.MessagesSystem;
using WeaponModule.Interfaces;

namespace Assets.Scripts.Events
{
    public class AllWeaponSkillsCompletedMessage : IMessageParameter
    {
        public IWeapon Weapon;

        public AllWeaponSkillsCompletedMessage(IWeapon weapon)
        {
            Weapon = weapon;
        }
    }
}
