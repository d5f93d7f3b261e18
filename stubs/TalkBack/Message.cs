// Stand-in for the TalkBack messaging library (no registry serves it), written from DependDB's callers:
// a message is a severity and a text.
namespace TalkBack
{
    public class Message
    {
        public Message(MessageSeverity severity, string text)
        {
            Severity = severity;
            Text = text;
        }

        public MessageSeverity Severity { get; private set; }

        public string Text { get; private set; }
    }
}
