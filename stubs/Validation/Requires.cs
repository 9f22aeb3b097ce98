// Stand-in for the Solribex.Validation library: the argument checks the views call.
using System;

namespace Solribex.Validation
{
    public static class Requires
    {
        public static void Argument(bool condition, string message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }

        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
        }
    }
}
