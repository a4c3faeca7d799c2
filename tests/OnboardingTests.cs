/*
 * Exercises onboarding and login, the English home screen, the buy-VIP and Benefit flows, and
 * local push-notification scheduling. The Backend object sets up accounts, VIP days, activation
 * codes and OTPs, which the app then reads through its API calls. Tests load scenes with the Load
 * helper, read private fields with Field, which walks base classes, and find components that may
 * be inactive with Find. RunUntil wraps Player.RunUntil so that any exception ends the wait and
 * fails the test instead of timing out, and Logged checks the analytics events recorded in
 * FirebaseAnalytics.Logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Benefit;
using Firebase.Analytics;
using IxtaNix;
using Lean.Localization;
using NotificationSamples;
using QuanoLio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Onboarding and login, the English home, the buy-VIP and Benefit popups, local push notifications.</summary>
public class OnboardingTests : AppTest
{
    /// <summary>
    /// Each of these three properties reads its source on every access, so they follow the current
    /// DataManager instance and the active scene.
    /// </summary>
    static IxtaNixConfig Config => DataManager.Instance.ixtaNixConfig;
    static JalnenixKeyProfile Keys => DataManager.Instance.jalnenixKeyProfile;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Reads an instance field of any visibility. DeclaredOnly at each level of the base-type walk
    /// is needed because GetField on a derived type does not return private fields declared on a
    /// base class. The nearest declaration wins; if there is none, a MissingFieldException names
    /// the field, and a wrong T throws on the cast.
    /// </summary>
    static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return (T)f.GetValue(target);
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Searches under each root transform, including inactive descendants, and returns the first
    /// match or null. This finds hidden panels that FindObjectOfType would skip.
    /// </summary>
    static T Find<T>() where T : Component =>
        Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.GetComponentInChildren<T>(true)).FirstOrDefault(c => c != null);

    /// <summary>
    /// LoadScene takes effect on a later frame, so the 0.1 s run lets the new scene load and start
    /// before the caller inspects it.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Player.Run(0.1f);
    }

    /// <summary>
    /// Ending the wait on the first exception and then asserting there are none makes a thrown
    /// exception fail with its own message rather than as a timeout.
    /// </summary>
    static void RunUntil(Func<bool> condition)
    {
        Assert.True(Player.RunUntil(() => condition() || Player.Exceptions.Count > 0));
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>
    /// With no source, only the event name must match; otherwise some parameter's value, as text,
    /// must equal the source.
    /// </summary>
    static bool Logged(string name, string source = null) =>
        FirebaseAnalytics.Logged.Any(e => e.name == name && (source == null || e.parameters.Any(p => p.Value.ToString() == source)));

    /// <summary>The English app's first scene, with the login menu opened from the intro carousel.</summary>
    static OnboardingLogin OpenLogin()
    {
        Load(Define.SCENE_FIRST_SCENE);
        var main = Find<OnboardingMain>();
        // Tapping the has-account button hides the intro and shows the login menu, which is
        // returned to the caller.
        main.OnClickHasAccount();
        Assert.False(main.gameObject.activeSelf);
        var login = Find<OnboardingLogin>();
        Assert.True(login.gameObject.activeSelf);
        return login;
    }

    static int SignIn(string user, string password)
    {
        // Result code 1 is the only accepted outcome; the user id is then read from PlayerPrefs,
        // where the login stores it.
        Assert.Equal(1, Await<int>(cb => APIRequest.instance.ApiLoginByUserNameAndPassword(user, password, (code, m, u, e) => cb(code))));
        return PlayerPrefs.GetInt(DataInfo.KEY_USER_ID);
    }

    [Fact]
    public void TheHostStartsOnTheOnboardingAndTheRKeyReloadsTheSchoolFirstScene()
    {
        // Feeding quit on standard input lets Program.Main return after starting the app.
        Console.SetIn(new System.IO.StringReader("quit\n"));
        Program.Main(new string[0]);
        Assert.Equal(Define.SCENE_FIRST_SCENE, Scene);
        Assert.True(Find<OnboardingMain>().gameObject.activeSelf);
        Program.Command("scene School_FirstScene");
        var reload = Find<ReloadSceneOnKeyDown>();
        // The R key reloads the scene. The old ReloadSceneOnKeyDown is destroyed, which Unity's
        // overloaded == reports as null, and a new one is found.
        Program.Command("key R");
        Assert.True(reload == null && Find<ReloadSceneOnKeyDown>() != null);
    }

    [Fact]
    public void IntroCarouselTurnsItsPagesAndWrapsAfterTheLast()
    {
        Load(Define.SCENE_FIRST_SCENE);
        var main = Find<OnboardingMain>();
        var pages = Field<HorizontalScrollSnap>(main, "HScr");
        Assert.True(Logged("IxtaNix_Onboarding_view"));
        // At cumulative times of 4.1, 16.1 and 21.2 s the carousel is expected on pages 1, 4 and
        // then 0, wrapping after the last page. After StopAutoNextPage(true), eight more seconds
        // leave it on page 0.
        Player.Run(4.1f);
        Assert.Equal(1, pages.CurrentPage);
        Player.Run(12f);
        Assert.Equal(4, pages.CurrentPage);
        Player.Run(5.1f);
        Assert.Equal(0, pages.CurrentPage);
        main.StopAutoNextPage(true);
        Player.Run(8f);
        Assert.Equal(0, pages.CurrentPage);
    }

    [Fact]
    public void LoginByAccountRefusesAWrongPasswordAndGoesHomeWithTheRightOne()
    {
        OpenLogin().OnClickLoginByAccount();
        Player.Step();
        var panel = Find<OnboardingLoginByAccount>();
        var error = Field<GameObject>(panel, "_error");
        // A username alone keeps the login button disabled; it becomes interactable only once the
        // password is filled in too.
        Field<TMP_InputField>(panel, "_ipfUsername").text = " Đe mo";
        Assert.False(Field<Button>(panel, "_loginBtn").interactable);
        Field<TMP_InputField>(panel, "_ipfPassword").text = "demo";
        Assert.True(Field<Button>(panel, "_loginBtn").interactable);
        // The error text appears for the wrong password and hides again within 3.1 s.
        panel.OnClickLogin();
        RunUntil(() => error.activeSelf);
        Assert.Equal("Wrong user name or password", error.GetComponent<TMP_Text>().text);
        Player.Run(3.1f);
        Assert.False(error.activeSelf);

        // With a trailing space in the password and the spaced, accented username from above,
        // login is still expected to reach the demo account and the home scene.
        Field<TMP_InputField>(panel, "_ipfPassword").text = "demo1234 ";
        panel.OnClickLogin();
        RunUntil(() => Scene == DEFINESchool.SCENE_HOME);
        Assert.Equal(Backend.FindAccount("demo").UserId, PlayerPrefs.GetInt(DataInfo.KEY_USER_ID));
    }

    [Fact]
    public void LoginByPhoneChecksTheNumberAndTheOtpThenGoesHome()
    {
        OpenLogin().OnClickByPhone();
        var panel = Find<OnboardingForgotStepPhone>();
        panel.inputPhone.text = "123";
        panel.OnClickNext();
        Assert.Equal(StringLibrary.INVALID_PHONE_INPUT, panel.txtErrorPhone.text);
        // A random 10-digit number starting with 09 avoids an account from earlier runs; the space
        // inserted after the fourth character must still be accepted.
        string phone = "09" + new System.Random().Next(10000000, 99999999);
        panel.inputPhone.text = phone.Insert(4, " ");
        panel.OnClickNext();
        RunUntil(() => panel.IsCurrentStepOTP());
        Assert.True(Field<GameObject>(Find<TopController>(), "_stepOTP").activeSelf);
        // While the OTP step is pending, a direct phone login for that number is refused.
        Assert.False(Await<bool>(cb => APIRequest.instance.ApiLoginByPhoneNumbers(phone, (ok, m) => cb(ok))));

        // A two-digit code is rejected locally with the localized message, with no wait needed.
        panel.inputOTP.text = "12";
        panel.OnVerifyOTP();
        Assert.Equal(LeanLocalization.GetTranslationText("message/incorrectOTP"), panel.txtErrorOTP.text);
        string otp = Backend.LastOtp(phone);
        // Picks a six-digit code that always differs from the real one, so the server answers
        // Incorrect OTP.
        panel.inputOTP.text = otp == "000000" ? "111111" : "000000";
        panel.OnVerifyOTP();
        RunUntil(() => panel.txtErrorOTP.text == "Incorrect OTP");
        panel.inputOTP.text = otp;
        panel.OnVerifyOTP();
        RunUntil(() => Scene == DEFINE.SCENE_HOME);
        Assert.Equal(Backend.FindAccount(phone).UserId, PlayerPrefs.GetInt(DataInfo.KEY_USER_ID));
    }

    [Fact]
    public void TrialRegistrationMakesAGuestAccountAndOpensTheRegisterPanel()
    {
        Load(Define.SCENE_FIRST_SCENE);
        // Registration must add exactly one guest account, and that account has no VIP days.
        int accounts = Backend.Accounts.Count;
        Find<OnboardingMain>().OnClickRegister();
        var register = Find<OnboardingRegister>();
        RunUntil(() => register.gameObject.activeSelf);
        Assert.Equal(accounts + 1, Backend.Accounts.Count);
        Assert.Equal(0, Backend.GetAccount(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID)).DaysVip);
        Assert.True(Logged("IxtaNix_Freetrial_click"));
        Assert.False(Find<OnboardingMain>().gameObject.activeSelf);
        register.OnClickBack();
        Assert.False(register.gameObject.activeSelf);
        Assert.True(Find<OnboardingMain>().gameObject.activeSelf);
    }

    [Fact]
    public void NewOnboardingSignsUpAtOnceAndOfflineTapsShowTheNetworkDialog()
    {
        LoadFirstScene();
        // The flag is set, then the first scene is loaded again so it starts with the login menu
        // already showing.
        DataManager.Instance.quanoLioConfig._isNewOnboarding = true;
        Load(Define.SCENE_FIRST_SCENE);
        var login = Find<OnboardingLogin>();
        RunUntil(() => login.gameObject.activeSelf);
        login.OnClickLoginByAccount();
        Player.Step();
        // In this flow, the login-by-account panel shows no back button.
        Assert.False(Field<GameObject>(Find<OnboardingLoginByAccount>(), "_btnBack").activeSelf);

        // The finally block restores reachability even if the tap throws, so nothing after this
        // step runs offline.
        Player.InternetReachability = NetworkReachability.NotReachable;
        try { login.OnClickRegisterTrial(); }
        finally { Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        Assert.Equal(LeanLocalization.GetTranslationText("message/unknownNetworkError"), Find<PopupManager>().message);
    }

    [Fact]
    public void ActivationCodeIsRefusedThenGrantsItsVipDaysOnceThenIsAnsweredAsUsed()
    {
        var login = OpenLogin();
        login.OnClickActiveCode();
        var panel = Find<OnboardingActiveCode>();
        // Going back through the host's call command hides the panel; reopening it shows the same
        // panel object, whose fields are used below.
        Program.Command("call OnboardingActiveCode.OnClickBackActiveCode");
        Assert.False(panel.gameObject.activeSelf);
        login.OnClickActiveCode();
        var code = Field<InputField>(panel, "_ipfCode");
        // An unknown code shows the fail panel and grants no VIP class.
        code.text = "NOT-A-CODE";
        panel.OnClickAceptActiveCode();
        RunUntil(() => Field<GameObject>(panel, "_panelActiveFail").activeSelf);
        Assert.False(Define.isVipClass());

        // A random suffix gives a code that no earlier run has used; the backend grants 30 days of
        // each VIP kind for it.
        string gift = "GIFT" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Backend.AddActivationCode(gift, 30, 30);
        code.text = gift;
        panel.OnClickAceptActiveCode();
        RunUntil(() => Field<GameObject>(panel, "_panelActiveSuccess").activeSelf);
        Assert.Equal((30, 30), (Keys.vipDay, Keys.vipDayClass));
        Assert.True(Define.isVipClass());
        // Submitting the same code again shows the already-used panel.
        panel.OnClickAceptActiveCode();
        RunUntil(() => Field<GameObject>(panel, "_panelOldCode").activeSelf);

        // After the success confirmation, the app stays on the first scene for at least 4.9 s and
        // then goes home.
        panel.OnCheckActiveSuccess();
        Player.Run(4.9f);
        Assert.Equal(Define.SCENE_FIRST_SCENE, Scene);
        RunUntil(() => Scene == DEFINE.SCENE_HOME);
    }

    [Fact]
    public void EnglishHomeShowsAFreeUsersPanelsGiftsAndListsAndAVipClassUsersOnes()
    {
        LoadFirstScene();
        int user = SignIn("demo", "demo1234");
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiGetListLevelSchool(cb)));
        (Config.week, Config.currentUnitName) = (3, "Family");
        // Week and unit are set before loading home, so the title reads WEEK 3 - Family.
        Load(Define.SCENE_HOME);
        var home = Find<HomeUIManager>();
        // Once the profile has loaded, HomeManager has the home leave loading and show the level, lists and gift.
        RunUntil(() => Field<GameObject>(home, "_panelHome").activeSelf);
        Assert.False(Field<GameObject>(home, "_panelLoading").activeSelf);
        Assert.Equal(("Level 1", "WEEK 3 - Family"), (Field<TMP_Text>(home, "_txtLevel").text, Field<TMP_Text>(home, "_txtTitle").text));
        // The gifts appear within 0.2 s. The part gift follows isCompleteL1ByMKT, and a free user
        // sees the free list but not the VIP one.
        Player.Run(0.2f);
        Assert.True(Field<GameObject>(home, "_giftHome").activeSelf);
        Assert.Equal(DEFINE.isCompleteL1ByMKT(), Field<GameObject>(home, "_giftPart").activeSelf);
        Assert.Equal((true, false), (Field<List<GameObject>>(home, "_UIListsFree")[0].activeSelf, Field<List<GameObject>>(home, "_UIListVip")[0].activeSelf));

        // Granting VIP days, reloading user info and posting the gift and top-UI events hides the
        // home gift, shows the VIP list and sets the top padding to 25.
        Backend.SetVipDays(user, 0, 30);
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiUserInfo(user.ToString(), cb)));
        var dispatcher = IxtaNix.EventDispatcher.Instance;
        dispatcher.PostEvent(EventID.HOME_SHOW_GIFT);
        dispatcher.PostEvent(EventID.HOME_SHOW_TOP_UI);
        Player.Run(0.2f);
        Assert.False(Field<GameObject>(home, "_giftHome").activeSelf);
        Assert.True(Field<List<GameObject>>(home, "_UIListVip")[0].activeSelf);
        Assert.Equal(25, Field<VerticalLayoutGroup>(home, "_verticalPanelHome").padding.top);

        // The part panel appears only after a short delay, so it is still hidden right after the
        // post. Returning home switches back at once, and the category event opens the categories
        // scene.
        dispatcher.PostEvent(EventID.HOME_SHOW_PART, true);
        Assert.False(Field<GameObject>(home, "_panelPart").activeSelf);
        Player.Run(0.2f);
        Assert.Equal((true, false), (Field<GameObject>(home, "_panelPart").activeSelf, Field<GameObject>(home, "_panelTop").activeSelf));
        dispatcher.PostEvent(EventID.HOME_SHOW_HOME, true);
        Assert.Equal((false, true), (Field<GameObject>(home, "_panelPart").activeSelf, Field<GameObject>(home, "_panelTop").activeSelf));
        dispatcher.PostEvent(EventID.HOME_SHOW_CATEGORY, true);
        Assert.Equal(Define.SCENE_CATEGORIES, Scene);
    }

    [Fact]
    public void EnglishHomeWithoutTheServerShowsTheNetworkErrorPopup()
    {
        LoadFirstScene();
        // With the backend stopped, home places the network error popup under _canvasPopup and
        // leaves the loading state.
        StopBackend();
        Load(Define.SCENE_HOME);
        var home = Find<HomeUIManager>();
        RunUntil(() => Field<Transform>(home, "_canvasPopup").childCount > 0);
        Assert.Equal("_popupNetworkError(Clone)", Field<Transform>(home, "_canvasPopup").GetChild(0).gameObject.name);
        Assert.False(Field<GameObject>(home, "_panelLoading").activeSelf);
    }

    [Fact]
    public void EnglishHomeShowsTheTetEventButtonAndItsNewDayPopupOnceADay()
    {
        LoadFirstScene();
        // Replaces the remote config with a single node that turns the event on; the
        // KEY_AVAILABLE_OPEN value of 2 is what the holiday button displays.
        APIRequest.instance.dataConfig = new DataCMS { data = new DataConfigInfo { configs = new List<NodeConfig> { new NodeConfig { key = "BABICLASS_IS_ON_EVENT_TET2025", value = "ON" } } } };
        PlayerPrefs.SetInt(Tet2024EventManager.KEY_AVAILABLE_OPEN, 2);
        // The new-day popup shows on the first visit only; the second visit, on the same day,
        // finds none, and the opening date is saved as ddMMyyyy.
        for (int visit = 0; visit < 2; visit++)
        {
            Load(Define.SCENE_HOME);
            var home = Find<HomeUIManager>();
            RunUntil(() => Field<GameObject>(home, "_panelHome").activeSelf);
            Assert.Equal("2", Field<GameObject>(home, "_btnHoliday").GetComponent<TMP_Text>().text);
            var popups = Field<Transform>(home, "_canvasPopup").GetComponentsInChildren<TetEventPopupMenu>();
            Assert.Equal(visit == 0 ? new[] { true } : new bool[0], popups.Select(p => p.IsNewDay));
        }
        Assert.Equal(DateTime.Today.ToString("ddMMyyyy"), PlayerPrefs.GetString(Tet2024EventManager.KEY_OPEN_NEW_DAY));
    }

    [Fact]
    public void HomePartTileShowsItsStateAndReportsItsClick()
    {
        LoadFirstScene();
        Load(Define.SCENE_HOME);
        var config = new HomePartConfig { _iconON = new Sprite(), _iconOFF = new Sprite() };
        HomePart Tile(int score, bool call)
        {
            var tile = Player.Spawn<HomePart>();
            // Tiles are built by hand: three star images are spawned under each tile before
            // InitPart.
            tile._star = Enumerable.Range(0, 3).Select(i => Player.Spawn<Image>("Star" + i, tile.transform)).ToList();
            tile.InitPart(config);
            tile.SetName("Warm up");
            tile.setPartJalnenixCall(call);
            tile.SetScorePart(score);
            return tile;
        }
        // A score of 45 lights two of the three stars and uses the on icon.
        var passed = Tile(45, false);
        Assert.Same(config._iconON, Field<Image>(passed, "_icon").sprite);
        Assert.Equal(new[] { passed._spEnable, passed._spEnable, passed._spDisable }, passed._star.Select(s => s.sprite));
        // A zero score with call set marks the tile as current and shows the learn icon. With call
        // unset, the tile uses the off icon and a name alpha of 150/255.
        var current = Tile(0, true);
        Assert.True(Field<GameObject>(current, "_iconLearn").activeSelf && current._data._isCurrentActive);
        var locked = Tile(0, false);
        Assert.Same(config._iconOFF, Field<Image>(locked, "_icon").sprite);
        Assert.Equal(150 / 255f, Field<TextMeshProUGUI>(locked, "_txtName").color.a, 3);

        object clicked = null;
        // Clicking posts HOME_ONCLICK_PART with the tile's data and also stores that data in
        // DataManager._homePartData.
        IxtaNix.EventDispatcherExtension.RegisterListener(current, EventID.HOME_ONCLICK_PART, p => clicked = p);
        current.OnClickPart();
        Assert.Same(current._data, clicked);
        Assert.Same(current._data, DataManager.Instance._homePartData);
    }

    [Fact]
    public void BenefitPopupOnTheEnglishHomeOpensTheParentGateThatChecksTheSpokenDigits()
    {
        LoadFirstScene();
        // With this source set, loading home is expected to store YES for the categories benefit
        // key and NO for registration success.
        BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.Categories;
        var words = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }
            .Select(w => LeanLocalization.GetTranslationText("number/" + w)).ToList();
        var results = new List<bool>();
        // Runs once with a wrong answer and once with a right one, collecting each gate result in
        // order.
        foreach (bool right in new[] { false, true })
        {
            Load(Define.SCENE_HOME);
            Assert.Equal((DataInfo.YES, DataInfo.NO), (PlayerPrefs.GetString(BenefitClass.KEY_SHOW_CATEGORIES_BENEFIT), PlayerPrefs.GetString(BenefitClass.REGISTER_FORM_V3_SUCCESS_BENEFIT)));
            Program.Command("call BenefitPopupController.OnRegister");
            // OnRegister destroys the popup and opens the parent gate as child index 14.
            Assert.Null(Find<BenefitPopupController>());
            var gate = Find<PanelBoMe>();
            Assert.Equal(14, gate.indexChild);
            gate.RegisterCallbackResult(results.Add);
            // The gate shows three digits as localized words, and mapping each word back through
            // the list gives its digit. A wrong answer adds one to the third digit modulo 10, so 9
            // becomes 0.
            var digits = new[] { gate.TextNum_1, gate.TextNum_2, gate.TextNum_3 }.Select(t => words.IndexOf(t.text)).ToList();
            if (!right) digits[2] = (digits[2] + 1) % 10;
            digits.ForEach(d => Program.Command("click " + d));
            Player.Run(0.5f);
            // A wrong answer destroys the gate, which Unity's == then reports as null, while a
            // right answer leaves it in place.
            Assert.Equal(right, gate != null);
        }
        Assert.Equal(new[] { false, true }, results);
    }

    [Fact]
    public void ParentGateShownAgainTakesEachTappedDigitOnce()
    {
        LoadFirstScene();
        Load(Define.SCENE_HOME);
        Program.Command("call BenefitPopupController.OnRegister");
        var gate = Find<PanelBoMe>();
        var results = new List<bool>();
        gate.RegisterCallbackResult(results.Add);
        // Disabling and re-enabling the gate must not make one tap count twice: the first tap
        // fills only the first slot, and the other two stay blank.
        gate.gameObject.SetActive(false);
        gate.gameObject.SetActive(true);
        var words = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }
            .Select(w => LeanLocalization.GetTranslationText("number/" + w)).ToList();
        var digits = new[] { gate.TextNum_1, gate.TextNum_2, gate.TextNum_3 }.Select(t => words.IndexOf(t.text)).ToList();
        Program.Command("click " + digits[0]);
        Assert.Equal(new[] { digits[0].ToString(), "  ", "  " }, gate.NUM.Select(t => t.text));
        // The remaining digits complete the code, giving exactly one true result with the gate
        // still alive.
        digits.Skip(1).ToList().ForEach(d => Program.Command("click " + d));
        Player.Run(0.5f);
        Assert.Equal(new[] { true }, results);
        Assert.True(gate != null);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void BuyVipPopupsOfCategoriesAndTheHomeTrackTheirSourceAndOpenThePurchaseSceneWithoutGrantingVip()
    {
        LoadFirstScene();
        Load(Define.SCENE_CATEGORIES);
        var buy = Find<CategoriesBuyVipPanel>();
        // Opening categories records the buy-VIP source and logs the view; OnClose destroys the
        // panel and resets the source to NONE.
        Assert.Equal(SOURCE_MHBL.Categories_BuyVip, Config.sourceMHBL);
        Assert.True(Logged("IxtaNix_ViewPopup", "Categories_BuyVip"));
        Program.Command("call CategoriesBuyVipPanel.OnClose");
        Assert.True(buy == null);
        Assert.Equal(SOURCE_MHBL.NONE, Config.sourceMHBL);

        // Each tuple pairs a home event to post with the method its popup's buy button calls; both
        // the view and the CTA click must be logged with that popup's source.
        foreach (var (id, tap, source) in new[] { ("SHOW_OPEN_VIP", "RegisterMHBLFromStickerClass.OnClickRegister", "Categories_Sticker_BuyVIP"),
            ("HOME_SHOW_POPUP_FULL", "PopupFullStickerClass.OnBuy", "Categories_Sticker_Popup_Full") })
        {
            Load(Define.SCENE_HOME);
            Program.Command("post " + id);
            Player.Step();
            Assert.True(Logged("IxtaNix_ViewPopup", source));
            Program.Command("call " + tap);
            RunUntil(() => Scene == DEFINE.SCENE_MHBL);
            Assert.True(Logged("IxtaNix_CTA_MHBL_Ver1_click", source));
        }
        // Reaching the purchase scene grants nothing: no VIP days and no VIP class.
        Assert.Equal((0, false), (Keys.vipDay, Define.isVipClass()));
    }

    [Fact]
    public void BenefitBannerOpensTheRegisterSceneWhoseQuitAndSuccessLeadHome()
    {
        LoadFirstScene();
        Load(Define.SCENE_HOME);
        // No pop-up list is kept yet: the footer fetches the server's.
        var footer = Find<AdjustMKTPopup.BannerFooter>();
        RunUntil(() => Field<AudioSource>(footer, "audioSource").clip != null);
        Assert.True(footer.gameObject.activeSelf);
        // Registering from the settings control opens the benefit scene with the banner-footer
        // source.
        Find<BenefitSettingCtrl>().OnRegister();
        RunUntil(() => Scene == Define.SCENE_MHBL_BENEFIT);
        Assert.Equal(BenefitClass.BENEFIT_SOUCRE.BannerFooter, BenefitClass.source);
        var panel = Find<BenefitRegisterPanelCtrl>();
        // The first quit only shows the keep-user popup; a second quit goes home.
        panel.OnQuit();
        Assert.True(panel.mKeepUserPopup.activeSelf);
        panel.OnQuit();
        RunUntil(() => Scene == Define.SCENE_HOME);

        Load(Define.SCENE_MHBL_BENEFIT);
        // Success sets the PopupSuccess source, returns home after more than 5 s, records today's
        // short date and resets the source to None.
        Find<BenefitRegisterPanelCtrl>().OnShowPopupSuccess();
        Assert.Equal(BenefitClass.BENEFIT_SOUCRE.PopupSuccess, BenefitClass.source);
        Player.Run(5f);
        RunUntil(() => Scene == Define.SCENE_HOME);
        Assert.Equal(DateTime.Now.ToShortDateString(), PlayerPrefs.GetString(BenefitClass.KEY_TIME_SHOW_POPUP_BENEFIT));
        Assert.Equal(BenefitClass.BENEFIT_SOUCRE.None, BenefitClass.source);
    }

    [Fact]
    public void OnceTheEnglishHomesProfileLoadsOnlyAVipClassUserGetsTheStudyReminders()
    {
        Load(Define.SCENE_FIRST_SCENE);
        // The assertions below rely on this reference showing notifications that are scheduled
        // after this point.
        var pending = Field<GameNotificationsManager>(CasePushNotificationCtrls.instance, "manager").PendingNotifications;
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiCreateNewUser(cb)));
        int user = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID);
        Load(Define.SCENE_HOME);
        // A free user gets no reminders once home leaves loading; after VIP days and a reload,
        // thirty us_1 reminders are scheduled.
        RunUntil(() => !Field<GameObject>(Find<HomeUIManager>(), "_panelLoading").activeSelf);
        Assert.Empty(pending);
        Backend.SetVipDays(user, 0, 30);
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiUserInfo(user.ToString(), cb)));
        Load(Define.SCENE_HOME);
        RunUntil(() => pending.Count > 0);
        Assert.Equal(Enumerable.Repeat("us_1", 30), pending.Select(p => p.Notification.Data));
    }

    [Fact]
    public void StudyRemindersAreScheduledOncePerDayAndTetRemindersOnlyForVipClass()
    {
        Load(Define.SCENE_FIRST_SCENE);
        // Signs in as the teacher account, whose user id the created event must carry.
        int user = SignIn("teacher", "teach5678");
        var push = CasePushNotificationCtrls.instance;
        var pending = Field<GameNotificationsManager>(push, "manager").PendingNotifications;
        // Config is fetched first. The reminders get ids 1 to 30, all at 19:30 with data us_1, and
        // a second call adds none.
        push.FetchDataFromConfig();
        push.SendRemindToStudyVIPClass();
        Assert.Equal(Enumerable.Range(1, 30), pending.Select(p => p.Notification.Id.Value));
        Assert.All(pending, p => Assert.Equal(("us_1", 19, 30), (p.Notification.Data, p.Notification.DeliveryTime.Value.Hour, p.Notification.DeliveryTime.Value.Minute)));
        Assert.True(Logged("Class_DailyForVip_Create", user.ToString()));
        push.SendRemindToStudyVIPClass();
        Assert.Equal(30, pending.Count);

        // Turns the event on in the loaded config; without VIP class, the event handler adds
        // nothing.
        APIRequest.instance.dataConfig.data.configs.First(c => c.key == "BABICLASS_IS_ON_EVENT_TET2025").value = "ON";
        push.HandlerNotiTet2024();
        Player.Step();
        Assert.Equal(30, pending.Count);
        Backend.SetVipDays(user, 0, 30);
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiUserInfo(user.ToString(), cb)));
        // With VIP class, it adds six event reminders with the ids listed and saves YES under the
        // push key.
        push.HandlerNotiTet2024();
        Player.Step();
        Assert.Empty(Player.Exceptions);
        var tet = pending.Skip(30).ToList();
        Assert.Equal(new[] { 2101, 2201, 2301, 2401, 2501, 2601 }, tet.Select(p => p.Notification.Id.Value));
        Assert.Equal(DataInfo.YES, PlayerPrefs.GetString(DataInfo.KEY_SAVE_PUSH_NOTIFICATION_TET_2024));
        // After cancelling, the count stays at 36, but none of the six earlier notification
        // objects remain after the study reminders.
        push.CancelNotificationTet2024();
        Player.Step();
        Assert.Equal(36, pending.Count);
        Assert.Empty(pending.Skip(30).Intersect(tet));
    }
}
