/*
 * Character states. None is zero and is the default before any change.
 */
namespace CharacterModule.Enums
{
    public enum CharacterState
    {
        None,
        Idle,
        Fall,
        Standup,
        Aiming,
        Shooting,
        WaitForSkill,
        Dead
    }
}
