/*
 * Drives several library features on the simulated engine host: quest state changes and rewards,
 * the daily reward day count, a match run against the editor implementation, match packet
 * encoding, a paged scroll view's page callbacks, and theme switching on a sprite. Each instance
 * resets the host and points it at its own temporary prefs folder, which Dispose deletes. Static
 * settings and hooks outlive the test instance, so they are put back where they were changed:
 * DailyReward's switches in Dispose, the quest hook at the end of its test, and the match event
 * handlers in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PriveLio;
using PriveLio.MultiPlayer;
using PriveLio.MultiPlayer.Editor;
using PriveLio.MultiPlayer.GPGS;
using PriveLio.Quest;
using UnityEngine;
using Xunit;

public class RestTests : IDisposable
{
    /// <summary>
    /// A new GUID in "N" form (32 hex digits, no dashes) gives each test instance its own folder,
    /// so prefs written by one test are not read by another.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "resttests-" + Guid.NewGuid().ToString("N"));

    public RestTests()
    {
        // Reset runs before the folder is assigned, so the new folder is set on the freshly reset
        // host.
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
    }

    /// <summary>
    /// DailyReward's switches are static, so a test that flips them would leave them changed for
    /// the next test; HOUR_24 is the mode the daily reward test treats as its starting point.
    /// </summary>
    public void Dispose()
    {
        DailyReward.isProgressive = false;
        DailyReward.isRepeatDailyReward = false;
        DailyReward.timeType = DailyReward.TIME_TYPE.HOUR_24;
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    /// <summary>
    /// A test quest that takes its id and achieved flag from static fields at creation, because
    /// AddComponent accepts no arguments, and counts how often tracking begins and ends; it always
    /// pays 5 "coin".
    /// </summary>
    class CoinQuest : Quest
    {
        public static string nextId;
        public static bool nextAchieved;
        /// <summary>
        /// Field initializers run inside AddComponent, so nextId and nextAchieved must be set
        /// before the component is added; AddQuest does that.
        /// </summary>
        public string id = nextId;
        public bool achieved = nextAchieved;
        public int began, ended;
        public override int GroupIndex { get { return 0; } }
        public override int Index { get { return 0; } }
        public override string Title { get { return id; } }
        public override string Description { get { return id; } }
        public override string RewardItemName { get { return "coin"; } }
        public override int RewardCount { get { return 5; } }
        public override string ID { get { return id; } }
        protected override bool IsAchieved { get { return achieved; } }
        public override void BeginTracking() { began++; }
        public override void EndTracking() { ended++; }
    }

    /// <summary>
    /// Sets the statics and then adds the component to a new object named after the id; the test
    /// finds the quest by id and sees BeginTracking already called right after this returns.
    /// </summary>
    static CoinQuest AddQuest(string id, bool achieved = false)
    {
        CoinQuest.nextId = id;
        CoinQuest.nextAchieved = achieved;
        return new GameObject(id).AddComponent<CoinQuest>();
    }

    [Fact]
    public void QuestStateMovesForwardAndPaysOnce()
    {
        new GameObject("Platform").AddComponent<UncleBillContext>();
        var banners = new List<Quest>();
        // The hook records the quest and returns an empty enumerator, so whatever iterates it
        // finishes at once.
        QuestManager.OnAchievedQuest = q => { banners.Add(q); return Enumerable.Empty<object>().GetEnumerator(); };

        var quest = AddQuest("q1");
        Assert.Same(quest, QuestManager.GetQuestWithID("q1"));
        Assert.Equal(1, quest.began);

        quest.State = STATE.ACHIEVED;
        // State only moves forward: going back to TRACKING after ACHIEVED is ignored, and
        // EndTracking runs exactly once.
        quest.State = STATE.TRACKING;
        Assert.Equal(STATE.ACHIEVED, quest.State);
        Assert.Equal(1, quest.ended);
        Assert.Equal(1, QuestManager.AchievedCount);
        // The achieved callback is not made inside the state setter; it arrives only after the
        // host steps a frame.
        EngineHost.Step();
        Assert.Equal(new Quest[] { quest }, banners);

        quest.State = STATE.REWARDED;
        // Setting REWARDED a second time pays nothing more: the wallet holds 5 coins, not 10.
        quest.State = STATE.REWARDED;
        Assert.Equal(5, Wallet.GetItemCount("coin"));
        Assert.Equal(1, QuestManager.RewardedCount);
        // The saved prefs key holds the state's number, 2 for REWARDED.
        Assert.Equal(2, PlayerPrefs.GetInt("BM_QUEST_q1"));

        // saved progress and an already met goal start without tracking
        var again = AddQuest("q1");
        // q1 already has saved progress and q2 reports achieved at creation, so neither calls
        // BeginTracking, and q2 starts as ACHIEVED.
        var met = AddQuest("q2", true);
        Assert.Equal(0, again.began + met.began);
        Assert.Equal(STATE.ACHIEVED, met.State);

        // an unregistered quest is not handled until it registers again
        var other = AddQuest("q3");
        // Unregistering ends tracking once; the later ACHIEVED change leaves the ended count at 1
        // because the manager no longer handles this quest.
        QuestManager.Unregister(other);
        Assert.Equal(1, other.ended);
        other.State = STATE.ACHIEVED;
        Assert.Equal(1, other.ended);
        QuestManager.Register(other);
        // Once registered again, the reward is paid: 5 earlier plus 5 here makes 10.
        other.State = STATE.REWARDED;
        Assert.Equal(10, Wallet.GetItemCount("coin"));
        // The hook is static, so it is cleared before the next test runs.
        QuestManager.OnAchievedQuest = null;
    }

    static void ClaimedAt(DateTime time)
    {
        // InvariantCulture keeps "/" and ":" literal, since in a custom format they would
        // otherwise become the current culture's separators.
        PlayerPrefs.SetString("PriveLioDailyRewardDateTime", time.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
    }

    [Fact]
    public void DailyRewardDayFollowsTheDaysPassed()
    {
        // With no saved claim the player is on day 1 and may claim now.
        Assert.True(DailyReward.IsRewardDay());
        Assert.Equal(1, DailyReward.GetRewardDay());
        // Marking day 1 records both the mark and the claim time, so the same day is no longer a
        // reward day.
        DailyReward.MarkTodayReward();
        Assert.True(DailyReward.HasRecivedReward(1));
        Assert.False(DailyReward.IsRewardDay());

        // a claim late yesterday: the next calendar day is open, 24 hours are not up
        ClaimedAt(DateTime.Today.AddSeconds(-1));
        // In HOUR_24 mode one second before midnight is not 24 hours ago, while DAY_1 counts the
        // calendar day that has passed and opens day 2.
        Assert.False(DailyReward.IsRewardDay());
        DailyReward.timeType = DailyReward.TIME_TYPE.DAY_1;
        Assert.True(DailyReward.IsRewardDay());
        Assert.Equal(2, DailyReward.GetRewardDay());
        DailyReward.timeType = DailyReward.TIME_TYPE.HOUR_24;

        ClaimedAt(DateTime.Now.AddHours(-25));
        // 25 hours after the day 1 claim is one full day later, so day 2 is due.
        Assert.Equal(2, DailyReward.GetRewardDay());
        DailyReward.MarkTodayReward();
        Assert.True(DailyReward.HasRecivedReward(2));

        // missed days are skipped, unless progressive
        ClaimedAt(DateTime.Now.AddDays(-3).AddHours(-1));
        // Claimed on day 2 and then 3 days and an hour pass: 2 + 3 gives day 5. In progressive
        // mode the missed days don't count, so the next day is 3.
        Assert.Equal(5, DailyReward.GetRewardDay());
        DailyReward.isProgressive = true;
        Assert.Equal(3, DailyReward.GetRewardDay());
        DailyReward.isProgressive = false;

        // past the last day: over, or back to day 1 with the marks cleared
        ClaimedAt(DateTime.Now.AddDays(-7));
        // Seven days after the day 2 claim runs past the final day: -1 means the reward run is
        // over. With repeat on, the count restarts at day 1 and the marks are cleared.
        Assert.Equal(-1, DailyReward.GetRewardDay());
        DailyReward.isRepeatDailyReward = true;
        Assert.Equal(1, DailyReward.GetRewardDay());
        Assert.False(DailyReward.HasRecivedReward(1));
    }

    [Fact]
    public void EditorMatchRunsFromOpenToFin()
    {
        var sent = new List<object>();
        var recv = new List<object>();
        var fin = new List<object>();
        var closed = new List<bool>();
        Action<object> onSend = m => sent.Add(m), onRecv = m => recv.Add(m), onFin = m => fin.Add(m);
        Action<bool> onClose = o => closed.Add(o);
        // The match events are static, so the handlers are removed in the finally block even when
        // an assertion fails.
        Match.OnSend += onSend; Match.OnRecv += onRecv; Match.OnFin += onFin; Match.OnClose += onClose;
        try
        {
            // The editor implementation has to be active before Open; Open reports its result
            // through the callback only after the host runs frames, up to 2 seconds here.
            Match.SetActive(new MatchEditor101());
            bool? opened = null;
            Match.Open(3, ok => opened = ok);
            Assert.True(EngineHost.RunUntil(() => opened != null, 2));
            Assert.True(opened.Value && Match.IsOpen && Match.IsMaster);
            // The variant passed to Open is kept as gameVariant, and the editor side opens as
            // master.
            Assert.Equal(3, Match.gameVariant);

            Match.User opponent = null;
            object readyMessage = null;
            // The editor opponent answers Ready with the same user data and message it was sent,
            // so the opponent's userData is "me" and the message is {1, 2}; the state then moves
            // to PLAY.
            Match.Ready("me", new[] { 1, 2 }, (user, msg) => { opponent = user; readyMessage = msg; });
            Assert.True(EngineHost.RunUntil(() => opponent != null, 2));
            Assert.Same(Match.Opponent, opponent);
            Assert.Equal("me", opponent.userData);
            Assert.Equal(new[] { 1, 2 }, readyMessage);
            Assert.Equal(MatchImplBase.STATE.PLAY, MatchImplBase.State);

            // OnSend fires at once during Send, while the echoed message arrives through OnRecv
            // only after frames run.
            Match.Send("shot");
            Assert.Equal(new object[] { "shot" }, sent);
            Assert.True(EngineHost.RunUntil(() => recv.Count == 1, 2));
            Assert.Equal("shot", recv[0]);

            // Fin raises OnFin immediately and puts the match in FIN.
            Match.Fin("score");
            Assert.Equal(new object[] { "score" }, fin);
            Assert.Equal(MatchImplBase.STATE.FIN, MatchImplBase.State);

            bool? rematch = null;
            // An accepted rematch returns the match to OPENED and clears both players' ready
            // flags.
            Match.ReMatch(true, r => rematch = r);
            Assert.True(EngineHost.RunUntil(() => rematch != null, 2));
            Assert.True(rematch.Value);
            Assert.Equal(MatchImplBase.STATE.OPENED, MatchImplBase.State);
            Assert.False(Match.Me.ready || Match.Opponent.ready);

            // Close passes its flag to OnClose, and the host log must contain no line starting
            // with "Exception" from the whole run.
            Match.Close(false);
            Assert.Equal(new[] { false }, closed);
            Assert.False(Match.IsOpen);
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }
        finally
        {
            Match.OnSend -= onSend; Match.OnRecv -= onRecv; Match.OnFin -= onFin; Match.OnClose -= onClose;
        }
    }

    [Fact]
    public void PacketsRoundTripAndPlayGamesRefusesWithoutSignIn()
    {
        var packet = new MatchImplBase.ReadyPacket { userData = new Match.User { userData = "me", ready = true }, message = new[] { 7, 8 } };
        // The packet type is written as the first byte and the payload after it, so reading starts
        // at offset 1.
        byte[] bytes = MatchImplBase.ObjectToByteArray((byte)PACKET.READY, packet);
        Assert.Equal((byte)PACKET.READY, bytes[0]);
        var back = Assert.IsType<MatchImplBase.ReadyPacket>(MatchImplBase.ByteArrayToObject(bytes, 1));
        Assert.Equal("me", ((Match.User)back.userData).userData);
        Assert.Equal(new[] { 7, 8 }, back.message);
        // the rematch answer reads back too, but a packet naming a type the game doesn't send is refused
        Assert.Equal(1, MatchImplBase.ByteArrayToObject(MatchImplBase.ObjectToByteArray((byte)PACKET.REMATCH, 1), 1));
        // plain data a caller hands to Ready or Send reads back whole: a dictionary, a list
        var dictionaryPacket = new MatchImplBase.ReadyPacket { userData = new Match.User { userData = "carol", ready = true, rematchAnswer = 2 }, message = new Dictionary<string, int> { { "x", 1 } } };
        var dictionaryBack = Assert.IsType<MatchImplBase.ReadyPacket>(MatchImplBase.ByteArrayToObject(MatchImplBase.ObjectToByteArray((byte)PACKET.READY, dictionaryPacket), 1));
        // rematchAnswer and the dictionary's entries both survive the round trip.
        Assert.Equal(2, ((Match.User)dictionaryBack.userData).rematchAnswer);
        Assert.Equal(1, ((Dictionary<string, int>)dictionaryBack.message)["x"]);
        Assert.Equal(new List<string> { "a" }, MatchImplBase.ByteArrayToObject(MatchImplBase.ObjectToByteArray((byte)PACKET.PLAY, new List<string> { "a" }), 1));
        byte[] other = MatchImplBase.ObjectToByteArray((byte)PACKET.PLAY, new Version(1, 2));
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => MatchImplBase.ByteArrayToObject(other, 1));

        // Without sign-in the Play Games implementation reports false from Open and leaves the
        // state at NONE.
        Match.SetActive(new MatchGPGS101());
        bool? opened = null;
        Match.Open(0, ok => opened = ok);
        Assert.True(EngineHost.RunUntil(() => opened != null, 2));
        Assert.False(opened.Value);
        Assert.Equal(MatchImplBase.STATE.NONE, MatchImplBase.State);
    }

    [Fact]
    public void ScrollPageReportsThePagesThatComeAndGoAsPagesAreRemoved()
    {
        // Each page is as wide as the 720-wide view, so exactly one page fills it at a time.
        static RectTransform Rect(string name, Transform parent, float width)
        {
            var rt = new GameObject(name).AddComponent<RectTransform>();
            if (parent != null) rt.SetParent(parent, false);
            rt.sizeDelta = new Vector2(width, 400);
            return rt;
        }
        RectTransform view = Rect("View", null, 720), content = Rect("Content", view, 720);
        foreach (string page in new[] { "A", "B", "C" }) Rect(page, content, 720);
        view.gameObject.AddComponent<UnityEngine.UI.ScrollRect>().content = content;
        var scroll = view.gameObject.AddComponent<UScrollPage>();
        var seen = new List<string>();
        // Each entry is a sign, the index reported and the page name: "+" when a page appears, "-"
        // when it disappears.
        scroll.onAppearPage = (i, page) => seen.Add("+" + i + page.name);
        scroll.onDisappearPage = (i, page) => seen.Add("-" + i + page.name);

        scroll.CurrentIndex = 2;
        // The host steps a frame after each change before the callbacks are checked.
        EngineHost.Step();
        scroll.RemovePage(2);           // the last page, in view: B comes in
        EngineHost.Step();
        scroll.RemovePage(0);           // B, still in view, is page 0 now
        EngineHost.Step();
        Assert.Equal(new[] { "+2C", "-0A", "+1B" }, seen);
    }

    [Fact]
    public void ThemeAppliesToAThemedSprite()
    {
        // "Default" exists and is the starting theme.
        Assert.True(BMThemeHelper.ContainsTheme("Default"));
        Assert.Equal("Default", BMThemeHelper.ThemeName);

        // Both collections hold the same sprite names in the same order, so switching collections
        // keeps "duck" at id 1.
        tk2dSpriteCollectionData Collection(string name)
        {
            var data = new GameObject(name).AddComponent<tk2dSpriteCollectionData>();
            data.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "bg" }, new tk2dSpriteDefinition { name = "duck" } };
            return data;
        }
        var day = Collection("day");
        var night = Collection("night");
        var go = new GameObject("Duck");
        go.transform.localPosition = new Vector3(1, 2, 0);
        var sprite = go.AddComponent<tk2dSprite>();
        sprite.SetSprite(day, "duck");
        var themed = go.AddComponent<BMThemeSprite>();
        // With useOffset on, a theme item's offset is added to the local position: (1, 2) plus
        // (0.5, -1) gives (1.5, 1).
        themed.useOffset = true;
        themed.themeItems = new[]
        {
            new ThemeItemSprite { themeName = "Default", collection = day },
            new ThemeItemSprite { themeName = "Night", collection = night, color = Color.blue, offset = new Vector2(0.5f, -1) },
            new ThemeItemSprite { themeName = "Hidden", enabled = false },
        };

        // Assigning ThemeName applies the theme to the existing themed sprite at once, with no
        // frame step.
        BMThemeHelper.ThemeName = "Night";
        Assert.Same(night, sprite.Collection);
        Assert.Equal(1, sprite.spriteId);
        Assert.Equal(Color.blue, sprite.color);
        Assert.Equal(new Vector3(1.5f, 1, 0), go.transform.localPosition);

        BMThemeHelper.ThemeName = "Hidden";
        // A disabled theme item deactivates the GameObject; going back to Default reactivates it,
        // restores the day collection and removes the offset, leaving (1, 2, 0).
        Assert.False(go.activeSelf);
        BMThemeHelper.ThemeName = "Default";
        Assert.True(go.activeSelf);
        Assert.Same(day, sprite.Collection);
        Assert.Equal(new Vector3(1, 2, 0), go.transform.localPosition);
    }
}
