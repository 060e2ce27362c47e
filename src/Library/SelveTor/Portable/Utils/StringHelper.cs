using System.Runtime.CompilerServices;

namespace Library.SelveTor.Portable.Utils
{
    public static class StringHelper
    {
        /// <summary>
        /// The name of the calling method, for error reports.
        /// </summary>
        public static string GetMethodName([CallerMemberName] string methodName = "")
        {
            return methodName;
        }
    }
}
