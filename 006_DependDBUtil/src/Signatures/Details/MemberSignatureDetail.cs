namespace DependDB.Util.Signatures.Details
{
    /// <summary>
    /// This class represents a member signature for a certain member.
    /// </summary>
    public class MemberSignatureDetail : SignatureDetail
    {
        public string Type { get; private set; }
        public string Name { get; private set; }
        public bool IsStatic { get; private set; }

        /// <summary>
        /// A member counts as an instance member unless isStatic is given.
        /// </summary>
        public MemberSignatureDetail(string name, string type, bool isStatic = false)
        {
            Name = name;
            Type = type;
            IsStatic = isStatic;
        }
    }
}
