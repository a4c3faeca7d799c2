/*
 * Runs one step of a drag-and-drop quiz. Start applies the step's background image or video and
 * layer order, then starts round 0. Each round, built by DelayPlayGame, creates the selection
 * images, characters, question image and draggable answers, plays the question audio, then allows
 * dragging and starts an idle timer. playAniTrue scores a right answer and advances once the
 * characters' "true" entries end, or through delayTrue when they have none. playAniFalse only
 * animates. The field cauHoiHienTai is the zero-based round that all of these read, and it is
 * incremented just before each PlayGame call; after the last round the average is stored and
 * GameOver hands control back to the parent manager.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class GameKeoThaController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently woken controller. The draggable answer items reach the
    /// drag gate, the answer layer and the drop target through it.
    /// </summary>
    public static GameKeoThaController instance;
    private StatusManagerWhilePlayingGame gameManager;

    /// <summary>
    /// The step's content, fetched by gameId in Awake. Questions and answers are matched to a round
    /// by list position; characters and selections are matched by an id equal to the one-based
    /// round number.
    /// </summary>
    private Data data;
    [HideInInspector]
    public int gameId;
    public Image bg;
    public RawImage VideoNen;
    public GameObject ItemGameKeoThaPrefab;

    public Transform transformAns;

    public Text CauHoiTrenTongCauHoi;
    public GameObject Progress;
    public Transform PlaceVungChon;
    public Transform CharacterTransform;
    public GameObject itemSelection;
    public Transform SlectionTranform;

    /// <summary>
    /// Zero-based index of the round in play. Scoring, result keys and the get-round callback all
    /// read it, so it must only change just before PlayGame builds the next round.
    /// </summary>
    public int cauHoiHienTai = 0;
    /// <summary>
    /// Gate read by the answer items' OnDrag. It is false while the question audio plays or is
    /// replayed, and true once an answer may be moved.
    /// </summary>
    public bool CheckKeoItem = false;
    public Coroutine corWaitProgress;

    /// <summary>
    /// Running total: 100 for a plain right answer and 50 when checkNuaDiem is set. At the end it
    /// is divided by tongCauHoi.
    /// </summary>
    private int diem;

    /// <summary>
    /// When true at the moment playAniTrue runs, the round earns 50 instead of 100. It is reset to
    /// false at the start of every round.
    /// </summary>
    public bool checkNuaDiem;

    private int tongCauHoi = 0;
    public List<GameObject> listCharacter = new List<GameObject>();
    public GameObject LopPhu;
    /// <summary>
    /// The two slider tweens of the 10-second countdown in waitProgress. DelayPlayGame kills both
    /// only when the first is still playing.
    /// </summary>
    public Tween[] tweenCountDown = new Tween[2];
    /// <summary>
    /// cortinTrueSound and cortinFalseSound are stopped when a new round is built and when the idle
    /// timeout fires, so an answer's feedback coroutine cannot run on into the next phase.
    /// </summary>
    public Coroutine cortinTrueSound;
    public Coroutine cortinFalseSound;
    /// <summary>
    /// When a round has several characters, these hold only the coroutine of the last one started.
    /// </summary>
    public Coroutine cortinTrue;
    public Coroutine cortinFalse;
    // The "true" entries of this round's characters still playing; the last one to end advances the round.
    private int aniTrueLeft;

    /// <summary>
    /// Each callback is a single slot: registering again replaces the earlier listener, and
    /// OnDisable clears all three.
    /// </summary>
    public delegate void IntroStateCallback(int mStepId);
    private IntroStateCallback mIntroStateCallback;

    public delegate void NextRoundCallback(int mStepId, int mRoundIndex);
    private NextRoundCallback mNextRoundCallback;

    public delegate void GetRoundCallback(int mStepId, int mRoundIndex);
    private GetRoundCallback mGetRoundCallback;

    private void Awake()
    {
        instance = this;
        gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        // gameId must already hold its final value when Awake runs, because the step data is
        // fetched only once, here.
        data = APIRequest.instance.dicData[gameId.ToString()];

    }

    void Start()
    {
        // Fires before any setup, so only a callback registered before Start receives it.
        DeliverStartIntroState();
        // The data field only says that a background exists. The sprite comes from the preloaded
        // pool under the key bg, and if that key is absent the scene's own sprite stays.
        if (!string.IsNullOrEmpty(data.image))
        {
            var img = bg.GetComponent<Image>();
            var imgResource = GameDataPool.resources[gameId.ToString()].allSprite;
            if (imgResource.TryGetValue("bg", out List<Sprite_Details> spriteImg))
            {
                img.sprite = spriteImg[0].sprite;
            }
        }

        if (!string.IsNullOrEmpty(data.video))
        {
            var gifResource = GameDataPool.resources[gameId.ToString()].allVideo;
            // The video layer is shown and played from its URL only when the pool also has a
            // videoBg entry.
            if (gifResource.TryGetValue("videoBg", out List<Video_Details> videoGif))
            {
                VideoNen.gameObject.SetActive(true);
                var gif = VideoNen.GetComponent<VideoPlayer>();
                gif.url = videoGif[0].url_Video;
                gif.Play();
            }
        }
        tongCauHoi = data.questions.Count;
        // Each layer's sibling order is the index of the first entry in its list plus 2; an empty
        // list or a null index gives 2. For example, an index of 3 puts the answers at sibling 5.
        // The three layers are placed one after another, so a later SetSiblingIndex can shift a
        // layer placed earlier.
        if (data.answers.Count > 0)
        {
            var layerIndex = data.answers[0].index;
            if (layerIndex != null)
            {
                transformAns.SetSiblingIndex(int.Parse(layerIndex.ToString()) + 2);
            }
            else
            {
                transformAns.SetSiblingIndex(2);
            }
        }
        else
        {
            transformAns.SetSiblingIndex(2);
        }
        if (data.characters.Count > 0)
        {
            var layerIndex = data.characters[0].index;
            if (layerIndex != null)
            {
                CharacterTransform.SetSiblingIndex(int.Parse(layerIndex.ToString()) + 2);
            }
            else
            {
                CharacterTransform.SetSiblingIndex(2);
            }
        }
        else
        {
            CharacterTransform.SetSiblingIndex(2);
        }
        if (data.selections.Count > 0)
        {
            var layerIndex = data.selections[0].index;
            if (layerIndex != null)
            {
                SlectionTranform.SetSiblingIndex(int.Parse(layerIndex.ToString()) + 2);
            }
            else
            {
                SlectionTranform.SetSiblingIndex(2);
            }
        }
        else
        {
            SlectionTranform.SetSiblingIndex(2);
        }

        // Only round 0 starts here. Later rounds are started by waitProgress, delayTrue or
        // _playAniTrue.
        PlayGame(0);
    }

    /// <summary>
    /// The parameter shadows the field of the same name. Callers pass the field after advancing it,
    /// so both hold the same round.
    /// </summary>
    public void PlayGame(int cauHoiHienTai)
    {
        StartCoroutine(DelayPlayGame(cauHoiHienTai));
    }

    /// <summary>
    /// Builds one round. Input is held off meanwhile: the LopPhu overlay is shown and CheckKeoItem
    /// stays false until the question audio has played through.
    /// </summary>
    IEnumerator DelayPlayGame(int cauHoiHienTai)
    {
        yield return new WaitForSeconds(0.1f);
        DeliverGetRoundState();
        LopPhu.SetActive(true);
        Progress.SetActive(false);
        CheckKeoItem = false;
        checkNuaDiem = false;
        List<Node> nodeAns;

        // Destroy is deferred to the end of the frame. The raycast loop near the end runs only
        // after the audio wait, by which time only the new answers remain under transformAns.
        foreach (Transform trans in transformAns)
        {
            Destroy(trans.gameObject);
        }


        if (cortinTrueSound != null)
        {
            StopCoroutine(cortinTrueSound);
        }

        if (cortinFalseSound != null)
        {
            StopCoroutine(cortinFalseSound);
        }

        // The previous round's idle timer and countdown are cancelled so that neither can advance
        // the game while this round is being set up.
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
        }

        // Only the first tween's state is checked. Both were started together with the same
        // 10-second length.
        if (tweenCountDown[0] != null && tweenCountDown[0].IsPlaying())
        {
            tweenCountDown[0].Kill(false);
            tweenCountDown[1].Kill(false);
        }

        foreach (Transform trans in SlectionTranform)
        {
            Destroy(trans.gameObject);
        }
        if (data.selections.Count != 0)
        {
            foreach (AdditionalItems addItem in data.selections)
            {
                // Resource i of a matching selection uses the sprite named i under the key select
                // followed by its id, so for id 2 the second image is sprite 1 of select2. First
                // throws when no sprite has that name.
                if (addItem.id == cauHoiHienTai + 1)
                {
                    for (int i = 0; i < addItem.resource.Count; i++)
                    {
                        var item_Selection = Instantiate(itemSelection, SlectionTranform);
                        item_Selection.transform.localPosition = addItem.resource[i].localPos;
                        item_Selection.GetComponent<Image>().sprite = GameDataPool.resources[gameId.ToString()].allSprite[$"select{addItem.id}"].First(a => a.resourceName.Equals(i.ToString())).sprite;
                        item_Selection.GetComponent<Image>().SetNativeSize();
                    }
                }
            }
        }
        InstantiateCharacter(cauHoiHienTai + 1);
        CauHoiTrenTongCauHoi.text = (cauHoiHienTai + 1).ToString() + "/" + tongCauHoi.ToString();
        // The drop target takes the question image named by the one-based round number under
        // quesImg, and the question's position.
        PlaceVungChon.GetComponent<Image>().sprite = GameDataPool.resources[gameId.ToString()].allSprite["quesImg"].First(a => a.resourceName.Equals((cauHoiHienTai + 1).ToString())).sprite;
        PlaceVungChon.GetComponent<Image>().SetNativeSize();
        PlaceVungChon.localPosition = data.questions[cauHoiHienTai].localPos;
        nodeAns = data.answers[cauHoiHienTai].resource;
        // Builds one draggable item per answer node, in list order. Item i shows sprite i from
        // step plus the answer id and starts at the node's first position. That position is kept
        // as startPos so a missed drop can return there. idInRound is the same index that
        // ReturnPosTrueValue yields for the right answer.
        for (int i = 0; i < data.answers[cauHoiHienTai].resource.Count; i++)
        {
            var item = Instantiate(ItemGameKeoThaPrefab, transformAns);
            item.GetComponent<Image>().sprite = GameDataPool.resources[gameId.ToString()].allSprite[$"step{data.answers[cauHoiHienTai].id}"].First(a => a.resourceName.Equals(i.ToString())).sprite;
            item.transform.localPosition = nodeAns[i].localPos[0];
            item.transform.GetChild(0).GetComponent<Text>().text = nodeAns[i].value.ToString();
            item.GetComponent<ItemDragDropGameKeoTha>().startPos = nodeAns[i].localPos[0];
            item.GetComponent<ItemDragDropGameKeoTha>().idInRound = i;
            item.GetComponent<Image>().SetNativeSize();
            // An endless yoyo pulse down to 0.9 scale, 0.8 s each way.
            item.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }

        // The question clip is chosen by the question's id. The wait lasts the length of the clip
        // on the music source, so dragging opens only after it has played.
        SoundManager.instance.PlayClip(GameDataPool.resources[gameId.ToString()].allAudio["audio"].First(a => a.resourceName.Equals(data.questions[cauHoiHienTai].id.ToString())).audio);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);

        LopPhu.SetActive(false);
        CheckKeoItem = true;
        // Raycast blocking is turned back on for every new answer; the items switch it off while
        // one is held.
        foreach (Transform tran in transformAns)
        {
            tran.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        // Kept so that a right answer or the next round build can stop the idle timer.
        corWaitProgress = StartCoroutine(waitProgress());
    }

    /// <summary>
    /// Idle timer. After 600 seconds without being stopped, it replays the question with dragging
    /// paused, then drains two sliders from 1 to 0 over 10 seconds. If it is still running when
    /// they empty, the round is recorded with the right answer's text and 0 points, and the game
    /// moves on just as after a right answer.
    /// </summary>
    IEnumerator waitProgress()
    {
        Progress.SetActive(false);
        yield return new WaitForSeconds(600f);

        if (cortinTrueSound != null)
        {
            StopCoroutine(cortinTrueSound);
        }

        if (cortinFalseSound != null)
        {
            StopCoroutine(cortinFalseSound);
        }

        CheckKeoItem = false;
        LopPhu.SetActive(true);
        SoundManager.instance.PlayClip(GameDataPool.resources[gameId.ToString()].allAudio["audio"].First(a => a.resourceName.Equals(data.questions[cauHoiHienTai].id.ToString())).audio);
        yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        LopPhu.SetActive(false);

        CheckKeoItem = true;
        Progress.SetActive(true);
        Progress.transform.GetChild(0).GetComponent<Slider>().value = 1f;
        Progress.transform.GetChild(1).GetComponent<Slider>().value = 1f;
        tweenCountDown[0] = Progress.transform.GetChild(0).GetComponent<Slider>().DOValue(0f, 10f);
        tweenCountDown[1] = Progress.transform.GetChild(1).GetComponent<Slider>().DOValue(0f, 10f);
        // Only the first slider's tween is awaited.
        yield return tweenCountDown[0].WaitForCompletion();
        DeliverNextRoundState(cauHoiHienTai + 1);
        // For rounds before the last, ContainsKey decides between overwrite and Add. A result
        // already stored for this round is replaced by the timeout's 0.
        if (cauHoiHienTai < tongCauHoi - 1)
        {
            if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result[cauHoiHienTai.ToString()] = CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 0);
            }
            else
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 0));
            }
            cauHoiHienTai++;
            PlayGame(cauHoiHienTai);
        }
        else
        {
            // The last question's timeout is recorded as the others are. Integer division: the
            // step score is the average in whole points. For example, 250 points over 3 questions
            // gives 83.
            APIRequest.instance.upPoint.steps[gameId.ToString()].result[cauHoiHienTai.ToString()] = CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 0);
            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem/tongCauHoi;
            GameOver();

        }
    }

    /// <summary>
    /// Returns the position of the first answer node whose value is true; it serves both as the
    /// right item's index and as the name of its clips. With values false, true, true it returns 1.
    /// With no true node it returns 0, the first answer.
    /// </summary>
    int ReturnPosTrueValue(int round)
    {
        var nodeAns = data.answers[round].resource;
        for (int i = 0; i < nodeAns.Count; i++)
        {
            if (nodeAns[i].value == true) return i;
        }
        return 0;
    }

    /// <summary>
    /// Replaces the previous round's characters with those whose id equals round, which is
    /// one-based. They are added in data.characters order, the same order in which playAniTrue and
    /// playAniFalse count, so their index argument finds the matching instance.
    /// </summary>
    private void InstantiateCharacter(int round)
    {
        foreach (var character in listCharacter)
        {
            Destroy(character);
        }
        listCharacter = new List<GameObject>();
        foreach (var item in data.characters)
        {
            if (item.id == round)
            {
                // The prefab index is the character code's value in CharacterID.TypeChar, so
                // gameManager.listCharacter must follow that enum's order. Enum.Parse throws for a
                // code that is not a member name.
                var character = Instantiate(gameManager.listCharacter[ReturnIndexOfACharacter(item.code)], CharacterTransform);
                // Only the first position's x and y are used; z is set to -1.
                character.transform.localPosition = new Vector3(item.localPos[0].x, item.localPos[0].y, -1);
                listCharacter.Add(character);
                for (int i = 0; i < item.resource.Count; i++)
                {
                    var desList = item.resource;
                    // Only idle entries shape the starting pose. An animation name loops on track
                    // 0 when a SkeletonGraphic is present, its scale multiplies the prefab's, and
                    // a target position is reached over 2 s. A hide entry starts the character
                    // invisible; a show entry does nothing here.
                    if (desList[i].status == "idle")
                    {
                        if (desList[i].action != "show" && desList[i].action != "hide")
                        {
                            if (character.GetComponent<SkeletonGraphic>() != null)
                            {
                                character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, desList[i].action, true);
                            }
                            character.transform.localScale = character.transform.localScale * desList[i].scale;
                            if (desList[i].targetPos != null && desList[i].targetPos.Count > 0)
                            {
                                character.transform.DOLocalMove(desList[i].targetPos[0], 2);
                            }
                        }
                        else
                        {
                            if (desList[i].action == "hide")
                            {
                                character.GetComponent<CanvasGroup>().alpha = 0f;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The i passed to each coroutine counts only this round's characters, which matches
    /// listCharacter as InstantiateCharacter built it. This path changes neither the score nor the
    /// round.
    /// </summary>
    public void playAniFalse()
    {
        LopPhu.SetActive(false);
        int i = 0;
        foreach (Character item in data.characters)
        {
            if (item.id == cauHoiHienTai + 1)
            {
                cortinFalse = StartCoroutine(_playAniFalse(item, i));
                i = i + 1;
            }
        }
    }


    /// <summary>
    /// Plays each false entry in list order. Show and hide entries fade to the entry's alpha over
    /// 0.75 s without waiting. A nonzero scale first resets the scale to 1 while keeping a mirrored
    /// sign on x, then applies the factor: a mirrored character with factor 1.5 ends at (-1.5, 1.5,
    /// 1.5).
    /// </summary>
    IEnumerator _playAniFalse(Character item, int index)
    {
        var desList = item.resource;
        for (int i = 0; i < desList.Count; i++)
        {
            if (desList[i].status == "false")
            {
                if (desList[i].action == "show" || desList[i].action == "hide")
                {
                    listCharacter[index].GetComponent<CanvasGroup>().DOFade(desList[i].alpha, 0.75f);
                    if (desList[i].scale != 0)
                    {
                        if (listCharacter[index].transform.localScale.x < 0)
                        {
                            listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            listCharacter[index].transform.localScale = Vector3.one;
                        }
                        listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * desList[i].scale;
                    }
                    if (desList[i].targetPos != null && desList[i].targetPos.Count > 0)
                    {
                        listCharacter[index].transform.DOLocalMove(desList[i].targetPos[0], 2);
                    }
                }
                else
                {
                    // Any other action plays once as a Spine animation, and the scale is set
                    // outright to the factor on every axis. After it completes, each idle entry is
                    // set looping on track 0 in turn, so the last idle entry listed is the one
                    // left playing.
                    var trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, desList[i].action, false);
                    listCharacter[index].transform.localScale = Vector3.one * desList[i].scale;
                    if (desList[i].targetPos != null && desList[i].targetPos.Count > 0)
                    {
                        listCharacter[index].transform.DOLocalMove(desList[i].targetPos[0], 2);
                    }

                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    for (int j = 0; j < desList.Count; j++)
                    {
                        if (desList[j].status == "idle")
                        {
                            listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, desList[j].action, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores the round and starts the characters' right-answer animations. The result key is the
    /// zero-based round, and the content is the text of the right answer node.
    /// </summary>
    public void playAniTrue()
    {
        // The idle timer is stopped first so that the timeout cannot also record and advance this
        // round.
        if (corWaitProgress != null)
        {
            StopCoroutine(corWaitProgress);
        }

        if (checkNuaDiem)
        {
            diem = diem + 50;
            if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result[cauHoiHienTai.ToString()] = CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 50);
            }
            else
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 50));
            }
        }
        else
        {
            diem = diem + 100;
            if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(cauHoiHienTai.ToString()))
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result[cauHoiHienTai.ToString()] = CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 100);
            }
            else
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(cauHoiHienTai.ToString(), CreateInfoPerRound(data.answers[cauHoiHienTai].resource[ReturnPosTrueValue(cauHoiHienTai)].text, 100));
            }
        }

        int i = 0;
        // For example, one character with 1 true entry and another with 2 make 3, and the third
        // entry to finish advances the round.
        aniTrueLeft = data.characters.Where(c => c.id == cauHoiHienTai + 1).Sum(c => c.resource.Count(r => r.status == "true"));
        foreach (Character item in data.characters)
        {
            if (item.id == cauHoiHienTai + 1)
            {
                cortinTrue = StartCoroutine(_playAniTrue(item, i));
                i = i + 1;
            }
        }
        // With no character reacting to a right answer in this round, nothing else would advance
        // the game, so delayTrue moves on after the feedback audio.
        if (aniTrueLeft == 0)
        {
            // Any coroutine held in cortinTrueSound is stopped, because delayTrue plays the right
            // sound and the step clip itself.
            if (cortinTrueSound != null)
            {
                StopCoroutine(cortinTrueSound);
            }

            StartCoroutine(delayTrue());
        }
    }

    /// <summary>
    /// Right-answer ending when no character has a true entry: the right effect, a 0.5 s pause, the
    /// step clip named by the right answer's position, then the same advance or game end as
    /// _playAniTrue.
    /// </summary>
    IEnumerator delayTrue()
    {
        // id is nullable, and .Value throws InvalidOperationException when it holds no value.
        var step = data.answers[cauHoiHienTai].id.Value;
        int index = ReturnPosTrueValue(cauHoiHienTai);
        SoundManager.instance.PlayFxSound("right");
        yield return new WaitForSeconds(0.5f);
        // Find returns null when no clip matches that name; the round then goes on without it.
        var audioStep = GameDataPool.resources[gameId.ToString()].allAudio[$"step{step}"].Find(a => a.resourceName.Equals(index.ToString()))?.audio;
        if (audioStep != null)
        {
            SoundManager.instance.PlayClip(audioStep);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        }
        DeliverNextRoundState(cauHoiHienTai + 1);
        if (cauHoiHienTai < data.answers.Count - 1)
        {
            cauHoiHienTai++;
            PlayGame(cauHoiHienTai);
        }
        else
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem/tongCauHoi;
            GameOver();

        }
    }

    /// <summary>
    /// Works like _playAniFalse for true entries, except that show and hide entries wait for their
    /// fade to finish before counting down, so the round never advances mid-fade.
    /// </summary>
    IEnumerator _playAniTrue(Character item, int index)
    {
        var desList = item.resource;
        for (int i = 0; i < desList.Count; i++)
        {
            if (desList[i].status == "true")
            {
                if (desList[i].action == "show" || desList[i].action == "hide")
                {
                    var tweenFade = listCharacter[index].GetComponent<CanvasGroup>().DOFade(desList[i].alpha, 0.75f);
                    if (desList[i].scale != 0)
                    {
                        if (listCharacter[index].transform.localScale.x < 0)
                        {
                            listCharacter[index].transform.localScale = new Vector3(-1, 1, 1);
                        }
                        else
                        {
                            listCharacter[index].transform.localScale = Vector3.one;
                        }
                        listCharacter[index].transform.localScale = listCharacter[index].transform.localScale * desList[i].scale;
                    }
                    if (desList[i].targetPos != null && desList[i].targetPos.Count > 0)
                    {
                        listCharacter[index].transform.DOLocalMove(desList[i].targetPos[0], 2);
                    }
                    yield return tweenFade.WaitForCompletion();

                }
                else
                {
                    var trackEntry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, desList[i].action, false);
                    listCharacter[index].transform.localScale = Vector3.one * desList[i].scale;
                    if (desList[i].targetPos != null && desList[i].targetPos.Count > 0)
                    {
                        listCharacter[index].transform.DOLocalMove(desList[i].targetPos[0], 2);
                    }

                    yield return new WaitForSpineAnimationComplete(trackEntry);
                    for (int j = 0; j < desList.Count; j++)
                    {
                        if (desList[j].status == "idle")
                        {
                            listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, desList[j].action, true);
                        }
                    }
                }

                // Only the last "true" entry of this round's characters to end advances the round.
                if (--aniTrueLeft > 0)
                {
                    continue;
                }
                DeliverNextRoundState(cauHoiHienTai + 1);
                if (cauHoiHienTai < data.answers.Count - 1)
                {
                    cauHoiHienTai++;
                    PlayGame(cauHoiHienTai);
                }
                else
                {
                    APIRequest.instance.upPoint.steps[gameId.ToString()].point = diem/tongCauHoi;
                    GameOver();

                }
            }
        }

    }

    /// <summary>
    /// The caller must run this as a coroutine. Scoring and animations start at once through
    /// playAniTrue. The sound part plays the right effect and, after 0.5 s, the clip named stt
    /// under step plus the answer id, skipping it when no clip has that name.
    /// </summary>
    public IEnumerator SoundTrue(int indexCauHoi, int stt)
    {
        var step = data.answers[indexCauHoi].id.Value;
        playAniTrue();
        SoundManager.instance.PlayFxSound("right");
        yield return new WaitForSeconds(0.5f);
        var audioStep = GameDataPool.resources[gameId.ToString()].allAudio[$"step{step}"].Find(a => a.resourceName.Equals(stt.ToString()))?.audio;
        if (audioStep != null)
        {
            SoundManager.instance.PlayClip(audioStep);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        }
    }

    /// <summary>
    /// Same shape as SoundTrue, with the wrong effect and playAniFalse, which also hides LopPhu. It
    /// neither scores nor advances the round.
    /// </summary>
    public IEnumerator SoundFalse(int indexCauHoi, int stt)
    {
        var step = data.answers[indexCauHoi].id.Value;
        playAniFalse();
        SoundManager.instance.PlayFxSound("wrong");
        yield return new WaitForSeconds(0.5f);
        var audioStep = GameDataPool.resources[gameId.ToString()].allAudio[$"step{step}"].Find(a => a.resourceName.Equals(stt.ToString()))?.audio;
        if (audioStep != null)
        {
            SoundManager.instance.PlayClip(audioStep);
            yield return new WaitForSeconds(SoundManager.instance.musicSource.clip.length);
        }
    }

    /// <summary>
    /// After 0.5 s, stops the background video and frees its render texture when a video was
    /// configured, then returns the step to the manager with NextStep.
    /// </summary>
    public void GameOver()
    {
        StartCoroutine(delayGameOver());
    }

    IEnumerator delayGameOver()
    {
        yield return new WaitForSeconds(0.5f);
        if (!string.IsNullOrEmpty(data.video))
        {
            VideoNen.GetComponent<VideoPlayer>().Stop();
            VideoNen.GetComponent<VideoPlayer>().targetTexture.DiscardContents();
            VideoNen.GetComponent<VideoPlayer>().targetTexture.Release();
        }
        gameManager.NextStep(gameId);
    }
    /// <summary>
    /// Clears colour and depth of the given texture to transparent black, then restores the
    /// previously active target so later rendering is not redirected.
    /// </summary>
    public void ClearOutRenderTexture(RenderTexture renderTexture)
    {
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = renderTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = rt;
    }

    /// <summary>
    /// Dropping the callbacks keeps listeners from outliving this object; the music source's clip
    /// is cleared as well.
    /// </summary>
    private void OnDisable()
    {
        mIntroStateCallback = null;
        mNextRoundCallback = null;
        mGetRoundCallback = null;
        SoundManager.instance.musicSource.clip = null;
    }

    int ReturnIndexOfACharacter(string codeName)
    {
        return (int)System.Enum.Parse(typeof(CharacterID.TypeChar), codeName);
    }

    InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        return new InfoPerRound()
        {
            content = contentString,
            point = point
        };
    }

    public void RegisterIntroStateCallback(GameKeoThaController.IntroStateCallback callback)
    {
        mIntroStateCallback = callback;
    }

    void DeliverStartIntroState()
    {
        mIntroStateCallback?.Invoke(gameId);
    }

    public void RegisterNextRoundCallback(GameKeoThaController.NextRoundCallback callback)
    {
        mNextRoundCallback = callback;
    }

    /// <summary>
    /// Reports the one-based number of the round just finished: finishing the first round reports
    /// 1.
    /// </summary>
    public void DeliverNextRoundState(int mRound)
    {
        mNextRoundCallback?.Invoke(gameId, mRound);
    }

    public void RegisterGetRoundCallback(GameKeoThaController.GetRoundCallback callback)
    {
        mGetRoundCallback = callback;
    }

    /// <summary>
    /// Reports the field as it stands when a round is built. After the first round it is 1, the
    /// zero-based index of the second round.
    /// </summary>
    void DeliverGetRoundState()
    {
        mGetRoundCallback?.Invoke(gameId, cauHoiHienTai);
    }
}
