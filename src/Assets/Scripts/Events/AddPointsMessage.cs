/*
 * Carries one integer Count, set in the constructor, for delivery to every MessagesManager
 * listener.
 */
using Assets.Scripts.Utils.MessagesSystem;

namespace Assets.Scripts.Events
{
    public class AddPointsMessage : IMessageParameter
    {
        public int Count;

        public AddPointsMessage(int count)
        {
            Count = count;
        }
    }
}
