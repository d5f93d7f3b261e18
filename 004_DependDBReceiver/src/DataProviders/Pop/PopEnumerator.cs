using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DependDB.Xml.Package;
using DependDB.Xml.Util;
using log4net;
using OpenPop.Mime;
using OpenPop.Pop3;

namespace DependDB.Receiver.DataProviders.Pop
{
  /// <summary>
  /// Walks the mails of the configured mailbox in order, downloading each when it is reached, and
  /// reads the package from the mail's first attachment (gzipped or not, as SmtpSender attaches
  /// it). UniqueId is PopDataProvider.CreateUniqueFileName of the mail, DeleteTag its Message-ID.
  /// </summary>
  public class PopEnumerator : IEnumerator<DataPackage>
  {
    private static readonly ILog s_log = LogManager.GetLogger(typeof(PopEnumerator));

    private Pop3Client _client;
    private int _messageCount;
    private int _messageNumber;

    public DataPackage Current { get; private set; }

    object IEnumerator.Current
    {
      get { return Current; }
    }

    public bool MoveNext()
    {
      if (_client == null)
      {
        _client = new Pop3Client();
        PopHelper.ConnectClient(_client);
        _messageCount = _client.GetMessageCount();
      }

      while (++_messageNumber <= _messageCount)
      {
        Message message = _client.GetMessage(_messageNumber);
        try
        {
          MessagePart attachment = message.FindAllAttachments().FirstOrDefault();
          if (attachment == null)
          {
            throw new InvalidDataException("The mail has no attachment.");
          }
          using (var stream = new MemoryStream(attachment.Body))
          {
            Current = new DataPackage(SerializationHelper.DeserializeFrom<DependencyPackage>(stream),
                PopDataProvider.CreateUniqueFileName(message.Headers), message.Headers.MessageId);
          }
          return true;
        }
        catch (Exception ex)
        {
          // Like an unreadable package file, the mail stays where it is and is tried again at the
          // next poll.
          s_log.Error(string.Format("Mail {0} carries no readable package, leaving it in the mailbox", message.Headers.MessageId), ex);
        }
      }

      Current = null;
      return false;
    }

    public void Reset()
    {
      Dispose();
      _client = null;
      _messageNumber = 0;
      Current = null;
    }

    public void Dispose()
    {
      if (_client != null)
      {
        _client.Dispose();
      }
    }
  }
}
