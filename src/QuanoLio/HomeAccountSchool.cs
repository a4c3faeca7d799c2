/*
 * Account panel on home. On Start it shows the app version from AppConfig. It opens a weekly
 * report web page for the stored profile and current lesson, passes the terms link to
 * Define.ClickTerm and shows the logout panel.
 */
using TMPro;
using UnityEngine;

namespace QuanoLio
{
    public class HomeAccountSchool : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtNameTeacher;
        [SerializeField] private TMP_Text _txtNameSchool;
        [SerializeField] private TMP_Text _txtNameVersion;
        [SerializeField] private GameObject _panelLogout;

        private void Start()
        {
            ShowData();
        }

        private void ShowData()
        {
            _txtNameVersion.text = AppConfig.GetInstance().bundleVersionCode;
        }

        public void OnClickReport()
        {
            // A missing profile key yields -1, which is still sent as the profile id.
            string idProfile = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
            string idLesson = DataManager.Instance.jalnenixKeyInt.idLesson.ToString();
            Application.OpenURL($"https://app.kidslearning.example/weeklyReportSchool.html?profileid={idProfile}&lessonid={idLesson}&lang=vi");
        }

        public void OnClickTerm()
        {
            Define.ClickTerm();
        }

        public void OnClickLogOut()
        {
            _panelLogout.SetActive(true);
        }
    }
}
