using System.Runtime.InteropServices;

namespace SimplicityShortcutCreator
{
    // the Windows shell's ShellLink COM class
    [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
    internal class ShellLink
    {
    }
}
