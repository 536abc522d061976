/*
 * Carries the ICharacter a message concerns and the CharacterState value it reports, both set at
 * construction, for MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using CharacterModule.Enums;
using CharacterModule.Interfaces;

namespace Assets.Scripts.Events
{
    public class OnCharacterStateChangedMessage : IMessageParameter
    {
        public ICharacter Owner;
        public CharacterState State;

        public OnCharacterStateChangedMessage(ICharacter owner, CharacterState state)
        {
            Owner = owner;
            State = state;
        }
    }
}
