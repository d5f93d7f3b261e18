/*
 * Message sink that writes analyzer messages to a log4net logger. SendMessage maps a message's
 * severity to the matching log level and logs its text as is, while each Send method passes a
 * composite format string and its arguments to the logger's Format variant.
 */
using System;
using log4net;
using TalkBack;
using TalkBack.Brokers;

namespace DependDB.Analyzer
{
  public class LogMessageSender : IMessageSender, IMessageParticipiant
  {
    private readonly ILog _log;

    public LogMessageSender(ILog log)
    {
      _log = log;
    }

    public void SendMessage(Message message)
    {
      switch (message.Severity)
      {
        case MessageSeverity.Debug:
          _log.Debug(message.Text);
          break;

        case MessageSeverity.Info:
          _log.Info(message.Text);
          break;

        case MessageSeverity.Warning:
          _log.Warn(message.Text);
          break;

        case MessageSeverity.Error:
          _log.Error(message.Text);
          break;

        default:
          // Any severity other than the four handled ones throws instead of being dropped.
          throw new ArgumentOutOfRangeException();
      }
    }

    public void SendInfo(string message, params object[] args)
    {
      _log.InfoFormat(message, args);
    }

    public void SendDebug(string message, params object[] args)
    {
      _log.DebugFormat(message, args);
    }

    public void SendWarning(string message, params object[] args)
    {
      _log.WarnFormat(message, args);
    }

    public void SendError(string message, params object[] args)
    {
      _log.ErrorFormat(message, args);
    }
  }
}
