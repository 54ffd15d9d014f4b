/*
 * Runs the network code against the test server, whose received requests are read from
 * Server.Requests and Server.Stats. Since returns the requests logged after a saved count, so each
 * test checks only its own traffic. The tests cover config controllers that ask for a version,
 * download and cache config files, and fall back to the cache. They also cover NetHttp sending one
 * request at a time and moving on after a callback throws, and HttpHelper's token header and error
 * answers. The last tests check that a refused licence hides objects and that scene entry reaches
 * the statistics server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Framework;
using StandIn.Server;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests : EngineTest
{
    /// <summary>
    /// Returns the requests received after index from, in the order the log holds them.
    /// </summary>
    static List<Received> Since(int from) { return Server.Requests.Skip(from).ToList(); }

    [Fact]
    public void ConfigsDownloadOnFirstRunLoadFromCacheNextAndForgetTheVersionWithoutCache()
    {
        var items = new ItemConfigCtl();
        var audios = new AudioConfigCtl();
        // Both controllers share one counter; each Init calls back once when its config is ready.
        int from = Server.Requests.Count, finished = 0;
        items.Init(() => finished++);
        audios.Init(() => finished++);
        Assert.True(EngineLoop.RunUntil(() => finished == 2));

        // First run: the test expects both version requests before either versioned file is
        // fetched.
        Assert.Equal(new[] { "/box/ItemList", "/box/AudioList", "/MusicBoxConfig/Prod/ItemList_2.json", "/MusicBoxConfig/Prod/AudioList_2.json" },
            Since(from).Select(r => r.Path));
        // With no stored version, the request posts Version=0.
        Assert.Equal("Version=0", Since(from)[0].Body);
        Assert.True(File.Exists(Application.persistentDataPath + "/ItemList.json"));
        Assert.True(File.Exists(Application.persistentDataPath + "/AudioList.json"));
        // The downloaded version is stored in PlayerPrefs, one key per config.
        Assert.Equal("2", PlayerPrefs.GetString("ItemVersion"));
        Assert.Equal("2", PlayerPrefs.GetString("AudioVersion"));

        // Next run: the version is current, so the cached files are read and indexed again.
        from = Server.Requests.Count;
        items.Init(() => finished++);
        audios.Init(() => finished++);
        Assert.True(EngineLoop.RunUntil(() => finished == 4));
        Assert.Equal(new[] { "/box/ItemList", "/box/AudioList" }, Since(from).Select(r => r.Path));
        Assert.Equal("Version=2", Since(from)[0].Body);
        Assert.Equal("Tree", items.GetConfigByID("3001").Name);
        Assert.Equal("2002", items.GetConfigByDollID("D02").ID);
        // An unknown ID gives null rather than throwing.
        Assert.Null(items.GetConfigByID("9999"));
        Assert.Equal(new[] { "4001", "4002" }, items.GetListBySort("SmallItem").Select(c => c.ID));
        Assert.Equal(new[] { "6001", "6002" }, items.GetListBySort("Env").Select(c => c.ID));
        Assert.Equal(new[] { "801", "802" }, audios.GetListBySort("BGM").Select(c => c.ID));
        Assert.Equal("mix_903.wav", audios.GetConfigByID("903").FileName);

        // No network: the cached files are read all the same.
        System.Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:1");
        items.Init(() => finished++);
        audios.Init(() => finished++);
        Assert.True(EngineLoop.RunUntil(() => finished == 6));
        // Restored so later requests reach the server again.
        System.Environment.SetEnvironmentVariable("UNITY_WEB_BASE", Server.BaseUrl);

        // A missing cache clears the version key, so the next run downloads again; no callback.
        File.Delete(Application.persistentDataPath + "/ItemList.json");
        File.Delete(Application.persistentDataPath + "/AudioList.json");
        items.Init(() => finished++);
        audios.Init(() => finished++);
        // Missing cache files make the controllers delete their version keys.
        Assert.True(EngineLoop.RunUntil(() => !PlayerPrefs.HasKey("ItemVersion") && !PlayerPrefs.HasKey("AudioVersion")));
        // A few extra frames show that no callback came, because finished stays at 6.
        EngineLoop.Run(3);
        Assert.Equal(6, finished);
    }

    [Fact]
    public void ConfigsThatCannotBeSavedAreUsedAndDownloadedAgainNextRun()
    {
        // A folder where the files go makes their writes fail.
        string itemFile = Application.persistentDataPath + "/ItemList.json", audioFile = Application.persistentDataPath + "/AudioList.json";
        // Directories at the file paths make the file writes fail, yet the downloaded data is
        // still indexed.
        Directory.CreateDirectory(itemFile);
        Directory.CreateDirectory(audioFile);
        var items = new ItemConfigCtl();
        var audios = new AudioConfigCtl();
        int finished = 0;
        items.Init(() => finished++);
        audios.Init(() => finished++);
        Assert.True(EngineLoop.RunUntil(() => finished == 2));
        Assert.Equal("Tree", items.GetConfigByID("3001").Name);

        Directory.Delete(itemFile);
        Directory.Delete(audioFile);
        // Because the writes failed, the next run downloads both files again even though the
        // version was stored.
        int from = Server.Requests.Count;
        items.Init(() => finished++);
        audios.Init(() => finished++);
        Assert.True(EngineLoop.RunUntil(() => finished == 4));
        Assert.Equal(new[] { "/box/ItemList", "/box/AudioList", "/MusicBoxConfig/Prod/ItemList_2.json", "/MusicBoxConfig/Prod/AudioList_2.json" },
            Since(from).Select(r => r.Path));
    }

    [Fact]
    public void NetHttpSendsOneRequestAtATimeInVisitOrderAndReportsFailures()
    {
        NetHttp net = Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins;
        int from = Server.Requests.Count;
        var log = new List<string>();
        WWWForm form = new WWWForm();
        form.AddField("BoxID", "7");
        net.Visit("http://api.example/box/BoxDetail", "Post", o =>
        {
            // Records how many requests the server had seen when this callback ran; 1 shows the
            // second request had not been sent yet.
            log.Add("detail " + Since(from).Count + " " + ((UnityWebRequest)o).downloadHandler.text.Contains("\"ErrorCode\":\"0\""));
        }, o => log.Add("unexpected"), form);
        // A missing file calls the failure callback with null.
        net.Visit("http://cdn.example/MusicBoxConfig/Prod/missing.json", "Get", o => log.Add("unexpected"), o => log.Add("fail " + (o == null)));
        net.Visit("http://cdn.example/sv/bgm_801.wav", "Get", o => log.Add("wav " + Since(from).Count + " " + ((UnityWebRequest)o).downloadHandler.data.Length));

        Assert.True(EngineLoop.RunUntil(() => log.Count == 3));
        // wav 3 shows all three requests had arrived by the third callback; 844 is the byte length
        // the test expects for the file.
        Assert.Equal(new[] { "detail 1 True", "fail True", "wav 3 844" }, log);
        Assert.Equal(new[] { "POST /box/BoxDetail", "GET /MusicBoxConfig/Prod/missing.json", "GET /sv/bgm_801.wav" },
            Since(from).Select(r => r.Method + " " + r.Path));
    }

    [Fact]
    public void NetHttpGoesOnToTheNextRequestAfterAFailureCallbackThrows()
    {
        NetHttp net = Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins;
        var log = new List<string>();
        // One throwing failure callback serves two failing requests, a form post and a missing
        // file.
        OnHttpCallBack fail = o => { log.Add("fail"); throw new System.InvalidOperationException("failure callback"); };
        // A null success callback is passed where the request is expected to fail.
        net.Visit("http://api.example/box/NoSuchList", "Post", null, fail, new WWWForm());
        net.Visit("http://cdn.example/MusicBoxConfig/Prod/missing.json", "Get", null, fail);
        net.Visit("http://cdn.example/sv/bgm_801.wav", "Get", o => log.Add("wav"));

        Assert.True(EngineLoop.RunUntil(() => log.Count == 3));
        Assert.Equal(new[] { "fail", "fail", "wav" }, log);
    }

    [Fact]
    public void HttpHelperSendsTheTokenAsBearerAndFillsResultOn200()
    {
        int from = Server.Requests.Count;
        var answers = new List<NetRes>();
        WWWForm form = new WWWForm();
        form.AddField("BoxID", "7");
        // The test expects short paths to be expanded: BoxDetail under /box and music paths under
        // /baby-app.
        HttpHelper.Ins.Post("BoxDetail", form, answers.Add);
        Assert.True(EngineLoop.RunUntil(() => answers.Count == 1));
        // A given token is sent as a Bearer Authorization header; without one, no header is sent.
        HttpHelper.Ins.Post("music/mySubList", new WWWForm(), answers.Add, "token-49172");
        Assert.True(EngineLoop.RunUntil(() => answers.Count == 2));
        // PostJson sends the JSON text as the request body.
        HttpHelper.Ins.PostJson("music/mySubList", "{}", answers.Add, "token-49172");
        Assert.True(EngineLoop.RunUntil(() => answers.Count == 3));

        Assert.All(answers, a => { Assert.Equal(200, a.Code); Assert.Equal("", a.ErrStr); });
        Assert.Contains("\"Detail\"", answers[0].Result);
        Assert.Contains("\"itemId\":1001", answers[1].Result);
        Assert.Contains("\"itemId\":1001", answers[2].Result);
        // Only these paths: a file or a report an earlier test asked for may still arrive.
        var asked = Since(from).Where(r => r.Path.StartsWith("/b")).ToList();
        Assert.Equal(new[] { "/box/BoxDetail", "/baby-app/music/mySubList", "/baby-app/music/mySubList" }, asked.Select(r => r.Path));
        Assert.Equal(new[] { null, "Bearer token-49172", "Bearer token-49172" }, asked.Select(r => r.Authorization));
        Assert.Equal("{}", asked[2].Body);
    }

    [Fact]
    public void HttpHelperFillsErrStrForAnswersOtherThan200()
    {
        var answers = new List<NetRes>();
        // A wrong token gets 401 from the server.
        HttpHelper.Ins.Post("music/mySubList", new WWWForm(), answers.Add, "wrong-token");
        Assert.True(EngineLoop.RunUntil(() => answers.Count == 1));
        // PostJson2SydaRo takes a full URL rather than a short path.
        HttpHelper.Ins.PostJson2SydaRo("http://backend.example/backend-app/musicGiftScenes/getJson", "7", answers.Add, "wrong-token");
        Assert.True(EngineLoop.RunUntil(() => answers.Count == 2));

        Assert.All(answers, a => { Assert.Equal(401, a.Code); Assert.Contains("401", a.ErrStr); });
        Assert.Equal("", answers[0].Result);                   // the form post keeps no body
        Assert.Contains("not logged in", answers[1].Result);   // the JSON post keeps the server's message
    }

    [Fact]
    public void RefusedLicenceHidesMGAndObjects()
    {
        // The licence server refuses; so does any path no route serves (404), wherever the URL points.
        foreach (string url in new[] { "http://licence.example/lisence/check", "http://auth.example/api/verify" })
        {
            // The licence manager is expected to hide objects named MG and Objects once it is
            // refused.
            GameObject mg = new GameObject("MG"), objects = new GameObject("Objects");
            GameObject host = new GameObject("Lisence");
            // Inactive while Url and Name are set, so the component's start-up code runs only
            // after both are in place.
            host.SetActive(false);
            LisenceMG lisence = host.AddComponent<LisenceMG>();
            lisence.Url = url;
            lisence.Name = "MusicBox";
            int from = Server.Requests.Count;
            host.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => !mg.activeSelf));
            Assert.False(objects.activeSelf);
            Received asked = Since(from).Single(r => r.Path == new System.Uri(url).AbsolutePath);
            // The Name given is expected in the form body under the key shown.
            Assert.Equal("MusicBox", HttpUtility.ParseQueryString(asked.Body)["名称"]);
            // Destroyed each round, so the next round's objects are the only ones with these
            // names.
            Object.DestroyImmediate(mg);
            Object.DestroyImmediate(objects);
            Object.DestroyImmediate(host);
        }
    }

    [Fact]
    public void SceneEntryIsRecordedByTheStatsServer()
    {
        // This UID comes back as the UID form field of the entry.
        GameDataManager.UID = "49172";
        DataAnalysis.Init();
        int from = Server.Stats.Count;
        DataAnalysis.Instance.SceneEnter("音乐盒浏览场景", -1);

        // Statistics requests are logged in Server.Stats, separately from Server.Requests.
        Assert.True(EngineLoop.RunUntil(() => Server.Stats.Skip(from).Any(r => r.Path == "/SceneEnter")));
        Received entry = Server.Stats.Skip(from).Single(r => r.Path == "/SceneEnter");
        Assert.Equal("POST", entry.Method);
        var form = HttpUtility.ParseQueryString(entry.Body);
        // The scene name and the ID -1 are sent unchanged as form fields.
        Assert.Equal(new[] { "49172", "音乐盒浏览场景", "-1" }, new[] { form["UID"], form["Scene"], form["ID"] });
    }
}
