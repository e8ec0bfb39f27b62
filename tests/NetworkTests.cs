/*
 * Runs the game against an in-process GameServerHost on a free port, which each test instance
 * starts in its constructor and stops in Dispose; the server's URL is passed through an
 * environment variable. BecomePlayer restarts the game with a data folder and Facebook user chosen
 * per player id, so two players keep separate saved data, and LogIn adds the Settings login on top
 * of it. Server answers arrive on other threads, so WaitFor steps frames until a condition holds,
 * failing after 10 s of real time. Rows and Texts read the ranking and gift lists from the active
 * TMP texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Login, friends, ranking, hearts, the gift box and score upload against the game server
/// stand-in, started in-process on a free port; GAME_SERVER_URL points the game at it. Two players
/// are two data folders and two Facebook stand-in users.
/// </summary>
public class NetworkTests : TestGame, IDisposable
{
    const string PlayerA = "100000000000001";
    const string PlayerB = "100000000000002";

    /// <summary>
    /// A new server is made for each test, because xUnit creates a new class instance for every
    /// test.
    /// </summary>
    readonly GameServerHost server = new GameServerHost(FreePort());

    public NetworkTests()
    {
        server.Start();
        // The base URL is set before any test code loads a scene, so every request in the test
        // goes to this server.
        Environment.SetEnvironmentVariable(HttpClientBuilder.BaseUrlEnvironmentVariable, server.Url);
    }

    public new void Dispose()
    {
        // This class lists IDisposable itself, so its own Dispose is the one called. It first runs
        // the base cleanup, then stops the server and clears the three environment variables so
        // the next test starts without them.
        base.Dispose();
        server.Stop();
        foreach (string name in new[] { HttpClientBuilder.BaseUrlEnvironmentVariable, FB.UserIdVariable, FB.FirstNameVariable })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
    }

    [Fact]
    public void SettingsLoginSavesTheServersUserAndSyncsFriends()
    {
        LogIn(PlayerA, "Ann");
        FreshSingletons();
        UserInfo user = LoginHelper.GetLoginUserInfo();
        // The saved user carries the id and name the server returned and an avatar URL under the
        // server's base URL, not the Facebook values passed in.
        Assert.Equal(new[] { "1", "Ann One", server.Url + "avatar/1" }, new[] { user.Id, user.Name, user.Picture });
        NoErrors();
    }

    [Fact]
    public void TheRankingsLoginDialogLogsInAGuest()
    {
        Load("Home");
        Click("leaderBoardBtn");
        // Logged out, the ranking shows only the player's own row with score 0.
        Assert.Equal(new[] { "You 0" }, Rows());
        Click("playWithFriendsBtn");
        Click("guestBtn");
        WaitFor(() => LoginHelper.IsLoggedIn());
        Wait(1);
        UserInfo guest = LoginHelper.GetLoginUserInfo();
        // A guest login also gets a server-issued id and is stored with AuthType.Guest, and the
        // friends login button goes away.
        Assert.Equal(new object[] { "1", "Guest", AuthType.Guest }, new object[] { guest.Id, guest.Name, guest.AuthType });
        Assert.Null(Named("playWithFriendsBtn"));
        NoErrors();
    }

    [Fact]
    public void LogoutForgetsTheUserAndClearsTheRanking()
    {
        LogIn(PlayerB, "Bea");
        LogIn(PlayerA, "Ann");
        Click("leaderBoardBtn");
        WaitFor(() => Rows().Length == 2);
        Click("settingBtn");
        Click("logoutBtn");
        Assert.False(LoginHelper.IsLoggedIn());
        // Logging out empties the stored login, and the ranking falls back to the single own row
        // and shows the login button again.
        Assert.Equal("", PlayerPrefs.GetString(LoginHelper.PREF_KEY));
        Assert.Equal(new[] { "You 0" }, Rows());
        Assert.NotNull(Named("playWithFriendsBtn"));
        NoErrors();
    }

    [Fact]
    public void FriendsAreUploadedAtMostOnceIn300Seconds()
    {
        LogIn(PlayerA, "Ann");
        // 299 s ago is inside the 300 s window, so no upload happens during the half second that
        // follows and the stamp stays the same.
        int recent = Utils.TimeUtil.GetCurrentUnixTimeStamp() - 299;
        PlayerPrefs.SetInt("user_upload_friends_last_time", recent);
        Load("Home");
        RealWait(0.5f);
        Assert.Equal(recent, PlayerPrefs.GetInt("user_upload_friends_last_time"));
        // Moving the stamp to 301 s ago allows the next Home load to upload the friends and write
        // a newer stamp.
        PlayerPrefs.SetInt("user_upload_friends_last_time", recent - 2);
        Load("Home");
        WaitFor(() => PlayerPrefs.GetInt("user_upload_friends_last_time") > recent);
    }

    /// <summary>
    /// A plays and sends B a heart; B sees A's score above B's own row and claims the heart as a life.
    /// </summary>
    [Fact]
    public void AFriendsScoreShowsInTheRankingAndTheirHeartBecomesALife()
    {
        LogIn(PlayerB, "Bea");
        LogIn(PlayerA, "Ann");
        // Finishing a round with 1234 through the game-finish dialog is how the first player's
        // score gets to the server.
        GameSession.StartSession(null);
        GameFinishDialog.ShowDialog(new ScoreInfo { score = 1234 }, false, false);
        Key(KeyCode.Escape);
        Click("leaderBoardBtn");
        WaitFor(() => Rows().Length == 2);
        Click("sendHeartBtn");
        Click("okBtn");
        WaitFor(() => Named("txtMessage") != null);
        Assert.Equal("Heart Sent!", TextOf("txtMessage"));

        BecomePlayer(PlayerB, "Bea");
        Click("leaderBoardBtn");
        WaitFor(() => Rows().Length == 2);
        // The second player sees the friend's uploaded score above their own row, formatted with
        // separators.
        Assert.Equal(new[] { "Ann One 1,234", "You 0" }, Rows());
        Key(KeyCode.Escape);
        Click("giftBtn");
        WaitFor(() => Named("checkBtn") != null);
        Assert.Equal("Ann One", TextOf("nameText"));
        int lives = AccountRecord.Instance.Energy;
        Click("checkBtn");
        // Claiming the heart in the gift box adds exactly one life, and its check button then
        // disappears.
        WaitFor(() => AccountRecord.Instance.Energy == lives + 1);
        Wait(1);
        Assert.Null(Named("checkBtn"));
    }

    [Fact]
    public void TheGiftBoxListsTicketsSentToTheMailAndClaimsThem()
    {
        Load("Home");
        TicketManager.Instance.SendCoinTicketToMail(2, 0);
        TicketManager.Instance.SendTimeTicketToMail(1, 1);
        Click("giftBtn");
        // Tickets sent to the mail are listed in the gift box in the order they were sent.
        Assert.Equal(new[] { "You got 2 coin ticket", "You got 1 time ticket" }, Texts("giftsNameText"));
        Click("checkBtn");
        Assert.Equal(new[] { "You got 2 coin ticket" }, Texts("giftsNameText"));
        Assert.Equal(1, TicketManager.Instance.TimeTicket);
        // Claiming removes the entry both from the screen and from the local_gifts JSON array
        // saved in PlayerPrefs, which leaves one.
        Assert.Equal(1, SimpleJSON.JSONNode.Parse(PlayerPrefs.GetString("local_gifts")).Count);
        NoErrors();
    }

    [Fact]
    public void WebRawImageDownloadsAPictureAndAFailedDownloadKeepsTheBlank()
    {
        string pictureUrl = "http://127.0.0.1:" + FreePort() + "/";
        var pictures = new HttpListener();
        pictures.Prefixes.Add(pictureUrl);
        pictures.Start();
        // The listener answers the first request only. OnlyOnRanToCompletion keeps the handler
        // from running when Close ends the pending wait.
        pictures.GetContextAsync().ContinueWith(context =>
        {
            context.Result.Response.OutputStream.Write(new byte[] { 137, 80, 78, 71 }, 0, 4);
            context.Result.Response.Close();
        }, TaskContinuationOptions.OnlyOnRanToCompletion);
        var log = new StringWriter();
        Debug.Output = log;
        var blank = new Texture2D();
        var loaded = new GameObject("loaded").AddComponent<WebRawImage>();
        var failed = new GameObject("failed").AddComponent<WebRawImage>();
        failed.texture = blank;

        loaded.SetWebSprite(pictureUrl + "ann.png");
        failed.SetWebSprite(server.Url + "no/picture.png");
        // Both downloads are awaited together: the served one sets a texture, and the one the game
        // server cannot serve logs the failure.
        WaitFor(() => loaded.texture != null && log.ToString().Contains("avatar download failed"));
        pictures.Close();
        // A loaded texture is named after its URL, and a failed download leaves the texture that
        // was already set.
        Assert.Equal(pictureUrl + "ann.png", loaded.texture.name);
        Assert.Same(blank, failed.texture);
    }

    // Error paths

    [Fact]
    public void WithTheServerDownLoginFailsWithAMessage()
    {
        // With the server stopped before login, the request fails and an error message is shown
        // instead.
        server.Stop();
        Load("Home");
        Click("settingBtn");
        Click("loginBtn");
        WaitFor(() => Named("txtMessage") != null);
        Wait(1);
        Assert.Equal("Login fail, please try again!", TextOf("txtMessage"));
        Assert.False(LoginHelper.IsLoggedIn());
    }

    [Fact]
    public void ASecondHeartToTheSameFriendWithinTheHourIsRefused()
    {
        LogIn(PlayerB, "Bea");
        LogIn(PlayerA, "Ann");
        // Player B logged in first and so holds server id "1". A recorded heart to that id hides
        // the send button in A's ranking.
        GiftManager.Instance.SaveSendHeartTime("1");
        Click("leaderBoardBtn");
        WaitFor(() => Rows().Length == 2);
        Assert.Null(Named("sendHeartBtn"));
        Assert.False(GiftManager.Instance.CanSendHeart("1"));
    }

    [Fact]
    public void TheCachedRankingShowsBeforeTheFreshOne()
    {
        LogIn(PlayerB, "Bea");
        LogIn(PlayerA, "Ann");
        Click("leaderBoardBtn");
        WaitFor(() => Rows().Length == 2);
        Key(KeyCode.Escape);
        bool uploaded = false;
        // Uploading 500 for id "1" changes player B's score on the server only, so the next
        // ranking differs from the cached one.
        new ApiUploadScore(Named("MainController")) { OnSuccess = body => uploaded = true }.Request(new UserInfo { Id = "1" }, 500);
        WaitFor(() => uploaded);

        Program.Click("leaderBoardBtn");
        // Up to 60 frames are run with no sleep. The first rows on screen are the cached ones,
        // with the old score of 0, before the fresh answer replaces them with 500.
        for (int frame = 0; frame < 60 && Rows().Length == 0; frame++)
        {
            Player.Step();
        }
        Assert.Equal(new[] { "Bea One 0", "You 0" }, Rows());
        WaitFor(() => Rows()[0] == "Bea One 500");
    }

    /// <summary>
    /// The ranking of 40 friends answers only after a logout: the logout shows the player's own row,
    /// the late answer adds no second login button, and scrolling far down and back reuses the rows.
    /// </summary>
    [Fact]
    public void ALateLongRankingSurvivesALogoutAndScrollsBack()
    {
        LogIn(PlayerA, "Ann");
        string url = "http://127.0.0.1:" + FreePort() + "/";
        var ranking = new HttpListener();
        ranking.Prefixes.Add(url);
        ranking.Start();
        // Later requests go to this listener, which answers nothing until the test does, so the
        // logout below happens while the ranking request is still open.
        Environment.SetEnvironmentVariable(HttpClientBuilder.BaseUrlEnvironmentVariable, url);
        Click("leaderBoardBtn");
        Click("settingBtn");
        Click("logoutBtn");
        Assert.Equal(new[] { "You 0" }, Rows());
        NoErrors();

        // Forty friends with ids 101 to 140, names F1 to F40 and score equal to their number, in
        // the server's code/data/lists answer shape.
        string lists = string.Join(",", Enumerable.Range(1, 40).Select(i => "{\"userId\":\"" + (100 + i) + "\",\"userName\":\"F" + i + "\",\"score\":" + i + "}"));
        byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"code\":0,\"data\":{\"lists\":[" + lists + "]}}");
        HttpListenerResponse answer = ranking.GetContext().Response;
        answer.OutputStream.Write(body, 0, body.Length);
        answer.Close();
        WaitFor(() => Rows().Length > 1);
        ranking.Close();
        // Only 11 rows are active at a time for the 41 entries, and the late answer adds no second
        // login button.
        Assert.Equal(11, Rows().Length);
        Assert.Single(Player.Objects, o => o.name == "playWithFriendsBtn");
        var scroll = Named("scrollRect").GetComponent<UnityEngine.UI.ScrollRect>();
        // Setting the content position and raising onValueChanged by hand makes the list react to
        // a far scroll down and then back to the top.
        scroll.content.anchoredPosition = new Vector2(0, 3000);
        scroll.onValueChanged.Invoke(Vector2.zero);
        scroll.content.anchoredPosition = Vector2.zero;
        scroll.onValueChanged.Invoke(Vector2.zero);
        Assert.Equal(11, Rows().Length);
        // After scrolling back, the 11 rows are filled again from the top, so the highest score is
        // back on screen.
        Assert.Contains("F40 40", Rows());
        NoErrors();
    }

    /// <summary>Starts the game as that player and logs in from Settings; the friends upload ends it.</summary>
    void LogIn(string facebookId, string firstName)
    {
        BecomePlayer(facebookId, firstName);
        Click("settingBtn");
        Click("loginBtn");
        // The login is complete once the friends upload has written its time stamp. Escape then
        // closes Settings.
        WaitFor(() => PlayerPrefs.GetInt("user_upload_friends_last_time") > 0);
        Key(KeyCode.Escape);
    }

    /// <summary>A new start of the game with that player's data folder and Facebook user.</summary>
    void BecomePlayer(string facebookId, string firstName)
    {
        Player.Reset();
        // A data folder per player id keeps each player's saved data apart across restarts.
        Application.persistentDataPath = Path.Combine(DataPath, facebookId);
        Environment.SetEnvironmentVariable(FB.UserIdVariable, facebookId);
        Environment.SetEnvironmentVariable(FB.FirstNameVariable, firstName);
        FreshSingletons();
        Load("Home");
    }

    /// <summary>The ranking rows on screen, top first, as "name score".</summary>
    static string[] Rows()
    {
        // Names and scores are paired by their order among the active objects; if the two lists
        // differ in length, Zip stops at the shorter one.
        return Texts("nameText").Zip(Texts("scoreText"), (name, score) => name + " " + score).ToArray();
    }

    static string[] Texts(string name)
    {
        // Only active objects count, so rows that have been hidden or recycled off screen are left
        // out.
        return Player.Objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<TMPro.TMP_Text>().text).ToArray();
    }

    /// <summary>Runs frames until done, for at most 10 s of real time: answers come from another thread.</summary>
    static void WaitFor(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "no answer from the game server");
            Player.Step();
            // The short sleep gives the threads that carry the server answers time to run between
            // frames.
            Thread.Sleep(2);
        }
    }

    static void RealWait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Counts real time, not game time, so frames keep running for the whole period while
        // background answers can arrive.
        WaitFor(() => clock.Elapsed.TotalSeconds >= seconds);
    }

    static int FreePort()
    {
        // Port 0 lets the system choose a free loopback port. The port number is read and the
        // probe is stopped so the caller can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
