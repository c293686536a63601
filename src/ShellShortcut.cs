/*
 * Declares the shell's IShellLinkW COM interface and wraps one ShellLink object in ShellShortcut,
 * whose write-only properties pass each value straight to that object. The icon setters differ:
 * SetIconLocation needs the path and the index together, so both are cached and sent again on
 * every change. Nothing reaches disk until Save, which asks the same object for IPersistFile and
 * writes it to the path given to the constructor. Dispose drops the COM reference, and the
 * instance must not be used after that.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace SimplicityShortcutCreator
{
    // the Windows shell's IShellLinkW interface, its methods in the COM interface's order
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
    internal interface IShellLinkW
    {
        /// <summary>
        /// COM calls go by slot position, so no method here may be added, removed or reordered,
        /// even an unused one; otherwise every later call lands on the wrong native method.
        /// </summary>
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, SLGP_FLAGS fFlags);
        void GetIDList(out IntPtr ppidl);
        void SetIDList(IntPtr pidl);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
        void GetHotkey(out short pwHotkey);
        void SetHotkey(short wHotkey);
        void GetShowCmd(out int piShowCmd);
        void SetShowCmd(int iShowCmd);
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
        void Resolve(IntPtr hwnd, int fFlags);
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }

    // a shortcut (.lnk) file, written through the Windows shell's ShellLink object
    public class ShellShortcut : IDisposable
    {
        private IShellLinkW m_Link;
        private string m_sLinkPath;
        /// <summary>
        /// Starts empty so that setting IconIndex before IconPath still sends a non-null path to
        /// SetIconLocation.
        /// </summary>
        private string m_sIconPath = "";
        private int m_iIconIndex;

        // constructor
        public ShellShortcut(string sLinkPath)
        {
            m_sLinkPath = sLinkPath;
            // The cast asks the new object for IShellLinkW and throws InvalidCastException if the
            // object lacks that interface.
            m_Link = (IShellLinkW)new ShellLink();
        }

        // file that the shortcut starts
        public string Path
        {
            set { m_Link.SetPath(value); }
        }

        // folder that the shortcut starts in
        public string WorkingDirectory
        {
            set { m_Link.SetWorkingDirectory(value); }
        }

        // file that holds the shortcut's icon
        public string IconPath
        {
            set
            {
                m_sIconPath = value;
                // Sending the cached pair again makes the last setter win with both halves:
                // IconPath "a.exe" and then IconIndex 2 give the calls ("a.exe", 0) and then
                // ("a.exe", 2).
                m_Link.SetIconLocation(m_sIconPath, m_iIconIndex);
            }
        }

        // index of the icon in the icon file
        public int IconIndex
        {
            set
            {
                m_iIconIndex = value;
                m_Link.SetIconLocation(m_sIconPath, m_iIconIndex);
            }
        }

        // window in which the shortcut starts its program
        public ProcessWindowStyle WindowStyle
        {
            set
            {
                // map the window style to the shell's show command
                switch (value)
                {
                    // Every other style, Hidden included, falls to the default branch and shows
                    // the window normally.
                    case ProcessWindowStyle.Maximized:
                        m_Link.SetShowCmd(3);   // SW_SHOWMAXIMIZED
                        break;
                    case ProcessWindowStyle.Minimized:
                        m_Link.SetShowCmd(7);   // SW_SHOWMINNOACTIVE
                        break;
                    default:
                        m_Link.SetShowCmd(1);   // SW_SHOWNORMAL
                        break;
                }
            }
        }

        // write the shortcut file
        public void Save()
        {
            ((IPersistFile)m_Link).Save(m_sLinkPath, true);
        }

        // release the shell's object
        public void Dispose()
        {
            // off Windows the object is the managed stand-in, which has nothing to release
            if (Marshal.IsComObject(m_Link))
            {
                // ReleaseComObject lowers the wrapper's reference count, but the field still
                // points at the wrapper, so a setter or Save called afterwards can throw.
                Marshal.ReleaseComObject(m_Link);
            }
        }
    }
}
