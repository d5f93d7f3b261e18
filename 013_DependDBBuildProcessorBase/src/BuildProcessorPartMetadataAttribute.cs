/*
 * Marks a class as a MEF export under the IBuildProcessorPartMetadata contract; as a metadata
 * attribute, it also supplies the Name that the interface exposes.
 */
using System;
using System.ComponentModel.Composition;

namespace DependDB.BuildProcessor.Base
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class BuildProcessorPartMetadataAttribute : ExportAttribute, IBuildProcessorPartMetadata
    {
        public BuildProcessorPartMetadataAttribute(string name)
            : base(typeof(IBuildProcessorPartMetadata))
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
