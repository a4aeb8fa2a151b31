/*
 * Reads the text of an embedded resource, picked by how its name ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EksportPOSNet
{
    public static class Resources
    {
        /// <summary>
        /// Takes the first manifest resource whose name, without its last extension, ends with
        /// resName, so a longer name with that suffix also matches. Returns an empty string when
        /// nothing matches.
        /// </summary>
        public static string GetString(string resName)
        {
            var res = Assembly.GetExecutingAssembly()
                              .GetManifestResourceNames()
                              .FirstOrDefault(str => Path.GetFileNameWithoutExtension(str).EndsWith(resName));

            if (!String.IsNullOrEmpty(res))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(res))
                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
            else
                return "";
        }
    }
}
