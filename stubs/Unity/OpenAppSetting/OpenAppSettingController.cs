// Stand-in for the open-app-settings plug-in's component: the app only holds a reference to it.
public class OpenAppSettingController : UnityEngine.MonoBehaviour { }
