using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

namespace MyAccounts_InstallationSupport.Tests
{
    /// <summary>
    /// Against the SQL Server stand-in (stubs/SqlServerStandIn) on 127.0.0.1 at SQL_PORT; each test takes new databases.
    /// </summary>
    public class SqlJobsTests
    {
        GlobalFunctions GF = new GlobalFunctions();
        /// <summary>
        /// "host,port" is the form SQL Server connection strings use for a port.
        /// </summary>
        static string Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQL_PORT") ?? "14330");
        /// <summary>
        /// Eight hex characters per test instance, giving database names such as Cloud_1a2b3c4d.
        /// </summary>
        string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        string Cloud, Local;
        ClientInfo_DTO DTO = new ClientInfo_DTO();

        public SqlJobsTests()
        {
            Cloud = Connection("Cloud_" + Tag);
            Local = Connection("Local_" + Tag);
            MyDTO.SQLConnection_Cloud = Cloud;
            MyDTO.SQLConnection = Local;
            MyDTO.SqlServerModel = SqlServerModel.SQLServerDB;
            MyDTO.SQLServerName = Server;
            MyDTO.SQLDatabaseName = "Local_" + Tag;
            MyDTO.SQLUserId = "MyAccUser";
            MyDTO.SQLPassword = "pw";
        }

        /// <summary>
        /// The credentials match the SQLUserId and SQLPassword that the constructor stores.
        /// </summary>
        static string Connection(string Database)
        {
            return "Data Source = " + Server + ";Initial Catalog = " + Database + ";User Id = MyAccUser;Password = pw;";
        }

        static void Run(string Con, string Qry, params object[] Values)
        {
            DBFunctions.ExecuteNonQuery(Con, CommandType.Text, Qry, Values.Select((v, i) => new SqlParameter("@p" + i, v)).ToArray());
        }

        [Fact]
        public void TestConnectionTellsWhetherAServerAnswers()
        {
            Assert.True(GF.TestConnection(Cloud));
            // Port 1 with a 3-second timeout makes the failure case quick.
            Assert.False(GF.TestConnection("Data Source = 127.0.0.1,1;Initial Catalog = x;User Id = a;Password = b;Connect Timeout = 3;"));
        }

        [Fact]
        public void PlainQueries()
        {
            Run(Cloud, "Insert Into IndustryMaster(IndustryId, Desc1) Values (@p0, @p1), (@p2, @p3)", 1, "bakery", 2, "apparels");
            // LoadTableData returns one DataTable for each statement in the batch.
            DataSet ds = GF.LoadTableData("Select IndustryId, Desc1 From IndustryMaster Order By IndustryId; Select Count(*) As N From IndustryMaster;", Cloud);
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("apparels", ds.Tables[0].Rows[1]["Desc1"]);
            Assert.Equal("2", GF.LoadSelectedData("Select Count(*) From IndustryMaster", Cloud));
            GF.LoadUpdateDataWithcon("Update IndustryMaster Set Desc1 = Upper(Desc1)", Cloud);
            Assert.Equal("BAKERY", GF.LoadSelectedData("Select Desc1 From IndustryMaster Where IndustryId = 1", Cloud));
            Assert.Equal(2, GF.ExecuteNonQuery("Delete From IndustryMaster", Cloud));
            // When a statement fails, ExecuteNonQuery gives 0 and LoadSelectedData gives "", and
            // the error goes to the log.
            Assert.Equal(0, GF.ExecuteNonQuery("Delete From NoSuchTable", Cloud));
            Assert.Equal("", GF.LoadSelectedData("Select Desc1 From NoSuchTable", Cloud));
            Assert.Contains("no such table: NoSuchTable", TestSupport.LogText());
        }

        [Fact]
        public void SavedClientXmlIsStoredAndGetsAnId()
        {
            DTO.XMLData = new StringBuilder("<Client><Name>A &amp; B</Name></Client>");
            DTO.Flag = 1;
            // SaveClientInfo returns the new row's id as a string, counting from 1 in a fresh
            // database; SaveClientGroupInfo numbers its own table separately and stores Flag in
            // FLAGS.
            Assert.Equal("1", GF.SaveClientInfo(DTO));
            Assert.Equal("2", GF.SaveClientInfo(DTO));
            DTO.Flag = 7;
            Assert.Equal("1", GF.SaveClientGroupInfo(DTO));
            // The XML is stored exactly as given, entity escaping included.
            Assert.Equal("<Client><Name>A &amp; B</Name></Client>", GF.LoadSelectedData("Select XmlData From tbl_LeadGeneration_OffLine Where LEADID = 2", Cloud));
            Assert.Equal("7", GF.LoadSelectedData("Select FLAGS From tbl_ClientsGroupInfo Where TransId = 1", Cloud));
        }

