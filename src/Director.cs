/*
 * Bootstraps the game when its startup object loads. Awake picks a data-set postfix, initializes
 * the platform, SDK, analytics, scene-transition and reward-video settings, numbers every level,
 * and then derives item unlock levels from that postfix, so it must run after SetPostfix. Start
 * caps audio channels, hooks wallet changes for one-time coin analytics, warms the bubble pool,
 * and unlocks package 0. It then opens the first level directly or the level list, sets up ads by
 * purchase state and sends day-1/day-2 retention events. The static helpers cover version scoring,
 * progress lookup, support mail and the privacy page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using static PriveLio.Context;
using PriveLio.Store;
using SeltaVex;
using Facebook.Unity;
using UnityEngine;

// CS: 시스템 로직 및 관리자
// Class: 해당 씬의 어떤 동작을 관리하는 로직
public class Director : SingletonMonoBehaviour<Director>
{
    /// <summary>
    /// Candidate postfixes for the data container; Awake picks one by the index BMTool returns for
    /// this count, and SetUnlockItem reads the chosen one back.
    /// </summary>
    public static string[] dataSets = new string[] { "A", "B", "D" };
    public static string[] spriteNames = new string[]
    {
        "bg_play_1","bg_play_2"
    };

    /// <summary>
    /// Track that BGMSetting checks and starts.
    /// </summary>
    private string bgmName = "bg_maintheme";

    /// <summary>
    /// Assigned in Awake from this GameObject; null before Awake runs, or if the component is not
    /// attached.
    /// </summary>
    public static TextMeshEx textMeshEx;

     // dataset을 홀수 개수로 했을 때 C에서 로켓이 깨지는 이슈가 있어서 따로 관리, 컨셉의 경우 세트를 홀수로 해야 14,21 레벨에 깨지는 templet이 셋팅될 수 있음
    public static int unlockRocketItem; 
    /// <summary>
    /// All four stay 0 until SetUnlockItem runs at the end of Awake.
    /// </summary>
    public static int unlockBombItem;
    public static int unlockLightningItem;
    public static int unlockRainbowItem;

    protected override void Awake()
    {
        Input.multiTouchEnabled = false;

        // The postfix is set before any other step reads the data container, including
        // InitLevelNumber and SetUnlockItem.
        int uniqueIndex = BMTool.GetUniqueIndex(dataSets.Length);
        DataContainer<Data.Root>.SetPostfix(dataSets[uniqueIndex]);

        Platform.Init();

        // ActivateApp only runs once the SDK is initialized, either right away or from the Init
        // completion callback.
        if (FB.IsInitialized == true)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }


        // Set here so they are in place before Start calls Scene.ChangeTo.
        Scene.TransitionName = "Delay";
        Scene.SceneChangeTime = 0.6f;
        Scene.EnableAndroidEscapeEvent = true;

        // 60fps 출력하기
        Application.targetFrameRate = 60;

        //playtomic
        string key = "_private";
        string url = "http://playtomic.studio.example:3000/";
        // The second argument is the app ID with a suffix appended.
        Playtomic.Initialize(BMPlatform.appID, BMPlatform.appID + key, url);

        // 레벨별로 번호를 부여한다. 파일 체크 등에 사용
        InitLevelNumber();

        // Resets the roulette flag and starts a new daily reward window if a day has passed.
        RewardVideoAd.Init();

        textMeshEx = gameObject.GetComponent<TextMeshEx>();

        SetUnlockItem();
    }

    /// <summary>
    /// Chooses unlock levels from the current postfix. "D" and "B" get the same set, "C" gets
    /// rocket 21 and bomb 14, and any other postfix falls through to the defaults; lightning is 19
    /// in every case. For example, postfix "A" matches no branch and gives 11, 7, 19, 14.
    /// </summary>
    public static void SetUnlockItem(){
        if(DataContainer<Data.Root>.GetPostfix() == "D"){
            unlockRocketItem = 6;
            unlockBombItem = 2;
            unlockLightningItem = 19;
            unlockRainbowItem = 12;
            return;
        }
        if(DataContainer<Data.Root>.GetPostfix() == "C"){
            unlockRocketItem = 21;
            unlockBombItem = 14;
            unlockLightningItem = 19;
            unlockRainbowItem = 12;
            return;
        }
        if(DataContainer<Data.Root>.GetPostfix() == "B"){
            unlockRocketItem = 6;
            unlockBombItem = 2;
            unlockLightningItem = 19;
            unlockRainbowItem = 12;
            return;
        }
        unlockRocketItem = 11;
        unlockBombItem = 7;
        unlockLightningItem = 19;
        unlockRainbowItem = 14;
    }

    void Start()
    {
        //clip채널을 동적으로 생성하는 부분. 필요한 clip에 따라서 값을 변경해준다.
        SetMaxChannelForClip();

        // Logs load time as seconds since startup, tagged "OUT".
        Handheld.StopActivityIndicator();
        DWATTLight.logEvent("LoadCompleteTime", new object[] {
            Time.realtimeSinceStartup.ToString(),"OUT"
        });

        //아이템 보유수커 변경시 콜백함수 등록
        Wallet.itemChangedCallback += OnChangedItem;

        //배경등, 번들준비
        StartCoroutine("CoWarmUpLevel");

        //최초 플레이 기록
        if(DataContainer<Data.Root>.Data.userdata.record.isFirstPlay == false){
            // The false check makes this a one-time write that is saved immediately.
            DataContainer<Data.Root>.Data.userdata.record.isFirstPlay = true;
            DataContainer<Data.Root>.Data.userdata.SaveContext();
        }

        //1페이지 잠김 해제. 에디터 테스트 시 잠김 해제를 하지 않은 경우
        if(DataContainer<Data.Root>.Data.packages[0].record.locked == true){
            // Level 0 is unlocked only inside this branch, so its lock is left alone when package
            // 0 is already open.
            DataContainer<Data.Root>.Data.packages[0].record.locked = false;
            DataContainer<Data.Root>.Data.packages[0].SaveContext();

            //1레벨 잠김 해제
            DataContainer<Data.Root>.Data.packages[0].levels[0].record.locked = false;
            DataContainer<Data.Root>.Data.packages[0].levels[0].SaveContext();
        }

        // A player who has not cleared level 0 goes straight into it, with editing off and no
        // bonus moves. Everyone else gets the BGM check and the level list. Background music is
        // only started on the second path here.
        if(DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear == false){            
            //최초 플레이 레벨로 설정
            DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
            DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.packages[0].levels[0];

            //인게임으로 진입
            Dictionary<string, object> pramas = new Dictionary<string, object>();
            pramas.Add("isEdit", false);
            pramas.Add("addMoveCount", 0);
            Scene.ChangeTo ("PlayScene",pramas);
        }
        else{
            //재생설정 체크
            BGMSetting();

            //스테이지 리스트로 진입
            Scene.ChangeTo("LevelScene",false,false);
        }

        // Non-purchasers get interstitial and video ads but no banner; only BannerCreate adds that
        // mode. On a first run, 180 is passed to SkipInterstitial.
        if (PriveLio.Store.UncleBill.IsRich == false)
        {
            AdManager.Run(AdManagerMode.Interstitial | AdManagerMode.Video); //인터스티셜 광고 오픈전, 오픈 후
            if (BMPlatform.isFirstRun == true)
            {
                AdManager.SkipInterstitial(180);
            }
        }
		else{
			//광고제거 구매자의 경우 기존에 이미 오픈한 내역이 있다면 제거
			AdManager.Stop();
		}

        // The first run stores the UTC start time. Each later launch takes the whole days elapsed,
        // truncated by the int cast, and reports on every launch while that count is 1 or 2.
        // Example: if the first run is at 10:00, a launch the next day at 09:00 is 23 hours, so 0
        // days and no event; one at 11:00 is 1 day and sends af_d1.
        if(BMPlatform.isFirstRun == true){
            PlayerPrefs.SetString("first_run_time", DateTime.UtcNow.ToString());           
            PlayerPrefs.Save();
        }
        else{
            string firstPlayTimeValue = PlayerPrefs.GetString("first_run_time", "");
            if (!string.IsNullOrEmpty(firstPlayTimeValue) == true)
            {
                DateTime dt = DateTime.Parse(firstPlayTimeValue);
                int totalDays = (int)(DateTime.UtcNow - dt).TotalDays;
                if (totalDays == 1)
                {
                    AppsFlyer.trackRichEvent("af_d1", new System.Collections.Generic.Dictionary<string, string>() { { "af_d1", "1" } });
                }
                else if (totalDays == 2)
                {
                    AppsFlyer.trackRichEvent("af_d2", new System.Collections.Generic.Dictionary<string, string>() { { "af_d2", "1" } });
                }
            }
        }
    }

    // 자주 사용되는 오브젝트는 폴링해놓자. 코루틴으로 테스트
    IEnumerator CoWarmUpLevel(){
     	// Six passes requesting 5, 10, up to 30 bubbles, with one pass per frame so the pooling
     	// work is spread out rather than done in a single frame.
     	for(int i = 0; i < 6; ++i){
            BMPool.WarmUpItem("Bubble", (i+1) * 5);
            yield return null;
        }
    }

	//레벨 순서대로 번호를 지정함. 파일 체크 등에 사용
    public static  void InitLevelNumber()
    {
        // Numbers levels zero-based across all packages in array order and sets each package's
        // index. For example, two packages of three levels give 0 to 2 and 3 to 5.
        // GetLastLevelNumber and OnChangedItem read these numbers, so this must run first.
        int levelNumber = 0;
        for (int j = 0; j < DataContainer<Data.Root>.Data.packages.Length; ++j)
        {
            DataContainer<Data.Root>.Data.packages[j].index = j;
            for (int i = 0; i < DataContainer<Data.Root>.Data.packages[j].levels.Length; ++i)
            {
                DataContainer<Data.Root>.Data.packages[j].levels[i].levelNumber = levelNumber++;
            }
        }
    }

    /// <summary>
    /// Combines major, minor and patch as major*10000 + minor*100 + patch, so "1.2.3" gives 10203.
    /// It returns -1 when there are fewer than three parts or any of the first three is not an
    /// integer; parts after the third are ignored.
    /// </summary>
    public static int GetVersionScore(string versionText)
    {
        int[] val = new int[3];
        string[] vers = versionText.Split('.');
        int score = -1;
        if (
                vers.Length >= 3 &&
                int.TryParse(vers[0], out val[0]) &&
                int.TryParse(vers[1], out val[1]) &&
                int.TryParse(vers[2], out val[2])
            )
        {
            score = (val[0] * 10000) + (val[1] * 100) + (val[2]);
        }
        return score;
    }

    public void BGMSetting()
    {
        // The IsPlaying check keeps the track from restarting when returning to the level list
        // while it is already playing.
        if (BMSoundHelper.EnableBGM)
        {
            //BGM강제 재생
            if(BMSoundHelper.IsPlaying(this.bgmName) == false)
            {
                BMSoundHelper.PlayBGM(this.bgmName, 0, true,true);
            }
        }
        else
        {
            BMSoundHelper.StopBGM(0, true, 0.5f);
        }
    }

	// 클립이 너무 많이 플레이되면 오디오에 대한 리소스가 부족하다는 오류 발생한다. 최초 실행 시 clip의 플레이 수를 제한하도록 설정
    private void SetMaxChannelForClip()
    {
        BMSound.Instance.warnOnSkip = false; //Clip 채널 부족하다는 메시지 출력안함.

        // Per-clip limits on simultaneous plays: water bomb allows 8, reward_get only 1.
        BMSoundHelper.SetMaxChannelForClip("bubble_pop1", 5); //버블 터지는 음. 동시에 버블 튕겨내거나 팽팽구슬 충돌할 때 등
        BMSoundHelper.SetMaxChannelForClip("bubble_fall", 3); //버블 합쳐지는 음
        BMSoundHelper.SetMaxChannelForClip("54_common fill", 3); //패널 켜질 때
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles1", 2);
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles2", 2);
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles3", 2);
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles4", 2);
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles5", 2);
        BMSoundHelper.SetMaxChannelForClip("clear_bubbles6", 2);
        BMSoundHelper.SetMaxChannelForClip("common_getcoin", 5);
        BMSoundHelper.SetMaxChannelForClip("reward_get", 1);
        BMSoundHelper.SetMaxChannelForClip("bubble_waterbomb", 8);
    }

    /// <summary>
    /// Runs on every wallet change. Purchasers have ads stopped each time. Two one-time coin events
    /// follow, and each clears its flag and saves, so it fires once. FirstCoinPoor fires on the
    /// first spend that leaves under 100 coins; FirstUseCoin fires on the first spend of any size.
    /// Both can fire on the same spend.
    /// </summary>
    private void OnChangedItem(InventoryItem item, int count)
    {
        //광고제거 구매자의 경우 기존에 이미 오픈한 내역이 있다면 제거
        if (PriveLio.Store.UncleBill.IsRich == true)
            BannerDestroy();

        //본 게임을 시작하고 코인을 차감하는 이벤트가 발생했을 때
        //아직 한번도 사용하지 않은 여유코인 보유자가 코인을 100개 미만으로 보유한 잔액으로 게임을 진행하고
        //최초 차감 되었다면 스테이지 번호를 전송한후 기록을 다시 되돌림
        var record = DataContainer<Data.Root>.Data.userdata.record;
        if (record.isFirstCoinPoor == true && item.id.Equals("coin") == true && count < 0 && Wallet.GetItemCount("coin") < 100)
        {
            DWATTHelper.logEvent("FirstCoinPoor", new object[] { string.Format("Level_{0}", GetLastLevelNumber()), Wallet.GetItemCount("coin") });
            record.isFirstCoinPoor = false;
            DataContainer<Data.Root>.Data.userdata.SaveContext();
        }
        if (record.isFirstUseCoin == true && item.id.Equals("coin") == true && count < 0)
        {
            // Reported as 1-based: if the current level has levelNumber 4, this gives "Level_5";
            // with no current level it falls back to GetLastLevelNumber.
            int level = DataContainer<Data.Root>.Data.currentLevel != null ? DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1 : GetLastLevelNumber();
            DWATTHelper.logEvent("FirstUseCoin", new object[] { string.Format("Level_{0}", level) });
            record.isFirstUseCoin = false;
            DataContainer<Data.Root>.Data.userdata.SaveContext();
        }
    }
    /// <summary>
    /// Takes the last unlocked package in array order, then the last unlocked level inside it, and
    /// returns that levelNumber + 1. Example: package 1 with levels numbered 10 to 19, of which 10
    /// to 12 are unlocked, gives 13. It returns 0 when no package is unlocked, or when the chosen
    /// package has no unlocked level.
    /// </summary>
    public static int GetLastLevelNumber()
    {
        Data.Package lastPackage = null;
        for (int i = 0, count = DataContainer<Data.Root>.Data.packages.Length; i < count; ++i)
        {
            if (DataContainer<Data.Root>.Data.packages[i].record.locked == false)
            {
                lastPackage = DataContainer<Data.Root>.Data.packages[i];
            }
        }
        if (lastPackage == null)
        {
            return 0;
        }

        int clearLevelCount = 0;
        for (int i = 0; i < lastPackage.levels.Length; ++i)
        {
            if (lastPackage.levels[i].record.locked == false)
            {
                clearLevelCount = lastPackage.levels[i].levelNumber + 1;
            }
        }
        return clearLevelCount;
    }
    public static void BannerCreate()
    {
        // Unlike the non-purchaser setup in Start, this includes the banner mode.
        AdManager.Run(AdManagerMode.Banner | AdManagerMode.Interstitial | AdManagerMode.Video);
    }

    public static void BannerDestroy()
    {
        AdManager.Stop();
    }

    /// <summary>
    /// The alarm is registered whenever the app goes to the background as well as on quit.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            BunnyPopAlarm.RegisterAlarm();
        }
    }

    void OnApplicationQuit()
    {
        BunnyPopAlarm.RegisterAlarm();
    }

    /// <summary>
    /// Builds a support mail whose body carries the ad ID, app ID, version, OS and pub ID, then
    /// opens it as a mailto link. The recover point is set just before the app is left.
    /// </summary>
    public static void SendFeedback()
    {
        string adid = Profile.ADID;
        string app_version = NativeInterface.GetBundleVersion();
        string os = Application.platform.ToString();
        string appid = BMPlatform.appID.Replace(" ", "");
        string pubid = GetPubId();

        Debug.Log(pubid);

        string subject = "HappyBubble";

        string body = string.Format
        (
            "How can we help?\n\n\n\n\n\n**************************\nadid : {0}\nappid : {1}\napp_version : {2}\nos : {3}\npubid : {4}\n**************************",
            adid,
            appid,
            app_version,
            os,
            pubid
        );

        body = EscapeURL(body);

        string url = "mailto:help@studio.example?subject=" + subject + "&body=" + body;

        Platform.SetRecoverPoint("support");
        Application.OpenURL(url);
    }
    private static string EscapeURL(string url)
    {
        // Form encoding writes spaces as '+'; the swap to %20 keeps mail clients from showing them
        // as plus signs.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Splits the bundle identifier on dots. A "kr" prefix takes the third part and a "com" prefix
    /// the second, so "com.pub.game" gives "pub"; any other prefix gives an empty string.
    /// </summary>
    private static string GetPubId()
    {
        string identifier = NativeInterface.GetBundleIdentifier();

        char[] splitchar = { '.' };
        string[] splitList = identifier.Split(splitchar);

        string pubid = "";

        if (splitList[0] == "kr")
        {
            pubid = splitList[2];
        }
        else if (splitList[0] == "com")
        {
            pubid = splitList[1];
        }

        return pubid;
    }

    public static void ShowPrivacyPolicyNotice()
    {
        string url = "http://studio.example/privacy.htm";
        // The recover point is set before opening the page in the browser.
        Platform.SetRecoverPoint("privacypolicynotice");
        Application.OpenURL(url);
    }


    private static bool sendTokenToAppsFlyer = false;

}
