/*
 * Tests how signature details are compared into weighted difference objects with value equality,
 * how the XML-based signature builders replace generic parameters and can be reused, how the base
 * parser moves its cursor, and the string helpers for method, property and type signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DependDB.Util.MethodSignatures;
using DependDB.Util.Signatures;
using DependDB.Util.Signatures.Parsers;
using DependDB.Xml;
using DependDB.Xml.UniqueSignatureBuilders;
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
            // The two methods differ in name, staticity and the order of their parameters (Int32,
            // String against String, Int32). Their return type and generic parameter T are the
            // same.
            var actual = new MethodSignatureDetail("Load", "System.String", true, new[] { "System.Int32", "System.String" }, new[] { "T" });
            var expected = new MethodSignatureDetail("Read", "System.String", false, new[] { "System.String", "System.Int32" }, new[] { "T" });

            var differences = SignatureDifferenceFinder.FindDifferences(actual, expected).ToList();

            Assert.Equal(3, differences.Count);
            // Contains relies on Equals, so differences have to compare by value.
            Assert.Contains(new NameDifference("Load", "Read"), differences);
            Assert.Contains(new StaticityDifference(true, false), differences);
            var parameters = Assert.Single(differences.OfType<ParameterDifference>());
            Assert.Equal(ParameterDifference.ParameterType.MethodParameter, parameters.Type);
            // The weights of the three differences add up to 102.
            Assert.Equal(102, differences.Sum(d => d.Weight));
            Assert.Empty(SignatureDifferenceFinder.FindDifferences(
                new PropertySignatureDetail("Item", "System.Int32", new[] { "System.Int32" }, false),
                new PropertySignatureDetail("Item", "System.Int32", new[] { "System.Int32" }, false)));
            // A method detail compared with a plain member detail is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => SignatureDifferenceFinder.FindDifferences(actual, new MemberSignatureDetail("Load", "System.String")));
        }

        [Fact]
        public void FindDifferences_ComparesTypesByTheirParts()
        {
            // The parts are namespace A.B, enclosing type Outer, name Inner and one generic
            // parameter. The second detail at 422 differs in every part except the name, which
            // gives three differences.
            var actual = new TypeSignatureDetail("A.B", new[] { "Outer" }, "Inner", 1);

            Assert.Empty(SignatureDifferenceFinder.FindDifferences(actual, new TypeSignatureDetail("A.B", new[] { "Outer" }, "Inner", 1)));
            var differences = SignatureDifferenceFinder.FindDifferences(actual, new TypeSignatureDetail("A.C", new[] { "Other" }, "Inner", 2)).ToList();
            Assert.Equal(3, differences.Count);
            Assert.Contains(new EnclosingTypeNamesDifference(new[] { "Outer" }, new[] { "Other" }), differences);
            Assert.Contains(new NamespaceDifference("A.B", "A.C"), differences);
            Assert.Contains(new GenericParameterCountDifference(1, 2), differences);
            // Equal differences over distinct but equal lists hash alike.
            var set = new HashSet<SignatureDifference> { new EnclosingTypeNamesDifference(new[] { "Outer" }, new[] { "Other" }) };
            // The set holds a difference built from arrays, and the lookup uses one built from
            // lists, so Equals and GetHashCode must go by the elements and not by the list
            // instances.
            Assert.Contains(new EnclosingTypeNamesDifference(new List<string> { "Outer" }, new List<string> { "Other" }), set);
        }

        [Fact]
        public void TypeSignatureBuilder_ReusedForAnotherSignature_LeavesEarlierDetailsAlone()
        {
            var builder = new XmlUniqueTypeSignatureBuilder("A.B.Outer+Inner", null);
            var detail = builder.GetSignatureDetail();

            builder.ParseSignature("C.Other");

            Assert.Equal("C.Other", builder.GetSignature());
            // Parsing another signature must not change the detail returned earlier, which still
            // shows Outer as its enclosing type.
            Assert.Equal(new[] { "Outer" }, detail.EnclosingTypeNames);
        }

        [Fact]
        public void MemberSignatureBuilder_ReplacesEveryOccurrenceOfAGenericParameter()
        {
            var field = new Field { name = "map", type = "System.Collections.Generic.Dictionary<T,T>" };
            var builder = new XmlUniqueFieldSignatureBuilder(field, new[] { new GenericParameter { name = "T" } });

            // Each T, here both type arguments, becomes !0, the index of T in the generic
            // parameter list. The field name follows the type.
            Assert.Equal("System.Collections.Generic.Dictionary<!0,!0> map", builder.GetSignature());
        }

        /// <summary>
        /// Runs the protected parser steps in order: parse the signature, reset the cursor to the
        /// start, move past the first text, then call MoveLast.
        /// </summary>
        class LastPartParser : BaseUniqueSignatureParser
        {
            public string AfterFirst(string signature, string first, string last)
            {
                ParseSignature(signature);
                ResetPosition();
                MoveNext(first);
                return MoveLast(last);
            }
        }

        [Fact]
        public void MoveLast_FindsTextAtTheCursor_AndRejectsTheEndOfTheSignature()
        {
            // After moving past "Ns" the cursor stands on "::", so the text MoveLast returns is
            // empty.
            Assert.Equal("", new LastPartParser().AfterFirst("Ns::Type", "Ns", "::"));
            // In "Ns." the only dot is the last character. Once MoveNext has passed it no text is
            // left, and MoveLast is expected to throw.
            Assert.Throws<InvalidSignatureException>(() => new LastPartParser().AfterFirst("Ns.", ".", "."));
        }

        [Fact]
        public void PropertySetter_TakesItsLastArgumentAsThePropertyType()
        {
            // The callback joins the parsed property type with the index parameters, so each
            // result reads as "type|parameters".
            Func<string, string> parse = signature => MethodSignatureHelpers.ParsePropertyMemberSignature(signature, "A.B",
                (fullName, name, qualifiers, propertyType, partType, paramList) => propertyType + "|" + string.Join(",", paramList));

            Assert.Equal("System.String|", parse("System.Void set_Name(System.String)"));
            // For set_Item the last argument, String, is the property type, and the Int32 before
            // it is the index parameter.
            Assert.Equal("System.String|System.Int32", parse("System.Void set_Item(System.Int32, System.String)"));
        }

        [Fact]
        public void GetSignatureTypeFromSignature_RejectsAnUnclosedParameterListQuickly()
        {
            Signature type = null;
            // An unclosed "(" is followed by 40 letters. Parsing runs on a background thread with
            // a ten-second limit, so a parse that takes too long fails the test instead of hanging
            // it. The text is expected to be classified as a type signature.
            var check = new Thread(() => type = MethodSignatureHelpers.GetSignatureTypeFromSignature("System.Void Do(" + new string('a', 40))) { IsBackground = true };
            check.Start();

            Assert.True(check.Join(TimeSpan.FromSeconds(10)));
            Assert.Same(Signature.Type, type);
        }

        [Fact]
        public void IsTypeOrNestedType_MatchesTheTypeAndTypesNestedInIt()
        {
            Assert.True(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.B"));
            Assert.True(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.B+C"));
            // A.BC begins with the same text as A.B but is another type; only a "+" after the name
            // marks a nested type.
            Assert.False(TypeSignatureHelpers.IsTypeOrNestedType("A.B", "A.BC"));
            Assert.False(TypeSignatureHelpers.IsTypeOrNestedType(" ", "A.B"));
        }
    }
}
