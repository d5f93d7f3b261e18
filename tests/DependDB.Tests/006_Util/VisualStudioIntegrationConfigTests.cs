/*
 * Checks that the Visual Studio integration config is read from XML through SerializationHelper
 * with schema validation, and that each value lands in its typed property. Read passes a callback
 * that collects validation events and then asserts the list is empty, so a document that gets
 * through it raised no events. A document that breaks the schema surfaces as an
 * InvalidOperationException wrapping an XmlSchemaValidationException. The test reads the valid
 * sample first, then builds two broken variants from it by string replacement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using DependDB.Xml.Util;
using DependDB.Xml.VisualStudioConfig;
using Xunit;

namespace DependDB.Tests.Util
{
    public class VisualStudioIntegrationConfigTests
    {
        /// <summary>
        /// The invalid variants are made by textual replacement, so "&gt;5&lt;" must stay unique to
        /// Level2ProjectThreshold and the IsActive attribute text must stay exactly as written
        /// here.
        /// </summary>
        const string Config = @"<VisualStudioIntegrationConfig IsActive=""true"" xmlns=""http://depxml.example/DepXML_VisualStudioIntegration"">
  <ServerUrl>http://127.0.0.1:8080/</ServerUrl>
  <Level2ProjectThreshold>5</Level2ProjectThreshold>
  <Level3ProjectThreshold>20</Level3ProjectThreshold>
  <Level2DependencyThreshold>10</Level2DependencyThreshold>
  <Level3DependencyThreshold>50</Level3DependencyThreshold>
  <MaxProjectsInSummary>8</MaxProjectsInSummary>
  <MaxBranchesPerProjectInSummary>3</MaxBranchesPerProjectInSummary>
  <ImportantBranchesInSummary>main;release</ImportantBranchesInSummary>
</VisualStudioIntegrationConfig>";

        static VisualStudioIntegrationConfig Read(string xml)
        {
            var warnings = new List<ValidationEventArgs>();
            // Validation events go to the list through the callback instead of stopping the read,
            // and Assert.Empty then fails the caller if any were collected.
            var config = SerializationHelper.DeserializeWithValidation<VisualStudioIntegrationConfig>(new StringReader(xml), SchemaType.VisualStudioConfig, warnings.Add);
            Assert.Empty(warnings);
            return config;
        }

        [Fact]
        public void Config_IsReadWithValidationAgainstItsSchema_AndInvalidValuesAreRejected()
        {
            // The assertions run on the result of Clone, so they also cover what Clone carries
            // over from the deserialized object.
            var config = Read(Config).Clone();

            Assert.True(config.IsActive);
            Assert.Equal("http://127.0.0.1:8080/", config.ServerUrl);
            // The expected numbers follow the order of the properties in the second array, not the
            // element order of the XML.
            Assert.Equal(new[] { 5, 20, 10, 50, 8, 3 }, new[] { config.Level2ProjectThreshold, config.Level3ProjectThreshold, config.Level2DependencyThreshold,
                                                             config.Level3DependencyThreshold, config.MaxProjectsInSummary, config.MaxBranchesPerProjectInSummary });
            Assert.Equal("main;release", config.ImportantBranchesInSummary);

            // A non-numeric threshold makes the document schema-invalid, so Read throws before it
            // reaches its own warnings check.
            var notANumber = Assert.Throws<InvalidOperationException>(() => Read(Config.Replace(">5<", ">five<")));
            Assert.IsType<XmlSchemaValidationException>(notANumber.InnerException);
            // Dropping the attribute is expected to fail validation as well, which means the
            // schema requires IsActive.
            var notActive = Assert.Throws<InvalidOperationException>(() => Read(Config.Replace(@" IsActive=""true""", "")));
            Assert.IsType<XmlSchemaValidationException>(notActive.InnerException);
        }
    }
}
