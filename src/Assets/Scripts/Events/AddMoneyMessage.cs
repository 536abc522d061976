/*
 * Carries one integer Count, fixed at construction, as a message broadcast through
 * MessagesManager.SendMessage.
 */
using Assets.Scripts.Utils.MessagesSystem;

namespace Assets.Scripts.Events
{
    public class AddMoneyMessage : IMessageParameter
    {
        public int Count;

        public AddMoneyMessage(int count)
        {
            Count = count;
        }
    }
}
