/*
 * Supplies data packages from files and is exported to MEF as FileDataProvider; DataEnumerable
 * over FileEnumerator does the enumeration, and each package's DeleteTag is used as its file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;

using DependDB.Util;

using log4net;

namespace DependDB.Receiver.DataProviders.File
{
  [Export("FileDataProvider", typeof(IDataProvider))]
  public class FileDataProvider : DataProvider
  {
    protected override IEnumerable<DataPackage> CreateEnumerable()
    {
      return new DataEnumerable<FileEnumerator>();
    }

    private static readonly ILog s_log = LogManager.GetLogger(typeof(FileDataProvider));

    public override void Delete (DataPackage data)
    {
      ArgumentUtility.CheckNotNull("data", data);

      try
      {
        System.IO.File.Delete(data.DeleteTag);
      }
      catch (Exception)
      {
        // The log names the package by UniqueId, while the path actually removed is DeleteTag.
        s_log.ErrorFormat("Could not delete file {0}", data.UniqueId);
        // Rethrown, so ReceiverManager reports the error and ignores the package instead of receiving it again.
        throw;
      }
    }

    public override void MarkAsFailed (DataPackage data)
    {
      ArgumentUtility.CheckNotNull("data", data);

      try
      {
        // Only the extension is swapped, e.g. in/pkg.xml becomes in/pkg.failed, and an existing
        // .failed file is overwritten.
        string failedFile = Path.ChangeExtension(data.DeleteTag, ".failed");
        System.IO.File.Copy(data.DeleteTag, failedFile, true);
        // Deleting only after the copy means a failed copy leaves the original in place; either
        // failure is wrapped with the package id.
        System.IO.File.Delete(data.DeleteTag);
      }
      catch (Exception ex)
      {
        throw new Exception("Could not mark " + data.UniqueId + " as failed!", ex);
      }
    }
  }
}
