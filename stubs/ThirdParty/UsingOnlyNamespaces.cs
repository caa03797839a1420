// Stand-in for third-party namespaces the scripts only name in `using` lines (Rewired, SALSA, CommandTerminal, ...): one placeholder type each so the namespace exists.
namespace Rewired { internal static class NamespaceMarker { } }
namespace CrazyMinnow.SALSA { internal static class NamespaceMarker { } }
namespace CommandTerminal { internal static class NamespaceMarker { } }
namespace ConsoleExtension { internal static class NamespaceMarker { } }
namespace BelteVex { internal static class NamespaceMarker { } }
namespace DigitalRuby { internal static class NamespaceMarker { } }
namespace CnControls { internal static class NamespaceMarker { } }
namespace PigeonCoopToolkit.Effects.Trails { internal static class NamespaceMarker { } }
namespace Apex.AI { internal static class NamespaceMarker { } }
namespace Apex.LoadBalancing { internal static class NamespaceMarker { } }
