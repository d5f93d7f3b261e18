/*
 * Four relevancy levels, stored in one byte and numbered zero to three.
 */
namespace DependDB.Util {
	public enum RelevancyStatus : byte {
		Irrelevant = 0,
		RelevantForQueries = 1,
		NonCleanupable = 2,
		Cleanupable = 3
	}
}
