/*
 * Owns the instrument's shared services and one controller per RF head. The constructor copies any
 * registered head sessions' hardware ID and revision into the available-version table, then
 * creates the cal data manager and IO manager, and passes them to the storage controller and
 * compensator it creates next. BuildRhControllers then creates a controller for each available
 * head slot, and BuildRhCompensator hands the stored head configs to the compensator.
 * GetController and GetRhController look heads up for the rest of the program. RegisterRhSessions
 * is static and must run before construction for the sessions to be recorded, and ShutDown stops
 * the heads, then the managers, then clears availability.
 */
using System;
using System.Collections.Generic;

using Agilent.Physics.Logging;
using Agilent.SAPhysics;
using Agilent.SAPhysics.PhaseNoise;
using Agilent.SAPhysics.ConfigFiles;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.IO;
using System.Diagnostics;

namespace Keysight.ObtPhysics.NG.E7760x
{
    public class InstrumentServices
    {
        internal StorageController StorageController { get; private set; }
        internal ShadowTemperatures ShadowTemperatures { get; private set; }
        public IOManagerE776X IOManager { get; private set; }
        public CalDataManager CalDataManager { get; private set; }
        internal RhCompensator RhCompensator { get; private set; }

        /// <summary>
        /// Static, so sessions registered once are seen by every instance; it starts empty so the
        /// constructor loop and RemoteHeadSession work before any registration.
        /// </summary>
        static RHSession[] m_RhSessions = new RHSession[0];
        /// <summary>
        /// One entry per possible head, indexed by head number; a null entry means the head was not
        /// built or its build failed, and BuildRhControllers only fills null entries.
        /// </summary>
        IRhController[] m_RhControllers = new IRhController[HwSystemConfig.MAX_RH];
        /// <summary>
        /// Head configs written alongside the controllers and later passed whole to
        /// RhCompensator.Build.
        /// </summary>
        RhConfig[] m_RhConfig = new RhConfig[HwSystemConfig.MAX_RH];

        HwSystemConfig m_HwSystemConfig = new HwSystemConfig();

        //------------------------------------------------------------------------
        public Dictionary<string, IAnalogDebug> AnalogDebugTestPoints = new Dictionary<string, IAnalogDebug>();

        //------------------------------------------------------------------------
        public InstrumentServices()
        {
            // Registered sessions set head i's hardware ID and revision, which BuildRhControllers
            // later reads through HeadAvailable and RfHead. The m_HwSystemConfig field initializer
            // has already run, so the HwSystemConfig property is not null here.
            for (int i = 0; i < m_RhSessions.Length; i++)
            {
                RHSession session = m_RhSessions[i];
                HwSystemConfig.HwAvailableVersion.RfHead(i).Set((int)session.hwId, (int)session.hwRev);
            }

            CalDataManager = new CalDataManager(typeof(Keysight.ObtPhysics.PimDataBB0).Assembly);
            IOManager = new IOManagerE776X();

            // StorageController and RhCompensator take the managers created above as arguments, so
            // they must be built after them.
            StorageController = new StorageController(this, CalDataManager);

            ShadowTemperatures = new ShadowTemperatures();
            RhCompensator = new RhCompensator(IOManager, CalDataManager, ShadowTemperatures);
        }

        //------------------------------------------------------------------------
        public static void RegisterRhSessions(RHSession[] rhSessions)
        {
            m_RhSessions = rhSessions;
        }

        //------------------------------------------------------------------------
        public RHSession RemoteHeadSession(uint headId)
        {
            // headId is unsigned, so only the upper bound needs checking; ids past the registered
            // sessions give null.
            return ((headId < m_RhSessions.Length) ? m_RhSessions[headId] : null);
        }

