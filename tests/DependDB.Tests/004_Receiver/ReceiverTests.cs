/*
 * Each test writes DepXML packages into the configured input folder, runs ReceiverManager with a
 * data provider and processor, then checks the database through Dapper and the mails caught by the
 * shared SmtpSink. The helpers append the per-test token _u to every project, assembly and type
 * name, so LIKE '%token%' queries see only this test's rows, and Dispose deletes them by the same
 * pattern. Import writes one file and runs one Execute, so a test's steps happen strictly in the
 * order written. The later assertions depend on the state the earlier imports left behind.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Dapper;
using DependDB.Database;
using DependDB.Receiver;
using DependDB.Receiver.DataProcessors;
using DependDB.Receiver.DataProviders.File;
using DependDB.Util;
using Xunit;

namespace DependDB.Tests.Receiver
{
    /// <summary>
    /// Runs the receiver as its service does, on package files written to the input folder of the
    /// test App.config (section dependDbConfiguration/receiver), against the database of
    /// DependDBDataContextConnectionString. Mails go to the SmtpSink. Every name carries a token of
    /// its own, and the rows are deleted afterwards.
    /// </summary>
    public class ReceiverTests : IDisposable, IClassFixture<SmtpSink>
    {
        /// <summary>
        /// The sink is a class fixture shared by all tests here, so Mail has to pick out a mail by
        /// its subject.
        /// </summary>
        private readonly SmtpSink _smtp;
        /// <summary>
        /// Twelve hex digits of a new Guid. They are appended to names so that parallel or repeated
        /// runs do not match each other's rows.
        /// </summary>
        private readonly string _u = Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// A full path, so it can be compared with the full path of a received package's DeleteTag.
        /// </summary>
        private readonly string _input = Path.GetFullPath(ReceiverConfiguration.Settings.InputDirectory);
        private readonly DbConnection _db = DatabaseConnectionHelper.GetOpenConnection();

        public ReceiverTests(SmtpSink smtp)
        {
            _smtp = smtp;
            // Recreating the folder empty means Execute and Receive only ever see files this test
            // wrote.
            if (Directory.Exists(_input))
                Directory.Delete(_input, true);
            Directory.CreateDirectory(_input);
        }

        public void Dispose()
        {
            // Deletes by the token pattern from Assembly, Project, Type and Member only.
            _db.Execute(@"DELETE FROM Assembly WHERE Name LIKE @u; DELETE FROM Project WHERE Name LIKE @u;
                DELETE FROM Type WHERE FullyQualifiedTypeName LIKE @u; DELETE FROM Member WHERE MemberSignature LIKE @u;", new { u = "%" + _u + "%" });
            _db.Dispose();
        }

        /// <summary>
        /// The project name gets the token. dev@localhost is the To address the result mails are
        /// checked for.
        /// </summary>
        private string Package(string project, string version, string assemblies, params string[] dependencies)
        {
            return "<DependencyPackage xmlns='http://priletor.eu/1.1/DepXML' notificationToAddresses='dev@localhost' notificationCcAddresses=''>"
                   + $"<Project name='{project}{_u}' branch='trunk' version='{version}' /><Assemblies>{assemblies}</Assemblies>"
                   + $"<Dependencies>{string.Concat(dependencies)}</Dependencies></DependencyPackage>";
        }

        /// <summary>
        /// origin defaults to OwnProject, meaning the package's project claims the assembly. The
        /// tests pass OtherProject for a referenced assembly owned elsewhere or by no project.
        /// </summary>
        private string Assembly(int id, string name, string origin = "OwnProject", string version = "1.0.0.0")
        {
            return $"<Assembly id='{id}' name='{name}{_u}' version='{version}' culture='neutral' publicKeyToken='null' origin='{origin}' />";
        }

        /// <summary>
        /// referencedAssembly is an Assembly id of the same package. Each dependent becomes one
        /// Dependent element under Dependents.
        /// </summary>
        private string Dependency(int referencedAssembly, string referencedType, params string[] dependents)
        {
            return $"<Dependency><Referenced assemblyRef='{referencedAssembly}' fullyQualifiedTypeName='{referencedType}{_u}' typeType='Class' />"
                   + $"<Dependents>{string.Concat(dependents)}</Dependents></Dependency>";
        }

        /// <summary>
        /// member is inner XML such as a Method element, which makes the dependent a member rather
        /// than the whole type.
        /// </summary>
        private string Dependent(int assembly, string type, string dependencyType = "Inheritance", string member = "")
        {
            return $"<Dependent assemblyRef='{assembly}' fullyQualifiedTypeName='{type}{_u}' typeType='Class' dependencyType='{dependencyType}'>{member}</Dependent>";
        }

        private string Write(string fileName, string package)
        {
            string path = Path.Combine(_input, fileName);
            File.WriteAllText(path, package);
            return path;
        }

        /// <summary>
        /// Returns what Execute returns: true when there was a package to handle, even one that
        /// ends as .failed; false once the input is empty.
        /// </summary>
        private bool Import(string fileName, string package)
        {
            Write(fileName, package);
            return new ReceiverManager(new FileDataProvider(), new DatabaseInserterDataProcessor()).Execute();
        }

        private long Count(string sql, int version = 0, string type = null)
        {
            return _db.ExecuteScalar<long>(sql, new { u = "%" + _u + "%", version, type = type + _u });
        }

        /// <summary>The number of dependencies whose dependent part is of the named type.</summary>
        private long Dependencies(string dependentType, bool visible = false)
        {
            // With visible, only dependencies with a non-null QueryRelevancy are counted.
            return Count(@"SELECT count(*) FROM Dependency d JOIN DependencyPart p ON p.Id = d.DependentPartId JOIN Type t ON t.Id = p.TypeId
                WHERE t.FullyQualifiedTypeName = @type" + (visible ? " AND d.QueryRelevancy IS NOT NULL" : ""), type: dependentType);
        }

        /// <summary>The ids of the project versions the named assembly is linked to.</summary>
        private int[] Links(string assembly, string version = "1.0.0.0")
        {
            return _db.Query<int>("SELECT pva.ProjectVersionId FROM ProjectVersionAssembly pva JOIN Assembly a ON a.Id = pva.AssemblyId WHERE a.Name = @n AND a.Version = @version",
                new { n = assembly + _u, version }).ToArray();
        }

        private int VersionId(string project, string version)
        {
            // Versions are stored in binary form, so the string goes through
            // VersionSerializer.ToBinary first. SingleOrDefault yields 0 for a missing version,
            // which the tests read as "not imported".
            return _db.Query<int>(@"SELECT v.Id FROM ProjectVersion v JOIN ProjectBranch b ON b.Id = v.ProjectBranchId JOIN Project p ON p.Id = b.ProjectId
                WHERE p.Name = @n AND v.Version = @v", new { n = project + _u, v = VersionSerializer.ToBinary(version).ToArray() }).SingleOrDefault();
        }

        /// <summary>The text of the last mail whose subject names the project with this title.</summary>
        private string Mail(string title, string project)
        {
            // For example "WARNING for Shop<token>, trunk". Last picks the newest such mail if one
            // test sends several.
            string subject = string.Format("{0} for {1}{2}, trunk", title, project, _u);
            return _smtp.Mails.Last(m => m.Contains("Subject: DependDB.Receiver (on " + Environment.MachineName + "): " + subject));
        }

        [Fact]
        public void ServiceChoiceImportsThePackageDeletesAndBacksUpTheFileAndMailsTheResult()
        {
            // Own is the project's assembly and Lib a foreign one. Lib.Base is referenced twice by
            // Own.Cart, once by inheritance and once by a method call from Add.
            string path = Write(_u + ".xml", Package("Shop", "1.2.0.0", Assembly(1, "Own") + Assembly(2, "Lib", "OtherProject"),
                Dependency(2, "Lib.Base", Dependent(1, "Own.Cart"), Dependent(1, "Own.Cart", "MethodCall", "<Method name='Add' type='System.Void' />"))));

            // The service's plug-ins, chosen by the names in the configuration.
            var receiver = new ReceiverManager(DataProviderManager.CreateProvider(), DataProcessorManager.CreateProcessor());
            // CreateProvider and CreateProcessor pick the plug-ins named in the configuration, as
            // the service does.
            Assert.True(receiver.Execute());

            Assert.False(File.Exists(path));
            // The backup keeps the original file name under BackupPath.
            Assert.Contains("Own" + _u, File.ReadAllText(Path.Combine(ReceiverConfiguration.Settings.BackupPath, _u + ".xml")));
            int version = VersionId("Shop", "1.2.0.0");
            // The imported version has RelevancyStatus 1.
            Assert.Equal(1, Count("SELECT count(*) FROM ProjectVersion WHERE RelevancyStatus = 1 AND Id = @version", version));
            Assert.Equal(new[] { version }, Links("Own"));
            // No project claims Lib: it is linked to the version of the unclaimed assemblies.
            Assert.Equal(new[] { 1 }, Links("Lib"));
            // Three parts are expected: Lib.Base, Own.Cart, and Own.Cart's Add method.
            Assert.Equal(3, Count("SELECT count(*) FROM DependencyPart p JOIN Assembly a ON a.Id = p.AssemblyId WHERE a.Name LIKE @u"));
            Assert.Equal(2, Dependencies("Own.Cart", visible: true));
            string mail = Mail("WARNING", "Shop");
            Assert.Contains("no owner projects could be found", mail);
            Assert.Contains("To: dev@localhost, admin@localhost", mail);
            // The mail names the package as <token>.xml.gz.
            Assert.Contains(_u + ".xml.gz", mail);
            // Nothing is left to do.
            Assert.False(receiver.Execute());
        }

        [Fact]
        public void ReimportReplacesTheVersionsLinksAndDependenciesAndAnOlderVersionWarnsTheAdmins()
        {
            Assert.True(Import("a.xml", Package("Shop", "2.0.0.0", Assembly(1, "Own") + Assembly(2, "Gone"),
                Dependency(2, "Gone.T", Dependent(1, "Own.A")), Dependency(1, "Own.A", Dependent(1, "Own.B")))));
            // The same version again: its links and dependencies are replaced rather than added
            // to.
            Assert.True(Import("b.xml", Package("Shop", "2.0.0.0", Assembly(1, "Own"), Dependency(1, "Own.A", Dependent(1, "Own.C")))));

            int version = VersionId("Shop", "2.0.0.0");
            // Still one ProjectVersion row for the project after both imports.
            Assert.Equal(1, Count("SELECT count(*) FROM ProjectVersion v JOIN ProjectBranch b ON b.Id = v.ProjectBranchId JOIN Project p ON p.Id = b.ProjectId WHERE p.Name LIKE @u"));
            Assert.Equal(new[] { version }, Links("Own"));
            Assert.Empty(Links("Gone"));
            // Neither dependent of the first import is left.
            Assert.Equal(0, Dependencies("Own.A") + Dependencies("Own.B"));
            Assert.Equal(1, Dependencies("Own.C", visible: true));
            Assert.Contains("successfully processed", Mail("SUCCESS", "Shop"));

            Assert.True(Import("c.xml", Package("Shop", "1.0.0.0", Assembly(1, "Own", version: "0.9.0.0"))));
            string mail = Mail("ADMIN WARNING", "Shop");
            Assert.Contains("was not inserted as latest project version", mail);
            Assert.Contains("To: admin@localhost", mail);
        }

        [Fact]
        public void AReferencedAssemblyOfAnOwnerStopsTheImportAndAnUnclaimedOneIsClaimedLater()
        {
            Assert.True(Import("a.xml", Package("Owner", "1.0.0.0", Assembly(1, "Lib"))));
            // Lib 2.0 is not in the database, but Owner claims Lib: it seems not to be imported yet.
            Assert.True(Import("b.xml", Package("User", "1.0.0.0", Assembly(1, "App") + Assembly(2, "Lib", "OtherProject", "2.0.0.0"),
                Dependency(2, "Lib.T", Dependent(1, "App.A")))));
            // The failed package is renamed to b.failed, yet Execute still returns true because a
            // package was handled.
            Assert.True(File.Exists(Path.Combine(_input, "b.failed")));
            // The whole package is rolled back, so no User version exists.
            Assert.Equal(0, VersionId("User", "1.0.0.0"));
            Assert.Empty(Links("Lib", "2.0.0.0"));
            string mail = Mail("ERROR", "User");
            Assert.Contains("ReferencedAssemblyMissingException:</b> The assembly 'Lib" + _u, mail);
            Assert.Contains("forgot to import the referenced assembly", mail);

            // X is unclaimed until a project claims it.
            Assert.True(Import("c.xml", Package("User", "1.0.0.0", Assembly(1, "App") + Assembly(2, "X", "OtherProject"),
                Dependency(2, "X.T", Dependent(1, "App.A")))));
            // No project claims X, so it is linked to the unclaimed version, id 1.
            Assert.Equal(new[] { 1 }, Links("X"));
            Assert.True(Import("d.xml", Package("Claimer", "1.0.0.0", Assembly(1, "X"))));
            // Once Claimer imports X as its own, X's link moves to Claimer's version.
            Assert.Equal(new[] { VersionId("Claimer", "1.0.0.0") }, Links("X"));
        }

        [Fact]
        public void AReferencedAssemblyThatSeveralProjectsClaimIsInsertedAsUnclaimed()
        {
            Assert.True(Import("a.xml", Package("Owner", "1.0.0.0", Assembly(1, "Lib"))));
            Assert.True(Import("b.xml", Package("Second", "1.0.0.0", Assembly(1, "Lib", version: "1.1.0.0"))));
            // Lib 2.0 is not in the database, and two projects claim Lib: no owner can be told.
            Assert.True(Import("c.xml", Package("User", "1.0.0.0", Assembly(1, "App") + Assembly(2, "Lib", "OtherProject", "2.0.0.0"),
                Dependency(2, "Lib.T", Dependent(1, "App.A")))));

            // Unlike a single owner, several owners do not fail the package.
            Assert.False(File.Exists(Path.Combine(_input, "c.failed")));
            Assert.Equal(new[] { 1 }, Links("Lib", "2.0.0.0"));
            Assert.Equal(1, Dependencies("App.A", visible: true));
            Assert.Contains("multiple possible owner projects could be found", Mail("WARNING", "User"));
        }

        [Theory]
        [InlineData("DuplicateAssemblyKeyException", false)]
        [InlineData("ProjectVersionAssemblyAlreadyInDatabaseException", false)]
        [InlineData("InvalidAssemblyReferenceException", true)]
        [InlineData("DuplicateReferencedException", true)]
        [InlineData("DuplicateDependentException", true)]
        [InlineData("InvalidDependencyTypeException", true)]
        [InlineData("DependencyBetweenSameCodeElementException", true)]
        public void AMistakeFailsThePackageAndKeepsWhatTheCheckDecides(string mistake, bool rest_kept)
        {
            // The base package: Own as id 1, foreign Lib as id 2, and a dependency of Own.Bad on
            // Lib.T that each case may alter.
            string assemblies = Assembly(1, "Own") + Assembly(2, "Lib", "OtherProject");
            string bad = Dependency(2, "Lib.T", Dependent(1, "Own.Bad"));
            // Each case makes one change. 456 reuses id 2. 457 adds Own again as id 3. 458 points
            // a dependent at undeclared id 4. 459 references Lib.Good a second time. 460 repeats a
            // dependent. 461 uses an unknown dependency type. 462 makes Own.Bad depend on itself.
            switch (mistake)
            {
                case "DuplicateAssemblyKeyException": assemblies += Assembly(2, "Other"); break;
                case "ProjectVersionAssemblyAlreadyInDatabaseException": assemblies += Assembly(3, "Own"); break;
                case "InvalidAssemblyReferenceException": bad = Dependency(2, "Lib.T", Dependent(4, "Own.Bad")); break;
                case "DuplicateReferencedException": bad = Dependency(2, "Lib.Good", Dependent(1, "Own.Bad")); break;
                case "DuplicateDependentException": bad = Dependency(2, "Lib.T", Dependent(1, "Own.Bad"), Dependent(1, "Own.Bad")); break;
                case "InvalidDependencyTypeException": bad = Dependency(2, "Lib.T", Dependent(1, "Own.Bad", "NoSuchType")); break;
                case "DependencyBetweenSameCodeElementException": bad = Dependency(1, "Own.Bad", Dependent(1, "Own.Bad")); break;
            }

            // The good dependency comes first, so a mistake that only skips its dependency leaves
            // it imported.
            Assert.True(Import("p.xml", Package("Shop", "1.0.0.0", assemblies, Dependency(2, "Lib.Good", Dependent(1, "Own.Good")), bad)));

            Assert.False(File.Exists(Path.Combine(_input, "p.xml")));
            Assert.True(File.Exists(Path.Combine(_input, "p.failed")));
            string mail = Mail("ERROR", "Shop");
            Assert.Contains(mistake + ":</b>", mail);
            Assert.Contains("p.xml.gz", mail);
            // A stop rolls the whole package back; a skipped dependency leaves the rest (and, for
            // a duplicate dependent, the dependents before it).
            Assert.Equal(rest_kept, VersionId("Shop", "1.0.0.0") != 0);
            Assert.Equal(rest_kept ? 1 : 0, Dependencies("Own.Good"));
            // For a duplicate dependent, the first Own.Bad dependent is kept before the repeat is
            // skipped.
            Assert.Equal(mistake == "DuplicateDependentException" ? 1 : 0, Dependencies("Own.Bad"));
        }

        [Fact]
        public void DummyProcessorOnlyDeletesThePackageAndMailsSuccess()
        {
            string path = Write("a.xml", Package("Dummy", "1.0.0.0", Assembly(1, "Own")));
            // The dummy processor removes the file and mails success but writes nothing to the
            // database.
            Assert.True(new ReceiverManager(new FileDataProvider(), new DummyDataProcessor()).Execute());
            Assert.False(File.Exists(path));
            Assert.Contains("successfully processed the DependencyPackage with filename 'a.xml'", Mail("SUCCESS", "Dummy"));
            Assert.Equal(0, VersionId("Dummy", "1.0.0.0"));
        }

        [Fact]
        public void FileProviderReceivesReadablePackagesInNameOrderDeletesAndMarksFailed()
        {
            string package = Package("Files", "1.0.0.0", Assembly(1, "Own"));
            // b.xml is written before a.xml, so the expected a-then-b order comes from the names,
            // not from write order.
            Write("b.xml", package);
            string a = Write("a.xml", package);
            // Malformed XML that cannot be read as a package.
            string broken = Write("c.xml", "<DependencyPackage");
            // A .txt file is not taken as a package.
            Write("d.txt", package);
            var provider = new FileDataProvider();

            var received = provider.Receive(10).ToArray();
            // Only the readable .xml files come back; c.xml and d.txt are skipped.
            Assert.Equal(new[] { "a.xml", "b.xml" }, received.Select(p => Path.GetFileName(p.UniqueId)));
            Assert.Equal(a, Path.GetFullPath(received[0].DeleteTag));
            Assert.Equal("Files" + _u, received[0].Data.Project.name);

            // MarkAsFailed renames a.xml to a.failed, and Delete removes b.xml.
            provider.MarkAsFailed(received[0]);
            provider.Delete(received[1]);
            Assert.Equal(new[] { "a.failed", "c.xml", "d.txt" }, Directory.GetFiles(_input).Select(Path.GetFileName).OrderBy(f => f));
            // The unreadable file stays for the next poll; a marked one is not offered again.
            Assert.Empty(provider.Receive(10));
            Assert.True(File.Exists(broken));

            // After IgnorePackage, e.xml is not offered again by this provider.
            Write("e.xml", package);
            provider.IgnorePackage(provider.Receive(1).Single());
            Assert.Empty(provider.Receive(10));
        }
    }
}
