/*
 * Runs the detail query of its base class with SearchRecursively turned off; everything else is
 * inherited.
 */
namespace DependDB.WebService.Queries {
    using DependDB.WebService.Interfaces;
    using DependDB.Xml.Detail;

    public class NeighborQuery : DetailQuery {
        public NeighborQuery(IWebserviceEntityRepository repo) : base(repo) { }

        protected override bool SearchRecursively { get { return false; } }
    }
}
