/*
 * Listen and StopListening bracket the period in which OnMessage receives parameters.
 */
namespace Assets.Scripts.Utils.MessagesSystem
{
    public interface IMessageListener
    {
        void Listen();
        void OnMessage(IMessageParameter parameter);
        void StopListening();
    }
}
