using System.Linq;
using System.Xml.Serialization;

using Agilent.PhysicsServices.RuntimeFwk;

using Keysight.ObtPhysics.NG.Core.Progress;
using Keysight.ObtPhysics.NG.Core.Util;
using Keysight.ObtPhysics.NG.Core.UTR;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Keysight.ObtPhysics.NG.E7760x.SamplerOptions;

#pragma warning disable 675	// careless :, for use of enums in other classes as int.

namespace Keysight.ObtPhysics.NG.E7760x
{
	/// <summary>
	/// Specific control interface for 8760x product line using M1740A head.
	/// This is a specialized class from RhControlBase. Do not instantiate directly.
	/// RhController_M1740A_Base <- RhControllerBase <- RhControlBase
	/// To create instance explicitly, use RhControllerFactory.createRhController()
	/// </summary>
	public abstract class RhController_M1740A_Base : RhControllerBase
	{
		/// <summary>
		/// Forwards every argument unchanged to RhControllerBase; this class adds no state of its
		/// own, so all construction work happens in the base class.
		/// </summary>
		public RhController_M1740A_Base(IOManager im, CalDataManager cm, int logicalRhId, RHSession rhs, RhSetPathChangedDelegate setPathChanged, RhSetControlPathDelegate setPath,
				Shadow shadowTemperature, RhConfig headConfig)
			: base(im, cm, logicalRhId, rhs, setPathChanged, setPath, shadowTemperature, headConfig)
		{
		}

		/// <summary>
		/// Every concrete M1740A controller must implement this, because the base class provides no
		/// default behaviour.
		/// </summary>
		public abstract void SetLoopbackModeForced( bool loopback );
	}

}
