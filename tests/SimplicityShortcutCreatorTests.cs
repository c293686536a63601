/*
 * Drives the shortcut-creator form inside the test process and checks the state that its handlers
 * leave behind. Each test gets a fresh temporary folder as its current directory, and Dispose
 * restores the old directory and deletes the folder. Browse and AnswerDialog press buttons that
 * open modal windows and rely on timer ticks that still arrive inside the modal loop to click the
 * dialog. The shortcut tests point ALLUSERSPROFILE at the temporary folder and read the written
 * file back as Latin-1 text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SimplicityShortcutCreator.Tests
{
    // runs the form as Main creates it, under Mono with MONO_IOMAP=all and a display
    public class SimplicityShortcutCreatorTests : IDisposable
    {
        private const string DefaultFolder = @"C:\Program Files\ValvoNo\ValvoNoParadigmPlus";

        /// <summary>
        /// Field initializers run before the constructor changes the current directory, so this
        /// keeps the old directory for Dispose.
        /// </summary>
        private string m_sOldDirectory = Environment.CurrentDirectory;
        private string m_sTempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Only StartForm sets this, and Dispose disposes it without a check, so every test must
        /// call StartForm at least once.
        /// </summary>
        private SimplicityShortcutCreator m_Form;

        // constructor: an empty working folder for each test
        public SimplicityShortcutCreatorTests()
        {
            Directory.CreateDirectory(m_sTempFolder);
            Environment.CurrentDirectory = m_sTempFolder;
        }

        public void Dispose()
        {
            m_Form.Dispose();
            Environment.CurrentDirectory = m_sOldDirectory;
            Directory.Delete(m_sTempFolder, true);
        }

        [Fact]
        public void StartOpensWindowWithTextFromResources()
        {
            StartForm();

            Assert.True(m_Form.Visible);
            Assert.Equal("ValvoNo SimplicityPlus Shortcut Creator", m_Form.Text);
            Assert.Contains("Kas~Kel SimplicityPlus", m_Form.Label1.Text);
        }

        [Fact]
        public void StartDetectsFolderOnlyAtDefaultPlace()
        {
            StartForm();
            Assert.False(m_Form.btnUpdate.Enabled);
            // The first form is disposed here because the next StartForm replaces m_Form, and
            // Dispose only reaches the last one.
            m_Form.Dispose();

            // on Linux the default place and its ParadigmPlus.exe are literal names in the working folder,
            // and File.Move is what writes such a name under MONO_IOMAP
            Directory.CreateDirectory(DefaultFolder);
            // Moving the executable leaves the SimplicityPlus folder empty, so only the default
            // place holds a valid folder.
            File.Move(Path.Combine(MakeSimplicityFolder(), "ParadigmPlus.exe"), DefaultFolder + @"\ParadigmPlus.exe");
            StartForm();

            // such a folder name can be removed under MONO_IOMAP only once it is a plain one
            Directory.Move(DefaultFolder, Path.Combine(m_sTempFolder, "DefaultPlace"));

            // Detection already ran when the form was shown, so moving the folder away afterwards
            // does not change what these asserts see.
            Assert.Equal(DefaultFolder, m_Form.txtSimplicityFolder.Text);
            Assert.Equal(Color.LightGreen, m_Form.txtSimplicityFolder.BackColor);
            Assert.True(m_Form.btnUpdate.Enabled);
            Assert.Equal("SimplicityPlus folder auto-detected!", m_Form.lblFolderComment.Text);
        }

        [Fact]
        public void BrowseValidatesChosenFolderAndCancelKeepsIt()
        {
            string sValidFolder = MakeSimplicityFolder();
            string sInvalidFolder = Directory.CreateDirectory(Path.Combine(m_sTempFolder, "other")).FullName;
            StartForm();

            Browse(sInvalidFolder, "OK");
            Assert.Equal(sInvalidFolder, m_Form.txtSimplicityFolder.Text);
            Assert.Equal(Color.LightPink, m_Form.txtSimplicityFolder.BackColor);
            Assert.False(m_Form.btnUpdate.Enabled);
            Assert.Equal("An invalid folder has been selected.", m_Form.lblFolderComment.Text);

            Browse(sValidFolder, "OK");
            Assert.Equal(sValidFolder, m_Form.txtSimplicityFolder.Text);
            Assert.Equal(Color.LightGreen, m_Form.txtSimplicityFolder.BackColor);
            Assert.True(m_Form.btnUpdate.Enabled);
            Assert.Equal("A valid folder has been selected.", m_Form.lblFolderComment.Text);

            // Cancel, with the dialog preset to the invalid folder, must leave the earlier valid
            // choice and its colors untouched.
            Browse(sInvalidFolder, "Cancel");
            Assert.Equal(sValidFolder, m_Form.txtSimplicityFolder.Text);
            Assert.Equal(Color.LightGreen, m_Form.txtSimplicityFolder.BackColor);
            Assert.True(m_Form.btnUpdate.Enabled);
        }

        [Fact]
        public void CreateWritesShortcutOnAllUsersDesktopAndCloses()
        {
            string sFolder = MakeSimplicityFolder();
            string sTarget = sFolder + @"\ParadigmPlus.exe";
            Directory.CreateDirectory(Path.Combine(m_sTempFolder, "Desktop"));
            // The setting is process-wide, and the Desktop folder created above is where the
            // shortcut appears; the failure test leaves that folder out.
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", m_sTempFolder);
            StartForm();
            Browse(sFolder, "OK");

            Assert.Equal("Shortcut Creation Successful", AnswerDialog(m_Form.btnUpdate.PerformClick, "OK"));
            Assert.True(m_Form.IsDisposed);

            // the file holds the target, then the working folder and the icon as counted strings
            string sLink = Latin1(File.ReadAllBytes(Path.Combine(m_sTempFolder, "Desktop", "Kas~Kel SimplicityPlus.lnk")));
            Assert.Contains(Latin1(Encoding.Unicode.GetBytes(sTarget + "\0")), sLink);
            // The icon path is the target itself, so the two counted strings follow each other
            // directly.
            Assert.Contains(CountedString(sFolder) + CountedString(sTarget), sLink);
        }

        [Fact]
        public void CreateWithoutDesktopShowsFailureAndStaysOpen()
        {
            string sFolder = MakeSimplicityFolder();
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", m_sTempFolder);
            StartForm();
            Browse(sFolder, "OK");

            Assert.Equal("Shortcut Creation Failed", AnswerDialog(m_Form.btnUpdate.PerformClick, "OK"));
            Assert.False(m_Form.IsDisposed);
            Assert.True(m_Form.Visible);
        }

        // show the form, which runs its Load handler
        private void StartForm()
        {
            m_Form = new SimplicityShortcutCreator();
            m_Form.Show();
            Application.DoEvents();
        }

        // a folder that holds ParadigmPlus.exe
        private string MakeSimplicityFolder()
        {
            string sFolder = Directory.CreateDirectory(Path.Combine(m_sTempFolder, "SimplicityPlus")).FullName;
            File.Create(Path.Combine(sFolder, "ParadigmPlus.exe")).Dispose();
            return sFolder;
        }

        // press Browse..., where the folder dialog opens on the folder, and press the dialog's button
        private void Browse(string sFolder, string sButton)
        {
            m_Form.fbdFolderBrowser.SelectedPath = sFolder;
            AnswerDialog(m_Form.btnBrowse.PerformClick, sButton);
        }

        // do the action, press the button of the modal window that it opens, and give back that window's caption
        private static string AnswerDialog(Action action, string sButton)
        {
            string sCaption = null;
            // A Windows Forms timer ticks on this thread through the message loop, including the
            // modal loop that action runs, so the handler reaches the dialog while action is still
            // blocked.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // The last open form that is modal is taken as the newest dialog; if none is open
                // yet, the next tick tries again.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    // Stopping before the click keeps a later tick from pressing a button on this
                    // dialog or on one that follows.
                    timer.Stop();
                    sCaption = dialog.Text;
                    FindButton(dialog, sButton).PerformClick();
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return sCaption;
        }

        private static Button FindButton(Control parent, string sText)
        {
            foreach (Control control in parent.Controls)
            {
                // The search is depth-first: a Button is checked but not searched inside, and
                // other controls are searched recursively; null comes back when no button has that
                // text.
                Button button = (control as Button) ?? FindButton(control, sText);
                if (button != null && button.Text == sText)
                {
                    return button;
                }
            }
            return null;
        }

        private static string CountedString(string str)
        {
            // The length comes as two bytes, low byte first on little-endian machines, then the
            // UTF-16 text: "ab" gives 02 00 61 00 62 00.
            return Latin1(BitConverter.GetBytes((short)str.Length)) + Latin1(Encoding.Unicode.GetBytes(str));
        }

        private static string Latin1(byte[] bytes)
        {
            // Code page 28591 is ISO-8859-1, which maps each byte to the character of the same
            // value, so byte runs can be searched with string Contains.
            return Encoding.GetEncoding(28591).GetString(bytes);
        }
    }
}
