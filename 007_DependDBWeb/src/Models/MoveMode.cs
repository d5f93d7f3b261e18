/*
 * Enumerates two choices: reuse an existing target or create a new one.
 */
namespace DependDB.Web.Models
{
    public enum MoveMode
    {
        UseExisting,
        CreateNew
    }
}
