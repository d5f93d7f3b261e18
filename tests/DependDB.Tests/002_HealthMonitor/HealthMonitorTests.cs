using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using System.Threading;
using DependDB.HealthMonitor.Configuration;
using DependDB.HealthMonitor.Service;
using DependDB.Tests.Receiver;
using DependDB.Tests.WebService;
using DependDB.WebService;
using Xunit;

namespace DependDB.Tests.HealthMonitor
{
  /// <summary>
  /// HealthMonitor over the rows of WebServiceData, queried through DependDBService in a WebServiceHost on
  /// 127.0.0.1. The section is read once per AppDomain, so each run gets a domain of its own whose config
  /// file holds the given healthMonitor section and mails to the tests' SmtpSink.
  /// </summary>
  public class HealthMonitorTests : IClassFixture<WebServiceData>, IDisposable
  {
    private const string Url = "http://127.0.0.1:8090/";
    private const string Type = "assemblyName=\"WsTest.Lib\" fullyQualifiedTypeName=\"WsTest.Lib.Base\"";

    private readonly WebServiceHost _host = new WebServiceHost(typeof(DependDBService), new Uri(Url));
    private readonly string _config = Path.GetTempFileName();
    private readonly SmtpSink _smtp = new SmtpSink();

    public HealthMonitorTests ()
    {
      _host.Open();
    }

    private const string CountQueries = "<countQuery name='c1' " + Type + " projectCap='2' /><countQuery name='c2' resultType='Json' " + Type + " dependencyCap='3' />";
    private const string SummaryQueries = "<membersSummaryQueries><membersSummaryQuery name='m' " + Type + " members='Method|" + WebServiceData.Do + "' /></membersSummaryQueries>"
        + "<typeSummaryQueries><typeSummaryQuery name='t' resultType='Json' " + Type + " /></typeSummaryQueries>";
    private const string DetailQueries = "<memberDetailQueries><memberDetailQuery name='m' " + Type + " memberType='Method' memberSignature='" + WebServiceData.Do + "' /></memberDetailQueries>"
        + "<typeDetailQueries><typeDetailQuery name='t' " + Type + " /></typeDetailQueries>";

    [Fact]
    public void EveryConfiguredQueryRunsOnce_InOrder_AndAllFastAndFineSendsNoMail ()
    {
      var queryStrings = Run(Url, "00:01:00", "00:01:00", CountQueries, SummaryQueries, DetailQueries);

      // Count, type summary, members summary, type detail, member detail; an unset cap drops its parameter.
      Assert.Equal(new[]
      {
        "xml/count?an=WsTest.Lib&fqtn=WsTest.Lib.Base&pc=2",
        "json/count?an=WsTest.Lib&fqtn=WsTest.Lib.Base&dc=3",
        "json/typesummary?an=WsTest.Lib&fqtn=WsTest.Lib.Base",
        "xml/memberssummary?an=WsTest.Lib&fqtn=WsTest.Lib.Base&members=Method%7CSystem.Void%20WsTestDo%28%29",
        "xml/typedetail?an=WsTest.Lib&fqtn=WsTest.Lib.Base",
        "xml/memberdetail?an=WsTest.Lib&fqtn=WsTest.Lib.Base&mt=Method&ms=System.Void%20WsTestDo%28%29",
      }, queryStrings);
      Assert.Equal(queryStrings.Length, (int) _domain.GetData("executed"));
      Assert.Empty(_smtp.Mails);
    }

    [Fact]
    public void ConfiguredValuesAreUrlEncoded_ANestedTypesPlusAndARefParametersAmpersandToo ()
    {
      var queryStrings = Run(Url, "00:01:00", "00:01:00", "", "", "<memberDetailQueries><memberDetailQuery name='m' assemblyName='WsTest.Lib' "
          + "fullyQualifiedTypeName='WsTest.Lib.Base+Nested' memberType='Method' memberSignature='System.Void Set(System.Int32&amp;)' /></memberDetailQueries>");

      Assert.Equal(new[] { "xml/memberdetail?an=WsTest.Lib&fqtn=WsTest.Lib.Base%2BNested&mt=Method&ms=System.Void%20Set%28System.Int32%26%29" }, queryStrings);
      Assert.Empty(_smtp.Mails);
    }

