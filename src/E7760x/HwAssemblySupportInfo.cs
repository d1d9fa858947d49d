/*
 * Plain data holder describing a hardware assembly: its default name, whether it has a
 * programmable FPGA, its ID, its revision and a file extension. The parameterless constructor
 * fills placeholder values "-", false, 0, 0 and "bit".
 */
namespace Keysight.ObtPhysics.NG.E7760x
{
    public class HwAssemblySupportInfo
    {
        public string DefaultAssemblyName;
        public bool HasProgrammableFpga;
        public int HwID;
        public int HwRev;
        public string FileExt;

        public HwAssemblySupportInfo()
        {
            DefaultAssemblyName = "-";
            HasProgrammableFpga = false;
            HwID = 0;
            HwRev = 0;
            FileExt = "bit";
        }

        public HwAssemblySupportInfo(string name, bool prog, int id, int rev, string fileExt = "bit")
        {
            DefaultAssemblyName = name;
            HasProgrammableFpga = prog;
            HwID = id;
            HwRev = rev;
            FileExt = fileExt;
        }


    }
}
