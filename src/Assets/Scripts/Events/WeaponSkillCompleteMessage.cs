/*
 * Carries one IWeaponSkill reference, set at construction, for delivery to all MessagesManager
 * listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using WeaponModule.Interfaces;

namespace Assets.Scripts.Events
{
    public class WeaponSkillCompleteMessage : IMessageParameter
    {
        public IWeaponSkill Skill;

        public WeaponSkillCompleteMessage(IWeaponSkill skill)
        {
            Skill = skill;
        }
    }
}
