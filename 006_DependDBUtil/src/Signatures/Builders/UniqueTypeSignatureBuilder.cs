/*
 * Writes and reads type signatures built from the namespace, a '.', each enclosing type followed
 * by '+', the type name, and '`' with the count for generic types. The four values come from
 * subclass overrides of the getters or from ParseSignature, which fills the private fields that
 * the default getters return. GetSignatureDetail packs the same values into a TypeSignatureDetail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DependDB.Util.Signatures.Details;
using DependDB.Util.Signatures.Parsers;

namespace DependDB.Util.Signatures.Builders {
	public abstract class UniqueTypeSignatureBuilder : BaseUniqueSignatureParser, IUniqueSignatureBuilder<TypeSignatureDetail> {
		private readonly ICollection<string> _enclosingTypeNames = new List<string>();
		private string _namespace;
		private string _typeName;
		private int? _genericParameterCount;

		/// <summary>
		/// Throws until a signature has been parsed. It also throws when the parsed namespace is
		/// empty or whitespace.
		/// </summary>
		protected virtual string GetNamespace() {
			if(string.IsNullOrWhiteSpace(_namespace)) {
				throw new InvalidOperationException("The signature builder needs to override GetNamespace() or parse an existing signature");
			}
			return _namespace;
		}

		protected virtual IEnumerable<string> GetEnclosingTypeNames() {
			if(_enclosingTypeNames == null) {
				throw new InvalidOperationException("The signature builder needs to override GetEnclosingTypeNames() or parse an existing signature");
			}
			return _enclosingTypeNames;
		}

		protected virtual string GetTypeName() {
			if(string.IsNullOrWhiteSpace(_typeName)) {
				throw new InvalidOperationException("The signature builder needs to override GetTypeName() or parse an existing signature");
			}
			return _typeName;
		}

		/// <summary>
		/// The count is null until ParseSignature runs. Parsing always sets it, to 0 when there is
		/// no '`' part.
		/// </summary>
		protected virtual int GetGenericParameterCount() {
			if(!_genericParameterCount.HasValue) {
				throw new InvalidOperationException("The signature builder needs to override GetGenericParameterCount() or parse an existing signature");
			}
			return _genericParameterCount.Value;
		}

		/// <summary>
		/// Example: namespace "A.B", enclosing ["Outer"], name "Inner" and count 2 give
		/// "A.B.Outer+Inner`2". With a count of 0, the '`' part is left out.
		/// </summary>
		public string GetSignature() {
			StringBuilder sb = new StringBuilder();
			sb.Append(GetNamespace());
			sb.Append('.');
			foreach(string enclosingTypeName in GetEnclosingTypeNames()) {
				sb.Append(enclosingTypeName);
				sb.Append('+');
			}
			sb.Append(GetTypeName());
			int genericParameterCount = GetGenericParameterCount();
			if(genericParameterCount > 0) {
				sb.Append('`');
				sb.Append(genericParameterCount);
			}
			return sb.ToString();
		}

		public override void ParseSignature(string signature) {
			base.ParseSignature(signature);
			// The cursor starts over, so a reused builder reads the new signature from its start.
			ResetPosition();
			_namespace = MoveLast(".", true);
			// Cleared first so that enclosing names from an earlier parse do not carry over.
			_enclosingTypeNames.Clear();
			// Each '+'-terminated part is one enclosing type, kept in the order in which it
			// appears.
			while(TryFetchNext("+", true)) {
				_enclosingTypeNames.Add(FetchedPart);
			}
			if(TryFetchNext("`", true)) {
				_typeName = FetchedPart;
				// Int32.Parse throws FormatException when the text after '`' is not a number.
				int genericParameterCount = Int32.Parse(MoveNext(null, true));
				_genericParameterCount = genericParameterCount;
			} else {
				_typeName = MoveNext(null, true);
				_genericParameterCount = 0;
			}
		}

		public TypeSignatureDetail GetSignatureDetail() {
			// A copy of the enclosing type names, so parsing another signature leaves the detail as it is.
			return new TypeSignatureDetail(GetNamespace(), new List<string>(GetEnclosingTypeNames()), GetTypeName(), GetGenericParameterCount());
		}
	}
}
