/*
 * Facial expressions: idle, aiming or hit, with Idle as the zero default.
 */
namespace CharacterModule
{
    public enum FaceStateType
    {
        Idle,
        Aiming,
        Hit
    }
}
