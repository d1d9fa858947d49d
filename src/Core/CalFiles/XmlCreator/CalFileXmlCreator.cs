using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Keysight.ObtPhysics.NG.Core.CalFiles.XmlCreator
{
    /// <summary>
    /// Creates cal files from a cal-file definition:
    /// &lt;CalFiles&gt;&lt;CalFile number="8010" name="..." rows="16" cols="4" subTables="1" kind="Factory" /&gt;&lt;/CalFiles&gt;
    /// </summary>
    public static class CalFileXmlCreator
    {
        /// <summary>
        /// One CalFileArray per definition element, numbered number + fileOffset. The stream is read from its
        /// start at every call (one definition serves every head). With isFlash every file is a flash file, laid
        /// out in definition order from address 0, each on a 4096-byte boundary. A bad element is reported in
        /// errList and skipped.
        /// </summary>
        /// <param name="logicalId">Head the files belong to (-1: base box); named in errors</param>
        public static List<CalFile> CreateCalFiles(Stream xmlStream, string basePath, string primaryDirectory, CalFileDefaultStream defaultStream,
            List<string> errList, int fileOffset, bool isFlash, int logicalId)
        {
            if (xmlStream == null)
            {
                throw new ArgumentNullException("xmlStream", "cal-file definition not found");
            }
            // Each call rewinds the stream, because the previous head's call left it at its end.
            xmlStream.Position = 0;
            XDocument doc;
            // CloseInput = false leaves the caller's stream open for the next head's call.
            using (XmlReader reader = XmlReader.Create(xmlStream, new XmlReaderSettings { CloseInput = false }))
            {
                doc = XDocument.Load(reader);
            }

            List<CalFile> files = new List<CalFile>();
            // Only files that were created take flash space, so a skipped element moves every
            // later address. Example: regions of 4096 and 8192 bytes give addresses 0 and 4096,
            // and the next file starts at 12288.
            uint flashAddress = 0;
            foreach (XElement element in doc.Root.Elements("CalFile"))
            {
                try
                {
                    // Example: number 8010 with fileOffset 1000 gives file 9010.
                    int number = IntAttribute(element, "number", null) + fileOffset;
                    string name = (string)element.Attribute("name");
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new FormatException("no name");
                    }
                    int rows = IntAttribute(element, "rows", null);
                    int cols = IntAttribute(element, "cols", null);
                    // subTables falls back to 1 when absent, while number, rows and cols are
                    // required.
                    int subTables = IntAttribute(element, "subTables", 1);
                    CalFileKind kind;
                    // Enum.TryParse is case-sensitive and also accepts numeric text, and None is
                    // refused explicitly.
                    if (!Enum.TryParse((string)element.Attribute("kind"), out kind) || kind == CalFileKind.None)
                    {
                        throw new FormatException("kind is not Alignment, Factory or Output");
                    }

                    CalFileArray file = new CalFileArray(name, number, rows, cols, subTables, kind, basePath, primaryDirectory, defaultStream);
                    if (isFlash)
                    {
                        file.IsFlashFile = true;
                        file.FlashAddress = flashAddress;
                        file.FlashRegionSize = CalFileArray.FlashRegionBytes(name, file.Size);
                        flashAddress += file.FlashRegionSize;
                    }
                    files.Add(file);
                }
                catch (Exception ex)
                {
                    errList.Add(string.Format("Cal-file definition (head {0}) {1}: {2}", logicalId, element.ToString(SaveOptions.DisableFormatting), ex.Message));
                }
            }
            return files;
        }

        private static int IntAttribute(XElement element, string name, int? defaultValue)
        {
            string text = (string)element.Attribute(name);
            // Only a missing attribute takes the default. An empty value fails the parse, and so
            // does a missing required one, since its text is null.
            if (text == null && defaultValue.HasValue)
            {
                return defaultValue.Value;
            }
            int value;
            // Zero passes and negative numbers are refused, so the file number is checked before
            // fileOffset is added.
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new FormatException(string.Format("{0} is not a number of 0 or more", name));
            }
            return value;
        }
    }
}
