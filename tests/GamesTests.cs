/*
 * Plays lesson parts in the game scene through the test host and checks how each step game scores
 * its rounds and where the app goes when a part ends. PlayPart follows the home screen's path: a
 * new guest user, the chosen ids in DataManager's key sets, the lesson's part list and the part's
 * intro media. Only then does it load the game scene. Tests act through Program.Command taps and
 * drags or direct calls and advance time with Player.Run and RunUntil. They read round results
 * from APIRequest.instance.upPoint.steps and, after the part ends, the uploaded score from the
 * backend account of the saved user id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game_1_Demo;
using Newtonsoft.Json.Linq;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityHost;
using Xunit;

/// <summary>The game scene plays a lesson part: its steps built from their platforms, each game's rounds, pause and the score upload.</summary>
public class GamesTests : AppTest
{
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    /// <summary>
    /// Round results and step points are kept under the step id as a string.
    /// </summary>
    static StepInfo Step(int id) => APIRequest.instance.upPoint.steps[id.ToString()];
    /// <summary>
    /// The account is found by the user id the app saved; -1 is read when none was saved.
    /// </summary>
    static Server.Account Account => Backend.GetAccount(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1));

    /// <summary>No test may leave an exception of the app behind.</summary>
    public override void Dispose()
    {
        // The exceptions are copied before base.Dispose and asserted after it, so cleanup still
        // runs when this assertion fails.
        var exceptions = Player.Exceptions.ToList();
        base.Dispose();
        Assert.Empty(exceptions);
    }

    /// <summary>As the home screen opens a part: a guest, the lesson's parts and the part's intro media, then the game scene.</summary>
    static StatusManagerWhilePlayingGame PlayPart(int partId, string partCode, int lessonId = 1001)
    {
        LoadFirstScene();
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiCreateNewUser(cb)));
        // Level 224, unit 101 and the chosen lesson and part go into the key ints the game scene
        // reads.
        var ints = DataManager.Instance.jalnenixKeyInt;
        (ints.idLevel, ints.idUnit, ints.idLesson, ints.idPart) = (224, 101, lessonId, partId);
        DataManager.Instance.jalnenixKeyString.part_Code = partCode;
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiGetListPartSchool(lessonId, cb)));
        // Forget starts the intro media download. The wait ends once the part info is valid and no
        // request is in flight, so the scene loads after the part's media requests finish.
        IntroGamesController.GetGameDatasByPart(partId).Forget();
        Assert.True(Player.RunUntil(() => APIRequest.instance.IsValidPartInfo(partId) && Player.RequestsInFlight == 0));
        SceneManager.LoadScene(DEFINESchool.SCENE_GAME);
        // The loading panel is destroyed when the scene is ready, and an exception raised by then
        // fails the helper at once.
        Assert.True(Player.RunUntil(() => Find<LoadingPanelController>() == null));
        Assert.Empty(Player.Exceptions);
        return Find<StatusManagerWhilePlayingGame>();
    }

    /// <summary>A round's sticker pauses the game until its Next button is tapped.</summary>
    static void CloseSticker()
    {
        Assert.True(Player.RunUntil(() => GameObject.Find("mNextButton") != null));
        // The sticker stops time with timeScale 0 and its Next button restores 1, so a round
        // cannot run on beneath it.
        Assert.Equal(0f, Time.timeScale);
        Program.Command("click mNextButton");
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>Plays the picture choice with taps: per round, the wrong option first where asked, then the right one.</summary>
    static void ChoosePictures(params bool[] wrongFirst)
    {
        var form = Find<Game1Form>();
        Data data = APIRequest.instance.dicData["3002"];
        for (int round = 0; round < wrongFirst.Length; round++)
        {
            // Waits for the options to take taps and for the counter to show the round as n/2.
            Assert.True(Player.RunUntil(() => form.btn[0].enabled && form.questsCount.text == $"{round + 1}/2"));
            // The right option is the answer whose value flag is set. With two options, the wrong
            // one's index is 1 minus the right one's.
            int right = data.answers[round].resource.FindIndex(o => o.value);
            if (wrongFirst[round])
            {
                Program.Command($"click option{1 - right}");
                // No pick is taken while the wrong answer's feedback plays; then only the options still in play come back.
                Assert.False(form.btn[right].enabled);
                Assert.True(Player.RunUntil(() => form.btn[right].enabled));
                Assert.False(form.btn[1 - right].enabled);
            }
            Program.Command($"click option{right}");
            CloseSticker();
        }
    }

    /// <summary>Drags a card of the current question onto the target with a finger (the cards share a name).</summary>
    static Transform Drop(bool correct)
    {
        var cards = GameKeoThaController.instance.transformAns.Cast<Transform>().ToList();
        // A card is picked by its child Text, which reads True or False. The cards share a name,
        // so the drag command addresses the n-th one, counted from 1.
        int n = cards.FindIndex(c => c.GetChild(0).GetComponent<Text>().text == correct.ToString());
        Program.Command($"drag card#{n + 1} PlaceVungChon");
        return cards[n];
    }

    [Fact]
    public void APartsStepsAreBuiltFromTheirPlatformsAndEachOpensWithItsIntro()
    {
        var manager = PlayPart(2012, "PRACTICE");
        // After the five platform prefabs: one step game each, the first one shown.
        var steps = manager.gameRoot.Cast<Transform>().Skip(5).ToList();
        Assert.Equal(3002, steps[0].GetComponent<BindingDatasGame1>().gameID);
        Assert.Equal(3003, steps[1].GetComponent<GameKeoThaController>().gameId);
        // The first step's game is active and the second's is not.
        Assert.Equal((true, false), (steps[0].gameObject.activeSelf, steps[1].gameObject.activeSelf));
        Assert.Equal(new[] { "3002", "3003" }, APIRequest.instance.upPoint.steps.Keys);
        // The step's intro plays with the game paused, then hands back.
        Assert.True(Player.RunUntil(() => Find<IntroPanelController>() != null));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Player.RunUntil(() => Find<IntroPanelController>() == null));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Player.RunUntil(() => Find<Game1Form>().btn[0].enabled));
        Assert.Equal("1/2", Find<Game1Form>().questsCount.text);
    }

    [Fact]
    public void PictureChoiceScoresEachRoundByItsTriesAndGoesOnToTheNextStep()
    {
        PlayPart(2012, "PRACTICE");
        ChoosePictures(false, true);
        // First try 100; with two options the right one on the second try is the last try: 0.
        Assert.Equal(new[] { ("cat", 100f), ("cat", 0f) }, Step(3002).result.Values.Select(r => (r.content, r.point)));
        // The step point is the mean of its rounds: (100 + 0) / 2 = 50.
        Assert.Equal(50f, Step(3002).point);
        // Finishing the step brings up the drag-and-drop game and removes the picture game.
        Assert.True(Player.RunUntil(() => Find<GameKeoThaController>() != null));
        Assert.Null(Find<BindingDatasGame1>());
    }

    [Fact]
    public void ASecondWrongPictureLeavesTheFirstWrongOneOutOfPlay()
    {
        PlayPart(2012, "PRACTICE");
        // The second round offers a third picture.
        APIRequest.instance.dicData["3002"].answers[1].resource.Add(new Node { text = "bird", localPos = new List<Vector3> { Vector3.zero } });
        ChoosePictures(false);
        var form = Find<Game1Form>();
        Assert.True(Player.RunUntil(() => form.btn[2].enabled && form.questsCount.text == "2/2"));
        // Option1 is right here. After each wrong tap it comes back into play, and after two wrong
        // taps option0 and option2 both stay disabled.
        Program.Command("click option0");
        Assert.True(Player.RunUntil(() => form.btn[1].enabled));
        Program.Command("click option2");
        Assert.True(Player.RunUntil(() => form.btn[1].enabled));
        Assert.Equal((false, false), (form.btn[0].enabled, form.btn[2].enabled));
        Program.Command("click option1");
        CloseSticker();
        // The right one on the last of three tries scores 0.
        Assert.Equal(new[] { 100f, 0f }, Step(3002).result.Values.Select(r => r.point));
    }

    [Fact]
    public void DragAndDropHalvesOnlyAQuestionWithAWrongDropAndTheScoresAreUploadedAtTheEnd()
    {
        PlayPart(2012, "PRACTICE");
        ChoosePictures(false, false);
        Assert.True(Player.RunUntil(() => Find<GameKeoThaController>()?.CheckKeoItem == true));
        var game = GameKeoThaController.instance;
        // A wrong drop sets the halving flag. After 0.3 seconds the card is back at its start
        // position, and dragging resumes once the LopPhu overlay hides.
        var wrong = Drop(false);
        Assert.True(game.checkNuaDiem);
        Player.Run(0.3f);
        Assert.Equal(wrong.GetComponent<ItemDragDropGameKeoTha>().startPos, wrong.localPosition);
        Assert.True(Player.RunUntil(() => game.CheckKeoItem && !game.LopPhu.activeSelf));
        Drop(true);
        CloseSticker();
        // Waits for the second question, 2/2, to accept drags.
        Assert.True(Player.RunUntil(() => game.CauHoiTrenTongCauHoi.text == "2/2" && game.CheckKeoItem));
        Drop(true);
        CloseSticker();
        // Only the first question, with its wrong drop, is halved to 50, so the step point is (50
        // + 100) / 2 = 75.
        Assert.Equal(new[] { ("cat", 50f), ("dog", 100f) }, Step(3003).result.Values.Select(r => (r.content, r.point)));
        Assert.Equal(75f, Step(3003).point);
        // The part ends: its mean score goes to the server and the app goes home.
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
        // Picture choice at 100 and drag-and-drop at 75 give 87.5, stored on the account and under
        // the part code.
        Assert.Equal(87.5f, Account.PartScores[2012].Score);
        Assert.Equal(75f, (float)Account.PartScores[2012].Steps["3003"]["point"]);
        Assert.Equal(87.5f, DataManager.Instance.jalnenixDictionary.dicTotalPart["PRACTICE"]);
        // isFromSceneGame is set once the app is back home.
        Assert.True(DataManager.Instance.jalnenixKeyBool.isFromSceneGame);
    }

    /// <summary>
    /// Builds a character for round id with one animation per status and action pair, at full scale
    /// and alpha.
    /// </summary>
    static Character Owl(int round, params (string status, string action)[] entries) => new Character
    {
        id = round, code = "Owl", localPos = new List<Vector3> { Vector3.zero },
        resource = entries.Select(e => new AnimDescription { status = e.status, action = e.action, scale = 1, alpha = 1 }).ToList()
    };

    [Fact]
    public void ARoundsCharacterReactsToTheRightDropAndTheRoundMovesOnOnceAfterItsLastReaction()
    {
        PlayPart(2012, "PRACTICE");
        // The first question's two owls show themselves at a right drop; the second's has nothing to do
        // at one, and the second question's right card has no clip of its own.
        APIRequest.instance.dicData["3003"].characters.AddRange(new[]
        {
            Owl(1, ("idle", "idle"), ("true", "show")),
            Owl(1, ("idle", "idle"), ("true", "show")),
            Owl(2, ("idle", "idle"), ("false", "sad")),
        });
        GameDataPool.resources["3003"].allAudio["step2"].RemoveAll(a => a.resourceName == "0");
        ChoosePictures(false, false);
        Assert.True(Player.RunUntil(() => Find<GameKeoThaController>()?.CheckKeoItem == true));
        var game = GameKeoThaController.instance;
        // Of the three owls added, the two of round 1 are the ones in play at the first question.
        Assert.Equal(2, game.listCharacter.Count);
        Drop(true);
        CloseSticker();
        Assert.True(Player.RunUntil(() => game.CauHoiTrenTongCauHoi.text == "2/2" && game.CheckKeoItem));
        // The second question waits for the child's drop.
        Player.Run(1f);
        Assert.Null(GameObject.Find("mNextButton"));
        Drop(true);
        CloseSticker();
        Assert.Equal(new[] { ("cat", 100f), ("dog", 100f) }, Step(3003).result.Values.Select(r => (r.content, r.point)));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
        // Both questions were right on the first drop and scored 100, so the part scores 100.
        Assert.Equal(100f, Account.PartScores[2012].Score);
    }

    /// <summary>Two spoken rounds: the prompt plays, the mic shows, and after the child's turn the next button.</summary>
    static void Speak()
    {
        for (int round = 1; round <= 2; round++)
        {
            // mCalculationButton marks the round as ready. After the counter and record button are
            // checked, StopRecording ends the child's turn and the sticker follows.
            Assert.True(Player.RunUntil(() => GameObject.Find("mCalculationButton") != null));
            Assert.Equal($"{round}/2", Find<GameSpeechController>().Round.text);
            Assert.NotNull(GameObject.Find("recordButton"));
            Find<GameSpeechController>().StopRecording();
            CloseSticker();
        }
    }

    [Fact]
    public void EachSpokenRoundScoresOnceTheChildHasSpokenAndTheLastPartGoesToItsRating()
    {
        PlayPart(2013, "WRAP_UP");
        // isPartFinal sends the end of the part to the rating scene instead of home.
        DataManager.Instance.jalnenixKeyBool.isPartFinal = true;
        Speak();
        // Each of the two spoken rounds scores 100 once StopRecording is called.
        Assert.Equal(new[] { ("hello", 100f), ("goodbye", 100f) }, Step(3004).result.Values.Select(r => (r.content, r.point)));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == Define.SCENE_PART_RATING && Player.RequestsInFlight == 0));
        Assert.Equal(100f, Account.PartScores[2013].Score);
    }

    [Fact]
    public void AChildWhoStopsBeforeTheRecordTimeoutGetsNoNextButtonFromThatRoundLater()
    {
        PlayPart(2013, "WRAP_UP");
        Assert.True(Player.RunUntil(() => GameObject.Find("recordButton") != null && Find<IntroPanelController>() == null));
        var speech = Find<GameSpeechController>();
        // Stopping before the timeout closes round 1, and its timer must not later show a next
        // button inside round 2.
        speech.StopRecording();
        CloseSticker();
        Assert.True(Player.RunUntil(() => GameObject.Find("recordButton") != null && speech.Round.text == "2/2"));
        // The second round's own timer shows the next button only after its timeout.
        Player.Run(2f);
        Assert.Null(GameObject.Find("mCalculationButton"));
        speech.StopRecording();
        CloseSticker();
        Assert.Equal(new[] { 100f, 100f }, Step(3004).result.Values.Select(r => r.point));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
    }

    [Fact]
    public void ASpeakingGameDisabledAndStartedAgainStillCelebratesEachRound()
    {
        PlayPart(2013, "WRAP_UP");
        Assert.True(Player.RunUntil(() => GameObject.Find("recordButton") != null && Find<IntroPanelController>() == null));
        var speech = Find<GameSpeechController>();
        // Disabling the controller and then calling StartGameplayPanel and StartFirstStep replays
        // the step from its first round on the same controller.
        speech.gameObject.SetActive(false);
        Find<GameISpeakManager>().StartGameplayPanel();
        Find<GameISpeakManager>().StartFirstStep();
        // Its round callbacks went with the disable, so no sticker comes between the rounds.
        for (int round = 1; round <= 2; round++)
        {
            Assert.True(Player.RunUntil(() => GameObject.Find("mCalculationButton") != null));
            Assert.Equal($"{round}/2", speech.Round.text);
            speech.StopRecording();
            // A star is still placed under pointStar in each round and then removed.
            Assert.True(Player.RunUntil(() => GameObject.Find("stars(Clone)")?.transform.parent.name == "pointStar"));
            Assert.True(Player.RunUntil(() => GameObject.Find("stars(Clone)") == null));
        }
        Assert.Equal(new[] { 100f, 100f }, Step(3004).result.Values.Select(r => r.point));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
    }

    [Fact]
    public void SpokenListsOfWordsAndOfSentencesScoreEachRoundAndUploadTheirAnswerTexts()
    {
        PlayPart(2112, "WRAP_UP", 1101);
        Speak();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
        // The uploaded results hold each round's content as its items joined by a comma and a
        // space.
        var rounds = Account.PartScores[2112].Steps["3007"]["result"].Values();
        Assert.Equal(new[] { "cat, dog", "I like cats, I like dogs" }, rounds.Select(r => (string)r["content"]));
    }

    [Fact]
    public void TheVideoStepPlaysToItsEndForFullPoints()
    {
        PlayPart(2011, "WARM_UP");
        // The point is reset so that 100 can come only from playing to the end.
        Step(3001).point = 0;
        Assert.True(Player.RunUntil(() => Find<VideoGame>()?.IsPlaying == true));
        Assert.Equal("00:01", Find<VideoGame>().txtTime.text);
        // Within three seconds the video ends, the story step appears and the video game is
        // removed.
        Assert.True(Player.RunUntil(() => Find<GameFlashCardStoryController>() != null, 3f));
        Assert.Equal(100f, Step(3001).point);
        Assert.Null(Find<VideoGame>());
    }

    [Fact]
    public void TheVideoStepPlaysAgainWhileItsLoopButtonIsOnAndEndsOnceItIsOff()
    {
        PlayPart(2011, "WARM_UP");
        Assert.True(Player.RunUntil(() => Find<VideoGame>()?.IsPlaying == true));
        var video = Find<VideoGame>();
        // LoopVideo toggles. The first call makes the clip replay, so it is still playing after
        // 2.5 seconds; the second call lets it end.
        video.LoopVideo();
        Player.Run(2.5f);
        // Unity's bool conversion is false for a destroyed object, so this checks that the video
        // still exists.
        Assert.True(video && video.IsPlaying);
        Assert.Null(Find<GameFlashCardStoryController>());
        video.LoopVideo();
        Assert.True(Player.RunUntil(() => Find<GameFlashCardStoryController>() != null, 1.5f));
    }

    /// <summary>As a prefab holds it: the player object with its VideoPlayer and RawImage, playing the clip's file.</summary>
    VideoGameTT VideoTT()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "VideoGame"));
        // The url is relative and resolved against the VideoGame folder under DataPath.
        File.WriteAllBytes(Path.Combine(DataPath, "VideoGame", "clip.mp4"), new byte[1]);
        GameObject video = null;
        Player.Build(() =>
        {
            video = new GameObject("VideoGameTT");
            video.SetActive(false);
            video.AddComponent<VideoGameTT>().url = "clip.mp4";
        });
        // After Build the component has made its videoPlayerObject child. VideoPlayer and RawImage
        // are added to that child before activation so they exist when the component starts.
        GameObject player = video.transform.Find("videoPlayerObject").gameObject;
        player.AddComponent<VideoPlayer>();
        player.AddComponent<RawImage>();
        video.SetActive(true);
        return video.GetComponent<VideoGameTT>();
    }

    [Fact]
    public void AVideoOutsideTheGameSceneLoopsWhileAskedAndIsRemovedAtItsEndOrOnBack()
    {
        var video = VideoTT();
        Assert.True(Player.RunUntil(() => video.IsPlaying));
        video.LoopVideo();
        Player.Run(2.5f);
        Assert.True(video && video.IsPlaying);
        video.LoopVideo();
        // At the end of a play with looping off, the object is destroyed.
        Assert.True(Player.RunUntil(() => !video, 1.5f));

        var back = VideoTT();
        // One step lets the video start. After OnClickButtonBack, another step lets the destroy
        // take effect.
        Player.Step();
        back.OnClickButtonBack();
        Player.Step();
        Assert.False(back);
    }

    [Fact]
    public void TheStoryTurnsItsPagesAndItsLastRoundsStickerEndsThePart()
    {
        PlayPart(2011, "WARM_UP");
        // Waits for all three pages and for the intro to close.
        Assert.True(Player.RunUntil(() => Find<GameFlashCardStoryController>()?.mListPage.Count == 3 && Find<IntroPanelController>() == null));
        var story = Find<GameFlashCardStoryController>();
        Assert.Equal("Hello, I'm Nam.", story.mListPage[1].mFrontPage.GetComponentInChildren<TMPro.TMP_Text>().text);
        Player.Run(1f);
        story.NextPage();
        // NextPage flips page 1 to its back and hides page 0.
        Assert.True(Player.RunUntil(() => story.mListPage[1].mCurrentStage == ePageStage.ePage_back && !story.mListPage[0].gameObject.activeSelf));
        Player.Run(1f);
        story.NextPage();
        // The last page's sticker ends the part, and the story part scores 100.
        CloseSticker();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
        Assert.Equal(100f, Account.PartScores[2011].Score);
    }

    [Fact]
    public void StoryPagesWhoseNarrationCannotBeReadStillTurnBothWays()
    {
        // The narration of the first two pages was saved unreadable.
        string audio = Path.Combine(DataPath, "AudioClip", "1001");
        Directory.CreateDirectory(audio);
        // Empty files cannot be decoded, so page 0 gets no narration clip.
        File.WriteAllBytes(Path.Combine(audio, "3005A0.mp3"), new byte[0]);
        File.WriteAllBytes(Path.Combine(audio, "3005A1.mp3"), new byte[0]);
        PlayPart(2011, "WARM_UP");
        Assert.True(Player.RunUntil(() => Find<GameFlashCardStoryController>()?.mListPage.Count == 3 && Find<IntroPanelController>() == null));
        var story = Find<GameFlashCardStoryController>();
        Assert.Null(story.mListPageAudio[0]);
        story.NextPage();
        Assert.True(Player.RunUntil(() => story.mListPage[1].mCurrentStage == ePageStage.ePage_back && !story.mListPage[0].gameObject.activeSelf));
        story.BackPage();
        // BackPage turns page 1 to its front and hides page 2, and the pages still turn forward
        // afterwards.
        Assert.True(Player.RunUntil(() => story.mListPage[1].mCurrentStage == ePageStage.ePage_front && !story.mListPage[2].gameObject.activeSelf));
        story.NextPage();
        Assert.True(Player.RunUntil(() => story.mListPage[1].mCurrentStage == ePageStage.ePage_back && !story.mListPage[0].gameObject.activeSelf));
        story.NextPage();
        CloseSticker();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME && Player.RequestsInFlight == 0));
    }

    [Fact]
    public void PauseFreezesTheStepUntilItIsPressedAgainAndQuitGoesHomeWithoutAScore()
    {
        var manager = PlayPart(2012, "PRACTICE");
        var form = Find<Game1Form>();
        Assert.True(Player.RunUntil(() => form.btn[0].enabled));
        // Pause opens the panel tagged PanelQuit and stops time.
        manager.buttonPause.GetComponent<Button>().onClick.Invoke();
        Assert.NotNull(GameObject.FindGameObjectWithTag("PanelQuit"));
        Assert.Equal(0f, Time.timeScale);
        // A tap while paused gets no feedback and no result over five seconds.
        form.btn[0].onClick.Invoke();
        Player.Run(5f);
        Assert.Null(GameObject.Find("mNextButton"));
        Assert.Empty(Step(3002).result);
        // Pressing pause again closes the panel. The waiting tap then goes on: its sticker shows
        // and one result is recorded.
        manager.buttonPause.GetComponent<Button>().onClick.Invoke();
        Player.Step();
        Assert.Null(GameObject.FindGameObjectWithTag("PanelQuit"));
        CloseSticker();
        Assert.Single(Step(3002).result);

        manager.buttonPause.GetComponent<Button>().onClick.Invoke();
        // Quit returns home with state QUIT in portrait orientation, and no part score reaches the
        // account.
        manager.OnQuitAction();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == DEFINESchool.SCENE_HOME));
        Assert.Equal(STATE_GAME.QUIT, DataManager.Instance.jalnenixState.stateGame);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Empty(Account.PartScores);
    }

    [Fact]
    public void APartWithNoStepPointsScoresZero()
    {
        LoadFirstScene();
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiCreateNewUser(cb)));
        var ints = DataManager.Instance.jalnenixKeyInt;
        (ints.idLevel, ints.idUnit, ints.idLesson, ints.idPart) = (224, 101, 1001, 2011);
        DataManager.Instance.jalnenixKeyString.part_Code = "WARM_UP";
        // An empty step set still uploads a score for the part: 0, stored under its code.
        APIRequest.instance.upPoint = new UpPoint { steps = new Dictionary<string, StepInfo>() };
        IntroGamesController.UpPointByPart().Forget();
        Assert.True(Player.RunUntil(() => Account.PartScores.ContainsKey(2011) && Player.RequestsInFlight == 0));
        Assert.Equal(0f, DataManager.Instance.jalnenixDictionary.dicTotalPart["WARM_UP"]);
    }

    [Fact]
    public void TheChildsRecordingPlaysOnTheFirstTapAndOneThatFailsToDownloadShowsTheErrorAlert()
    {
        LoadFirstScene();
        ButtonPhatAmCuaBe Button(string file)
        {
            var button = Player.Spawn<ButtonPhatAmCuaBe>();
            // The alert is hidden first so the test sees the failure turn it on.
            button.transform.Find("speakAlert").gameObject.SetActive(false);
            button.SetURLAudio("https://api.lessons-app.example/files/" + file);
            button.OnClickUSerSpeak();
            return button;
        }
        var source = Button("blank.wav").transform.Find("source").GetComponent<AudioSource>();
        Assert.True(Player.RunUntil(() => source.isPlaying));
        // The blank clip lasts 0.1 seconds, compared to three decimal places.
        Assert.Equal(0.1f, source.clip.length, 3);
        var failed = Button("missing.wav");
        Assert.True(Player.RunUntil(() => failed.transform.Find("speakAlert").gameObject.activeSelf));
        // A file that fails to download shows the alert with the sprite named spError.
        Assert.Equal("spError", failed.transform.Find("imgSpeakAlert").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AMiniGameWithoutATimeLimitTakesAnswersAndAWrongOneChooseAnswerEndsOnlyItsOwnTurn()
    {
        var game = Player.Spawn<MiniGameFrameWork.EduMiniGame>();
        // The game is set to choose-correct-object rules and scoring, three turns of one choice
        // each, and wrong answers allowed; no time limit is set.
        game.mGameRuleType = MiniGameFrameWork.eGameRuleType.GAME_RULE_CHOOSE_CORRECT_OBJ;
        game.mScoreType = MiniGameFrameWork.eGameScoreType.GAME_RULE_CHOOSE_CORRECT_OBJ;
        (game.mTotalTurn, game.mOneChoose, game.IncorrectAnswersAllowed) = (3, true, true);
        game.mListTurnContents.AddRange(new[] { "cat", "dog", "bird" });
        var points = new List<(int turn, int score)>();
        game.RegisterUpPointHandler((id, turn, content, score, time, type, rate) => points.Add((turn, score)));
        // The intro runs 0.2 seconds before play starts, and answers come half a second apart.
        game.StartIntro();
        Player.Run(0.2f);
        game.StartPlay();
        foreach (bool right in new[] { false, true, true })
        {
            Player.Run(0.5f);
            game.OnRecievePlayerAnswer(right, Vector3.zero);
        }
        // The wrong answer scores 0 for turn 0 alone, turns 1 and 2 score 100, and the game
        // reaches its result state.
        Assert.Equal(new[] { (0, 0), (1, 100), (2, 100) }, points);
        Assert.Equal(MiniGameFrameWork.GameState.State_Result, game.GetGameState());
    }
}
