/*
 * Runs a speaking game over the questions of one step's data. StartGame resets the round index,
 * fires the intro callback and loads the background, video and first picture; StartAStep then
 * clears round state and starts PlayGame. PlayGame shows the round's picture and characters, picks
 * a scoring type from the answer text and plays the round's prompt audio from local storage, which
 * leads to the record timer and waiting animations. StopRecording ends the turn; after a pause the
 * round is scored, its point is written into APIRequest's upload record, and the star and owl
 * celebration runs. The celebration either starts PlayGame for the next index or, after the last
 * question, stops the video and hands the step back to the parent manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Video;
using UnityEngine.Networking;
using Firebase.Analytics;
using System.Text.RegularExpressions;
using Spine.Unity;
using DG.Tweening;

public class GameSpeechController : MonoBehaviour
{
    /// <summary>
    /// Found in a parent during Awake; supplies the character prefabs and receives NextStep when
    /// the last question is done.
    /// </summary>
    private StatusManagerWhilePlayingGame gameManager;
    private List<GameObject> listCharacter = new List<GameObject>();
    private Data data;
    /// <summary>
    /// Static, so every instance shares it; holds the current prompt lower-cased and stripped of
    /// punctuation, and here it is only split to count words.
    /// </summary>
    private static string strCauHoi = "";
    /// <summary>
    /// Static round score: DefaultInit sets it to 0 and tangDiem sets it to 100.
    /// </summary>
    private static int _diem = 0;

    [Header("1.COMMON")]
    public GameObject LopPhu;

    [SerializeField] private MicroIconController microIcon;
    [SerializeField] private Button mCalculationButton;
    public Image bg;
    public GameObject Video;
    public Image item;
    public GameObject ConHayDocTo;
    public Text Round;

    /// <summary>
    /// Read in Awake as the key into dicData, so it must hold the right value before the object
    /// wakes; it is also the key for sprites, videos and the upload record.
    /// </summary>
    [HideInInspector]
    public int gameId;

    /// <summary>
    /// Chooses the data layout: true takes the prompt from each answer's first resource, false
    /// takes all answer resource texts as a list.
    /// </summary>
    [HideInInspector]
    public bool ISpeakLoai1;

    public AudioClip audioGood;
    public AudioClip audioPerfect;
    public AudioClip audioExcellent;
    public AudioClip audioNotBad;

    /// <summary>
    /// Answer texts of the current round in the second layout; only the first entry's word count is
    /// used.
    /// </summary>
    private List<string> LisDA;
    /// <summary>
    /// Zero-based question index; tangDiem advances it before the celebration, so the end-of-round
    /// callback and the next PlayGame see the next question.
    /// </summary>
    private int indexCauHoi;
    /// <summary>
    /// 0 word / 1 phrase for the first layout, 2 word / 3 phrase for the second; CalculateRound
    /// picks the scoring method from it.
    /// </summary>
    private int _checkType;
    /// <summary>
    /// Handle of the record timer, kept so StopRecording can stop it.
    /// </summary>
    private Coroutine corRecord;
    private int tongCauHoi;
    /// <summary>
    /// One score per question, sized in CreateBgOrVideo and summed after the last question.
    /// </summary>
    private int[] diemTrungBinh;

    #region STATUS

    private Coroutine cortinWaiting;

    #endregion

    #region DELIVE STATE

    /// <summary>
    /// Set through the Register methods and invoked with ?. so an unregistered callback is skipped;
    /// OnDisable clears all three.
    /// </summary>
    private IntroStateCallback mIntroStateCallback;
    private NextRoundCallback mNextRoundCallback;
    private GetRoundCallback mGetRoundCallback;

    #endregion

    #region CELEBRATE

    [SerializeField] private AudioSource audioSource;
    public GameObject Panel100Diem;
    public Transform ObjOwl;
    public Transform pointMoveToOwl;
    public GameObject ParticleStarPrefab, ParticlePhaoGiay;
    public Transform PointPhaoHoaGiay;
    /// <summary>
    /// _particle and fireworkObj are destroyed by DefaultInit; _pointStarObj is the root object
    /// that holds the star anchor and both effects.
    /// </summary>
    private GameObject _particle, fireworkObj, _pointStarObj;
    /// <summary>
    /// Owl position that DefaultInit snaps back to after each celebration.
    /// </summary>
    private Vector3 localPosOwlStart;

    #endregion

    #region UNITY CALLBACKS

    private void Awake()
    {
        gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        // A gameId missing from dicData makes the dictionary indexer throw here.
        data = APIRequest.instance.dicData[gameId.ToString()];
    }

	#endregion

	#region PUBLIC METHODS

	public void StartGame()
	{
        // The same key that ISpeakTutorialController's CheckPermission reads and increments.
        PlayerPrefs.SetInt("CheckQuyen", 1);
        // Reset so a restarted game begins again at the first question.
        indexCauHoi = 0;

        DeliverStartIntroState();
        // Must come before PlayGame, since it sets tongCauHoi and allocates diemTrungBinh.
        CreateBgOrVideo();
        // The first start moves the star anchor and the paper-firework point out of Panel100Diem
        // and records the owl's start position; DefaultInit and aniParticleStar depend on both.
        CreatPointParticleStar();
    }

    /// <summary>
    /// Needs StartGame first: DefaultInit uses the owl start position and PlayGame uses the
    /// question total set there.
    /// </summary>
    public void StartAStep()
    {
        DefaultInit();
        StartCoroutine(PlayGame());
    }

    #endregion

    #region METHODS
    private void DefaultInit()
    {
        AudioListener.volume = 1;
        _diem = 0;
        microIcon.HideRecordButton();

        ShowNextButton(false);

        item.enabled = false;
        Destroy(_particle);
        Destroy(fireworkObj);
        Panel100Diem.SetActive(false);
        // A zero duration puts the owl back at its start position at once.
        ObjOwl.DOLocalMove(localPosOwlStart, 0);
    }

    private IEnumerator PlayGame()
    {
        // Fires with the round's index before anything of the round is shown.
        DeliverGetRoundState();

        yield return new WaitForSeconds(0.1f);

        // Create characters
        InstantiateCharacter(indexCauHoi + 1);

        item.enabled = true;
        // For example index 0 of 5 questions shows "1/5".
        Round.text = (indexCauHoi + 1) + "/" + tongCauHoi;

        if (ISpeakLoai1)
        {
            int id = data.answers[indexCauHoi].id.Value;

            // The sprite group key is "step" plus the answer id, e.g. id 7 looks up "step7", and
            // the resource named "0" is taken; First throws when none matches.
            item.sprite = GameDataPool.resources[gameId.ToString()].allSprite[$"step{id}"].First(a => a.resourceName.Equals("0")).sprite;
            item.transform.localPosition = data.answers[indexCauHoi].resource[0].localPos[0];
            item.SetNativeSize();

            strCauHoi = RemoveSpecChars(data.answers[indexCauHoi].resource[0].text);
            // After stripping, more than one space-separated word makes it a phrase: "Good
            // morning!" gives two parts and type 1, "cat." gives one and type 0.
            if (strCauHoi.Split(' ').Length > 1)
                _checkType = 1;
            else
                _checkType = 0;
        }
        else
        {
            int idStep = data.answers[indexCauHoi].id.Value;

            // The second layout uses the "quesImg" group, picks the resource named by the answer
            // id and places the picture by the question's position.
            item.sprite = GameDataPool.resources[gameId.ToString()].allSprite["quesImg"].First(a => a.resourceName.Equals(idStep.ToString())).sprite;
            item.transform.localPosition = data.questions[indexCauHoi].localPos;
            item.SetNativeSize();
            LisDA = new List<string>(data.answers[indexCauHoi].resource.Select(a => a.text).ToList());
            // Only the first answer text decides between phrase (3) and word (2).
            if (LisDA[0].Split(' ').Length > 1)
                _checkType = 3;
            else
                _checkType = 2;
        }

        // The clip path is persistentDataPath/AudioClip/<lesson id>/<gameId>A<index>.mp3, e.g.
        // gameId 12 at index 0 ends in "12A0.mp3".
        string url = "File://" + Application.persistentDataPath + "/AudioClip/" + DataManager.Instance.jalnenixKeyInt.idLesson + "/" + gameId + "A" + indexCauHoi + ".mp3";
        StartCoroutine(LoadAudioClip(url));
    }

    private string RemoveSpecChars(string inputString)
    {
        // Removes / . , ? ! only, then trims and lower-cases; apostrophes and other marks stay.
        Regex pattern = new Regex("[/.,?!]");
        return pattern.Replace(inputString, string.Empty).Trim().ToLower();
    }

    #endregion

    #region INIT GAME
    private void CreateBgOrVideo()
    {
        // Runs right after StartGame reset the index, so this reads the first answer.
        int id = data.answers[indexCauHoi].id.Value;

        tongCauHoi = data.questions.Count;
        // Sized to the question count; tangDiem writes one slot per question.
        diemTrungBinh = new int[tongCauHoi];
        // Create Round text
        Round.text = 1 + "/" + tongCauHoi;

        // Create Item
        item.sprite = GameDataPool.resources[gameId.ToString()].allSprite[$"step{id}"].First(a => a.resourceName.Equals("0")).sprite;
        item.transform.localPosition = data.answers[indexCauHoi].resource[0].localPos[0];
        item.SetNativeSize();

        // Create Background
        if(!string.IsNullOrEmpty(data.image))
        {
            // The background changes only when the data names an image, using the first sprite of
            // the "bg" group.
            bg.GetComponent<Image>().sprite = GameDataPool.resources[gameId.ToString()].allSprite["bg"][0].sprite;
        }

        // Create Video
        if (!string.IsNullOrEmpty(data.video))
        {
            Video.SetActive(true);
            // The video player is the first child of Video and plays the first "videoBg" entry
            // from the pool.
            Video.transform.GetChild(0).GetComponent<VideoPlayer>().url = GameDataPool.resources[gameId.ToString()].allVideo["videoBg"][0].url_Video;
            Video.transform.GetChild(0).GetComponent<VideoPlayer>().Play();
        }
    }
    #endregion

    #region CELEBRATE
    private void CreatPointParticleStar()
    {
        // Made once: a game started again keeps the anchor and the point already moved out.
        if (_pointStarObj)
            return;
        _pointStarObj = new GameObject("pointStar");
        // The moved child is the anchor whose local position places the star effect in
        // aniParticleStar.
        Panel100Diem.transform.GetChild(0).SetParent(_pointStarObj.transform);
        PointPhaoHoaGiay.SetParent(_pointStarObj.transform);
        // Read after child 0 has been moved out, so GetChild(1) counts among the remaining
        // children.
        localPosOwlStart = Panel100Diem.transform.GetChild(1).localPosition;
    }

    /// <summary>
    /// Callbacks are dropped on disable, so a component that is enabled again needs them registered
    /// again. The star anchor stays for a later start and goes at destroy.
    /// </summary>
    private void OnDisable()
    {
        mIntroStateCallback = null;
        mNextRoundCallback = null;
        mGetRoundCallback = null;
    }

    private void OnDestroy()
    {
        Destroy(_pointStarObj);
    }

    // Hieu ung sao bay
    private void EffectStar(int star, bool gameOver)
    {
        StartCoroutine(aniParticleStar(star, gameOver));
    }

    /// <summary>
    /// Zero stars skip both the star effect and the paper firework and go straight to the owl; z is
    /// fixed at 80 for both effects.
    /// </summary>
    IEnumerator aniParticleStar(int star, bool gameOver)
    {
        Panel100Diem.SetActive(true);
        if (star != 0)
        {
            // The star count is written on the prefab before Instantiate creates the copy below.
            ParticleStarPrefab.GetComponent<starFxController>().ea = star;
            _particle = Instantiate(ParticleStarPrefab, _pointStarObj.transform);
            _particle.transform.localPosition = new Vector3(_pointStarObj.transform.GetChild(0).localPosition.x, _pointStarObj.transform.GetChild(0).localPosition.y, 80f);

            // The owl part does not start until the spawned copy reports isEnd; if that flag never
            // turns true the celebration stops here.
            yield return new WaitUntil(() => _particle.GetComponent<starFxController>().isEnd);
            yield return new WaitForSeconds(0.5f);
            fireworkObj = Instantiate(ParticlePhaoGiay, _pointStarObj.transform);
			fireworkObj.transform.localPosition = new Vector3(PointPhaoHoaGiay.localPosition.x, PointPhaoHoaGiay.localPosition.y, 80f);
		}

        StartCoroutine(OwlAnimByCountingStars(star, gameOver));
    }

    IEnumerator OwlAnimByCountingStars(int star, bool gameOver)
    {
        ObjOwl.DOLocalMove(pointMoveToOwl.localPosition, 0.5f).SetEase(Ease.InOutQuad);

        PlayAudioClip(GetVoiceByCountingStars(star));
        yield return new WaitForSeconds(2);
        // DefaultInit destroys the effects, hides Panel100Diem and returns the owl before the next
        // round begins.
        DefaultInit();
        // The index was already advanced, so after the first question this reports 1.
        DeliverNextRoundState();

        if (!gameOver)
            StartCoroutine(PlayGame());
        else
        {
            StartCoroutine(delayGameOver());
        }
    }
    private AudioClip GetVoiceByCountingStars(int star)
    {
        // 3 plays Excellent, 2 Perfect, 1 Good, 0 Not bad; any other count gives null, which
        // PlayAudioClip skips.
        switch (star)
        {
            case 3:
                return audioExcellent;

            case 2:
                return audioPerfect;

            case 1:
                return audioGood;

            case 0:
                return audioNotBad;

            default:
                return null;
        }
    }
    #endregion

    IEnumerator LoadAudioClip(string urlFile)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(urlFile, AudioType.MPEG))
        {
            yield return www.SendWebRequest();

            AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
            if (clip)
            {
                PlayAudioClip(clip);
                // Waits out the prompt so the record button appears only after it ends; with no
                // clip this wait is skipped and the flow still goes on.
                yield return new WaitForSeconds(clip.length);
            }
        }

        yield return new WaitForSeconds(1f);
        microIcon.ShowRecordButton();

		corRecord = StartCoroutine (recordAudio ());

		// The characters' waiting animations run alongside the record timer.
		playAniWaiting();
    }

    // Record audio
    IEnumerator recordAudio()
    {
        LopPhu.SetActive(true);

        microIcon.StartSwitching();
        int _timeOut = 4;
        // The default is 4 seconds; int.Parse throws when the stored timeout is not a whole
        // number.
        if (data.answers[indexCauHoi].resource[0].timeout != null)
        {
            _timeOut = int.Parse(data.answers[indexCauHoi].resource[0].timeout.ToString());
        }
        else
        {
            _timeOut = 4;
        }

        ConHayDocTo.SetActive(false);
        yield return new WaitForSeconds(3);
        ConHayDocTo.SetActive(true);
        ConHayDocTo.GetComponent<Text>().text = Lean.Localization.LeanLocalization.GetTranslationText("iSpeak/speakAgain");
        // With the default 4 this waits 3 seconds, so the next button appears 6 seconds after the
        // timer starts; a timeout of 1 waits 0.
        yield return new WaitForSeconds(_timeOut - 1);
        ConHayDocTo.SetActive(false);
        ShowNextButton(true);
    }

    public void StopRecording()
    {
        // The record timer stops with the child's turn, so it cannot show the next button again later.
        if (corRecord != null)
            StopCoroutine(corRecord);
        microIcon.StopSwitching();
        // The handle is stored in cortinWaiting; scoring continues in CalculateRound.
        cortinWaiting = StartCoroutine(CalculateRound());
    }

    /// <summary>
    /// After a 1.5 second "thinking" pause, scoring branches on the round type.
    /// </summary>
    IEnumerator CalculateRound()
    {
        ShowNextButton(false);
        LopPhu.SetActive(false);
        microIcon.ShowDots(true);

        yield return new WaitForSeconds(1.5f);

        microIcon.ShowDots(false);

        // Types 0 and 1 are scored only with ISpeakLoai1 and 2 and 3 only without it, matching how
        // PlayGame set them; any other value scores nothing, so no celebration or next round
        // follows.
        if (ISpeakLoai1)
            switch (_checkType)
            {
                case 0:
                    tinhDiemTu();
                    break;

                case 1:
                    tinhDiemCau();
                    break;

                default:

                    break;
            }
        else
            switch (_checkType)
            {
                case 2:
                    tinhDiemListTu();
                    break;

                case 3:
                    tinhDiemListCau();
                    break;

                default:

                    break;
            }
    }

    /// <summary>
    /// All four scoring methods end in tangDiem, the word and phrase ones only when ISpeakLoai1 is
    /// set; no recognised speech is compared with the answer text here.
    /// </summary>
    public void tinhDiemTu()
    {
        if (ISpeakLoai1)
        {
            tangDiem();
        }
    }

    public void tinhDiemListTu()
    {
        tangDiem();
    }

    public void tinhDiemListCau()
    {
        tangDiem();
    }

    private void tinhDiemCau()
    {
        if (ISpeakLoai1)
        {
            tangDiem();
        }
    }

    private void tangDiem()
    {
        // Every scored round gets 100, which CountingStarNumbers turns into 3 stars.
        _diem = 100;

        #region Create API
        if (ISpeakLoai1)
        {
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(data.questions[indexCauHoi].id.ToString()))
            {
                // The first layout stores the first answer text as content under the question id.
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(data.questions[indexCauHoi].id.ToString(), CreateInfoPerRound(data.answers[indexCauHoi].resource[0].text, _diem));
            }
            else
            {
                // A repeated question id keeps its first content and only has its point replaced.
                APIRequest.instance.upPoint.steps[gameId.ToString()].result[data.questions[indexCauHoi].id.ToString()].point = _diem;
            }
        }
        else
        {
            if (!APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(data.questions[indexCauHoi].id.ToString()))
            {
                List<string> list = new List<string>(data.answers[indexCauHoi].resource.Select(a => a.text).ToList());
                // The second layout stores all answer texts joined by ", ", e.g. "cat, dog".
                APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(data.questions[indexCauHoi].id.ToString(), CreateInfoPerRound(string.Join(", ", list), _diem));
            }
            else
            {
                APIRequest.instance.upPoint.steps[gameId.ToString()].result[data.questions[indexCauHoi].id.ToString()].point = _diem;
            }
        }
        #endregion

        diemTrungBinh[indexCauHoi] = _diem;
        // Advanced before EffectStar so the follow-up PlayGame shows the next question.
        indexCauHoi++;
        // Tinh so sao
        int numberStar = CountingStarNumbers(_diem);

        // Equal to the count only after the last question was scored.
        if (indexCauHoi == data.questions.Count)
        {
            // Luu diem
            float tong = diemTrungBinh.Sum() / data.questions.Count;
            // Sum and Count are both ints, so the division truncates before the float conversion,
            // e.g. a sum of 200 over 3 questions stores 66; the result is capped at 100.
            APIRequest.instance.upPoint.steps[gameId.ToString()].point = tong > 100 ? 100 : tong;

            EffectStar(numberStar, true);
        }
        else
        {
            EffectStar(numberStar, false);
        }
    }

    /// <summary>
    /// After 0.5 s the video stops and its render texture is released before NextStep hands control
    /// to the parent manager.
    /// </summary>
    IEnumerator delayGameOver()
    {
        yield return new WaitForSeconds(0.5f);
        if (!string.IsNullOrEmpty(data.video))
        {
            Video.transform.GetChild(0).GetComponent<VideoPlayer>().Stop();
            Video.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture.DiscardContents();
            Video.transform.GetChild(0).GetComponent<VideoPlayer>().targetTexture.Release();
        }

		gameManager.NextStep(gameId);
    }

    /// <summary>
    /// Destroys the previous round's characters, then instantiates one per data character whose id
    /// equals the 1-based round, at z -1; each "idle" resource sets a looping animation, a scale
    /// and an optional 2-second move.
    /// </summary>
    private void InstantiateCharacter(int round)
    {
        foreach (GameObject item in listCharacter)
        {
            Destroy(item);
        }

        listCharacter = new List<GameObject>();

        foreach (var item in data.characters)
        {
            if (item.id == round)
            {
                // Enum.Parse throws when the code does not name a CharacterID.TypeChar value.
                var character = Instantiate(gameManager.listCharacter[ReturnIndexOfACharacter(item.code)], this.transform);
                character.transform.localPosition = new Vector3(item.localPos[0].x, item.localPos[0].y, -1);
                listCharacter.Add(character);

                for (int i = 0; i < item.resource.Count; i++)
                {
                    var list = item.resource;

                    if (list[i].status == "idle")
                    {
                        character.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, list[i].action, true);
                        character.transform.localScale = Vector3.one * list[i].scale;
                        if (list[i].targetPos != null && list[i].targetPos.Count > 0)
                            character.transform.DOLocalMove(list[i].targetPos[0], 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts matching characters in the same order InstantiateCharacter added them, so
    /// listCharacter[index] belongs to the same data entry.
    /// </summary>
    public void playAniWaiting()
    {
        // Play animation of character step by step
        int index = 0;
        foreach (var item in data.characters)
        {
            if (item.id == indexCauHoi + 1)
            {
                StartCoroutine(_playAniWaiting(item, index));
                index++;
            }
        }
    }

    /// <summary>
    /// Plays each "waiting" resource once in order, applying its scale and optional move, and waits
    /// for the Spine animation to complete before the next.
    /// </summary>
    private IEnumerator _playAniWaiting(Character item, int index)
    {
        for (int i = 0; i < item.resource.Count; i++)
        {
            if (item.resource[i].status == "waiting")
            {
                var entry = listCharacter[index].GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, item.resource[i].action, false);
                listCharacter[index].transform.localScale = Vector3.one * item.resource[i].scale;
                if (item.resource[i].targetPos != null && item.resource[i].targetPos.Count > 0)
                    listCharacter[index].transform.DOLocalMove(item.resource[i].targetPos[0], 2);
                yield return new WaitForSpineAnimationComplete(entry);
            }
        }
    }

    private int ReturnIndexOfACharacter(string codeName)
    {
        // The enum value is used as an index into gameManager.listCharacter, so the enum's numbers
        // must follow the prefab list order.
        return (int)System.Enum.Parse(typeof(CharacterID.TypeChar), codeName);
    }

    /// <summary>
    /// Tạo một đối tượng thông tin cho vòng lặp
    /// </summary>
    /// <param name="contentString">Định dạng nội dung vòng lặp theo yêu cầu</param>
    /// <param name="point">Số điểm từng vòng lặp</param>
    /// <returns></returns>
    public InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        // Points above 100 are stored as 100; lower values, negatives included, pass unchanged.
        return new InfoPerRound()
        {
            content = contentString,
            point = point > 100 ? 100 : point
        };
    }

    /// <summary>
    /// Trả về kết quả đếm số sao
    /// </summary>
    /// <param name="point"></param>
    /// <returns>0, 1, 2, or 3</returns>
    private int CountingStarNumbers(int point)
    {
        // Above 79 gives 3, 51 to 79 gives 2, 31 to 50 gives 1, anything else 0: 80 is 3, 79 is 2,
        // 50 is 1, 30 is 0.
        if (point > 79)
        {
            return 3;
        }
        else if (point > 50 && point <= 79)
        {
            return 2;
        }
        else if (point > 30 && point <= 50)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    private bool IsExcellentResult(int point)
    {
        // True only for 100 or more.
        if (point < 100)
            return false;

        return true;
    }

    public void RegisterIntroStateCallback(IntroStateCallback callback)
    {
        // Replaces any earlier callback, so only one listener is kept per kind.
        mIntroStateCallback = callback;
    }

    private void DeliverStartIntroState()
    {
        mIntroStateCallback?.Invoke(gameId);
    }

    public void RegisterNextRoundCallback(NextRoundCallback callback)
    {
        mNextRoundCallback = callback;
    }

    public void DeliverNextRoundState()
    {
        mNextRoundCallback?.Invoke(gameId, indexCauHoi);
    }

    public void RegisterGetRoundCallback(GetRoundCallback callback)
    {
        mGetRoundCallback = callback;
    }

    private void DeliverGetRoundState()
    {
        mGetRoundCallback?.Invoke(gameId, indexCauHoi);
    }

    /// <summary>
    /// Reuses the one audio source, so a new clip cuts off the one playing; a missing source or
    /// clip does nothing.
    /// </summary>
    private void PlayAudioClip(AudioClip mClip)
    {
        if (audioSource && mClip)
        {
            audioSource.clip = mClip;
            audioSource.Play();
        }
    }

    private void ShowNextButton(bool isShow = false)
    {
        if (mCalculationButton)
        {
            mCalculationButton.gameObject.SetActive(isShow);
        }
    }

    #region CALLBACKS

    /// <summary>
    /// Callbacks receive the step id and, for rounds, the zero-based question index at the time of
    /// the call.
    /// </summary>
    public delegate void GetRoundCallback(int mStepId, int mRoundIndex);

    public delegate void IntroStateCallback(int mStepId);

    public delegate void NextRoundCallback(int mStepId, int mRoundIndex);

    #endregion
}
