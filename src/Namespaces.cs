// Namespaces of the plug-in that files import and take nothing from.

namespace Keysight.ObtPhysics.PimDataRh { }
namespace Keysight.ObtPhysics.NG.Core.IO.Modem { }
namespace Keysight.ObtPhysics.NG.Core.Measurements { }
namespace Keysight.ObtPhysics.NG.Core.Progress { }
namespace Keysight.ObtPhysics.NG.Core.Services { }
namespace Keysight.ObtPhysics.NG.Core.UTR { }
namespace Keysight.ObtPhysics.NG.E7760x.DataAccess { }
namespace Keysight.ObtPhysics.NG.E7760x.RHCOM { }
namespace Keysight.ObtPhysics.NG.E7760x.SamplerOptions { }
namespace Keysight.ObtPhysics.NG.E7760x.Temperature { }
namespace RemoteHead { }
