/*
 * Tests MyFTP's local file work with no server involved: zipping a folder, unzipping a package
 * into place, rewriting config files, copying and moving folders, and fetching setup files from a
 * local folder. The constructor points the static MyDTO paths into this instance's temp Root, so
 * tests must not overlap. Listen records each progress event as text such as "max3" or "inc1",
 * which lets a test assert the exact sequence MyFTP raises. MakeApplication and AssertApplication
 * build a sample program folder and then check what came out of a zip round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DTOLayer;
using ICSharpCode.SharpZipLib.Zip;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    public class LocalSetupTests
    {
        GlobalFunctions GF = new GlobalFunctions();
        MyFTP FTP = new MyFTP();
        string Root = TestSupport.NewFolder("setup");
        /// <summary>
        /// Filled by the handlers in Listen, each entry being the event name followed by its value,
        /// for example "inc50".
        /// </summary>
        List<string> Events = new List<string>();

        public LocalSetupTests()
        {
            MyDTO.FTPRootFolder = "WindowsApplications";
            MyDTO.TaxMode = TaxMode.GST;
            MyDTO.LocalFolderPath = Root + @"\zips";
            MyDTO.DestFolder = Root + @"\dest\";
            MyDTO.CurrentDirectory = Root + @"\current\";
            Directory.CreateDirectory(Root + "/current");
        }

        /// <summary>
        /// Has to be called before the action under test; handlers are added on every call, so
        /// calling it twice would log every event twice.
        /// </summary>
        void Listen()
        {
            FTP.MyPBSetMaximum += v => Events.Add("max" + v);
            FTP.MyPBIncriment += v => Events.Add("inc" + v);
            FTP.MyPBVisible += () => Events.Add("visible");
        }

        /// <summary>
        /// Three files, one of them empty; the empty zero.txt is left out of the zip, which is why
        /// AssertApplication expects it to be missing after unzipping.
        /// </summary>
        string MakeApplication(string Folder)
        {
            Directory.CreateDirectory(Folder + "/bin");
            File.WriteAllText(Folder + "/MyAccounts.exe", "program");
            File.WriteAllText(Folder + "/bin/lib.dll", "library");
            File.WriteAllText(Folder + "/zero.txt", "");
            return Folder;
        }

        /// <summary>
        /// Checks both non-empty files and their text, and that the empty file was not recreated.
        /// </summary>
        internal static void AssertApplication(string Folder)
        {
            Assert.Equal("program", File.ReadAllText(Folder + "/MyAccounts.exe"));
            Assert.Equal("library", File.ReadAllText(Folder + "/bin/lib.dll"));
            Assert.False(File.Exists(Folder + "/zero.txt"));
        }

        [Fact]
        public void ZipThenUnzipApplicationReplacesTheZip()
        {
            Listen();
            string Zip = "";
            Assert.True(FTP.ZipFolder(MyProcessSpecific.Application, MakeApplication(Root + "/app"), ref Zip));
            // The zip goes into LocalFolderPath, named after the process, with no extension.
            Assert.Equal(Root + @"\zips\Application", Zip);
            // max3 matches the three files in the folder, and then each of the two non-empty files
            // zipped raises inc1.
            Assert.Equal(new[] { "max3", "visible", "inc1", "inc1" }, Events);
            using (ZipFile zf = new ZipFile(Zip))
            {
                // Entry names are relative to the zipped folder and use '/'; the ordinal sort
                // makes the check independent of the order in the zip.
                Assert.Equal(new[] { "MyAccounts.exe", "bin/lib.dll" }, zf.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
            }

            Directory.CreateDirectory(Root + "/dest");
            // The zip is placed in dest under the package name, where Download_File would leave
            // it.
            File.Copy(Zip, Root + "/dest/Application");
            Events.Clear();
            Assert.True(FTP.UnZipIt(MyProcessSpecific.Application));
            AssertApplication(Root + "/dest/Application");
            // The TempFolder used while unzipping is removed afterward.
            Assert.False(Directory.Exists(Root + "/dest/TempFolder"));
            // Unzipping reports differently: it starts at max2000, gives inc1 for each of the two
            // entries, and ends with inc2001, one past that maximum.
            Assert.Equal(new[] { "max2000", "visible", "inc1", "inc1", "inc2001" }, Events);
        }

        [Fact]
        public void ZipAndUnzipFailuresAreReported()
        {
            string Zip = "";
            MakeApplication(Root + "/app");
            // Holding lib.dll open with FileShare.None makes reading it fail, and ZipFolder has to
            // return false rather than throw.
            using (new FileStream(Root + "/app/bin/lib.dll", FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.False(FTP.ZipFolder(MyProcessSpecific.Application, Root + "/app", ref Zip));
            }

            // Random bytes from a fixed seed barely compress, so the zip stays large and half of
            // it is a truncated archive.
            byte[] Noise = new byte[100000];
            new Random(7).NextBytes(Noise);
            File.WriteAllBytes(Root + "/app/bin/lib.dll", Noise);
            Assert.True(FTP.ZipFolder(MyProcessSpecific.Application, Root + "/app", ref Zip));
            byte[] Whole = File.ReadAllBytes(Zip);
            Directory.CreateDirectory(Root + "/dest");
            File.WriteAllBytes(Root + "/dest/Application", Whole.Take(Whole.Length / 2).ToArray());
            Assert.False(FTP.UnZipIt(MyProcessSpecific.Application));
            // When unzipping fails, the damaged package is left in place.
            Assert.True(File.Exists(Root + "/dest/Application"));
        }

        [Fact]
        public void UnzipDatabaseExtractsIntoCurrentDirectory()
        {
            string Zip = "";
            Directory.CreateDirectory(Root + "/db");
            File.WriteAllText(Root + "/db/MyAccounts.bak", "backup");
            new MyFTP().ZipFolder(MyProcessSpecific.DemoDB, Root + "/db", ref Zip);
            Directory.CreateDirectory(Root + "/dest");
            File.Move(Zip, Root + "/dest/DemoDB");
            // Database packages are extracted into CurrentDirectory instead of a subfolder of
            // DestFolder, and the zip is deleted afterward.
            Assert.True(FTP.UnZipIt(MyProcessSpecific.DemoDB));
            Assert.Equal("backup", File.ReadAllText(Root + "/current/MyAccounts.bak"));
            Assert.False(File.Exists(Root + "/dest/DemoDB"));
        }

        [Fact]
        public void UnzipFromStreamSkipsEntriesOutsideItsFolder()
        {
            MemoryStream Buffer = new MemoryStream();
            // One entry climbs out of the target with "../". IsStreamOwner = false keeps Buffer
            // open after the zip stream is disposed, so it can be rewound and read.
            using (ZipOutputStream zs = new ZipOutputStream(Buffer) { IsStreamOwner = false })
            {
                foreach (string Name in new[] { "../evil.txt", "good.txt" })
                {
                    zs.PutNextEntry(new ZipEntry(Name));
                    zs.Write(new byte[] { 65 }, 0, 1);
                }
            }
            Buffer.Position = 0;
            FTP.UnzipFromStream(new ZipInputStream(Buffer), Root + @"\out", MyProcessSpecific.Application);
            Assert.True(File.Exists(Root + "/out/good.txt"));
            // Only good.txt is written; the escaping entry is skipped and no exception is raised.
            Assert.False(File.Exists(Root + "/evil.txt"));
        }

        [Fact]
        public void ConfigureRewritesSqlSettings()
        {
            MyDTO.SQLServerName = "srv9";
            MyDTO.SQLDatabaseName = "db9";
            MyDTO.SQLUserId = "usr9";
            MyDTO.SQLPassword = "pw9";
            Directory.CreateDirectory(Root + "/dest/Settings");
            // Four settings: ServerName is encrypted, DatabaseName is plain, Connection is a
            // connection string, and Theme must come through unchanged.
            File.WriteAllText(Root + "/dest/Settings/MySettings.exe.config",
                "<configuration><applicationSettings><MySettings.My.MySettings>" +
                FileJobsTests.Setting("ServerName", GF.Encrypt("old")) + FileJobsTests.Setting("DatabaseName", "old") +
                FileJobsTests.Setting("Connection", "old") + FileJobsTests.Setting("Theme", "Blue") +
                "</MySettings.My.MySettings></applicationSettings></configuration>");
            Assert.True(FTP.Confugure(MyProcessSpecific.Settings));

            System.Data.DataSet ds = new System.Data.DataSet();
            ds.ReadXml(Root + "/dest/Settings/MySettings.exe.config");
            // ReadXml turns every <setting> element into a row of a "setting" table with name and
            // value columns, which gives a simple name-to-value lookup.
            Dictionary<string, string> Values = ds.Tables["setting"].Rows.Cast<System.Data.DataRow>().ToDictionary(r => r["name"].ToString(), r => r["value"].ToString());
            Assert.Equal(GF.Encrypt("srv9"), Values["ServerName"]);
            Assert.Equal("db9", Values["DatabaseName"]);
            // Only the start is checked, since more options may follow pwd in the connection
            // string.
            Assert.StartsWith("Data Source=srv9;Initial Catalog=db9;User ID=usr9;pwd=pw9;", Values["Connection"]);
            Assert.Equal("Blue", Values["Theme"]);
            // No Application config exists under dest in this test, so Confugure reports false.
            Assert.False(FTP.Confugure(MyProcessSpecific.Application));
        }

        [Fact]
        public void ConfigureDatabaseCopiesTheApplicationConfig()
        {
            // For EmptyDB, Confugure copies the application's config into the process's working
            // directory; the test deletes it afterward.
            string Copied = Path.Combine(Directory.GetCurrentDirectory(), "MyAccounts.exe.config");
            Directory.CreateDirectory(Root + "/dest/Application");
            File.WriteAllText(Root + "/dest/Application/MyAccounts.exe.config", "<configuration />");
            Assert.True(FTP.Confugure(MyProcessSpecific.EmptyDB));
            Assert.Equal("<configuration />", File.ReadAllText(Copied));
            File.Delete(Copied);
        }

        [Fact]
        public void CopyAndMoveFolders()
        {
            MakeApplication(Root + "/app");
            // Copy_Folder copies the whole tree and leaves the source; Move_Folder (302) removes
            // the source.
            Assert.True(FTP.Copy_Folder(Root + @"\app", Root + @"\copy"));
            Assert.Equal("library", File.ReadAllText(Root + "/copy/bin/lib.dll"));
            Assert.True(File.Exists(Root + "/app/bin/lib.dll"));

            Assert.True(FTP.Move_Folder(Root + @"\copy", Root + @"\moved"));
            Assert.Equal("library", File.ReadAllText(Root + "/moved/bin/lib.dll"));
            Assert.False(Directory.Exists(Root + "/copy"));
        }

        [Fact]
        public void LocalSetupFilesAreFetched()
        {
            MyDTO.FTPApplicationFolder = "Bakery";
            Directory.CreateDirectory(Root + "/current/WindowsApplications/GST/Bakery");
            File.WriteAllText(Root + "/current/WindowsApplications/GST/Bakery/Settings", "zip-bytes");
            // Prepare_File copies
            // CurrentDirectory/WindowsApplications/GST/<FTPApplicationFolder>/<package> into
            // DestFolder.
            Assert.True(FTP.Prepare_File(MyProcessSpecific.Settings));
            Assert.Equal("zip-bytes", File.ReadAllText(Root + "/dest/Settings"));
            File.Delete(Root + "/dest/Settings");

            Listen();
            MyDTO.MyInstallationMode = InstallationMode.Local;
            // In Local mode Download_File makes the same copy and reports max100, visible, inc50
            // and inc100; DemoDB has no local file, so it returns false.
            Assert.True(FTP.Download_File(MyProcessSpecific.Settings));
            Assert.Equal("zip-bytes", File.ReadAllText(Root + "/dest/Settings"));
            Assert.Equal(new[] { "max100", "visible", "inc50", "inc100" }, Events);
            Assert.False(FTP.Download_File(MyProcessSpecific.DemoDB));
            // The mode is static, so it is set back to Online for the tests that follow.
            MyDTO.MyInstallationMode = InstallationMode.Online;
        }
    }
}
