/*
 * Shows one flippable page of a card story, with text on the front face and an image on the back
 * face. A Y rotation of 180 goes with the front stage and 0 with the back stage. Init stores the
 * content and may be called before Start, which applies it along with the stage and the page
 * number. TransitionPage tweens the rotation, swaps the visible face once the page passes edge-on
 * at 90 degrees, and on completion calls every registered callback with the page id and direction.
 * mIsTransitioning ignores new flip requests while one is running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using TMPro;
using DG.Tweening;
using static UnityEngine.EventSystems.EventTrigger;
using System.Collections.Generic;
namespace QuanoLio
{
    public class FlashCardStoryPage : MonoBehaviour
    {
        public int mPageId;
        public ePageStage mCurrentStage = ePageStage.ePage_front;

        public float mStransitionDuration;

        public TextMeshProUGUI mPageNumberTxt;
        public GameObject mFrontPage;
        public GameObject mBackPage;

        //-- Private

        private string mStoryText;
        private Sprite mStoryImage;
        /// <summary>
        /// Callbacks are called in the order they were added, null entries are skipped, and none
        /// are ever removed.
        /// </summary>
        private List<OnPageTransitionDone> mListTranstionDoneCB = new List<OnPageTransitionDone>();
        private bool mIsStarted = false;
        private bool mIsTransitioning = false;
        //-- End Private

        //--Public

        public delegate void OnPageTransitionDone(int pageIndex, ePageTransition trans);

        public void RegisterTrasnCB(OnPageTransitionDone cb)
        {
            mListTranstionDoneCB.Add(cb);
        }

        public void Start()
        {
            // Content stored by Init is applied again here, so a page set up before Start still
            // shows it.
            if (mFrontPage != null)
            {
                mFrontPage.transform.Find("TextStory").gameObject.GetComponent<TextMeshProUGUI>().text = mStoryText;
            }

            if (mBackPage != null)
            {
                mBackPage.transform.Find("Image").GetComponent<Image>().sprite = mStoryImage;
            }

            switch (mCurrentStage)
            {
                case ePageStage.ePage_front:
                    gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
                    mFrontPage.SetActive(true);
                    mBackPage.SetActive(false);
                    break;
                case ePageStage.ePage_back:
                    gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                    mFrontPage.SetActive(false);
                    mBackPage.SetActive(true);
                    break;
            }

            mIsStarted = true;

            // The page number over the parent's child count less one, e.g. page 3 under a parent
            // with 6 children shows "3/5".
            mPageNumberTxt.text = mPageId.ToString() + "/" + (gameObject.transform.parent.childCount - 1).ToString();
        }

        public void SetStage(ePageStage newStage)
        {
            mCurrentStage = newStage;
            // Before Start only the field changes; Start applies the stored stage later.
            if (mIsStarted == false)
            {
                return;
            }

            switch (mCurrentStage)
            {
                case ePageStage.ePage_front:
                    gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
                    mFrontPage.SetActive(true);
                    mBackPage.SetActive(false);
                    break;
                case ePageStage.ePage_back:
                    gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                    mFrontPage.SetActive(false);
                    mBackPage.SetActive(true);
                    break;
            }
        }

        public void Init(string text, AudioClip Audio, Sprite image)
        {
            mStoryText = text;
            mStoryImage = image;

            if (mFrontPage != null)
            {
                mFrontPage.transform.Find("TextStory").gameObject.GetComponent<TextMeshProUGUI>().text = text;
            }

            if (mBackPage != null)
            {
                mBackPage.transform.Find("Image").GetComponent<Image>().sprite = mStoryImage;
            }
        }

        public void TransitionPage(ePageTransition trans)
        {
            if (mIsTransitioning == true)
            {
                return;
            }

            // Transition values other than Next and Previous do nothing.
            switch (trans)
            {
                case ePageTransition.ePage_Next:
                    DoTransition(trans);
                    break;
                case ePageTransition.ePage_Previous:
                    DoTransition(trans);
                    break;
            }
        }
        
        private void DoTransition(ePageTransition trans)
        {
            // Next turns the page from 180 to 0 degrees and Previous from 0 to 180, the two stage
            // rotations.
            Vector3 targetRotation = new Vector3(0.0f, 0.0f, 0.0f);
            if (trans == ePageTransition.ePage_Previous)
            {
                targetRotation = new Vector3(0.0f, 180.0f, 0.0f);
            }
            else if (trans == ePageTransition.ePage_Next)
            {
                targetRotation = new Vector3(0.0f, 0.0f, 0.0f);
            }

            mIsTransitioning = true;
            // While flipping, the canvas sorts at 2 so the page draws above pages at 1; the
            // completion handler restores 1.
            gameObject.GetComponent<Canvas>().sortingOrder = 2;
            gameObject.GetComponent<RectTransform>().DOLocalRotate(targetRotation, mStransitionDuration).OnUpdate(delegate
            {
                if (trans == ePageTransition.ePage_Next)
                {
                    if (mCurrentStage == ePageStage.ePage_front)
                    {
                        // localEulerAngles.y runs from 0 to 360, so during a Next flip from 180
                        // toward 0 the face swaps on the first update at or below 90, when the
                        // page is edge-on.
                        if (gameObject.GetComponent<RectTransform>().localEulerAngles.y <= 90.0f)
                        {
                            mCurrentStage = ePageStage.ePage_back;
                            mFrontPage.SetActive(false);
                            mBackPage.SetActive(true);
                        }
                    }
                }
                else if (trans == ePageTransition.ePage_Previous)
                {
                   

                    if (mCurrentStage == ePageStage.ePage_back)
                    {
                        // The mirror of Next: rising from 0 toward 180, the front face returns
                        // once the angle reaches 90.
                        if (gameObject.GetComponent<RectTransform>().localEulerAngles.y >= 90.0f)
                        {
                            mCurrentStage = ePageStage.ePage_front;
                            mFrontPage.SetActive(true);
                            mBackPage.SetActive(false);
                        }
                    }
                }
            }).OnComplete(delegate
            {
                gameObject.GetComponent<Canvas>().sortingOrder = 1;
                // The flag is cleared before the callbacks run, so a callback can start another
                // flip.
                mIsTransitioning = false;

                foreach (OnPageTransitionDone cb in mListTranstionDoneCB)
                {
                    if (cb != null)
                    {
                        cb(mPageId, trans);
                    }
                }

            });
        }
        
        /// <summary>
        /// CancelInvoke stops only calls scheduled with Invoke on this component; a running DOTween
        /// rotation keeps going.
        /// </summary>
        public void CancleAllTask()
        {
            CancelInvoke();
        }

        //-- End Public
    }
}
