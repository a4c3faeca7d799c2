// Stand-in for the iOS mute-switch detector plug-in: there is no mute switch here, so it reads not muted.
public class MuteSwitchDetector : UnityEngine.MonoBehaviour
{
    public bool isMuted;
}