        [Fact]
        public void ClientDetailsComeFromTheCloud()
        {
            Run(Cloud, "Insert Into IndustryMaster(IndustryId, Desc1) Values (@p0, @p1)", 4, "BAKERY & CONFECTIONERS");
            // Lead_Industry "4" refers to IndustryMaster id 4, whose Desc1 is expected to become
            // AppName.
            Run(Cloud, "Insert Into tbl_Systeminfo(LicenseNo, RefLeadId, GSTIN, ContactName, Email, Phone1, Phone2, CompName, BranchName, CityId, Lead_Industry, LicenseVersion) " +
                "Values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                "LIC-1", "LEAD-9", "29ABCDE", "Ravi", "ravi@example.com", "080-1", "98450", "Ravi Sweets", "Mysore", "MYS", "4", "v2");
            // The lookup uses the license number held in LeadID together with the GSTIN; on
            // success LeadID is replaced by RefLeadId, Phone2 goes to PhoneNo and Phone1 to
            // Off_Phone.
            DTO.LeadID = "LIC-1";
            DTO.GSTIN = "29ABCDE";
            Assert.True(GF.GetClientDetails_Online());
            Assert.Equal("LEAD-9", DTO.LeadID);
            Assert.Equal("LIC-1", DTO.LicenseNo);
            Assert.Equal("Ravi Sweets", DTO.CompName);
            Assert.Equal("98450", DTO.PhoneNo);
            Assert.Equal("080-1", DTO.Off_Phone);
            Assert.Equal("BAKERY & CONFECTIONERS", DTO.AppName);
            Assert.Equal("MYS", DTO.Add_City_Code);
            Assert.Equal("v2", DTO.LicenseVersion);

            DTO.LeadID = "LIC-1";
            DTO.GSTIN = "OTHER";
            // A GSTIN that does not match gives false and leaves CompName empty.
            Assert.False(GF.GetClientDetails_Online());
            Assert.Equal("", DTO.CompName);
        }

        [Fact]
        public void TrialVersionAndSkipRunScripts()
        {
            Run(Cloud, "Insert Into tbl_Systeminfo(LicenseNo, GSTIN) Values (@p0, @p1)", "LIC-7", "29TRIAL");
            DTO.LicenseNo = "LIC-7";
            DTO.GSTIN = "29TRIAL";
            DTO.LeadID = "LEAD-7";
            Assert.False(GF.Is_SkipRunScripts());

            // Writes an HBSLKInfo row to the local database with the GSTIN, end date and "TRIAL"
            // encrypted and Status "S", and stores the install date in the cloud tbl_Systeminfo.
            GF.Initiate_TrialVersion("20261214", "20261229");
            DataRow Trial = GF.LoadTableData("Select * From HBSLKInfo", Local).Tables[0].Rows[0];
            Assert.Equal(GF.Encrypt("29TRIAL"), Trial["MACId"]);
            Assert.Equal(GF.Encrypt("20261229"), Trial["EDate"]);
            Assert.Equal(GF.Encrypt("TRIAL"), Trial["Desc1"]);
            Assert.Equal("S", Trial["Status"]);
            Assert.Equal("20261214", GF.LoadSelectedData("Select InstalledDate From TBL_SYSTEMINFO", Cloud));

            // SQLConnection is overwritten so the test can show that a true result from
            // Is_SkipRunScripts rebuilds it from the server, database and credentials in MyDTO.
            MyDTO.SQLConnection = "before";
            Assert.True(GF.Is_SkipRunScripts());
            Assert.True(MyDTO.SkipRunScripts);
            Assert.Contains("Initial Catalog = Local_" + Tag + ";", MyDTO.SQLConnection);

            // Once the cloud row has a renewal date, Is_SkipRunScripts returns false again and
            // clears the flag.
            Run(Cloud, "Update tbl_Systeminfo Set RenualDate = @p0", 20270101);
            Assert.False(GF.Is_SkipRunScripts());
            Assert.False(MyDTO.SkipRunScripts);
        }

        [Fact]
        public void LeadIdIsWrittenToTheLocalCompanies()
        {
            Run(Local, "Insert Into HBSCOMPANIES(CompId, CompName) Values (@p0, @p1)", "C001", "Ravi Sweets");
            // Update_LeadId_Local writes the lead id into DESC5 of the local HBSCOMPANIES row.
            GF.Update_LeadId_Local("LEAD-42");
            Assert.Equal("LEAD-42", GF.LoadSelectedData("Select DESC5 From HBSCOMPANIES", Local));
        }
    }
}
