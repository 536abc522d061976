/*
 * This enum is Serializable and Unity stores it by number, so add new members only at the end.
 */
namespace GameManagment.GameModeModule.Enums
{
    [System.Serializable]
    public enum GameModeType
    {
        Hotseat,
        VsComputer,
        BirdsHunt,
        AppleShooting,
        PvP,
        Tournament,
        PseudoPvP
    }
}
