using OpenPop.Pop3;

namespace DependDB.Receiver.DataProviders.Pop
{
  /// <summary>
  /// Opens the session on the mailbox of the receiver's configuration (ReceiverConfiguration
  /// PopHost, PopPort, PopUserName and PopPassword).
  /// </summary>
  public static class PopHelper
  {
    public static void ConnectClient(Pop3Client client)
    {
      ReceiverConfiguration settings = ReceiverConfiguration.Settings;
      client.Connect(settings.PopHost, settings.PopPort);
      client.Authenticate(settings.PopUserName, settings.PopPassword);
    }
  }
}
