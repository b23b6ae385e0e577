/*
 * Checks the file and folder helpers of GlobalFunctions on small trees made under Root. Root is
 * assigned per instance, and xUnit makes one instance per test, so each test works in its own
 * folder. Paths are written in Windows style; Write turns backslashes into slashes only to create
 * files. The assertions show the helpers taking backslash paths and reporting / as the drive here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    public class FileJobsTests
    {
        GlobalFunctions GF = new GlobalFunctions();
        string Root = TestSupport.NewFolder("files");

        string Write(string RelativePath, string Text)
        {
            string FilePath = Path.Combine(Root, RelativePath.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Text);
            return FilePath;
        }

        string MakeTree(string Name)
        {
            Write(Name + @"\a.txt", "alpha");
            Write(Name + @"\empty.txt", "");
            Write(Name + @"\sub\b.txt", "beta");
            Write(Name + @"\sub\deeper\c.txt", "gamma");
            // The tree holds four files, two of them at the top, and two folders, sub and
            // sub\deeper. The returned path keeps the backslash form for the helpers.
            return Root + @"\" + Name;
        }

        [Fact]
        public void CountsAndSizes()
        {
            string Tree = MakeTree("tree");
            Assert.Equal(4, GF.GetFilesCountOfFolder(Tree));
            // Passing false counts only the top level: 2 of the 4 files and 1 of the 2 folders.
            Assert.Equal(2, GF.GetFilesCountOfFolder(Tree, false));
            Assert.Equal(2, GF.GetFoldersCountOfFolder(Tree));
            Assert.Equal(1, GF.GetFoldersCountOfFolder(Tree, false));
            Assert.Equal(5, GF.GetFileSize(Tree + @"\a.txt"));
            Assert.Equal("512 Bytes", GF.GetSizeString(512));
            // Sizes step by 1024: 1536 / 1024 gives 1.5 KBs and 2359296 / 1048576 gives 2.25 MBs,
            // while 512 stays in Bytes.
            Assert.Equal("1.5 KBs", GF.GetSizeString(1536));
            Assert.Equal("2.25 MBs", GF.GetSizeString(2359296));
            Assert.Equal("3 GBs", GF.GetSizeString(3L * 1024 * 1024 * 1024));
        }

        [Fact]
        public void DirectoryAndFileTools()
        {
            string Tree = MakeTree("src");
            string Copy = Root + @"\copy";
            Assert.True(GF.Create_Directory(Copy));
            // Create_Directory returns false when the folder already exists.
            Assert.False(GF.Create_Directory(Copy));
            Assert.True(GF.Copy_Directory(Tree, Copy));
            Assert.Equal("alpha", File.ReadAllText(Copy + @"\a.txt"));
            // Afterwards Copy holds no files, although the call is given both the source and the
            // copy.
            Assert.True(GF.Delete_Copied_DirectoryFilesInDestination(Tree, Copy));
            Assert.Equal(0, GF.GetFilesCountOfFolder(Copy));

            string Moved = Root + @"\moved";
            // The path goes through .. and resolves to src\sub, which moves away whole, deeper
            // folder included.
            Assert.True(GF.Move_Directory(Copy + @"\..\src\sub", Moved));
            Assert.False(Directory.Exists(Tree + @"\sub"));
            Assert.True(File.Exists(Moved + @"\b.txt"));
            Assert.Equal("gamma", File.ReadAllText(Moved + @"\deeper\c.txt"));

            Assert.True(GF.Copy_File(Tree + @"\a.txt", Root + @"\a2.txt"));
            Assert.True(GF.Move_File(Root + @"\a2.txt", Root + @"\a3.txt"));
            Assert.False(File.Exists(Root + @"\a2.txt"));
            Assert.True(GF.Delete_File(Root + @"\a3.txt"));
            // Delete_File, Copy_File and Delete_Directory return false, rather than throwing, when
            // the source is already gone.
            Assert.False(GF.Delete_File(Root + @"\a3.txt"));
            Assert.False(GF.Copy_File(Root + @"\missing.txt", Root + @"\x.txt"));

            Directory.CreateDirectory(Root + @"/hollow/inner/innermost");
            Write(@"kept\inner\file.txt", "x");
            // hollow holds only empty folders and is removed entirely, while kept survives because
            // a file sits at its bottom.
            GF.Delete_EmptyDirectory(Root + @"\hollow");
            GF.Delete_EmptyDirectory(Root + @"\kept");
            Assert.False(Directory.Exists(Root + @"\hollow"));
            Assert.True(File.Exists(Root + @"\kept\inner\file.txt"));
            Assert.True(GF.Delete_Directory(Root + @"\kept"));
            Assert.False(GF.Delete_Directory(Root + @"\kept"));
        }

        [Fact]
        public void SearchFileAndLocalDBFolder()
        {
            string Found = Write(@"drive\Program Files\Microsoft SQL Server\130\Tools\Binn\SqlLocalDB.exe", "exe");
            Write(@"drive\Program Files\Other\SqlLocalDB.exe", "exe");
            List<string> Paths = new List<string>();
            GF.SearchFile(Root + @"\drive", "SqlLocalDB.exe", ref Paths);
            // SearchFile adds every match at any depth under the folder to the list passed by ref.
            Assert.Equal(2, Paths.Count);

            MyDTO.SystemDrivePath = Root + @"\drive\";
            Assert.True(GF.GetLocalDBFolderPresentStatus());
            File.Delete(Found);
            // Only the copy under Program Files\Microsoft SQL Server counts: after it is deleted
            // the status is false, even though Other\SqlLocalDB.exe remains.
            Assert.False(GF.GetLocalDBFolderPresentStatus());
        }

        [Fact]
        public void PathsAndDrives()
        {
            MyDTO.SystemDrivePath = Root + @"\";
            MyDTO.ApplicationName = "Bakery";
            string Local = GF.GetLocalFolderPath();
            // GetLocalFolderPath builds SystemDrivePath + MyAccountsInstallationProcess\ +
            // ApplicationName + \ and creates that folder. When the drive path does not exist, it
            // returns an empty string.
            Assert.Equal(Root + @"\MyAccountsInstallationProcess\Bakery\", Local);
            Assert.True(Directory.Exists(Local));
            MyDTO.SystemDrivePath = Root + @"\nowhere\";
            Assert.Equal("", GF.GetLocalFolderPath());

            Assert.Equal("Binn", GF.GetSelecteFolderName("/opt/Tools/Binn"));
            Assert.Equal("", GF.GetSelecteFolderName(""));
            // On this platform both the base drive of a path and the system drive are /.
            Assert.Equal("/", GF.GetBaseDriveNameOfPath(Root));
            Assert.Equal("/", GF.GetSystemDrive());
            DriveInfo RootDrive = DriveInfo.GetDrives().First(d => d.RootDirectory.Name == "/");
            Assert.Equal(RootDrive.DriveType, GF.GetDriveType(Root));
        }

        [Fact]
        public void ConnectionStringFromSettingsConfig()
        {
            Write(@"app\MyAccounts.exe.config",
                "<configuration><applicationSettings><MyAccounts.My.MySettings>" +
                Setting("RptServerName", GF.Encrypt("srv1")) + Setting("RptDatabaseName", GF.Encrypt("db1")) +
                Setting("RptUserId", GF.Encrypt("usr1")) + Setting("RptPassword", GF.Encrypt("pw1")) + Setting("Other", "x") +
                "</MyAccounts.My.MySettings></applicationSettings></configuration>");
            // The MyAccounts.exe.config form keeps encrypted values in applicationSettings setting
            // elements; the unrelated Other setting does not show up in the result.
            Assert.Equal("Data Source = srv1;Initial Catalog = db1;User Id = usr1;Password = pw1;", GF.Get_ConnectionString(Root + @"\app"));

            Write(@"js\MyaccountsJS.exe.config",
                "<configuration><connectionStrings>" +
                Add("RptJSServerName", GF.Encrypt("srv2")) + Add("RptJSDatabaseName", GF.Encrypt("db2")) +
                Add("RptJSUserId", GF.Encrypt("usr2")) + Add("RptJSPassword", GF.Encrypt("pw2")) +
                "</connectionStrings></configuration>");
            // The MyaccountsJS.exe.config form keeps the values as connectionString attributes of
            // add elements. A folder with neither file gives an empty string.
            Assert.Equal("Data Source = srv2;Initial Catalog = db2;User Id = usr2;Password = pw2;", GF.Get_ConnectionString(Root + @"\js"));
            Assert.Equal("", GF.Get_ConnectionString(Root + @"\none"));
        }

        internal static string Setting(string Name, string Value)
        {
            return "<setting name=\"" + Name + "\" serializeAs=\"String\"><value>" + Value + "</value></setting>";
        }

        static string Add(string Name, string Value)
        {
            return "<add name=\"" + Name + "\" connectionString=\"" + Value + "\" />";
        }

        [Fact]
        public void XmlEscapingAndDataSetRows()
        {
            // All five XML special characters become entities and a newline becomes &#xA;, while
            // null stays null.
            Assert.Equal("a &amp; b &lt;c&gt; &apos;d&apos; &quot;e&quot;&#xA;", GF.ReturnXML("a & b <c> 'd' \"e\"\n"));
            Assert.Null(GF.ReturnXML(null));
            DataSet ds = new DataSet();
            Assert.False(GF.IsDSHasRows(null));
            Assert.False(GF.IsDSHasRows(ds));
            ds.Tables.Add().Columns.Add("c");
            Assert.False(GF.IsDSHasRows(ds));
            ds.Tables[0].Rows.Add("v");
            Assert.True(GF.IsDSHasRows(ds));
            // IsDSHasRows is true only when the chosen table has a row. The second argument picks
            // the table index, and index 1 does not exist here.
            Assert.False(GF.IsDSHasRows(ds, 1));
        }
    }
}
