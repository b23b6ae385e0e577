/*
 * Checks the general jobs of GlobalFunctions: the application lists, text encryption, writing and
 * reading the installation specifications, client details, config data, connection choice and log
 * lines. The tests set the static MyDTO and ClientInfo_DTO state and then read it back, so each
 * test first assigns the MyDTO fields it depends on. Files are placed in fresh folders from
 * TestSupport and reached through MyDTO.CurrentDirectory.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    public class CoreJobsTests
    {
        GlobalFunctions GF = new GlobalFunctions();

        [Fact]
        public void AppListsHoldTheirApplications()
        {
            // The installer and updator lists each begin with an item whose value is an empty
            // string, followed by their one application.
            Assert.Equal(new[] { "", MyDTO.MyApps.MyAccountsInstaller }, GF.Get_InstallerList().Select(i => i.ValueMember));
            Assert.Equal(new[] { "", MyDTO.MyApps.MyAccountsUpdator }, GF.Get_UpdatorList().Select(i => i.ValueMember));

            var Verticals = GF.Get_VerticalsList(false);
            var WithOthers = GF.Get_VerticalsList(true);
            // The list holds 26 items without OTHERS and 27 with it, so the flag adds exactly that
            // one item. No plain vertical is an FYC_ entry; those come from Get_FYCList.
            Assert.Equal(26, Verticals.Count);
            Assert.Equal("2D BARCODE POS", Verticals[1].ToString());
            Assert.DoesNotContain(Verticals, i => i.ValueMember == MyDTO.MyApps.OTHERS || i.ValueMember.StartsWith("FYC_"));
            Assert.Equal(27, WithOthers.Count);
            Assert.Contains(WithOthers, i => i.ValueMember == MyDTO.MyApps.OTHERS);

            var FYCs = GF.Get_FYCList();
            // The list holds eight items: a first one that is not checked, then seven whose values
            // all start with FYC_.
            Assert.Equal(8, FYCs.Count);
            Assert.True(FYCs.Skip(1).All(i => i.ValueMember.StartsWith("FYC_")));
        }

        [Fact]
        public void EncryptAndDecryptRoundTrip()
        {
            string Plain = "Server=db;Pwd=p@ss 1";
            // For this input every coded character is at or above 128. Decrypt returns already
            // plain text unchanged. EncryptDecrypt picks the direction by itself, encrypting plain
            // text and decrypting coded text.
            string Coded = GF.Encrypt(Plain);
            Assert.NotEqual(Plain, Coded);
            Assert.True(Coded.All(c => c >= 128));
            Assert.Equal(Plain, GF.Decrypt(Coded));
            Assert.Equal(Plain, GF.Decrypt(Plain));
            Assert.Equal(Coded, GF.EncryptDecrypt(Plain));
            Assert.Equal(Plain, GF.EncryptDecrypt(Coded));
        }

        [Fact]
        public void SpecificationsWrittenFromMyDTOAreReadBack()
        {
            string Folder = TestSupport.NewFolder("spec");
            MyDTO.CurrentDirectory = Folder + "\\";
            MyDTO.TaxMode = TaxMode.VAT;
            MyDTO.SqlServerModel = SqlServerModel.SQLLocalDB;
            MyDTO.MyDBLevel = DBLevel.EmptyDB;
            MyDTO.MyInstallationMode = InstallationMode.Local;
            MyDTO.MyDefaultAppName = MyDefaultAppName.FYC_Bakery;
            MyDTO.SQLPassword = "Pw-1";
            // CreateSpecifications writes CriticalPart.dll into the folder. The MyDTO values are
            // then changed, so the assertions can pass only if Get_Installation_Specifications
            // reads the earlier values back from that file.
            GF.CreateSpecifications(Folder);
            Assert.True(File.Exists(Path.Combine(Folder, "CriticalPart.dll")));

            MyDTO.TaxMode = TaxMode.GST;
            MyDTO.MyInstallationMode = InstallationMode.Online;
            MyDTO.MyDefaultAppName = MyDefaultAppName.None;
            MyDTO.SQLPassword = "";
            Assert.True(GF.Get_Installation_Specifications());

            Assert.Equal(TaxMode.VAT, MyDTO.TaxMode);
            Assert.Equal(SqlServerModel.SQLLocalDB, MyDTO.SqlServerModel);
            Assert.Equal(DBLevel.EmptyDB, MyDTO.MyDBLevel);
            Assert.Equal(InstallationMode.Local, MyDTO.MyInstallationMode);
            Assert.Equal(MyDefaultAppName.FYC_Bakery, MyDTO.MyDefaultAppName);
            Assert.Equal("Pw-1", MyDTO.SQLPassword);
            // Reading back also derives the connection data. The SQLLocalDB model gives the
            // (LocalDB)\MyAccInstance server and a LocalDB connection string carrying the read
            // password Pw-1. Final_Connection equals that string, and a master variant differs
            // only in Initial Catalog.
            Assert.Equal(@"(LocalDB)\MyAccInstance", MyDTO.SQLServerName);
            Assert.Equal(@"Data Source = (LocalDB)\MyAccInstance;Initial Catalog = MyAccountsLocalDB;User Id = MyAccUser;Password = Pw-1;", MyDTO.LocalDBConnection);
            Assert.Equal(MyDTO.LocalDBConnection, MyDTO.Final_Connection);
            Assert.Contains("Initial Catalog = master", MyDTO.LocalDBConnectionMaster);
        }

        [Fact]
        public void SpecificationsFallBackToTheDefaultDataset()
        {
            MyDTO.CurrentDirectory = TestSupport.NewFolder("nospec") + "\\";
            MyDTO.TaxMode = TaxMode.TESTER;
            MyDTO.MyDBLevel = DBLevel.EmptyDB;
            MyDTO.MyInstallationMode = InstallationMode.Local;
            // With no CriticalPart.dll the read still returns true and loads defaults. Each field
            // was first set to a different value, so GST, DemoDB, Online and Regular must come
            // from those defaults.
            Assert.True(GF.Get_Installation_Specifications());
            Assert.Equal(TaxMode.GST, MyDTO.TaxMode);
            Assert.Equal(DBLevel.DemoDB, MyDTO.MyDBLevel);
            Assert.Equal(InstallationMode.Online, MyDTO.MyInstallationMode);
            Assert.Equal(MyDefaultAppName.Regular, MyDTO.MyDefaultAppName);
        }

        [Fact]
        public void ClientDetailsAreReadFromCInfo()
        {
            string Folder = TestSupport.NewFolder("cinfo");
            DataTable dt = new DataTable("ClientInfo");
            string[] Columns = { "LeadID", "GSTIN", "ServiceID", "CompName", "BranchName", "PhoneNo", "IsPhoneNoVerified", "EmailId", "IsEmailIdVerified",
                "ContactPerson", "AppName", "Add_Address", "Add_District", "Add_City_Code", "Add_State_Code", "Add_ZIP", "Off_Phone", "ResultMsg" };
            foreach (string Column in Columns)
            {
                dt.Columns.Add(Column);
            }
            // Every cell is stored encrypted: the two flags as True and False, and every other
            // column as v- plus its column name, so each assertion shows which column fed which
            // property.
            dt.Rows.Add(Columns.Select(c => (object)GF.Encrypt(c == "IsPhoneNoVerified" ? "True" : c == "IsEmailIdVerified" ? "False" : "v-" + c)).ToArray());
            DataSet ds = new DataSet("CInfo");
            ds.Tables.Add(dt);
            ds.WriteXml(Path.Combine(Folder, "CInfo.dll"));
            MyDTO.CurrentDirectory = Folder + "\\";

            ClientInfo_DTO DTO = new ClientInfo_DTO();
            // The properties are read on a DTO made before the call, so GetClientDetails_Local
            // fills state that ClientInfo_DTO instances share. ServiceID lands in LicenseNo, and
            // the text flags become booleans.
            Assert.True(GF.GetClientDetails_Local());
            Assert.Equal("v-LeadID", DTO.LeadID);
            Assert.Equal("v-GSTIN", DTO.GSTIN);
            Assert.Equal("v-ServiceID", DTO.LicenseNo);
            Assert.Equal("v-CompName", DTO.CompName);
            Assert.Equal("v-Add_ZIP", DTO.Add_ZIP);
            Assert.True(DTO.IsPhoneNoVerified);
            Assert.False(DTO.IsEmailIdVerified);

            // Reset clears CompName and IsPhoneNoVerified for every instance but leaves LeadID as
            // it was read.
            DTO.Reset();
            Assert.Equal("", new ClientInfo_DTO().CompName);
            Assert.False(DTO.IsPhoneNoVerified);
            Assert.Equal("v-LeadID", DTO.LeadID);

            MyDTO.CurrentDirectory = TestSupport.NewFolder("nocinfo") + "\\";
            // A folder without CInfo.dll makes the read return false.
            Assert.False(GF.GetClientDetails_Local());
        }

        [Fact]
        public void ConfigDataIsReadFromTheAppConfig()
        {
            MyDTO.MyInstallationMode = InstallationMode.Online;
            // The values come from the test run's app config, with the FTP port from TestSupport.
            // The call also points CurrentDirectory at the folder holding the library and switches
            // the installation mode from Online to Local.
            Assert.True(GF.GetConfigData());
            Assert.Equal("ftp://127.0.0.1:" + TestSupport.FtpPort, MyDTO.FTPServerName);
            Assert.Equal("tester", MyDTO.FTPUserId);
            Assert.Equal("secret", MyDTO.FTPPassword);
            Assert.Equal("WindowsApplications", MyDTO.FTPRootFolder);
            Assert.Equal(TestSupport.BaseFolder + @"\Applications", MyDTO.ApplicationsSourceFolder);
            Assert.Equal(TestSupport.BaseFolder + @"\LocalInstaller", MyDTO.LocalInstallerFolder);
            Assert.True(File.Exists(MyDTO.CurrentDirectory + "MyAccounts_InstallationSupport.dll"));
            Assert.Equal(InstallationMode.Local, MyDTO.MyInstallationMode);
        }

        [Fact]
        public void LastConnectionSetDecidesFinalConnection()
        {
            MyDTO.SQLConnection = "server-string";
            // Final_Connection follows whichever of SQLConnection and LocalDBConnection was
            // assigned last, even when the same value is assigned again.
            Assert.Equal("server-string", MyDTO.Final_Connection);
            MyDTO.LocalDBConnection = "localdb-string";
            Assert.Equal("localdb-string", MyDTO.Final_Connection);
            MyDTO.SQLConnection = "server-string";
            Assert.Equal("server-string", MyDTO.Final_Connection);

            DataSet ds = new DataSet();
            // CriticalPart() gives a dataset XML template whose MyDataTable row holds the literal
            // placeholders ReplaceTaxMode and None.
            ds.ReadXml(new StringReader(MyDTO.CriticalPart()));
            Assert.Equal("ReplaceTaxMode", ds.Tables["MyDataTable"].Rows[0]["TaxMode"]);
            Assert.Equal("None", ds.Tables["MyDataTable"].Rows[0]["MyDefaultAppName"]);
        }

        [Fact]
        public void LogLinesAreWrittenToLogTxt()
        {
            // A fresh marker keeps each expected line unique to this run, since the assertions
            // search the whole log text.
            string Marker = Guid.NewGuid().ToString("N");
            Exception Thrown;
            try { throw new InvalidOperationException("thrown-" + Marker); }
            catch (Exception ex) { Thrown = ex; }

            MyAccountException Log = new MyAccountException();
            GF.WriteLogFile(Thrown);
            Log.WriteLogFile("App", "Method", new Exception("errors-" + Marker));
            Log.WriteLogFile("App", "Method", "message-" + Marker);
            Log.WriteLogFile("Class", new System.Diagnostics.StackTrace(), new Exception("trace-ex-" + Marker));
            // The StackTrace overloads take the method name from the trace, so their lines name
            // this test method in place of a passed string.
            Log.WriteLogFile("Class", new System.Diagnostics.StackTrace(), "trace-msg-" + Marker);

            string Text = TestSupport.LogText();
            Assert.Contains(" - thrown-" + Marker, Text);
            Assert.Contains("App - Method - errors-" + Marker, Text);
            Assert.Contains("App - Method - message-" + Marker, Text);
            Assert.Contains("Class - LogLinesAreWrittenToLogTxt - trace-ex-" + Marker, Text);
            Assert.Contains("Class - LogLinesAreWrittenToLogTxt - trace-msg-" + Marker, Text);
        }
    }
}
