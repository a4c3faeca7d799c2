/*
 * Records that a benefit popup was viewed, in tracking and in PlayerPrefs, and on register or
 * close passes control on and destroys the popup. The static BenefitClass.source picks which
 * "shown" key is written. The serialized source field is handed on as the scene source only when
 * the user registers.
 */
using Benefit;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

using UnityEngine;

public class BenefitPopupController : MonoBehaviour
{
    public BenefitClass.BENEFIT_SOURCE_SCENE source;
    void Start()
    {
        TrackingView();
    }

    public void OnClose()
    {
        // Setting the static source back to None on close means the next popup starts with no
        // source unless a caller sets one again.
        BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.None;
        DataManager.Instance.jalnenixMathConfig.isShowPopupMath = false;
        Destroy(gameObject);
    }

    private void TrackingView()
    {
        BenefitClass.typeBackground = BenefitClass.BENEFIT_TYPE_BACKGROUND.NONE;
        string key = string.Empty;
        switch (BenefitClass.source)
        {
            case BenefitClass.BENEFIT_SOUCRE.Categories:
                key = BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT;
                break;
            case BenefitClass.BENEFIT_SOUCRE.Math:
                key = BenefitClass.KEY_SHOW_MATH_BENEFIT;
                break;
            case BenefitClass.BENEFIT_SOUCRE.LiveClass:
                key = BenefitClass.KEY_SHOW_LIVECLASS_BENEFIT;
                break;
        }
        BenefitClass.TrackingBenifit_View();
        PlayerPrefs.SetString(key, DataInfo.YES);
        PlayerPrefs.SetString(BenefitClass.REGISTER_FORM_V3_SUCCESS_BENEFIT, DataInfo.NO);
        // The show date is stored only when the register-success-only flag is YES, and
        // ToShortDateString formats it in the current culture.
        if (PlayerPrefs.GetString(BenefitClass.KEY_REGISTER_SUCCESS_ONLY_BENEFIT, DataInfo.NO).Equals(DataInfo.YES))
        {
            string currentDate = System.DateTime.Now.ToShortDateString();
            PlayerPrefs.SetString(BenefitClass.KEY_TIME_SHOW_POPUP_BENEFIT, currentDate);
        }
    }

    public void OnRegister()
    {
        BenefitClass.TrackingBenifit_Click();
        BenefitClass.sourceSceen = source;
        // Both scene checks run on their own: English home opens the parent lock panel with child
        // index 14, and math home raises the parent gate with BENEFIT as its target.
        if(Define.isSceneHomeEnglish())
        {
            DataManager.Instance.jalnenixState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;
            Instantiate(HomeManager.instance.PanelParentLock, HomeManager.instance.canvas2.transform).GetComponent<PanelBoMe>().indexChild = 14;
        }
        if (Define.isSceneHomeMath())
        {
            DataManager.Instance.jalnenixState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.MATH;
            DataManager.Instance.jalnenixMathConfig.isShowPopupMath = false;
            DataManager.Instance.jalnenixState.parentGateMathSceneMove = PARENT_GATE_MATH_SCENE_MOVE.BENEFIT;
            MathManager.instance.PostEventShowParentGate(true);
        }

        DataManager.Instance.jalnenixMathConfig.isShowPopupMath = false;
        Destroy(gameObject);
    }
}
