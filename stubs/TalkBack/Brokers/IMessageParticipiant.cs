// Stand-in for the TalkBack messaging library (no registry serves it): marks a party of the messaging
// (the spelling is the one DependDB uses).
namespace TalkBack.Brokers
{
    public interface IMessageParticipiant
    {
    }
}
