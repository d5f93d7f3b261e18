namespace DependDB.Util.Caching {
	/// <summary>
	/// Receives cache events so it can decide which keys to evict.
	/// </summary>
	public interface ICachingStrategy<TK> {
		void Register(Cache<TK> cache);
		void NotifyElementAdded(TK key, object value);
		void NotifyElementAccessed(TK key);
		void NotifyElementRemoved(TK key);
		void NotifyElementsCleared();
	}
}
