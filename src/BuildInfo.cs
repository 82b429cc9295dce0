/*
 * Turns the executing assembly's version numbers into a formatted build timestamp string.
 */
using System;
using System.Reflection;
using System.Runtime.Versioning;

public static class BuildInfo
{
    public static string GetBuildDateTime()
    {
        Assembly assmebly = Assembly.GetExecutingAssembly();
        System.Version v = assmebly.GetName().Version;
        int buildTimeDay = v.Build;
        // Revision counts two-second units, so Revision 100 adds 200 seconds, shown as 00:03:20.
        int buildTimeSecond = v.Revision * 2;

        return new DateTime(2000, 1, 1).AddDays(buildTimeDay).AddSeconds(buildTimeSecond).ToString("yy/MM/dd HH:mm:ss");
    }
}
