// Stand-in for the physics server's framework: the platform base class that the server loads and calls.
// The server's own work around these calls (PIM deployment, UI, licensing) is not part of this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.PhysicsServices;
using Agilent.SAPhysics.AssemblyUpdate;
using Agilent.SAPhysics.VersionInformation;

namespace Keysight.ObtPhysics
{
    /// <summary>
    /// A hardware platform as the physics server drives it.
    /// </summary>
    public abstract class DynamicPlatform
    {
        public abstract bool BuildHardwarePlatform(string path, List<string> errors, SourceLevels debugLevelSource, string[] options, string modelName = "");

        /// <summary>
        /// Called once the platform is built; nothing is left for the server's part here.
        /// </summary>
        public virtual void LateInit(List<string> errors)
        {
        }

        public abstract void CheckForSpecificErrors(out bool fpgaVersionMismatch);
        public abstract void PlatformFinalShutdown();
        public abstract PimObject GetPim(HwDeploymentType type);
        public abstract IEnumerable<PimObject> GetAllPims();
        public abstract IPimLatchAccess GetLatch(string latchName);
        public abstract List<string> GetAllLatchNames();
        public abstract IPimDiagCalDataAccess GetCalDataAccess(int calFileNumber);
        public abstract void ResetAllCalData(CalFileResetType level);
        public abstract void GetHardwareAssemblies(ArrayList hardwareAssemblies);
        public abstract void UpdateAssemblyHeader(HardwareAssembly assembly);
        public abstract void FindProgramableAssemblies(List<string> errList, ArrayList potentialTargets);
        public abstract bool ProgramFpga(TargetAssembly target, string fileName);
        public abstract string[] FindAllTestPoints();
        public abstract bool MeasureTestPoint(string name, out double value);
        public abstract bool RunSelfTests(int level, string reportName);
        public abstract void UpdateThermometersAndTemperatures(out string[] thermometerList, out double[] tempSensorShadowValueList);
        public abstract void SetTraceLevel(SourceLevels debugLevelSource);
    }

    /// <summary>
    /// How much of the cal data a reset reloads or defaults. The debug interface's names are aliases of the platform's.
    /// </summary>
    public enum CalFileResetType
    {
        ReloadFilesOnly,
        UpdateAlignmentCalData,
        UpdateFactoryCalData,
        UpdateOutputCalData,
        UpdateAllCalData,
        Default = UpdateOutputCalData,
        PurgeDataAll = UpdateAllCalData,
        PurgeDataAlignment = UpdateAlignmentCalData,
        PurgeDataFactory = UpdateFactoryCalData,
        CreateNew = ReloadFilesOnly,
    }
}
