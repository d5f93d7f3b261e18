// Stand-in for the TalkBack messaging library (no registry serves it): a sender that hands every
// message to a delegate.
using System;

namespace TalkBack.Brokers.Delegate
{
    public class DelegateMessageBroker : IMessageSender, IMessageParticipiant
    {
        private readonly Action<Message> _onMessage;

        public DelegateMessageBroker(Action<Message> onMessage)
        {
            _onMessage = onMessage;
        }

        public void SendMessage(Message message)
        {
            _onMessage(message);
        }

        public void SendInfo(string format, params object[] args)
        {
            Send(MessageSeverity.Information, format, args);
        }

        public void SendDebug(string format, params object[] args)
        {
            Send(MessageSeverity.Verbose, format, args);
        }

        public void SendWarning(string format, params object[] args)
        {
            Send(MessageSeverity.Warning, format, args);
        }

        public void SendError(string format, params object[] args)
        {
            Send(MessageSeverity.Error, format, args);
        }

        private void Send(MessageSeverity severity, string format, object[] args)
        {
            SendMessage(new Message(severity, args == null || args.Length == 0 ? format : string.Format(format, args)));
        }
    }
}
