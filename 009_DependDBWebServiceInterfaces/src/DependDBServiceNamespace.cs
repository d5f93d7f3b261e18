/*
 * Holds the XML namespace constant that both service contracts put in their ServiceContract
 * attributes.
 */
namespace DependDB.WebService.Interfaces
{
	public class DependDBServiceNamespace
	{
		public const string NAMESPACE = "http://dependdb.example/1.1/DepXML";
	}
}
