// Stand-in for the physics server's framework: namespaces the plug-in imports and takes nothing from.
// A namespace of a referenced assembly exists only through a type, hence one marker each.

namespace Agilent.Physics.PhysicsPals { internal static class NamespaceMarker { } }
namespace Agilent.PhysicsServices.ErrorManagement { internal static class NamespaceMarker { } }
namespace Agilent.PhysicsServices.RuntimeFwk { internal static class NamespaceMarker { } }
namespace Agilent.RetailServices { internal static class NamespaceMarker { } }
namespace Agilent.SAPhysics { internal static class NamespaceMarker { } }
namespace Agilent.SAPhysics.PhaseNoise { internal static class NamespaceMarker { } }
namespace Agilent.SAPhysics.ConfigFiles { internal static class NamespaceMarker { } }
namespace Agilent.SAPhysics.Interfaces13 { internal static class NamespaceMarker { } }
namespace Agilent.ObtPhysics.PimInterfaces { internal static class NamespaceMarker { } }
