/*
 * Builds the I/O latches for this platform on top of the base IOManager and reports problems by
 * appending messages to the caller's errList. Build only traces and creates one back-door latch
 * that is wired to CreateLatchDocumentCsvFile. BuildRemoteHeadLatches scans this assembly for
 * command address converter constructors. It then sorts each device instance by the hardware id
 * and revision read from its RHSession. Each non-empty group is built once from its own embedded
 * XML resource. GetLockGroupForRemoteHead hands out one shared lock object, and CreateFlash is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// For M99xx platform
    /// </summary>
    public class IOManagerE776X : IOManager
    {
        /// <summary>
        /// Shared lock returned by GetLockGroupForRemoteHead; every caller receives this same
        /// instance, so code that locks on it is serialized.
        /// </summary>
        private object headLock = new object();

        public override void ShutDown()
        {
            base.ShutDown();
        }

        /// <summary>
        /// LO power module only
        /// </summary>
        /// <param name="errList"></param>
        /// <param name="config"></param>
        public void Build(List<string> errList, HwSystemConfig config)
        {
            // The config argument is not read here; only the back-door latch is built.
            PhysicsTrace.Trace(TraceEventType.Information, "IOManager.Build");
            BuildIOManagersBackDoorLatches(errList);
        }


        public override IBlockFlash CreateFlash(int hwid, int hwrev, int logicalID = 0, int flashIndex = 0)
        {
            // Every call throws, so callers cannot obtain a flash block from this manager.
            throw new Exception("Not supported Flash build method");
        }

        // Head module only
        public object GetLockGroupForRemoteHead()
        {
            // Creates the lock only when the field is null, so repeated calls return the same
            // object.
            if (headLock == null)
            {
                headLock = new object();
            }
            return headLock;
        }

        public void BuildRemoteHeadLatches(List<string> errList, List<MultiDeviceParserInfo> deviceInstances)
        {
            // The same assembly is scanned here and passed to every BuildMultiLatchesFromFile call
            // below, which runs only after the scan.
            Assembly asm = Assembly.GetAssembly(typeof(IOManagerE776X));
            XmlLatchCreator.Sac.Scan(asm);  //scan ctors for command address converters
            PhysicsTrace.Trace(TraceEventType.Information, "IOManager.BuildRemoteHeadLatches");

            // Ids compared against RHSession.hwId; a device with any other id is reported in
            // errList and gets no latches.
            const uint MMWHEAD_HW_ID = 187;  // From M92035-12034-9187.bdfx; has latches
            const uint MMWHEAD_MY_HW_ID = 205;  // From M92035-12034-9205.bdfx; all asics are non-dedicated, the same set for all products
            const uint MMWHEAD_M1720_HW_ID = 213;  // From M92035-12034-9213.bdfx; shared asics, one set for M1720A-FRH / M1722A-FRH
            const uint MMWHEAD_M1740_HW_ID = 233;  // From M92035-12034-9233.bdfx; shared asics, one set for M1930A-FRH / M1931A-FRH

            // Both revision sets reuse the values 0, 1 and 2, but they are only compared after the
            // hardware id is matched, so they route to different lists.
            const uint M9187_HW_REV_M1_0 = 0;  // M1g firmware from M9187.bdfx
            const uint M9187_HW_REV_P1_5 = 1;  // For P1.5 SN 16727 and later
            const uint M9187_HW_REV_PILOT = 2;  // For Pilot SN 15011 and earlier
            const uint M9233_HW_REV_M1_0 = 0;  // M1g firmware from M923x.bdfx
            const uint M9233_HW_REV_P1_5 = 1;  // For P1.5 SN 16727 and later
            const uint M9233_HW_REV_PILOT = 2;  // For Pilot SN 15011 and earlier

            // One list per latch file, so each XML resource is processed once for all devices that
            // share it.
            List<MultiDeviceParserInfo> m9187_M1_0_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9187_P1_5_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9187_Pilot_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9205_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9213_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9233_M1_0_Latches = new List<MultiDeviceParserInfo>();
            List<MultiDeviceParserInfo> m9233_Pilot_Latches = new List<MultiDeviceParserInfo>();
            foreach (MultiDeviceParserInfo item in deviceInstances)
            {
                // The cast expects every ioSession to be an RHSession; any other session type
                // throws and ends the method before any latch file is built.
                RHSession rhSession = (RHSession)item.ioSession;
                uint hwRev = rhSession.hwRev;
                uint hwId = rhSession.hwId;
                if (hwId == MMWHEAD_HW_ID)
                {
                    switch (hwRev)
                    {
                        case M9187_HW_REV_M1_0:
                            m9187_M1_0_Latches.Add(item);
                            break;
                        case M9187_HW_REV_P1_5:
                            m9187_P1_5_Latches.Add(item);
                            break;
                        case M9187_HW_REV_PILOT:
                            m9187_Pilot_Latches.Add(item);
                            break;
                        // An unknown revision is reported but the device still gets the M1_0
                        // latches; for example, hwRev 7 adds the error and lands in
                        // m9187_M1_0_Latches.
                        default:  // default to M1G rev
                            errList.Add("Unknown mmWHead Hardware Revision.");
                            m9187_M1_0_Latches.Add(item);
                            break;
                    }
                }
                else if (hwId == MMWHEAD_MY_HW_ID)
                {
                    m9205_Latches.Add(item);  // all revisions are same
                }
                else if (hwId == MMWHEAD_M1720_HW_ID)
                {
                    m9213_Latches.Add(item);  // all revisions are same
                }
                else if (hwId == MMWHEAD_M1740_HW_ID)
                {
                    // Revisions 1, 2 and 3 all share the pilot file; for example, hwRev 1 goes to
                    // m9233_Pilot_Latches. Unlike the branch above, an unknown revision is
                    // reported and the device is not added to any list.
                    switch (hwRev)
                    {
                        case M9233_HW_REV_M1_0:
                            m9233_M1_0_Latches.Add(item);
                            break;
                        case M9233_HW_REV_P1_5:
                        case M9233_HW_REV_PILOT:
                        case 3:
                            m9233_Pilot_Latches.Add(item);
                            break;
                        default:
                            errList.Add("Unknown M1740A Hardware Revision.");
                            break;
                    }
                }
                else
                {
                    errList.Add("Unknown mmWHead Hardware Id: " + hwId);
                }
            }

            // A file is built only for a non-empty group, so resources for hardware that is not
            // present are never loaded.
            if (m9187_M1_0_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches.xml", m9187_M1_0_Latches, asm, errList);
            }

            if (m9187_P1_5_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_P1_5.xml", m9187_P1_5_Latches, asm, errList);
            }

            if (m9187_Pilot_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_Pilot.xml", m9187_Pilot_Latches, asm, errList);
            }

            if (m9205_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_205_0.xml", m9205_Latches, asm, errList);
            }

            if (m9213_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_M1720.xml", m9213_Latches, asm, errList);
            }

            if (m9233_M1_0_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_M1740_0.xml", m9233_M1_0_Latches, asm, errList);
            }

            if (m9233_Pilot_Latches.Count > 0)
            {
                BuildMultiLatchesFromFile("Keysight.ObtPhysics.NG.xml.RemoteHeadLatches_M1740_1.xml", m9233_Pilot_Latches, asm, errList);
            }
        }

        /// <summary>
        /// Builds only the back-door latch used for writing the latch document, passing null as the
        /// second argument.
        /// </summary>
        private void BuildIOManagersBackDoorLatches(List<string> errList)
        {
            try
            {
                this.CreateBackDoorLatch("BD WRITE_LDOC", null, this.CreateLatchDocumentCsvFile);
            }
            catch (Exception ex)
            {
                string error = string.Format("IOManager.BuildIOManagersBackDoorLatches failed {0}", ex.Message);
                PhysicsTrace.Trace(TraceEventType.Critical, error);
                errList.Add(error);
            }
        }
    }
}
