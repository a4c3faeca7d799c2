/*
 * Runs one mini-game as a MonoBehaviour: a state machine (Init, Idle, Intro, GamePlay, Result,
 * Quit), per-turn scoring, a time limit with countdown sliders, pairing by tag and an animated
 * hint hand. Outside code registers delegates and drives the flow with StartIntro and StartPlay.
 * Answers arrive through OnRecievePlayerAnswer, directly or via CheckNode for pairing; it scores
 * the turn with HandleScore and advances with NextRound, which raises the turn index, fires the
 * get-round callback and tells the ActionSequence components on direct children about the new
 * turn. SetState broadcasts each change to tagged scene objects and state callbacks. Entering
 * Result computes and delivers the final score, and a delayed switch to Quit then fires the
 * end-game callbacks. LateUpdate drives the turn timer, the guide timer and the timeout, which
 * either skips a turn or ends the game depending on the rule type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AVProVideoDemo;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StoryGame;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Sequence = DG.Tweening.Sequence;

namespace MiniGameFrameWork
{
    public class EduMiniGame : MonoBehaviour
    {
        /// <summary>
        /// Handler signatures for outside listeners. Game-end, score, answer, pairing and
        /// state-change handlers are kept in lists, so each registration adds another handler and a
        /// handler registered twice is called twice. GetRoundCallback and NextRoundCallback receive
        /// the game id in their first parameter and the current turn index in the second.
        /// </summary>
        public delegate void GameEndCallback(int gameID);
        public delegate void GameStateChangeCallback(GameState state);
        public delegate void GetRoundCallback(int mStepId, int mRoundIndex);
        public delegate void IntroStateCallback(int mStepId);
        public delegate void NextRoundCallback(int mStepId, int mRoundIndex);
        public delegate void PlayerAnswerCallback(bool isCorrect, Vector3 pos);
        public delegate void PlayerPairingCallback(bool result);
        public delegate void UpFinalPointHanler(int gameId, int score, int time, string typeGame, string rateTimeOut);
        public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);

        /// <summary>
        /// Answer listeners, used for every rule type except pairing while a first pairing node is
        /// held; null entries are skipped.
        /// </summary>
        private readonly List<PlayerAnswerCallback> mListAnswerCallback = new List<PlayerAnswerCallback>();
        
        /// <summary>
        /// Pairing listeners; ResetPairingNodes empties this list after every judged pair, so a
        /// listener must register again for each new pair.
        /// </summary>
        private readonly List<PlayerPairingCallback> mListPairingCallback = new List<PlayerPairingCallback>();

        /// <summary>
        /// Receives one entry per scored turn from DeliverPoint, while the final-score list below
        /// receives a single summary when Result is entered.
        /// </summary>
        private readonly List<UpPointHanler> mListUpPointHandler = new List<UpPointHanler>();
        private readonly List<UpFinalPointHanler> mListUpFinalPointHandler = new List<UpFinalPointHanler>();

        /// <summary>
        /// Called last by NotifyGameState, after the tagged scene objects, on every real state
        /// change.
        /// </summary>
        private readonly List<GameStateChangeCallback> mListGameStateChangeCallback = new List<GameStateChangeCallback>();

        [Header("Score")]
        public eGameScoreType mScoreType = eGameScoreType.GAME_RULE_NONE;
        /// <summary>
        /// Turn labels indexed by mCurrentTurn whenever a turn score is delivered; for the drag,
        /// choose-correct and extra-iSpeak score types it needs an entry for every index from 0 to
        /// mTotalTurn - 1, or the lookup throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> mListTurnContents = new List<string>();
        public eGuildingRuleType mGuildingRule = eGuildingRuleType.GAME_RULE_NONE;

        /// <summary>
        /// Current state; SetState ignores a request for the state already held, so each entry
        /// action and broadcast runs once per change.
        /// </summary>
        private GameState mGameState = GameState.State_None;
        /// <summary>
        /// Game-end handlers, invoked with the game id on entering Quit.
        /// </summary>
        public List<GameEndCallback> mListEndGameCallback = new List<GameEndCallback>();

        public eGameRuleType mGameRuleType = eGameRuleType.GAME_RULE_NONE;

        /// <summary>
        /// Single-slot handlers: each registration replaces the previous one, and OnDisable clears
        /// all three.
        /// </summary>
        private IntroStateCallback mIntroStateCallback;
        private NextRoundCallback mNextRoundCallback;
        private GetRoundCallback mGetRoundCallback;


        [Header("Next turn when choose wrong answear")]
        public bool mOneChoose;

        [Header("Turn")]
        public int mTotalBaseScore;
        public int mTotalTurn;
        /// <summary>
        /// Count of correct answers, used by the FIND_OBJECT final score and by the end check of
        /// the non-turn-based rules.
        /// </summary>
        private int mCurrentBaseScore;
        /// <summary>
        /// Sum of every delivered turn score, with wrong one-choose and timed-out turns added as 0;
        /// CaculateFinalScore averages it over mTotalTurn.
        /// </summary>
        private int mTotalRealScore;

        [Header("Block Input")]
        public float mBlockInputTime;
        private bool mIsBlock;
        /// <summary>
        /// Seconds IsBlockInput has been true; BlockInputCountdown resets it to 0 when it clears
        /// the block.
        /// </summary>
        private float mBlockCountdown;

        [Header("Tutorial and Guilding")]
        public GameObject mTutObj;
        public float mTimeToShowQuestion;
        public float mTimeToShowGuilding;
        public float mTimeToShowTut;
        private float mTimeCountToShowTut;
        private float mGuildingCountTer;
        private bool mIsTutShowed;
        public GameObject mNewGuildingObj;
        private Sequence mGuildingSequence;

        [Header("Game Rules")]
        public bool IncorrectAnswersAllowed;
        /// <summary>
        /// Seconds per timer run. For choose-correct and pairing rules the timer restarts every
        /// turn; for other rules it covers the whole game and reaching it goes straight to Result.
        /// </summary>
        public float mLimitTime;
        private float mTimePlayCounter;
        private bool mIsGameStart;
        private bool mIsStarCounDownTimer;
        private bool mGuildingIsShowing;

        [Header("Config for ispeak game")]
        public LorrorixSmartTeacherCtrl mIspeakHandler;
        public bool mIsSupportIspeak;
        
        private int mGameId = 0;
        /// <summary>
        /// Seconds into the timer before the countdown sliders appear; with newTimeoutType a click
        /// before then restarts the timer.
        /// </summary>
        public float mStartShowCountdownTime;
        /// <summary>
        /// Delay between entering Result and the next-round callback that precedes Quit.
        /// </summary>
        public float mEndingPhaseDuration = 4f;
        public  bool newTimeoutType = false;

        /// <summary>
        /// Zero-based turn index, raised within this class only by NextRound; it also indexes
        /// mListTurnContents.
        /// </summary>
        public int mCurrentTurn;
        /// <summary>
        /// Score the current turn can still earn; it starts at 100, drops once on a wrong answer,
        /// and goes back to 100 after each delivered turn score.
        /// </summary>
        public int mTurnScore = 100;

        /// <summary>
        /// Number of turns that ended by timeout; CaculateFinalScore turns it into a percentage of
        /// mTotalTurn.
        /// </summary>
        public int mTurnTimeOut = 0;

        /// <summary>
        /// Set by LateUpdate each frame during GamePlay and cleared by CaculateFinalScore, so
        /// timePlay stops growing once the result is computed.
        /// </summary>
        private bool isCheckTime;
        /// <summary>
        /// Seconds of play since GamePlay began, never reset in this class; each turn score is
        /// delivered with this running total rounded, not with the time of that turn alone.
        /// </summary>
        public float timePlay;
        
        public void SetGameId(int id)
        {
            mGameId = id;
        }

        public int GetGameID()
        {
            return mGameId;
        }
        
        //Callback when game quit
        public void RegisterEndgame(GameEndCallback cb)
        {
            mListEndGameCallback.Add(cb);
        }
        
        //Callback to up game point
        public void RegisterUpPointHandler(UpPointHanler h)
        {
            mListUpPointHandler.Add(h);
        }

        /// <summary>
        /// Sends one turn's result to every registered score handler with the game id, and null for
        /// the timeout rate, which only the final score carries. Called by HandleScore and
        /// HandleAutoTurnScore.
        /// </summary>
        void DeliverPoint(int turn,string turnContext,int score,int time,string typeGame)
        {
            foreach (var item in mListUpPointHandler)
            {
                Debug.Log("upload point handler ------------------------------: " + mGameId + " " + turn + " " + turnContext + " " + score + " time: " + time + " type: " + typeGame);
                item(mGameId, turn,turnContext, score,time, typeGame, null);
            }
        }

        //Callback to up game point
        public void RegisterUpFinalPointHandler(UpFinalPointHanler h)
        {
            mListUpFinalPointHandler.Add(h);
        }

        /// <summary>
        /// Sends the summary from CaculateFinalScore to every final-score handler, with the game id
        /// placed first.
        /// </summary>
        void DeliverFinalPoint(int score, int time, string typeGame, string rateTimeOut)
        {
            foreach (var item in mListUpFinalPointHandler)
            {
                item(mGameId, score, time, typeGame, rateTimeOut);
            }
        }
        
        //For UI block input
        public bool IsBlockInput
        {
            get { return mIsBlock; }
            set { mIsBlock = value; }
        }

        //Callback to handle input choice
        public void RegisterAnswerCallback(PlayerAnswerCallback cb)
        {
            mListAnswerCallback.Add(cb);
        }
        
        //Callback to handle input choice
        public void RegisterPairingCallback(PlayerPairingCallback cb)
        {
            mListPairingCallback.Add(cb);
        }


        public void RegisterStateChangeCallback(GameStateChangeCallback cb)
        {
            mListGameStateChangeCallback.Add(cb);
        }

        /// <summary>
        /// Target of the delayed Invoke in OnRecievePlayerAnswer and of BlockInputCountdown; it
        /// clears the flag only, and BlockInputCountdown resets its own counter.
        /// </summary>
        void ResetBlockInput()
        {
            IsBlockInput = false;
        }

        /// <summary>
        /// Entered through StartPlay; the LateUpdate timers key on the GamePlay state itself.
        /// </summary>
        private void OnGamePlayStart()
        {
            mIsGameStart = true;
        }

        public void RegisterIntroStateCallback(IntroStateCallback callback)
        {
            mIntroStateCallback = callback;
        }

        private void DeliverStartIntroState()
        {
            mIntroStateCallback?.Invoke(mGameId);
        }

        public void RegisterNextRoundCallback(NextRoundCallback callback)
        {
            mNextRoundCallback = callback;
        }
        
        /// <summary>
        /// Public so outside code can raise it too; SendEndgame calls it after the ending delay
        /// with the turn index reached by then.
        /// </summary>
        public void DeliverNextRoundState()
        {
            mNextRoundCallback?.Invoke(mGameId, mCurrentTurn);
        }
        
        public void RegisterGetRoundCallback(GetRoundCallback callback)
        {
            mGetRoundCallback = callback;
        }
        
        /// <summary>
        /// Called on entering Intro with the current turn, 0 at first, and by NextRound after each
        /// increment.
        /// </summary>
        private void DeliverGetRoundState()
        {
            mGetRoundCallback?.Invoke(mGameId, mCurrentTurn);
        }

        /// <summary>
        /// Setting Init runs OnInit, which nests SetState(Idle); mGameState ends as Idle, but
        /// listeners hear Idle first and Init second, because the outer NotifyGameState runs after
        /// the nested call returns. Multi-touch is turned off so only one finger drives input.
        /// </summary>
        public void Start()
        {
            Input.multiTouchEnabled = false;
            SetState(GameState.State_Init);
            
            // Sliders start hidden; LateUpdate shows them once the countdown phase begins.
            if (mLeftCountdown)
            {
                mLeftCountdown.gameObject.SetActive(false);
            }
            if (mRightCountdown)
            {
                mRightCountdown.gameObject.SetActive(false);
            }

            mTurnTimeOut = 0;
            
            //For audio overlay view
            var canvas = GetComponent<Canvas>();
            // Overriding with order -1 draws this canvas beneath canvases that keep the default
            // order 0.
            if (canvas != null)
            {
                canvas.overrideSorting = true;
                canvas.sortingOrder = -1;
            }
            
            // The coroutine runs on this component, so StopAllCoroutines in OnDestroy also ends
            // it.
            MaterialUpdater updater = new MaterialUpdater();
            StartCoroutine(updater.UpdateDeprecatedMaterials());
        }
        
        /// <summary>
        /// Adds one required choice for a turn; a turn counts as complete only when all its choices
        /// have status true. The list is created on first use only when mIsMultipleChoices is set;
        /// otherwise Add hits a null list, the NullReferenceException is caught, and the entry is
        /// dropped with an error log.
        /// </summary>
        public void RegisterMultipleChoice(int turn, bool status)
        {
            try
            {
                if (_multipleChoice == null)
                {
                    InitializeMultipleChoices();
                }
                _multipleChoice.Add(new MultipleChoice(turn, status));
            }
            catch (NullReferenceException)
            {
                Debug.LogError("You haven't enabled MultipleChoice variable on EduMiniGame yet!");
            }
        }
        
        /// <summary>
        /// Marks one pending choice of the current turn as made by flipping the first false entry
        /// to true. Example: turn 2 registered twice with false needs two calls before
        /// CheckTurnCompleted returns true; with no pending entry nothing changes.
        /// </summary>
        public void UpdateChoices()
        {
            if (_multipleChoice == null) return;
            var matches = _multipleChoice
                .Where(x => x.GetTurn() == mCurrentTurn && !x.Status)
                .ToList();
            if (matches.Count > 0)
            {
                var first = matches.FirstOrDefault();
                first.Status = !first.Status;
            }
        }
        
        /// <summary>
        /// True when no choice of the current turn is still false, which includes a turn with no
        /// registered choices at all.
        /// </summary>
        private bool CheckTurnCompleted()
        {
            return !_multipleChoice.Where(x => x.GetTurn() == mCurrentTurn).Any(value => !value.Status);
        }
        
        /// <summary>
        /// One required choice: the turn it belongs to and whether it has been made.
        /// </summary>
        private class MultipleChoice
        {
            private readonly int _currentTurn;
            private bool _status;
            public MultipleChoice(int turn, bool status)
            {
                _currentTurn = turn;
                _status = status;
            }
            
            public bool Status
            {
                get => _status;
                set => _status = value;
            }

            public int GetTurn()
            {
                return _currentTurn;
            }
        }
        
        private List<MultipleChoice> _multipleChoice;
        public bool mIsMultipleChoices;
        
        /// <summary>
        /// Leaves the list null when multiple choices are off, which RegisterMultipleChoice reports
        /// as an error.
        /// </summary>
        private void InitializeMultipleChoices()
        {
            if (!mIsMultipleChoices) return;
            _multipleChoice = new List<MultipleChoice>();
        }

        /// <summary>
        /// Scores a timed-out turn: it counts the timeout, delivers 0 for the current turn under
        /// the drag, choose-correct and extra-iSpeak score types, adds that 0 to the running total,
        /// then restores the turn score to 100. Past the last turn it returns without counting a
        /// timeout.
        /// </summary>
        private void HandleAutoTurnScore()
        {
            if (mCurrentTurn >= mTotalTurn)
            {
                return;
            }
            
            Debug.Log("Turn Log: HandleAutoTurnScore turn = " + mCurrentTurn + " " + mTurnScore);
            
            mTurnTimeOut = mTurnTimeOut + 1;
            
            // The 0 set here is what DeliverPoint sends; restoring 100 afterwards also drops any
            // value set by SetMaxScoreOfTurn.
            mTurnScore = 0;
            switch (mScoreType)
            {
                case eGameScoreType.GAME_RULE_CHOOSE_CORRECT_OBJ:
                    case eGameScoreType.GAME_SCORE_DRAG:
                case eGameScoreType.GAME_SCORE_EXTRA_ISPEAK:
                    var turnContent = mListTurnContents[mCurrentTurn];
                    DeliverPoint(mCurrentTurn,turnContent, mTurnScore, Mathf.RoundToInt(timePlay), mGameRuleType.ToString());
                    mTotalRealScore += mTurnScore;
                    break;
                default: //GAME_SCORE_FIND_OBJECT
                    break;
            }

            mTurnScore = 100;
        }

        /// <summary>
        /// A correct answer delivers the current turn score for the three turn-scored types, adds
        /// it to the total and restores 100. A wrong answer lowers the turn's 100 to 80 for
        /// choose-correct or 50 for drag on the first miss; later misses change nothing, since the
        /// check is for exactly 100. Example: a drag turn answered wrong and then right delivers
        /// 50. A score set below 100 by SetMaxScoreOfTurn is not lowered.
        /// </summary>
        private void HandleScore(bool isCorrect)
        {
            if (isCorrect)
            {
                Debug.Log("Handle Score: " + isCorrect + " " + mTurnScore);
                switch (mScoreType)
                {
                    case eGameScoreType.GAME_RULE_CHOOSE_CORRECT_OBJ:
                    case eGameScoreType.GAME_SCORE_DRAG:
                    case eGameScoreType.GAME_SCORE_EXTRA_ISPEAK:
                        var turnContent = mListTurnContents[mCurrentTurn];
                        DeliverPoint(mCurrentTurn,turnContent, mTurnScore, Mathf.RoundToInt(timePlay), mGameRuleType.ToString());
                        Debug.Log("handle score: "+ mCurrentTurn + " " + turnContent + " " + mTurnScore);
                        mTotalRealScore += mTurnScore;
                        break;
                    default: //GAME_SCORE_FIND_OBJECT
                        break;
                }
                mTurnScore = 100;
                return;
            }
            
            switch (mScoreType)
            {
                case eGameScoreType.GAME_RULE_CHOOSE_CORRECT_OBJ:
                    if (mTurnScore == 100)
                        mTurnScore = 80;
                    break;
                case eGameScoreType.GAME_SCORE_DRAG:
                    if (mTurnScore == 100)
                        mTurnScore = 50;
                    break;
                default: //GAME_SCORE_FIND_OBJECT
                    break;
            }
            
            // In one-choose mode a wrong answer ends the turn: 0 is delivered, replacing any
            // reduced score, and the game advances at once.
            if (mOneChoose)
            {
                mTurnScore = 0;
                var turnContent = mListTurnContents[mCurrentTurn];
                DeliverPoint(mCurrentTurn,turnContent, mTurnScore,  Mathf.RoundToInt(timePlay), mGameRuleType.ToString());
                mTotalRealScore += mTurnScore;
                NextRound();
                mTurnScore = 100;
            }
        }
        //Callback to check answear

        public void OnRecievePlayerAnswer(bool isCorrect, Vector3 pos, bool isiSpeak = false)
        {
            // Central answer path for taps, iSpeak results and pairing checks. It ignores answers
            // once Result or Quit is reached, notifies listeners, hides the tutorial and resets
            // the guide, waits for all choices in multiple-choice turns, scores the turn, advances
            // when the rules allow, then checks whether the game is over. The end check uses the
            // turn count for turn-based rules and the correct-answer count for the rest.
            Debug.Log("OnRecievePlayerAnswer isCorrect:" + isCorrect +  " is iSpeak: " + isiSpeak);
            if (mGameState == GameState.State_Result || mGameState == GameState.State_Quit)
                return;

            // For the first 0.35 s of a turn, answers are ignored, except in iSpeak games.
            // mTimePlayCounter is reset to 0 at each new turn, so a tap left over from the
            // previous turn cannot count. The counter grows during play with or without a time
            // limit.
            if (mGameRuleType != eGameRuleType.GAME_RULE_EXTRA_ISPEAK && mTimePlayCounter <= 0.35f)
                return;
            
            // Pairing listeners are used only in pairing games while a first node is held, which
            // is the case whenever CheckNode calls in; every other answer goes to the answer
            // listeners.
            if (mGameRuleType != eGameRuleType.GAME_RULE_PAIRING || currentActionSequence == null)
            {
                foreach (var cb in mListAnswerCallback)
                {
                    if (cb == null) continue;
                    cb.Invoke(isCorrect, pos);
                }
            }
            else
            {
                foreach (var cb in mListPairingCallback)
                {
                    cb?.Invoke(isCorrect);
                }
            }
            // Any answer counts as activity: the tutorial object hides, and the guide timer starts
            // over with the hint hidden.
            if (mTutObj != null)
                mTutObj.SetActive(false);
            
            mGuildingIsShowing = false;
            mGuildingCountTer = 0;
            ConntrolGuilding(false);
            
            // In multiple-choice turns nothing is scored or advanced until every registered choice
            // of the turn has status true, though listeners above still hear each partial answer.
            if (mIsMultipleChoices && !CheckTurnCompleted()) return;

            //Next turn
            var nextRound = new Action(() =>
            {
                if (mBlockInputTime > 0)
                {
                    IsBlockInput = true;
                    Invoke(nameof(ResetBlockInput), mBlockInputTime);
                }

                if (isCorrect) //Increase score
                    ++mCurrentBaseScore;
                
                Debug.Log("Turn Log: NotifyGameTurn when recieve answer: " + mCurrentBaseScore);
                // A wrong answer in one-choose mode has already moved on inside HandleScore.
                if (isCorrect || !mOneChoose)
                    NextRound();
            });
            
            // Scoring runs before the turn advances, because DeliverPoint and mListTurnContents
            // use the turn index that is about to change.
            HandleScore(isCorrect);

            // With IncorrectAnswersAllowed, or for an iSpeak answer, any answer advances;
            // otherwise only a correct one does, and a wrong one keeps the player on the same turn
            // unless one-choose already moved on.
            if (IncorrectAnswersAllowed)
            {
                nextRound();
            }
            else
            {
                if (isiSpeak)
                {
                    nextRound();
                }
                else
                {
                    // Same steps as the nextRound action, run for a correct answer only.
                    if (isCorrect)
                    {
                        if (mBlockInputTime > 0)
                        {
                            IsBlockInput = true;
                            Invoke(nameof(ResetBlockInput), mBlockInputTime);
                        }
            
                        //Increase score
                        ++mCurrentBaseScore;

                        NextRound();
                        Debug.Log("Turn Log: NotifyGameTurn when recieve answer: " + mCurrentBaseScore +" " +mCurrentTurn);
                    }
                }
            }
            
            // Turn-based rules end once the index reaches mTotalTurn. Example: with mTotalTurn 3,
            // the third advancing answer raises mCurrentTurn to 3 and Result is entered. The
            // return keeps the correct-answer check below from applying to them.
            if (mGameRuleType == eGameRuleType.GAME_RULE_CHOOSE_CORRECT_OBJ || mGameRuleType == eGameRuleType.GAME_RULE_EXTRA_ISPEAK
                || mGameRuleType == eGameRuleType.GAME_RULE_PAIRING)
            {
                if (mCurrentTurn >= mTotalTurn)
                {
                    SetState(GameState.State_Result);
                    IsBlockInput = true;
                }

                return;
            }

            // Other rules end on the number of correct answers, whatever the turn index.
            if (mCurrentBaseScore >= mTotalBaseScore)
            {
                SetState(GameState.State_Result);
                IsBlockInput = true;
            }
        }
        
        /// <summary>
        /// Computes the final score when Result is entered. FIND_OBJECT gives the share of correct
        /// answers: 7 of 10 gives 70 by integer division. Drag, choose-correct and extra-iSpeak
        /// average the delivered turn scores: 100, 80 and 0 over 3 turns give 60. Any other type
        /// keeps 100. The timeout rate is a percentage string, so 2 timeouts in 5 turns give 40%.
        /// The integer divisions need mTotalBaseScore or mTotalTurn above 0.
        /// </summary>
        private void CaculateFinalScore()
        {
            // Stops timePlay, so the time delivered here stays fixed from now on.
            isCheckTime = false;
            int finalScore = 100;
            switch (mScoreType)
            {
                case eGameScoreType.GAME_SCORE_FIND_OBJECT:
                    finalScore = mCurrentBaseScore * 100 / mTotalBaseScore;
                    break;
                case eGameScoreType.GAME_SCORE_DRAG:
                    case eGameScoreType.GAME_RULE_CHOOSE_CORRECT_OBJ:
                    case eGameScoreType.GAME_SCORE_EXTRA_ISPEAK:
                    finalScore = mTotalRealScore / mTotalTurn;
                    break;
            }

            string rateTimeOut = ((float)mTurnTimeOut / (float)mTotalTurn * 100f).ToString() + "%";
            Debug.Log("final Score: "+ finalScore);
            DeliverFinalPoint(finalScore, Mathf.RoundToInt(timePlay), mScoreType.ToString(), rateTimeOut);
        }

        /// <summary>
        /// Broadcasts the new turn to every ActionSequence on this object's direct children, not
        /// grandchildren, as mCurrentTurn + 1: after the first advance mCurrentTurn is 1 and
        /// children receive 2. Once that number passes mTotalTurn the method returns early, so the
        /// last advance sends nothing and leaves the timers and guide as they were.
        /// </summary>
        private void NotifyGameTurn()
        {
            var count = this.gameObject.transform.childCount;
            var currentTurn = mCurrentTurn + 1;
            if (currentTurn > mTotalTurn)
                return;

            Debug.Log("Turn Log: NotifyGameTurn turn = " + currentTurn);
            
            for (int i = 0; i < count; i++)
            {
                GameObject childObj = this.gameObject.transform.GetChild(i).gameObject;
                ActionSequence[] comp = childObj.GetComponents<ActionSequence>();
                foreach (ActionSequence sequence in comp)
                {
                    sequence.OnRecieveGameTurn(currentTurn);
                }
            }
            
            // For per-turn timed rules the timer restarts at 0, which also re-arms the 0.35 s
            // answer gate, and the sliders hide until LateUpdate shows them again.
            if (mGameRuleType == eGameRuleType.GAME_RULE_CHOOSE_CORRECT_OBJ || mGameRuleType == eGameRuleType.GAME_RULE_PAIRING)
            {
                mTimePlayCounter = 0;
                mCountdownTimeShowed = false;
                if (mLeftCountdown)
                {
                    mLeftCountdown.gameObject.SetActive(false);
                }
                if (mRightCountdown)
                {
                    mRightCountdown.gameObject.SetActive(false);
                }
            }

            
            // The guide timer restarts for the new turn and any visible hint is hidden.
            mGuildingIsShowing = false;
            mGuildingCountTer = 0;
            ConntrolGuilding(false);
        }

        public GameState GetGameState()
        {
            return mGameState;
        }

        /// <summary>
        /// Reached only through Start; it moves straight on to Idle inside the same SetState call.
        /// </summary>
        private void OnInit()
        {
            SetState(GameState.State_Idle);
        }

        /// <summary>
        /// Enables the LateUpdate timers, which do nothing before Intro, and reports the current
        /// turn through the get-round callback.
        /// </summary>
        private void OnIntroGame()
        {
            mIsStarCounDownTimer = true;
            
            DeliverGetRoundState();
        }

        /// <summary>
        /// Runs after SendEndgame's delays; each registered end-game handler receives the game id,
        /// null entries skipped.
        /// </summary>
        private void OnQuitGame()
        {
            foreach (var cb in mListEndGameCallback)
            {
                if (cb == null)
                    continue;

                cb(mGameId);
            }
        }

        /// <summary>
        /// The final score is computed and delivered at once; the switch to Quit follows after
        /// mEndingPhaseDuration plus 0.1 s.
        /// </summary>
        private void OnResult()
        {
            Debug.Log("OnResult: ");
            CaculateFinalScore();
            StartCoroutine(SendEndgame());
        }

        /// <summary>
        /// With the default 4 s ending phase, the next-round handler fires at 4 s and the state
        /// becomes Quit at 4.1 s. StopAllCoroutines in OnDestroy cancels a pending run.
        /// </summary>
        IEnumerator SendEndgame()
        {
            yield return new WaitForSeconds(mEndingPhaseDuration);
            DeliverNextRoundState();
            yield return new WaitForSeconds(0.1f);
            SetState(GameState.State_Quit);
        }

        /// <summary>
        /// Stores the new state before running its entry action, so nested calls such as OnInit
        /// moving on to Idle see the new value; listeners are notified after the entry action. Idle
        /// has no entry action.
        /// </summary>
        public void SetState(GameState state)
        {
            if (mGameState == state)
                return;

            mGameState = state;
            
            switch (state)
            {
                case GameState.State_Init:
                    OnInit();
                    break;
                case GameState.State_Intro:
                    OnIntroGame();
                    break;
                case GameState.State_GamePlay:
                    OnGamePlayStart();
                    break;
                case GameState.State_Result:
                    OnResult();
                    break;
                case GameState.State_Quit:
                    OnQuitGame();
                    break;
            }

            NotifyGameState(state);
        }

        /// <summary>
        /// Searches the whole scene by tag on each change, not only this object's children. Every
        /// MGame_Char object needs a GameCharacterComponent, since it is called without a null
        /// check; null state callbacks are skipped.
        /// </summary>
        private void NotifyGameState(GameState state)
        {
            var arr = GameObject.FindGameObjectsWithTag("MGame_GP_Object");
            foreach (var childObj in arr)
            {
                var comp = childObj.GetComponents<ActionSequence>();
                foreach (var sequence in comp)
                {
                    sequence.OnRecieveGameState(state);
                }
            }

            var characters = GameObject.FindGameObjectsWithTag("MGame_Char");
            foreach (var childObj in characters)
            {
                var comp = childObj.GetComponent<GameCharacterComponent>();
                comp.OnRecieveGameState(state);
            }

            foreach (var cb in mListGameStateChangeCallback)
            {
                if (cb == null)
                    continue;

                cb(state);
            }
        }

        /// <summary>
        /// Forwards a drag event to every character that has the component, then restarts the guide
        /// timer and hides the hint, so dragging counts as activity.
        /// </summary>
        public void OnRecieveUserDragAction(eDragAction action)
        {
            var characters = GameObject.FindGameObjectsWithTag("MGame_Char");
            foreach (var childObj in characters)
            {
                var comp = childObj.GetComponent<GameCharacterComponent>();
                {
                    if (comp != null)
                        comp.OnUserDragAction(action);
                }
            }
            
            mGuildingIsShowing = false;
            mGuildingCountTer = 0;
            ConntrolGuilding(false);
        }

        /// <summary>
        /// The intro handler fires at once; the Intro state and its broadcasts follow 0.1 s later
        /// through a coroutine.
        /// </summary>
        public void StartIntro()
        {
            DeliverStartIntroState();
            StartCoroutine(WaitToChangeStateIntro());
        }

        private IEnumerator WaitToChangeStateIntro()
        {
            yield return new WaitForSeconds(0.1f);
            SetState(GameState.State_Intro);
        }

        /// <summary>
        /// The LateUpdate timers run only if Intro was entered earlier, because only OnIntroGame
        /// sets their flag.
        /// </summary>
        public void StartPlay()
        {
            SetState(GameState.State_GamePlay);
        }

        public AudioSource mbgMusic;
        public AudioSource mVoicePlayer;

        /// <summary>
        /// Pauses only the two assigned audio sources; the timers in Update and LateUpdate keep
        /// running on Time.deltaTime.
        /// </summary>
        public void OnPauseGame()
        {
            if (mbgMusic)
                mbgMusic.Pause();

            if (mVoicePlayer)
                mVoicePlayer.Pause();
        }

        public void OnResumeGame()
        {
            if (mbgMusic)
                mbgMusic.UnPause();

            if (mVoicePlayer)
                mVoicePlayer.UnPause();
        }

        /// <summary>
        /// Frame-based path for clearing the block: it counts while the flag is set and clears it
        /// once mBlockInputTime has passed. With mBlockInputTime 0, a block set elsewhere, such as
        /// on entering Result, clears on the next frame.
        /// </summary>
        void BlockInputCountdown()
        {
            if (IsBlockInput)
            {
                mBlockCountdown += Time.deltaTime;
                if (mBlockInputTime <= mBlockCountdown)
                {
                    ResetBlockInput();
                    mBlockCountdown = 0;
                }
            }
        }

        /// <summary>
        /// Runs the block countdown and the play clock; the timeout logic lives in LateUpdate.
        /// </summary>
        public void Update()
        {
            BlockInputCountdown();

            // With newTimeoutType, a click before the countdown phase restarts the timer, so the
            // countdown begins only after mStartShowCountdownTime seconds without a click.
            if (Input.GetMouseButtonDown(0) && mTimePlayCounter <= mStartShowCountdownTime && newTimeoutType == true)
            {
                mTimePlayCounter = 0;
            }
            
            if (isCheckTime)
            {
                timePlay += Time.deltaTime;
            }
        }

        public void LateUpdate()
        {
            //Check wheather question should be show
            if (mIsStarCounDownTimer)
            {
                // isCheckTime is turned on only here; after Result it stays off because the state
                // is no longer GamePlay.
                if (mGameState == GameState.State_GamePlay)
                {
                    isCheckTime = true;
                }

                if (mGameState == GameState.State_GamePlay)
                    mGuildingCountTer += Time.deltaTime;
                // After mTimeToShowGuilding seconds of play without activity the guide is flagged
                // as showing; each activity reset sets the counter back to 0 and the flag to
                // false.
                if (mGuildingCountTer >= mTimeToShowGuilding && mGameState == GameState.State_GamePlay &&
                    mGuildingIsShowing == false) //show guilding
                {
                    mGuildingIsShowing = true;
                }

                
                // A limit of 0 or less turns off the timeout and the countdown sliders altogether;
                // the turn timer still counts, for the answer gate of OnRecievePlayerAnswer.
                if (mLimitTime <= 0 && mGameState == GameState.State_GamePlay)
                    mTimePlayCounter += Time.deltaTime;
                // Timed play: the counter climbs to mLimitTime and stops there.
                if (mLimitTime > 0)
                {
                    if (mTimePlayCounter < mLimitTime && mGameState == GameState.State_GamePlay)
                        mTimePlayCounter += Time.deltaTime;
                    //Check for time out
                    if (mTimePlayCounter >= mLimitTime && mGameState == GameState.State_GamePlay) //Time out
                    {
                        // Choose-correct and pairing treat the limit as per turn and move to the
                        // next turn through GetTimeOut; every other rule ends the game on reaching
                        // it and hides the sliders.
                        if (mGameRuleType == eGameRuleType.GAME_RULE_CHOOSE_CORRECT_OBJ || mGameRuleType == eGameRuleType.GAME_RULE_PAIRING)
                        {
                            GetTimeOut();
                        }
                        else
                        {
                            SetState(GameState.State_Result);
                            mTimePlayCounter = 0;
                            mCountdownTimeShowed = false;
                            mLeftCountdown.gameObject.SetActive(false);
                            mRightCountdown.gameObject.SetActive(false);
                        }
                    }

                    //Show questions
                    if (mTimePlayCounter >= mStartShowCountdownTime &&
                        mGameState == GameState.State_GamePlay) //Start show question
                    {

                        // Sliders are set up once per timer run, both spanning the remaining
                        // seconds: limit 15 and start 5 give a 10 s range that starts full.
                        // mCountdownTimeShowed is cleared wherever the timer restarts, so the next
                        // run sets them up again.
                        if (!mCountdownTimeShowed)
                        {
                            mTotalCountdownTime = mLimitTime - mStartShowCountdownTime;
                            mCountdownTimeShowed = true;
                            
                            mRightCountdown.maxValue = mTotalCountdownTime;
                            mRightCountdown.value = mTotalCountdownTime;
                            
                            mLeftCountdown.maxValue = mTotalCountdownTime;
                            mLeftCountdown.value = mTotalCountdownTime;
                            mLeftCountdown.gameObject.SetActive(true);
                            mRightCountdown.gameObject.SetActive(true);
                        }
            
                        UpdateCountdownSlider();

                    }
                }
            }
        }

        /// <summary>
        /// Ends the current turn on timeout: it scores the turn 0, advances, sends DRAG_END to
        /// every character, and enters Result when the new index equals mTotalBaseScore. These
        /// comparisons use mTotalBaseScore, not mTotalTurn. Example: mTotalBaseScore 3 and a
        /// timeout on index 2 give index 3 and Result. The timer reset here also covers the last
        /// turn, where NotifyGameTurn returns before resetting it.
        /// </summary>
        public void GetTimeOut()
        {
            if (mCurrentTurn <= mTotalBaseScore)
            {
                HandleAutoTurnScore();
                Debug.Log("Turn Log: NotifyGameTurn when timeout");
                NextRound();
                var childObjs = GameObject.FindGameObjectsWithTag("MGame_Char");
                foreach (var childObj in childObjs)
                {
                    childObj.GetComponent<GameCharacterComponent>().OnUserDragAction(eDragAction.DRAG_END);
                }
                
                if (mCurrentTurn == mTotalBaseScore)
                {
                    SetState(GameState.State_Result);
                }
                mTimePlayCounter = 0;
                mCountdownTimeShowed = false;
                mLeftCountdown.gameObject.SetActive(false);
                mRightCountdown.gameObject.SetActive(false);
            }
            else
            {
                SetState(GameState.State_Result);
            }
        }

        /// <summary>
        /// Advances without scoring anything, for outside code that moves the game on by itself.
        /// </summary>
        public void ForceNotifyGameTurn()
        {
            NextRound();
        }

        /// <summary>
        /// The order matters: the get-round handler and the children both see the raised index;
        /// from 0, the handler gets 1 and the children get 2.
        /// </summary>
        void NextRound()
        {
            mCurrentTurn++;
            DeliverGetRoundState();
            NotifyGameTurn();
        }

        /// <summary>
        /// Paired countdown sliders kept at the same value; LateUpdate sets their range and
        /// UpdateCountdownSlider lowers it.
        /// </summary>
        public Slider mLeftCountdown;
        public Slider mRightCountdown;
        private float mTotalCountdownTime;

        /// <summary>
        /// Lowers both sliders by the frame time, clamped to 0..mTotalCountdownTime, and sets their
        /// scale to zero each frame; either rule branch does this.
        /// </summary>
        void UpdateCountdownSlider()
        {
            if (mGameRuleType == eGameRuleType.GAME_RULE_CHOOSE_CORRECT_OBJ || mGameRuleType == eGameRuleType.GAME_RULE_PAIRING)
            {
                var total = mLeftCountdown.value;
                total = total -Time.deltaTime;
                if(total < 0) total = 0;
                if(total > mTotalCountdownTime) total = mTotalCountdownTime;
                mLeftCountdown.value = total;
                mRightCountdown.value = total;
                mLeftCountdown.transform.localScale = Vector3.zero;
                mRightCountdown.transform.localScale = Vector3.zero;
            }
            else
            {
                var total = mLeftCountdown.value;
                total = total -Time.deltaTime;
                if(total < 0) total = 0;
                if(total > mTotalCountdownTime) total = mTotalCountdownTime;
                mLeftCountdown.value = total;
                mRightCountdown.value = total;
                mLeftCountdown.transform.localScale = Vector3.zero;
                mRightCountdown.transform.localScale = Vector3.zero;
            }
        }

        //For notify UI
        public void OnUserDoAction()
        {
            // Drag games are left out here; they hide the tutorial once, through
            // DisableTutorialHandGameDrag.
            if (mScoreType != eGameScoreType.GAME_SCORE_DRAG)
            {
                if (mTutObj != null)
                    mTutObj.SetActive(false);

                mGuildingIsShowing = false;
                mGuildingCountTer = 0;
                ConntrolGuilding(false);
            }
        }

        /// <summary>
        /// First node of a pending pair; null while no node is selected.
        /// </summary>
        private ActionSequence currentActionSequence;

        /// <summary>
        /// Pairing input: the first node is held, a repeat tap on the same node is ignored, and a
        /// second node is judged by comparing its mPairTag with the held one. After judging, the
        /// selection and the pairing listeners are cleared, even when OnRecievePlayerAnswer dropped
        /// the answer because of the 0.35 s gate or the game state.
        /// </summary>
        public void CheckNode(ActionSequence actionSq)
        {
            mGuildingIsShowing = false;
            mGuildingCountTer = 0;
            ConntrolGuilding(false);
            
            if (currentActionSequence == null)
            {
               currentActionSequence = actionSq;
               return;
            }

            if (currentActionSequence == actionSq)
            {
                return;
            }
            
            if (!currentActionSequence.mPairTag.Equals(actionSq.mPairTag))
            {
                OnRecievePlayerAnswer(false, Vector3.zero);
            }
            else
            {
                OnRecievePlayerAnswer(true, Vector3.zero);
            }

            ResetPairingNodes();
        }

        /// <summary>
        /// Clearing the listener list means each pairing callback lasts for one pair only.
        /// </summary>
        void ResetPairingNodes()
        {
            currentActionSequence = null;
            mListPairingCallback.Clear();
        }

        /// <summary>
        /// Overrides the current turn's score until the next delivery resets it to 100; a value
        /// other than 100 is not lowered by a wrong answer.
        /// </summary>
        public void SetMaxScoreOfTurn(int maxScore)
        {
            mTurnScore = maxScore;
        }

        /// <summary>
        /// True once the sliders are set up for the current timer run; cleared on each restart.
        /// </summary>
        private bool mCountdownTimeShowed;
        /// <summary>
        /// Set once by DisableTutorialHandGameDrag and never cleared, so the drag tutorial is
        /// hidden this way only the first time.
        /// </summary>
        private bool mIsTutorialDone;

        public void DisableTutorialHandGameDrag()
        {
            if (mIsTutorialDone == false && mScoreType == eGameScoreType.GAME_SCORE_DRAG)
            {
                if (mTutObj != null)
                    mTutObj.SetActive(false);

                mIsTutorialDone = true;
                mGuildingIsShowing = false;
                mGuildingCountTer = 0;
                ConntrolGuilding(false);
            }
        }

        /// <summary>
        /// Places the hint hand on a random pairing node among the MGame_Char objects that are
        /// active and whose RectTransform y Euler angle is exactly 0, offset 0.8 units along +x and
        /// -y. With no such node it hides the hint and restarts the guide timer.
        /// </summary>
        private void ControlGuildingGamePairing()
        {
            List<GameObject> listNodes = new List<GameObject>();
            var childObjs = GameObject.FindGameObjectsWithTag("MGame_Char");
            foreach (var childObj in childObjs)
            {
                var actions = childObj.GetComponents<ActionSequence>();
                foreach (var action in actions)
                {
                    if(action.IsHasPairingComponent() && action.gameObject.activeSelf && action.GetComponent<RectTransform>() != null
                       && action.GetComponent<RectTransform>().localEulerAngles.y == 0f)
                        listNodes.Add(action.gameObject);
                }
            }

            if (listNodes.Count > 0)
            {
                var newPos = listNodes[Random.Range(0, listNodes.Count)].transform.position;
                newPos.y -= 0.8f;
                newPos.x += 0.8f;

                mNewGuildingObj.transform.position = newPos;
                mNewGuildingObj.SetActive(true);
            }
            else
            {
                mGuildingIsShowing = false;
                mGuildingCountTer = 0;
                ConntrolGuilding(false);
            }
        }

        /// <summary>
        /// Shows or hides the hint hand and does nothing without mNewGuildingObj. Showing first
        /// picks a target: for multiple drag, the first active correct object of a DragInteraction
        /// whose Image is active or absent; for other rules, the first active ActionSequence with a
        /// correct action not yet finished. The rule then decides whether the hand sits near the
        /// target, for tap rules, or loops a pulse, move and pulse path to a drag target;
        /// OTHER_DRAG does nothing.
        /// </summary>
        private void ConntrolGuilding(bool isShow)
        {
            if (mNewGuildingObj != null) //Control guilding
            {
                if (isShow)
                {
                    if (mGuildingRule == eGuildingRuleType.GULDING_PAIRING_TAG)
                    {
                        ControlGuildingGamePairing();
                        return;
                    }
                               
                    GameObject completeObj = null;
                                //check all object
                    var arr = GameObject.FindGameObjectsWithTag("MGame_GP_Object");
                    GameObject dragObj = null;
                    if (mGuildingRule == eGuildingRuleType.GULDING_MULTIPLEDRAG)
                    {
                        foreach (var obj in arr)
                        {
                            var info = obj.GetComponent<DragInteraction>();
                            if (info != null)
                            {
                                // completeObj becomes the correct object and dragObj the
                                // DragInteraction's own object; the hand later moves from the
                                // first toward the second.
                                foreach (GameObject actionObj in info.CorrectObjects)
                                {
                                    if (actionObj.activeSelf)
                                    {
                                        if (actionObj.GetComponent<Image>() != null) //for correct
                                        {
                                            if (actionObj.GetComponent<Image>().IsActive()) //is corect
                                            {
                                                completeObj = actionObj;
                                                dragObj = info.gameObject;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            completeObj = actionObj;
                                            dragObj = info.gameObject;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (completeObj != null) break;
                        }
                    }
                    else
                    {
                        foreach (var obj in arr)
                        {
                            var action = obj.GetComponents<ActionSequence>();
                            foreach (ActionSequence actionObj in action)
                            {
                                if (actionObj.IsContainCorrectAction() && !actionObj.IsFinished() && actionObj.gameObject.activeSelf)
                                {
                                    completeObj = actionObj.gameObject;
                                    break;
                                }
                            }
                            if (completeObj != null) break;
                        }
                    }

                    // With no candidate found, the hint is left as it was.
                    if (completeObj != null)
                    {
                        switch (mGuildingRule)
                        {
                            case eGuildingRuleType.GULDING_OTHER_DRAG:
                                break;
                            case eGuildingRuleType.GULDING_PAIRING_TAG:
                                break;
                            case eGuildingRuleType.GULDING_TRUEFAIL_TAP:
                            case eGuildingRuleType.GULDING_OTHER_TAP:
                            {
                                // Hand offset: 0.8 world units along +x and -y from the target's
                                // position.
                                var newPos = completeObj.transform.position;
                                newPos.y -= 0.8f;
                                newPos.x += 0.8f;

                                mNewGuildingObj.transform.position = newPos;
                                mNewGuildingObj.SetActive(true);
                                break;
                            }
                            case eGuildingRuleType.GULDING_TRUEFAIL_DRAG:
                            {
                                GameObject dragTarget = null;
                                foreach (ActionSequence actionObj in completeObj.GetComponents<ActionSequence>())
                                {
                                    if (actionObj.GetDragTarget() != null)
                                    {
                                        dragTarget = actionObj.GetDragTarget();
                                        break;
                                    }
                                }

                                if (dragTarget != null)
                                {
                                    var newPos = completeObj.transform.position;
                                    newPos.y -= 0.8f;
                                    newPos.x += 0.8f;
                                    mNewGuildingObj.transform.position = newPos;
                                    mNewGuildingObj.SetActive(true);

                                    // End point: when the target's pivot sits on its left or
                                    // bottom edge, half its world width or height is added so the
                                    // hand heads for the centre; corners 0, 1 and 2 are
                                    // bottom-left, top-left and top-right. Example: pivot (0, 0),
                                    // width 2 and x 1 give x 2, and the 0.5 offset then gives 2.5.
                                    var endPos = dragTarget.transform.position;
                                    //Corner pos
                                    Vector3[] corners = new Vector3[4];
                                    dragTarget.GetComponent<RectTransform>().GetWorldCorners(corners);
                                    if (dragTarget.GetComponent<RectTransform>().pivot.x == 0)
                                    {
                                        endPos.x += Mathf.Abs((corners[0] - corners[2]).x) / 2;
                                    }

                                    if (dragTarget.GetComponent<RectTransform>().pivot.y == 0)
                                    {
                                        endPos.y += Mathf.Abs((corners[0] - corners[1]).y) / 2;
                                    }

                                    endPos.y -= 0.5f;
                                    endPos.x += 0.5f;

                                    // Only a playing sequence is killed before a new one replaces
                                    // it; the scale goes back to 1 in case the old one stopped
                                    // mid-pulse.
                                    if (mGuildingSequence != null && mGuildingSequence.IsPlaying())
                                    {
                                        mGuildingSequence.Kill();
                                    }

                                    mNewGuildingObj.GetComponent<RectTransform>().localScale = Vector3.one;
                                    mGuildingSequence = DOTween.Sequence();

                                    // Move time is 0.14 s per world unit, so 5 units take 0.7 s.
                                    // One cycle is four 0.39 s pulses to 0.8 scale (1.56 s), the
                                    // move, and four 0.30 s pulses (1.2 s); it then restarts from
                                    // the starting position without end.
                                    var t = Vector3.Distance(endPos, newPos) * 0.14f;
                                    mGuildingSequence.Append(mNewGuildingObj.GetComponent<RectTransform>()
                                        .DOScale(Vector3.one * 0.8f, 0.39f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear)).Append(mNewGuildingObj.transform.DOMove(endPos, t).SetEase(Ease.Linear))
                                        .Append(mNewGuildingObj.GetComponent<RectTransform>().DOScale(Vector3.one * 0.8f, 0.30f).SetLoops(4, LoopType.Yoyo).SetEase((Ease.Linear))).SetLoops(-1, LoopType.Restart);
                                }

                                break;
                            }
                            case eGuildingRuleType.GULDING_MULTIPLEDRAG:
                            {
                                // Here the target is the DragInteraction's object found during the
                                // search, not one read from an ActionSequence.
                                var dragTarget = dragObj;
                                if (dragTarget != null)
                                {
                                    var newPos = completeObj.transform.position;
                                    newPos.y -= 0.8f;
                                    newPos.x += 0.8f;
                                    mNewGuildingObj.transform.position = newPos;
                                    mNewGuildingObj.SetActive(true);

                                    var endPos = dragTarget.transform.position;
                                    //Corner pos
                                    Vector3[] corners = new Vector3[4];
                                    dragTarget.GetComponent<RectTransform>().GetWorldCorners(corners);
                                    if (dragTarget.GetComponent<RectTransform>().pivot.x == 0)
                                    {
                                        endPos.x += Mathf.Abs((corners[0] - corners[2]).x) / 2;
                                    }

                                    if (dragTarget.GetComponent<RectTransform>().pivot.y == 0)
                                    {
                                        endPos.y += Mathf.Abs((corners[0] - corners[1]).y) / 2;
                                    }

                                    endPos.y -= 0.5f;
                                    endPos.x += 0.5f;

                                    if (mGuildingSequence != null && mGuildingSequence.IsPlaying())
                                    {
                                        mGuildingSequence.Kill();
                                    }

                                    mNewGuildingObj.GetComponent<RectTransform>().localScale = Vector3.one;
                                    mGuildingSequence = DOTween.Sequence();

                                    var t = Vector3.Distance(endPos, newPos) * 0.14f;
                                    mGuildingSequence.Append(mNewGuildingObj.GetComponent<RectTransform>()
                                        .DOScale(Vector3.one * 0.8f, 0.39f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear))
                                        .Append(mNewGuildingObj.transform.DOMove(endPos, t).SetEase(Ease.Linear))
                                        .Append(mNewGuildingObj.GetComponent<RectTransform>().DOScale(Vector3.one * 0.8f, 0.30f).SetLoops(4, LoopType.Yoyo).SetEase((Ease.Linear)))
                                        .SetLoops(-1, LoopType.Restart);
                                }

                                break;
                            }
                            case eGuildingRuleType.GUIDING_DRAG_DRAWING:
                            {
                                
                                // Same path as the drag case, with the target taken from the first
                                // ActionSequence that returns a drawing drag target.
                                GameObject dragTarget = null;
                                foreach (ActionSequence actionObj in completeObj.GetComponents<ActionSequence>())
                                {
                                    var drawingDrag = actionObj.GetDrawingDragTarget();
                                    if (drawingDrag != null)
                                    {
                                        dragTarget = drawingDrag;
                                        break;
                                    }
                                }

                                if (dragTarget != null)
                                {
                                    var newPos = completeObj.transform.position;
                                    newPos.y -= 0.8f;
                                    newPos.x += 0.8f;
                                    mNewGuildingObj.transform.position = newPos;
                                    mNewGuildingObj.SetActive(true);

                                    var endPos = dragTarget.transform.position;
                                    //Corner pos
                                    Vector3[] corners = new Vector3[4];
                                    dragTarget.GetComponent<RectTransform>().GetWorldCorners(corners);
                                    if (dragTarget.GetComponent<RectTransform>().pivot.x == 0)
                                    {
                                        endPos.x += Mathf.Abs((corners[0] - corners[2]).x) / 2;
                                    }

                                    if (dragTarget.GetComponent<RectTransform>().pivot.y == 0)
                                    {
                                        endPos.y += Mathf.Abs((corners[0] - corners[1]).y) / 2;
                                    }

                                    endPos.y -= 0.5f;
                                    endPos.x += 0.5f;

                                    if (mGuildingSequence != null && mGuildingSequence.IsPlaying())
                                    {
                                        mGuildingSequence.Kill();
                                    }

                                    mNewGuildingObj.GetComponent<RectTransform>().localScale = Vector3.one;
                                    mGuildingSequence = DOTween.Sequence();

                                    var t = Vector3.Distance(endPos, newPos) * 0.14f;
                                    mGuildingSequence.Append(mNewGuildingObj.GetComponent<RectTransform>()
                                            .DOScale(Vector3.one * 0.8f, 0.39f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear))
                                        .Append(mNewGuildingObj.transform.DOMove(endPos, t).SetEase(Ease.Linear))
                                        .Append(mNewGuildingObj.GetComponent<RectTransform>()
                                            .DOScale(Vector3.one * 0.8f, 0.30f).SetLoops(4, LoopType.Yoyo).SetEase((Ease.Linear))).SetLoops(-1, LoopType.Restart);
                                }
                                
                                break;
                            }
                        }
                    }
                }
                else
                {
                    mNewGuildingObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Cancels pending SendEndgame and intro-delay coroutines, so no state change follows
        /// destruction.
        /// </summary>
        public void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Clears only the single-slot handlers; list-based handlers stay registered, so after
        /// re-enabling, the intro, next-round and get-round handlers must be registered again.
        /// </summary>
        private void OnDisable()
        {
            mIntroStateCallback = null;
            mNextRoundCallback = null;
            mGetRoundCallback = null;
        }
    }
}
