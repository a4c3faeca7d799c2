/*
 * One lesson row. InitData stores its lesson data, a click posts that data as
 * ALL_LESSON_CLICK_LESSON, and ShowData fills the name and chooses between the passed, next and
 * plain markers.
 */
using MATH_JALNENIX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class AllLessonItem : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtNameVi;
        [SerializeField] private GameObject _objPassed;
        [SerializeField] private GameObject _objNext;
        [SerializeField] private GameObject _objBorder;
        [SerializeField] private Button _btnClick;
        public LessonItemInfoSchool _lessonInfo;

        private void OnDestroy()
        {
            _lessonInfo = null;
        }

        public void OnClickLesson()
        {
            // Uses the extension overload that logs and drops the event when no dispatcher exists.
            this.PostEvent(EventID.ALL_LESSON_CLICK_LESSON, _lessonInfo);
        }

        public void InitData(LessonItemInfoSchool _info)
        {
            _lessonInfo = _info;
        }

        /// <summary>
        /// Finished lessons show passed. If the lesson is unfinished and continuing is allowed, the
        /// last-played lesson shows next, and any other lesson shows plain only when its score is
        /// 0. If continuing is not allowed, a score of 0 or more shows plain. Cases that match
        /// nothing leave the markers as the prefab set them.
        /// </summary>
        public void ShowData(bool _isAllowContinue)
        {
            _txtNameVi.text = _lessonInfo._nameVi;

            if(_lessonInfo._isFinished)
            {
                ShowPassed(true);
            }
            else
            {
                if(_isAllowContinue)
                {
                    if(_lessonInfo._idLesson == DataManager.Instance.quanoLioConfig._idLessonLasted)
                    {
                        ShowCanLearn();
                    }
                    else
                    {
                        if (_lessonInfo._score == 0)
                        {
                            ShowNormal();
                        }
                    }
                }
                else
                {
                    if (_lessonInfo._score >= 0)
                    {
                        ShowNormal();
                    }
                }
            }
        }

        public void ShowBorder(bool _isShow)
        {
            _objBorder.SetActive(_isShow);
        }

        public void ShowPassed(bool _isShow)
        {
            // The next marker is always hidden here, so ShowPassed(false) hides both markers.
            _objPassed.SetActive(_isShow);
            _objNext.SetActive(false);
        }

        public void ShowCanLearn()
        {
            _objNext.SetActive(true);
            _objPassed.SetActive(false);
        }

        public void ShowNormal()
        {
            _objPassed.SetActive(false);
            _objNext.SetActive(false);
        }
    }
}
