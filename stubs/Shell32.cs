// Stand-in for the Windows Shell COM interop assembly (Shell32, "Microsoft Shell Controls And Automation").
// No registry serves it and Mono cannot activate COM, so this only declares the members that
// GlobalFunctions.Read_PathFromLink compiles against; nothing here resolves a .lnk file.
namespace Shell32
{
    public interface Folder
    {
        FolderItem ParseName(string bName);
    }

    public interface FolderItem
    {
        object GetLink { get; }
    }

    public interface ShellLinkObject
    {
        string Path { get; }
    }
}
