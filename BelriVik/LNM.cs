/*
 * GetLnmPath always returns an empty string.
 */
using Microsoft.Win32;

namespace BelriVik
{
    public static class LNM
    {
        public static string GetLnmPath()
        {

            return "";
        }
    }
}
