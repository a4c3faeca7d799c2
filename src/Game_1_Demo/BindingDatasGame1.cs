/*
 * Runs a multiple-choice game: Awake looks up the game's Data by gameID, and Start groups
 * characters by answer id and starts Binding1, which sets up each round's option images,
 * characters, extra items and audio. Option buttons lead to CheckCondition, which scores the pick
 * and then either starts Binding1 again for the next round or re-enables the options not yet
 * tried. Round state lives in shared fields such as nextRoundIndex, idQuesAns, btnClick,
 * roundPoint and checkCoolDown; Binding1 sets them before enabling the buttons, and the click
 * handlers and timer read them afterwards. Each round's result and the final average score are
 * written into APIRequest.instance.upPoint, and after the last round ExitGame hands control to the
 * parent StatusManagerWhilePlayingGame. Sprites, clips and videos come from GameDataPool, under
 * keys built from the game id and the round's answer id.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Video;
using TigerForge;
using FirstGearGames.SmoothCameraShaker;
using TMPro;
using UnityEngine.Rendering;
using DG.Tweening.Core;
using Random = System.Random;

namespace Game_1_Demo
{
    public class BindingDatasGame1 : MonoBehaviour
    {
        /// <summary>
        /// Key into APIRequest.instance.dicData and GameDataPool.resources, and the id passed to
        /// every callback; Awake reads it, so it must hold its value before Awake runs.
        /// </summary>
        [HideInInspector] public int gameID;

        /// <summary>
        /// Found on this object or a parent; it supplies the character prefabs and receives
        /// NextStep when the game ends.
        /// </summary>
        StatusManagerWhilePlayingGame gameManager;

        /// <summary>
        /// Taken from dicData in Awake; indexing the dictionary throws KeyNotFoundException if
        /// gameID has no entry.
        /// </summary>
        Data data;

        // question prefab
        public Game1Form form;

        // The list of characters used to instantiate prefabs.
        private List<GameObject> characters;
        /// <summary>
        /// Text of the first option with non-empty text in the round being played; stored with that
        /// round's score on the next Binding1 pass.
        /// </summary>
        private string content = "";

        // List of characters used for game binding.(Round->list of char in the round)
        private Dictionary<int, List<Character>> listNameChars;

        /// <summary>
        /// Items spawned by AddSelectionItem stay in this list across rounds; older ones are
        /// hidden, not destroyed, when a new round is set up.
        /// </summary>
        private List<GameObject> selection;

        /// <summary>
        /// Number of picks made in the current round, wrong ones included; Binding1 resets it to 0
        /// and CheckCondition derives the score from it.
        /// </summary>
        private int btnClick;
        /// <summary>
        /// Score of the round being played; it stays 0 until a correct pick sets it, and the next
        /// Binding1 pass stores it.
        /// </summary>
        private float roundPoint;
        /// <summary>
        /// EnableCoolDown sets this on a correct pick to end the running TimerCoroutine; it is
        /// cleared at the top of each Binding1 pass.
        /// </summary>
        private bool checkCoolDown;
        /// <summary>
        /// Set on every pick; a running WaitForShowHelp sees it and ends with a false result.
        /// </summary>
        private bool checkTimeToHelp;
        private int nextRoundIndex;
        /// <summary>
        /// Answer id of the round being played, used as the key for character lists, sprites
        /// ("step" and "select" plus the id) and audio.
        /// </summary>
        private int idQuesAns;
        /// <summary>
        /// Option count of the current round; a correct pick reached only after this many picks
        /// scores 0.
        /// </summary>
        private int countAns;

        private void Awake()
        {
            gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();

            // Get the corresponding game data.
            data = APIRequest.instance.dicData[gameID.ToString()];
        }

        private void Start()
        {
            // Fires only if RegisterIntroStateCallback was called before Start runs; the callback
            // gets gameID.
            DeliverStartIntroState();
            // Runs alongside the round setup and turns on the option Animators one after another.
            StartCoroutine(DelayTime());

            // The background is set once for the whole game, not per round.
            SetSpriteBGDirect();


            // These are created before GetAllCharacterInfo and Binding1, which both write into
            // them.
            characters = new List<GameObject>();
            listNameChars = new Dictionary<int, List<Character>>();
            selection = new List<GameObject>();

            // fetch all character info
            GetAllCharacterInfo();

            // Binding1 runs at once up to its first yield on the question clip, so the first
            // round's images, characters and items are in place by the end of Start.
            StartCoroutine(Binding1());

            // No score can be added before a pick is made, so clearing the total here still comes
            // before every round's score.
            ResultQA.point = 0;
        }

        private void OnDisable()
        {
            // Unregister the callback when the object is disabled
            mIntroStateCallback = null;
            // Once the object is enabled again, nothing is delivered until the callbacks are
            // registered again.
            mNextRoundCallback = null;
            mGetRoundCallback = null;
        }

        /// <summary>
        /// Staggers the option animations by enabling each form.image Animator 0.5 s after the
        /// previous one; for example, four images start at 0, 0.5, 1.0 and 1.5 s.
        /// </summary>
        IEnumerator DelayTime()
        {
            for (int i = 0; i < form.image.Count; i++)
            {
                form.image[i].GetComponent<Animator>().enabled = true;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Drives one round per call. nextRoundIndex is the index of the next round to set up and is
        /// incremented once the round is ready, so while a round is being played the current answer
        /// is data.answers[nextRoundIndex - 1].
        /// </summary>
        public IEnumerator Binding1()
        {
            List<Answer> answers = data.answers;

            // When nextRoundIndex > 0 the call comes after a round was finished, so that round's content and
            // score are stored under its answer id before the next one is prepared. The entry is
            // overwritten if the id is already present, so replaying a round does not add a
            // duplicate key.
            if (nextRoundIndex > 0)
            {
                // If gameID has no step entry, nothing is stored for the round, but the next-round
                // callback still fires.
                if (APIRequest.instance.upPoint.steps.ContainsKey(gameID.ToString()))
                {
                    if (APIRequest.instance.upPoint.steps[gameID.ToString()].result.ContainsKey(data.answers[nextRoundIndex - 1].id.ToString()))
                    {
                        APIRequest.instance.upPoint.steps[gameID.ToString()].result[data.answers[nextRoundIndex - 1].id.ToString()] = CreateInfoPerRound(content, roundPoint);
                    }
                    else
                    {
                        APIRequest.instance.upPoint.steps[gameID.ToString()].result.Add(data.answers[nextRoundIndex - 1].id.ToString(), CreateInfoPerRound(content, roundPoint));
                    }
                }

                // nextRoundIndex now equals the number of rounds completed, and that count is what the
                // callback receives.
                DeliverNextRoundState();
            }

            // The previous timer has already stopped by this point: EnableCoolDown set the flag at
            // least 0.5 s earlier, and TimerCoroutine checks it every frame.
            checkCoolDown = false;
            // If there are more round to play.
            if (nextRoundIndex < answers.Count)
            {
                // Delivered before nextRoundIndex++, so the callback receives the 0-based index of
                // the round being set up, for example 0 for the first round.
                DeliverGetRoundState();
                idQuesAns = answers[nextRoundIndex].id.Value;
                countAns = answers[nextRoundIndex].resource.Count;
                content = GetContentPerRound(answers[nextRoundIndex].resource);
                // Shows this round's characters and hides all others; characters are grouped by
                // answer id, not by round position.
                SetCharactersInRound(idQuesAns);

                // Only counts of 2, 3 and 4 call form.Initialize; for any other count no handlers
                // are passed for the round.
                switch (answers[nextRoundIndex].resource.Count)
                {
                    case 2:
                        form.Initialize(OnClicked_0, OnClicked_1, null, null);
                        break;
                    case 3:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, null);
                        break;
                    case 4:
                        form.Initialize(OnClicked_0, OnClicked_1, OnClicked_2, OnClicked_3);
                        break;
                }

                for (int i = 0; i < answers[nextRoundIndex].resource.Count; i++)
                {
                    Image img = form.image[i];
                    // The sprite comes from the "step" list of the answer id, matched by a
                    // resource name equal to the option position; for example, option 2 of answer
                    // 7 uses entry "2" of "step7". It is null when no entry matches.
                    img.sprite = SetSpriteQuestionDirect(idQuesAns, i);
                    img.type = Image.Type.Simple;
                    img.SetNativeSize();
                    // Only the first stored position of each option is used.
                    img.rectTransform.localPosition = answers[nextRoundIndex].resource[i].localPos[0];
                    // Child 0 is the marker that CheckCondition shows on the correct pick; hiding
                    // it here keeps the previous round's marker from carrying over.
                    img.transform.GetChild(0).gameObject.SetActive(false);
                    // Turned back on because a wrong pick in the previous round switched it off,
                    // and CheckCondition treats an enabled Animator as an option still in play.
                    img.GetComponent<Animator>().enabled = true;
                }

                AddSelectionItem(idQuesAns);

                // The layer order is set once from the first round's indices and kept for all
                // later rounds.
                if (nextRoundIndex == 0)
                {
                    SortBySiblingIndex(idQuesAns);
                }


                // Runs before nextRoundIndex++, so nextRoundIndex + 1 is the 1-based round number; for example the
                // second of five rounds shows "2/5".
                ShowQuestNum();

                // The round's buttons are enabled only after this returns, so no pick can be made
                // while the question clip plays.
                yield return StartCoroutine(PlayQuestionClip(idQuesAns));

                // Index of the first option whose value is true, or 0 when no option is marked.
                ResultQA.res = GetTrueAnswer(answers[nextRoundIndex].resource);

                // The bar stays hidden until TimerCoroutine runs out and ShowProgress shows it.
                form.fillbar.progress.SetActive(false);

                btnClick = 0;
                // Only the first resource.Count buttons are enabled; any further buttons keep
                // their earlier state.
                for (int i = 0; i < answers[nextRoundIndex].resource.Count; i++)
                {
                    form.btn[i].enabled = true;
                }

                nextRoundIndex++;

                roundPoint = 0;
                // The timer is started only after nextRoundIndex++, so the handlers read the current round
                // as nextRoundIndex - 1.
                StartCoroutine(TimerCoroutine(ShowProgress));
            }
            // If there is no more round left to play.
            else
            {
                if (APIRequest.instance.upPoint.steps.ContainsKey(gameID.ToString()))
                {
                    // The final score is the mean of the round scores; for example, rounds scored
                    // 100, 50 and 0 over three answers give 150 / 3 = 50.
                    APIRequest.instance.upPoint.steps[gameID.ToString()].point = ResultQA.point / answers.Count;
                }
                // Short pause after the last round before handing over to the game manager.
                yield return StartCoroutine(WaitTime(0.5f));
                ExitGame();
            }
        }

        private int GetTrueAnswer(List<Node> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].value)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each handler disables its own button before the check starts, so a second click on it
        /// cannot start another check.
        /// </summary>
        void OnClicked_0()
        {
            form.btn[0].enabled = false;
            StartCoroutine(CheckCondition(0));
        }

        void OnClicked_1()
        {
            form.btn[1].enabled = false;
            StartCoroutine(CheckCondition(1));
        }

        void OnClicked_2()
        {
            form.btn[2].enabled = false;
            StartCoroutine(CheckCondition(2));
        }

        void OnClicked_3()
        {
            form.btn[3].enabled = false;
            StartCoroutine(CheckCondition(3));
        }

        /// <summary>
        /// result is the index of the clicked option, compared with ResultQA.res as set by Binding1
        /// for the round.
        /// </summary>
        IEnumerator CheckCondition(int result)
        {
            checkTimeToHelp = true;

            // Counted before the comparison, so a correct first pick gives btnClick == 1.
            btnClick++;
            if (ResultQA.res == result)
            {
                // Disable all buttons interactable.
                for (int i = 0; i < data.answers[nextRoundIndex - 1].resource.Count; i++)
                {
                    form.btn[i].enabled = false;
                }

                // Freeze time.
                EnableCoolDown();

                // Stop the process bar.
                form.fillbar.SetValueRun(true);
                form.fillbar.progress.SetActive(false);

                // Show the correct answer.
                form.image[result].transform.GetChild(0).gameObject.SetActive(true);
                SoundManager.instance.PlayFxSound("right");

                // Scored by number of picks: a first pick gives 100, a pick count equal to the
                // option count gives 0, and any count in between gives 100 / btnClick with integer
                // division. For example, the 3rd pick of 4 gives 33, and with two options a
                // correct second pick gives 0.
                if (btnClick == 1)
                {
                    roundPoint = 100;
                }
                else if (btnClick == countAns)
                {
                    roundPoint = 0;
                }
                else
                {
                    roundPoint = 100 / btnClick;
                }
                // Running total over rounds; the last Binding1 pass divides it by the number of
                // answers.
                ResultQA.point += roundPoint;
                

                yield return new WaitForSeconds(0.5f);

                // The characters' "true" animations start at once and are not awaited, so they
                // play alongside the answer clip.
                SetAllTrueAnim(idQuesAns);

                // The answer clip comes from the "step" list of the answer id, named by the picked
                // index; without that clip the wait is a fixed 2 s.
                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result, () => { }));


                // The next round starts as a new coroutine and this one ends right after;
                // nextRoundIndex already points past the finished round, so Binding1 stores it
                // first.
                StartCoroutine(Binding1());
            }
            // Incorrect answer.
            else
            {
                // Binding1 turns this Animator back on when it sets up the next round.
                form.image[result].GetComponent<Animator>().enabled = false;

                // Disables every option while the feedback plays, so no pick comes in meanwhile.
                for (int i = 0; i < data.answers[nextRoundIndex - 1].resource.Count; i++)
                {
                    form.btn[i].enabled = false;
                }

                SoundManager.instance.PlayFxSound("wrong");

                yield return new WaitForSeconds(0.5f);

                // Plays each character's "false" animation at once, without waiting for it.
                SetAllFalseAnim(idQuesAns);

                // The options still in play are enabled again only after the feedback clip has
                // played, so no pick can be made while it is running.
                yield return StartCoroutine(PlayAnswerClip(idQuesAns, result, () =>
                {
                    // nextRoundIndex is unchanged when this runs, because a new round starts only
                    // after a correct pick.
                    for (int i = 0; i < data.answers[nextRoundIndex - 1].resource.Count; i++)
                    {
                        // Avoid clicking the wrong buttons: each wrong pick has its Animator stopped.
                        if (form.image[i].GetComponent<Animator>().enabled)
                        {
                            form.btn[i].enabled = true;
                        }
                    }
                }));
            }
        }

        #region Set direct sprite

        /// <summary>
        /// Uses the first sprite of the "bg" list; nothing changes when data.image is empty or the
        /// pool has no "bg" entry.
        /// </summary>
        private void SetSpriteBGDirect()
        {
            // bgImg
            // Show the bg associated with the answer.
            if (!string.IsNullOrEmpty(data.image))
            {
                Image bgImg = form.bg.GetComponent<Image>();
                if (GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("bg", out var spList))
                {
                    bgImg.sprite = spList[0].sprite;
                }
            }

            // bg Video
            if (!string.IsNullOrEmpty(data.video) && GameDataPool.resources[gameID.ToString()].allVideo.TryGetValue("videoBg", out var videoList))
            {
                // Plays only when data.video is set and the pool has a "videoBg" entry; the first
                // entry's URL is played on child 0 of videoRoot.
                var targetVideoPlayer = form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>();
                targetVideoPlayer.url = videoList[0].url_Video;
                form.videoRoot.SetActive(true);
                targetVideoPlayer.Play();
            }
        }

        private Sprite SetSpriteQuestionDirect(int step, int pos)
        {
            // A negative step skips the lookup and returns null; otherwise the first entry whose
            // name equals the position is returned.
            if (step >= 0 && GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("step" + step.ToString(), out var sptList))
            {
                for (int i = 0; i < sptList.Count; i++)
                {
                    if (sptList[i].resourceName.Equals(pos.ToString()))
                    {
                        return sptList[i].sprite;
                    }
                }
            }

            return null;
        }

        #endregion

        private void ShowQuestNum()
        {
            string quesNum = (nextRoundIndex + 1).ToString() + "/" + data.answers.Count.ToString();
            form.questsCount.text = quesNum;
        }

        public void ExitGame()
        {
            // When data.video is set, the background player is stopped and its render texture
            // released before NextStep(gameID) moves the manager on.
            if (!string.IsNullOrEmpty(data.video))
            {
                form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().Stop();
                form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture.DiscardContents();
                form.videoRoot.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture.Release();
            }

            gameManager.NextStep(gameID);
        }

        /// <summary>
        /// Makes the given texture the active render target, clears its colour and depth to
        /// transparent, then restores the earlier active target so other rendering keeps its
        /// target.
        /// </summary>
        public void ClearOutRenderTexture(RenderTexture renderTexture)
        {
            RenderTexture rt = RenderTexture.active;
            RenderTexture.active = renderTexture;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = rt;
        }

        #region Play Audio Clip (Direct)

        /// <summary>
        /// Called with the round's answer id, so question audio is the "audio" entry whose name
        /// equals that id; null when none matches.
        /// </summary>
        private AudioClip SetQuestionAudioClip(int pos)
        {
            if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("audio", out var audList))
            {
                for (int i = 0; i < audList.Count; i++)
                {
                    if (audList[i].resourceName.Equals(pos.ToString()))
                    {
                        return audList[i].audio;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Waits 0.2 s, plays the clip, then waits its length so the caller resumes when it ends;
        /// with no clip the coroutine returns at once.
        /// </summary>
        IEnumerator PlayQuestionClip(int pos)
        {
            AudioClip clip = SetQuestionAudioClip(pos);
            if (clip)
            {
                yield return new WaitForSeconds(0.2f);
                PlayAudioClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
        }

        private AudioClip SetAnswerAudioClip(int step, int name)
        {
            if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("step" + step.ToString(), out var audList))
            {
                for (int i = 0; i < audList.Count; i++)
                {
                    if (audList[i].resourceName.Equals(name.ToString()))
                    {
                        return audList[i].audio;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// action runs after either wait, so callers get it whether or not an answer clip exists.
        /// </summary>
        IEnumerator PlayAnswerClip(int step, int name, Action action)
        {
            AudioClip clip = SetAnswerAudioClip(step, name);
            if (clip)
            {
                PlayAudioClip(clip);
                yield return new WaitForSeconds(clip.length);
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }

            action?.Invoke();
        }

        #endregion

        #region Time Coroutine
        /// <summary>
        /// Adds scaled frame time only while checkCoolDown is false; if the flag is set first it
        /// calls action(false) and stops, otherwise once elapsed time passes 600 s it calls
        /// action(true).
        /// </summary>
        IEnumerator TimerCoroutine(Action<bool> action)
        {
            // Maximum waiting time: 10 minutes.
            float elapsedTime = 0f;

            while (elapsedTime <= 600)
            {
                if (!checkCoolDown)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    action(false);
                    yield break;
                }
            }

            // The loop ends without the flag only after elapsed time passes 600, so this branch
            // always runs in that case.
            if (elapsedTime >= 600)
            {
                action(true);
            }
        }

        /// <summary>
        /// Same pattern as TimerCoroutine, with a 3 s limit and checkTimeToHelp as the stop flag.
        /// </summary>
        IEnumerator WaitForShowHelp(Action<bool> action)
        {
            // Maximum waiting time: 3s.
            float elapsedTime = 0f;
            while (elapsedTime <= 3)
            {
                if (!checkTimeToHelp)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    action(false);
                    yield break;
                }
            }

            if (elapsedTime >= 3)
            {
                action(true);
            }
        }

        /// <summary>
        /// Public, so other scripts can stop the round timer the same way a correct pick does.
        /// </summary>
        public void EnableCoolDown()
        {
            checkCoolDown = true;
        }

        IEnumerator WaitTime(float time)
        {
            yield return new WaitForSeconds(time);
        }

        #endregion

        /// <summary>
        /// Starts a Binding1 pass from outside; as after a correct pick, it stores the round just
        /// played (when nextRoundIndex &gt; 0) and sets up the next one.
        /// </summary>
        public void BindFromOtherScript()
        {
            StartCoroutine(Binding1());
        }

        /// <summary>
        /// Only the timeout result acts: it replays the question clip and shows the progress bar
        /// reset to its maximum. A false result, sent when a correct pick stopped the timer, does
        /// nothing.
        /// </summary>
        private void ShowProgress(bool result)
        {
            if (result)
            {
                StartCoroutine(PlayQuestionClip(idQuesAns));
                form.fillbar.progress.SetActive(true);
                form.fillbar.SetTimeToMax();
                form.fillbar.SetValueRun(false);
            }
        }

        private InfoPerRound CreateInfoPerRound(string contentString, float point)
        {
            return new InfoPerRound()
            {
                content = contentString,
                point = point,
            };
        }

        /// <summary>
        /// Returns an empty string when no option has text.
        /// </summary>
        private string GetContentPerRound(List<Node> list)
        {
            string res = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].text))
                {
                    res = list[i].text;
                    break;
                }
            }

            return res;
        }

        #region Create Characters Info By Id

        /// <summary>
        /// Parses the code into CharacterID.TypeChar and uses its numeric value as an index into
        /// gameManager.listCharacter, so the enum values must line up with the prefab list;
        /// Enum.Parse throws ArgumentException for a name not in the enum.
        /// </summary>
        private int ReturnIndexOfACharacter(string codeName)
        {
            return (int)Enum.Parse(typeof(CharacterID.TypeChar), codeName);
        }

        /// <summary>
        /// Characters are matched by GameObject name, which is set to the character code on
        /// creation. An existing one is moved, rescaled and shown again; otherwise a prefab is
        /// instantiated under characterRoot and added to characters. Each character needs an "idle"
        /// entry in its resources.
        /// </summary>
        private void SetCharacters(Character req)
        {
            if (characters.Exists(a => a.name.Equals(req.code)))
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].name.Equals(req.code))
                    {
                        AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                        characters[i].transform.localScale = Vector3.one * idleAnim.scale;
                        // Only the first stored position is used, and z is fixed at -1.
                        characters[i].transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);
                        characters[i].SetActive(true);

                        if (characters[i].GetComponent<SkeletonGraphic>() != null)
                        {
                            // The idle animation is looped only if the skeleton has an animation
                            // by that name; otherwise the current animation is left as it is.
                            if (System.Array.Exists(characters[i].GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                            {
                                characters[i].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                            }
                        }

                        // Position of the character after the animation is complete.
                        if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                        {
                            // Tweens over 2 seconds from the position just set to the first target
                            // position.
                            characters[i].transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1f), 2);
                        }

                        // OpenHide - active/alpha
                        if (idleAnim.action.Equals("show") || idleAnim.action.Equals("hide"))
                        {
                            // Alpha is set only for show or hide actions; other actions keep the
                            // current alpha.
                            characters[i].GetComponent<CanvasGroup>().alpha = idleAnim.alpha / 100;
                        }

                        break;
                    }
                }
            }
            else
            {
                GameObject createCharacter = Instantiate(gameManager.listCharacter[ReturnIndexOfACharacter(req.code)], form.characterRoot.transform);
                createCharacter.name = req.code;

                AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                createCharacter.transform.localScale = Vector3.one * idleAnim.scale;
                createCharacter.transform.localPosition = new Vector3(req.localPos[0].x, req.localPos[0].y, -1);

                if (createCharacter.GetComponent<SkeletonGraphic>() != null)
                {
                    if (System.Array.Exists(createCharacter.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(idleAnim.action)))
                    {
                        createCharacter.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                    }
                }
                else
                {
                    createCharacter.GetComponent<Image>();
                }

                // Position of the character after the animation is complete.
                if (idleAnim.targetPos != null && idleAnim.targetPos.Count > 0)
                {
                    createCharacter.transform.DOLocalMove(new Vector3(idleAnim.targetPos[0].x, idleAnim.targetPos[0].y, -1f), 2);
                }

                // OpenHide - active/alpha
                if (idleAnim.action.Equals("show") || idleAnim.action.Equals("hide"))
                {
                    createCharacter.GetComponent<CanvasGroup>().alpha = idleAnim.alpha / 100;
                }

                characters.Add(createCharacter);
            }
        }

        /// <summary>
        /// Finds the character by code, plays its "true" animation once, waits for it to finish and
        /// returns to looping idle. The "true" scale stays until SetCharacters applies the idle
        /// scale in a later round, and the coroutine ends after the first match.
        /// </summary>
        IEnumerator SetAnimTrueAnswer(Character req)
        {
            foreach (var go in characters)
            {
                if (req.code.Equals(go.name))
                {
                    AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                    AnimDescription trueAnim = req.resource.Find(a => a.status.Equals("true"));

                    go.transform.localScale = Vector3.one * trueAnim.scale;

                    // Position of the character after the animation is complete.
                    if (trueAnim.targetPos != null && trueAnim.targetPos.Count > 0)
                    {
                        go.transform.DOLocalMove(new Vector3(trueAnim.targetPos[0].x, trueAnim.targetPos[0].y, -1f), 2);
                    }

                    if (go.GetComponent<SkeletonGraphic>() != null)
                    {
                        if (System.Array.Exists(go.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(trueAnim.action)))
                        {
                            var anim = go.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, trueAnim.action, false);
                            yield return new WaitForSpineAnimationComplete(anim);
                            go.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                        }
                    }

                    // OpenHide - active/alpha
                    if (trueAnim.action.Equals("show") || trueAnim.action.Equals("hide"))
                    {
                        go.GetComponent<CanvasGroup>().alpha = trueAnim.alpha / 100;
                    }

                    yield break;
                }
            }
        }

        /// <summary>
        /// Same steps as SetAnimTrueAnswer, using the character's "false" entry.
        /// </summary>
        IEnumerator SetAnimFalseAnswer(Character req)
        {
            foreach (var go in characters)
            {
                if (req.code.Equals(go.name))
                {
                    AnimDescription idleAnim = req.resource.Find(a => a.status.Equals("idle"));
                    AnimDescription falseAnim = req.resource.Find(a => a.status.Equals("false"));

                    go.transform.localScale = Vector3.one * falseAnim.scale;

                    // Position of the character after the animation is complete.
                    if (falseAnim.targetPos != null && falseAnim.targetPos.Count > 0)
                    {
                        go.transform.DOLocalMove(new Vector3(falseAnim.targetPos[0].x, falseAnim.targetPos[0].y, -1), 2);
                    }

                    if (go.GetComponent<SkeletonGraphic>() != null)
                    {
                        if (System.Array.Exists(go.GetComponent<SkeletonGraphic>().Skeleton.Data.Animations.ToArray(), a => a.Name.Equals(falseAnim.action)))
                        {
                            var anim = go.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, falseAnim.action, false);
                            yield return new WaitForSpineAnimationComplete(anim);
                            go.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, idleAnim.action, true);
                        }
                    }

                    // OpenHide - active/alpha
                    if (falseAnim.action.Equals("show") || falseAnim.action.Equals("hide"))
                    {
                        go.GetComponent<CanvasGroup>().alpha = falseAnim.alpha / 100;
                    }

                    yield break;
                }
            }
        }

        /// <summary>
        /// round is an answer id. listNameChars is empty when the data has no characters, and then
        /// nothing changes; otherwise every answer id has an entry, possibly an empty list.
        /// </summary>
        private void SetCharactersInRound(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                List<Character> list = listNameChars[round];

                // -> set active characters in round.
                if (list.Count > 0)
                {
                    foreach (Character item in list)
                    {
                        SetCharacters(item);
                    }

                    List<string> listNameCode = list.Select(a => a.code).ToList();

                    // -> set active false characters in other rounds.
                    foreach (var gm in characters)
                    {
                        if (!listNameCode.Contains(gm.name))
                        {
                            gm.SetActive(false);
                        }
                    }
                }
                else
                {
                    // An empty list for this round hides every spawned character.
                    foreach (var gm in characters)
                    {
                        gm.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts one coroutine per character at once, so all of them animate together.
        /// </summary>
        private void SetAllTrueAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                List<Character> list = listNameChars[round];

                // -> set active characters in round.
                if (list.Count > 0)
                {
                    foreach (Character item in list)
                    {
                        StartCoroutine(SetAnimTrueAnswer(item));
                    }
                }
            }
        }

        private void SetAllFalseAnim(int round)
        {
            if (listNameChars.Values.Count > 0)
            {
                List<Character> list = listNameChars[round];

                // -> set active characters in round.
                if (list.Count > 0)
                {
                    foreach (Character item in list)
                    {
                        StartCoroutine(SetAnimFalseAnswer(item));
                    }
                }
            }
        }

        /// <summary>
        /// Groups characters by answer id; for example, answers 5 and 7 with characters A(5), B(5)
        /// and C(7) give {5: [A, B], 7: [C]}. Characters whose id matches no answer are left out,
        /// and answer ids must be unique because Add throws on a repeated key.
        /// </summary>
        private void GetAllCharacterInfo()
        {
            if (data.characters != null && data.characters.Count > 0)
            {
                List<int> listId = new List<int>();

                foreach (var element in data.answers)
                {
                    listId.Add(element.id.Value);
                }

                foreach (int id in listId)
                {
                    List<Character> reqChar = new List<Character>();
                    for (int i = 0; i < data.characters.Count; i++)
                    {
                        if (data.characters[i].id == id)
                        {
                            reqChar.Add(data.characters[i]);
                        }
                    }

                    listNameChars.Add(id, reqChar);
                }
            }
        }

        #endregion

        #region Additional Items/Selection

        /// <summary>
        /// Hides the previous items, then spawns one prefabSelection per resource of the first
        /// selection entry with this id, each placed at its stored position.
        /// </summary>
        private void AddSelectionItem(int round)
        {
            // Each time new data is retrieved,
            // current data that needs to be overwritten.
            if (selection.Count > 0)
            {
                foreach (var gm in selection)
                {
                    gm.SetActive(false);
                }
            }

            if (data.selections != null && data.selections.Count > 0)
            {
                AdditionalItems reqSelection = data.selections.Where(a => a.id == round).FirstOrDefault();

                if (reqSelection != null)
                {
                    for (int i = 0; i < reqSelection.resource.Count; i++)
                    {
                        GameObject defaultItem = Instantiate(form.prefabSelection, form.selectionRoot.transform);

                        Image img = defaultItem.GetComponent<Image>();
                        img.sprite = SetSpriteSelectionDirect(round, i);
                        img.type = Image.Type.Simple;
                        img.SetNativeSize();
                        img.rectTransform.localPosition = reqSelection.resource[i].localPos;

                        selection.Add(defaultItem);
                    }
                }
            }
        }

        /// <summary>
        /// Sprites come from the "select" list of the round id, matched by a resource name equal to
        /// the item position; null when none matches.
        /// </summary>
        private Sprite SetSpriteSelectionDirect(int round, int pos)
        {
            if (GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("select" + round.ToString(), out var sptList))
            {
                for (int i = 0; i < sptList.Count; i++)
                {
                    if (sptList[i].resourceName.Equals(pos.ToString()))
                    {
                        return sptList[i].sprite;
                    }
                }
            }

            return null;
        }

        #endregion

        public void EndGameLiveClass()
        {
        }

        /// <summary>
        /// Parses the index from its string form and returns -1 when no answer has this id or the
        /// index is missing or not an integer; the character and selection versions below follow
        /// the same rule.
        /// </summary>
        private int GetAnswerIndexPerRound(int round)
        {
            int res = -1;

            Answer req = data.answers.Where(a => a.id == round).FirstOrDefault();
            if (req != null)
            {
                if (req.index != null && int.TryParse(req.index.ToString(), out int index))
                {
                    res = index;
                }
            }

            return res;
        }

        private int GetCharacterIndexPerRound(int round)
        {
            int res = -1;

            Character req = data.characters.Where(a => a.id == round).FirstOrDefault();
            if (req != null)
            {
                if (req.index != null && int.TryParse(req.index.ToString(), out int index))
                {
                    res = index;
                }
            }

            return res;
        }

        private int GetSelectionIndexPerRound(int round)
        {
            int res = -1;

            AdditionalItems req = data.selections.Where(a => a.id == round).FirstOrDefault();
            if (req != null)
            {
                if (req.index != null && int.TryParse(req.index.ToString(), out int index))
                {
                    res = index;
                }
            }

            return res;
        }

        /// <summary>
        /// Raises the three roots in ascending index order. Each SetAsLastSibling moves a root to
        /// the end of its parent's children, so the root with the largest index ends last and is
        /// drawn on top in Unity UI. For example, answer 2, character 0 and selection 1 give
        /// characterRoot, selectionRoot, itemRoot, with itemRoot on top. An index of -1 sorts
        /// lowest, and maxIndexRoot is moved last so it stays above all three.
        /// </summary>
        private void SortBySiblingIndex(int round)
        {
            // get list index
            Dictionary<string, int> dic = new Dictionary<string, int>();
            dic.Add("answer", GetAnswerIndexPerRound(round));
            dic.Add("character", GetCharacterIndexPerRound(round));
            dic.Add("selection", GetSelectionIndexPerRound(round));
            // Lấy ra cặp có giá trị thuộc tính Value nhỏ nhất
            var min = dic.OrderBy(a => a.Value).First();
            switch (min.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }

            var mid = dic.OrderBy(a => a.Value).Skip(1).First(); // lấy phần tử thứ 2
            switch (mid.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }

            var max = dic.OrderBy(a => a.Value).Last(); // lấy ra cặp có giá trị lớn nhất
            switch (max.Key)
            {
                case "answer":
                    form.itemRoot.transform.SetAsLastSibling();
                    break;
                case "character":
                    form.characterRoot.transform.SetAsLastSibling();
                    break;
                case "selection":
                    form.selectionRoot.transform.SetAsLastSibling();
                    break;
            }

            // maxIndex
            form.maxIndexRoot.transform.SetAsLastSibling();
        }

        #region Callback

        /// <summary>
        /// Each Register method keeps only one callback and replaces any earlier one; OnDisable
        /// clears all three.
        /// </summary>
        public delegate void IntroStateCallback(int mStepId);
        private IntroStateCallback mIntroStateCallback;

        public void RegisterIntroStateCallback(IntroStateCallback callback)
        {
            mIntroStateCallback = callback;
        }

        private void DeliverStartIntroState()
        {
            mIntroStateCallback?.Invoke(gameID);
        }

        public delegate void NextRoundCallback(int mStepId, int mRoundIndex);
        private NextRoundCallback mNextRoundCallback;

        public void RegisterNextRoundCallback(NextRoundCallback callback)
        {
            mNextRoundCallback = callback;
        }

        /// <summary>
        /// Public, so another script can also send the current count of completed rounds.
        /// </summary>
        public void DeliverNextRoundState()
        {
            mNextRoundCallback?.Invoke(gameID, nextRoundIndex);
        }

        public delegate void GetRoundCallback(int mStepId, int mRoundIndex);
        private GetRoundCallback mGetRoundCallback;

        public void RegisterGetRoundCallback(GetRoundCallback callback)
        {
            mGetRoundCallback = callback;
        }

        private void DeliverGetRoundState()
        {
            mGetRoundCallback?.Invoke(gameID, nextRoundIndex);
        }

        #endregion

        /// <summary>
        /// If this is unassigned, PlayAudioClip does nothing, though the coroutines still wait for
        /// each clip's length.
        /// </summary>
        [SerializeField] private AudioSource audioSource;
        /// <summary>
        /// Play starts the newly assigned clip from the beginning, replacing whatever this source
        /// was playing.
        /// </summary>
        private void PlayAudioClip(AudioClip mClip)
        {
            if (audioSource && mClip)
            {
                audioSource.clip = mClip;
                audioSource.Play();
            }
        }
    }
}
