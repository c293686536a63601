// Stand-in for the Windows shell's ShellLink COM class, which exists only on Windows.
// The build compiles it in place of src/ShellLink.cs when not building on Windows.
// It keeps what the project gives it and writes a real shortcut file in the
// Shell Link Binary File Format; members that the project never calls throw.
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace SimplicityShortcutCreator
{
    internal class ShellLink : IShellLinkW, IPersistFile
    {
        private string m_sPath = "";
        private string m_sWorkingDirectory = "";
        private string m_sIconPath = "";
        private int m_iIconIndex;
        private int m_iShowCmd = 1;

        /// <summary>
        /// Only the string is kept here; the shell's object also resolves the target into an item
        /// ID list that it saves in the file, which this class never writes.
        /// </summary>
        public void SetPath(string pszFile)
        {
            m_sPath = pszFile;
        }

        public void SetWorkingDirectory(string pszDir)
        {
            m_sWorkingDirectory = pszDir;
        }

        public void SetIconLocation(string pszIconPath, int iIcon)
        {
            m_sIconPath = pszIconPath;
            m_iIconIndex = iIcon;
        }

        public void SetShowCmd(int iShowCmd)
        {
            m_iShowCmd = iShowCmd;
        }

        // write the shortcut: header, link info with the target path, working folder and icon strings
        public void Save(string pszFileName, bool fRemember)
        {
            // fRemember is never read here, whereas the shell's object, given true, makes the
            // saved file its current file.
            byte[] ansiPath = Encoding.Default.GetBytes(m_sPath + "\0");
            byte[] unicodePath = Encoding.Unicode.GetBytes(m_sPath + "\0");
            int iPathOffset = 0x24 + 0x11;
            int iUnicodePathOffset = iPathOffset + ansiPath.Length + 1;

            using (BinaryWriter writer = new BinaryWriter(File.Create(pszFileName)))
            {
                // header: size, class id, flags HasLinkInfo, HasWorkingDir, HasIconLocation and IsUnicode
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(0x02 | 0x10 | 0x40 | 0x80);

                // file attributes, times and size left empty, then icon index and show command
                writer.Write(new byte[32]);
                writer.Write(m_iIconIndex);
                writer.Write(m_iShowCmd);

                // hot key and reserved fields
                writer.Write(new byte[12]);

                // link info: sizes, flag VolumeIDAndLocalBasePath, offsets of its parts
                writer.Write(iUnicodePathOffset + unicodePath.Length + 2);
                writer.Write(0x24);
                writer.Write(1);
                writer.Write(0x24);
                writer.Write(iPathOffset);
                writer.Write(0);
                writer.Write(iPathOffset + ansiPath.Length);
                writer.Write(iUnicodePathOffset);
                writer.Write(iUnicodePathOffset + unicodePath.Length);

                // volume id: size, fixed drive, serial number, offset of an empty label
                writer.Write(0x11);
                // The drive type and serial number are fixed here whatever the target is, whereas
                // the shell's object records those of the target's real volume.
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);

                // local base path and empty common path suffix, in ANSI and then in Unicode
                writer.Write(ansiPath);
                writer.Write((byte)0);
                writer.Write(unicodePath);
                writer.Write((short)0);

                // string data, then the terminal block
                WriteString(writer, m_sWorkingDirectory);
                WriteString(writer, m_sIconPath);
                writer.Write(0);
            }
        }

        // write a counted Unicode string
        private static void WriteString(BinaryWriter writer, string str)
        {
            writer.Write((short)str.Length);
            writer.Write(Encoding.Unicode.GetBytes(str));
        }

        public void GetPath(StringBuilder pszFile, int cchMaxPath, IntPtr pfd, SLGP_FLAGS fFlags) => throw new NotImplementedException();
        public void GetIDList(out IntPtr ppidl) => throw new NotImplementedException();
        public void SetIDList(IntPtr pidl) => throw new NotImplementedException();
        public void GetDescription(StringBuilder pszName, int cchMaxName) => throw new NotImplementedException();
        public void SetDescription(string pszName) => throw new NotImplementedException();
        public void GetWorkingDirectory(StringBuilder pszDir, int cchMaxPath) => throw new NotImplementedException();
        public void GetArguments(StringBuilder pszArgs, int cchMaxPath) => throw new NotImplementedException();
        public void SetArguments(string pszArgs) => throw new NotImplementedException();
        public void GetHotkey(out short pwHotkey) => throw new NotImplementedException();
        public void SetHotkey(short wHotkey) => throw new NotImplementedException();
        public void GetShowCmd(out int piShowCmd) => throw new NotImplementedException();
        public void GetIconLocation(StringBuilder pszIconPath, int cchIconPath, out int piIcon) => throw new NotImplementedException();
        public void SetRelativePath(string pszPathRel, int dwReserved) => throw new NotImplementedException();
        public void Resolve(IntPtr hwnd, int fFlags) => throw new NotImplementedException();
        public void GetClassID(out Guid pClassID) => throw new NotImplementedException();
        public int IsDirty() => throw new NotImplementedException();
        public void Load(string pszFileName, int dwMode) => throw new NotImplementedException();
        public void SaveCompleted(string pszFileName) => throw new NotImplementedException();
        public void GetCurFile(out string ppszFileName) => throw new NotImplementedException();
    }
}
