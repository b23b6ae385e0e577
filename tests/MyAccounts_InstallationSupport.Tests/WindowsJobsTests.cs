/*
 * Exercises GlobalFunctions' process, shell and WinForms helpers on a Unix-like host, where
 * scripts need a shebang and chmod and paths use '/'. Each test works in its own temp Root. The
 * dialog tests rely on TestSupport.AnswerDialogs to click the named button on every modal dialog
 * and to record the dialog titles in Dialogs in the order they appear. Cases cover a list of shell
 * commands, starting and closing processes, text box, combo box and progress bar helpers, message
 * boxes, folder browsing, and reading a path from a dropped file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    public class WindowsJobsTests
    {
        GlobalFunctions GF = new GlobalFunctions();
        string Root = TestSupport.NewFolder("win");
        List<string> Dialogs = new List<string>();

        /// <summary>
        /// Writes an executable shell script under Root; WaitForExit makes sure chmod has finished
        /// before the script is started.
        /// </summary>
        string Script(string Name, string Body)
        {
            string FilePath = Path.Combine(Root, Name);
            File.WriteAllText(FilePath, "#!/bin/sh\n" + Body + "\n");
            Process.Start("chmod", "+x " + FilePath).WaitForExit();
            return FilePath;
        }

        [Fact]
        public void CmdCommandsRunEachInTurn()
        {
            // The last command sleeps 6 seconds, so finding late.txt right after the call shows
            // that Execute_CMD_Command waits for every command before returning.
            GF.Execute_CMD_Command(new List<string> { "echo first > " + Root + "/one.txt", "mkdir " + Root + "/two", "sleep 6 && echo late > " + Root + "/late.txt" });
            Assert.Equal("first\n", File.ReadAllText(Root + "/one.txt"));
            Assert.True(Directory.Exists(Root + "/two"));
            Assert.Equal("late\n", File.ReadAllText(Root + "/late.txt"));
        }

        [Fact]
        public void ProcessesStartAndClose()
        {
            string Here = Directory.GetCurrentDirectory();
            Script("tool", "pwd > started.txt");
            // The tool runs with Root as its working directory, as started.txt shows, and the
            // current directory is then set back to Here.
            Assert.True(GF.StartProcess(Root, "tool", Here));
            Assert.Equal(Here, Directory.GetCurrentDirectory());
            // The script runs on its own, so the test polls for up to 50 × 100 ms = 5 seconds.
            for (int i = 0; i < 50 && !File.Exists(Root + "/started.txt"); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(Root + "\n", File.ReadAllText(Root + "/started.txt"));
            Assert.False(GF.StartProcess(Root, "missing", Here));

            // Like a windowless program on Windows, it ignores the close request (Mono sends SIGTERM), so Kill ends it.
            File.Copy("/usr/bin/perl", Root + "/myaccsleeper");
            Process.Start("chmod", "+x " + Root + "/myaccsleeper").WaitForExit();
            // The copied name lets Close_Application find just this process by name; it must exit
            // within 5 seconds, well before its 60-second sleep ends.
            Process Sleeper = Process.Start(Root + "/myaccsleeper", "-e \"$SIG{TERM}='IGNORE'; sleep 60\"");
            Assert.True(GF.Close_Application("myaccsleeper"));
            Assert.True(Sleeper.WaitForExit(5000));
        }

        [Fact]
        public void FormHelpers()
        {
            using (Form Owner = new Form())
            {
                TextBox Box = new TextBox();
                ComboBox Apps = new ComboBox();
                MyProgressBar Bar = new MyProgressBar { Maximum = 10, Value = 5 };
                Owner.Controls.AddRange(new Control[] { Box, Apps, Bar });
                Owner.Show();

                // IsEmpty returns true for an empty box and focuses it; no dialog is answered
                // here, and the final log check shows no ShowTip error occurred.
                Assert.True(GF.IsEmpty(Box, "Enter a name"));
                Assert.True(Box.Focused);
                Box.Text = "Ravi";
                Assert.False(GF.IsEmpty(Box, "Enter a name"));

                // With no data source, or with SelectedIndex at -1, the result is "".
                Assert.Equal("", GF.GetSelectedValue(Apps));
                Apps.DataSource = GF.Get_VerticalsList(true);
                // Index 2 of Get_VerticalsList(true) is the entry whose value is
                // MyApps.TowDBarcodePOS and whose text is "2D BARCODE POS".
                Apps.SelectedIndex = 2;
                Assert.Equal(MyDTO.MyApps.TowDBarcodePOS, GF.GetSelectedValue(Apps));
                Assert.Equal("2D BARCODE POS", Apps.Text);
                Apps.SelectedIndex = -1;
                Assert.Equal("", GF.GetSelectedValue(Apps));

                // ResetProgressbar hides the bar and sets both Maximum and Value to 0.
                GF.ResetProgressbar(Bar);
                Assert.False(Bar.Visible);
                Assert.Equal(0, Bar.Maximum);
                Assert.Equal(0, Bar.Value);
            }
            Assert.DoesNotContain("ShowTip", TestSupport.LogText());
        }

        [Fact]
        public void MessageDialogsGiveTheUsersAnswer()
        {
            using (TestSupport.AnswerDialogs("Yes", Dialogs))
            {
                // MessageYesNo returns true when Yes is clicked and false when No is clicked.
                Assert.True(GF.MessageYesNo("Install now?", "Install"));
            }
            using (TestSupport.AnswerDialogs("No", Dialogs))
            {
                Assert.False(GF.MessageYesNo("Install now?", "Install"));
            }
            using (TestSupport.AnswerDialogs("OK", Dialogs))
            {
                GF.MessageOK("Done", "Finished");
                MyDTO.InternetStatus = true;
                // MessageInternetError shows the "Error Connection" box and sets InternetStatus to
                // false.
                GF.MessageInternetError();
            }
            Assert.False(MyDTO.InternetStatus);
            Assert.Equal(new[] { "Install", "Install", "Finished", "Error Connection" }, Dialogs);
        }

        [Fact]
        public void BrowseFolderGivesTheChosenPath()
        {
            using (TestSupport.AnswerDialogs("OK", Dialogs))
            {
                // BrowseFolder returns SelectedPath on OK and "" on Cancel.
                Assert.Equal(Root, GF.BrowseFolder(new FolderBrowserDialog { SelectedPath = Root }));
            }
            using (TestSupport.AnswerDialogs("Cancel", Dialogs))
            {
                Assert.Equal("", GF.BrowseFolder(new FolderBrowserDialog { SelectedPath = Root }));
            }
        }

        [Fact]
        public void DroppedFileThatIsNoLinkGivesNoPath()
        {
            DataObject Dropped = new DataObject(DataFormats.FileDrop, new[] { Root + "/setup.zip" });
            // A dropped .zip path that is not a shortcut link gives an empty path.
            Assert.Equal("", GF.Read_PathFromLink(new DragEventArgs(Dropped, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy)));
        }
    }
}
