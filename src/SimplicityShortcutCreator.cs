/*
 * Shows a fixed-size window where the user picks an install folder, checks that the folder holds
 * the expected executable, and then writes a desktop shortcut to that executable for all users. On
 * load the default install path is checked. If it passes, the text box, the folder dialog's
 * starting path and the create button are set as if the user had chosen that folder. Otherwise the
 * user must browse, and each OK from the dialog runs the same check, which alone decides whether
 * the create button is enabled. Creating the shortcut reads the read-only text box, so the
 * shortcut always targets the last folder shown there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace SimplicityShortcutCreator
{
    /// <summary>
    /// Flags lets these values be combined with bitwise OR, which works because each member is a
    /// distinct bit.
    /// </summary>
    [Flags]
    public enum SLGP_FLAGS : int
    {
        SLGP_SHORTPATH = 0x1,
        SLGP_UNCPRIORITY = 0x2,
        SLGP_RAWPATH = 0x4,
    }

    public class SimplicityShortcutCreator : Form
    {
        private IContainer components;
        internal Label lblFolderComment;
        internal Label Label6;
        internal Button btnUpdate;
        internal Label Label5;
        internal Label Label4;
        internal Button btnBrowse;
        internal Label Label3;
        internal TextBox txtSimplicityFolder;
        internal Label Label2;
        internal Label Label1;
        internal FolderBrowserDialog fbdFolderBrowser;

        /// <summary>
        /// Holds the shortcut being written during a create click; the success path disposes it
        /// after saving, and the error path disposes it and clears the field.
        /// </summary>
        private ShellShortcut m_Shortcut;

        // constructor
        public SimplicityShortcutCreator()
        {
            // Subscribing to Load before InitializeComponent works because Load fires only when
            // the form is first shown, after construction has finished.
            Load += new EventHandler(SimplicityShortcutCreator_Load);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here and only the
            // base dispose runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimplicityShortcutCreator));
            this.lblFolderComment = new Label();
            this.Label6 = new Label();
            this.btnUpdate = new Button();
            this.Label5 = new Label();
            this.Label4 = new Label();
            this.btnBrowse = new Button();
            this.Label3 = new Label();
            this.txtSimplicityFolder = new TextBox();
            this.Label2 = new Label();
            this.Label1 = new Label();
            this.fbdFolderBrowser = new FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // lblFolderComment
            // 
            this.lblFolderComment.AutoSize = true;
            this.lblFolderComment.Location = new Point(393, 131);
            this.lblFolderComment.Name = "lblFolderComment";
            this.lblFolderComment.Size = new Size(0, 13);
            this.lblFolderComment.TabIndex = 15;
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.Label6.Location = new Point(562, 248);
            this.Label6.Name = "Label6";
            this.Label6.Size = new Size(92, 13);
            this.Label6.TabIndex = 17;
            this.Label6.Text = "Mimelor and Garviza";
            // 
            // btnUpdate
            // 
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new Point(210, 232);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(247, 26);
            this.btnUpdate.TabIndex = 18;
            this.btnUpdate.Text = "Create New SimplicityPlus Shortcut";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Label5.Location = new Point(11, 205);
            this.Label5.Name = "Label5";
            this.Label5.Size = new Size(591, 16);
            this.Label5.TabIndex = 16;
            this.Label5.Text = "With your SimplicityPlus folder located, simply hit this button to create a new shortcut:";
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new Point(199, 170);
            this.Label4.Name = "Label4";
            this.Label4.Size = new Size(268, 13);
            this.Label4.TabIndex = 14;
            this.Label4.Text = @"(Usually C:\Program Files\ValvoNo\ValvoNoParadigmPlus)";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowse.Location = new Point(576, 144);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(78, 26);
            this.btnBrowse.TabIndex = 19;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Label3.Location = new Point(12, 148);
            this.Label3.Name = "Label3";
            this.Label3.Size = new Size(80, 16);
            this.Label3.TabIndex = 12;
            this.Label3.Text = "Folder Path:";
            // 
            // txtSimplicityFolder
            // 
            this.txtSimplicityFolder.Location = new Point(98, 147);
            this.txtSimplicityFolder.Name = "txtSimplicityFolder";
            this.txtSimplicityFolder.ReadOnly = true;
            this.txtSimplicityFolder.Size = new Size(472, 20);
            this.txtSimplicityFolder.TabIndex = 13;
            this.txtSimplicityFolder.TabStop = false;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Label2.Location = new Point(12, 119);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(334, 16);
            this.Label2.TabIndex = 11;
            this.Label2.Text = "First, locate your SimplicityPlus program folder:";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Label1.Location = new Point(12, 7);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(634, 96);
            this.Label1.TabIndex = 10;
            this.Label1.Text = resources.GetString("Label1.Text");
            // 
            // SimplicityShortcutCreator
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(666, 269);
            this.Controls.Add(this.lblFolderComment);
            this.Controls.Add(this.Label6);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.txtSimplicityFolder);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.MaximumSize = new Size(674, 303);
            this.MinimumSize = new Size(674, 303);
            this.Name = "SimplicityShortcutCreator";
            this.Text = "ValvoNo SimplicityPlus Shortcut Creator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // update UI controls at program startup
        private void SimplicityShortcutCreator_Load(System.Object sender, System.EventArgs e)
        {
            // check if a SimplicityPlus folder exists at the default location
            if (isFolderValid(@"C:\Program Files\ValvoNo\ValvoNoParadigmPlus"))
            {
                // set text box and directory properties
                txtSimplicityFolder.Text = @"C:\Program Files\ValvoNo\ValvoNoParadigmPlus";
                // Setting the dialog's SelectedPath makes a later Browse open at the detected
                // folder instead of its default.
                fbdFolderBrowser.SelectedPath = @"C:\Program Files\ValvoNo\ValvoNoParadigmPlus";

                // update fields
                lblFolderComment.Text = "SimplicityPlus folder auto-detected!";
                txtSimplicityFolder.BackColor = Color.LightGreen ;
                // The designer creates this button disabled, so it becomes usable only once a
                // folder passes the check.
                btnUpdate.Enabled = true;
            }
        }

        // locate directory of Simplicity files
        private void btnBrowse_Click(System.Object sender, System.EventArgs e)
        {
            // display a folder browser dialog
            DialogResult result = fbdFolderBrowser.ShowDialog();

            // Only OK changes anything; Cancel or closing the dialog leaves the previous path,
            // colour and button state as they were.
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:

                    // set text box to selected path
                    txtSimplicityFolder.Text = fbdFolderBrowser.SelectedPath;
                    // Validation must run after the text is set, because it reads the path back
                    // from the text box rather than from the dialog.
                    validateSimplicityFolder();

                    break;
            }
        }

        // enable update button upon detection of valid folder
        private void validateSimplicityFolder()
        {
            // One result drives the button, the colour and the label together, so the three always
            // agree about the current folder.
            bool fValidFolder = isFolderValid(txtSimplicityFolder.Text);

            // check if a valid folder was selected
            if (fValidFolder)
            {
                // enable button, change text box background color, and update label
                txtSimplicityFolder.BackColor = Color.LightGreen ;         
                btnUpdate.Enabled = true;
                lblFolderComment.Text = "A valid folder has been selected.";
            }
            else
            {
                // disable button, change text box background color, and update label
                txtSimplicityFolder.BackColor = Color.LightPink ;
                btnUpdate.Enabled = false;
                lblFolderComment.Text = "An invalid folder has been selected.";
            }
        }

        // determine if a folder (path) is a valid Simplicity install
        private bool isFolderValid(string strFolderPath)
        {
            // check if directory path exists, and contains ParadigmPlus.exe
            if (Directory.Exists(strFolderPath) && File.Exists(strFolderPath + @"\" + "ParadigmPlus.exe"))
            {
                // conclusion: have valid folder
                return true;
            }
            else
            {
                // conclusion: have invalid folder
                return false;
            }
        }

        // create a new shortcut on the all-users Desktop pointing to the Simplicity Plus folder
        private void btnUpdate_Click(System.Object sender, System.EventArgs e)
        {

            string sFolder ;
            string sFilePath;
            // One array serves both handlers, and each handler fills all six slots before joining
            // them.
            string[] sExceptionStrings;

            // The outer handler catches only failures outside the inner try, such as reading the
            // environment variable, or an exception thrown while the inner handler itself runs.
            try
            {
                // update members
                sFolder = txtSimplicityFolder.Text;
                // ALLUSERSPROFILE plus "\Desktop" names the shared desktop folder; if the variable
                // is unset, the null result concatenates as empty, which gives the relative path
                // "\Desktop".
                sFilePath = System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\" + @"Desktop";

                // attempt to add shortcut in Desktop folder
                try
                {
                    // create new shortcut
                    m_Shortcut = new ShellShortcut(sFilePath + @"\" + "Kas~Kel SimplicityPlus.lnk");
                    // The target and the icon both point at the executable inside the chosen
                    // folder; index 0 selects the first icon in that file.
                    m_Shortcut.Path = sFolder + @"\" + "ParadigmPlus.exe";
                    m_Shortcut.WorkingDirectory = sFolder;
                    m_Shortcut.IconPath = sFolder + @"\" + "ParadigmPlus.exe";
                    m_Shortcut.IconIndex = 0;
                    m_Shortcut.WindowStyle = ProcessWindowStyle.Normal;
                    // Save must come after every property is set, because the file is written only
                    // at this call; Dispose then releases the shortcut object.
                    m_Shortcut.Save();
                    m_Shortcut.Dispose();

                    // message box
                    MessageBox.Show("A new shortcut was created successfully!" + "\r\n" + "\r\n" + "The new shortcut is named \"Kas~Kel SimplicityPlus\"." + "\r\n" + "\r\n" + "Have a nice day!", "Shortcut Creation Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // close current dialog
                    this.Close();

                }
                catch (Exception ex)
                {
                    // release the shortcut, if one was created
                    if (m_Shortcut != null)
                    {
                        // Disposing and nulling the field means no half-built shortcut stays
                        // referenced after a failure, and the next click creates a new one.
                        m_Shortcut.Dispose();
                        m_Shortcut = null;
                    }

                    // assemble error messages in string array
                    sExceptionStrings = new string[6];
                    // The dialog text is built from six parts joined in order: the heading, the
                    // exception type, a line break, the message, another line break, and the stack
                    // trace.
                    sExceptionStrings[0] = "This application failed to create a new Kas~Kel SimplicityPlus shortcut." + "\r\n" + "This is most likely due to a lack of Windows permissions." + "\r\n" + "\r\n" + "The error information is displayed below:" + "\r\n" + "\r\n";
                    sExceptionStrings[1] = ex.GetType().ToString();
                    sExceptionStrings[2] = "\r\n";
                    sExceptionStrings[3] = ex.Message.ToString();
                    sExceptionStrings[4] = "\r\n";
                    sExceptionStrings[5] = ex.StackTrace.ToString();

                    // message box
                    MessageBox.Show(sExceptionStrings[0] + sExceptionStrings[1] + sExceptionStrings[2] + sExceptionStrings[3] + sExceptionStrings[4] + sExceptionStrings[5], "Shortcut Creation Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // assemble error messages in string array
                sExceptionStrings = new string[6];
                // Uses the same six-part layout as the inner handler but shows it under its own
                // title, so the two failure paths can be told apart.
                sExceptionStrings[0] = "This application failed to remove the existing Kas~Kel SimplicityPlus shortcut." + "\r\n" + "This is most likely due to a lack of Windows permissions." + "\r\n" + "\r\n" + "The error information is displayed below:" + "\r\n" + "\r\n";
                sExceptionStrings[1] = ex.GetType().ToString();
                sExceptionStrings[2] = "\r\n";
                sExceptionStrings[3] = ex.Message.ToString();
                sExceptionStrings[4] = "\r\n";
                sExceptionStrings[5] = ex.StackTrace.ToString();

                // message box
                MessageBox.Show(sExceptionStrings[0] + sExceptionStrings[1] + sExceptionStrings[2] + sExceptionStrings[3] + sExceptionStrings[4] + sExceptionStrings[5], "Old Shortcut Removal Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
