/*
 * Describes a weapon's skill, which IWeapon.GetWeaponSkill returns, giving the weapon that owns it
 * and whether it can be used.
 */
namespace WeaponModule.Interfaces
{
    public interface IWeaponSkill
    {
        IWeapon OwnerWeapon { get; }
        bool IsUsable { get; }
    }
}