    [Fact]
    public void ASlowQueryIsAWarning_AFailedOneAnError_MailedTogether ()
    {
      // Any query takes longer than 0s; a members list without signature is an error of the service (HTTP 500).
      Run(Url, "00:00:00", "00:01:00", "<countQuery name='c' " + Type + " />",
          "<membersSummaryQueries><membersSummaryQuery name='bad' " + Type + " members='Method' /></membersSummaryQueries>", "");

      var mail = _smtp.Mails.Single();
      Assert.Contains("Subject: DependDB.HealthMonitor (on " + Environment.MachineName + "): ERROR\n", mail);
      Assert.Contains("To: admin@localhost", mail);
      Assert.Contains("Cc: ops@localhost", mail);
      Assert.Contains("text/html", mail);
      Assert.Contains("<h3>1 error occurred: </h3><div><ul><li><b>HealthMonitorException:</b> Error while querying "
          + "'xml/memberssummary?an=WsTest.Lib&fqtn=WsTest.Lib.Base&members=Method': <ul><li><b>WebException:</b> ", mail);
      Assert.Contains("(500) Internal Server Error.</li></ul></li></ul></div>"
          + "<h3>1 warning occurred: </h3><div><ul><li>The query 'xml/count?an=WsTest.Lib&fqtn=WsTest.Lib.Base' took ", mail);
      Assert.Contains("exceeded the warning threshold of 0s</li></ul></div>", mail);
    }

    [Fact]
    public void ServiceDown_EveryQueryIsAnError ()
    {
      _host.Close();
      Run(Url.TrimEnd('/'), "00:01:00", "00:01:00", CountQueries, SummaryQueries, DetailQueries);

      // The report is one line of HTML, longer than SMTP allows for a line: the sink takes it only encoded.
      var mail = _smtp.Mails.Single();
      Assert.Contains("): ERRORS\n", mail);
      Assert.Contains("<h3>6 errors occurred: </h3>", mail);
      Assert.Contains("<li><b>HealthMonitorException:</b> Error while querying 'xml/typedetail?an=WsTest.Lib&fqtn=WsTest.Lib.Base': ", mail);
    }

    /// <summary>
    /// The service's base with a work loop that waits for the test: PerformWork returns once Release is set.
    /// </summary>
    private class WaitingService : HealthMonitorServiceBase
    {
      public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
      public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();

      public void Start () { OnStart(new string[0]); }
      protected override bool PerformWork () { Release.Wait(); return false; }
      protected override void PerformEnd () { Ended.Set(); }
    }

    [Fact]
    public void ServiceStartReturnsAtOnce_TheQueriesRunAfterIt_ThenTheReport ()
    {
      var service = new WaitingService();
      try
      {
        // A start that ran the queries itself would stay pending with the service control manager, and
        // no stop request could arrive meanwhile.
        var start = new Thread(service.Start);
        start.Start();
        Assert.True(start.Join(TimeSpan.FromSeconds(10)));
        Assert.False(service.Ended.IsSet);
      }
      finally
      {
        service.Release.Set();
      }
      Assert.True(service.Ended.Wait(TimeSpan.FromSeconds(10)));
    }

    private AppDomain _domain;

    /// <summary>
    /// Runs the configured queries with ExecuteNext until it returns false, then SendReport; returns the
    /// query strings the configuration builds.
    /// </summary>
    private string[] Run (string baseServiceUrl, string countThreshold, string otherThreshold, string countQueries, string summaryQueries, string detailQueries)
    {
      File.WriteAllText(_config, "<configuration><configSections><sectionGroup name='dependDb'><section name='healthMonitor' type='"
          + typeof(HealthMonitorConfiguration).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
          + "<dependDb><healthMonitor baseServiceUrl='" + baseServiceUrl + "'><notificationAddresses>"
          + "<add address='admin@localhost' type='To' /><add address='ops@localhost' type='Cc' /></notificationAddresses>"
          + "<countQueries warningThreshold='" + countThreshold + "'>" + countQueries + "</countQueries>"
          + "<summaryQueries warningThreshold='" + otherThreshold + "'>" + summaryQueries + "</summaryQueries>"
          + "<detailQueries warningThreshold='" + otherThreshold + "'>" + detailQueries + "</detailQueries></healthMonitor></dependDb>"
          + "<system.net><mailSettings><smtp from='healthmonitor@localhost'><network host='127.0.0.1' port='2526' />"
          + "</smtp></mailSettings></system.net></configuration>");

      var setup = AppDomain.CurrentDomain.SetupInformation;
      setup.ConfigurationFile = _config;
      _domain = AppDomain.CreateDomain("HealthMonitor", null, setup);
      _domain.DoCallBack(RunInDomain);
      return (string[]) _domain.GetData("queryStrings");
    }

    private static void RunInDomain ()
    {
      var domain = AppDomain.CurrentDomain;
      domain.SetData("queryStrings", HealthMonitorConfiguration.Settings.AllQueries.Select(q => q.QueryString).ToArray());
      var monitor = new DependDB.HealthMonitor.HealthMonitor();
      var executed = 0;
      while (monitor.ExecuteNext())
        executed++;
      Assert.False(monitor.ExecuteNext());
      monitor.SendReport();
      domain.SetData("executed", executed);
    }

    public void Dispose ()
    {
      if (_domain != null)
        AppDomain.Unload(_domain);
      _host.Close();
      _smtp.Dispose();
      File.Delete(_config);
    }
  }
}
