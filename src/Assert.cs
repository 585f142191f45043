/*
 * Checks of the client's own assumptions: in a debug build a failed check stops in the debugger
 * or shows the assertion dialog; a release build ignores them.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace melleVan
{
    public static class Assert
    {
        [Conditional("DEBUG")]
        public static void Break(string message)
        {
            Debug.Fail(message);
        }

        [Conditional("DEBUG")]
        public static void AreEqual<T>(T expected, T actual)
        {
            Debug.Assert(EqualityComparer<T>.Default.Equals(expected, actual), string.Format("Expected {0}, found {1}", expected, actual));
        }
    }
}
