// Stand-in for the TalkBack messaging library (no registry serves it): what a message sender offers.
// The Send* methods take a composite format string and its arguments.
namespace TalkBack.Brokers
{
    public interface IMessageSender
    {
        void SendMessage(Message message);

        void SendInfo(string format, params object[] args);

        void SendDebug(string format, params object[] args);

        void SendWarning(string format, params object[] args);

        void SendError(string format, params object[] args);
    }
}
