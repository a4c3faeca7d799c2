/*
 * Runs a register panel. On start it stores the screen orientation and canvas scaler match, links
 * its keep-user popup and hides a loading cover after 0.25 s. Quitting alternates between showing
 * the keep-user popup and leaving, and leaving loads a scene chosen by the stored channel. The
 * main content is moved with DOTween, both to scroll to the bottom and to focus the register body.
 */
using Benefit;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BenefitRegisterPanelCtrl : MonoBehaviour
{
    public GameObject loading;
    public GameObject mKeepUserPopup;
    public GameObject mSucessPopup;
    public GameObject mBodyDefault;
    public MyScrollRect scrollRect;
    public RectTransform transMain;
    public GameObject mScrollRect;
    public float mAutoScrollSpd = 0f;
    /// <summary>
    /// Starts at -1 and becomes 1899 after OnScrollToBottom; SetBodyRegister(false) moves the
    /// content back to this value.
    /// </summary>
    private float limitPos = -1;
    public float limitPosRegister = 700;
    private float previousMatch;
    private bool portrait;
    /// <summary>
    /// Starts true, so the first OnQuit flips it to false and shows the keep-user popup; a second
    /// call flips it back to true and quits.
    /// </summary>
    private bool isQuit = true;
    void Start()
    {
        InitData();
    }

    private void InitData()
    {
        loading?.SetActive(true);
        // The orientation and canvas scaler match on entry, put back on disable.
        portrait = Screen.orientation == ScreenOrientation.Portrait;
        // With no scalers, previousMatch stays 0, but OnDisable then has no scaler to write it to.
        if (FullScreen.instance.scalers.Count > 0) previousMatch = FullScreen.instance.scalers[0].matchWidthOrHeight;

        mKeepUserPopup.SetActive(false);
        mBodyDefault?.SetActive(true);

        scrollRect.content = transMain;

        // Gives the keep-user popup a reference to this panel.
        mKeepUserPopup.GetComponent<BenefitKeepUserPopupCtrl>().OnRegister(this);

        WaitingCycle.HideCycle();
        TaskUtil.Delay(this, () => {
            loading?.SetActive(false);
        }, 0.25f) ;
    }

    /// <summary>
    /// On disable, orientation and canvas scaler match are set back from the fields InitData
    /// stored.
    /// </summary>
    private void OnDisable()
    {
        // portrait is false for every orientation other than Portrait, landscape ones included, so
        // all of those pass true here.
        FullScreen.instance.ShowLandScapeLeft(!portrait);
        foreach (CanvasScaler scale in FullScreen.instance.scalers)
        {
            scale.matchWidthOrHeight = previousMatch;
        }
    }

    public void OnShowKeepUserPopup()
    {
        mKeepUserPopup.SetActive(true);
    }

    public void OnQuit()
    {
        isQuit = !isQuit;
        if (!isQuit)
        {
            // Show Keep User Popup
            OnShowKeepUserPopup();
        }
        else
        {
            // Exit Panel Register
            ForceQuitPanel();
        }
    }

    public void ForceQuitPanel()
    {
        WaitingCycle.WaitingForResponse(null);
        NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.None;
        UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.other);
        DataManager.Instance.jalnenixState.channelInfoParent = CHANNEL_INFO_PARENT.other;
        DataManager.Instance.jalnenixState.registerSourceReportL1 = REGISTER_RESULT_SOURCE_REPORT.None;

        // The scene load waits 0.5 s and reads the channel inside the delay. The channel is then
        // reset to NONE so a later register flow starts from the default. A channel not listed in
        // the switch loads no scene, but it is still reset.
        TaskUtil.Delay(this, () =>
        {
            DataManager.Instance.jalnenixKeyInt.idInfoParent = 1;
            switch (DataManager.Instance.jalnenixState.channelMHBLFromAnother)
            {
                case CHANNEL_TO_MHBL_FROM_SCENE.MATH:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.MATH;
                    // Math goes back to the scene of the current math level, not to a fixed scene
                    // name.
                    Define.loadScene(DataManager.Instance.getMathLevelCurrent());
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.LIVECLASS:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;
                    Define.loadScene(Define.SCENE_HOME_LIVE_CLASS);
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.CATEGORY:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;
                    Define.loadScene(Define.SCENE_CATEGORIES);
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.SUPPERMARKET:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;
                    Define.loadScene(Define.SCENE_SUPPER_MARKET);
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.STICKER:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;
                    Define.loadScene(Define.SCENE_HOME_STICKER);
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.L1_NEW:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;
                    Define.loadScene(Define.SCENE_L1_NEW);
                    break;
                case CHANNEL_TO_MHBL_FROM_SCENE.NONE:
                    DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;

                    Define.loadScene(Define.SCENE_HOME);

                    break;
            }
            DataManager.Instance.jalnenixState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
        }, 0.5f);
    }

    public void OnShowPopupSuccess()
    {
        mSucessPopup?.SetActive(true);
    }

    public void OnScrollToBottom(string trackingLine = "null")
    {
        // Vertical scrolling is turned off during the 0.5 s tween to y 1899 so drags do not fight
        // it; OnMoveComplete turns it back on.
        mScrollRect.GetComponent<MyScrollRect>().vertical = false;
        limitPos = 1899;
        transMain.DOAnchorPosY(limitPos, 0.5f).OnComplete(OnMoveComplete);
    }
    private void OnMoveComplete()
    {
        mScrollRect.GetComponent<MyScrollRect>().vertical = true;
    }
    public void SetBodyRegister(bool isFocus)
    {
        if (isFocus)
        {
            // Focus moves the content to limitPosRegister, 700 by default; losing focus returns it
            // to limitPos.
            transMain.DOAnchorPosY(limitPosRegister, 0.25f);
        }
        else
        {
            transMain.DOAnchorPosY(limitPos, 0.25f);
        }
    }
}
