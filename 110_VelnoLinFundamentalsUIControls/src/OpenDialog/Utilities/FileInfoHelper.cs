/*
 * Turns Windows icons into WPF ImageSource objects for the open dialog. Fixed icons are taken by
 * index from system DLLs through ExtractIconEx, while icons for a given path come from
 * SHGetFileInfo. In both cases the native icon handle goes through the private GetImage(IntPtr)
 * and is then destroyed. One static dictionary holds the results of the path-based methods and the
 * folder icon, keyed by full path, by lower-cased extension, or by the "!!!" marker for folders;
 * the shown code never removes entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities
{
    internal abstract class FileInfoHelper
    {
        internal class Win32
        {
            [DllImport("shell32.dll")]
            internal static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref Shfileinfo psfi, uint cbSizeFileInfo, uint uFlags);
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            internal static extern int ExtractIconEx(string stExeFileName, int nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, int nIcons);
            [DllImport("comctl32.dll", SetLastError = true)]
            internal static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);
            [DllImport("user32")]
            internal static extern bool DestroyIcon(IntPtr hIcon);

        }

        /// <summary>
        /// Managed layout of the shell's file-info record; field order and the SizeConst lengths
        /// decide the size passed to SHGetFileInfo through Marshal.SizeOf, so they must not be
        /// changed.
        /// </summary>
        internal struct Shfileinfo
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Shared by GetFolderImage, GetSmallImage, GetLargeImage and GetImage(string, bool) under
        /// the same keys, so an entry stored by one of them is returned by the others.
        /// </summary>
        private static IDictionary<string, ImageSource> _cache;

        static FileInfoHelper()
        {
            _cache = new Dictionary<string, ImageSource>();
        }


        internal static ImageSource GetComputerImage(bool large)
        {
            return GetImage("shell32.dll", 15, large);
        }

        internal static ImageSource GetFavoritesImage(bool large)
        {
            return GetImage("shell32.dll", 43, large);
        }

        internal static ImageSource GetFolderImage(bool large)
        {
            // The first call stores its image under "!!!", so the size chosen by that first call
            // is what every later call gets, whatever value of large it passes.
            if (!_cache.ContainsKey("!!!"))
            {
                ImageSource folderImage = GetImage("shell32.dll", 4, large);
                _cache.Add("!!!", folderImage);
            }
            return _cache["!!!"];
        }

        internal static ImageSource GetNetworkNeighborhoodImage(bool large)
        {
            return GetImage("shell32.dll", 17, large);
        }

        internal static ImageSource GetWarningImage(bool large)
        {
            return GetImage("user32.dll", 1, large);
        }

        internal static ImageSource GetQuestionImage(bool large)
        {
            return GetImage("user32.dll", 2, large);
        }

        internal static ImageSource GetErrorImage(bool large)
        {
            return GetImage("user32.dll", 3, large);
        }

        internal static ImageSource GetInformationImage(bool large)
        {
            return GetImage("user32.dll", 4, large);
        }

        internal static ImageSource GetLibrariesImage(bool large)
        {
            return GetImage("imageres.dll", 202, large);
        }

        private static ImageSource GetImage(string file, int index, bool large)
        {
            IntPtr hLarge = IntPtr.Zero;
            IntPtr hSmall = IntPtr.Zero;
            ImageSource imageSource = null;
            // Asks for one icon at the given index and fills both the large and the small handle;
            // a handle left zero makes the conversion below fail, and the method then returns
            // null.
            Win32.ExtractIconEx(file, index, ref hLarge, ref hSmall, 1);
            if (large)
            {
                imageSource = GetImage(hLarge);
            }
            else
            {
                imageSource = GetImage(hSmall);
            }
            // Both handles are released once the conversion is done, including the one that was
            // not used.
            Win32.DestroyIcon(hLarge);
            Win32.DestroyIcon(hSmall);
            return imageSource;
        }

        internal static ImageSource GetSmallImage(string filename, bool useCache)
        {
            Shfileinfo shinfo = new Shfileinfo();
            ImageSource imageSource = null;
            // Cache key for the extension, e.g. "C:\docs\Notes.TXT" gives ".txt"; a path with no
            // extension gives an empty string.
            string key = Path.GetExtension(filename).ToLower();
            if (useCache)
            {
                // Lookup order is full path first, then extension, then the folder marker,
                // matching the way results are stored below.
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                if (_cache.ContainsKey(key))
                {
                    return _cache[key];
                }
                // File.GetAttributes throws for a path that does not exist; this check runs only
                // when caching is on.
                if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory && !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    ImageSource folderImage = GetFolderImage(false);
                    _cache["!!!"] = folderImage;
                    return folderImage;
                }
            }
            // Only shinfo.hIcon is used afterwards; the handle that SHGetFileInfo returns is not
            // read.
            shinfo = default(Shfileinfo);
            IntPtr hImgSmall = Win32.SHGetFileInfo(filename, 128u, ref shinfo, (uint)Marshal.SizeOf(shinfo), 273u);
            imageSource = GetImage(shinfo.hIcon);
            Win32.DestroyIcon(shinfo.hIcon);
            if (useCache)
            {
                // Executables, icon files, paths without an extension and shortcuts are cached by
                // full path because their icons can differ from file to file. Other files share
                // one entry per extension: after "C:\a\b.txt" is stored under ".txt", every later
                // .txt path returns that same image. The lookups above have already ruled out both
                // keys, so Add does not meet a duplicate.
                if (key == ".exe" || key == ".ico" || key == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, imageSource);
                }
                else
                {
                    _cache.Add(key, imageSource);
                }
            }
            return imageSource;
        }

        /// <summary>
        /// Same cache steps and storage rules as GetSmallImage; only the flag value passed to
        /// SHGetFileInfo differs. The folder branch also calls GetFolderImage(false).
        /// </summary>
        internal static ImageSource GetLargeImage(string filename, bool useCache)
        {
            Shfileinfo shinfo = new Shfileinfo();
            ImageSource imageSource = null;
            string key = Path.GetExtension(filename).ToLower();
            if (useCache)
            {
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                if (_cache.ContainsKey(key))
                {
                    return _cache[key];
                }
                if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory && !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    ImageSource folderImage = GetFolderImage(false);
                    _cache["!!!"] = folderImage;
                    return folderImage;
                }
            }
            shinfo = default(Shfileinfo);
            IntPtr hImgLarge = Win32.SHGetFileInfo(filename, 128u, ref shinfo, (uint)Marshal.SizeOf((object)shinfo), 272u);
            imageSource = GetImage(shinfo.hIcon);
            Win32.DestroyIcon(shinfo.hIcon);
            if (useCache)
            {
                if (key == ".exe" || key == ".ico" || key == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, imageSource);
                }
                else
                {
                    _cache.Add(key, imageSource);
                }
            }
            return imageSource;
        }

        /// <summary>
        /// Wraps the native icon handle and converts it into a WPF bitmap source. Any exception is
        /// swallowed and null is returned, and the callers cache that null like any other result.
        /// </summary>
        private static ImageSource GetImage(IntPtr hIcon)
        {
            ImageSource imageSource = null;
            try
            {
                imageSource = Imaging.CreateBitmapSourceFromHIcon(Icon.FromHandle(hIcon).Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                imageSource = null;
            }
            return imageSource;
        }

        /// <summary>
        /// Same cache steps as GetSmallImage, but this version takes the image list handle that
        /// SHGetFileInfo returns and pulls the icon at shinfo.iIcon from it with ImageList_GetIcon.
        /// </summary>
        internal static ImageSource GetImage(string filename, bool useCache)
        {
            Shfileinfo shinfo = new Shfileinfo();
            ImageSource imageSource = null;
            ImageSource folderImage = null;
            string key = Path.GetExtension(filename).ToLower();
            if (useCache)
            {
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                if (_cache.ContainsKey(key))
                {
                    return _cache[key];
                }
                if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory && !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    folderImage = GetFolderImage(false);
                    _cache["!!!"] = folderImage;
                    return folderImage;
                }
            }
            shinfo = default(Shfileinfo);
            IntPtr imageList = Win32.SHGetFileInfo(filename, 128u, ref shinfo, (uint)Marshal.SizeOf(shinfo), 16401u);
            IntPtr icon = Win32.ImageList_GetIcon(imageList, shinfo.iIcon, 1);
            imageSource = GetImage(icon);
            // The extracted icon is released after conversion, and DestroyIcon is then also called
            // on the image list handle.
            Win32.DestroyIcon(icon);
            Win32.DestroyIcon(imageList);
            if (useCache)
            {
                if (key == ".exe" || key == ".ico" || key == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, imageSource);
                }
                else
                {
                    _cache.Add(key, imageSource);
                }
            }
            return imageSource;
        }

        /// <summary>
        /// Returns the type description that SHGetFileInfo writes into szTypeName, which the
        /// marshaling limits to 80 characters. This call is not cached and does not check the path
        /// first.
        /// </summary>
        internal static string GetFileType(string filename)
        {
            Shfileinfo structure = new Shfileinfo();
            Win32.SHGetFileInfo(filename, 128u, ref structure, (uint)Marshal.SizeOf(structure), 1040u);
            return structure.szTypeName;
        }
    }
}
