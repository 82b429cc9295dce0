/*
 * Tests of the exception and application observers. Thrower throws from Update on every frame with
 * its current message, and the test expects time to freeze and only the first exception to be
 * shown. The second test reads ApplicationObserver's private isEndProcessing field by reflection
 * while the harness toggles focus and pause and then quits.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class ObserverTests
{
    class Thrower : MonoBehaviour
    {
        public string message;
        void Update() => throw new System.InvalidOperationException(message);
    }

    [Fact]
    public void TheFirstExceptionFreezesTimeAndShowsItsText()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run("frames 1");
        var thrower = new GameObject("Thrower").AddComponent<Thrower>();
        thrower.message = "first";
        play.Run("frames 1");
        thrower.message = "second";
        // The second exception is thrown too, but it must not replace the first in the display.
        play.Run("frames 1");

        Assert.Equal(0f, Time.timeScale);
        string shown = play.Run("show");
        Assert.Contains("ExceptionObserver (IMGUI): [condition]\n    InvalidOperationException: first", shown);
        Assert.DoesNotContain("second", shown);
        Assert.Contains("Log: [condition]\nInvalidOperationException: first\n\n[stackTrace]", string.Join("\n", play.Log));
    }

    [Fact]
    public void FocusLossPauseAndQuitReachTheApplicationObserver()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run("frames 1");
        var observer = Object.FindObjectOfType<ApplicationObserver>();
        // Reflection ties the test to this field name, so renaming the field breaks the test.
        FieldInfo ending = typeof(ApplicationObserver).GetField("isEndProcessing", BindingFlags.Instance | BindingFlags.NonPublic);

        play.Run("focus off");
        Assert.True((bool)ending.GetValue(observer));
        play.Run("focus on");
        Assert.False((bool)ending.GetValue(observer));
        play.Run("pause on");
        Assert.True((bool)ending.GetValue(observer));
        play.Run("pause off");
        Assert.False((bool)ending.GetValue(observer));
        Assert.Equal(new[] { "Log: OnApplicationFocus False", "Log: OnApplicationFocus True", "Log: OnApplicationPause True", "Log: OnApplicationPause False" },
            play.Log.FindAll(l => l.StartsWith("Log: OnApplication")));

        // Quitting also sets the flag, and it stays set.
        play.Host.Quit();
        Assert.True((bool)ending.GetValue(observer));
    }
}
