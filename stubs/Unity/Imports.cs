// Stand-in for plug-in namespaces that the app imports but uses nothing from (AssetBundle Manager, PoolManager,
// Stan's Assets, Unity Analytics, an Android handler plug-in, TigerForge, Mkey, Chupacabra, Smooth Camera Shaker,
// Aladdin extensions, Compent, AVPro Video demos).
namespace AssetBundles { static class Imported { } }
namespace PathologicalGames { static class Imported { } }
namespace SA.Foundation.Async { static class Imported { } }
namespace UnityEngine.Analytics { static class Imported { } }
namespace pk.andexhandler { static class Imported { } }
namespace TigerForge { static class Imported { } }
namespace Mkey { static class Imported { } }
namespace Chupacabra { static class Imported { } }
namespace Compent { static class Imported { } }
namespace FirstGearGames.SmoothCameraShaker { static class Imported { } }
namespace Aladdin.Extension { static class Imported { } }
namespace AVProVideoDemo { static class Imported { } }
