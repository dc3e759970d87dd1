using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty engine and its own persistent and cache folders.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "call911-tests-" + Guid.NewGuid().ToString("N"));

    private static readonly StandInServer server;

    /// <summary>
    /// Requests go through the proxy settings to the stand-in server, never to the hosts the game
    /// names.
    /// </summary>
    static EngineTest()
    {
        string authority = Path.Combine(Path.GetTempPath(), "call911-tests-authority-" + Guid.NewGuid().ToString("N") + ".pem");
        server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "content"), 0, authority);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + server.Port);
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", authority);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(authority);
        Scenes.Register();
    }

    protected EngineTest()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(911);
        GameOrientation.current = GameOrientation.ORIENTATION_MODE.PORTRAIT;
        Screen.orientation = ScreenOrientation.Portrait;
        Input.deviceOrientation = DeviceOrientation.Portrait;
        AndroidJavaClass.accelerometerRotation = 1;
        Preferences.lockOrientation = true;
        PlayerProfileManager.profileInstance = null;
        Call911.GameLogic.LevelData.careerMode = Call911.GameLogic.CareerModes.CHAPTER;
        RandomPersonDatabase.instance = null;
        NotificationHelper.isError = false;
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(folder, "persistent"));
        Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(folder, "cache"));
        PlayerPrefs.SetInt("isPromoNotification", 0);
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// The add-on bought and switched on, or neither, as the extensions window leaves it.
    /// </summary>
    protected static void UseAddOn(string product, string preference, bool use = true)
    {
        Stores.BillingService.SetBoughtForTest(product, use);
        PlayerPrefs.SetInt(preference, use ? 1 : 0);
    }

    protected static void Frames(int count, float deltaTime = 0.25f, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(deltaTime, keys);
        }
    }

    protected static void Load(string scene)
    {
        Engine.LoadScene(scene);
        Frames(1);
    }

    /// <summary>
    /// Steps frames, with time for requests to answer, until the condition holds.
    /// </summary>
    protected static void Until(Func<bool> condition)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 30)
        {
            Frames(1, 0.1f);
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(condition());
    }

    /// <summary>
    /// An inactive object, so fields can be set before Awake, as a scene does.
    /// </summary>
    protected static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        return go;
    }
}
