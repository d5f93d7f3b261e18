/*
 * A serializable package of a project, its assemblies, its dependencies and two notification
 * address strings, mapped to XML elements and attributes in one namespace. Besides the generated
 * accessors, it can collapse its dependency list so that each referenced part appears once,
 * logging the count before and the time taken after.
 */
using System;
using System.Reflection;
using System.Linq;
using log4net;
using System.Diagnostics;

namespace DependDB.Xml.Package
{
	/// <remarks/>
	[global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
	[global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
	[global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://priletor.eu/1.1/DepXML", IsNullable=true)]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.SerializableAttribute()]
	public class DependencyPackage
	{
		
		private Project projectField;
		
		private Assembly[] assembliesField;
		
		private Dependency[] dependenciesField;
		
		private string notificationToAddressesField;
		
		private string notificationCcAddressesField;
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
		[global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
		public Project Project
		{
			get
			{
				return this.projectField;
			}
			set
			{
				this.projectField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Xml.Serialization.XmlArrayAttribute(Order=1)]
		[global::System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Assembly[] Assemblies
		{
			get
			{
				return this.assembliesField;
			}
			set
			{
				this.assembliesField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[global::System.Xml.Serialization.XmlArrayAttribute(Order=2)]
		[global::System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Dependency[] Dependencies
		{
			get
			{
				return this.dependenciesField;
			}
			set
			{
				this.dependenciesField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		[global::System.Xml.Serialization.XmlAttributeAttribute()]
		public string notificationToAddresses
		{
			get
			{
				return this.notificationToAddressesField;
			}
			set
			{
				this.notificationToAddressesField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		[global::System.Xml.Serialization.XmlAttributeAttribute()]
		public string notificationCcAddresses
		{
			get
			{
				return this.notificationCcAddressesField;
			}
			set
			{
				this.notificationCcAddressesField = value;
			}
		}

        /// <summary>
        /// Replaces Dependencies with one new Dependency per distinct Referenced part, joining all
        /// their dependents and removing duplicates; only Referenced and Dependents are carried
        /// into the new objects. Example: (R,[a]), (R,[a,b]) and (S,[c]) become (R,[a,b]) and
        /// (S,[c]).
        /// </summary>
        public void GroupDependenciesByReferenced()
        {
            // Dependencies must be set, since Count() on a null array throws
            // ArgumentNullException.
            s_log.DebugFormat("Group {0} dependencies by referenced dependency part...", Dependencies.Count());

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Keys compare by the Referenced type's equality, and groups keep the order in which
            // they first appear. Distinct uses TypedDependencyPart equality, so dependents that
            // differ only in category or description collapse to the first one.
            Dependencies = Dependencies
                .GroupBy(d => d.Referenced, d => d.Dependents)
                .Select(g => new Dependency
            {
                Referenced = g.Key,
                Dependents = g.SelectMany(z => z).Distinct().ToArray()
            }).ToArray();

            sw.Stop();
            s_log.DebugFormat("Grouping finished. Took: {0}s", sw.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// One logger shared by all instances, written to only by the grouping method.
        /// </summary>
        private static readonly ILog s_log = LogManager.GetLogger(typeof(DependencyPackage));		
	}
}
