// Stand-in for UI Toolkit (UnityEngine.UIElements), which the app imports but uses nothing from.
namespace UnityEngine.UIElements { static class Imported { } }
