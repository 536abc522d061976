/*
 * Match flow phases, from Init through play and side changes to Finish.
 */
namespace GameModeModule.Enums
{
    public enum GameModeState
    {
        Init,
        LookForBattlefield,
        Playing,
        ChangingSide,
        Fatality,
        Finish
    }
}
