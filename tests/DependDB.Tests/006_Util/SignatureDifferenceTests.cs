using System;
using System.Linq;
using DependDB.Util.Signatures;
using DependDB.Util.Signatures.Details;
using DependDB.Util.Signatures.Differences;
using Xunit;

namespace DependDB.Tests.Util
{
    public class SignatureDifferenceTests
    {
        [Fact]
        public void FindDifferences_ListsEachDifferingPartOfTwoMethods()
        {
            var actual = new MethodSignatureDetail("Load", "System.String", true, new[] { "System.Int32", "System.String" }, new[] { "T" });
            var expected = new MethodSignatureDetail("Read", "System.String", false, new[] { "System.String", "System.Int32" }, new[] { "T" });

            var differences = SignatureDifferenceFinder.FindDifferences(actual, expected).ToList();

            Assert.Equal(3, differences.Count);
            Assert.Contains(new NameDifference("Load", "Read"), differences);
            Assert.Contains(new StaticityDifference(true, false), differences);
            var parameters = Assert.Single(differences.OfType<ParameterDifference>());
            Assert.Equal(ParameterDifference.ParameterType.MethodParameter, parameters.Type);
            Assert.Equal(102, differences.Sum(d => d.Weight));
            Assert.Empty(SignatureDifferenceFinder.FindDifferences(
                new PropertySignatureDetail("Item", "System.Int32", new[] { "System.Int32" }, false),
                new PropertySignatureDetail("Item", "System.Int32", new[] { "System.Int32" }, false)));
            Assert.Throws<ArgumentException>(() => SignatureDifferenceFinder.FindDifferences(actual, new MemberSignatureDetail("Load", "System.String")));
        }

        [Fact]
        public void FindDifferences_ComparesTypesByTheirParts()
        {
            var actual = new TypeSignatureDetail("A.B", new[] { "Outer" }, "Inner", 1);

            Assert.Empty(SignatureDifferenceFinder.FindDifferences(actual, new TypeSignatureDetail("A.B", new[] { "Outer" }, "Inner", 1)));
            var differences = SignatureDifferenceFinder.FindDifferences(actual, new TypeSignatureDetail("A.C", new[] { "Other" }, "Inner", 2)).ToList();
            Assert.Equal(3, differences.Count);
            Assert.Contains(new EnclosingTypeNamesDifference(new[] { "Outer" }, new[] { "Other" }), differences);
            Assert.Contains(new NamespaceDifference("A.B", "A.C"), differences);
            Assert.Contains(new GenericParameterCountDifference(1, 2), differences);
        }

        [Fact]
        public void IsTypeOrNestedType_MatchesTheTypeAndTypesNestedInIt()
        {
            Assert.True(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.B"));
            Assert.True(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.B+C"));
            Assert.False(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.BC"));
            Assert.False(TypeSignatureHelpers.IsTypeOrNestedType(" ", "A.B"));
        }
    }
}
