namespace DependDB.Util {
	/// <summary>
	/// Byte values are stored, so existing numbers must not change.
	/// </summary>
	public enum RelevancyStatus : byte {
		RelevantForQueries = 1,
		NonCleanupable = 2,
		Cleanupable = 3
	}
}
