/*
 * Plays a flash-card story as a stack of page objects for the game in gameID. Start fetches the
 * question data, LoadData fills three parallel lists of text, sprite and narration, and
 * InitListPages builds one page per entry. NextPage and BackPage move mCurrentPageIndex, keep the
 * current page and the one after it active, and lock input until the new page's narration length
 * has passed. Past the last readable page the story ends and the parent
 * StatusManagerWhilePlayingGame takes the next step. Callbacks registered from outside receive the
 * intro, round and next-round states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QuanoLio
{

    public class GameFlashCardStoryController : IGame
    {
        /// <summary>
        /// Pages in creation order; an instantiated object without a FlashCardStoryPage is not
        /// added, which would shift indexes against the data lists.
        /// </summary>
        public List<FlashCardStoryPage> mListPage = new List<FlashCardStoryPage>();

        public List<Sprite> mListPageSprite = new List<Sprite>();
        public List<string> mListPageTxt = new List<string>();
        public List<AudioClip> mListPageAudio = new List<AudioClip>();

        private StatusManagerWhilePlayingGame gameManager;

        /// <summary>
        /// Index of the page being read; pages at this index and the next are the ones kept active.
        /// </summary>
        private int mCurrentPageIndex = 0;
        /// <summary>
        /// True while a turn is in progress; NextPage and BackPage return at once while it is set.
        /// </summary>
        private bool mIsPageTransitioning = false;
        
        [SerializeField] private GameObject _btnNext;
        [SerializeField] private GameObject _btnPreview;
        [SerializeField] private GameObject listPageTotal;
        
        public GameObject mListPagesObj;
        public GameObject mPagePref;

        public AudioSource mAudioPlayer;
        /// <summary>
        /// Question data for gameID, read in Start from APIRequest.instance.dicData before Init
        /// runs.
        /// </summary>
        Data data;
        [HideInInspector]
        public int gameID;

        #region Action

        public delegate void IntroStateCallback(int mStepId);

        private IntroStateCallback mIntroStateCallback;

        public delegate void NextRoundCallback(int mStepId, int mRoundIndex);

        private NextRoundCallback mNextRoundCallback;

        public delegate void GetRoundCallback(int mStepId, int mRoundIndex);

        private GetRoundCallback mGetRoundCallback;

        #endregion

        /// <summary>
        /// Returns the first sprite under this game's quesImg key whose resourceName equals step as
        /// text, so step 12 matches resource 12. A negative step, a missing key or no match gives
        /// null.
        /// </summary>
        Sprite SetSpriteQuestionDirect(int step)
        {
            if(step >= 0 && GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("quesImg", out List<Sprite_Details> images))
            {
                for (int i = 0; i < images.Count; i++)
                {
                    if (images[i].resourceName == step.ToString())
                    {           
                        return images[i].sprite;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same lookup for narration under the audio key; a null result makes that page skip
        /// playback and unlock at once.
        /// </summary>
        AudioClip SetQuestionAudioClip(int step)
        {
            List<Audio_Details> audioFiles = new List<Audio_Details>();
            if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("audio", out audioFiles))
            {
                for (int i = 0; i < audioFiles.Count; i++)
                {
                    if (audioFiles[i].resourceName.Equals(step.ToString()))
                    {
                        return audioFiles[i].audio;
                    }
                }
            }
            return null;
        }

        public override void TestFunction(int id)
        {
        }

        /// <summary>
        /// LoadData must fill the lists before InitListPages, which sizes the page stack from them.
        /// </summary>
        public void Init()
        {
            LoadData();
            StartCoroutine(InitListPages());
        }
        public void OnPauseGame()
        {
            if (mAudioPlayer)
            {
                mAudioPlayer.Pause();
            }
        }
        public void OnResumeGame()
        {
            if (mAudioPlayer)
            {
                mAudioPlayer.UnPause();
            }
        }


        /// <summary>
        /// Text gets a leading Empty entry while sprite and audio get a trailing null, so all three
        /// have n+1 entries with text shifted by one. With two questions the lists are: text Empty,
        /// q0, q1; sprites s0, s1, null; audio a0, a1, null. Page 0 then gets Empty with s0 and a0,
        /// and page 2 gets q1 text with no sprite or audio.
        /// </summary>
        void LoadData()
        {
            int _lenght = data.questions.Count;
            mListPageTxt.Add("Empty");
            for (int i = 0; i < _lenght; i++)
            {
                int questionId = data.questions[i].id;
                mListPageSprite.Add(SetSpriteQuestionDirect(questionId));
                mListPageAudio.Add(SetQuestionAudioClip(questionId));
                mListPageTxt.Add(data.questions[i].text);
            }
            mListPageAudio.Add(null);
            mListPageSprite.Add(null);
        }
        #region Unity

        private void Awake()
        {
            gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        }

        private void Start()
        {
          data =  APIRequest.instance.dicData[gameID.ToString()];
            Init();          
        }

        /// <summary>
        /// Drops all hub callbacks, so they must be registered again after the object is
        /// re-enabled.
        /// </summary>
        private void OnDisable()
        {
            mIntroStateCallback = null;
            mNextRoundCallback = null;
            mGetRoundCallback = null;
        }

        #endregion

        #region Handler ListPage

        /// <summary>
        /// Reports the intro state, then creates one page per sprite entry. Page 0 starts in the
        /// back stage and the rest in the front stage, and every page except 0 and 1 is
        /// deactivated.
        /// </summary>
        private IEnumerator InitListPages()
        {
            DeliverStartIntroState();

            mCurrentPageIndex = 0;

            int _lenght = mListPageSprite.Count;
            for (int i = 0; i < _lenght; i++)
            {
                var pageObj = Instantiate(mPagePref, mListPagesObj.transform);
                var page = pageObj.GetComponent<FlashCardStoryPage>();

                if (page)
                {
                    page.mPageId = i;
                    page.Init(mListPageTxt[i],mListPageAudio[i], mListPageSprite[i]);
                    mListPage.Add(page);
                    if (i == mCurrentPageIndex)
                    {
                        page.SetStage(ePageStage.ePage_back);
                    }
                    else
                    {
                        page.SetStage(ePageStage.ePage_front);
                    }
                    page.RegisterTrasnCB(OnPageTransitionDone);
                }
                if (i < mCurrentPageIndex || i > mCurrentPageIndex + 1)
                {
                    pageObj.SetActive(false);
                }
            }

            _btnPreview.SetActive(false);
            // Index 1 must exist, so the data needs at least one question.
            mListPage[mCurrentPageIndex + 1].SetStage(ePageStage.ePage_front);

            // After 0.1 s page 0's narration starts; no lock is set here, and ResetToSwipePage
            // only schedules the unlock for the clip's length.
            yield return new WaitForSeconds(0.1f);

            if (mCurrentPageIndex == 0 && mListPageAudio[mCurrentPageIndex] != null)
            {
                mAudioPlayer.clip = mListPageAudio[mCurrentPageIndex];
                mAudioPlayer.Play();

                ResetToSwipePage(mListPageAudio[mCurrentPageIndex].length);
            }
        }

        //end the game
        private IEnumerator OnStoryDone()
        {
            _btnNext.SetActive(false);
            _btnPreview.SetActive(false);

            DeliverNextRoundState();

            yield return new WaitForSeconds(0.1f);
            listPageTotal.SetActive(false);
            OnClickContinue();
        }

        public void NextPage()
        {
            if (mIsPageTransitioning)
            {
                return;
            }

            // Count minus two is the last page that can be current, because a page after it must
            // exist. With 3 pages, Next from page 0 turns to page 1, and Next from page 1 ends the
            // story.
            if (mCurrentPageIndex >= mListPage.Count - 2)
            {
                StartCoroutine(OnStoryDone());
                return;
            }

            gameManager.ResetSub();

            // Cleared only by PlayvideoEnd after the narration delay, at once for a page with no
            // narration. Input stays locked until that delay runs.
            mIsPageTransitioning = true;

            // Next btn preview
            _btnPreview.SetActive(true);

            //next
            mListPage[mCurrentPageIndex + 1].CancleAllTask();
            mListPage[mCurrentPageIndex + 1].TransitionPage(ePageTransition.ePage_Next);
            mCurrentPageIndex++;

            // The new next page is activated here; the page left behind is hidden later in
            // OnPageTransitionDone.
            mListPage[mCurrentPageIndex + 1].gameObject.SetActive(true);
            if (mListPageAudio[mCurrentPageIndex] != null)
            {
                ResetToSwipePage(mListPageAudio[mCurrentPageIndex].length);
            }
            else
            {
                ResetToSwipePage(0);
            }
        }

        public void BackPage()
        {
            // Page 0 has nothing before it, and a turn in progress blocks a second one.
            if (mCurrentPageIndex < 1 || mIsPageTransitioning)
            {
                return;
            }

            gameManager.ResetSub();

            mIsPageTransitioning = true;

            // The next page's pending tasks are cancelled, and the current page animates back
            // while the previous page is reactivated for the turn.
            mListPage[mCurrentPageIndex + 1].CancleAllTask();
            mListPage[mCurrentPageIndex].TransitionPage(ePageTransition.ePage_Previous);
            mListPage[mCurrentPageIndex - 1].gameObject.SetActive(true);

            mCurrentPageIndex--;

            _btnPreview.SetActive(mCurrentPageIndex > 0);

            ResetToSwipePage(mListPageAudio[mCurrentPageIndex] != null ? mListPageAudio[mCurrentPageIndex].length : 0);
        }
        /// <summary>
        /// Reports the current page index, then clears the turn lock after _time seconds, which is
        /// 0 for a page without narration.
        /// </summary>
        private void ResetToSwipePage(float _time)
        {
            DeliverGetRoundState(); // Send last completed round index to HUB for syncing

            TaskUtil.Delay(this, PlayvideoEnd , _time);
        }
        void PlayvideoEnd()
        {
            mIsPageTransitioning = false;
        }
        #endregion

        #region Handler 

        private void OnClickContinue()
        {
            //get Next Step
            gameManager.ResetSub();
            gameManager.NextStep(gameID);
        }

        #endregion

        #region Transform

        /// <summary>
        /// Called by a page when its turn ends, with that page's index. A Next turn is made by the
        /// new current page, so index-1 is the page left behind. A Previous turn is made by the old
        /// current page, so index+1 is two ahead of the new current page. Either way only the
        /// current page and the next stay active. Narration then plays for mCurrentPageIndex, which
        /// NextPage or BackPage has already updated.
        /// </summary>
        public void OnPageTransitionDone(int pageIndex, ePageTransition trans)
        {
            if (trans == ePageTransition.ePage_Previous)
            {
                mListPage[pageIndex + 1].gameObject.SetActive(false);
            }
            else
            {
                mListPage[pageIndex - 1].gameObject.SetActive(false);
            }

            if (mListPageAudio[mCurrentPageIndex] != null)
            {
                mAudioPlayer.clip = mListPageAudio[mCurrentPageIndex];
                mAudioPlayer.Play();
            }
        }


        #endregion


        #region Register Callback for HUB sync

        public void RegisterIntroStateCallback(IntroStateCallback callback)
        {
            mIntroStateCallback = callback;
        }

        /// <summary>
        /// Deliver Start Game:
        /// - Sync Intro Status
        /// </summary>
        private void DeliverStartIntroState()
        {
            mIntroStateCallback?.Invoke(gameID);
        }

        public void RegisterNextRoundCallback(NextRoundCallback callback)
        {
            mNextRoundCallback = callback;
        }

        /// <summary>
        /// Sends the index after the current page, for example 2 when the story ends while page 1
        /// is current.
        /// </summary>
        public void DeliverNextRoundState()
        {
            mNextRoundCallback?.Invoke(gameID, mCurrentPageIndex + 1);
        }

        public void RegisterGetRoundCallback(GetRoundCallback callback)
        {
            mGetRoundCallback = callback;
        }

        /// <summary>
        /// Sends the current page index on every scheduled unlock, including the one for the first
        /// page.
        /// </summary>
        private void DeliverGetRoundState()
        {
            mGetRoundCallback?.Invoke(gameID, mCurrentPageIndex);
        }

        #endregion

    }
}
