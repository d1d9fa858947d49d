using System;

namespace Keysight.ObtPhysics.NG.Core.Chip
{
    /// <summary>
    /// Writes one ADF5355 register: the register's data bits (DB31..DB4) shifted down by the 4 control bits.
    /// </summary>
    public delegate void ADF5355WriteRegisterDelegate(uint reg, uint val, bool isLazyWrite);

    /// <summary>
    /// Reads back one ADF5355 register's data bits (DB31..DB4), shifted down as written.
    /// </summary>
    public delegate uint ADF5355ReadRegisterDelegate(uint reg);

    /// <summary>
    /// Driver of the ADF5355 wideband synthesizer: computes the register values for an output frequency from the
    /// reference (PFD = reference, R = 1) and writes them through the delegate.
    /// Output A gives the VCO (3.4 to 6.8 GHz) divided by 1..64, output B the doubled VCO (6.8 to 13.6 GHz).
    /// </summary>
    public class ADF5355Driver
    {
        private const double VCO_MIN_FREQ = 3.4e9;
        private const double VCO_MAX_FREQ = 6.8e9;
        private const double MOD1 = 16777216.0;     // 2^24 primary modulus
        private const uint MOD2 = 16383;            // largest auxiliary modulus
        private const int REGISTER_COUNT = 13;

        // Register 4: MUXOUT digital lock detect, double buffered, 3.3 V logic, positive phase detector, R = 1
        private const uint R4_DEFAULT = (6u << 27) | (1u << 15) | (1u << 14) | (2u << 10) | (1u << 8) | (1u << 7) | 4;
        private const uint R4_POWER_DOWN = 1u << 6;
        // Register 6: fundamental feedback, +5 dBm, output B disabled
        private const uint R6_DEFAULT = 0x34000000u | (1u << 24) | (1u << 10) | (3u << 4) | 6;
        private const uint R6_RFOUTA_ENABLE = 1u << 6;
        private const uint R6_RFOUTB_DISABLE = 1u << 10;

        private ADF5355WriteRegisterDelegate m_WriteRegister;
        private ADF5355ReadRegisterDelegate m_ReadRegister;
        private double m_ReferenceFrequency;
        private uint[] m_Registers = new uint[REGISTER_COUNT];

        /// <summary>
        /// Driver writing through the delegate, from the given reference frequency in Hz.
        /// </summary>
        public ADF5355Driver(ADF5355WriteRegisterDelegate writeRegister, double referenceFrequency)
            : this(writeRegister, null, referenceFrequency)
        {
        }

        /// <summary>
        /// Driver writing through the delegate and reading the output and power-down registers back before it changes them.
        /// </summary>
        public ADF5355Driver(ADF5355WriteRegisterDelegate writeRegister, ADF5355ReadRegisterDelegate readRegister, double referenceFrequency)
        {
            m_WriteRegister = writeRegister;
            m_ReadRegister = readRegister;
            m_ReferenceFrequency = referenceFrequency;
        }

        /// <summary>
        /// Writes every register, from register 12 down to register 0, with the outputs off.
        /// </summary>
        public void Initialize()
        {
            // Rounded up from the reference. Example: a 100 MHz reference gives ceil((1000 − 2) /
            // 4) = 250, and 41.67 rounds up to 42 for the band divider.
            uint adcClockDivider = (uint)Math.Ceiling((m_ReferenceFrequency / 100e3 - 2) / 4);
            uint vcoBandDivider = (uint)Math.Ceiling(m_ReferenceFrequency / 2.4e6);

            m_Registers[12] = 0x0001041C;
            m_Registers[11] = 0x0061300B;
            m_Registers[10] = 0x00C00000 | (adcClockDivider << 6) | (1u << 5) | (1u << 4) | 10;
            m_Registers[9] = (vcoBandDivider << 24) | (30u << 14) | (30u << 9) | (12u << 4) | 9;
            m_Registers[8] = 0x102D0428;
            m_Registers[7] = 0x12000007;
            m_Registers[6] = R6_DEFAULT;
            m_Registers[5] = 0x00800025;
            // Register 4 starts powered down, so the outputs stay off until SetFrequency.
            m_Registers[4] = R4_DEFAULT | R4_POWER_DOWN;
            m_Registers[3] = 3;
            m_Registers[2] = (MOD2 << 4) | 2;
            m_Registers[1] = 1;
            m_Registers[0] = 0;

            // reg is unsigned, so reg-- after 0 wraps to uint.MaxValue and ends the loop, with
            // register 0 written last.
            for (uint reg = REGISTER_COUNT - 1; reg < REGISTER_COUNT; reg--)
            {
                Write(reg, false);
            }
        }

