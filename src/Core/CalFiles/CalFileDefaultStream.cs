using System.IO;
using System.Reflection;

namespace Keysight.ObtPhysics.NG.Core.CalFiles
{
    /// <summary>
    /// Reads default cal data from an assembly's embedded resources: &lt;prefix&gt;&lt;sub-folder&gt;.&lt;name&gt;.cal
    /// with the primary prefix and sub-folder first, then &lt;secondary prefix&gt;&lt;name&gt;.cal.
    /// </summary>
    public class CalFileDefaultStream
    {
        private readonly Assembly m_assembly;
        private string m_primaryPrefix;
        private string m_secondaryPrefix;
        private string m_primarySubDirectory = "";

        /// <summary>
        /// Both prefixes set to prefix, no sub-folder.
        /// </summary>
        public CalFileDefaultStream(Assembly assembly, string prefix)
        {
            m_assembly = assembly;
            m_primaryPrefix = prefix;
            m_secondaryPrefix = prefix;
        }

        public void SetPrefixes(string primaryPrefix, string secondaryPrefix)
        {
            m_primaryPrefix = primaryPrefix;
            m_secondaryPrefix = secondaryPrefix;
        }

        /// <summary>
        /// The sub-folder of the primary prefix (e.g. RH213, RH233_1).
        /// </summary>
        public void SetPrimarySubDirectory(string subDirectory)
        {
            m_primarySubDirectory = subDirectory;
        }

        /// <summary>
        /// The default text of the named cal file, or null when none ships.
        /// </summary>
        internal string ReadDefault(string fileName)
        {
            // Without a sub-folder the primary name is prefix + name + ".cal". With equal prefixes
            // both names are then the same, and that resource is looked up twice. Example: prefix
            // "A.", sub-folder "RH213", name "x" gives "A.RH213.x.cal", then "A.x.cal".
            string primary = m_primaryPrefix + (string.IsNullOrEmpty(m_primarySubDirectory) ? "" : m_primarySubDirectory + ".") + fileName + ".cal";
            string secondary = m_secondaryPrefix + fileName + ".cal";
            foreach (string resourceName in new string[] { primary, secondary })
            {
                // GetManifestResourceStream returns null for a name the assembly does not embed,
                // and using accepts a null stream.
                using (Stream stream = m_assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            // The first name found wins, so the secondary name is read only when
                            // the primary one is absent.
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            // Null means neither name is embedded.
            return null;
        }
    }
}
