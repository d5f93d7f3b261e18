namespace DependDB.SourceLocator
{
}
