using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;
using SA.Foundation.Async;
using TMPro;
using UnityEngine.Networking;

public class Define
{
	public static Define.LorrorixStaticClass lorrorixStatic;

	public static string SCENE_CATEGORIES = "Categories";

	public static string SCENE_CATEGORY_DETAILS = "CategoryDetail";

	public static string SCENE_FIRST_SCENE = "FirstScene";

	public static string SCENE_GAME = "Game";

	public static string SCENE_HOME = "Test";

	public static string SCENE_L1_NEW = "L1New";

	public static string SCENE_L1_GAME = "L1Game";

	public static string SCENE_L1_PART_RATING = "L1PartRating";

	public static string SCENE_HOME_LEVEL = "HomeLevel";

	public static string SCENE_HOME_LIVE_CLASS = "HomeLiveClass";

	public static string SCENE_HOME_ACCOUNT = "HomeAccount";

	public static string SCENE_HOME_STICKER = "HomeSticker";

	public static string SCENE_PART_RATING = "PartRating";

	public static string SCENE_SHOW_LOADING_MAIN = "ShowLoadingMain";

	public static string SCENE_SPLASH = "SplashScene";

	public static string SCENE_VIDEO_CALL = "VideoCall";

	public static string SCENE_MATH_1 = "Math_1";

	public static string SCENE_MATH_2 = "Math_2";

	public static string SCENE_MGM = "MGM";

	public static string SCENE_MATH_MHBL = "MathMhbl";

	public static string SCENE_MATH_MHBL_VIP = "MathMhblVip";

	public static string SCENE_MATH_MHBL_FREE_USER = "MathMhblFreeUser";

	public static string SCENE_PACKAGE_MHBL = "PackageMhbl";

	public static string SCENE_MHBL_NORMAL_VER_2 = "MHBLNormalVer2";

	public static string SCENE_MHBL_JALNENIX_PRO = "MHBLJalnenixPro";

	public static string SCENE_MHBL_FLASH_SALE = "MHBLFlashSale";

	public static string SCENE_MHBL_BENEFIT = "MHBLBenefit";

	public static string SCENE_STORY_MHBL = "StoryMhbl";

	public static string SCENE_FIRST_SCENE_INDO = "Indo_FirstScene";

	public static string SCENE_SUPPER_MARKET = "SupperMarketGame";

	public static string SCENE_TET_2024 = "Tet2024";

	public static string SCENE_MATH_STICKER = "MathSticker";

	public static int MAX_GAME_PER_DAY_USER_FREE = 2;

	public static int MAX_GAME_PER_DAY_CATEGORY = 5;

	#region functions-generic
	public static bool IsAgeTypeDefault()
	{
		if (PlayerPrefs.GetString (DataInfo.KEY_L1_TYPE, DataInfo.TYPE_L1_EASY).Equals (DataInfo.TYPE_L1_HART)) {
			return false;
		}
		return true;
	}

	public static string getClassify(bool isPartClassifyEnglish, bool isPartClassifyMath)
	{
		if (isPartClassifyEnglish || isPartClassifyMath) {
			if (Define.IsAgeTypeDefault ()) {
				//default
				return null;
			} else {
				// hard tuoi
				return "2";
			}
		}

		return null;
	}

	public static void SetJalnenixEnglish(){
		DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.ENGLISH;

	}

	public static void SetJalnenixMath(){
		DataManager.Instance.jalnenixState.JalnenixEdu = JALNENIX_EDU_FOR.MATH;

	}

	public static bool isBabilaEnglish(){
		return DataManager.Instance.jalnenixState.JalnenixEdu == JALNENIX_EDU_FOR.ENGLISH;
	}

	public static bool isBabilaMath(){
		return DataManager.Instance.jalnenixState.JalnenixEdu == JALNENIX_EDU_FOR.MATH;
	}


	public static string getVersionBuild()
	{
		return Application.version;
	}
	public static bool isEnglishVersion()
	{
		if (LeanLocalization.CurrentLanguage.Equals ("English")) {
			return true;
		}
		return false;
	}

	public static bool isVietNamVersion()
	{
		if (LeanLocalization.CurrentLanguage.Equals ("Vietnamese")) {
			return true;
		}
		return false;
	}
	public static bool isThailanVersion()
	{
		if (LeanLocalization.CurrentLanguage.Equals ("Thai")) {
			return true;
		}
		return false;
	}

