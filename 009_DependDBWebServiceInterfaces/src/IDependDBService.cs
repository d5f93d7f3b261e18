/*
 * Declares the HTTP GET contract of the dependency service and a second, asynchronous contract for
 * clients. Each synchronous operation binds one UriTemplates constant to one response format. So a
 * route and its serializer are chosen together, and the method parameters fill the template
 * placeholders. The async contract registers under the same contract name and namespace. It
 * exposes Begin/End pairs for the XML count, summary and detail routes only; it has no JSON or
 * neighbor operations.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using DependDB.Util;
using DependDB.Xml.Summary;
using DependDB.Xml.Count;
using DependDB.Xml.Detail;

namespace DependDB.WebService.Interfaces
{
	/// <summary>
	/// REST contract. Every query has an XML and a JSON variant. Parameter names must match the
	/// placeholders in the UriTemplates.
	/// </summary>
	[ServiceContract(Namespace = DependDBServiceNamespace.NAMESPACE)]
	public interface IDependDBService
	{
		#region dependency count queries

		#region xml
		
		/// <summary>
		/// projectCap and dependencyCap are Int32, so the pc and dc query values must be integer
		/// text for the call to bind.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Count.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencyCount GetDependencyCountTypeAndMembersXML(string assemblyName, string fullyQualifiedTypeName, Int32 projectCap, Int32 dependencyCap);

		#endregion

		#region json

		/// <summary>
		/// Same route parameters as the XML count call, differing only in the "json/" path prefix
		/// and the serializer.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Count.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencyCount GetDependencyCountTypeAndMembersJSON(string assemblyName, string fullyQualifiedTypeName, Int32 projectCap, Int32 dependencyCap);

		#endregion

		#endregion
		
		#region dependency summary queries

		#region type

		/// <summary>
		/// Only assembly and type are needed; no member filter is passed.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Type.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencySummary GetDependencySummaryForTypeXML(string assemblyName, string fullyQualifiedTypeName);

		/// <summary>
		/// JSON twin of the type summary; both return the same DependencySummary shape.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Type.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencySummary GetDependencySummaryForTypeJSON(string assemblyName, string fullyQualifiedTypeName);
		
		#endregion

		#region members

		#region xml

		/// <summary>
		/// members is a single string in the MembersSerializer format
		/// "type|signature||type|signature".
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Members.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencySummary GetDependencySummaryForMembersXML(string assemblyName, string fullyQualifiedTypeName, string members);
		
		#endregion

		#region json

		/// <summary>
		/// Takes the same members string format as the XML variant.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Members.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencySummary GetDependencySummaryForMembersJSON(string assemblyName, string fullyQualifiedTypeName, string members);

		#endregion

		#endregion

		#endregion

		#region dependency detail queries
		
		#region member

		#region xml

		/// <summary>
		/// memberType arrives as plain text from the mt query value, not as MemberTypeEnum.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Member.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencyDetail GetDependencyDetailsForMemberXML(string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);

		#endregion

		#region json

		/// <summary>
		/// JSON twin of the member detail call with identical parameters.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Member.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencyDetail GetDependencyDetailsForMemberJSON(string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);

		#endregion

		#endregion

		#region type
		
		#region xml

		/// <summary>
		/// Type-level detail needs only assembly and type name.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Type.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencyDetail GetDependencyDetailsForTypeXML(string assemblyName, string fullyQualifiedTypeName);

		#endregion

		#region json

		/// <summary>
		/// JSON twin of the type detail call.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Type.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencyDetail GetDependencyDetailsForTypeJSON(string assemblyName, string fullyQualifiedTypeName);

		#endregion

		#endregion

		#endregion

		#region dependency neighbors queries
		
		#region member

		#region xml

		/// <summary>
		/// Neighbor queries reuse DependencyDetail as their result type, so clients parse them like
		/// detail responses.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Neighbors.Member.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencyDetail GetDependencyNeighborsForMemberXML(string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);

		#endregion

		#region json
		
		/// <summary>
		/// JSON twin of the member neighbors call.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Neighbors.Member.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencyDetail GetDependencyNeighborsForMemberJSON(string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature);
		
		#endregion

		#endregion

		#region type

		#region xml

		/// <summary>
		/// Type-level neighbors take only assembly and type name.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Neighbors.Type.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		DependencyDetail GetDependencyNeighborsForTypeXML(string assemblyName, string fullyQualifiedTypeName);

		#endregion

		#region json

		/// <summary>
		/// JSON twin of the type neighbors call.
		/// </summary>
		[OperationContract]
		[WebGet(
			UriTemplate = UriTemplates.Neighbors.Type.Json,
			ResponseFormat = WebMessageFormat.Json)]
		DependencyDetail GetDependencyNeighborsForTypeJSON(string assemblyName, string fullyQualifiedTypeName);
		
		#endregion

		#endregion

		#endregion
	}

#pragma warning disable 1591
	/// <summary>
	/// Name is set to "IDependDBService" so this contract carries the same name and namespace as
	/// the synchronous one.
	/// </summary>
	[ServiceContract(Namespace = DependDBServiceNamespace.NAMESPACE, Name = "IDependDBService")]
	public interface IDependDBServiceAsync
	{
		#region dependency count queries
		
		#region xml

		/// <summary>
		/// AsyncPattern makes WCF treat this Begin method and its End counterpart as one operation.
		/// The extra callback and state arguments are not part of the URI.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[WebGet(
			UriTemplate = UriTemplates.Count.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		IAsyncResult BeginGetDependencyCountForTypeAndMembers(string assemblyName, string fullyQualifiedTypeName, Int32 projectCap, Int32 dependencyCap, AsyncCallback callback, Object asyncState);

		/// <summary>
		/// End methods carry no attributes. WCF pairs this with the Begin method by the shared name
		/// after the "Begin"/"End" prefixes.
		/// </summary>
		DependencyCount EndGetDependencyCountForTypeAndMembers(IAsyncResult result);

		#endregion

		#endregion

		#region dependency summary queries
		
		#region type
		
		#region xml

		/// <summary>
		/// Bound to the XML template only, so responses are XML regardless of caller.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Type.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		IAsyncResult BeginGetDependencySummaryForType(string assemblyName, string fullyQualifiedTypeName, AsyncCallback callback, Object asyncState);

		/// <summary>
		/// Completes BeginGetDependencySummaryForType.
		/// </summary>
		DependencySummary EndGetDependencySummaryForType(IAsyncResult result);
		
		#endregion

		#endregion

		#region members

		#region xml

		/// <summary>
		/// members uses the same "||"-separated format as the synchronous variant.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[WebGet(
			UriTemplate = UriTemplates.Summary.Members.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		IAsyncResult BeginGetDependencySummaryForMembers(string assemblyName, string fullyQualifiedTypeName, string members, AsyncCallback callback, Object asyncState);

		/// <summary>
		/// Completes BeginGetDependencySummaryForMembers.
		/// </summary>
		DependencySummary EndGetDependencySummaryForMembers(IAsyncResult result);
				
		#endregion

		#endregion

		#endregion

		#region dependency detail queries
		
		#region member
		
		#region xml

		/// <summary>
		/// Same four route parameters as the synchronous member detail operation.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Member.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		IAsyncResult BeginGetDependencyDetailsForMember(string assemblyName, string fullyQualifiedTypeName, string memberType, string memberSignature, AsyncCallback callback, Object asyncState);

		/// <summary>
		/// Completes BeginGetDependencyDetailsForMember.
		/// </summary>
		DependencyDetail EndGetDependencyDetailsForMember(IAsyncResult result);

		#endregion
		
		#endregion

		#region type

		#region xml

		/// <summary>
		/// XML-only asynchronous counterpart of the type detail query.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[WebGet(
			UriTemplate = UriTemplates.Detail.Type.Xml,
			ResponseFormat = WebMessageFormat.Xml)]
		IAsyncResult BeginGetDependencyDetailsForType(string assemblyName, string fullyQualifiedTypeName, AsyncCallback callback, Object asyncState);

		/// <summary>
		/// Completes BeginGetDependencyDetailsForType.
		/// </summary>
		DependencyDetail EndGetDependencyDetailsForType(IAsyncResult result);
		
		#endregion

		#endregion

		#endregion
	}
#pragma warning restore 1591
}
