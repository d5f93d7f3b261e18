/*
 * Assembles a method signature from values supplied by subclasses: a static flag, the type from
 * GetFullyQualifiedType, the name, the method's generic parameters and the parameter types. The
 * same values also fill a MethodSignatureDetail.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DependDB.Util.Signatures.Details;

namespace DependDB.Util.Signatures.Builders {
	public abstract class UniqueMethodSignatureBuilder : UniqueParameterizedSignatureBuilder<MethodSignatureDetail> {
		/// <summary>
		/// The result is "static " when static, the formatted type, a space, the name, `N when
		/// there are N generic parameters, and then the formatted parameter types in parentheses.
		/// For example, a method with one type parameter and two parameters ends in "`1(A, B)".
		/// </summary>
		public override string GetSignature() {
			StringBuilder sb = new StringBuilder();
			sb.Append(IsStatic() ? "static " : "");
			AppendType(sb, GetFullyQualifiedType());
			sb.Append(' ');
			sb.Append(GetName());
			int genericMethodParameters = GetGenericMethodParameters().Count();
			if(genericMethodParameters > 0) {
				sb.Append('`');
				sb.Append(genericMethodParameters);
			}
			sb.Append('(');
			AppendParameterTypes(sb);
			sb.Append(')');
			return sb.ToString();
		}

		public abstract IEnumerable<string> GetGenericMethodParameters();

		public override MethodSignatureDetail GetSignatureDetail() {
			return new MethodSignatureDetail(GetName(), GetFullyQualifiedType(), IsStatic(), 
				GetParameters(), GetGenericMethodParameters());
		}

		private void AppendParameterTypes(StringBuilder sb) {
			foreach(string parameter in GetParameters()) {
				AppendType(sb, parameter);
				sb.Append(", ");
			}
			if(GetParameters().Any()) {
				// Removes the ", " left after the last parameter. With no parameters nothing was
				// appended, giving "()".
				sb.Remove(sb.Length - 2, 2);
			}
		}

		protected override string FormatTypeName(string typeName) {
			// Adds the method's own generic parameters, with the "!!" marker, on top of the base
			// formatting.
			return FormatTypeName(base.FormatTypeName(typeName), GetGenericMethodParameters(), "!!");
		}

		private void AppendType(StringBuilder sb, string typeName) {
			sb.Append(FormatTypeName(typeName));
		}
	}
}
