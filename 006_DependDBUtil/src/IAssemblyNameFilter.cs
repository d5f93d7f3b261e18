/*
 * Decides, from an assembly's name, whether that assembly is allowed.
 */
namespace DependDB.Util {
    public interface IAssemblyNameFilter {
        bool IsAllowed(string assemblyName);
    }
}
