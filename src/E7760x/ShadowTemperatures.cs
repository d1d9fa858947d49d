using Keysight.ObtPhysics.NG.Core.Util;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Server class that wraps hardware temperature shadowing.
    /// </summary>
    public class ShadowTemperatures
    {
        // IF Section
        public Shadow ModDemod = new Shadow(60, 600, 45);

        // RF Head
        public Shadow[] RFHead = new Shadow[HwSystemConfig.MAX_RH];

        /// <summary>
        /// Constructor
        /// </summary>
        public ShadowTemperatures()
        {
            for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
            {
                // Each head gets its own Shadow, built with the same arguments as ModDemod.
                RFHead[i] = new Shadow(60, 600, 45);
            }
        }

        /// <summary>
        /// Returns the RF Head last temperature value.
        /// </summary>
        /// <param name="index">RF Head index</param>
        /// <returns>RF Head temperature value in Celsius</returns>
        public double GetRfHeadTemperature(int index)
        {
            // The index is not checked. Valid values are 0 to MAX_RH - 1, and any other value
            // throws IndexOutOfRangeException.
            return RFHead[index].Value;
        }

        /// <summary>
        /// Imports the shadow temperature value of the RF Head objects.
        /// </summary>
        /// <param name="thermometerList">List of RF Head thermometers</param>
        /// <param name="tempSensorShadowValueList">List of RF Head temperature values</param>
        public void UpdateThermometersAndTemperatures(out string[] thermometerList, out double[] tempSensorShadowValueList)
        {
            // Both arrays are one longer than RFHead. Slot 0 holds ModDemod, and RF head i sits at
            // slot i + 1.
            thermometerList = new string[RFHead.Length + 1];
            tempSensorShadowValueList = new double[RFHead.Length + 1];

            for (int i = 0; i < RFHead.Length + 1; i++)
            {
                if (i == 0)
                {
                    thermometerList[i] = "TEMP_SENSOR";
                    tempSensorShadowValueList[i] = ModDemod.Value;
                }
                else
                {
                    // Names are one-based, so RFHead[0] is reported as "MH_RX_1".
                    thermometerList[i] = "MH_RX_" + i;
                    tempSensorShadowValueList[i] = RFHead[i - 1].Value;
                }
            }
        }
    }
}
