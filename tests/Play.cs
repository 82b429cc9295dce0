/*
 * Starts the game host for one test with a prefs file named through the PLAYERPREFS_FILE variable.
 * It resets the player loop and the two data singletons so no state carries over from an earlier
 * test, and gathers Unity log lines into Log. Tests drive the host through Run, and disposing
 * unhooks the log and removes the file if Play made it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the host does, with its own saved-data file, and records the log.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly List<string> Log = new List<string>();
    public readonly GameHost Host;
    readonly string prefsFile;
    readonly bool ownsFile;

    public Play(int scene, string prefsFile = null)
    {
        // A file passed in belongs to the caller, which can reopen it in a later Play.
        ownsFile = prefsFile == null;
        this.prefsFile = prefsFile ?? NewPrefsFile();
        // This is set before the singletons are disposed and the host is built, so data loaded
        // afterwards comes from this file.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", this.prefsFile);
        PlayerLoop.Reset();
        GlobalData.Instance.Dispose();
        SaveDataManager.Instance.Dispose();
        Application.logMessageReceived += Record;
        Host = new GameHost(Output);
        Host.Start(scene);
    }

    void Record(string condition, string stackTrace, LogType type) => Log.Add(type + ": " + condition);

    public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    /// <summary>Runs host commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        // The buffer is cleared first, so the returned text holds only these commands' output.
        Output.GetStringBuilder().Clear();
        foreach (string command in commands) Host.Execute(command);
        return Output.ToString();
    }

    public static int Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// Throws if the path is missing or inactive, because GameObject.Find then yields null.
    /// </summary>
    public static T Find<T>(string path) where T : Component => GameObject.Find(path).GetComponent<T>();

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        PlayerLoop.Reset();
        // A file supplied by the caller is left for the caller to delete.
        if (ownsFile) File.Delete(prefsFile);
    }
}
