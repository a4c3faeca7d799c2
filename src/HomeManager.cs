using IxtaNix;
using UnityEngine;

/// <summary>
/// The English home's holder of prefabs and canvases that popups opened from it use, such as the
/// parent gate; once the profile has loaded it has the home leave loading and show the profile's level,
/// top lists and gift, and schedules a VIP-class user's reminders.
/// </summary>
public class HomeManager : MonoBehaviour
{
    public static HomeManager instance;

    public GameObject PanelParentLock;
    public GameObject canvas2;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        this.RegisterListener(EventID.HOME_LOADING_PROFILE_SUCCESS, (param) => OnLoadingProfile((bool)param));
    }

    private void OnLoadingProfile(bool _isDone)
    {
        if (!_isDone)
            return;
        this.PostEvent(EventID.SHOW_LOADING_ALL, false);
        this.PostEvent(EventID.HOME_SHOW_INFO_LEVEL);
        this.PostEvent(EventID.HOME_SHOW_TOP_UI);
        this.PostEvent(EventID.HOME_SHOW_GIFT);
        if (CasePushNotificationCtrls.instance && APIRequest.instance.IsVIPClass())
        {
            CasePushNotificationCtrls.instance.SendRemindToStudyVIPClass();
            CasePushNotificationCtrls.instance.HandlerNotiTet2024();
        }
    }
}
