using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DependDB.Xml.Package;
using DependDB.Xml.Util;
using log4net;

namespace DependDB.Receiver.DataProviders.File
{
  /// <summary>
  /// Walks the package files of the configured input folder (ReceiverConfiguration InputDirectory
  /// and FileMask) in name order and reads each one when it is reached. UniqueId and DeleteTag are
  /// the file's path.
  /// </summary>
  public class FileEnumerator : IEnumerator<DataPackage>
  {
    private static readonly ILog s_log = LogManager.GetLogger(typeof(FileEnumerator));

    private string[] _files;
    private int _index = -1;

    public DataPackage Current { get; private set; }

    object IEnumerator.Current
    {
      get { return Current; }
    }

    public bool MoveNext()
    {
      if (_files == null)
      {
        _files = Directory.GetFiles(ReceiverConfiguration.Settings.InputDirectory, ReceiverConfiguration.Settings.FileMask);
        Array.Sort(_files, StringComparer.Ordinal);
      }

      while (++_index < _files.Length)
      {
        string path = _files[_index];
        try
        {
          Current = new DataPackage(path.DeserializeFrom<DependencyPackage>(), path, path);
          return true;
        }
        catch (Exception ex)
        {
          // A file that can't be read (or is still being written) stays where it is and is tried
          // again at the next poll.
          s_log.Warn(string.Format("Could not read the package file {0}, skipping it", path), ex);
        }
      }

      Current = null;
      return false;
    }

    public void Reset()
    {
      _files = null;
      _index = -1;
      Current = null;
    }

    public void Dispose()
    {
    }
  }
}
