/*
 * Flat view model of one assembly's identity (name, public key token, version and culture) plus
 * its numeric Id.
 */
namespace DependDB.Web.Models
{
    public class AssemblyViewModel : IViewModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string PublicKeyToken { get; set; }

        public string Version { get; set; }

        public string Culture { get; set; }
    }
}
