// Stand-in for the phone (Handheld, SystemInfo): it can vibrate, and the host has no motor to run.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsVibration => true;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