        //------------------------------------------------------------------------
        public void BuildRhControllers(List<string> errList, HwSystemConfig config)
        {
            HwAvailableVersion availableVersions = config.HwAvailableVersion;

            for (int i = 0; i < m_RhControllers.Length; i++)
            {
                // Skipping non-null entries means a repeated call only builds heads still missing,
                // such as ones whose earlier build failed.
                if (m_RhControllers[i] == null && availableVersions.HeadAvailable(i))
                {
                    RhConfig rhConfig = new RhConfig();
                    rhConfig.ifPortConfig = RhIfPortConfig.Low;   // used for calibrations
                    rhConfig.ifTarget  = RhIfTarget.Default;      // used for acquisition
                    rhConfig.txPortConfig = RhTxPortConfig.TxRx;
                    m_RhConfig[i] = rhConfig;

                    var hwAvail = availableVersions.RfHead(i);

                    if (hwAvail.HwID == HwSystemConfig.HWID_RH_DB)
                    {
                        // A revision-0 head of this ID gets no controller, but its config has
                        // already been stored in m_RhConfig.
                        if (hwAvail.HwRev == 0) continue;

                        rhConfig.txIfPortConfig = RhIfPortConfig.IfOnly; // Used for IF port selection that don't require duplexer i.e. both part protection and phase noise path
                        rhConfig.rxIfPortConfig = RhIfPortConfig.IfOnly;// For M1740AX, it is mandatory that Dplx is not bypassed for LO power cal to avoid issues during channel switch, rest all cases 'TxRx/Combined paths are used during Tx and Rx modes'
                        rhConfig.txLoPortConfig = RhLoPortConfig.TxRxCombined; // for M1740AX SLO channel has no DPX attached
                        rhConfig.rxLoPortConfig = RhLoPortConfig.TxRxCombined; // and DPX not in LO path
                        rhConfig.txPortConfig = RhTxPortConfig.TxRx;
                        m_RhControllers[i] = new RhController_M1740A_1(IOManager, CalDataManager, i, m_RhSessions[i], null, null, ShadowTemperatures.RFHead, rhConfig);
                    }
                    else if (hwAvail.HwID == HwSystemConfig.HWID_RH_DS)
                    {
                        m_RhControllers[i] = new RhControllerDouble(IOManager, CalDataManager, i, m_RhSessions[i], null, null, ShadowTemperatures.RFHead[i], rhConfig);
                    }
                    else  //other heads
                    {
                        m_RhControllers[i] = new RhControllerSingle(IOManager, CalDataManager, i, m_RhSessions[i], null, null, ShadowTemperatures.RFHead[i], rhConfig);
                    }

                    // A failed Build is traced and added to errList, the controller is dropped and
                    // the head's version entry is cleared, so the loop goes on to the remaining
                    // heads.
                    try
                    {
                        m_RhControllers[i].Build(errList, config);
                    }
                    catch (Exception e)
                    {
                        string msg = "RhController" + i.ToString() + ".Build Error: " + e.Message;
                        PhysicsTrace.Trace(TraceEventType.Information, msg);
                        errList.Add(msg);

                        m_RhControllers[i] = null;
                        hwAvail.Clear();
                    }
                }
            }
        }

        //------------------------------------------------------------------------
        public void BuildRhCompensator(List<string> errList)
        {
            // Passes every head config slot, including null ones for heads that were not
            // available.
            RhCompensator.Build(errList, HwSystemConfig.HwAvailableVersion, m_RhConfig);
        }

        //------------------------------------------------------------------------
        public IRhController GetRhController(int index)
        {
            return (index >= m_RhControllers.Length) ? null : m_RhControllers[index];
        }

        //------------------------------------------------------------------------
        public HwController GetController(int slot, int subaddr)
        {
            // Only the RH slot maps to a controller, and only for a head marked available; any
            // other slot or an unavailable head gives null.
            return slot == HwSystemConfig.SLOT_RH && HwSystemConfig.HwAvailableVersion.HeadAvailable(subaddr) ? (HwController)GetRhController(subaddr)
                : null;
        }

        //------------------------------------------------------------------------
        internal HwSystemConfig HwSystemConfig
        {
            get
            {
                return m_HwSystemConfig;
            }
        }

        //------------------------------------------------------------------------
        public void ShutDown()
        {
            // Goes through GetController, so unavailable heads come back as null and
            // SafeCtrlShutDown skips them.
            for (uint i = 0; i < m_RhControllers.Length; i++)
            {
                SafeCtrlShutDown(this.GetController(HwSystemConfig.SLOT_RH, (int)i));
            }

            // With an empty array, GetRhController returns null for every index afterwards.
            m_RhControllers = new RhControllerBase[0];
            CalDataManager.ShutDown();
            IOManager.ShutDown();

            // Availability is cleared last, after the controllers were looked up through it above.
            m_HwSystemConfig.HwAvailableVersion.ClearAll();
        }

        //------------------------------------------------------------------------
        void SafeCtrlShutDown(HwController ctrl)
        {
            // Exceptions are traced and not rethrown, so one failing head does not stop the rest
            // of ShutDown.
            try
            {
                if (ctrl != null)
                {
                    ctrl.ShutDown();
                }
            }
            catch (Exception e)
            {
                PhysicsTrace.TraceException(ctrl.ToString() + ".ShutDown", e);
            }
        }
    }
}
