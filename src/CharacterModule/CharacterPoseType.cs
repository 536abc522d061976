/*
 * Weapon-holding pose types, with Idle as the zero default.
 */
namespace CharacterModule
{
    public enum CharacterPoseType
    {
        Idle,
        OneHanded,
        TwoHanded
    }
}
