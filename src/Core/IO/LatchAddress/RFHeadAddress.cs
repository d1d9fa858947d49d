/*
 * Represents one remote-head latch register that reads and writes through an RHSession at a
 * primary or alternate register offset. Every access resolves its offset through RegisterOffset,
 * so changing UseAlternateAddress redirects all later reads, writes and dump info. Writes can be
 * deferred through Ctrl. At the start a snapshot of the Shadow is taken, and hardware writes are
 * then suppressed. Ending the deferral writes the 32-bit Shadow value, either only when it changed
 * or unconditionally. Reads are not deferred and always go to the session.
 */
using System;
using System.Diagnostics;

using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.E7760x;

namespace Keysight.ObtPhysics.NG.Core.IO.LatchAddress
{
    /// <summary>
    /// A latch register containing rf head information
    /// </summary>
    public class RFHeadAddress : Address
    {
        //function codes
        public const int CTRL_DEFER_START = 0;
        /// <summary>
        /// CTRL_DEFER_END writes only when the Shadow differs from the snapshot taken at
        /// CTRL_DEFER_START, while CTRL_DEFER_END_FORCE writes whatever the Shadow holds.
        /// </summary>
        public const int CTRL_DEFER_END = 1;
        public const int CTRL_DEFER_END_FORCE = 2;

        /// <summary>
        /// The constructor's session is cast with "as", so an object of any other type leaves this
        /// field null.
        /// </summary>
        protected RHSession m_session;

        protected uint m_RegisterPrimaryOffset;
        /// <summary>
        /// Nullable so that an undefined alternate offset is distinguishable from an offset of
        /// zero; both RegisterAlternateOffset and UseAlternateAddress test HasValue.
        /// </summary>
        protected uint? m_RegisterAlternateOffset;

        //for alternative addresses
        private bool m_UseAlternateRegisterAddress;

        /// <summary>
        /// While true, writeLatch returns 0 without contacting the session; only Ctrl sets or
        /// clears it.
        /// </summary>
        protected bool m_isDeferred;
        /// <summary>
        /// Holds the Shadow value captured at CTRL_DEFER_START, compared against the current Shadow
        /// at CTRL_DEFER_END.
        /// </summary>
        protected Shadow m_oldShadow;             //used for latch deferal

