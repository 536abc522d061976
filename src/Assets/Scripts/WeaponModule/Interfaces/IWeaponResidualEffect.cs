/*
 * A single-method contract: a weapon effect is run by calling ExecuteEffect with no arguments.
 */
namespace Assets.Scripts.WeaponModule.Interfaces
{
    public interface IWeaponResidualEffect
    {
        void ExecuteEffect();
    }
}
