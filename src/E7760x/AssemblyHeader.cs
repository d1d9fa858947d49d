using System;
using System.Text;
using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Common static class for all Analog IF, ADC, DAC and RF Head hardware board flash header parsing. 
    /// A headers property is made up of PROD, flashType, BoardId, Rev, ITbits.
    /// Everything is associated with cat2RO (.H32 header format).
    /// PROD - Keysight Product name
    /// flashType - MT25QU512 etc
    /// BoardId - Board Number
    /// Rev - Revision of the board
    /// </summary>

    static public class AssemblyHeader
    {
        /// <summary>
        /// Static method for uniform comma-delimited board header format.  Just invokes 
        ///  the header read which will update itself if needed.
        /// The script 'Flash_History' requires this data to be sent from SW as needed.
        /// </summary>
        static public string GetAssemblyHeader(WbuBoardInfo info)
        {
            info.RefreshBoardHeaderIfNeeded();
            // An invalid header gives an empty string with no fields at all, not a line of empty
            // fields.
            if (!info.HeaderValid)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            string tempName = info.Name;
            ushort revision = info.HardwareRevision;
            // The upper bits hold the revision number and the low 5 bits the upgrade level; e.g.
            // 195 is written as "6,3".
            sb.Append(revision >> 5);
            sb.Append(",");
            sb.Append(revision & 0x1f);
            sb.Append(",");
            sb.Append(info.PartNumber);
            sb.Append(",");
            sb.Append(info.SerialNumber);
            sb.Append(",");
            sb.Append(info.MaterialRevision);
            sb.Append(",");
            sb.Append(info.OfRevision);
            sb.Append(",");
            sb.Append(tempName);
            sb.Append(",");
            sb.Append(info.OptionFlags);
            sb.Append(",");
            sb.Append(0); // DateCode - currently not used.  if restored, need to pass back from the Board Write method.
            return sb.ToString();
        }



        // Argument for SetHardwareHeader().
        // PartNumber, SerialNumber, and MaterialRevision need to contain an 'O' for overwrite.  Other arguments don't.
        // 6310,3,O6310-69020,O1855-09691,OKKB1,A,None,0

        static public void SetAssemblyHeader(WbuBoardInfo info, string headerString)
        {
            // At least eight fields are required, or indexing throws. Field 5 must not be empty,
            // since its first character is read.
            var newData = headerString.Split(',');

            // Revision encoded as revision number then the hardware upgrade level.
            UInt16 majorRev = Convert.ToUInt16(Int32.Parse(newData[0]));
            UInt16 minorRev = Convert.ToUInt16(newData[1]);
            // The major revision keeps 11 bits and the minor keeps 5, the reverse of the split in
            // GetAssemblyHeader; e.g. 6,3 packs to (6 << 5) | 3 = 195.
            UInt16 pendingRevision = (UInt16)((majorRev & 0x07ff) << 5 | minorRev & 0x1f);

            info.PendingHardwareRevision = pendingRevision;
            info.PendingPartNumber = newData[2];
            info.PendingSerialNumber = newData[3];
            info.PendingMaterialRevision = newData[4];
            info.PendingOfRevision = newData[5][0]; // First character only
            info.PendingName = newData[6];
            UInt16 pendingOptions = 0;
            // Option flags that cannot be parsed are stored as 0 instead of failing the whole
            // header.
            if (!UInt16.TryParse(newData[7], out pendingOptions))
            {
                pendingOptions = 0;
            }
            info.PendingOptionFlags = pendingOptions;
            

            // Every Pending* field is assigned above, so this single write sees the complete new
            // header.
            info.BoardWrite(true); // Write out changes.  If skipNameReplace is false, this will look like the assembly name is missing the first time through.

        }

        /// <summary>
        /// Null, empty, "-" and "None" are replaced by the configured default name in parentheses.
        /// Any other name is returned unchanged.
        /// </summary>
        static private string GetValidAssemblyName(int hwId, string name)
        {
            string defaultName = HwSystemConfig.GetAssemblyName(hwId);
            if ((name == null) || (name == "") || (name == "-") || (name == "None"))
            {
                return "(" + defaultName + ")";
            }
            return name;
        }
    }
}
