/*
 * Shows three random digits as localized words and has the user type them on a keypad. A matching
 * entry reports true through the registered callback. Any other submit animates the panel away,
 * reports false, resets the camera color and destroys the gate. InitData rebuilds the code and
 * keypad wiring on every enable. UserInput and Delete edit the typed digits and redraw the slots
 * and the three point markers, and Oke compares the two lists. The file also holds LessonInfo, a
 * serializable lesson record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;


namespace IxtaNix
{
    /// <summary>
    /// Serializable lesson record; Reset returns every field to zero, null, false or
    /// LessonType.NONE.
    /// </summary>
    [System.Serializable]
    public class LessonInfo
    {
        public int _id;
        public int _idUnit;
        public LessonType typeLesson = LessonType.NONE;
        public int _indexInList;
        public int _star;
        public int _score;
        public Sprite _imgLesson;
        public string _urlImg;
        public string _nameVi;
        public string _nameEn;
        public string _path;
        public string _descriptions;
        public bool _isConfigLock;

        public void Reset()
        {
            _id = 0;
            _idUnit = 0;
            _indexInList = 0;
            _star = 0;
            _score = 0;
            typeLesson = LessonType.NONE;
            _imgLesson = null;
            _urlImg = null;
            _nameEn = null;
            _nameVi = null;
            _path = null;
            _descriptions = null;

            _isConfigLock = false;
        }
        // Check thong tin hop le
        public bool IsInformationValid()
        {
            // A record after Reset has _id 0 and so reports invalid; negative ids are invalid too.
            if (_id > 0)
            {
                return true;
            }
            return false;
        }
    }
    public class JalnenixParentGate : MonoBehaviour
    {
        /// <summary>
        /// Receives the result of a submit: true on a match, false on any failure. Only the most
        /// recently registered callback is kept, and with none registered the result is dropped.
        /// </summary>
        private System.Action<bool> _resultCallBack;
        public Text TextNum_1;
        public Text TextNum_2;
        public Text TextNum_3;
        [SerializeField] private GameObject _point1;
        [SerializeField] private GameObject _point2;
        [SerializeField] private GameObject _point3;
        /// <summary>
        /// Digit slots in entry order. UserInput and Delete index them by position, so the list
        /// needs at least three entries.
        /// </summary>
        public List<Text> NUM = new List<Text>();
        public GameObject Input;
        public Button btnBack;
        /// <summary>
        /// listCode holds the three generated digits and listANS the digits typed so far; InitData
        /// replaces both on every enable.
        /// </summary>
        private List<int> listCode = new List<int>();
        private List<int> listANS = new List<int>();
        public int indexChild;
        [SerializeField] private ColorCamera _colorCamera;
        /// <summary>
        /// Posts the home tutorial event and destroys the gate at once, without the closing tween
        /// that btnBack runs.
        /// </summary>
        public void OnClickBack()
        {
            this.PostEvent(EventID.HOME_SHOW_TUTORIAL);
            Destroy(gameObject);

        }
        public void RegisterCallbackResult(System.Action<bool> callback)
        {
            _resultCallBack = callback;
        }

        /// <summary>
        /// Each time the gate is shown it gets a new code and an empty entry.
        /// </summary>
        private void OnEnable()
        {
            InitData();
        }
        private void InitData()
        {
            foreach (Text _txt in NUM)
            {
                _txt.text = "  ";
            }
            listCode = new List<int>();
            listANS = new List<int>();
            UpdatePoint(0);
            // Random.Range with int bounds excludes the upper bound, so each digit is 0 to 9. For
            // example, draws of 4, 0 and 7 show the words for number/four, number/zero and
            // number/seven and expect the keys 4, 0 and 7.
            int _n1 = Random.Range(0, 10);
            listCode.Add(_n1);
            TextNum_1.text = ChangeNumToText(_n1);
            int _n2 = Random.Range(0, 10);
            listCode.Add(_n2);
            TextNum_2.text = ChangeNumToText(_n2);

            int _n3 = Random.Range(0, 10);
            listCode.Add(_n3);
            TextNum_3.text = ChangeNumToText(_n3);
            // Keypad buttons are matched by child object name. Children with other names get no
            // handler. The handlers of an earlier enable are removed first, so a key counts once.
            foreach (Transform child in Input.transform)
            {
                if (child.GetComponent<Button>() != null) child.GetComponent<Button>().onClick.RemoveAllListeners();
                if (child.name == "1") child.GetComponent<Button>().onClick.AddListener(() => UserInput(1));
                if (child.name == "2") child.GetComponent<Button>().onClick.AddListener(() => UserInput(2));
                if (child.name == "3") child.GetComponent<Button>().onClick.AddListener(() => UserInput(3));
                if (child.name == "4") child.GetComponent<Button>().onClick.AddListener(() => UserInput(4));
                if (child.name == "5") child.GetComponent<Button>().onClick.AddListener(() => UserInput(5));
                if (child.name == "6") child.GetComponent<Button>().onClick.AddListener(() => UserInput(6));
                if (child.name == "7") child.GetComponent<Button>().onClick.AddListener(() => UserInput(7));
                if (child.name == "8") child.GetComponent<Button>().onClick.AddListener(() => UserInput(8));
                if (child.name == "9") child.GetComponent<Button>().onClick.AddListener(() => UserInput(9));
                if (child.name == "0") child.GetComponent<Button>().onClick.AddListener(() => UserInput(0));
                if (child.name == "Delete") child.GetComponent<Button>().onClick.AddListener(() => Delete());
                if (child.name == "OK") child.GetComponent<Button>().onClick.AddListener(() => Oke());
            }
            // The back button shrinks the first child to zero over 0.3 s and destroys the gate
            // when the tween completes, reporting no result.
            btnBack.onClick.RemoveAllListeners();
            btnBack.onClick.AddListener(() => transform.GetChild(0).DOScale(new Vector3(0, 0, 0), .3f).OnComplete(() =>
            {
                Destroy(gameObject);
            }));
        }
        /// <summary>
        /// Appends a digit and redraws the slots. The third digit submits automatically; later taps
        /// are ignored.
        /// </summary>
        private void UserInput(int _num)
        {

            if (listANS.Count == listCode.Count) return;
            listANS.Add(_num);
            foreach (Text NumTXT in NUM)
            {
                NumTXT.text = "  ";
            }
            for (int i = 0; i < listANS.Count; i++)
            {
                NUM[i].text = listANS[i].ToString();
            }
            // The third digit submits from here, and UpdatePoint then hides all three markers.
            if (listANS.Count == 3)
            {
                Oke();
            }
            UpdatePoint(listANS.Count);

        }
        private void Delete()
        {
            if (listANS.Count == 0)
            {
                return;
            }
            listANS.RemoveAt(listANS.Count - 1);
            // An empty entry resets every slot to two spaces. Otherwise the slots are blanked to
            // empty text and refilled with the remaining digits in order.
            if (listANS.Count == 0)
            {
                foreach (Text NumTXT in NUM)
                {
                    NumTXT.text = "  ";
                }
            }
            else
            {
                foreach (Text NumTXT in NUM)
                {
                    NumTXT.text = "";
                }
                for (int i = 0; i < listANS.Count; i++)
                {
                    NUM[i].text = listANS[i].ToString();
                }
            }


            UpdatePoint(listANS.Count);
        }
        /// <summary>
        /// Hides the first _length point markers and shows the rest; for example, 2 hides points 1
        /// and 2 and keeps point 3. Values outside 0 to 3 change nothing.
        /// </summary>
        private void UpdatePoint(int _length)
        {
            switch (_length)
            {
                case 0:
                    _point1.SetActive(true);
                    _point2.SetActive(true);
                    _point3.SetActive(true);
                    break;
                case 1:
                    _point1.SetActive(false);
                    _point2.SetActive(true);
                    _point3.SetActive(true);
                    break;
                case 2:
                    _point1.SetActive(false);
                    _point2.SetActive(false);
                    _point3.SetActive(true);
                    break;
                case 3:
                    _point1.SetActive(false);
                    _point2.SetActive(false);
                    _point3.SetActive(false);
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// Succeeds only when all three digits are entered and match position by position. A match
        /// calls the callback with true and leaves the gate in place. A wrong code, or OK pressed
        /// with fewer than three digits, shrinks the first child with an OutBack ease over 0.3 s.
        /// It then reports false, resets the camera color and destroys the gate.
        /// </summary>
        private void Oke()
        {
            if (listANS.Count == listCode.Count)
            {
                if (listANS[0] == listCode[0] && listANS[1] == listCode[1] && listANS[2] == listCode[2])
                {
                    _resultCallBack?.Invoke(true);
                }
                else
                {
                    transform.GetChild(0).DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        _resultCallBack?.Invoke(false);
                        _colorCamera.ResetColor();
                        Destroy(gameObject);
                    });
                }
            }
            else
            {
                transform.GetChild(0).DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _resultCallBack?.Invoke(false);
                    _colorCamera.ResetColor();
                    Destroy(gameObject);

                });
            }
        }
        /// <summary>
        /// Maps 0 to 9 to their LeanLocalization number keys, so 3 reads number/three; any other
        /// value returns an empty string.
        /// </summary>
        private string ChangeNumToText(int num)
        {
            string text = "";
            switch (num)
            {
                case 0:
                    text = LeanLocalization.GetTranslationText("number/zero");
                    break;
                case 1:
                    text = LeanLocalization.GetTranslationText("number/one");
                    break;
                case 2:
                    text = LeanLocalization.GetTranslationText("number/two");
                    break;
                case 3:
                    text = LeanLocalization.GetTranslationText("number/three");
                    break;
                case 4:
                    text = LeanLocalization.GetTranslationText("number/four");
                    break;
                case 5:
                    text = LeanLocalization.GetTranslationText("number/five");
                    break;
                case 6:
                    text = LeanLocalization.GetTranslationText("number/six");
                    break;
                case 7:
                    text = LeanLocalization.GetTranslationText("number/seven");
                    break;
                case 8:
                    text = LeanLocalization.GetTranslationText("number/eight");
                    break;
                case 9:
                    text = LeanLocalization.GetTranslationText("number/nine");
                    break;
                default:
                    break;
            }
            return text;
        }
    }

}
