using System.Linq;
using Firebase.Analytics;

/// <summary>
/// The flash-sale offer: on while the remote config switches it on (as the other BABICLASS_IS_ON_*
/// keys). Its popups track under the flash-sale source in DataManager.ixtaNixConfig.
/// </summary>
public static class Flashsale
{
    public const string KEY_IS_ON_FLASHSALE = "BABICLASS_IS_ON_FLASHSALE";

    public static bool isON()
    {
        NodeConfig node = APIRequest.instance?.dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals(KEY_IS_ON_FLASHSALE));
        return node != null && "ON".Equals(node.value?.ToUpper());
    }

    private static Parameter Source()
    {
        return new Parameter("source", DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale.ToString());
    }

    public static void TrackingIxtaNix_ViewPopup()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_FS_ViewPopup", Source());
    }

    public static void TrackingIxtaNix_CTA_MHBL_Ver1_click()
    {
        FirebaseAnalytics.LogEvent("IxtaNix_FS_CTA_MHBL_Ver1_click", Source());
    }
}
