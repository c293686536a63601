/*
 * Runs the shortcut-creator form as the main window, on an STA thread, until it closes.
 */
using System;
using System.Windows.Forms;

namespace SimplicityShortcutCreator
{
    static class Program
    {
        // application entry point
        [STAThread]
        static void Main()
        {
            Application.Run(new SimplicityShortcutCreator());
        }
    }
}
