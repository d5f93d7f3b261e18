/*
 * Runs the DependDBService queries against the graph that WebServiceData builds once for this
 * class: counts, summaries, details and neighbors, for types and for members. Forward and Backward
 * flatten a DependencyDetail into sorted "dependent category referenced" lines through Edge, which
 * drops the "WsTest." prefix to keep expectations short. The error-path test shows how bad input
 * is reported: as an exception or as an empty result. The last test starts the service program on
 * a background thread, polls its HTTP endpoint until it answers, and compares the JSON and XML
 * output.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using DependDB.WebService;
using DependDB.Xml;
using DependDB.Xml.Count;
using DependDB.Xml.Detail;
using Xunit;

namespace DependDB.Tests.WebService
{
  /// <summary>
  /// The queries through DependDBService on the rows of WebServiceData; the count caps of the
  /// test App.config are 3 projects and 3 dependencies.
  /// </summary>
  public class WebServiceTests : IClassFixture<WebServiceData>
  {
    private const string Lib = "WsTest.Lib";
    private const string Base = "WsTest.Lib.Base";

    [Fact]
    public void Count_StopsOnlyWhenBothCapsAreReached_AndTheConfiguredCapsBoundTheRequest ()
    {
      using (var service = new DependDBService())
      {
        // Level 1 has 2 projects (< 3, the configured cap of the requested 100): on to level 2 (Deep),
        // where both caps are reached, so Ext (level 3) is not counted.
        var type = service.GetDependencyCountTypeAndMembersJSON(Lib, Base, 100, 1).CountsForElement.Single(c => c.Element.memberSignature == null);
        // Expected: 3 projects and 4 dependencies.
        Assert.Equal(new[] { 3, 4 }, new[] { type.projectCount, type.dependencyCount });
      }
    }

    [Fact]
    public void TypeSummary_CountsDirectAndIndirectPerProjectAndCategory ()
    {
      using (var service = new DependDBService())
      {
        var summary = service.GetDependencySummaryForTypeXML(Lib, Base);

        Assert.Contains(summary.CalculationCategories, c => c.name == "Inheritance" && c.includesDirect && c.includesIndirect);
        var projects = summary.DependenciesForElement.Single().DependentProjects;
        // Each line is the project name without the "WsTest." prefix (7 characters) and the
        // "Project" suffix, then each category with its direct/indirect counts, sorted.
        Assert.Equal(new[] { "App: Inheritance 1/-1", "Deep: Inheritance -1/2", "Ext: Inheritance -1/1", "Plugin: Inheritance -1/1, Usage -1/-1" },
            projects.Select(p => p.projectName.Substring(7).Replace("Project", "") + ": "
                + string.Join(", ", p.CategoryCounts.Select(c => c.category + " " + c.direct + "/" + c.indirect).OrderBy(c => c))).OrderBy(s => s));
        Assert.All(projects, p => Assert.Equal("trunk", p.branches));
      }
    }

    [Fact]
    public void MembersSummary_CountsTheListedMembers ()
    {
      using (var service = new DependDBService())
      {
        // Members are passed as "Kind|signature"; without the signature part the call fails, as
        // the error-path test shows.
        var element = service.GetDependencySummaryForMembersJSON(Lib, Base, "Method|" + WebServiceData.Do).DependenciesForElement.Single();

        Assert.Equal(WebServiceData.Do, element.Element.memberSignature);
        var project = element.DependentProjects.Single();
        Assert.Equal("WsTest.AppProject", project.projectName);
        // The member's only dependent is App.Derived's WsTestRun call, counted as one direct
        // dependency under Usage.
        Assert.Equal("Usage", project.CategoryCounts.Single().category);
        Assert.Equal(1, project.CategoryCounts.Single().direct);
      }
    }

    [Fact]
    public void TypeDetail_FollowsTraversingCategoriesForward_AndEndsCycles ()
    {
      using (var service = new DependDBService())
      {
        var detail = service.GetDependencyDetailsForTypeXML(Lib, Base);

        Assert.Equal(Base, detail.RootPart.fullyQualifiedTypeName);
        // Plugin.User is reported, but its Instantiation is not followed to Deep.Deepest;
        // Deep.Deepest and Ext.Last inherit from each other.
        Assert.Equal(new[] { "App.Derived Inheritance Lib.Base", "Deep.Deepest Inheritance Ext.Last", "Deep.Deepest Inheritance Plugin.MoreDerived",
            "Ext.Last Inheritance Deep.Deepest", "Plugin.MoreDerived Inheritance App.Derived", "Plugin.User Instantiation App.Derived" }, Forward(detail));
        // Lib.Base depends on nothing in this graph, so it has no reverse entries.
        Assert.Empty(detail.ReverseDependencies);
        Assert.Equal("inherits from", detail.Dependencies.First().Dependents.Single().dependencyDescription);

        // Projects and assemblies are numbered 1..n, and each assembly refers to its project version.
        Assert.Equal(5, detail.Projects.Length);
        // Each assembly refers to exactly one project version, whose project carries the
        // assembly's name plus "Project", as WebServiceData names them.
        Assert.All(detail.AssembliesWithProjectRefs, a => Assert.Equal(a.name + "Project", detail.Projects.Single(p => p.id == a.ProjectVersionRefs.Single()).name));
        Assert.All(detail.Dependencies, d => Assert.Equal(d.Referenced.assemblyName, detail.AssembliesWithProjectRefs.Single(a => a.id == d.Referenced.assemblyRef).name));
        Assert.All(detail.Projects, p => Assert.Equal("1.0.0.0", p.version));
      }
    }

    [Fact]
    public void TypeDetail_FollowsOnlyCategoriesTraversingBothDirectionsBackward ()
    {
      using (var service = new DependDBService())
      {
        // Walking backward from Plugin.MoreDerived follows its Inheritance chain up through
        // App.Derived to Lib.Base.
        Assert.Equal(new[] { "App.Derived Inheritance Lib.Base", "Plugin.MoreDerived Inheritance App.Derived" },
            Backward(service.GetDependencyDetailsForTypeJSON("WsTest.Plugin", "WsTest.Plugin.MoreDerived")));

        // Usage does not traverse in both directions: Plugin.User's own Instantiation is left out.
        var user = service.GetDependencyDetailsForTypeXML("WsTest.Plugin", "WsTest.Plugin.User");
        Assert.Empty(user.ReverseDependencies);
        Assert.Equal(new[] { "Deep.Deepest Instantiation Plugin.User" }, Forward(user));
      }
    }

    [Fact]
    public void MemberDetail_ListsTheMembersDependencies ()
    {
      using (var service = new DependDBService())
      {
        var detail = service.GetDependencyDetailsForMemberJSON(Lib, Base, "Method", WebServiceData.Do);

        // RootPart.Item holds the member, here a Method, next to the type fields.
        Assert.Equal("WsTestDo", ((Method) detail.RootPart.Item).name);
        Assert.Equal(new[] { "App.Derived System.Void WsTestRun() MethodCall Lib.Base System.Void WsTestDo()" }, Forward(detail));
        Assert.Equal("calls", detail.Dependencies.Single().Dependents.Single().dependencyDescription);
        Assert.Equal(new[] { "WsTest.AppProject", "WsTest.LibProject" }, detail.Projects.Select(p => p.name).OrderBy(n => n));
      }
    }

    [Fact]
    public void TypeNeighbors_ListOnlyDirectDependencies ()
    {
      using (var service = new DependDBService())
      {
        // Unlike the type detail with its six edges, neighbors keep only the one direct edge into
        // Lib.Base.
        Assert.Equal(new[] { "App.Derived Inheritance Lib.Base" }, Forward(service.GetDependencyNeighborsForTypeJSON(Lib, Base)));
      }
    }

    [Fact]
    public void MemberNeighbors_ListTheMembersDirectDependencies ()
    {
      using (var service = new DependDBService())
      {
        var detail = service.GetDependencyNeighborsForMemberXML(Lib, Base, "Method", WebServiceData.Do);

        Assert.Equal(new[] { "App.Derived System.Void WsTestRun() MethodCall Lib.Base System.Void WsTestDo()" }, Forward(detail));
      }
    }

    [Fact]
    public void MissingAssemblyUnknownTypeAndBadMembers_AreTheErrorPath ()
    {
      using (var service = new DependDBService())
      {
        // A null assembly name throws ArgumentNullException, while an unknown type yields an empty
        // count list or a null RootPart instead of an exception.
        Assert.Throws<ArgumentNullException>(() => service.GetDependencyCountTypeAndMembersXML(null, Base, 1, 1));
        Assert.Empty(service.GetDependencyCountTypeAndMembersXML(Lib, "WsTest.Lib.Unknown", 1, 1).CountsForElement);
        Assert.Null(service.GetDependencyDetailsForTypeJSON(Lib, "WsTest.Lib.Unknown").RootPart);
        // A members string without the "|signature" part is rejected with a WebException.
        Assert.Throws<WebException>(() => service.GetDependencySummaryForMembersXML(Lib, Base, "Method"));
      }
    }

    [Fact]
    public void StartProgram_ServesTheCountOverIndirectLevelsInJsonAndXml ()
    {
      // The host runs on a background thread, so it does not keep the test process alive after the
      // run.
      new Thread(() => Program.Main()) { IsBackground = true }.Start();
      // {0} is filled with "json" or "xml" to choose the output format, and pc and dc are the
      // project and dependency caps, both 1.
      var url = ConfigurationManager.AppSettings["baseAddress"] + "{0}/count?an=" + Lib + "&fqtn=" + Base + "&pc=1&dc=1";
      using (var client = new WebClient())
      {
        string json = null;
        // Retries while the host is starting: up to 50 failures 200 ms apart, about 10 seconds. On
        // the next failure the filter no longer matches and the WebException fails the test.
        for (var i = 0; json == null; i++)
        {
          try { json = client.DownloadString(string.Format(url, "json")); }
          catch (WebException) when (i < 50) { Thread.Sleep(200); }
        }
        // The JSON body is read back with DataContractJsonSerializer into the same DependencyCount
        // type the service returns.
        var counts = ((DependencyCount) new DataContractJsonSerializer(typeof(DependencyCount)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)))).CountsForElement;

        // Level 0: App.Derived; level 1: Plugin.MoreDerived and Plugin.User, where both caps are reached.
        var type = counts.Single(c => c.Element.memberSignature == null);
        // Both caps of 1 are already passed by the end of level 1, yet the whole level is counted,
        // giving 2 projects and 3 dependencies.
        Assert.Equal(new[] { 2, 3 }, new[] { type.projectCount, type.dependencyCount });
        var member = counts.Single(c => c.Element.memberSignature == WebServiceData.Do);
        Assert.Equal(new[] { 1, 1 }, new[] { member.projectCount, member.dependencyCount });
        Assert.False(type.isUnclaimed);
        // The XML form is only checked for carrying the same project count.
        Assert.Contains("<projectCount>2</projectCount>", client.DownloadString(string.Format(url, "xml")));
      }
    }

    /// <summary>
    /// Turns each dependent of each referenced part into one edge line, sorted so the result does
    /// not depend on row order.
    /// </summary>
    private static string[] Forward (DependencyDetail detail)
    {
      return detail.Dependencies.SelectMany(d => d.Dependents.Select(p => Edge(p, p.dependencyType, d.Referenced))).OrderBy(s => s).ToArray();
    }

    /// <summary>
    /// Mirrors Forward for reverse entries, where one dependent lists several referenced parts.
    /// </summary>
    private static string[] Backward (DependencyDetail detail)
    {
      return detail.ReverseDependencies.SelectMany(d => d.Referenceds.Select(p => Edge(d.Dependent, p.dependencyType, p))).OrderBy(s => s).ToArray();
    }

    private static string Edge (Element dependent, string type, Element referenced)
    {
      // Drops the "WsTest." prefix and appends the member signature when there is one, for example
      // "App.Derived System.Void WsTestRun()".
      Func<Element, string> name = e => e.fullyQualifiedTypeName.Substring("WsTest.".Length) + (e.memberSignature == null ? "" : " " + e.memberSignature);
      return name(dependent) + " " + type + " " + name(referenced);
    }
  }
}
