/*
 * Shows one lesson card from a LessonInfoSchool: ShowData stores the data, then writes the unit
 * and lesson texts and loads the thumbnail through DEFINESchool.LoadImage. On click, it copies the
 * card's current sprite into the lesson data, makes that lesson DataManager's current school
 * lesson, sets the source of data to NONE and posts HOME_CLICK_LESSON. The report screen later
 * reuses the stored sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Chupacabra;
using UnityEngine.Networking;

namespace QuanoLio
{
    public class LessonSchool : MonoBehaviour
    {
        public TextMeshProUGUI _txtUnit;
        public TextMeshProUGUI _txtLesson;
        public TextMeshProUGUI _txtLessonNum;
        public Image _img;
        public Image _imgButton;

        public LessonInfoSchool _lessonData;

        public void ShowData(LessonInfoSchool _lessonInfo)
        {
            _lessonData = _lessonInfo;
            ShowText();
            ShowThumbnail();
        }

        private void ShowText()
        {
            // With _positionUnit 2, the text starts "Unit 2 - " and continues with the unit name.
            _txtUnit.text = string.Format("{0} {1} - {2}", "Unit", _lessonData._positionUnit, _lessonData._nameUnit);
            _txtLesson.text = _lessonData._nameVI;
            // Produces, for example, "Lesson 1 - Unit 2".
            _txtLessonNum.text = string.Format("{0} {1} - {2} {3}", "Lesson", _lessonData._positionLesson, "Unit", _lessonData._positionUnit);
        }

        public void ShowThumbnail()
        {
            DEFINESchool.LoadImage(_lessonData._urlImg, _img, _lessonData._path);

        }


        public void OnClickLesson()
        {
            SoundManager.instance.PlayFxSound("roadmap_onclick");
            // Caching the sprite here lets LessonReportSchool.ShowImgLesson skip reloading the
            // image from its URL.
            _lessonData._imgLesson = _img.sprite;
            DataManager.Instance._homeLessonCurrentSchool = _lessonData;
            DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.NONE;
            this.PostEvent(EventID.HOME_CLICK_LESSON, true);
        }
        /// <summary>
        /// Moves a guide object under this card at half scale and a set offset of (30, -135), then
        /// shows it. A null argument is ignored.
        /// </summary>
        public void ShowGuding(GameObject guiding)
        {
            if (guiding == null) { return; }
            guiding.transform.SetParent(this.transform);
            guiding.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            guiding.GetComponent<RectTransform>().anchoredPosition  = new Vector2(30, -135);
            guiding.SetActive(true);
        }
    }
}
