// The scene table's onboarding group: the English app's first scene (onboarding and login), its home, and the Benefit register scene.
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// This builds the JSON text for six keys, N1TET to N6TET, each holding a one-element array.
    /// The doubled braces in the interpolated string emit literal braces. For i = 1 the entry is
    /// "N1TET":[{"title":"Tet","subTitle":"Li xi","content":"Lucky money day
    /// 1","timePush":"09:00"}]. The entries are joined by commas inside the notifyTet2024 object.
    /// </summary>
    static readonly string TetTexts = "{\"notifyTet2024\":{" + string.Join(",", Enumerable.Range(1, 6).Select(i =>
        $"\"N{i}TET\":[{{\"title\":\"Tet\",\"subTitle\":\"Li xi\",\"content\":\"Lucky money day {i}\",\"timePush\":\"09:00\"}}]")) + "}}";

    static partial void RegisterOnboarding()
    {
        // The start; SplashScene, loaded after two hours away, holds the same.
        foreach (var scene in new[] { Define.SCENE_FIRST_SCENE, Define.SCENE_SPLASH }) Player.RegisterScene(scene, () =>
        {
            // Every singleton the onboarding screens call is spawned here as a root object, next
            // to the dispatchers.
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<SoundManager>();
            Player.Spawn<FullScreen>();
            // The notification object gets both JSON texts in its serialized fields, as the scene
            // file would give them.
            var push = Player.Spawn<CasePushNotificationCtrls>();
            push.dataBackup = PushTexts;
            push.contentNotifyTet2025 = TetTexts;
            // The Onboarding root holds two components and is the parent of the Main, Login and
            // Register screens.
            var root = Player.Spawn("Onboarding", null, typeof(OnboardingController), typeof(OnboardingUIManager)).transform;
            var main = Player.Spawn<OnboardingMain>("Main", root);
            // The snap scroller has five empty pages. Any change of selected page calls
            // NextScreen, whatever the page index.
            var snap = Player.Spawn<HorizontalScrollSnap>("HScr", main.transform);
            for (int i = 0; i < 5; i++) Player.Spawn("Page" + i, snap.transform);
            Set(main, "HScr", snap);
            snap.OnSelectionPageChangedEvent.AddListener(page => main.NextScreen());
            var login = Player.Spawn<OnboardingLogin>("Login", root);
            // Hold adds the named component and sets the login field. GetComponent then fetches
            // that same component for the panel's own fields.
            var account = login.Hold("_panelLoginByAccount", false, typeof(OnboardingLoginByAccount)).GetComponent<OnboardingLoginByAccount>();
            account.Hold("_error", false, typeof(TextMeshProUGUI));
            // The password toggle list holds two buttons in order, Show first and Hide second.
            Set(account, "showHidePassword", new List<Button> { Player.Spawn<Button>("Show", account.transform), Player.Spawn<Button>("Hide", account.transform) });
            var phone = login.Hold("_panelLoginByPhone", false, typeof(OnboardingForgotStepPhone)).GetComponent<OnboardingForgotStepPhone>();
            (phone.panelOTP = Player.Spawn("panelOTP", phone.transform)).SetActive(false);
            var code = login.Hold("_panelActiveCode", false, typeof(OnboardingActiveCode)).GetComponent<OnboardingActiveCode>();
            // The active-code panel's _panelMain field points at its own object. Its four result
            // panels are held hidden.
            Set(code, "_panelMain", code.gameObject);
            foreach (var result in new[] { "_panelActiveFail", "_panelActiveSuccess", "_panelOldCode", "_panelConfirmPhone" })
                code.Hold(result, false);
            // Login, and later Register, are hidden after they are built, so Main is the only
            // onboarding screen active at the start.
            login.gameObject.SetActive(false);
            var register = Player.Spawn<OnboardingRegister>("Register", root);
            var trial = Player.Spawn<TrialPhoneInputValidateController>("phoneInput", register.transform);
            (trial.panelOTP = Player.Spawn("panelOTP", trial.transform)).SetActive(false);
            register.gameObject.SetActive(false);
        });

        Player.RegisterScene(Define.SCENE_SHOW_LOADING_MAIN, () =>
        {
            Dispatchers();
            Player.Spawn<ShowLoadingController>();
        });

        // The home scene spawns its own data, request and sound singletons next to the home UI.
        Player.RegisterScene(Define.SCENE_HOME, () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<SoundManager>();
            // This holder is a root object, not under an owner. The holiday popup, the buy-VIP
            // popups and the parent gate all live in it as templates.
            var prefabs = Prefabs();
            var home = Player.Spawn("Home", null, typeof(HomeUIManager), typeof(LoadingController)).GetComponent<HomeUIManager>();
            foreach (var panel in new[] { "_panelHome", "_panelPart", "_panelShop", "_giftHome", "_giftPart" })
                home.Hold(panel, false);
            home.Hold("_btnHoliday", false, typeof(TextMeshProUGUI));
            Set(home, "_holidayEventPopup", Player.Spawn<TetEventPopupMenu>("HolidayPopup", prefabs).gameObject);
            // The buy-VIP pop-ups, each the app's class made for it; the flash-sale ones open while a flash sale is on.
            foreach (var (field, popup) in new[] { ("_popupFull", typeof(PopupFullStickerClass)), ("_popupFullFlashSale", typeof(GameBuyVipPanelFlashSale)),
                ("_popupOpenVip", typeof(RegisterMHBLFromStickerClass)), ("_popupUnlockFlashSale", typeof(RegisterMHBLFromStickerClassFlashSale)) })
                Set(home, field, Player.Spawn(field, prefabs, popup));
            // Each list field gets a one-element list whose object is a hidden child of Home,
            // named FreeList or VipList.
            foreach (var (field, name) in new[] { ("_UIListsFree", "FreeList"), ("_UIListVip", "VipList") })
            {
                var list = Player.Spawn(name, home.transform);
                list.SetActive(false);
                Set(home, field, new List<GameObject> { list });
            }
            // The parent-gate prefab that ParentGate builds in the holder becomes the home
            // manager's lock panel.
            Player.Spawn<HomeManager>().PanelParentLock = ParentGate(prefabs);
            Player.Spawn<BenefitPopupController>("BenefitPopup");
            Player.Spawn("ScrollView", null, typeof(MyScrollRect), typeof(WheelRotatingManager), typeof(MeshRenderer), typeof(BackGroundRepeat));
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
            // The keep-user popup stays active and the success popup is hidden. The scroll rect
            // component goes to scrollRect, and its GameObject goes to mScrollRect.
            panel.mKeepUserPopup = Player.Spawn<BenefitKeepUserPopupCtrl>("KeepUserPopup", panel.transform).gameObject;
            (panel.mSucessPopup = Player.Spawn<BenefitRegisterSuccessCtrl>("SuccessPopup", panel.transform).gameObject).SetActive(false);
            panel.mScrollRect = (panel.scrollRect = Player.Spawn<MyScrollRect>("ScrollRect", panel.transform)).gameObject;
        });
    }

    /// <summary>The parent gate prefab: a keypad of buttons named "0".."9", "Delete" and "OK", and three answer slots.</summary>
    static GameObject ParentGate(Transform prefabs)
    {
        // The keypad gets twelve buttons under Input, spawned in order "0" to "9", then "Delete",
        // then "OK". NUM holds the texts Num1 to Num3 in that order.
        var gate = Player.Spawn<PanelBoMe>("PanelParentLock", prefabs);
        gate.Input = Player.Spawn("Input", gate.transform);
        foreach (var key in "0123456789".Select(c => c.ToString()).Concat(new[] { "Delete", "OK" }))
            Player.Spawn<Button>(key, gate.Input.transform);
        gate.NUM = Enumerable.Range(1, 3).Select(i => Player.Spawn<Text>("Num" + i, gate.transform)).ToList();
        return gate.gameObject;
    }
}
