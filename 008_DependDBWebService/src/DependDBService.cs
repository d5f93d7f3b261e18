/*
 * Maps the web service's seven dependency queries onto server calls. Each override hands the
 * shared helpers in DependDBServiceBase its own name, the raw request strings, and a lambda that
 * picks the server method. The helpers check the strings, build the identifiers, call the lambda,
 * and turn any failure into a WebException.
 */
using System.ServiceModel.Activation;
using DependDB.Xml.Detail;
using DependDB.Xml.Summary;
using DependDB.Xml.Count;

namespace DependDB.WebService
{
  /// <summary>
  /// Allowed lets the service start whether or not the host turns on ASP.NET compatibility mode.
  /// Required would refuse to start without it, and NotAllowed would refuse to start with it.
  /// </summary>
  [AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed)]
  public class DependDBService : DependDBServiceBase
  {
    protected override DependencyCount GetDependencyCountForTypeAndMembers (string assemblyName, string fullyQualifiedTypeName, int projectCap, int dependencyCap)
    {
      // GetTypeData's delegate supplies only the server and the type identifier, so projectCap and
      // dependencyCap reach the server by being captured in the lambda. The first argument becomes
      // the prefix of the error message.
      return GetTypeData("GetDependencyCountForTypeAndMembers", assemblyName, fullyQualifiedTypeName, 
        (server, typeIdentifier) => server.GetDependencyCountForTypeAndMembers(typeIdentifier, projectCap, dependencyCap));
    }
    
    protected override DependencySummary GetDependencySummaryForType (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetTypeData("GetDependencySummaryForType", assemblyName, fullyQualifiedTypeName,
        (server, typeIdentifier) => server.GetDependencySummaryForType (typeIdentifier));
    }

    protected override DependencySummary GetDependencySummaryForMembers (string assemblyName, string fullyQualifiedTypeName, string members)
    {
      // members stays a raw string here. GetMembersData deserializes it into member identifiers
      // before this lambda runs.
      return GetMembersData("GetDependencySummaryForMembers", assemblyName, fullyQualifiedTypeName, members,
        (server, typeIdentifier, memberIdentifiers) => server.GetDependencySummaryForMembers (typeIdentifier, memberIdentifiers));
    }

    protected override DependencyDetail GetDependencyDetailsForMember (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      // GetMemberData checks that memberType and memberSignature are non-empty, then joins them
      // into the single MemberIdentifier the lambda receives.
      return GetMemberData("GetDependencyDetailsForMember", assemblyName, fullyQualifiedTypeName, memberType, memberSignature,
        (server, typeIdentifier, memberIdentifier) => server.GetDependencyDetailsForMember(typeIdentifier, memberIdentifier));
    }

    protected override DependencyDetail GetDependencyDetailsForType (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetTypeData("GetDependencyDetailsForType", assemblyName, fullyQualifiedTypeName,
        (server, typeIdentifier) => server.GetDependencyDetailsForType(typeIdentifier));
    }

    protected override DependencyDetail GetDependencyNeighborsForType (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetTypeData("GetDependencyNeighborsForType", assemblyName, fullyQualifiedTypeName,
        (server, typeIdentifier) => server.GetDependencyNeighborsForType(typeIdentifier));
    }

    protected override DependencyDetail GetDependencyNeighborsForMember (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      return GetMemberData("GetDependencyNeighborsForMember", assemblyName, fullyQualifiedTypeName, memberType, memberSignature,
        (server, typeIdentifier, memberIdentifier) => server.GetDependencyNeighborsForMember(typeIdentifier, memberIdentifier));
    }
  }
}
