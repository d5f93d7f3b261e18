/*
 * Compares two signature details of the same runtime type and returns one difference object per
 * mismatching aspect, or an empty list when they agree. The public entry dispatches on the detail
 * type: type signatures get enclosing-type, namespace, name and generic-count checks, while member
 * signatures get name, type and staticity checks followed by parameter checks for methods and
 * properties. Each private overload builds a fresh list, so results from several overloads are
 * simply concatenated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DependDB.Util.Signatures.Details;

namespace DependDB.Util.Signatures.Differences
{
    public static class SignatureDifferenceFinder
    {
        public static IEnumerable<SignatureDifference> FindDifferences(SignatureDetail actual, SignatureDetail expected)
        {
            ArgumentUtility.CheckNotNull("actual", actual);
            ArgumentUtility.CheckNotNull("expected", expected);

            // Requiring identical runtime types means the 'as' casts on expected below never yield
            // null; a method compared with a property throws here instead.
            if (actual.GetType() != expected.GetType())
            {
                throw new ArgumentException("Both signatures have to be of the same type to determine differences!");
            }

            // Type signatures are handled whole by their own overload and returned directly.
            var type = actual as TypeSignatureDetail;
            if (type != null)
            {
                return FindDifferences(type, expected as TypeSignatureDetail);
            }

            var member = actual as MemberSignatureDetail;
            if (member != null)
            {
                var differences = new List<SignatureDifference>();
                differences.AddRange(FindDifferences(actual as MemberSignatureDetail, expected as MemberSignatureDetail));

                // Subtype checks run after the shared member checks, so member differences come
                // first in the result; a plain member adds nothing further.
                if (actual is MethodSignatureDetail)
                {
                    differences.AddRange(FindDifferences(actual as MethodSignatureDetail, expected as MethodSignatureDetail));
                }
                else if (actual is PropertySignatureDetail)
                {
                    differences.AddRange(FindDifferences(actual as PropertySignatureDetail, expected as PropertySignatureDetail));
                }

                return differences;
            }

            // Reached for a bare SignatureDetail or any subtype that is neither a type nor a
            // member signature.
            throw new NotSupportedException("The given signature type is not supported");
        }

        /// <summary>
        /// Checks are independent, so a type whose namespace and name both changed yields two
        /// entries, with weights 1 and 100.
        /// </summary>
        private static IEnumerable<SignatureDifference> FindDifferences(TypeSignatureDetail actual, TypeSignatureDetail expected)
        {
            List<SignatureDifference> differences = new List<SignatureDifference>();

            // Enclosing names are compared in order, so the same names in a different nesting
            // order count as a difference.
            if (!actual.EnclosingTypeNames.SequenceEqual(expected.EnclosingTypeNames))
            {
                differences.Add(new EnclosingTypeNamesDifference(actual.EnclosingTypeNames, expected.EnclosingTypeNames));
            }
            if (actual.Namespace != expected.Namespace)
            {
                differences.Add(new NamespaceDifference(actual.Namespace, expected.Namespace));
            }
            if (actual.TypeName != expected.TypeName)
            {
                differences.Add(new NameDifference(actual.TypeName, expected.TypeName));
            }
            if (actual.GenericParameterCount != expected.GenericParameterCount)
            {
                differences.Add(new GenericParameterCountDifference(actual.GenericParameterCount, expected.GenericParameterCount));
            }

            return differences;
        }

        /// <summary>
        /// Both lists are compared as ordered sequences, so swapping two parameters is reported;
        /// the two tags let both mismatches appear in one result.
        /// </summary>
        private static IEnumerable<SignatureDifference> FindDifferences(MethodSignatureDetail actual, MethodSignatureDetail expected)
        {
            List<SignatureDifference> differences = new List<SignatureDifference>();

            if (!actual.Parameters.SequenceEqual(expected.Parameters))
            {
                differences.Add(new ParameterDifference(ParameterDifference.ParameterType.MethodParameter, actual.Parameters, expected.Parameters));
            }
            if (!actual.GenericMethodParameters.SequenceEqual(expected.GenericMethodParameters))
            {
                differences.Add(new ParameterDifference(ParameterDifference.ParameterType.GenericMethodParameter, actual.GenericMethodParameters, expected.GenericMethodParameters));
            }

            return differences;
        }

        /// <summary>
        /// A name mismatch carries weight 100 through NameDifference, while type and staticity
        /// mismatches keep weight 1.
        /// </summary>
        private static IEnumerable<SignatureDifference> FindDifferences(MemberSignatureDetail actual, MemberSignatureDetail expected)
        {
            List<SignatureDifference> differences = new List<SignatureDifference>();

            if (actual.Name != expected.Name)
            {
                differences.Add(new NameDifference(actual.Name, expected.Name));
            }

            if (actual.Type != expected.Type)
            {
                differences.Add(new TypeDifference(actual.Type, expected.Type));
            }

            if (actual.IsStatic != expected.IsStatic)
            {
                differences.Add(new StaticityDifference(actual.IsStatic, expected.IsStatic));
            }

            return differences;
        }

        /// <summary>
        /// Property parameters reuse the MethodParameter tag, as ParameterType offers only method
        /// and generic method kinds.
        /// </summary>
        private static IEnumerable<SignatureDifference> FindDifferences(PropertySignatureDetail actual, PropertySignatureDetail expected)
        {
            List<SignatureDifference> differences = new List<SignatureDifference>();

            if (!actual.Parameters.SequenceEqual(expected.Parameters))
            {
                differences.Add(new ParameterDifference(ParameterDifference.ParameterType.MethodParameter, actual.Parameters, expected.Parameters));
            }

            return differences;
        }
    }
}
