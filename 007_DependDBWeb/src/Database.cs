using System;

namespace DependDB.Web
{
    /// <summary>
    /// The repository that view models validate against (ProjectBranchViewModel.Validate). Each
    /// thread creates its own on first use, since a repository must not be shared across threads.
    /// </summary>
    public static class Database
    {
        [ThreadStatic]
        private static IWebInterfaceEntityRepository s_repository;

        public static IWebInterfaceEntityRepository Repository
        {
            get { return s_repository ?? (s_repository = new WebInterfaceEntityRepository()); }
        }
    }
}
