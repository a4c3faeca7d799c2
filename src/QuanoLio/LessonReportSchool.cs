/*
 * Builds a school lesson report screen once, on Start, from the lesson report and profile already
 * held by APIRequest.instance. It first shows the lesson picture. If the report data is null it
 * posts SHOW_NETWORK_DISCONNECT and stops there. Otherwise it fills skill totals, class and lesson
 * names, level, vocabulary progress, stars and the progress bar, then builds one row per distinct
 * word for the speaking, listening, writing and reading lists. Speaking rows download their sample
 * audio when clicked and pass the clip back through DoActionClickSpeak, which plays it on the
 * shared AudioSource. Share opens a web report for the current profile and lesson, and Back posts
 * HOME_SHOW_PART and destroys this screen.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using DG.Tweening.Core.Easing;
using static DG.Tweening.DOTweenModuleUI;
using UnityWebRequest = UnityEngine.Networking.UnityWebRequest;

namespace QuanoLio
{
    public class LessonReportSchool : MonoBehaviour
    {
        /// <summary>
        /// _starON and _starOFF are used by ShowStarDetails; the Small pair is used by
        /// ShowStarEnergy.
        /// </summary>
        [Header("Total")]
        [SerializeField] private Sprite _starON;
        [Header("Total")]
        [SerializeField] private Sprite _starONSmall;
        [SerializeField] private Sprite _starOFF;
        [SerializeField] private Sprite _starOFFSmall;
        /// <summary>
        /// Every image in this list gets the same lesson picture.
        /// </summary>
        [SerializeField] private List<Image> _imgLesson;
        /// <summary>
        /// Each label in a skill list receives the same value, and null entries are skipped.
        /// </summary>
        [SerializeField] private List<TextMeshProUGUI> _txtSkill1;
        [SerializeField] private List<TextMeshProUGUI> _txtSkill2;
        [SerializeField] private List<TextMeshProUGUI> _txtSkill3;
        [SerializeField] private TMP_Text _txtNameClass;
        [SerializeField] private TMP_Text _txtNameLesson;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] GameObject bgFade;
        [SerializeField] private GameObject _panelShare;
        [SerializeField] private VerticalLayoutGroup _groupLayoutDetails;
        [Header("Details")]
        [SerializeField] private Image _slider;
        /// <summary>
        /// Detail stars; the first N get _starON, where N is passed to ShowStarDetails.
        /// </summary>
        [SerializeField] private List<Image> _starDetails;
        [SerializeField] private TMP_Text _txtLevel;
        [SerializeField] private TMP_Text _txtWorkProgress;
        /// <summary>
        /// Energy stars; the first N get _starONSmall, where N is the report's energy value.
        /// </summary>
        [SerializeField] private List<Image> _starEnergy;

        [Header("Speaking")]
        [SerializeField] private GameObject _speakPrefabs;
        [SerializeField] private Transform _speakParent;
        [Header("Listening")]
        [SerializeField] private GameObject _listeningPrefabs;
        [SerializeField] private Transform _listenParent;
        [Header("Writing")]
        [SerializeField] private GameObject _writinggPrefabs;
        [SerializeField] private Transform _writingParent;
        [Header("Reading")]
        [SerializeField] private GameObject _readingPrefabs;
        [SerializeField] private Transform _readingParent;
        [SerializeField] private AudioClip _clipVip;
        /// <summary>
        /// Words the class has learned in the current level, read from the profile's
        /// levelInfosSchool. It keeps 0 when there is no entry, and it is the numerator of both the
        /// progress text and the slider.
        /// </summary>
        private int _currentWorld;
        /// <summary>
        /// Word count for the current level from Define.getWordByLevel; it is the denominator of
        /// the progress text and the slider.
        /// </summary>
        private int _totalWord;

        /// <summary>
        /// InitData runs once here, so the screen does not refresh if the API data changes later.
        /// </summary>
        private void Start()
        {
            InitData();
        }

        private void PlayIntro()
        {
            SoundManager.instance.PlayClip(_clipVip);
        }

        /// <summary>
        /// Order matters: _totalWord and _currentWorld must be set before ShowWorkProgress and
        /// ShowSlider read them.
        /// </summary>
        private void InitData()
        {
            // On PC the details list gets 220 of bottom padding and the share panel is raised by
            // 75 units.
            if (Define.isPC())
            {
                _groupLayoutDetails.padding.bottom = 220;
                var rect = _panelShare.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y+75);
            }
            // Runs before the null check, so the lesson picture still appears when the report is
            // missing.
            ShowImgLesson();
            if (APIRequest.instance.lessonReport.data == null)
            {
                this.PostEvent(EventID.SHOW_NETWORK_DISCONNECT, true);
                return;
            }
            _totalWord = Define.getWordByLevel(DataManager.Instance.jalnenixKeyInt.level);
            // _currentWorld keeps its default of 0 when the profile has no school level info for
            // the current level id.
            if (APIRequest.instance.profileUser.data.levelInfosSchool != null
                && APIRequest.instance.profileUser.data.levelInfosSchool.TryGetValue(DataManager.Instance.getIdLevel().ToString(), out var _levelInfo))
                _currentWorld = _levelInfo.totalWordLearned;

            // The three skill labels show the report's word total, sentence total and video value
            // as plain numbers.
            ShowSkill_1(APIRequest.instance.lessonReport.data.totalWord.ToString());
            ShowSkill_2(APIRequest.instance.lessonReport.data.totalSentence.ToString());
            ShowSkill_3(APIRequest.instance.lessonReport.data.video.ToString());
            ShowLevel();
            ShowWorkProgress();
            ShowClassName();
            ShowLessonName();
            ShowSpeak();
            ShowListen();
            ShowWrite();
            ShowReading();
            // fix so sao
            ShowStarDetails(3);
            // For example, energy 2 with five energy images lights images 0 and 1 and turns 2 to 4
            // off.
            ShowStarEnergy(APIRequest.instance.lessonReport.data.energy);
            ShowSlider();
            // The share panel is turned on only after a full fill; the early return leaves it in
            // its prefab state.
            _panelShare.SetActive(true);
        }
        /// <summary>
        /// Posts HOME_SHOW_PART before destroying the object, so listeners can show the home part
        /// again.
        /// </summary>
        public void OnClickBack()
        {
            this.PostEvent(EventID.HOME_SHOW_PART, true);
            Destroy(this.gameObject);
        }

        void ShowClassName()
        {
            _txtNameClass.text = APIRequest.instance.profileUser.data.schoolInfo.school_current_class;
        }

        void ShowLessonName()
        {
            _txtNameLesson.text = DataManager.Instance._homeLessonCurrentSchool._nameVI;
        }

        void ShowLevel()
        {
            // There is no space before the number, so level 3 shows as "Level3".
            _txtLevel.text = $"Level{DataManager.Instance.jalnenixKeyInt.level}";
        }

        void ShowWorkProgress()
        {
            // With 120 words learned out of 300, the text reads "Lớp đã học 120/300 từ vựng".
            _txtWorkProgress.text = $"Lớp đã học {_currentWorld}/{_totalWord} từ vựng";
        }

        #region Report

        #region Lesson

        /// <summary>
        /// Reuses the sprite that LessonSchool.OnClickLesson stored on the current lesson. When
        /// that sprite is null, each image is loaded from the lesson's URL and local path through
        /// DEFINESchool.LoadImage.
        /// </summary>
        void ShowImgLesson()
        {
            for (int i = 0; i < _imgLesson.Count; i++)
            {
                if (DataManager.Instance._homeLessonCurrentSchool._imgLesson != null)
                {
                    _imgLesson[i].sprite = DataManager.Instance._homeLessonCurrentSchool._imgLesson;

                }
                else
                {
                    DEFINESchool.LoadImage(DataManager.Instance._homeLessonCurrentSchool._urlImg, _imgLesson[i], DataManager.Instance._homeLessonCurrentSchool._path);
                }
            }
        }

        #endregion
        /// <summary>
        /// The profile id comes from PlayerPrefs and becomes "-1" when none is stored. The lesson
        /// id comes from jalnenixKeyInt. Both go into the query string of the report page, which
        /// the system browser opens with lang=vi.
        /// </summary>
        public void OnClickShare()
        {
            var profileId = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
            var lessonId = DataManager.Instance.jalnenixKeyInt.idLesson.ToString();
            var linkResult = string.Format("https://app.learning.example/LessonReportSchool.html?profileid={0}&lessonid={1}&lang=vi", profileId, lessonId);
            Application.OpenURL(linkResult);
        }


        /// <summary>
        /// The implicit bool test on a Unity object also skips labels that have been destroyed, not
        /// only null references.
        /// </summary>
        void ShowSkill_1(string _totalSkill1)
        {
            for (int i = 0; i < _txtSkill1.Count; i++)
            {
                if (_txtSkill1[i])
                {
                    _txtSkill1[i].text = _totalSkill1;
                }
            }
        }

        void ShowSkill_2(string _totalSkill2)
        {
            for (int i = 0; i < _txtSkill2.Count; i++)
            {
                if (_txtSkill2[i])
                {
                    _txtSkill2[i].text = _totalSkill2;
                }
            }
        }

        void ShowSkill_3(string _totalSkill3)
        {
            for (int i = 0; i < _txtSkill3.Count; i++)
            {
                if (_txtSkill3[i])
                {
                    _txtSkill3[i].text = _totalSkill3;
                }
            }
        }

        #region Details
        /// <summary>
        /// The test i &lt;= _star - 1 lights the first _star images. For example, 3 stars across
        /// five images gives ON, ON, ON, OFF, OFF. Zero or a negative count turns all of them off,
        /// and a count above the list size turns all of them on.
        /// </summary>
        void ShowStarDetails(int _star)
        {
            for (int i = 0; i < _starDetails.Count; i++)
            {
                if (_starDetails[i] != null)
                {
                    _starDetails[i].sprite = (i <= _star - 1) ? _starON : _starOFF;
                }
            }
        }

        /// <summary>
        /// Same rule as ShowStarDetails with the small sprites. Energy 0 turns every energy star
        /// off.
        /// </summary>
        void ShowStarEnergy(int _star)
        {
            for (int i = 0; i < _starEnergy.Count; i++)
            {
                if (_starEnergy[i] != null)
                {
                    _starEnergy[i].sprite = (i <= _star - 1) ? _starONSmall : _starOFFSmall;
                }
            }
        }

        /// <summary>
        /// The fill is learned words over level words; 120 of 300 gives 0.4. Image clamps
        /// fillAmount to 0..1, so more learned words than the level total shows a full bar.
        /// </summary>
        void ShowSlider()
        {
            float _value = (float)_currentWorld / (float)_totalWord;
            // Resetting to 0 first makes the bar animate up from empty over 1 second with DOTween.
            _slider.fillAmount = 0;
            _slider.DOFillAmount(_value, 1);
        }

        #endregion

        #region ListReading

        /// <summary>
        /// Groups the report's reads by their content text, averages each word's points and draws
        /// one LineReadingSchool row per distinct word. For example, reads cat 80, dog 70 and cat
        /// 95 group into cat [80, 95] and dog [70], which gives two rows. The row hit last in the
        /// loop has its border hidden. When there are no reads, the whole reading section is
        /// hidden.
        /// </summary>
        void ShowReading()
        {
            if (APIRequest.instance.lessonReport.data.reads.Count == 0)
            {
                _readingParent.gameObject.SetActive(false);
                return;
            }
            if (APIRequest.instance.lessonReport.data.reads.Count > 0)
            {
                float totalPoint = 0;

                Dictionary<string, List<float>> pointsByWord = new Dictionary<string, List<float>>();
                List<float> tempListPoint = new List<float>();
                for (int i = 0; i < APIRequest.instance.lessonReport.data.reads.Count; i++)
                {
                    tempListPoint = new List<float>();
                    // A repeated word appends its point to the list already stored for that word,
                    // rather than adding a new entry.
                    if (pointsByWord.ContainsKey(APIRequest.instance.lessonReport.data.reads[i].content))
                    {
                        tempListPoint = pointsByWord[APIRequest.instance.lessonReport.data.reads[i].content];
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.reads[i].point);
                        pointsByWord[APIRequest.instance.lessonReport.data.reads[i].content] = tempListPoint;
                    }
                    else
                    {
                        tempListPoint = new List<float>();
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.reads[i].point);
                        pointsByWord.Add(APIRequest.instance.lessonReport.data.reads[i].content, tempListPoint);
                    }
                }

                Dictionary<string, float> meanByWord = new Dictionary<string, float>();
                foreach (KeyValuePair<string, List<float>> item in pointsByWord)
                {
                    float sumPoint = 0;
                    int meanPoint = 0;
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        sumPoint += item.Value[i];
                    }
                    // The cast truncates the mean, so cat's 87.5 becomes 87 and is then stored as
                    // a float.
                    meanPoint = (int)(sumPoint / item.Value.Count);
                    meanByWord.Add(item.Key, meanPoint);
                }

                // Draw to UI
                int length = 0;
                foreach (KeyValuePair<string, float> item in meanByWord)
                {
                    length++;
                    GameObject lineObj = Instantiate(_readingPrefabs, _readingParent);

                    totalPoint += item.Value;
                    LineReadingSchool script = lineObj.GetComponent<LineReadingSchool>();
                    script.SetContent(item.Key);
                    if (length == meanByWord.Count)
                    {
                        script.ShowBorder(true);
                    }
                }
            }
        }
        #endregion

        #region ListListening

        /// <summary>
        /// Same grouping and averaging as ShowReading, applied to the report's listens and drawn
        /// with LineListeningSchool rows under _listenParent.
        /// </summary>
        void ShowListen()
        {
            if (APIRequest.instance.lessonReport.data.listens.Count == 0)
            {
                _listenParent.gameObject.SetActive(false);
                return;
            }
            if (APIRequest.instance.lessonReport.data.listens.Count > 0)
            {
                float totalPoint = 0;

                Dictionary<string, List<float>> pointsByWord = new Dictionary<string, List<float>>();
                List<float> tempListPoint = new List<float>();
                for (int i = 0; i < APIRequest.instance.lessonReport.data.listens.Count; i++)
                {
                    tempListPoint = new List<float>();
                    // Points for the same content text are pooled into one list.
                    if (pointsByWord.ContainsKey(APIRequest.instance.lessonReport.data.listens[i].content))
                    {
                        tempListPoint = pointsByWord[APIRequest.instance.lessonReport.data.listens[i].content];
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.listens[i].point);
                        pointsByWord[APIRequest.instance.lessonReport.data.listens[i].content] = tempListPoint;
                    }
                    else
                    {
                        tempListPoint = new List<float>();
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.listens[i].point);
                        pointsByWord.Add(APIRequest.instance.lessonReport.data.listens[i].content, tempListPoint);
                    }
                }

                Dictionary<string, float> meanByWord = new Dictionary<string, float>();
                foreach (KeyValuePair<string, List<float>> item in pointsByWord)
                {
                    float sumPoint = 0;
                    int meanPoint = 0;
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        sumPoint += item.Value[i];
                    }
                    // The mean is truncated to a whole number before it is stored.
                    meanPoint = (int)(sumPoint / item.Value.Count);
                    meanByWord.Add(item.Key, meanPoint);
                }

                // Draw to UI
                int length = 0;
                foreach (KeyValuePair<string, float> item in meanByWord)
                {
                    length++;
                    GameObject lineObj = Instantiate(_listeningPrefabs, _listenParent);

                    totalPoint += item.Value;
                    LineListeningSchool script = lineObj.GetComponent<LineListeningSchool>();
                    script.SetContent(item.Key);
                    // Only the last listening row gets ShowBorder(true), which hides its divider.
                    if (length == meanByWord.Count)
                    {
                        script.ShowBorder(true);
                    }
                }
            }
        }
        #endregion

        #region ListWrite
        /// <summary>
        /// Same grouping and averaging as ShowReading, applied to the report's writes and drawn
        /// with LineWritingSchool rows under _writingParent.
        /// </summary>
        void ShowWrite()
        {
            if (APIRequest.instance.lessonReport.data.writes.Count == 0)
            {
                _writingParent.gameObject.SetActive(false);
                return;
            }
            if (APIRequest.instance.lessonReport.data.writes.Count > 0)
            {
                float totalPoint = 0;

                Dictionary<string, List<float>> pointsByWord = new Dictionary<string, List<float>>();
                List<float> tempListPoint = new List<float>();
                for (int i = 0; i < APIRequest.instance.lessonReport.data.writes.Count; i++)
                {
                    tempListPoint = new List<float>();
                    if (pointsByWord.ContainsKey(APIRequest.instance.lessonReport.data.writes[i].content))
                    {
                        tempListPoint = pointsByWord[APIRequest.instance.lessonReport.data.writes[i].content];
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.writes[i].point);
                        pointsByWord[APIRequest.instance.lessonReport.data.writes[i].content] = tempListPoint;
                    }
                    else
                    {
                        tempListPoint = new List<float>();
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.writes[i].point);
                        pointsByWord.Add(APIRequest.instance.lessonReport.data.writes[i].content, tempListPoint);
                    }
                }

                Dictionary<string, float> meanByWord = new Dictionary<string, float>();
                foreach (KeyValuePair<string, List<float>> item in pointsByWord)
                {
                    float sumPoint = 0;
                    int meanPoint = 0;
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        sumPoint += item.Value[i];
                    }
                    // The mean is truncated to a whole number.
                    meanPoint = (int)(sumPoint / item.Value.Count);
                    meanByWord.Add(item.Key, meanPoint);
                }

                // Draw to UI
                int length = 0;
                foreach (KeyValuePair<string, float> item in meanByWord)
                {
                    length++;
                    GameObject lineObj = Instantiate(_writinggPrefabs, _writingParent);

                    totalPoint += item.Value;
                    LineWritingSchool script = lineObj.GetComponent<LineWritingSchool>();
                    script.SetContent(item.Key);
                    // The last writing row loses its divider.
                    if (length == meanByWord.Count)
                    {
                        script.ShowBorder(true);
                    }
                }
            }
        }
        #endregion

        #region ListSpeak
        /// <summary>
        /// Like ShowReading, but each speaking row also gets a sample audio URL and
        /// DoActionClickSpeak as its click callback. The URL is built as LocalPathUtils.domain
        /// followed by the speak entry's mp3OfSystem.
        /// </summary>
        void ShowSpeak()
        {
            if (APIRequest.instance.lessonReport.data.speaks.Count == 0)
            {
                _speakParent.gameObject.SetActive(false);
                return;
            }
            if (APIRequest.instance.lessonReport.data.speaks.Count > 0)
            {
                float totalPoint = 0;

                Dictionary<string, List<float>> pointsByWord = new Dictionary<string, List<float>>();
                List<string> urlAudios = new List<string>();
                List<float> tempListPoint = new List<float>();
                for (int i = 0; i < APIRequest.instance.lessonReport.data.speaks.Count; i++)
                {
                    tempListPoint = new List<float>();
                    if (pointsByWord.ContainsKey(APIRequest.instance.lessonReport.data.speaks[i].content))
                    {
                        tempListPoint = pointsByWord[APIRequest.instance.lessonReport.data.speaks[i].content];
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.speaks[i].point);
                        pointsByWord[APIRequest.instance.lessonReport.data.speaks[i].content] = tempListPoint;
                    }
                    else
                    {
                        tempListPoint = new List<float>();
                        tempListPoint.Add(APIRequest.instance.lessonReport.data.speaks[i].point);
                        pointsByWord.Add(APIRequest.instance.lessonReport.data.speaks[i].content, tempListPoint);
                        // A URL is added only when a word is first seen, so urlAudios stays
                        // index-aligned with the insertion order of pointsByWord. Later
                        // duplicates keep the first entry's audio.
                        urlAudios.Add(LocalPathUtils.domain + (APIRequest.instance.lessonReport.data.speaks[i].mp3OfSystem));
                    }
                }

                Dictionary<string, float> meanByWord = new Dictionary<string, float>();
                foreach (KeyValuePair<string, List<float>> item in pointsByWord)
                {
                    float sumPoint = 0;
                    int meanPoint = 0;
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        sumPoint += item.Value[i];
                    }
                    meanPoint = (int)(sumPoint / item.Value.Count);
                    meanByWord.Add(item.Key, meanPoint);
                }

                // Draw to UI
                int length = 0;
                foreach (KeyValuePair<string, float> item in meanByWord)
                {
                    length++;
                    GameObject lineObj = Instantiate(_speakPrefabs, _speakParent);

                    totalPoint += item.Value;
                    LineSpeakingSchool script = lineObj.GetComponent<LineSpeakingSchool>();
                    script.SetContent(item.Key);
                    // length is already incremented at this point, so it is 1-based here; length -
                    // 1 picks the URL for this row.
                    script.SetURLAudio(urlAudios[length - 1]);
                    script.RegisterAction(DoActionClickSpeak);

                    if (length == meanByWord.Count)
                    {
                        script.ShowBorder(true);
                    }
                }
            }
        }

        /// <summary>
        /// A row sends a null clip when its download fails; in that case the fade background is
        /// shown and nothing plays. A valid clip replaces whatever the shared audioSource was
        /// playing. Nothing here hides bgFade again.
        /// </summary>
        private void DoActionClickSpeak(AudioClip _clip)
        {
            if (_clip == null)
            {
                ShowBgFade(true);
                return;
            }

            if (audioSource == null)
            {
                return;
            }
            audioSource.clip = _clip;
            audioSource.Play();
        }

        /// <summary>
        /// The implicit bool test skips an unassigned or destroyed bgFade.
        /// </summary>
        private void ShowBgFade(bool isShow)
        {
            if (bgFade)
            {
                bgFade.SetActive(isShow);
            }
        }

        #endregion

        #endregion

    }
}
