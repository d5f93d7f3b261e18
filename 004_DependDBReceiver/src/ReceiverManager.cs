/*
 * Runs one receive pass: fetches packages from the data provider and optionally backs each one up.
 * Each package goes to the data processor with two SMTP reporters, one for the package's
 * notification addresses plus admins and one for admins only. The package is then deleted or
 * marked failed, and the results are mailed. The reporters' error and warning state decides the
 * mail subject, header and attachment, and whether the package is deleted or marked failed. A
 * package with errors ends the pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Receiver.DataProviders;
using DependDB.Util;
using DependDB.Util.Reporting;
using DependDB.Xml.Util;

using log4net;

namespace DependDB.Receiver
{
  /// <summary>
  /// Central class of the Receiver component of DependDB that handles the processing
  /// of DependencyPackages encapsulated in the raw data.<br />
  /// Implements the IReceiverManager interface.
  /// </summary>
  public class ReceiverManager
      : IReceiverManager
  {
    private static readonly ILog s_log = LogManager.GetLogger(typeof(ReceiverManager));

    /// <summary>
    /// Both collaborators are fixed at construction; the provider fetches, deletes, fails or
    /// ignores packages, and the processor does the work.
    /// </summary>
    private readonly IDataProvider _dataProvider;
    private readonly IDataProcessor _dataProcessor;

    /// <summary>
    /// Creates a new instance of ReceiverManager.
    /// </summary>
    /// <param name="dataProvider">The data provider.</param>
    /// <param name="dataProcessor">The data processor.</param>
    public ReceiverManager(IDataProvider dataProvider, IDataProcessor dataProcessor)
    {
      ArgumentUtility.CheckNotNull("dataProvider", dataProvider);
      ArgumentUtility.CheckNotNull("dataProcessor", dataProcessor);

      _dataProvider = dataProvider;
      _dataProcessor = dataProcessor;
    }

    /// <summary>
    /// Starts the processing.
    /// </summary>
    /// <returns>
    /// <c>true</c> if some data packages were present that would have been processed at this time,
    /// <c>false</c> otherwise.
    /// </returns>
    public bool Execute()
    {
      // A batch size of 1 is requested, and null entries are dropped before anything else happens.
      DataPackage[] packages = _dataProvider.Receive(1).Where(d => d != null).ToArray();
      if (!packages.Any())
      {
        // false means no non-null package was received.
        return false;
      }

      foreach (DataPackage data in packages)
      {
        // Backup runs before processing, so packages that later fail are backed up too; a missing
        // receiver section skips it.
        if(ReceiverConfiguration.Settings != null
          && ReceiverConfiguration.Settings.BackupEnabled)
        {
          Backup(data);
        }

				s_log.InfoFormat ("Processing {0}...", data.UniqueId);

        // Addresses are split on commas without trimming, so 'a, b' yields 'a' and ' b' with a
        // leading space.
        IEnumerable<string> toAddresses =
            data.Data.notificationToAddresses != null
            ? data.Data.notificationToAddresses.Split(',')
            : Enumerable.Empty<string>();
        // Admin addresses are always added to the caller's recipients; Union also removes
        // duplicates, so an admin listed by the package gets one copy. Without the receiver
        // section there are no admins.
        IEnumerable<string> adminEmails = ReceiverConfiguration.Settings != null
            ? ReceiverConfiguration.Settings.AdminEmails
            : Enumerable.Empty<string>();
        toAddresses = toAddresses.Union(adminEmails);
        IEnumerable<string> ccAddresses =
            data.Data.notificationCcAddresses != null
            ? data.Data.notificationCcAddresses.Split(',')
            : Enumerable.Empty<string>();

        // The lambda forwards the reporter's warnings (w) and errors (e) to BuildTitle; isAdmin
        // false leaves out the ADMIN prefix.
        SmtpReporter<HtmlMailReportFormatter> callerReporter = new SmtpReporter<HtmlMailReportFormatter>(
            (w, e) => BuildTitle(w, e, data.Data.Project.name, data.Data.Project.branch, data.Data.Project.version, false),
            new HtmlMailReportFormatter(),
            toAddresses,
            ccAddresses,
            htmlMail: true);

        SmtpReporter<HtmlMailReportFormatter> adminReporter = new SmtpReporter<HtmlMailReportFormatter>(
            (w, e) => BuildTitle(w, e, data.Data.Project.name, data.Data.Project.branch, data.Data.Project.version, true),
            new HtmlMailReportFormatter(),
            adminEmails,
            Enumerable.Empty<string>(),
            htmlMail: true);

        // The processor writes problems into both reporters; from here on their HasErrors and
        // HasWarnings flags drive every decision.
        _dataProcessor.Process(data, callerReporter, adminReporter);

        // Send admin mail before the normal reporter
        if (adminReporter.HasErrors || adminReporter.HasWarnings)
        {
          // An admin report is mailed only when it has errors or warnings; otherwise it is
          // disposed unsent, and SendReport disposes it after sending.
          SendReport(data, adminReporter);
        }
        else
        {
          adminReporter.Dispose();
        }

        if (callerReporter.HasErrors)
        {
          // Errors take the failure path: the package is marked failed, and if that throws, the
          // error joins the caller's report and the provider ignores the package.
          s_log.ErrorFormat("Could not process {0}. Marking it as failed...", data.UniqueId);
          try
          {
            _dataProvider.MarkAsFailed(data);
          }
          catch (Exception ex)
          {
            s_log.Error(string.Format("Error while marking file {0} as failed, the file will be ignored until the next start of the Receiver application!",
                          data.UniqueId), ex);
            callerReporter.ReportError(ex);
            _dataProvider.IgnorePackage(data);
          }

          SendReport(data, callerReporter);
          // break skips the rest of this batch, yet Execute still returns true.
          break;
        }

        if (callerReporter.HasWarnings)
        {
          s_log.WarnFormat("Processed {0} with warnings!", data.UniqueId);
        }
        else
        {
          s_log.InfoFormat("Successfully processed {0}!", data.UniqueId);
        }

        try
        {
          // Success or warnings lead to deletion; a delete failure becomes an error in the
          // caller's mail, which then gets the error header and the attached package.
          _dataProvider.Delete(data);
        }
        catch (Exception ex)
        {
          s_log.Error(string.Format("Error while deleting file {0}, the file will be ignored until the next start of the Receiver application!",
                          data.UniqueId), ex);
          callerReporter.ReportError(ex);
          _dataProvider.IgnorePackage(data);
        }

        SendReport(data, callerReporter);
      }

      return true;
    }

    private string BuildTitle(IEnumerable<object> warnings, IEnumerable<Exception> errors, string projectName, string branchName, string versionName, bool isAdmin)
    {
      // Errors outrank warnings: 2 errors and 5 warnings give ERRORS, 0 errors and 1 warning give
      // WARNING, and neither gives SUCCESS.
      int warningCount = warnings.Count();
      int errorCount = errors.Count();

      string subject = "SUCCESS";
      if (errorCount > 0)
      {
        subject = errorCount == 1 ? "ERROR" : "ERRORS";
      }
      else if (warningCount > 0)
      {
        subject = warningCount == 1 ? "WARNING" : "WARNINGS";
      }

      if (isAdmin)
      {
        subject = "ADMIN " + subject;
      }

      // For example, an admin report with one error reads 'DependDB.Receiver (on HOST): ADMIN
      // ERROR for P, B, vV', where HOST is this machine's name.
      return string.Format("DependDB.Receiver (on {0}): {1} for {2}, {3}, v{4}", Environment.MachineName, subject,
                           projectName, branchName, versionName);
    }
    
    private void SendReport(DataPackage data, SmtpReporter<HtmlMailReportFormatter> reporter)
    {
      // Without recipients nothing is formatted or sent; only a warning is logged.
      if (!reporter.HasRecipients)
      {
        s_log.WarnFormat("No notification mail address has been specified for {0} so no mails will be sent!", data.UniqueId);
        return;
      }

      if(reporter.HasErrors)
      {
        reporter.Formatter.Header = "The DependDB Receiver failed to process the DependencyPackage (that is attached to this email) because of the following errors: ";
      }
      else if (reporter.HasWarnings)
      {
        reporter.Formatter.Header = "The DependDB Receiver processed the DependencyPackage (that is attached to this email) with the following warnings: ";
      }
      else
      {
        reporter.Formatter.Header = string.Format("The DependDB Receiver successfully processed the DependencyPackage with filename '{0}'!", Path.GetFileName(data.UniqueId));
      }

      // Only reports with errors or warnings carry the package, serialized with indentation and
      // compressed, named after UniqueId's file name plus .gz.
      if (reporter.HasErrors || reporter.HasWarnings)
      {
        reporter.AddAttachment(
            Path.GetFileName(data.UniqueId) + ".gz",
            SerializationHelper.SerializeToStreamWithCompression(data.Data, new SerializationOptions { Indent = true }),
            "application/gzip");
      }

      // Send failures are logged, not rethrown, so one bad mail does not abort the pass; the
      // finally block disposes the reporter either way.
      try
      {
        reporter.SendReport();
        s_log.InfoFormat("Successfully sent result mail to: {0} and cc: {1}", data.Data.notificationToAddresses, data.Data.notificationCcAddresses);
      }
      catch (Exception ex)
      {
        s_log.ErrorFormat("Could not send result mail message: {0} \n Reason: {1}", reporter, ex);
      }
      finally
      {
        reporter.Dispose();
      }
    }

    private void Backup(DataPackage data)
    {
      var backupPath = ReceiverConfiguration.Settings.BackupPath;
      // The directory is created on demand; a failure in that step is outside the try below and
      // propagates out of Execute.
      if (!Directory.Exists(backupPath))
      {
        s_log.InfoFormat("Backup directory '{0}' is invalid or doesn't exist. It will be created.", backupPath);
        Directory.CreateDirectory(backupPath);
        s_log.InfoFormat("Backup directory '{0}' successfully created.", backupPath);
      }

      // Only the file name of UniqueId is kept, so packages with the same name overwrite each
      // other's backup.
      var backupFile = Path.Combine(backupPath, Path.GetFileName(data.UniqueId));
      try
      {
        using (var stream = File.CreateText(backupFile).BaseStream)
        {
          SerializationHelper.SerializeToStream(data.Data, stream, new SerializationOptions { Indent = true });
        }
        s_log.InfoFormat("Backed up xml file to '{0}'", backupFile);
      }
      catch (IOException ex)
      {
        // Only IOException is caught: a failed write is logged as a warning and processing goes
        // on.
        s_log.Warn(string.Format("Backup to file '{0}' failed", backupFile), ex);
      }
    }
  }
}
