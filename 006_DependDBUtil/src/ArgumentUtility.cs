/*
 * Guards method arguments: CheckNotNull throws ArgumentNullException for null, and
 * CheckNotNullOrEmpty also throws ArgumentEmptyException for a zero-length string.
 */
using System;

namespace DependDB.Util
{
    public class ArgumentEmptyException : Exception
    {
        public ArgumentEmptyException(string argumentName)
            : base(String.Format("Argument '{0}' was empty!", argumentName))
        {
            // Runs after the message is built; an empty name throws another ArgumentEmptyException
            // named "argumentName", which is non-empty, so the check stops there.
            ArgumentUtility.CheckNotNullOrEmpty("argumentName", argumentName);
        }
    }

    public static class ArgumentUtility
    {
        public static void CheckNotNull(string argumentName, object actualValue)
        {
            if (actualValue == null)
                throw new ArgumentNullException(argumentName);
        }

        public static void CheckNotNullOrEmpty(string argumentName, string actualValue)
        {
            CheckNotNull(argumentName, actualValue);
            if (actualValue.Length == 0)
                throw new ArgumentEmptyException(argumentName);
        }
    }
}
