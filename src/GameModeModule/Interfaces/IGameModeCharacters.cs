/*
 * Gives access to the two match characters, split by left and right side.
 */
using CharacterModule.Interfaces;

namespace GameModeModule.Interfaces
{
    public interface IGameModeCharacters
    {
        ICharacter LeftCharacter { get; }
        ICharacter RightCharacter { get; }
    }
}