        public RFHeadAddress(object session)
        {
            m_session = session as RHSession;
            m_oldShadow = new Shadow();

            this.Size = 32;
        }
        #region Properties
        #region Register Offset Address
        [System.Xml.Serialization.XmlIgnore]
        public uint RegisterOffset
        {
            get
            {
                // Example: primary 0x10 with an alternate of 0x20 returns 0x10 while the flag is
                // false and 0x20 once it is true; with no alternate defined the primary is
                // returned whatever the flag says.
                if (!m_RegisterAlternateOffset.HasValue || !m_UseAlternateRegisterAddress)
                {
                    //if there is no alternate address defined or we are not currently using the alternate address
                    //return the regular (primary) address
                    return m_RegisterPrimaryOffset;
                }
                else
                {
                    //otherwise we must have set the alternate address and we are asking for the alternate address
                    return m_RegisterAlternateOffset.Value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public uint RegisterPrimaryOffset
        {
            get { return m_RegisterPrimaryOffset; }
            set { m_RegisterPrimaryOffset = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public uint RegisterAlternateOffset
        {
            get
            {
                if (m_RegisterAlternateOffset.HasValue)
                {
                    return m_RegisterAlternateOffset.Value;
                }
                else
                {
                    // Reading the alternate before it has been assigned throws rather than
                    // returning a default of zero.
                    throw new Exception("No alternate address defined");
                }
            }
            set { m_RegisterAlternateOffset = value; }
        }
        #endregion

        [System.Xml.Serialization.XmlIgnore]
        public override Boolean UseAlternateAddress
        {
            get
            {
                return m_UseAlternateRegisterAddress;
            }
            set
            {
                // An alternate offset must be assigned before this switch can be set at all, even
                // to false, so XML or code must define it first.
                if (!m_RegisterAlternateOffset.HasValue)
                {
                    throw new Exception("No alternate address defined, you must define an alternate address before you can use it.");
                }
                m_UseAlternateRegisterAddress = value;
            }
        }

        #region Hex String Conversions
        [XmlProperty("register")]
        public HexStringContainer RegisterOffsetHex
        {
            // Write-only hook for XML loading: the hex container's value is cast to uint and
            // stored as the primary offset.
            set { RegisterPrimaryOffset = (uint)value.Value; }
        }

        [XmlProperty("registerAlternate")]
        public HexStringContainer RegisterAlternateOffsetHex
        {
            // Assigning this defines the alternate offset, which is the precondition for setting
            // UseAlternateAddress.
            set { RegisterAlternateOffset = (uint)value.Value; }
        }
        #endregion

        /// <summary>
        /// Only used for "debug" name creation
        /// </summary>
        public int InstanceID { get; set; }

        public override AccessType DefaultAccess { get { return AccessType.RW; } }
        #endregion

        #region Internal Read & Write

        private int readLatch(uint latchSize, out uint latchValue)
        {
            // Reads ignore m_isDeferred and reach hardware even during a deferral; any non-zero
            // status becomes an exception, so a returned status is always 0.
            int status = m_session.ReadLatch(RegisterOffset, latchSize, out latchValue);
            if (status != 0)
            {
                throw (new Exception("RF Head readLatch() error = " + status));
            }
            return status;
        }

        private int writeLatch(uint latchSize, uint latchValue)
        {
            // don't do hardware read or write 
            if (m_isDeferred)
            {
                // A deferred write reports success without hardware access; the value reaches the
                // latch only when Ctrl ends the deferral.
                return 0;
            }
            int status = m_session.WriteLatch(RegisterOffset, latchSize, latchValue);
            if (status != 0)
            {
                throw (new Exception("RF Head writeLatch() error = " + status));
            }
            return status;
        }

        protected override void vread(out byte rtrn)
        {
            uint response;
            this.readLatch(1, out response);
            // The narrowing cast keeps the low byte only, so a response of 0x1234 yields 0x34.
            rtrn = (byte)response;
        }

        protected override void vread(out UInt16 rtrn)
        {
            uint response;
            this.readLatch(2, out response);
            rtrn = (ushort)response;
        }

        protected override void vread(out uint rtrn)
        {
            uint response;
            this.readLatch(4, out response);
            rtrn = response;
        }

        protected override void vread(out UInt64 rtrn)
        {
            uint response;
            // A 4-byte read is widened into the 64-bit result, so its upper 32 bits are zero.
            this.readLatch(4, out response);
            rtrn = response;
        }

        protected override void vwrite(byte value)
        {
            this.writeLatch(1, value);
        }

        protected override void vwrite(UInt16 value)
        {
            this.writeLatch(2, value);
        }

        protected override void vwrite(uint value)
        {
            this.writeLatch(4, value);
        }

        protected override void vwrite(UInt64 value)
        {
            this.writeLatch(4, (uint)value);
        }
        #endregion

        #region Ctrl
        public override int Ctrl(int function)
        {
            switch (function)
            {
                case CTRL_DEFER_START:
                    // The snapshot is taken before deferral begins, so the later comparison covers
                    // every change made while deferred.
                    m_oldShadow.u64 = this.Shadow.u64;
                    m_isDeferred = true;
                    break;

                case CTRL_DEFER_END:
                    // The flag is cleared before writing because writeLatch would otherwise return
                    // without touching hardware.
                    m_isDeferred = false;
                    // latch changed: write it out
                    if (m_oldShadow.u64 != this.Shadow.u64)
                    {
                        // The low 32 bits of the Shadow go out as a single 4-byte latch write.
                        writeLatch(4, Shadow.u32);
                    }
                    break;

                case CTRL_DEFER_END_FORCE:
                    m_isDeferred = false;
                    // force the write
                    writeLatch(4, Shadow.u32);
                    break;

                default:
                    // An unknown function code only logs a warning with the offset in hex; the
                    // method returns 0 for every code unless a write throws.
                    PhysicsTrace.Trace(TraceEventType.Warning, "Unknown Ctrl function at addr: " + this.RegisterOffset.ToString("X"));
                    break;
            }
            return 0;
        }
        #endregion

        #region Latch Dump
        public override LatchInfoDocumentBuilder GetDumpInfo()
        {
            // The dump uses the resolved offset, so it reports the alternate address whenever that
            // is selected.
            return new LatchInfoDocumentBuilder("RH", Access.ToString(), Size, 0x8090000, RegisterOffset);
        }
        #endregion
    }
}
