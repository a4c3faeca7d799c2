using Firebase.Analytics;

namespace Benefit
{
    /// <summary>
    /// The Benefit offer's state across scenes: which popup or banner led to it, which home scene
    /// to go back to, and the PlayerPrefs keys that limit how often its popups show.
    /// </summary>
    public static class BenefitClass
    {
        public enum BENEFIT_SOUCRE { None, PopupSuccess, BannerFooter, Categories, Math, LiveClass }
        public enum BENEFIT_SOURCE_SCENE { HOME_ENGLISH, HOME_MATH }
        public enum BENEFIT_TYPE_BACKGROUND { NONE }

        public const string KEY_TIME_SHOW_POPUP_BENEFIT = "KEY_TIME_SHOW_POPUP_BENEFIT";
        public const string KEY_SHOW_CATEGORIES_BENEFIT = "KEY_SHOW_CATEGORIES_BENEFIT";
        public const string KEY_SHOW_MATH_BENEFIT = "KEY_SHOW_MATH_BENEFIT";
        public const string KEY_SHOW_LIVECLASS_BENEFIT = "KEY_SHOW_LIVECLASS_BENEFIT";
        public const string REGISTER_FORM_V3_SUCCESS_BENEFIT = "REGISTER_FORM_V3_SUCCESS_BENEFIT";
        public const string KEY_REGISTER_SUCCESS_ONLY_BENEFIT = "KEY_REGISTER_SUCCESS_ONLY_BENEFIT";

        public static BENEFIT_SOUCRE source;
        public static BENEFIT_SOURCE_SCENE sourceSceen;
        public static BENEFIT_TYPE_BACKGROUND typeBackground;

        public static void TrackingBenifit_View()
        {
            FirebaseAnalytics.LogEvent("Benefit_View", new Parameter("source", source.ToString()));
        }

        public static void TrackingBenifit_Click()
        {
            FirebaseAnalytics.LogEvent("Benefit_Click", new Parameter("source", source.ToString()));
        }

        /// <summary>Forgets what led to the offer, once the user is back home.</summary>
        public static void Reset()
        {
            source = BENEFIT_SOUCRE.None;
            sourceSceen = BENEFIT_SOURCE_SCENE.HOME_ENGLISH;
            typeBackground = BENEFIT_TYPE_BACKGROUND.NONE;
        }
    }
}
