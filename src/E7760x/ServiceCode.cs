namespace Keysight.ObtPhysics.NG.E7760x
{
    public static class ServiceCode
    {
        // General HW observations: 0x1000 - 0x1ff0
        public const int OPR_BASE = 0x1000;
        // Observation for OBT Hardware error
        public const int OPR_FPGA_VERSION = 0x1010;
        // OBT boards header missing error code
        public const int OPR_HEADER_MISSING = 0x1011;
        // OBT boards header version mission error code
        public const int OPR_HEADER_VERSION = 0x1012;
        // OBT boards header Read Failed error code
        public const int OPR_HEADER_READ_ERR = 0x1013;

        // DMB Hardware errors: 0x2000 - 0x2ff0
        public const int DMB_ERROR_BASE = 0x2000;
        // DMB 100MHz reference clock unlock
        public const int DMB_100MHZLOCK = 0x2001;

        // DAC Synthesizer errors: 0x2100 - 0x21f0
        public const int DMB_DAC_SYNTH = 0x2100;
        /// <summary>
        /// Within a group, the codes count up by one from the group's base value.
        /// </summary>
        public const int DMB_DAC_SETUP = 0x2101;
        public const int DMB_DAC_SEDTEST = 0x2102;
        public const int DMB_DAC_ALIGN = 0x2103;
        public const int DMB_DAC_FIFO_ALIGN = 0x2104;
        // ADC Synthesizer errors: 0x2200 - 0x22f0
        public const int DMB_ADC_SYNTH = 0x2200;
        public const int DMB_ADC_CAL = 0x2201;
        public const int DMB_ADC_LINK_FAIL = 0x2202;
        public const int DMB_ADC_LINK_TEST_FAIL = 0x2203;

        /// <summary>
        /// Utility method for returning a string containing service code.
        /// </summary>
        /// <param name="serviceCode"> Service code value</param>
        /// <returns>string containing service code</returns>
        public static string ScString(int serviceCode)
        {
            // X prints uppercase hex with no 0x prefix and no padding, so 0x2101 gives "(SC:
            // 2101)".
            return string.Format("(SC: {0:X})", serviceCode);
        }

        /// <summary>
        /// Utility method for returning an informational string containing and additional extra line of information.
        /// This is useful for providing additional debugging detail.
        /// </summary>
        /// <param name="serviceCode">Service code value</param>
        /// <param name="info">Additional information</param>
        /// <returns>Returns informational string containing and additional extra line of information</returns>
        public static string ScString(int serviceCode, string info)
        {
            // The info text follows the code after one space. A null info adds nothing after that
            // space.
            return string.Format("(SC: {0:X}) {1}", serviceCode, info);
        }


        public static string UserErrBoardHeaderMissing(string boardName)
        {
            // Every board-header message starts with its own service code, so logs can be grouped
            // by code.
            return string.Format("{0} Board header missing for {1}", ScString(OPR_HEADER_MISSING), boardName);
        }
        public static string UserErrBoardHeaderVersion(string boardName, int hwID, int hwRev)
        {
            // ID and revision print in decimal, joined by a dot. hwID 3 and hwRev 2 give "3.2".
            return string.Format("{0} Board header {1} version mismatch expected: {2}.{3}", ScString(OPR_HEADER_VERSION), boardName, hwID, hwRev);
        }
        public static string UserErrBoardHeaderReadError(string boardName, string exceptionMessage)
        {
            return string.Format("{0} Board header {1} read error {2}", ScString(OPR_HEADER_READ_ERR), boardName, exceptionMessage);
        }

    }
}