	public static bool isIndoVersion()
	{
		if (LeanLocalization.CurrentLanguage.Equals ("Indonesian")) {
			return true;
		}
		return false;
	}

	public static bool isSpanish()
	{
		if (LeanLocalization.CurrentLanguage.Equals ("Spanish")) {
			return true;
		}
		return false;
	}

	public static bool isPortugual()
	{
		if (LeanLocalization.CurrentLanguage.Equals("Portuguese"))
		{
			return true;
		}
		return false;
	}

	public static void PhoneCall()
	{
		string phoneNumber;
       	if (isVietNamVersion()) {
			phoneNumber = "tel:+84000000000";
		} else {
			phoneNumber = "";
		}
		
		if (!string.IsNullOrEmpty (phoneNumber)) {
			Application.OpenURL(phoneNumber);
		}
		
	}

	public static string getOSVersion()
	{
		return SystemInfo.operatingSystem;
	}

	public static bool isNetworkError()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return true;
		}

		return false;
	}
	public static bool IsIpad()
	{
		if (SystemInfo.deviceModel.ToLower().StartsWith("ipad"))
		{
			return true;
		}

		return false;
	}

	public static bool IsIpadByScreen()
	{
		float screen_ratio = 0;

		float width = Screen.width;
		float height = Screen.height;
		if (width > height) {
			screen_ratio = width / height;
		} else {
			screen_ratio = height / width;
		}

		if (screen_ratio <= 1.6f) {
			return true;
		}

		return false;
	}

	public static bool isEditor(){
		#if UNITY_EDITOR 
		return true;
		#else
		return false;
		#endif
		
	}

	public static bool isAndroid(){
		#if UNITY_ANDROID
		return true;
		#else
		return false;
		#endif
	}


	public static bool isiOS()
	{
		#if UNITY_IOS
		return true;
		#else
		return false;
		#endif

	}
	public static bool isPC()
	{
		#if UNITY_STANDALONE_WIN
		return true;
		#else
		return false;
		#endif
	}


	public static void DownloadImage(string url, string pathSave, GameObject obj = null)
	{

		WWW www = new WWW(url);
		DataManager.Instance.StartCoroutine(DownloadImageProgress(www, pathSave, obj));

	}
	//Common function for download image
	public static IEnumerator DownloadImageProgress(WWW www, string savePath, GameObject obj)
	{

		yield return www;
		if (obj != null) {
			obj.GetComponent<Image>().enabled = false;
		}
		if (string.IsNullOrEmpty (www.error)) {
			SaveImage (savePath, www.bytes);

			if (obj != null) {
				byte[] imageBytes = LoadImageByte (savePath);
				Texture2D tex = new Texture2D (2, 2);
				tex.LoadImage (imageBytes);
				var sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);
				Image image = obj.GetComponent<Image>();
				image.sprite = sprite;
				image.enabled = true;
			}

		} else {
			Debug.Log ("Error: " + www.error);

		}		
		www.Dispose ();
	}

	public static void SaveImage(string path, byte[]imageBytes)
	{
		if (!Directory.Exists (Path.GetDirectoryName (path))) {
			Directory.CreateDirectory (Path.GetDirectoryName (path));
		}

		try{
			File.WriteAllBytes(path, imageBytes);
		}catch(Exception ex){
			Debug.LogWarning ("Error: " + ex.Message);
		}
	}
	public static byte[] LoadImageByte(string path)
	{
		byte[]imageBytes = null;

		if (!Directory.Exists (Path.GetDirectoryName (path))) {
			Debug.LogWarning ("Directory does not exist");

			return null;
		}
		if (!File.Exists (path)) {
			Debug.Log ("File does not exist");
			return null;
		}

		try{
			imageBytes = File.ReadAllBytes(path);
		}catch(Exception ex){
			Debug.LogWarning ("Error: " + ex.Message);
		}
		return imageBytes;

	}
	public static void LoadImage(string urlImg, GameObject obj)
	{
		if (string.IsNullOrEmpty (urlImg)) {
			return;
		}
		string pathSave = Application.persistentDataPath + urlImg;

		if (!urlImg.Contains ("https://")) {
			urlImg = LocalPathUtils.domain + urlImg;

		} else {
			try {
				var listUrl = urlImg.Split ('?');
				if (listUrl.Length > 0) {
					string url = listUrl [0];
					url = url.Replace (LocalPathUtils.domain, "");
					pathSave = Application.persistentDataPath + url;

				}

			} catch (Exception) {
			}
		}

		if (!File.Exists (pathSave)) {
			Define.DownloadImage (urlImg, pathSave, obj);
		} else {

			if (obj != null) {
				byte[] imageBytes = System.IO.File.ReadAllBytes (pathSave);
				Texture2D tex = new Texture2D (8, 8);
				tex.LoadImage (imageBytes);
				var sprite = Sprite.Create (tex, new Rect(0.0f,0.0f,tex.width,tex.height), Vector2.zero, 1.0f);

				obj.GetComponent<Image> ().sprite = sprite;
			}
		}

	}

	public static string getNameScene(){
		return SceneManager.GetActiveScene ().name;
	}

	public static void loadScene(string sceneName){

		SceneManager.LoadScene(sceneName);
		Caching.ClearCache();
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	public static void LoadSceneAsync (string sceneName)
	{
		SceneManager.LoadSceneAsync (sceneName);
		Caching.ClearCache();
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public static void loadSceneAddtive(string sceneName)
	{
		SceneManager.LoadScene (sceneName, LoadSceneMode.Additive);
		Caching.ClearCache();
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public static void unloadSceneAddtive(string sceneName){
		SceneManager.UnloadSceneAsync (sceneName, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
		Caching.ClearCache ();
		GC.Collect ();
		Resources.UnloadUnusedAssets ();

	}

	#endregion

	public static int getStarByPoint(int _point)
	{
		if(_point > 0 && _point <=30){
			return 1;
		}
		else if (_point > 30 && _point < 80) {
			return 2;
		} else if (_point >= 80) {
			return 3;
		}
		return 0;
	}

	/// <summary>
	/// Determines whether this instance is vip class.
	/// </summary>
	/// <returns><c>true</c> if this instance is vip class; otherwise, <c>false</c>.</returns>
	public static bool isVipClass(){
		if (DataManager.Instance.jalnenixKeyProfile.vipDayClass > 0) {
			return true;
		}

		return false;
	}

	public static bool isUserVip(){
		if (DataManager.Instance.jalnenixKeyProfile.vipDayClass > 0) {
			return true;

		}
		return false;
	}

	public static bool isUserVipMath(){
		if (DataManager.Instance.jalnenixKeyProfile.vipDayMath > 0) {
			return true;
		}

		return false;
	}

	public static bool isUserVipStory(){
		if (DataManager.Instance.jalnenixKeyProfile.vipDayStory > 0) {
			return true;
		}

		return false;
	}

	public static bool isUserFree(){

		if (isUserVip() == false && isUserVipMath () == false) {
			return true;
		
		}
		return false;

	}

	/// <summary>
	/// kiem tra, scene hien tai co phai la home khong
	/// </summary>
	/// <returns><c>true</c>, if scene home easy was ised, <c>false</c> otherwise.</returns>
	public static bool isSceneHomeEnglish(){
		string sceneName = getNameScene();

		if (sceneName.Equals (SCENE_HOME)) {
			return true;
		}
		return false;
	}

	public static bool isSceneHomeMath(){
		string sceneName = getNameScene();

		if (sceneName.StartsWith ("Math")) {
			return true;
		}

		return false;
	}

	public static bool isSceneHomeCategory(){
		string sceneName = getNameScene ();

		if (sceneName.Equals (Define.SCENE_CATEGORIES)) {
			return true;
		}
		return false;
	}

	public static string GetPlatform(){
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			return "ios";
		case RuntimePlatform.WindowsPlayer:
			return "pc";
		case RuntimePlatform.Android:
			return "android";
		}
		return "pc";
	}

	public static void KetNoiGiaoVien(){
		string chatUrl;
		if (isVietNamVersion()) {
			chatUrl = "https://zalo.me/0000000000000000000";
		} else {
			chatUrl = "";
		}

		if (!string.IsNullOrEmpty (chatUrl)) {
			Application.OpenURL(chatUrl);
		}


	}

	public static string MyEscapeURL(string url)
	{
		return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
	}

	public static void RateApp()
	{
	}

	public static void ShareApp()
	{
		if (isPC ()) {
			//không thể share  , mở link 
			Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.kidsclass");
		} else {
			if (isAndroid ()) {
				new NativeShare ().SetText ("https://play.google.com/store/apps/details?id=com.example.kidsclass").Share ();
			} else {
				if (isiOS ()) {
					new NativeShare ().SetText ("https://apps.apple.com/app/id0000000000").Share ();
				}
			}
		}

	}

	public static void AboutJalnenix()
	{
		string sUrl = string.Empty;
		if (isVietNamVersion()) {
			sUrl = string.Format("https://kidsclass.example/gioi-thieu-babiclass/");
		} else {
			sUrl = string.Format("https://kidsclass.example/gioi-thieu-babiclass/");
		}
		if (!string.IsNullOrEmpty (sUrl)) {
			Application.OpenURL (sUrl);
		}
	}

	public static void CauHoiThuongGap()
	{
		string sUrl = string.Empty;
		if (isVietNamVersion()) {
			sUrl = string.Format("https://kidsclass.example/cau-hoi-thuong-gap-ixtanix/");
		} else {
			sUrl = "https://www.kidsclass.example/faqs" + Define.EndPointJalnenixNew();
		}
		if (!string.IsNullOrEmpty (sUrl)) {
			Application.OpenURL (sUrl);
		}
	}

	public static void GoStoreAndroid()
	{
		if (isAndroid ()) {
			Application.OpenURL ("market://details?id=com.example.kidsclass");
		}

	}

	public static void GoStoreiOS()
	{
		if (isiOS ()) {
			Application.OpenURL ("itms-apps://itunes.apple.com/app/id0000000000");
		}
	}

	public static void GoStorePCWin7()
	{
		if (isPC ()) {
			Application.OpenURL ("https://app.kidsclass.example/babiclass_win7");
		}
	}

	public static void GoStorePCWin10()
	{
		if (isPC ()) {
			Application.OpenURL ("https://app.kidsclass.example/babiclass_win10");
		}
	}

	public static void ZaloGroup()
	{
		Application.OpenURL("https://zalo.me/0000000000000000000");
	}

	public static void OpenMGM()
	{
		Application.OpenURL("https://kidsclass.example/mgm"+Define.EndPointJalnenixNew());
	}

	public static void KetQuaHocTap()
	{
		string sUrl;

		if (isVietNamVersion ()) {
			sUrl = string.Format("https://app.kidsclass.example/weeklyReportClass.html?profileid={0}&lang=vi", APIRequest.instance.userInfo.users[0].id) + Define.EndPointJalnenixExist();
		} else {
			sUrl = string.Format("https://app.kidsclass.example/weeklyReportClass.html?profileid={0}&lang=en", APIRequest.instance.userInfo.users[0].id) + Define.EndPointJalnenixExist();
		}

		if (!string.IsNullOrEmpty (sUrl)) {
			Application.OpenURL (sUrl);
		}

	}

	public static void ClickTerm()
	{
		string link = string.Empty;
		if (isVietNamVersion ()) {
			link = string.Format ("https://kidsclass.example/chinh-sach-dieu-khoan-dich-vu-ixtanix/");

		} else {
			link = "https://kidsclass.example/term-of-use" + Define.EndPointJalnenixNew();
		}
		Application.OpenURL (link);

	}

	public static void ClickPolicy()
	{
		string link = string.Empty;
		if (isVietNamVersion ()) {
			link = string.Format ("https://kidsclass.example/chinh-sach-bao-mat-thong-tin-ixtanix/");
		} else {
			link = "https://kidsclass.example/privacy" + Define.EndPointJalnenixNew();
		}
		Application.OpenURL (link);
	}

	public static void ClickDeleteAcccount()
	{
		string link = string.Empty;
		if (isVietNamVersion ()) {
			link = string.Format ("https://kidsclass.example/rui-ro-tai-khoan-ixtanix/");
		} else {
			link = "https://kidsclass.example/risks-of-cancelling-account";
		}
		Application.OpenURL (link);
	}

	public static string EndPointJalnenixNew()
	{
		return "?source=IxtaNixApp";
	}

	public static string EndPointJalnenixExist()
	{
		return "&source=IxtaNixApp";
	}

	public static int getLevelByLevelId(int _levelId)
	{
		if (APIRequest.instance?.dataHome?.data?.Count > 0 && APIRequest.instance.dataHome.data.Any (x => _levelId == x.id)) {
			return APIRequest.instance.dataHome.data.SingleOrDefault (y => _levelId == y.id).levelId;
		}

		switch (_levelId) {
		case 24:
			return 1;
		case 25:
			return 2;
		case 30:
			return 3;
		case 53:
			return 4;
		case 57:
			return 5;
		}
		return 0;
	}

	public static int getWordByLevel(int _level)
	{
		int _word = 0;

		switch (_level) {
		case 1:
			_word = 592;
			break;
		case 2:
			_word = 540;
			break;
		case 3:
			_word = 760;
			break;
		case 4:
			_word = 800;
			break;
		case 5:
			_word = 800;
			break;
		default:
			break;
		}
		return _word;
	}

	public static int getLevelByLevelIdMath(int _levelId)
	{
		switch (_levelId) {
		case 31:
			return 1;
		case 34:
			return 2;
		case 60:
			return 3;
		case 61:
			return 4;
		case 62:
			return 5;
		case 63:
			return 6;
		case 64:
			return 7;
		}

		return 1;
	}

	public static int GetLevelIdByLevel(int _level)
	{
		if (APIRequest.instance?.dataHome?.data?.Count > 0 && APIRequest.instance.dataHome.data.Any (x => _level == x.levelId)) {
			return APIRequest.instance.dataHome.data.SingleOrDefault (y => _level == y.levelId).id;
		}

		switch (_level) {
		case 1:
			return 24;
		case 2:
			return 25;
		case 3:
			return 30;
		case 4:
			return 53;
		case 5:
			return 57;
		}
		return 0;
	}

	public static int getLevelIdByLevelMath(int _level)
	{
		switch (_level) {
		case 1:
			return 31;
		case 2:
			return 34;
		case 3:
			return 60;
		case 4:
			return 61;
		case 5:
			return 62;
		case 6:
			return 63;
		case 7:
			return 64;
		}
		return 31;
	}

	public static int GetLevelByLevelId_Lorrorix(int _levelId)
	{
		switch (_levelId) {
		case 24:
			return 1;
		case 25:
			return 2;
		case 30:
			return 3;
		case 53:
			return 4;
		case 57:
			return 5;
		}
		return 0;
	}

	public static int GetLevelIdByLevel_Lorrorix(int _level)
	{
		switch (_level) {
		case 1:
			return 24;
		case 2:
			return 25;
		case 3:
			return 30;
		case 4:
			return 53;
		case 5:
			return 57;
		}
		return 0;
	}

	// ở phần đăng ký MHBL , client gửi kem Form 3 , sẽ set biến like này
	public static bool isRegisterMHBLForm3Local()
	{


		if (PlayerPrefs.GetString (DataInfo.REGISTER_FORM_V3_SUCCESS, DataInfo.NO).Equals (DataInfo.YES)) {
			return true;
		}
		return false;
	}

	public static bool isCompleteFreeTrialLesson(){
		if (APIRequest.instance.profileUser == null) {
			return false;
		}

		if (APIRequest.instance.profileUser.data == null) {
			return false;
		}
		if (APIRequest.instance.profileUser.data.levelInfos.Any (x => x.Key.Equals ("24"))) {
			bool result = false;

			if(APIRequest.instance.profileUser.is_new_version_over2024)
				result = APIRequest.instance.profileUser.data.levelInfos ["24"].lessonFinished.Any (x =>
					x.Equals (DataManager.Instance.jalnenixConfigL1.listLessonIDForL1New [0]));
			else 
				result = APIRequest.instance.profileUser.data.levelInfos ["24"].lessonFinished.Any (x =>
				x.Equals ("243"));
			
			if (result) {
				return true;
			}

		}

		return false;

	}


	public static void GoToStore()
	{
		if (isAndroid ()) {
			GoStoreAndroid ();
		} else if (isiOS ()) {
			GoStoreiOS ();
		} else if (isPC ()) {
			string osVersion = SystemInfo.operatingSystem;

			if (osVersion.Contains ("Windows 7") || osVersion.Contains ("Windows 8.1") || osVersion.Contains ("Windows 8")) {
				Define.GoStorePCWin7 ();
			} else {
				Define.GoStorePCWin10 ();
			}
		}

	}

	public class LorrorixStaticClass : MonoBehaviour
	{}

	[Serializable]
	public class DeviceTestIOS
	{
		public string name;
		public string udid;
		public string os;

	}

	public static DateTime ConvertTimeStampToDateTime(long _time){
		var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds (_time);
		return dateTimeOffset.DateTime;

	}

	public static DateTime ConvertStringtoDateTime(string _time) {
		if (DateTime.TryParse (_time, out var _dateTime)) {
			return _dateTime;
		} else {
			return DateTime.Now;
		}

	}





}
