/*
 * Debug contract that reaches latches, testpoints and calibration tables by name or table number;
 * each member returns a bool and passes its results through out parameters.
 */
namespace Keysight.ObtPhysics.NG.E7760x
{
    public interface IServerDebugSupport
    {
        // Latches
        bool GetLatchNames(out string[] names);
        bool WriteLatchLock(string name, bool state);
        bool WriteLatch(string name, ulong value);
        bool ReadLatch(string name, out ulong value);
        bool ReadLatchLock(string name, out bool state);

        // Testpoints
        bool GetTestpointNames(out string[] names);
        bool ReadTestpoint(string name, out double value);

        // Cal tables
        bool ReadCalTable(int table, int index, out double value);
        /// <summary>
        /// Range overloads take a start and end index in place of a single index.
        /// </summary>
        bool ReadCalTable(int table, int startIndex, int endIndex, out double[] values);
        bool WriteCalTable(int table, int index, double value);
        bool WriteCalTable(int table, int startIndex, int endIndex, double[] values);
        /// <summary>
        /// Applies one CalTableOp (Load, Store, Default or Import) to a table, with error text in
        /// errStr.
        /// </summary>
        bool ManageCalTable(int table, CalTableOp operation, out string errStr);
    }
}
