// COM interop declarations for the Windows shell automation objects ("Microsoft Shell Controls
// And Automation", shell32.dll), the members ShortcutHelper calls. The interfaces are dispatch
// interfaces, so only their DISPIDs matter. Creating a Shell fails at run time off Windows.
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The shell application object (IShellDispatch).
    /// </summary>
    [ComImport]
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IShellDispatch
    {
        /// <summary>
        /// Gets the folder for a path or a special folder number; null if there is none.
        /// </summary>
        [DispId(0x60020002)]
        Folder NameSpace([In, MarshalAs(UnmanagedType.Struct)] object vDir);
    }

    /// <summary>
    /// The Shell coclass; <c>new Shell()</c> creates the shell application object.
    /// </summary>
    [ComImport]
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [CoClass(typeof(ShellClass))]
    public interface Shell : IShellDispatch
    {
    }

    [ComImport]
    [Guid("13709620-C279-11CE-A49E-444553540000")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ShellClass
    {
    }

    /// <summary>
    /// A shell folder.
    /// </summary>
    [ComImport]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Folder
    {
        /// <summary>
        /// Gets the item of the folder with the given name; null if there is none.
        /// </summary>
        [DispId(0x60020005)]
        FolderItem ParseName([In, MarshalAs(UnmanagedType.BStr)] string bName);
    }

    /// <summary>
    /// An item of a shell folder.
    /// </summary>
    [ComImport]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FolderItem
    {
        /// <summary>
        /// Gets whether the item is a shortcut.
        /// </summary>
        [DispId(0x60020007)]
        bool IsLink { get; }
    }
}
