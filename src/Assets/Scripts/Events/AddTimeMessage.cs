/*
 * Carries one integer Count, set in the constructor, as an IMessageParameter for MessagesManager
 * broadcasts.
 */
using Assets.Scripts.Utils.MessagesSystem;

namespace Assets.Scripts.Events
{
    public class AddTimeMessage : IMessageParameter
    {
        public int Count;

        public AddTimeMessage(int count)
        {
            Count = count;
        }
    }
}
