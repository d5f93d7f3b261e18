namespace DependDB.Util {
	/// <summary>
	/// The attribute marks the database column type used for this enum.
	/// </summary>
	[EnumDatabaseType(typeof(string))]
	public enum MemberTypeEnum {
		None,
		Method,
		Property,
		Event,
		Field,
		/// <summary>A member of no particular kind (a member reference, see ElementIdentifier.BelongsTo).</summary>
		Member
	}
}
