// Stand-in for plug-in namespaces that the app imports but uses nothing from (AssetBundle Manager, PoolManager,
// Stan's Assets, Unity Analytics, an Android handler plug-in).
namespace AssetBundles { static class Imported { } }
namespace PathologicalGames { static class Imported { } }
namespace SA.Foundation.Async { static class Imported { } }
namespace UnityEngine.Analytics { static class Imported { } }
namespace pk.andexhandler { static class Imported { } }
