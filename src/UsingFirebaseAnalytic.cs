using Firebase.Analytics;

/// <summary>
/// The app's analytics events, sent through Firebase Analytics. The buy-VIP popups' events carry
/// the source the popup set in DataManager.ixtaNixConfig.sourceMHBL.
/// </summary>
public class UsingFirebaseAnalytic
{
    public static UsingFirebaseAnalytic instance = new UsingFirebaseAnalytic();

    private static Parameter SourceMHBL()
    {
        return new Parameter("source", DataManager.Instance.ixtaNixConfig.sourceMHBL.ToString());
    }

    public void TrackingIxtaNix_ViewPopup()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_ViewPopup", SourceMHBL());
    }

    public void TrackingIxtaNix_CTA_MHBL_Ver1_click()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_CTA_MHBL_Ver1_click", SourceMHBL());
    }

    public void TrackingIxtaNix_Freetrial_click()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_Freetrial_click");
    }

    public void TrackingIxtaNix_Onboarding_view()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_Onboarding_view");
    }

    /// <summary>Where the registration the next result belongs to was started.</summary>
    public void SetSourceRegisterResult(REGISTER_RESULT_SOURCE source)
    {
        FirebaseAnalytics.LogEvent("Register_Result_Source", new Parameter("source", source.ToString()));
    }

    public void Class_DailyForVip_Open(string studentId)
    {
        FirebaseAnalytics.LogEvent("Class_DailyForVip_Open", new Parameter("student_id", studentId));
    }

    public void Class_DailyForVip_Create(string studentId)
    {
        FirebaseAnalytics.LogEvent("Class_DailyForVip_Create", new Parameter("student_id", studentId));
    }
}
