/*
 * Exposes debug operations on named latches, test points and calibration tables by forwarding each
 * request to the DynamicPlatform given at construction. When a latch or cal-data accessor is
 * missing, the methods return false with a zeroed or null out value instead of throwing.
 * ManageCalTable dispatches load, store, import and default operations on calibration tables.
 * Under the Default operation, negative table numbers act as codes for platform-wide resets.
 * HwAssemblyKey is a plain slot and subaddress pair.
 */
using System;
using Agilent.Physics.Logging;
using System.Diagnostics;
using Keysight.ObtPhysics;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Struct for querying unique hardware addresses.
    /// </summary>
    public struct HwAssemblyKey
    {
        public int Slot;
        public int Subaddr;

        public HwAssemblyKey(int slot, int subaddr)
        {
            Slot = slot;
            Subaddr = subaddr;
        }
    }

    /// <summary>
    /// Provides servers the ability to inject code to perform debugging tasks via the IXD.
    /// This class simply delegates functionality to the platform object.
    /// </summary>
    public class ServerDebugSupport : IServerDebugSupport
    {
        /// <summary>
        /// This single platform reference is used by every method, and the class stores nothing
        /// else.
        /// </summary>
        private DynamicPlatform m_platform;

        public ServerDebugSupport(DynamicPlatform platform)
        {
            m_platform = platform;
        }

        public bool GetLatchNames(out string[] names)
        {
            var latchNames = m_platform.GetAllLatchNames();
            if (latchNames == null)
            {
                names = null;
                return false;
            }
            // Copies the platform's collection into a new array for the caller.
            names = latchNames.ToArray();
            return true;
        }

        public bool WriteLatchLock(string name, bool state)
        {
            var latch = m_platform.GetLatch(name);
            if (latch == null)
                return false;
            latch.Lock = state;
            return true;
        }

        public bool WriteLatch(string name, ulong value)
        {
            var latch = m_platform.GetLatch(name);
            if (latch == null)
                return false;
            latch.Set(value);
            return true;
        }

        public bool ReadLatch(string name, out ulong value)
        {
            var latch = m_platform.GetLatch(name);
            if (latch == null)
            {
                value = 0;
                return false;
            }
            value = latch.Value;
            return true;
        }

        public bool ReadLatchLock(string name, out bool state)
        {
            var latch = m_platform.GetLatch(name);
            if (latch == null)
            {
                state = false;
                return false;
            }
            state = latch.Lock;
            return true;
        }




        public bool GetTestpointNames(out string[] names)
        {
            // Returns true whatever FindAllTestPoints gives back, so callers have to check names
            // themselves.
            names = m_platform.FindAllTestPoints();
            return true;
        }

        public bool ReadTestpoint(string name, out double value)
        {
            // Both the success flag and the measured value come straight from the platform.
            return m_platform.MeasureTestPoint(name, out value);
        }


        // Calibration file access functions

        public bool ReadCalTable(int table, int index, out double value)
        {
            // The accessor is looked up per table number, so one table can be missing while others
            // work; a null accessor yields value 0 and false.
            var diagCal = m_platform.GetCalDataAccess(table);
            // Return error if there are issues
            if (diagCal == null)
            {
                value = 0;
                return false;
            }
            return diagCal.GetCalFileValue(table, index, out value);
        }
        public bool ReadCalTable(int table, int startIndex, int endIndex, out double[] values)
        {
            
            var diagCal = m_platform.GetCalDataAccess(table);
            // Return error if there are issues
            if (diagCal == null)
            {
                values = null;
                return false;
            }
            // The start and end indices pass through unchanged, and the accessor decides how the
            // range bounds are treated.
            return diagCal.GetCalFileRangeValue(table, startIndex, endIndex, out values);
        }

        public bool WriteCalTable(int table, int index, double value)
        {
            var diagCal = m_platform.GetCalDataAccess(table);
            // Return error if there are issues
            if (diagCal == null)
                return false;
            return diagCal.SetCalFileValue(table, index, value);
        }
        public bool WriteCalTable(int table, int startIndex, int endIndex, double[] values)
        {
            
            var diagCal = m_platform.GetCalDataAccess(table);
            // Return error if there are issues
            if (diagCal == null)
                return false;
            return diagCal.SetCalFileRangeValue(table, startIndex, endIndex, values);
        }


        public bool ManageCalTable(int table, CalTableOp operation, out string errStr)
        {
            // Checks once whether the information bit is set in the current trace level, so each
            // branch can skip building its trace text when it is off.
            bool log = PhysicsTrace.TraceLevel.HasFlag((SourceLevels)TraceEventType.Information);

            errStr = null;
            // The lookup uses the raw table number, so for the negative reset codes below the
            // platform must still return an accessor, or the method returns false before the
            // switch.
            var diagCal = m_platform.GetCalDataAccess(table);
            if (diagCal == null)
            {
                return false;
            }
            switch (operation)
            {
                case CalTableOp.Load:
                    // Load and Store catch exceptions and report them through errStr with false.
                    // The Default and Import branches have no handler, so their exceptions reach
                    // the caller.
                    try
                    {
                        if (log)
                        {
                            PhysicsTrace.Trace(TraceEventType.Information, string.Format("Read CalFile {0}", table));
                        }
                        diagCal.ReadCalFile(table);
                    }
                    catch (Exception e)
                    {
                        errStr = "Error Retrieving Cal File #" + table + ", " + e.Message;
                        return false;
                    }
                    break;

                case CalTableOp.Store:
                    try
                    {
                        if (log)
                        {
                            PhysicsTrace.Trace(TraceEventType.Information, string.Format("Store CalFile {0}", table));
                        }
                        diagCal.WriteCalFile(table);
                    }
                    catch (Exception e)
                    {
                        errStr = "Error Storing Cal File #" + table + ", " + e.Message;
                        return false;
                    }
                    break;

                case CalTableOp.Default:
                    // Table numbers -1 to -5 each select a reset type and call the platform's
                    // ResetAllCalData, not the per-table accessor.
                    switch (table)
                    {
                        // Default ALL Cal tables
                        case -1:
                            if (log)
                            {
                                PhysicsTrace.Trace(TraceEventType.Information, "LoadDefaults ALL");
                            }
                            m_platform.ResetAllCalData(CalFileResetType.Default);
                            break;

                        // Alignment Clear
                        case -2:
                            if (log)
                            {
                                PhysicsTrace.Trace(TraceEventType.Information, "LoadDefaults and Purge Alignments only");
                            }
                            m_platform.ResetAllCalData(CalFileResetType.PurgeDataAlignment);
                            break;

                        // Factory Clear
                        case -3:
                            if (log)
                            {
                                PhysicsTrace.Trace(TraceEventType.Information, "LoadDefaults and Purge Factory data only");
                            }
                            m_platform.ResetAllCalData(CalFileResetType.PurgeDataFactory);
                            break;

                        // Default and Purge All
                        case -4:
                            if (log)
                            {
                                PhysicsTrace.Trace(TraceEventType.Information, "LoadDefaults and Purge all");
                            }
                            m_platform.ResetAllCalData(CalFileResetType.PurgeDataAll);
                            break;

                        // Create New file
                        case -5:
                            // This is the only reset code that writes no trace.
                            m_platform.ResetAllCalData(CalFileResetType.CreateNew);
                            break;

                        // Any other negative number names one table to default and purge: -7
                        // becomes table 7 with purging, while a positive 7 only loads defaults.
                        default:
                            // Default and Purge specific table
                            if (table < 0)
                            {
                                table = Math.Abs(table);
                                if (log)
                                {
                                    PhysicsTrace.Trace(TraceEventType.Information, "LoadDefault and Purge: " + table);
                                }
                                diagCal.LoadDefaultCalData(table, true);
                            }
                            else // just default (no purging)
                            {
                                if (log)
                                {
                                    PhysicsTrace.Trace(TraceEventType.Information, "LoadDefault: " + table);
                                }
                                diagCal.LoadDefaultCalData(table, false);
                            }
                            break;
                    }
                    break;

                case CalTableOp.Import:
                    if (log)
                    {
                        PhysicsTrace.Trace(TraceEventType.Information, "LoadImportCalData: " + table);
                    }
                    diagCal.LoadImportCalData(table);
                    break;

                // Unknown operations return false with errStr still null.
                default:
                    return false;
            }
            return true;
        }
    }
}
