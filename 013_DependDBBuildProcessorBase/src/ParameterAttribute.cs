/*
 * Marks a property as a part parameter, with an optional name, an optionality flag and a converter
 * type.
 */
using System;
using DependDB.BuildProcessor.Base.Converters;
using DependDB.Util;

namespace DependDB.BuildProcessor.Base
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ParameterAttribute : Attribute
    {
        public string Name { get; private set; }

        public bool IsOptional { get; set; }

        public Type Converter { get; set; }
        
        /// <summary>
        /// A null name makes ParameterHelper fall back to the property's own name.
        /// </summary>
        public ParameterAttribute(string name = null)
        {
            Name = name;
        }
    }
}
