/*
 * Supplies data packages from a POP3 mailbox and is exported to MEF as PopDataProvider. A mail's
 * Message-ID serves as the package's DeleteTag. Because POP3 cannot move messages, failed packages
 * are deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using OpenPop;
using OpenPop.Pop3;
using OpenPop.Pop3.Exceptions;
using OpenPop.Mime;
using OpenPop.Mime.Header;

using DependDB.Util;

using log4net;

namespace DependDB.Receiver.DataProviders.Pop
{
  [Export("PopDataProvider", typeof(IDataProvider))]
  public class PopDataProvider : DataProvider
  {
    private static readonly ILog s_log = LogManager.GetLogger(typeof(PopDataProvider));

    protected override IEnumerable<DataPackage> CreateEnumerable ()
    {
      return new DataEnumerable<PopEnumerator>();
    }

    public override void Delete(DataPackage data)
    {
      ArgumentUtility.CheckNotNull("data", data);

      using (Pop3Client client = new Pop3Client())
      {
        try
        {
          PopHelper.ConnectClient(client);

          int messageCount = client.GetMessageCount();
          // POP3 message numbers start at 1, so the loop runs up to messageCount inclusive. Every
          // message whose Message-ID matches is deleted, not just the first.
          for (int i = 1; i <= messageCount; i++)
          {
            MessageHeader headers = client.GetMessageHeaders(i);
            if (headers.MessageId == data.DeleteTag)
            {
              client.DeleteMessage(i);
            }
          }
        }
        catch (Exception ex)
        {
          // Errors are logged and swallowed, so callers of Delete and MarkAsFailed never see them.
          s_log.ErrorFormat("Could not delete {0}: {1}", data.UniqueId, ex);
        }
      }
    }

    public override void MarkAsFailed(DataPackage data)
    {
      ArgumentUtility.CheckNotNull("data", data);

      Delete(data);

      s_log.ErrorFormat("Cannot mark email {0} as failed. Moving not possible with POP3! Deleting instead...",
          data.UniqueId);
    }

    public static string CreateUniqueFileName(MessageHeader headers)
    {
      // UTC ticks keep names apart for the same Message-ID, e.g. id abc with ticks 1234 gives
      // abc_1234.xml.
      return string.Format("{0}_{1}.xml", headers.MessageId, DateTime.Now.ToUniversalTime().Ticks);
    }
  }
}
