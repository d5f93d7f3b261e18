/*
 * Contract for parts that deliver a finished DependencyPackage as results.
 */
using DependDB.Xml.Package;

namespace DependDB.BuildProcessor.Base.Senders
{
    public interface ISender : IPart
    {
        void SendResults(DependencyPackage xml);
    }
}
