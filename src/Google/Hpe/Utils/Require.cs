using System;

namespace Google.Hpe.Utils
{
    /// <summary>
    /// Argument checks
    /// </summary>
    public static class Require
    {
        /// <summary>
        /// Returns the value, or throws ArgumentNullException when it is null
        /// </summary>
        public static T NotNull<T>(T value) where T : class
        {
            return value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
