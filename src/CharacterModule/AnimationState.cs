/*
 * Character animation identifiers. None is zero, so it is the value of an unset field.
 */
namespace CharacterModule
{
    public enum AnimationState
    {
        None,
        Idle,
        Idle1,
        Idle2,
        Jump,
        Greeting,
        Anger,
        Fatality,
        Happy,
        Victory,
        Fear,
        WinFlow,
        LooseFlow
    }
}
