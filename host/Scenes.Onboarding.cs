// The scene table's onboarding group: the English app's first scene (onboarding and login), its home, and the Benefit register scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Benefit;
using IxtaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityHost;

public static partial class SceneTable
{
    /// <summary>The local push texts the notification object carries in the scene (its inspector JSON).</summary>
    const string PushTexts = "{\"notifyListMKT\":{\"US_1\":[{\"title\":\"Babi\",\"content\":\"Time for today's English lesson!\",\"timePush\":\"19:30\"}]}}";
    static readonly string TetTexts = "{\"notifyTet2024\":{" + string.Join(",", Enumerable.Range(1, 6).Select(i =>
        $"\"N{i}TET\":[{{\"title\":\"Tet\",\"subTitle\":\"Li xi\",\"content\":\"Lucky money day {i}\",\"timePush\":\"09:00\"}}]")) + "}}";

    static partial void RegisterOnboarding()
    {
        Player.RegisterScene(Define.SCENE_FIRST_SCENE, () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<SoundManager>();
            Player.Spawn<FullScreen>();
            var push = Player.Spawn<CasePushNotificationCtrls>();
            push.dataBackup = PushTexts;
            push.contentNotifyTet2025 = TetTexts;
            var root = Player.Spawn("Onboarding", null, typeof(OnboardingController), typeof(OnboardingUIManager)).transform;
            var main = Player.Spawn<OnboardingMain>("Main", root);
            var snap = Player.Spawn<HorizontalScrollSnap>("HScr", main.transform);
            for (int i = 0; i < 5; i++) Player.Spawn("Page" + i, snap.transform);
            Set(main, "HScr", snap);
            var login = Player.Spawn<OnboardingLogin>("Login", root);
            var account = Panel<OnboardingLoginByAccount>(login, "_panelLoginByAccount");
            Hidden(account, "_error").AddComponent<TextMeshProUGUI>();
            Set(account, "showHidePassword", new List<Button> { Player.Spawn<Button>("Show", account.transform), Player.Spawn<Button>("Hide", account.transform) });
            var phone = Panel<OnboardingForgotStepPhone>(login, "_panelLoginByPhone");
            (phone.panelOTP = Player.Spawn("panelOTP", phone.transform)).SetActive(false);
            var code = Panel<OnboardingActiveCode>(login, "_panelActiveCode");
            foreach (var result in new[] { "_panelActiveFail", "_panelActiveSuccess", "_panelOldCode", "_panelConfirmPhone" })
                Hidden(code, result);
            login.gameObject.SetActive(false);
            var register = Player.Spawn<OnboardingRegister>("Register", root);
            var trial = Player.Spawn<TrialPhoneInputValidateController>("phoneInput", register.transform);
            (trial.panelOTP = Player.Spawn("panelOTP", trial.transform)).SetActive(false);
            register.gameObject.SetActive(false);
        });

        Player.RegisterScene(Define.SCENE_HOME, () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<SoundManager>();
            var prefabs = Player.Spawn("Prefabs", null);
            prefabs.SetActive(false);
            var home = Player.Spawn("Home", null, typeof(HomeUIManager), typeof(LoadingController)).GetComponent<HomeUIManager>();
            foreach (var panel in new[] { "_panelHome", "_panelPart", "_panelShop", "_giftHome", "_giftPart" })
                Hidden(home, panel);
            Hidden(home, "_btnHoliday").AddComponent<TextMeshProUGUI>();
            Set(home, "_holidayEventPopup", Player.Spawn<TetEventPopupMenu>("HolidayPopup", prefabs.transform).gameObject);
            Set(home, "_UIListsFree", new List<GameObject> { Hidden(home, "FreeList") });
            Set(home, "_UIListVip", new List<GameObject> { Hidden(home, "VipList") });
            Player.Spawn<HomeManager>().PanelParentLock = ParentGate(prefabs.transform);
            Player.Spawn<AdjustMKTPopup.BannerFooter>();
            Player.Spawn<BenefitSettingCtrl>();
        });

        Player.RegisterScene(Define.SCENE_MHBL_BENEFIT, () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<FullScreen>();
            var panel = Player.Spawn<BenefitRegisterPanelCtrl>("BenefitRegister");
            panel.mKeepUserPopup = Player.Spawn<BenefitKeepUserPopupCtrl>("KeepUserPopup", panel.transform).gameObject;
            (panel.mSucessPopup = Player.Spawn<BenefitRegisterSuccessCtrl>("SuccessPopup", panel.transform).gameObject).SetActive(false);
            panel.mScrollRect = (panel.scrollRect = Player.Spawn<MyScrollRect>("ScrollRect", panel.transform)).gameObject;
        });
    }

    /// <summary>The parent gate prefab: a keypad of buttons named "0".."9", "Delete" and "OK", and three answer slots.</summary>
    static GameObject ParentGate(Transform prefabs)
    {
        var gate = Player.Spawn<PanelBoMe>("PanelParentLock", prefabs);
        gate.Input = Player.Spawn("Input", gate.transform);
        foreach (var key in "0123456789".Select(c => c.ToString()).Concat(new[] { "Delete", "OK" }))
            Player.Spawn<Button>(key, gate.Input.transform);
        gate.NUM = Enumerable.Range(1, 3).Select(i => Player.Spawn<Text>("Num" + i, gate.transform)).ToList();
        return gate.gameObject;
    }

    /// <summary>A hidden child, held in that field of its parent if it has one.</summary>
    static GameObject Hidden(Component parent, string field)
    {
        var child = Player.Spawn(field, parent.transform);
        child.SetActive(false);
        if (parent.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) != null) Set(parent, field, child);
        return child;
    }

    /// <summary>A sub-panel held in a GameObject field of its parent panel, hidden until opened.</summary>
    static T Panel<T>(Component parent, string field) where T : Component
    {
        var panel = Player.Spawn<T>(field, parent.transform);
        Set(parent, field, panel.gameObject);
        panel.gameObject.SetActive(false);
        return panel;
    }
}
