/*
 * Body part categories. Body is zero, so it is the default.
 */
namespace CharacterModule.Enums
{
    public enum BodyPartType
    {
        Body,
        Head,
        Hand,
        Leg
    }
}
