/*
 * Static helpers and shared values for the school screens: scene loading, level lookup from the
 * profile held in APIRequest.instance, input checks, image caching and folder cleanup. The level
 * methods convert between server level ids and level numbers with getLevelByLevelId and
 * GetLevelIdByLevel, then read finish flags from profileUser.data.levelInfosSchool, which is keyed
 * by the id as a string. An image reaches its Image component in one of two ways: LoadImage reads
 * a cached file directly, or DownloadImage runs a coroutine on DataManager.Instance that calls
 * SaveImage and then LoadImageByte. The public static counters and isDownloadError are mutable
 * state that DownloadSouceByPart and DownloadAllSourceForLessonSchool update and reset.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuanoLio
{
    public class DEFINESchool
    {
        public static BottomMenuSchool _currentMenu = BottomMenuSchool.NONE;

        #region Unity Scene
        public static float TIME_LOADING = 0.15f;

        /// <summary>
        /// SceneManager loads scenes by name, so each string must match a scene included in the
        /// build. These fields are not readonly and can be reassigned at run time.
        /// </summary>
        public static string SCENE_HOME = "School_Home";
        public static string SCENE_FIRST_SCENE = "School_FirstScene";
        public static string SCENE_SETTING = "School_Account";
        public static string SCENE_LEVEL = "School_Level";
        public static string SCENE_GAME = "LorrorixSchoolGame";
        public static string SCENE_LESSON_STICKERS = "LorrorixSchoolLessonStickers";
        public static string SCENE_VIDEO_CALL = "VideoCall";
        public static string SCENE_ALL_LESSON = "School_AllLesson";

        public static bool isVipSchool()
        {
            return false;
        }

        /// <summary>
        /// The load starts without being awaited. LoadSceneCompleted hides the WaitingCycle
        /// indicator once the new scene has finished loading.
        /// </summary>
        public static void LoadSceneAsynch(string _name)
        {
            SceneManager.LoadSceneAsync(_name).completed += LoadSceneCompleted;
        }

        public static string PATH_LOCAL = string.Format("{0}/{1}",UnityEngine.Application.persistentDataPath,"LessonThumb");
        
        public static void LoadSceneCompleted(AsyncOperation asyncOperation)
        {
            WaitingCycle.HideCycle();
        }

        /// <summary>
        /// Unlike LoadSceneAsynch, this does not hide WaitingCycle. After requesting the load it
        /// clears Unity's asset-bundle cache, forces a garbage collection and unloads assets that
        /// are no longer referenced.
        /// </summary>
        public static void LoadScene(string _name)
        {
            SceneManager.LoadScene(_name);
            Caching.ClearCache();
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public static string getNameScene()
        {
            return SceneManager.GetActiveScene().name;
        }
        
        /// <summary>
        /// Method call phone
        /// </summary>
        public static void PhoneCall()
        {
            string phone_number = "tel:+10000000000";
            if (!string.IsNullOrEmpty(phone_number))
            {
                Application.OpenURL(phone_number);
            }
        }

        #endregion

        #region check_valid_input

        /// <summary>
        /// Kiá»m tra access rechability cá»§a thiáº¿t bá»
        /// </summary>
        /// <returns></returns>
        public static bool isNetworkDisconnected()
        {
            // Only NotReachable counts as disconnected. Unity's reachability reports which kind of
            // network is available, so a network with no internet access still returns false.
            return Application.internetReachability == NetworkReachability.NotReachable;
        }

        public static string SELECTED_LEVEL_ID = "SELECTED_LEVEL_ID";
        public static string SELECTED_WEEK = "SELECTED_WEEK";
        public static string SELECTED_WEEK_INDEX = "SELECTED_WEEK_INDEX";
        public static string SELECTED_WEEK_INDEX_MAX = "SELECTED_WEEK_INDEX_MAX";
        public static string SELECTED_NAME = "SELECTED_NAME";
        public static string SELECTED_NAME_VI = "SELECTED_NAME_VI";
        
        /// <summary>
        /// Picks the level number to offer next. With no profile, or no last log, it assumes
        /// ID_LEVEL_DEFAULT (224, level 1), and with no profile it returns that level at once. If
        /// the last logged level equals the school start level and is marked finished, it returns
        /// that level number plus 5, capped at dataHome.data.Count. For example, last id 225 gives
        /// level 2, which becomes 7 with 10 home entries or 6 with 6 entries. Every other case
        /// returns the start level's number.
        /// </summary>
        public static int getLevelNewAvailable(){
            int _levelIdLast = -1;
            if (APIRequest.instance.profileUser.data == null
                || APIRequest.instance.profileUser.data.schoolLastLog == null){
                // ChÆ°a há»c cáº¥p nÃ o, id cáº¥p há»c Ä‘áº§u lÃ  224
                _levelIdLast = ID_LEVEL_DEFAULT;
            } else {
                _levelIdLast = APIRequest.instance.profileUser.data.schoolLastLog.levelid;
            }
            // Without profile data the assumed first level is the newest available.
            if (APIRequest.instance.profileUser.data == null) {
                return getLevelByLevelId(_levelIdLast);
            }
            
            if (APIRequest.instance.profileUser.data.schoolInfo.school_start_level == _levelIdLast) {
                if (APIRequest.instance.profileUser.data.levelInfosSchool != null
                    && APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(_levelIdLast.ToString()))) {
                    if (APIRequest.instance.profileUser.data.levelInfosSchool[_levelIdLast.ToString()].isFinishedLevel) {
                        if(getLevelByLevelId(_levelIdLast) + 5 < APIRequest.instance.dataHome.data.Count){
                            return getLevelByLevelId(_levelIdLast) + 5;
                        } else {
                            return APIRequest.instance.dataHome.data.Count;
                        }
                    } else {
                        return getLevelByLevelId(_levelIdLast);
                    }
                } else {
                    return getLevelByLevelId(APIRequest.instance.profileUser.data.schoolInfo.school_start_level);
                }
            }
            return getLevelByLevelId(APIRequest.instance.profileUser.data.schoolInfo.school_start_level);
        }
        
        public static int getLevelIdNewAvailable(){
            // This is a round trip through the level number. Only level numbers 1 to 3 map back to
            // an id, so a result from the +5 branch, such as 6, comes back as 0.
            return GetLevelIdByLevel(getLevelNewAvailable());
        }
        
        /// <summary>
        /// Kiá»m tra Ä‘Ã£ hoÃ n thÃ nh háº¡ng nÃ o chÆ°a vá»i danh hiá»u lÃ  level Id
        /// </summary>
        /// <param name="_levelId"></param>
        /// <returns></returns>
        public static bool isCompleteLevelSchool(string _levelId) {
            return APIRequest.instance.profileUser.data != null && APIRequest.instance.profileUser.data.levelInfosSchool != null
                                                                && APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(_levelId))
                                                                && APIRequest.instance.profileUser.data.levelInfosSchool[_levelId].isFinishedLevel;
        }

        /// <summary>
        /// Kiá»m tra Ä‘Ã£ há»c xong bÃ i há»c trong háº¡ng nÃ o chÆ°a
        /// </summary>
        /// <param name="_lessonId"></param>
        /// <returns></returns>
        public static bool isCompleteLessonSchool(string _lessonId)
        {
            // The lesson is looked up under the level from DataManager.Instance.getIdLevel(), so a
            // lesson finished in another level reads as incomplete. A missing profile, level entry
            // or lesson each gives false.
            if(APIRequest.instance.profileUser.data != null
               && APIRequest.instance.profileUser.data.levelInfosSchool != null){
                if (APIRequest.instance.profileUser.data.levelInfosSchool.Any(x => x.Key.Equals(DataManager.Instance.getIdLevel().ToString()))){
                    if (APIRequest.instance.profileUser.data.levelInfosSchool[DataManager.Instance.getIdLevel().ToString()].lessonFinished.Exists(x => x.Equals(_lessonId))){
                        return true;
                    }
                } else{
                    return false;
                }
            }

            return false;
        }
        public static bool ValidateInputText(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Only the length is checked, not the characters, and the argument must not be null. A
        /// number starting with 0 needs at least 10 characters and any other needs at least 9:
        /// "012345678" fails, "912345678" passes.
        /// </summary>
        public static bool ValidateInputPhoneNumbers(string numbers)
        {
            if (numbers.StartsWith("0") && numbers.Length < 10)
            {
                return false;
            }

            if (numbers.Length < 9)
            {
                return false;

            }

            return true;
        }
        
        public static bool ValidateInputCode(string code)
        {
            // The pattern has no anchors, so a single ASCII letter or digit anywhere in the
            // trimmed code is enough: "#a!" passes, "#!" fails.
            Regex regex = new Regex(@"[a-zA-Z0-9]");
            if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(code) || !regex.IsMatch(code.Trim()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length alone decides the result: any four or more characters pass, so "abcd" is
        /// accepted. The argument must not be null.
        /// </summary>
        public static bool ValidateInputOTP(string otp)
        {
            if (otp.Length < 4)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Because of the anchors, every character must be an ASCII letter, digit or underscore:
        /// "user_1" passes, "user-1" and "user 1" fail.
        /// </summary>
        public static bool CheckValidInputUsername(string textInput)
        {
            if (string.IsNullOrEmpty(textInput) || string.IsNullOrWhiteSpace(textInput))
            {
                return false;
            }
            
            // Only letters, digits and underscores, from start to end.
            if (Regex.IsMatch(textInput, @"^[a-zA-Z0-9_]+$"))
            {
                return true;
            }

            return false;
        }

        public static bool CheckValidInputEmail(string textInput)
        {
            if (Regex.IsMatch(textInput, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$"))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Maps 224 to 1, 225 to 2, 230 to 3 and anything else to 0. GetLevelIdByLevel is the exact
        /// inverse, so a new level must be added to both methods.
        /// </summary>
        public static int getLevelByLevelId(int _levelId) {
            if (_levelId == 224) {
                return 1;
            } else if (_levelId == 225) {
                return 2;
            } else if (_levelId == 230) {
                return 3;
            }

            return 0;
        }

        public static int GetLevelIdByLevel(int _level) {
            if (_level == 1) {
                return 224;
            } else if (_level == 2) {
                return 225;
            } else if (_level == 3) {
                return 230;
            }
            return 0;
        }

        /// <summary>
        /// Works like isCompleteLevelSchool on the id converted to its string key. It also returns
        /// false for a null profileUser or an empty dictionary.
        /// </summary>
        public static bool isFinishedLevelSchool(int _levelId)
        {
            if(APIRequest.instance.profileUser!= null
               && APIRequest.instance.profileUser.data != null
               && APIRequest.instance.profileUser.data.levelInfosSchool != null
               && APIRequest.instance.profileUser.data.levelInfosSchool.Count > 0){
                var levelInfosSchool = APIRequest.instance.profileUser.data.levelInfosSchool;
                if(levelInfosSchool != null){
                    if(levelInfosSchool.ContainsKey(_levelId.ToString())){
                        if(levelInfosSchool[_levelId.ToString()].isFinishedLevel){
                            return true;
                        }                        
                    }    
                }                
            }
            return false;
        }
        
        #endregion

        #region images_api

        /// <summary> Load image from the local file, or download it when missing
        /// </summary>
        /// <param name="_url">Url áº£nh Ä‘áº§y Ä‘á»§ http/https</param>
        /// <param name="_img">Image UGUI</param>
        /// <param name="_path">Local file path of the image</param>
        public static void LoadImage(string _url, Image _img, string _path)
        {
            // A null or empty url returns at once and leaves both the image and the cache
            // untouched.
            if (string.IsNullOrEmpty(_url))
            {
                return;
            }

            if (!_url.Contains("https://") && !_url.Contains("http://"))
            {
                _url = LocalPathUtils.domain + _url;
            }
            
            // An existing file at _path is used whatever the url is. Only a missing file triggers
            // DownloadImage, which saves to _path and sets the sprite when the download completes.
            if (!File.Exists(_path)) {
                DownloadImage(_url, _path, _img);
            }
            else
            {
                if (_img != null)
                {
                    byte[] imageBytes = File.ReadAllBytes(_path);
                    Texture2D imgTexture = new Texture2D(8, 8);
                    imgTexture.LoadImage(imageBytes);
                    // The pivot is bottom-left (Vector2.zero) with 1 pixel per unit.
                    // DownloadImageProgress uses a centred pivot and the default pixels per unit,
                    // so the same image can lay out differently depending on whether it came from
                    // the cache.
                    Sprite minSprite = Sprite.Create(imgTexture, new Rect(0, 0, imgTexture.width, imgTexture.height), Vector2.zero, 1);
                    _img.sprite = minSprite;
                }
            }
        }


        /// <summary> Download áº£nh
        /// </summary>
        /// <param name="_url">Full Url trong thÆ° viá»n liÃªn káº¿t http/https</param>
        /// <param name="_pathSave">ÄÆ°á»ng dáº«n save áº£nh trÃªn mÃ¡y</param>
        public static void DownloadImage(string _url, string _pathSave, Image _img = null)
        {
            // The WWW request starts when it is constructed. The coroutine runs on
            // DataManager.Instance, so it stops if that object is disabled or destroyed before the
            // download ends.
            WWW www_Link = new WWW(_url);
            DataManager.Instance.StartCoroutine(DownloadImageProgress(www_Link, _pathSave, _url, _img));
        }

        /// <summary>
        /// Suspends until the WWW finishes. On success the bytes are saved before the sprite is
        /// built. On error only a log line is written and the Image keeps its old sprite. The
        /// request is disposed after both branches.
        /// </summary>
        public static IEnumerator DownloadImageProgress(WWW _www, string _savePath, string _url, Image _img = null)
        {
            yield return _www;
            if (string.IsNullOrEmpty(_www.error)) {
                SaveImage(_savePath, _www.bytes);
                if(_img != null){
                    // Reads back the saved file, or takes the downloaded bytes if saving failed.
                    byte[] imageBytes = LoadImageByte(_savePath) ?? _www.bytes;
                    // LoadImage replaces the 2x2 starting size with the decoded image's size.
                    // Vector2.one / 2 puts the pivot at the centre.
                    Texture2D imageTexture = new Texture2D(2, 2);
                    imageTexture.LoadImage(imageBytes);
                    Sprite minSprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), Vector2.one / 2);
                    _img.sprite = minSprite;     
                }
            } else {
                Debug.Log("Error: " + _www.error + " --url: " + _url);
            }
            _www.Dispose();
        }
        #endregion

        #region local_save_load
        
        /// <summary> HÃ m lÆ°u áº£nh offline
        /// </summary>
        /// <param name="path"></param>
        /// <param name="imageBytes"></param>
        public static void SaveImage(string path, byte[] imageBytes) {
            if (string.IsNullOrEmpty(path)) {
                return;
            }

            // The parent folder is created first because File.WriteAllBytes does not create
            // missing directories.
            if (!Directory.Exists(Path.GetDirectoryName(path))) {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            // A failed write is logged as a warning and not rethrown. DownloadImageProgress then
            // carries on and falls back to the bytes it downloaded.
            try {
                File.WriteAllBytes(path, imageBytes);
            } catch (Exception ex) {
                Debug.LogWarning("Error: " + ex.Message);
            }
        }

        /// <summary> HÃ m láº¥y byte áº£nh
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static byte[] LoadImageByte(string path) {
            // Returns null when the folder or file is missing or the read fails.
            // DownloadImageProgress relies on that null to fall back with ??.
            byte[] _tempBytes = null;
            if (!Directory.Exists(Path.GetDirectoryName(path))) {
                Debug.LogWarning("Directory does not exist");
                return null;
            }

            if (!File.Exists(path)) {
                Debug.Log("File does not exist");
                return null;
            }

            try {
                _tempBytes = File.ReadAllBytes(path);
            } catch (Exception ex) {
                Debug.LogWarning("Error: " + ex.Message);
            }

            return _tempBytes;
        }

        #endregion
        
        #region check_timer
        
        /// <summary>
        /// Returns the server's current time, or the local time when no config is loaded
        /// </summary>
        /// <returns></returns>
        public static DateTime GetTimeCurrent()
        {
            // Without a loaded config the device clock is used. Otherwise the server's
            // current_time string is parsed by Convert.ToDateTime using the current culture, and a
            // string it cannot parse throws FormatException.
            if(APIRequest.instance.dataConfig == null){
                return DateTime.Now;
            }
            return Convert.ToDateTime(APIRequest.instance.dataConfig.data.current_time);
        }

        #endregion
        
        /// <summary>
        /// HÃ m kiá»m tra lesson Ä‘Ã£ cÃ³ hay chÆ°a
        /// </summary>
        /// <param name="_idLesson"></param>
        /// <returns></returns>
        public static bool _hasDownloadLesson(int _idLesson){
            // PlayerPrefs.GetInt returns 0 for a missing key, and only one lesson id is stored at
            // a time, written by StartDownloadAllSource. A lesson therefore counts as downloaded
            // only while it is the last lesson downloaded and at least one of its AudioClip,
            // GameData or VideoGame folders exists. Downloading lesson 12 after lesson 7 makes
            // lesson 7 read as not downloaded.
            bool _isLessonSaved = PlayerPrefs.GetInt(LESSON_HAS_DOWNLOADED) == _idLesson;
            string pathFolderAudioClip = string.Format("{0}/{1}/{2}", Application.persistentDataPath, "AudioClip", _idLesson);
            string pathFolderGameData = string.Format("{0}/{1}/{2}", Application.persistentDataPath, "GameData", _idLesson);
            string pathFolderVideoGame = string.Format("{0}/{1}/{2}", Application.persistentDataPath, "VideoGame", _idLesson);
            bool _exitAudioClip = Directory.Exists(pathFolderAudioClip);
            bool _exitGameData = Directory.Exists(pathFolderGameData);
            bool _exitVideoGame = Directory.Exists(pathFolderVideoGame);
            if (_isLessonSaved && (_exitAudioClip || _exitGameData || _exitVideoGame)){
                return true;
            }
            
            return false;
        }
        
        /// <summary>Delete hoÃ n toÃ n folder vÃ  file
        /// 
        /// </summary>
        /// <param name="_pathDeleFolder"></param>
        public static void DeleteAllSourceFolder(string _pathDeleFolder)
        {
            // Deletes the folder and everything under it. A missing folder is a no-op, and any
            // exception is swallowed, so the caller gets no sign of a failure.
            try
            {
                if (Directory.Exists(_pathDeleFolder))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(_pathDeleFolder);
                    if (directoryInfo != null)
                    {
                        directoryInfo.Delete(true);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>Delete Source trá»« folder_ignore
        /// 
        /// </summary>
        /// <param name="_pathDeleteFolderFull"></param>
        /// <param name="_nameFolderIgnore"></param>
        public static void DeleteAllSourceFolderIgnoreFolder(string _pathDeleteFolderFull, string _nameFolderIgnore)
        {
            // Removes each direct subfolder except the one whose name equals _nameFolderIgnore
            // exactly; the comparison is case-sensitive. Files sitting directly in the folder are
            // kept. An exception stops the loop and is swallowed, which leaves the remaining
            // subfolders in place.
            try
            {
                if (Directory.Exists(_pathDeleteFolderFull))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(_pathDeleteFolderFull);
                    if (directoryInfo != null)
                    {
                        DirectoryInfo[] subDirectory = directoryInfo.GetDirectories();
                        if (subDirectory.Length > 0)
                        {
                            foreach (var directory in subDirectory)
                            {
                                if (!directory.Name.Equals(_nameFolderIgnore))
                                {
                                    directory.Delete(true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Deletes only the files directly inside the folder; subfolders and their contents stay.
        /// As in the folder variants, errors are swallowed and a missing folder does nothing.
        /// </summary>
        public static void DeleteAllSourceFile(string _pathDeleFolder)
        {
            try
            {
                if (Directory.Exists(_pathDeleFolder))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(_pathDeleFolder);
                    if (directoryInfo != null)
                    {
                        FileInfo[] allFile = directoryInfo.GetFiles();
                        if (allFile.Length > 0)
                        {
                            foreach (var file in allFile)
                            {
                                file.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #region download_source
        
        /// <summary>
        /// Keyword lÆ°u Local náº¿u mÃ  bÃ i há»c Ä‘Ã£ táº£i thÃ nh cÃ´ng
        /// </summary>
        public static string KEY_SAVE_DELETE = "KEY_SAVE_DELETE";
        /// <summary>
        /// Keyword lÆ°u thá»i gian táº£i
        /// </summary>
        public static string KEY_TIME_SAVE = "KEY_TIME_SAVE";
        /// <summary>
        /// Keyword lÆ°u thá»i gian login
        /// </summary>
        public static string KEY_TIME_LOGIN = "KEY_TIME_LOGIN";
        public static string KEY_RESET_LOGIN = "KEY_RESET_LOGIN";
        public static string KEY_SHOW_POPUP_FULL = "KEY_SHOW_POPUP_FULL";
        public static string NO = "NO";
        public static string YES = "YES";
        public static string ID_LESSON_PREVIOUS = "PreviousLessonClick";
        public static string JSON_PROFILE_OFFLINE = "JSON_PROFILE_OFFLINE";
        public static string JSON_ALL_LESSON_OFFLINE = "JSON_ALL_LESSON_OFFLINE";
        public static string JSON_LESSON_DEATAILS_OFFLINE = "JSON_LESSON_DEATAILS_OFFLINE";
        public static string JSON_LIST_GAME_DETAILS_OFFLINE = "JSON_LIST_GAME_DETAILS_OFFLINE";
        public static string JSON_LEVEL_OFFLINE = "JSON_LEVEL_OFFLINE";
        public static string JSON_TUTORIAL_OFFLINE = "JSON_TUTORIAL_OFFLINE";
        public static string JSON_ENERGY = "JSON_ENERGY";
        /// <summary>
        /// getLevelByLevelId maps id 224 to level 1, so LEVEL_DEFAULT and ID_LEVEL_DEFAULT must
        /// change together.
        /// </summary>
        public static int LEVEL_DEFAULT = 1;
        public static int ID_LEVEL_DEFAULT = 224;
        #endregion
        
        #region update_resources

        public static int TOTAL_FILE_DOWNLOADED = 0;
        public static int TOTAL_FILE_NEED_DOWNLOAD = 0;
        /// <summary>
        /// DownloadSouceByPart.OnDownloadSuccess raises _totalPartLoaded, and
        /// StartDownloadAllSource sets _totalPartNeedDownload. The download counts as finished when
        /// the two are equal. Both are static, so they must be reset to 0 before another lesson
        /// starts, as DownloadAllSourceForLessonSchool.OnDestroy does.
        /// </summary>
        public static int _totalPartLoaded = 0;
        public static int _totalPartNeedDownload = 0;

        /// <summary>
        /// This PlayerPrefs key holds the id of the last fully downloaded lesson. Changing the
        /// string makes ids already stored unreadable, so every lesson would read as not
        /// downloaded.
        /// </summary>
        public static string LESSON_HAS_DOWNLOADED = "LESSON_HAS_DOWNLOADED";
        /// <summary>
        /// Set by any part's download error; cleared when the download panel starts or retries.
        /// </summary>
        public static bool isDownloadError = false;
        #endregion
    }
}
