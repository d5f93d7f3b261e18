/*
 * Produces package XML for project Shop on branch main, with one own assembly and log4net. Callers
 * choose the own assembly's name and both ids, the project version and the recipient. Read
 * deserializes without schema validation, so tests can edit the result freely.
 */
using DependDB.Xml.Package;
using DependDB.Xml.Util;

namespace DependDB.Tests.Xml
{
    /// <summary>Package files of project Shop/main as the build processor writes them: one own assembly whose
    /// type <c>{own}.Main</c> uses log4net's ILog.</summary>
    internal static class Packages
    {
        /// <summary>
        /// Each id appears in its Assembly element and in the matching assemblyRef, which keeps a
        /// package internally consistent. Xml("Shop.Core", 1, 2) gives Shop.Core id 1 and log4net
        /// id 2, with Referenced pointing at 2 and the dependent at 1.
        /// </summary>
        public static string Xml(string own, int ownId, int logId, string version = "1.0", string to = "dev@shop.example")
        {
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<DependencyPackage xmlns=""http://priletor.eu/1.1/DepXML"" notificationToAddresses=""{to}"" notificationCcAddresses="""">
  <Project name=""Shop"" branch=""main"" version=""{version}"" />
  <Assemblies>
    <Assembly id=""{ownId}"" name=""{own}"" version=""1.0.0.0"" culture=""neutral"" publicKeyToken=""null"" origin=""OwnProject"" />
    <Assembly id=""{logId}"" name=""log4net"" version=""2.0.12.0"" culture=""neutral"" publicKeyToken=""669e0ddf0bb1aa2a"" origin=""OtherProject"" />
  </Assemblies>
  <Dependencies>
    <Dependency>
      <Referenced assemblyRef=""{logId}"" assemblyName=""log4net"" fullyQualifiedTypeName=""log4net.ILog"" typeType=""Interface"" metadataToken=""1"" />
      <Dependents>
        <Dependent assemblyRef=""{ownId}"" assemblyName=""{own}"" fullyQualifiedTypeName=""{own}.Main"" typeType=""Class"" metadataToken=""2"" dependencyType=""Field"" />
      </Dependents>
    </Dependency>
  </Dependencies>
</DependencyPackage>";
        }

        public static DependencyPackage Read(string xml)
        {
            return SerializationHelper.Deserialize<DependencyPackage>(xml);
        }
    }
}
