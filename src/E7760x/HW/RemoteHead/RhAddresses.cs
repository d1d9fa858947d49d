using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.E7760x.RHCOM;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Static class defining the hardware device bus addresses
    /// </summary>
    static class E7760XBarAddresses
    {
        //
        // Flash
        //
        public const uint MAIN_FLASH = 0u;
        /// <summary>
        /// Typed int, unlike MAIN_FLASH. As in-range constants they still convert implicitly to
        /// uint where a uint is required.
        /// </summary>
        public const int  MAIN_FLASH_MAIL = 169607168;
        public const int MAIN_FLASH_BRAM = 169541632;

        //
        // LO0, LO1 (and LO2, LO3 for 4800B) - Xilinx LOX1l
        //
        public const uint LO_0         = 151584768u;   // {LOD_BRD in manual
        public const uint LO_1         = 151650304u;   // {LOD_BRD in manual
        public const uint LO_2         = 134610944u;   // {LOD_BRD in manual
        public const uint LO_3         = 134676480u;   // {LOD_BRD in manual

        // Both LOX boards hitch to same FSMC; differentiated by logic on additional address bits
        private const uint LOX_BOARD_ADDR_OFFSET = 1u << 22;

        // Channel A vs B are each subsets, differing only in bit 21
        private const uint LOX_CHANA_ADDR_OFFSET = 0u << 21;
        /// <summary>
        /// Bit 21 is 0x200000 (2097152); bit 22, used for the board, is 0x400000 (4194304).
        /// </summary>
        private const uint LOX_CHANB_ADDR_OFFSET = 1u << 21;

        // LO_CONTROL Bank Offsets in XFPGA ($LO_CHANTYPE Definition)
        public const uint LOX_OFFSET_0        = 0 * LOX_BOARD_ADDR_OFFSET + LOX_CHANA_ADDR_OFFSET;
        /// <summary>
        /// Channel A adds 0, so LOX_OFFSET_0 equals LOX_OFFSET_CHANA_0 (0) and LOX_OFFSET_1 equals
        /// LOX_OFFSET_CHANA_1 (0x400000).
        /// </summary>
        public const uint LOX_OFFSET_CHANA_0  = 0 * LOX_BOARD_ADDR_OFFSET + LOX_CHANA_ADDR_OFFSET;
        public const uint LOX_OFFSET_CHANB_0  = 0 * LOX_BOARD_ADDR_OFFSET + LOX_CHANB_ADDR_OFFSET;
        public const uint LOX_OFFSET_1        = 1 * LOX_BOARD_ADDR_OFFSET + LOX_CHANA_ADDR_OFFSET;
        public const uint LOX_OFFSET_CHANA_1  = 1 * LOX_BOARD_ADDR_OFFSET + LOX_CHANA_ADDR_OFFSET;
        /// <summary>
        /// Example: board 1, channel B gives 0x400000 + 0x200000 = 0x600000 (6291456).
        /// </summary>
        public const uint LOX_OFFSET_CHANB_1  = 1 * LOX_BOARD_ADDR_OFFSET + LOX_CHANB_ADDR_OFFSET;

        // LO_FLASH {JTAG_LO_FLASH}, external configuration single Flash, 2 LO address spaces (LO0 LO1) / 2 columns
        public const int LOX_0_FLASH = 153092096;
        public const int LOX_1_FLASH = 157286400;

        //
        // HEAD_IF - Xilinx Paragoose
        //
        public const uint HEAD_IF_FLASH    = 134217728u;         // {HIF_FPGA_ID, JTAG_HIF_FLASH} - external flash could be on LO0 FSMC
        public const int HEAD_IF2_FLASH_MAIL = 134938624;
        public const int HEAD_IF2_FLASH_BRAM = 135266304;
        public const uint HEAD_IF_MODEM_0  = 134807552u;     // modem 0
        public const uint HEAD_IF_MODEM_1  = 134811648u;     // modem 1

        //
        // MOD_DEMOD - Xilinx Paragoose
        //
        public const uint MOD_DEMOD_FLASH  = 150994944u;       // {I2 MOD_DEMOD_ID, JTAG_MOD_DEMOD_FLASH}
        public const int MOD_DEMOD2_FLASH_MAIL = 151650304;
        public const int MOD_DEMOD2_FLASH_BRAM = 152043520;

        //
        // REF_AO - Xilinx Paragoose
        //
        public const int REF_AO_FLASH_MAIL = 163643392;         // {REF_AO_FPGA_ID, JTAG_REF_AO_FLASH} {MOD2/REF_AO2/LO_/LOD 591B ID=10}
        public const int REF_AO_FLASH_BRAM = 163577856;
    }
}
