/*
 * Checks the recommended-app list on the title scene against the JSON that the stubs/cdn folder
 * serves through a local HttpListener. The constructor finds that folder and keeps the listed apps
 * except the game itself. Serve must run before the scene loads so WEB_REQUEST_HOST points at the
 * listener, and Dispose restores the platform and language the tests override. Rows are matched by
 * index to the list, checking their texts, icon sprite and the store URL each button opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecommendTests : GameTest
{
    const string Content = "Canvas/Recommend/ScrollView/Content";
    readonly HttpListener server = new HttpListener();
    readonly string cdn;
    readonly JsonElement[] listed;
    readonly RuntimePlatform platform = RecommendApp.Environment.Platform;
    readonly SystemLanguage language = RecommendApp.Environment.Language;

    public RecommendTests()
    {
        string dir = AppContext.BaseDirectory;
        // Walks up from the test binaries' folder until a parent folder holds stubs/cdn.
        while (!Directory.Exists(Path.Combine(dir, "stubs", "cdn")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        cdn = Path.Combine(dir, "stubs", "cdn");
        using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(Path.Combine(cdn, "recommend_apps", "recommend-apps.json"))))
        {
            // Drops the game's own package id, which the screen is expected to leave out; Clone
            // keeps each element usable after the JsonDocument is disposed.
            listed = json.RootElement.GetProperty("app_info").EnumerateArray()
                .Where(a => a.GetProperty("id").GetString() != ConstantValue.PACKAGE_NAME).Select(a => a.Clone()).ToArray();
        }
    }

    public override void Dispose()
    {
        RecommendApp.Environment.Platform = platform;
        RecommendApp.Environment.Language = language;
        if (server.IsListening)
        {
            server.Close();
        }
        base.Dispose();
    }

    /// <summary> Serves stubs/cdn on a free loopback port and points the game's requests at it. </summary>
    void Serve()
    {
        // Binding port 0 lets the OS choose a free port; the probe is stopped so HttpListener can
        // take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The thread is made a background thread, so it does not keep the test process alive.
        new Thread(() =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends the thread.
                try { context = server.GetContext(); } catch (Exception) { return; }
                string file = Path.Combine(cdn, context.Request.Url.AbsolutePath.TrimStart('/'));
                // Request paths map to files under stubs/cdn; a missing file gets a 404 with no
                // body.
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                if (File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        // Set after the listener starts, so requests the game makes from here on reach it.
        Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", "127.0.0.1:" + port);
    }

    static string Url(JsonElement app, string kind, bool ios)
    {
        return app.GetProperty(kind).GetProperty(ios ? "ios" : "android").GetString();
    }

    /// <summary> Checks each row's texts and icon, and that its button opens its store page. </summary>
    void AssertRows(bool ios, bool japanese)
    {
        Assert.False(Active("Canvas/Recommend/Loading"));
        Transform rows = Find(Content).transform;
        Assert.Equal(listed.Length, rows.childCount);
        for (int i = 0; i < listed.Length; i++)
        {
            // The path names the child plus its index after "#", so the on-screen order must match
            // the JSON order.
            string row = Content + "/" + rows.GetChild(i).name + "#" + i;
            Assert.Equal(listed[i].GetProperty("title").GetString(), Text(row + "/Title"));
            Assert.Equal(listed[i].GetProperty("sub_title").GetProperty(japanese ? "jp" : "en").GetString(), Text(row + "/SubTitle"));
            Assert.True(Active(row + "/Icon"));
            Assert.NotNull(Find(row + "/Icon").GetComponent<Image>().sprite);
            // Click also steps a frame, after which the row's store URL must appear in the log.
            Click(row + "/Button");
            Assert.True(Has("OpenURL " + Url(listed[i], "store_url", ios)));
        }
    }

    [Fact]
    public void TitleListsRecommendedAppsThatOpenTheirStorePages()
    {
        Serve();
        StandIn.LoadScene("Main");
        Wait(0.5f);
        // Language comes from the environment, so the expected subtitle language follows it.
        AssertRows(false, RecommendApp.Environment.Language == SystemLanguage.Japanese);
    }

    [Fact]
    public void OnIPhoneInJapaneseRowsUseIosUrlsAndJapaneseSubtitles()
    {
        RecommendApp.Environment.Platform = RuntimePlatform.IPhonePlayer;
        RecommendApp.Environment.Language = SystemLanguage.Japanese;
        Serve();
        StandIn.LoadScene("Main");
        Wait(0.5f);
        AssertRows(true, true);
    }

    [Fact]
    public void ListDownloadIsRetriedUntilTheServerAnswers()
    {
        // The boot's download found no server.
        Wait(2f);
        Assert.True(Active("Canvas/Recommend/Loading"));
        Assert.Equal(0, Find(Content).transform.childCount);

        Serve();
        // Once the server is up, a retry within 1.5 seconds fills the list.
        Wait(1.5f);
        AssertRows(false, RecommendApp.Environment.Language == SystemLanguage.Japanese);
    }
}
