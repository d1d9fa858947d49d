/*
 * Holds per-head hardware settings as sets of public ConfigValue fields, each of which remembers
 * whether it has been assigned. A read of an unassigned value throws, so code that fills a
 * settings object must assign every field that later code reads. RhHwSettings.clear resets every
 * public field of the concrete subclass through reflection, so the three setting sets below share
 * one reset without listing their fields. The M1740A set also defines the Filter codes used by its
 * TX and RX filter fields.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using Keysight.ObtPhysics.NG.E7760x.Alignments;

namespace Keysight.ObtPhysics.NG.E7760x
{
	/// <summary>
	/// A value paired with an assigned flag; a fresh settings object holds these in their default
	/// state, which counts as unassigned.
	/// </summary>
	public struct ConfigValue<T>
	{
		T m_value;
		bool m_isSet;

		public T val
		{
			// Reading before any assignment throws, so a setting that was never filled in fails at
			// once instead of yielding default(T), such as 0 for a byte.
			get { if (!m_isSet) throw new System.Exception("Invalid head HW setting"); else return m_value; }	// implicit get
			// Any assignment marks the value as set, including an assignment of default(T).
			set { m_value = value; m_isSet = true; }							// implicit set
		}

		public bool isSet{
			get { return m_isSet; }
		}
		/// <summary>
		/// Only the flag is reset; the old value stays in the struct but cannot be read until val
		/// is assigned again.
		/// </summary>
		public void clear()
		{
			m_isSet = false;
		}
	}

	public abstract class RhHwSettings
	{
		protected RhHwSettings()
		{
		}

		// reset all values to uninitialized
		public void clear()
		{
			// GetFields with no binding flags returns the public fields of the runtime subclass,
			// so every public ConfigValue field declared below is visited and non-public fields
			// are not.
			FieldInfo[] fields = GetType().GetFields();

			foreach (FieldInfo f in fields)
			{
				// ConfigValue is a struct, so GetValue returns a boxed copy, and clear changes
				// that box, not the field itself.
				Object o = f.GetValue(this);
				MethodInfo m = f.FieldType.GetMethod("clear");
				// A field whose type has no public clear method is skipped here and written back
				// unchanged.
				if (m != null) m.Invoke(o, null);
				// Writing the boxed copy back is what makes the reset reach this object; without
				// it the cleared copy would be discarded.
				f.SetValue(this, o);
			}
		}
	}

	[XmlInclude(typeof(RhHwSettingsSingle))]
	public class RhHwSettingsSingle : RhHwSettings
	{
		/// <summary>
		/// In this set the _dB fields are bytes and the _DAC fields are ushort, and each is set and
		/// cleared on its own.
		/// </summary>
		public ConfigValue<byte> ATT6_1_dB;
		public ConfigValue<byte> ATT6_2_dB;
		public ConfigValue<byte> ATT7_1_dB;
		public ConfigValue<ushort> ATT7_1_DAC;

		public ConfigValue<bool> LowPowerMode;
		public ConfigValue<bool> TX_24G_28G_SEL;

		public ConfigValue<byte> ATT6_4_dB;
		public ConfigValue<byte> ATT7_2_dB;
		public ConfigValue<ushort> ATT7_2_DAC;
		public ConfigValue<byte> ATT7_3_dB;
		public ConfigValue<bool> HighPowerMode;

		public ConfigValue<byte> TX_ATT6_3_dB;
		public ConfigValue<byte> RX_ATT6_3_dB;
        // Hmm - these are really for the 2_3_S233 to allow calibration tools to more precisely set
        // these two attenuators
        public ConfigValue<ushort> ATT7_1_DAC_Min;
        public ConfigValue<ushort> ATT7_1_DAC_Max;
        public ConfigValue<ushort> ATT7_2_DAC_Min;
        public ConfigValue<ushort> ATT7_2_DAC_Max;
	}

	[XmlInclude(typeof(RhHwSettingsDouble))]
	public class RhHwSettingsDouble : RhHwSettings
	{
		public ConfigValue<RhPathConfig> TxPathConfig;
		/// <summary>
		/// Unlike the byte fields in RhHwSettingsSingle, some _dB fields here are doubles.
		/// </summary>
		public ConfigValue<double> ATT6_1_dB;
		public ConfigValue<double> ATT6_2_dB;
		public ConfigValue<double> ATT7_1_dB;
		public ConfigValue<byte> ATT7_2_dB;
		public ConfigValue<ushort> ATT7_2_DAC;
		public ConfigValue<byte> ATT7_3_dB;
		public ConfigValue<ushort> ATT7_3_DAC;
		public ConfigValue<byte> ATT7_4_dB;
		public ConfigValue<ushort> ATT7_4_DAC;
		public ConfigValue<bool> TxLowPowerMode;
		public ConfigValue<bool> TxIfFiltHi;
		public ConfigValue<bool> TxRfFiltHi;

		public ConfigValue<RhPathConfig> RxPathConfig;
		public ConfigValue<byte> ATT7_5_dB;
		public ConfigValue<ushort> ATT7_5_DAC;
		public ConfigValue<byte> ATT7_6_dB;
		public ConfigValue<ushort> ATT7_6_DAC;
		public ConfigValue<byte> ATT7_7_dB;
		public ConfigValue<ushort> ATT7_7_DAC;
		public ConfigValue<double> ATT7_8_dB;
		public ConfigValue<double> ATT6_3_dB;
		public ConfigValue<double> TX_ATT6_4_dB;
		public ConfigValue<double> RX_ATT6_4_dB;
        // Hmm - these are really for the 2_3_S233 to allow calibration tools to more precisely set
        // the correct attenuators
        public ConfigValue<ushort> ATT7_2_DAC_Min;
        public ConfigValue<ushort> ATT7_2_DAC_Max;
        public ConfigValue<ushort> ATT7_3_DAC_Min;
        public ConfigValue<ushort> ATT7_3_DAC_Max;
        public ConfigValue<ushort> ATT7_4_DAC_Min;
        public ConfigValue<ushort> ATT7_4_DAC_Max;
        public ConfigValue<ushort> ATT7_5_DAC_Min;
        public ConfigValue<ushort> ATT7_5_DAC_Max;
        public ConfigValue<ushort> ATT7_6_DAC_Min;
        public ConfigValue<ushort> ATT7_6_DAC_Max;
        public ConfigValue<ushort> ATT7_7_DAC_Min;
        public ConfigValue<ushort> ATT7_7_DAC_Max;

		public ConfigValue<bool> UseTxAmpPath;
	}

	[XmlInclude(typeof(RhHwSettings_M1740A))]
	public class RhHwSettings_M1740A : RhHwSettings
	{
		/// <summary>
		/// Explicit codes 0x00 to 0x05 fix the int value that each filter converts to.
		/// </summary>
		public enum Filter : int
		{
			None = 0x00,
			Filt28 = 0x01,
			Filt31 = 0x02,
			Filt34 = 0x03,
			Filt41 = 0x04,
			Filt44 = 0x05
		}

		public ConfigValue<bool> IsPortA;

		public ConfigValue<double> ATT_TX_High_dB;
		public ConfigValue<double> ATT_TX_Low_dB;
		public ConfigValue<double> ATT_RX_High_dB;
		public ConfigValue<double> ATT_RX_Low_dB;

		public ConfigValue<double> ATT_TX_dB;
		public ConfigValue<double> ATT_MOD_dB;
		public ConfigValue<ushort> ATT_MOD_DAC;
		public ConfigValue<RhHwSettings_M1740A.Filter> TX_Filter;
		public ConfigValue<UInt16> TX_VVA_Temp_Comp;
		public ConfigValue<byte> MOD_CW_DAC;
	
		public ConfigValue<double> ATT_RX_dB;
		public ConfigValue<double> ATT_DEMOD_dB;
		public ConfigValue<ushort> ATT_DEMOD_DAC;
		public ConfigValue<RhHwSettings_M1740A.Filter> RX_Filter;

		public ConfigValue<bool> MOD_MIX_SENSE_INVERT;
		public ConfigValue<bool> DEMOD_MIX_SENSE_INVERT;

		public ConfigValue<double> IF_TX_ATTEN_dB;
		public ConfigValue<double> IF_RX_ATTEN_dB;

		public ConfigValue<byte> LO_TX_FILT;
		public ConfigValue<byte> LO_TX_ATTEN;
		public ConfigValue<bool> LO_TX_DIV2;
		public ConfigValue<byte> LO_RX_FILT;
		public ConfigValue<byte> LO_RX_ATTEN;
		public ConfigValue<bool> LO_RX_DIV2;

		public ConfigValue<byte> TX_Phase_I;
		public ConfigValue<byte> TX_Phase_Q;
		public ConfigValue<byte> TX_Pos_Offset_I;
		public ConfigValue<byte> TX_Pos_Offset_Q;
		public ConfigValue<byte> TX_Neq_Offset_I;
		public ConfigValue<byte> TX_Neq_Offset_Q;
	
		public ConfigValue<byte> RX_Phase_I;
		public ConfigValue<byte> RX_Phase_Q;
		public ConfigValue<byte> RX_Coarse_Gain_I;
		public ConfigValue<byte> RX_Coarse_Gain_Q;
		public ConfigValue<byte> RX_Fine_Gain_I;
		public ConfigValue<byte> RX_Fine_Gain_Q;
	}
}
