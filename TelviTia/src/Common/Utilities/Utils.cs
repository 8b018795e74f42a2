/*
 * Static helpers with no shared state: Unix-epoch time from UTC now in seconds or milliseconds,
 * file paths resolved against the app domain base directory, WPF pack URIs for resources, and
 * random strings drawn from a Random.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace TelviTia.Common.Utilities
{
    public abstract class Utils
    {
        public static int getUnixTimestamp()
        {
            // The cast drops fractional seconds, so a moment 10.9 seconds after the epoch yields
            // 10.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static long getUnixTimestampMs()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        public static string getAbsolutePathFromRelative(string relativePath)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }

        public static Uri getAbsoluteResourceUri(string relativePath, bool limitToAssembly = false, AssemblyName asmName = null)
        {
            // With limitToAssembly set, the URI names the assembly and its version, and a null
            // asmName falls back to the executing assembly.
            if (limitToAssembly)
            {
                if (asmName == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    asmName = assembly.GetName();
                }

                return new Uri("pack://application:,,,/" + asmName.Name + ";v" + asmName.Version.ToString()
                    + ";component/" + relativePath, UriKind.Absolute);
            }
            return new Uri("pack://application:,,,/;;component/" + relativePath, UriKind.Absolute);
        }

        /// <param name="length">length of string to be generated</param>
        /// <param name="usedChars">all chars that shopuld be used to generate string</param>
        public static string getInsecureRandomString(int length, Random random = null, string usedChars = "abcdefghijklmnopqrstuvwxyz0123456789")
        {
            if (random == null) random = new Random();
            // Each of the length copies of usedChars gives up one randomly chosen character, so a
            // length of 0 gives an empty string.
            return new string(Enumerable.Repeat(usedChars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
