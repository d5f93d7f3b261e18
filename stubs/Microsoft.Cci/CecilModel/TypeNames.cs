// Stand-in for the CCI metadata and code model (no registry serves it): formats Mono.Cecil types in the name
// format DependDB's signature parsers read back, and compares method signatures for override and interface lookup.
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace Microsoft.Cci.CecilModel
{
    internal static class TypeNames
    {
        public static string Format(TypeReference type, bool withParameters)
        {
            var specification = type as TypeSpecification;
            if (type is GenericParameter)
                return type.Name;
            if (type is ArrayType)
                return Format(specification.ElementType, withParameters) + "[" + new string(',', ((ArrayType)type).Rank - 1) + "]";
            if (type is ByReferenceType)
                return Format(specification.ElementType, withParameters) + "&";
            if (type is PointerType)
                return Format(specification.ElementType, withParameters) + "*";
            var instance = type as GenericInstanceType;
            if (instance != null)
                return Named(instance.ElementType, withParameters ? instance.GenericArguments.Select(a => Format(a, true)).ToList() : null);
            if (specification != null)
                return Format(specification.ElementType, withParameters);
            return Named(type, withParameters ? type.GenericParameters.Select(p => p.Name).ToList() : null);
        }

        /// <summary>
        /// Each nesting level takes as many of the flat argument list as its arity suffix says, outermost first.
        /// </summary>
        private static string Named(TypeReference type, IList<string> arguments)
        {
            int used = 0;
            return Named(type, arguments, ref used);
        }

        private static string Named(TypeReference type, IList<string> arguments, ref int used)
        {
            var prefix = type.DeclaringType != null
                ? Named(type.DeclaringType, arguments, ref used) + "+"
                : (string.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace + ".");
            var name = type.Name;
            int arity = 0, tick = name.IndexOf('`');
            if (tick >= 0)
            {
                int.TryParse(name.Substring(tick + 1), out arity);
                name = name.Substring(0, tick);
            }
            if (arguments == null || arity == 0 || used + arity > arguments.Count)
                return prefix + name;
            var own = string.Join(",", arguments.Skip(used).Take(arity));
            used += arity;
            return prefix + name + "<" + own + ">";
        }
    }

    internal static class Signatures
    {
        public static MethodDefinition FindOverridden(MethodDefinition method)
        {
            var baseReference = method.DeclaringType.BaseType;
            var context = method.DeclaringType as TypeReference;
            while (baseReference != null)
            {
                baseReference = Inflate(baseReference, context as GenericInstanceType);
                var baseType = baseReference.Resolve();
                if (baseType == null)
                    return null;
                var match = baseType.Methods.FirstOrDefault(m => m.IsVirtual && Matches(method, m, baseReference as GenericInstanceType));
                if (match != null)
                    return match;
                context = baseReference;
                baseReference = baseType.BaseType;
            }
            return null;
        }

        public static IEnumerable<MethodDefinition> FindImplemented(MethodDefinition method)
        {
            foreach (var implementation in method.DeclaringType.Interfaces)
            {
                var interfaceType = implementation.InterfaceType.Resolve();
                if (interfaceType == null)
                    continue;
                foreach (var candidate in interfaceType.Methods.Where(m => Matches(method, m, implementation.InterfaceType as GenericInstanceType)))
                    yield return candidate;
            }
        }

        /// <summary>Same name, generic arity, return and parameter types, the candidate's type parameters bound by context.</summary>
        private static bool Matches(MethodDefinition method, MethodDefinition candidate, GenericInstanceType context)
        {
            return method.Name == candidate.Name
                && method.GenericParameters.Count == candidate.GenericParameters.Count
                && method.Parameters.Count == candidate.Parameters.Count
                && Key(method.ReturnType) == Key(Inflate(candidate.ReturnType, context))
                && method.Parameters.Select(p => Key(p.ParameterType))
                       .SequenceEqual(candidate.Parameters.Select(p => Key(Inflate(p.ParameterType, context))));
        }

        private static string Key(TypeReference type)
        {
            var parameter = type as GenericParameter;
            if (parameter != null && parameter.Type == GenericParameterType.Method)
                return "!!" + parameter.Position;
            var instance = type as GenericInstanceType;
            if (instance != null)
                return instance.ElementType.FullName + "<" + string.Join(",", instance.GenericArguments.Select(Key)) + ">";
            var specification = type as TypeSpecification;
            if (specification != null)
                return Key(specification.ElementType) + "/" + type.GetType().Name;
            return type.FullName;
        }

        /// <summary>Replaces the type parameters of the context's generic type by the context's arguments.</summary>
        private static TypeReference Inflate(TypeReference type, GenericInstanceType context)
        {
            if (context == null)
                return type;
            var parameter = type as GenericParameter;
            if (parameter != null)
                return parameter.Type == GenericParameterType.Type && parameter.Position < context.GenericArguments.Count
                    ? context.GenericArguments[parameter.Position] : type;
            var instance = type as GenericInstanceType;
            if (instance != null)
            {
                var inflated = new GenericInstanceType(instance.ElementType);
                foreach (var argument in instance.GenericArguments)
                    inflated.GenericArguments.Add(Inflate(argument, context));
                return inflated;
            }
            if (type is ArrayType)
                return new ArrayType(Inflate(((ArrayType)type).ElementType, context), ((ArrayType)type).Rank);
            if (type is ByReferenceType)
                return new ByReferenceType(Inflate(((ByReferenceType)type).ElementType, context));
            if (type is PointerType)
                return new PointerType(Inflate(((PointerType)type).ElementType, context));
            return type;
        }
    }
}
