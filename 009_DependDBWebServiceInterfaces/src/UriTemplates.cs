/*
 * Holds the relative request templates for every service operation. The first path segment selects
 * the format, and short query keys carry the values. The braced names must equal the parameter
 * names of the contract methods that use them.
 */
namespace DependDB.WebService.Interfaces
{
	public static class UriTemplates
	{
		#region dependency count queries

		public static class Count
		{
			/// <summary>
			/// pc and dc bind to projectCap and dependencyCap.
			/// </summary>
			public const string Xml = "xml/count?an={assemblyName}&fqtn={fullyQualifiedTypeName}&pc={projectCap}&dc={dependencyCap}";
			public const string Json = "json/count?an={assemblyName}&fqtn={fullyQualifiedTypeName}&pc={projectCap}&dc={dependencyCap}";
		}

		#endregion

		#region dependency summary queries

		public static class Summary
		{
			public static class Type
			{
				/// <summary>
				/// Nested class name Type hides System.Type inside Summary.
				/// </summary>
				public const string Xml = "xml/typesummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
				public const string Json = "json/typesummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
			}

			public static class Members
			{
				/// <summary>
				/// The members value holds the serialized member list from MembersSerializer.
				/// </summary>
				public const string Xml = "xml/memberssummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}&members={members}";
				public const string Json = "json/memberssummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}&members={members}";
			}
			
		}

		#endregion

		#region dependency detail queries

		public static class Detail
		{
			public static class Type
			{
				public const string Xml = "xml/typedetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
				public const string Json = "json/typedetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
			}

			public static class Member
			{
				/// <summary>
				/// mt and ms carry member type and signature for the detail query.
				/// </summary>
				public const string Xml = "xml/memberdetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}";
				public const string Json = "json/memberdetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}";
			}

		}

		#endregion

		#region dependency neighbor queries

		public static class Neighbors
		{
			public static class Type
			{
				public const string Xml = "xml/typeneighbors?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
				public const string Json = "json/typeneighbors?an={assemblyName}&fqtn={fullyQualifiedTypeName}";
			}

			public static class Member
			{
				/// <summary>
				/// Uses the same query keys as the member detail route; only the path differs.
				/// </summary>
				public const string Xml = "xml/memberneighbors?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}";
				public const string Json = "json/memberneighbors?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}";
			}

		}

		#endregion
	}
}
