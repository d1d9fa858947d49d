/*
 * Checks ADF5355Driver against an in-memory copy of the chip's 13 registers: the test class hands
 * the driver write and read callbacks over that array and records each write's register and lazy
 * flag, and the Adf5355 helpers decode the stored words back into divider, output enables and
 * frequency. Each test calls Initialize before SetFrequency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.ObtPhysics.NG.Core.Chip;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The ADF5355 registers as the datasheet lays them out.
    /// </summary>
    internal static class Adf5355
    {
        /// <summary>
        /// Bits 21 to 23 of register 6 select a power-of-two divider, so a field of 6 gives 64.
        /// </summary>
        public static int Divider(uint[] r)
        {
            return 1 << (int)((r[6] >> 21) & 7);
        }

        public static bool OutputA(uint[] r)
        {
            return (r[6] & 0x40) != 0;
        }

        /// <summary>
        /// Output B is enabled when bit 10 is clear, unlike output A, whose bit 6 must be set.
        /// </summary>
        public static bool OutputB(uint[] r)
        {
            return (r[6] & 0x400) == 0;
        }

        /// <summary>
        /// The enabled output's frequency from INT, FRAC1, FRAC2 and MOD2 with the 40 MHz reference (R = 1).
        /// </summary>
        public static double OutputFrequency(uint[] r)
        {
            double frac2 = r[2] >> 18, mod2 = (r[2] >> 4) & 0x3FFF;
            // N is INT plus (FRAC1 + FRAC2/MOD2) / 2^24; for example, INT 150 with no fraction
            // gives a 6 GHz VCO.
            double n = ((r[0] >> 4) & 0xFFFF) + (((r[1] >> 4) & 0xFFFFFF) + frac2 / mod2) / 16777216.0;
            double vco = n * 40e6;
            Assert.True(OutputA(r) ^ OutputB(r));
            return OutputB(r) ? 2 * vco : vco / Divider(r);
        }
    }

    public class ADF5355DriverTests
    {
        private readonly uint[] m_registers = new uint[13];
        private readonly List<(uint Reg, bool Lazy)> m_writes = new List<(uint, bool)>();
        private readonly ADF5355Driver m_driver;

        public ADF5355DriverTests()
        {
            // Each write stores the value shifted past a 4-bit register address, as the chip's
            // words hold it, and each read shifts it back.
            m_driver = new ADF5355Driver((reg, val, lazy) => { m_registers[reg] = val << 4 | reg; m_writes.Add((reg, lazy)); },
                reg => m_registers[reg] >> 4, 40e6);
        }

        [Theory]
        [InlineData(53.125e6, 64)]
        [InlineData(13.6e9, 0)]
        public void EachFrequencyTakesTheDividerThatKeepsTheVcoInItsRangeAndOutputBAbove6_8GHz(double f, int divider)
        {
            m_driver.Initialize();
            m_writes.Clear();
            m_driver.SetFrequency(f);
            // Register 0 is written last and is the only write that is not lazy.
            Assert.Equal(new[] { (6u, true), (4u, true), (2u, true), (1u, true), (0u, false) }, m_writes);
            Assert.Equal(divider == 0, Adf5355.OutputB(m_registers));
            // The VCO is taken from INT alone, so the lower bound allows one reference step below
            // 3.4 GHz; 53.125 MHz times 64 is exactly 3.4 GHz.
            double vco = ((m_registers[0] >> 4) & 0xFFFF) * 40e6;
            Assert.InRange(vco, 3.4e9 - 40e6, 6.8e9);
            if (divider > 0)
            {
                Assert.Equal(divider, Adf5355.Divider(m_registers));
            }
            Assert.Equal(0u, m_registers[4] & 0x40);
            Assert.Equal(1u << 21, m_registers[0] & 0xFFF00000);
        }

        [Fact]
        public void IntFrac1AndFrac2ReproduceTheFrequencyAndZeroTurnsTheOutputsOff()
        {
            m_driver.Initialize();
            // The values just below 8 GHz and 5 GHz test the edges of the divider and output
            // choices.
            foreach (double f in new[] { 6e9, 6.123456789e9, 9.87654321e9, 333.333333e6, Math.BitDecrement(8e9), Math.BitDecrement(5e9), 4.2e9 - 1e-5 })
            {
                m_driver.SetFrequency(f);
                Assert.Equal(f, Adf5355.OutputFrequency(m_registers), 3);
            }

            m_driver.SetFrequency(0);
            Assert.False(Adf5355.OutputA(m_registers) || Adf5355.OutputB(m_registers));
            Assert.Equal(0x40u, m_registers[4] & 0x40);
            // 53 MHz times 64 is below the VCO range, and 13.7 GHz halved is above it.
            Assert.Throws<ArgumentOutOfRangeException>(() => m_driver.SetFrequency(53e6));
            Assert.Throws<ArgumentOutOfRangeException>(() => m_driver.SetFrequency(13.7e9));
        }
    }
}
