/*
 * Checks each XML schema against the classes that map to it. One populated instance per SchemaType
 * is serialized, read back with schema validation through reflection, and must serialize again to
 * the identical string. Further tests cover value equality of members read from XML, grouping on
 * an empty detail, and a report that its schema rejects for an origin value the classes never
 * write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TargetInvocationException = System.Reflection.TargetInvocationException;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.BuildProcessorConfig;
using DependDB.Xml.Detail;
using DependDB.Xml.Enums;
using DependDB.Xml.Package;
using DependDB.Xml.Report;
using DependDB.Xml.Summary;
using DependDB.Xml.Util;
using DependDB.Xml.VisualStudioConfig;
using Xunit;
using Parameter = DependDB.Xml.Parameter;

namespace DependDB.Tests.Xml
{
    public class SchemaTests
    {
        /// <summary>
        /// The optional parts are filled too (generic parameter, method member with a parameter,
        /// source location), so the schemas are checked against them. sourceLineSpecified is true
        /// so that XmlSerializer writes sourceLine at all.
        /// </summary>
        private static TypedDependencyPart Part()
        {
            return new TypedDependencyPart
            {
                assemblyRef = 1, assemblyName = "Shop.Core", fullyQualifiedTypeName = "Shop.Core.Cart`1", typeType = TypeTypeEnum.Class,
                sourceFile = "Cart.cs", sourceLine = 3, sourceLineSpecified = true, dependencyType = "Calls",
                GenericTypeParameters = new[] { new GenericParameter { index = 0, name = "T" } },
                Item = new Method { name = "Add", type = "System.Void", Parameters = new[] { new Parameter { name = "item", type = "T" } } }
            };
        }

        private static Assembly Assembly()
        {
            return new Assembly { id = 1, name = "Shop.Core", version = "1.0.0.0", culture = "neutral", publicKeyToken = "null", origin = AssemblyOrigin.OwnProject };
        }

        /// <summary>
        /// The first element of each row must equal the name of a SchemaType field, which the test
        /// looks up by reflection.
        /// </summary>
        public static IEnumerable<object[]> Instances()
        {
            // A typed part where a plain one is declared is written with xsi:type.
            var dependency = new Dependency { Referenced = Part(), Dependents = new[] { Part() } };
            yield return new object[] { "Package", new DependencyPackage
            {
                Project = new Project { name = "Shop", branch = "main", version = "1.0" },
                Assemblies = new[] { Assembly() }, Dependencies = new[] { dependency }, notificationToAddresses = "dev@shop.example"
            } };
            yield return new object[] { "Report", new DependencyReport { Assemblies = new[] { Assembly() }, Dependencies = new[] { dependency } } };
            // The detail refers to its project by id 4 through ProjectVersionRefs.
            yield return new object[] { "Detail", new DependencyDetail
            {
                RootPart = Part(), Projects = new[] { new DetailProject { name = "Shop", branch = "main", version = "1.0", id = 4 } },
                AssembliesWithProjectRefs = new[] { new AssemblyWithProjectRefs { name = "Shop.Core", version = "1", culture = "", publicKeyToken = "", ProjectVersionRefs = new[] { 4 } } },
                Dependencies = new[] { dependency }, ReverseDependencies = new[] { new ReverseDependency { Dependent = Part(), Referenceds = new[] { Part() } } }
            } };
            yield return new object[] { "Summary", new DependencySummary
            {
                CalculationCategories = new[] { new CalculationCategory { name = "Usage", includesDirect = true } },
                DependenciesForElement = new[] { new DependenciesForElement { Element = Part(), DependentProjects = new[]
                    { new DependentProject { projectName = "Shop", CategoryCounts = new[] { new CategoryCount { category = "Usage", direct = 2 } } } } } }
            } };
            // The configuration holds all three parameter kinds, and the complex one carries an
            // arbitrary element.
            yield return new object[] { "BuildProcessorConfig", new BuildProcessorConfiguration
            {
                Settings = new Settings { ProjectName = "Shop", RetentionTime = 30, ProjectAssemblyFiles = new[] { "Shop.Core.dll" },
                    NotificationAddresses = new NotificationAddresses { To = "dev@shop.example", Cc = new[] { "lead@shop.example" } } },
                ReportGenerators = new[] { new DependDB.Xml.BuildProcessorConfig.ReportGenerator { name = "Analyzer", Items = new DependDB.Xml.BuildProcessorConfig.Parameter[]
                    { new BoolParameter { name = "b", value = true }, new StringParameter { name = "s", value = "v" },
                      new ComplexParameter { name = "c", Any = new System.Xml.XmlDocument().CreateElement("Anything") } } } },
                Senders = new[] { new Sender { name = "FileSender" } }
            } };
            yield return new object[] { "VisualStudioConfig", new VisualStudioIntegrationConfig { ServerUrl = "http://127.0.0.1/", IsActive = true } };
        }

        /// <summary>
        /// Calls the generic DeserializeWithValidation for a type known only at run time; the exact
        /// parameter types select the TextReader overload. Validation messages are collected, and
        /// there must be none. A failure inside the invoked method arrives wrapped in
        /// TargetInvocationException, so the inner exception is rethrown for callers that expect
        /// its real type.
        /// </summary>
        private static object Validate(Type type, TextReader xml, SchemaType schema)
        {
            var warnings = new List<string>();
            var method = typeof(SerializationHelper).GetMethod("DeserializeWithValidation",
                new[] { typeof(TextReader), typeof(SchemaType), typeof(Action<System.Xml.Schema.ValidationEventArgs>) });
            try
            {
                var result = method.MakeGenericMethod(type).Invoke(null, new object[] { xml, schema, (Action<System.Xml.Schema.ValidationEventArgs>) (w => warnings.Add(w.Message)) });
                Assert.Empty(warnings);
                return result;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// A difference in the re-serialized string reveals a value lost on the way through the
        /// schema or the classes.
        /// </summary>
        [Theory, MemberData(nameof(Instances))]
        public void EachSchemaLoadsAndValidatesWhatItsClassesWrite(string schemaName, object instance)
        {
            // Reads the enum value of that name from SchemaType's static field.
            var schema = (SchemaType) typeof(SchemaType).GetField(schemaName).GetValue(null);
            var xml = SerializationHelper.SerializeToString(instance);

            var read = Validate(instance.GetType(), new StringReader(xml), schema);

            Assert.Equal(xml, SerializationHelper.SerializeToString(read));
        }

        /// <summary>
        /// Each row builds one member kind: a generic method, or a property that takes a parameter.
        /// </summary>
        [Theory]
        [InlineData(MemberTypeEnum.Method)]
        [InlineData(MemberTypeEnum.Property)]
        public void MembersReadSeparatelyAreEqualAndHashAlike(MemberTypeEnum memberType)
        {
            var parameters = new[] { new Parameter { name = "item", type = "T" } };
            var member = memberType == MemberTypeEnum.Method
                ? new Method { name = "Add", type = "System.Void", Parameters = parameters, GenericParameters = new[] { new GenericParameter { index = 0, name = "T" } } }
                : (Member) new Property { name = "Item", type = "T", Parameters = parameters };
            var xml = SerializationHelper.Serialize(member);

            // Two reads of the same XML give two separate objects, so the equality below must
            // compare values, and equal values must hash alike.
            var first = SerializationHelper.DeserializeMember(xml, memberType);
            var second = SerializationHelper.DeserializeMember(xml, memberType);

            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
        }

        /// <summary>
        /// Only RootPart is set, and the round trip leaves the collections as the serializer
        /// restores them. Grouping must cope with that and still report no dependencies.
        /// </summary>
        [Fact]
        public void DetailWithoutEntriesGroupsToEmptyLists()
        {
            var detail = SerializationHelper.Deserialize<DependencyDetail>(SerializationHelper.SerializeToString(new DependencyDetail { RootPart = Part() }));

            detail.GroupDependenciesBySinglePart();

            Assert.False(detail.HasDependencies);
        }

        /// <summary>
        /// "Project" is not an origin the classes write, so the edited report must fail validation.
        /// </summary>
        [Fact]
        public void ReportSchemaRejectsNamesTheClassesDoNotWrite()
        {
            var report = SerializationHelper.SerializeToString(new DependencyReport { Assemblies = new[] { Assembly() } });

            var e = Assert.Throws<InvalidOperationException>(() =>
                Validate(typeof(DependencyReport), new StringReader(report.Replace("OwnProject", "Project")), SchemaType.Report));
            // The serializer wraps the schema validation exception in InvalidOperationException.
            Assert.IsType<System.Xml.Schema.XmlSchemaValidationException>(e.InnerException);
        }
    }
}
