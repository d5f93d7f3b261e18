/*
 * Adapts IConverter to string input by casting the object argument and passing it to the
 * subclass's Convert.
 */
using System;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.Util;

namespace DependDB.BuildProcessor.Base.Converters
{
    public abstract class StringConverter : IConverter
    {
        protected abstract object Convert(string value);

        public object Convert(object value)
        {
            // A non-string argument throws InvalidCastException; null passes through as null.
            return Convert((string)value);
        }
    }
}
