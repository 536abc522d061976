/*
 * Shot quality categories from BAD to HEADSHOT, plus ALWAYSMISS.
 */
namespace CharacterModule.Enums
{
    public enum AIShootType
    {
        BAD,
        AVERAGE,
        GOOD,
        HEADSHOT,
        ALWAYSMISS
    }
}