        /// <summary>
        /// Tunes the synthesizer to the output frequency in Hz; 0 powers the outputs down.
        /// </summary>
        public void SetFrequency(double frequencyHz)
        {
            if (m_ReadRegister != null)
            {
                // The read-back holds only the data bits; shifting left by 4 and adding the
                // register number restores the full word, keeping changes made elsewhere to
                // registers 4 and 6.
                m_Registers[4] = (m_ReadRegister(4) << 4) | 4;
                m_Registers[6] = (m_ReadRegister(6) << 4) | 6;
            }

            // Only an exact 0 powers down, and the frequency registers keep their last values.
            if (frequencyHz == 0)
            {
                m_Registers[6] = (m_Registers[6] & ~R6_RFOUTA_ENABLE) | R6_RFOUTB_DISABLE;
                m_Registers[4] |= R4_POWER_DOWN;
                Write(6, true);
                Write(4, true);
                return;
            }

            // The accepted range runs from 3.4 GHz / 64 = 53.125 MHz to 13.6 GHz.
            if (frequencyHz < VCO_MIN_FREQ / 64 || frequencyHz > 2 * VCO_MAX_FREQ)
            {
                throw new ArgumentOutOfRangeException("frequencyHz", frequencyHz, "ADF5355 output frequency out of range");
            }

            // Output B doubles the VCO, output A divides it by a power of two
            double vcoFreq;
            uint dividerSelect = 0;
            uint outputs;
            if (frequencyHz > VCO_MAX_FREQ)
            {
                vcoFreq = frequencyHz / 2;
                // 0 clears both the A-enable and B-disable bits, leaving output B on and output A
                // off.
                outputs = 0;
            }
            else
            {
                vcoFreq = frequencyHz;
                // Example: 100 MHz reaches only 3.2 GHz after 5 doublings and 6.4 GHz after 6, so
                // the divider select is 6 (divide by 64). The range check keeps it at most 6,
                // within the 3-bit field.
                while (vcoFreq < VCO_MIN_FREQ)
                {
                    vcoFreq *= 2;
                    dividerSelect++;
                }
                outputs = R6_RFOUTA_ENABLE | R6_RFOUTB_DISABLE;
            }

            // N = INT + (FRAC1 + FRAC2 / MOD2) / MOD1
            double n = vcoFreq / m_ReferenceFrequency;
            uint integer = (uint)Math.Floor(n);
            double frac1Exact = (n - integer) * MOD1;
            uint frac1 = (uint)Math.Floor(frac1Exact);
            uint frac2 = (uint)Math.Round((frac1Exact - frac1) * MOD2);
            // Rounding FRAC2 can reach MOD2; carrying into FRAC1, and FRAC1 at 2^24 into INT,
            // keeps every field within its range.
            if (frac2 == MOD2)
            {
                frac2 = 0;
                frac1++;
            }
            if (frac1 == (uint)MOD1)
            {
                frac1 = 0;
                integer++;
            }

            // The divider field and both output bits are cleared before the new values go in.
            m_Registers[6] = (m_Registers[6] & ~(7u << 21) & ~R6_RFOUTA_ENABLE & ~R6_RFOUTB_DISABLE) | (dividerSelect << 21) | outputs;
            m_Registers[4] &= ~R4_POWER_DOWN;
            m_Registers[2] = (frac2 << 18) | (MOD2 << 4) | 2;
            m_Registers[1] = (frac1 << 4) | 1;
            m_Registers[0] = (1u << 21) | (integer << 4);

            Write(6, true);
            Write(4, true);
            Write(2, true);
            Write(1, true);
            Write(0, false);    // register 0 last: starts the VCO calibration
        }

        private void Write(uint reg, bool isLazyWrite)
        {
            // The word is shifted down by 4, so the delegate gets only DB31..DB4 and the register
            // number travels separately.
            m_WriteRegister(reg, m_Registers[reg] >> 4, isLazyWrite);
        }
    }
}
