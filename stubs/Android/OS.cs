// Stand-in for Android.OS: the saved-state bundle, the platform version and the process calls
// that the activity makes. KillProcess really ends the process, as on a phone.
namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid) => System.Diagnostics.Process.GetProcessById(pid).Kill();
    }
}
