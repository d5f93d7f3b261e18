/*
 * Base for sender parts, with the type label "Sender" and a boolean parameter bound under the name
 * "compress".
 */
using System.ComponentModel.Composition;
using DependDB.Xml.Package;

namespace DependDB.BuildProcessor.Base.Senders
{
    public abstract class Sender : Part, ISender
    {
        public abstract void SendResults(DependencyPackage xml);

        /// <summary>
        /// Not marked optional, so ParameterHelper.IsOptional reports it as required.
        /// </summary>
        [Parameter("compress")]
        public bool Compress { get; set; }

        public override string Type
        {
            get { return "Sender"; }
        }
    }
}
