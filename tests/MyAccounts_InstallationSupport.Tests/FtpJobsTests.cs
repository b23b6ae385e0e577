/*
 * Exercises MyFTP's server jobs against an FTP server whose storage the tests read directly
 * through ServerFolder, so every upload or delete can be checked on disk. The constructor loads
 * the connection settings through GetConfigData and then points the static MyDTO paths at this
 * instance's temp Root and a random application folder; because MyDTO is static, every test
 * depends on that constructor having run first. The main test takes one package through the whole
 * cycle: zip, upload, size and time queries, version file, download, unzip, configure and delete.
 * Other tests clear the whole server tree and check how a wrong password is reported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    public class FtpJobsTests
    {
        GlobalFunctions GF = new GlobalFunctions();
        MyFTP FTP = new MyFTP();
        /// <summary>
        /// A new temp folder for each test, since xUnit builds a fresh instance of this class for
        /// every test it runs.
        /// </summary>
        string Root = TestSupport.NewFolder("ftp");
        /// <summary>
        /// The FTP server's root as a local path, taken from FTP_ROOT or defaulting to
        /// /tmp/ftproot; tests compare its files with what was uploaded.
        /// </summary>
        string ServerFolder = Environment.GetEnvironmentVariable("FTP_ROOT") ?? "/tmp/ftproot";
        string AppFolder;

        public FtpJobsTests()
        {
            // Loads the host, user and password from the app config; the test stops here if that
            // fails.
            Assert.True(GF.GetConfigData());
            MyDTO.MyInstallationMode = InstallationMode.Online;
            // A random six-character suffix, for example "Bakery-3f9a1c", keeps each test's
            // uploads apart on the shared server.
            AppFolder = "Bakery-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            MyDTO.TaxMode = TaxMode.GST;
            MyDTO.FTPApplicationFolder = AppFolder;
            MyDTO.ApplicationName = AppFolder;
            // These paths use backslashes while later checks use '/', so the tests only pass where
            // the library resolves both to the same folder.
            MyDTO.LocalFolderPath = Root + @"\zips";
            MyDTO.DestFolder = Root + @"\dest\";
            MyDTO.LocalInstallerFolder = Root + @"\installer";
        }

        /// <summary>
        /// Maps a package name to its file on the server disk, under
        /// WindowsApplications/GST/&lt;AppFolder&gt;, the layout used when TaxMode is GST.
        /// </summary>
        string OnServer(string Name)
        {
            return Path.Combine(ServerFolder, "WindowsApplications", "GST", AppFolder, Name);
        }

        /// <summary>
        /// Zips Folder into LocalFolderPath, with ZipFolder filling Zip by ref, and then uploads
        /// it; the path is returned so callers can check what became of the local zip.
        /// </summary>
        string Upload(MyProcessSpecific MS, string Folder)
        {
            string Zip = "";
            Assert.True(FTP.ZipFolder(MS, Folder, ref Zip));
            Assert.True(FTP.UploadFTPFile(MS, Zip));
            return Zip;
        }

        [Fact]
        public void CheckAndCreateFTPFoldersMakesTheTree()
        {
            Assert.True(FTP.CheckAndCreateFTPFolders());
            Assert.True(Directory.Exists(Path.Combine(ServerFolder, "WindowsApplications", "GST", AppFolder)));
            // CheckAndCreateFTPFolders also records the package URL, ending in '/', in
            // MyDTO.FTPURL.
            Assert.Equal("ftp://127.0.0.1:" + TestSupport.FtpPort + "/WindowsApplications/GST/" + AppFolder + "/", MyDTO.FTPURL);
        }

        [Fact]
        public void UploadDetailsDownloadAndDelete()
        {
            Directory.CreateDirectory(Root + "/app/bin");
            File.WriteAllText(Root + "/app/MyAccounts.exe", "program");
            File.WriteAllBytes(Root + "/app/bin/lib.dll", new byte[100000]);
            // The config holds an encrypted RptServerName; after Confugure it must hold the
            // encrypted new SQL server name instead.
            File.WriteAllText(Root + "/app/MyAccounts.exe.config", "<configuration><applicationSettings><s>" +
                FileJobsTests.Setting("RptServerName", GF.Encrypt("old")) + "</s></applicationSettings></configuration>");
            List<string> Events = new List<string>();
            // Events are logged by name only; the test just needs to see that transfers report
            // increments.
            FTP.MyPBSetMaximum += v => Events.Add("max");
            FTP.MyPBIncriment += v => Events.Add("inc");

            string Zip = Upload(MyProcessSpecific.Application, Root + @"\app");
            Assert.True(File.Exists(OnServer("Application")));
            // The upload removes the local zip but keeps a copy under LocalInstallerFolder that
            // mirrors the server path, and that copy must match the server file byte for byte.
            Assert.False(File.Exists(Zip));
            string Kept = Root + "/installer/WindowsApplications/GST/" + AppFolder + "/Application";
            Assert.Equal(File.ReadAllBytes(Kept), File.ReadAllBytes(OnServer("Application")));
            Assert.Contains("inc", Events);

            // FTPDetails_Size gives "Size : " plus GetSizeString of the byte count, and "" once
            // the file is gone.
            Assert.Equal("Size : " + GF.GetSizeString(new FileInfo(Kept).Length), FTP.FTPDetails_Size(MyProcessSpecific.Application));
            DateTime Stamp = FTP.FTPDetails_DateTime(MyProcessSpecific.Application);
            // The server time can be rounded, so it only has to fall within 2 seconds of the
            // file's write time.
            Assert.True(Math.Abs((Stamp - File.GetLastWriteTime(OnServer("Application"))).TotalSeconds) < 2, Stamp.ToString());
            FTP.Generate_VersionFile(MyProcessSpecific.Application, Root + "/version.xml");
            DataSet Version = new DataSet();
            Version.ReadXml(Root + "/version.xml");
            // Generate_VersionFile writes the server timestamp, formatted with
            // MyDTO.FileVersionFormat, as the first cell of an XML DataSet.
            Assert.Equal(Stamp.ToString(MyDTO.FileVersionFormat), Version.Tables[0].Rows[0][0]);

            Events.Clear();
            // Setting this before Confugure shows that the server name written into the config is
            // read from MyDTO when Confugure runs.
            MyDTO.SQLServerName = "new-server";
            // The order matters: Download_File puts the zip into DestFolder, UnZipIt expands it
            // into DestFolder/Application, and Confugure rewrites the config there.
            Assert.True(FTP.Download_File(MyProcessSpecific.Application));
            Assert.Contains("inc", Events);
            Assert.True(FTP.UnZipIt(MyProcessSpecific.Application));
            Assert.True(FTP.Confugure(MyProcessSpecific.Application));
            Assert.Equal("program", File.ReadAllText(Root + "/dest/Application/MyAccounts.exe"));
            Assert.Equal(new byte[100000], File.ReadAllBytes(Root + "/dest/Application/bin/lib.dll"));
            Assert.Contains(GF.Encrypt("new-server"), File.ReadAllText(Root + "/dest/Application/MyAccounts.exe.config"));

            Assert.True(FTP.Delete_FTPFile(MyProcessSpecific.Application));
            Assert.False(File.Exists(OnServer("Application")));
            Assert.Equal("", FTP.FTPDetails_Size(MyProcessSpecific.Application));
        }

        [Fact]
        public void ClearRootFolderRemovesTheWholeTree()
        {
            Directory.CreateDirectory(Root + "/settings");
            File.WriteAllText(Root + "/settings/MySettings.exe", "settings");
            Upload(MyProcessSpecific.Settings, Root + @"\settings");
            // Changing FTPApplicationFolder between the uploads puts a second package beside the
            // first, so clearing has to remove more than the current application.
            MyDTO.FTPApplicationFolder = "Other";
            Upload(MyProcessSpecific.Settings, Root + @"\settings");
            Assert.True(File.Exists(Path.Combine(ServerFolder, "WindowsApplications", "GST", "Other", "Settings")));
            // A folder whose name has a space and an old-dated file inside it; Clear_RootFolder
            // must remove these as well.
            string Spaced = Path.Combine(ServerFolder, "WindowsApplications", "GST", "Old setups");
            Directory.CreateDirectory(Spaced);
            File.WriteAllText(Path.Combine(Spaced, "read me.txt"), "old");
            File.SetLastWriteTime(Path.Combine(Spaced, "read me.txt"), new DateTime(2020, 5, 1));

            Assert.True(FTP.Clear_RootFolder());
            // The WindowsApplications folder itself has to be gone, not just emptied.
            Assert.False(Directory.Exists(Path.Combine(ServerFolder, "WindowsApplications")));
        }

        [Fact]
        public void WrongPasswordGivesFalseAndALogLine()
        {
            MyDTO.FTPPassword = "wrong";
            List<string> Dialogs = new List<string>();
            // Each connection error opens a modal message box, so OK is clicked automatically to
            // keep the calls from blocking.
            using (TestSupport.AnswerDialogs("OK", Dialogs))
            {
                Assert.False(FTP.CheckAndCreateFTPFolders());
                Assert.False(FTP.Download_File(MyProcessSpecific.Settings));
                Assert.Equal("", FTP.FTPDetails_Size(MyProcessSpecific.Settings));
            }
            // A failed connection shows the "Error Connection" dialog, clears InternetStatus and
            // writes the failing method's name to the log.
            Assert.Contains("Error Connection", Dialogs);
            Assert.False(MyDTO.InternetStatus);
            Assert.Contains("Create_FTPDirectory", TestSupport.LogText());
        }
    }
}
