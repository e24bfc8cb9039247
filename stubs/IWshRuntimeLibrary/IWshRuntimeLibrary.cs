// Stand-in for the COM interop of Windows Script Host (IWshRuntimeLibrary), which the launcher's
// unused shortcut code names. There is no COM here: only the called members, to compile.
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string Hotkey { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }
}
