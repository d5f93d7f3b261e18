/*
 * Implements the public service contract as pairs of XML- and JSON-named operations over one
 * shared IDependDBServer. Each pair calls the same abstract query, and the subclass answers it
 * through one of three helpers. Each helper checks the string arguments, builds type and member
 * identifiers, and invokes a caller-supplied server call. On any exception it sets HTTP 500 when a
 * web context exists and throws a WebException. The constructor sets up logging and the server,
 * and Dispose releases the server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel.Web;
using DependDB.Util;
using DependDB.WebService.Interfaces;
using DependDB.Xml.Detail;
using DependDB.Xml.Summary;
using DependDB.Xml.Count;
using log4net.Config;

namespace DependDB.WebService
{
  public abstract class DependDBServiceBase : IDependDBService, IDisposable
  {
    /// <summary>
    /// Created once in the constructor and shared by every query on this instance. It is released
    /// and set to null by Dispose.
    /// </summary>
    private IDependDBServer _server;

    /// <summary>
    /// Subclasses implement these seven queries, and the public XML/JSON operations below route to
    /// them.
    /// </summary>
    protected abstract DependencyCount GetDependencyCountForTypeAndMembers (string assemblyName, string fullyQualifiedTypeName, int projectCap, int dependencyCap);
    protected abstract DependencySummary GetDependencySummaryForType (string assemblyName, string fullyQualifiedTypeName);
    protected abstract DependencySummary GetDependencySummaryForMembers (string assemblyName, string fullyQualifiedTypeName, string members);
    protected abstract DependencyDetail GetDependencyDetailsForMember (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);
    protected abstract DependencyDetail GetDependencyDetailsForType (string assemblyName, string fullyQualifiedTypeName);
    protected abstract DependencyDetail GetDependencyNeighborsForType (string assemblyName, string fullyQualifiedTypeName);
    protected abstract DependencyDetail GetDependencyNeighborsForMember (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);

    protected DependDBServiceBase ()
    {
      // With no arguments, log4net reads its settings from the application's configuration file.
      // Every new instance runs this again.
      XmlConfigurator.Configure();
      _server = new DependDBServer();
    }

    /// <summary>
    /// Validation runs before the try block, so an argument failure propagates as thrown, without
    /// the 500 status or the WebException wrapping. Only the server call itself is guarded.
    /// </summary>
    protected T GetTypeData<T> (string methodName, string assemblyName, string fullyQualifiedTypeName, Func<IDependDBServer, TypeIdentifier, T> serverCall)
    {
      ArgumentUtility.CheckNotNullOrEmpty ("assemblyName", assemblyName);
      ArgumentUtility.CheckNotNullOrEmpty ("fullyQualifiedTypeName", fullyQualifiedTypeName);

      try
      {
        return serverCall (_server, new TypeIdentifier (assemblyName, fullyQualifiedTypeName));
      }
      catch (Exception e)
      {
        // WebOperationContext.Current is null when the method runs outside a WCF web operation,
        // such as a direct call. In that case only the exception is thrown.
        if (WebOperationContext.Current != null)
        {
          OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;
          // For methodName "GetDependencySummaryForType", the thrown message is
          // "GetDependencySummaryForType: Internal error in web service!". The original exception
          // is kept as the inner exception, and no response object is attached.
          response.StatusCode = HttpStatusCode.InternalServerError;
        }
        // Web service methods return standard WebException, not FaultException.
        // http://msdn.microsoft.com/en-us/magazine/cc546576.aspx
        throw new WebException (methodName + ": Internal error in web service!", e, WebExceptionStatus.UnknownError, null);
      }
    }

    /// <summary>
    /// Same flow as GetTypeData, but both member strings must also be non-empty. They are combined
    /// into one MemberIdentifier that is passed next to the type identifier.
    /// </summary>
    protected T GetMemberData<T> (string methodName, string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature, Func<IDependDBServer, TypeIdentifier, MemberIdentifier, T> serverCall)
    {
      ArgumentUtility.CheckNotNullOrEmpty ("assemblyName", assemblyName);
      ArgumentUtility.CheckNotNullOrEmpty ("fullyQualifiedTypeName", fullyQualifiedTypeName);
      ArgumentUtility.CheckNotNullOrEmpty ("memberType", memberType);
      ArgumentUtility.CheckNotNullOrEmpty ("memberSignature", memberSignature);

      try
      {
        return serverCall (_server, new TypeIdentifier (assemblyName, fullyQualifiedTypeName), new MemberIdentifier (memberType, memberSignature));
      }
      catch (Exception e)
      {
        if (WebOperationContext.Current != null)
        {
          OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;
          response.StatusCode = HttpStatusCode.InternalServerError;
        }
        // Web service methods return standard WebException, not FaultException.
        // http://msdn.microsoft.com/en-us/magazine/cc546576.aspx
        throw new WebException (methodName + ": Internal error in web service!", e, WebExceptionStatus.UnknownError, null);
      }
    }

    /// <summary>
    /// Same flow as GetTypeData for a list of members given as one serialized string.
    /// </summary>
    protected T GetMembersData<T> (string methodName, string assemblyName, string fullyQualifiedTypeName, string members, Func<IDependDBServer, TypeIdentifier, IEnumerable<MemberIdentifier>, T> serverCall)
    {
      ArgumentUtility.CheckNotNullOrEmpty ("assemblyName", assemblyName);
      ArgumentUtility.CheckNotNullOrEmpty ("fullyQualifiedTypeName", fullyQualifiedTypeName);
      ArgumentUtility.CheckNotNullOrEmpty ("members", members);

      try
      {
        // Deserialization sits inside the try, so an exception from a malformed members string
        // also becomes a 500 and a WebException, unlike a null or empty string, which fails
        // validation first.
        return serverCall (_server, new TypeIdentifier (assemblyName, fullyQualifiedTypeName), MembersSerializer.Deserialize (members));
      }
      catch (Exception e)
      {
        if (WebOperationContext.Current != null)
        {
          OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;
          response.StatusCode = HttpStatusCode.InternalServerError;
        }
        // Web service methods return standard WebException, not FaultException.
        // http://msdn.microsoft.com/en-us/magazine/cc546576.aspx
        throw new WebException (methodName + ": Internal error in web service!", e, WebExceptionStatus.UnknownError, null);
      }
    }

    /// <summary>
    /// Each XML/JSON pair has an identical body that delegates to the same abstract query. Any
    /// difference between the two responses is decided outside this class.
    /// </summary>
    public DependencyCount GetDependencyCountTypeAndMembersXML (string assemblyName, string fullyQualifiedTypeName, int projectCap, int dependencyCap)
    {
      return GetDependencyCountForTypeAndMembers (assemblyName, fullyQualifiedTypeName, projectCap, dependencyCap);
    }

    public DependencyCount GetDependencyCountTypeAndMembersJSON (string assemblyName, string fullyQualifiedTypeName, int projectCap, int dependencyCap)
    {
      return GetDependencyCountForTypeAndMembers (assemblyName, fullyQualifiedTypeName, projectCap, dependencyCap);
    }

    public DependencySummary GetDependencySummaryForTypeXML (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencySummaryForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencySummary GetDependencySummaryForTypeJSON (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencySummaryForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencySummary GetDependencySummaryForMembersXML (string assemblyName, string fullyQualifiedTypeName, string members)
    {
      return GetDependencySummaryForMembers (assemblyName, fullyQualifiedTypeName, members);
    }

    public DependencySummary GetDependencySummaryForMembersJSON (string assemblyName, string fullyQualifiedTypeName, string members)
    {
      return GetDependencySummaryForMembers (assemblyName, fullyQualifiedTypeName, members);
    }

    public DependencyDetail GetDependencyDetailsForMemberXML (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      return GetDependencyDetailsForMember (assemblyName, fullyQualifiedTypeName, memberType, memberSignature);
    }

    public DependencyDetail GetDependencyDetailsForMemberJSON (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      return GetDependencyDetailsForMember (assemblyName, fullyQualifiedTypeName, memberType, memberSignature);
    }

    public DependencyDetail GetDependencyDetailsForTypeXML (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencyDetailsForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencyDetail GetDependencyDetailsForTypeJSON (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencyDetailsForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencyDetail GetDependencyNeighborsForTypeXML (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencyNeighborsForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencyDetail GetDependencyNeighborsForTypeJSON (string assemblyName, string fullyQualifiedTypeName)
    {
      return GetDependencyNeighborsForType (assemblyName, fullyQualifiedTypeName);
    }

    public DependencyDetail GetDependencyNeighborsForMemberXML (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      return GetDependencyNeighborsForMember (assemblyName, fullyQualifiedTypeName, memberType, memberSignature);
    }

    public DependencyDetail GetDependencyNeighborsForMemberJSON (string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature)
    {
      return GetDependencyNeighborsForMember (assemblyName, fullyQualifiedTypeName, memberType, memberSignature);
    }

    /// <summary>
    /// The null check makes repeated Dispose calls no-ops.
    /// </summary>
    public void Dispose ()
    {
      if (_server!=null)
      {
        _server.Dispose();
        _server = null;
      }
    }
  }
}
