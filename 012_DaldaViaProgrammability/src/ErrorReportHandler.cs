/*
 * Builds support mails that carry log files written in the last seven days, zipped into a
 * temporary package, and shows them in a MAPI send popup. SendErrorReport and SendLogMail each
 * compose a body and pass it to SendDiagnosticMail with their own file prefix. Every public method
 * swallows all exceptions, so a failure never reaches the caller and simply results in no mail.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Mapi;

namespace DaldaVia.Programmability
{
  public class ErrorReportHandler
  {
    public static void SendErrorReport(ErrorDialog dialog)
    {
      try
      {
        var body = $@"Hi daldavia team,

The following error occurred while working with daldavia:

{dialog.Title}

{dialog.Message}

user: {DaldaViaApplication.Current.ApplicationSettings.ServiceUser}
device: {DaldaViaApplication.Current.ApplicationSettings.DeviceId}
daldavia version: {dialog.VersionInfoText}
.NET version: {Environment.Version}
OS version: {Environment.OSVersion}

Please contact me to solve the problem.";

        SendDiagnosticMail("daldavia error report", body, "ErrorReport_");
      }
      catch (Exception)
      {
      }
    }

    public static void SendLogMail()
    {
      try
      {
        string serviceUser = null;
        string deviceId = null;

        // Each setting is read in its own try block, so if one lookup fails the other value still
        // appears in the body; a failed value stays null and prints as empty.
        try
        {
          serviceUser = DaldaViaApplication.Current.ApplicationSettings.ServiceUser;
        }
        catch
        {
        }

        try
        {
          deviceId = DaldaViaApplication.Current.ApplicationSettings.DeviceId.ToString();
        }
        catch
        {
        }

        var body = $@"Hi {GlobalApplicationResources.ApplicationSuiteName} team,

please review the attached diagnostic information.

user: {serviceUser}
device: {deviceId}
daldavia version: {AssemblyVersionInformation.Default.CombinedVersionInformation}
.NET version: {Environment.Version}
OS version: {Environment.OSVersion}";

        SendDiagnosticMail($"{GlobalApplicationResources.ApplicationSuiteName} diagnostic logs", body, "DiagnosticLogs_");
      }
      catch (Exception)
      {
      }
    }

    public static void SendDiagnosticMail(string subject, string body, string filePrefix = null)
    {
      try
      {
        var mail = new MAPI();
        mail.AddRecipientTo(GlobalApplicationResources.ApplicationSupportEmail ?? "support@helpdesk.example");

        // DateTime.Today is midnight, so the cutoff falls on midnight seven days back and includes
        // that whole day.
        var filesRelevantFrom = DateTime.Today.AddDays(-7);

        var logFiles = new[]
        {
          IdentifierHelper.CreateLogFileName("UI") + ".xml",
          IdentifierHelper.CreateLogFileName("SignalTracker") + ".xml",
          IdentifierHelper.CreateLogFileName("ExecuteScript") + ".xml",
          IdentifierHelper.CreateLogFileName("Update") + ".xml",

          IdentifierHelper.CreateLogFileName("UI") + ".xml.1",
          IdentifierHelper.CreateLogFileName("SignalTracker") + ".xml.1",
          IdentifierHelper.CreateLogFileName("ExecuteScript") + ".xml.1",
        }
        .Where(f => File.Exists(f) ? File.GetLastWriteTime(f) >= filesRelevantFrom : false).ToArray();

        // When no file qualifies, no package is built and the mail is shown without an attachment.
        if (logFiles.Length > 0)
        {
          // The name has seconds resolution. FileMode.CreateNew throws if the file already exists,
          // which ends the whole method through the outer catch.
          var diagnosticPackageFileName = Path.Combine(Path.GetTempPath(), $"{filePrefix}{DateTime.Now:yyyyMMddHHmmss}.zip");

          using (Package package = Package.Open(diagnosticPackageFileName, FileMode.CreateNew))
          {
            foreach (var file in logFiles)
            {
              try
              {
                // A part URI has to start with "/". Spaces in file names are replaced with
                // underscores, so "My Log.xml" becomes "/My_Log.xml".
                var partPath = "/" + Path.GetFileName(file).Replace(' ', '_');

                var part = package.CreatePart(new Uri(partPath, UriKind.Relative), "text/plain", CompressionOption.Normal);

                // FileShare.ReadWrite lets a log that another writer still holds open be read.
                using (FileStream logFileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                  CopyStream(logFileStream, part.GetStream());
                }
              }
              catch (Exception ex)
              {
                // Only this file is skipped; the loop goes on with the remaining logs.
                Logger.Write(LogLevel.Error, ex, "Could not package file '{0}' for diagnostic mail.", file);
              }
            }
          }

          // The package is attached only after the using block has disposed it, which writes out
          // the zip.
          mail.AddAttachment(diagnosticPackageFileName);
        }

        mail.SendMailPopup(subject, body);
      }
      catch (Exception)
      {
      }
    }

    private static void CopyStream(Stream source, Stream target)
    {
      byte[] buf = new byte[4096];
      int bytesRead = 0;

      // Read returns 0 at end of stream, which ends the loop; each pass writes only the bytes
      // actually read.
      while ((bytesRead = source.Read(buf, 0, 4096)) > 0)
      {
        target.Write(buf, 0, bytesRead);
      }
    }
  }
}
