/*
 * Keeps the installer's process-wide settings in static properties: folder paths, SQL Server and
 * LocalDB connection details, FTP details, run switches, progress counters and the selected tax,
 * server, database and installation modes from the MyAccounts_InstallationSupport enums. Every
 * value lives in a private static field with a starting value, so any code in the process reads
 * and changes the same copy without creating an object. The SQLConnection and LocalDBConnection
 * setters also write Final_Connection, which therefore holds whichever of the two was assigned
 * last. Nested static classes hold fixed upload-type and application-name strings, and
 * CriticalPart returns an XML template whose elements hold placeholder text.
 */
using MyAccounts_InstallationSupport;

namespace DTOLayer
{
    public class MyDTO
    {
        /// <summary>
        /// Returns the shared array itself, not a copy, so a caller that changes an element changes
        /// it for every later reader; it holds the 26 upper-case letters in order, so index 0 is
        /// "A" and index 25 is "Z".
        /// </summary>
        public static string[] MyAlphabits
        {
            get { return MyDTO._MyAlphabits; }
        }

        /// <summary>
        /// Plain switch with no logic attached in this class; it starts false.
        /// </summary>
        public static bool SkipRunScripts
        {
            get { return _SkipRunScripts; }
            set { _SkipRunScripts = value; }
        }

        /// <summary>
        /// Read-only DateTime format: four-digit year, then two-digit month, day, 24-hour hour and
        /// minute with no separators. The result is a 12-character string whose text order matches
        /// time order.
        /// </summary>
        public static string FileVersionFormat
        {
            get { return _FileVersionFormat; }
        }

        /// <summary>
        /// This and the other path properties store whatever string is assigned; nothing here
        /// joins, trims or checks them.
        /// </summary>
        public static string SystemDrivePath
        {
            get { return _SystemDrivePath; }
            set { _SystemDrivePath = value; }
        }

        public static string DestFolder
        {
            get { return _DestFolder; }
            set { _DestFolder = value; }
        }

        public static string CurrentDirectory
        {
            get { return _CurrentDirectory; }
            set { _CurrentDirectory = value; }
        }

        public static string ParentDirectory
        {
            get { return _ParentDirectory; }
            set { _ParentDirectory = value; }
        }

        public static string SQLServerName
        {
            get { return _SQLServerName; }
            set { _SQLServerName = value; }
        }

        public static string SQLDatabaseName
        {
            get { return _SQLDatabaseName; }
            set { _SQLDatabaseName = value; }
        }

        public static string SQLUserId
        {
            get { return _SQLUserId; }
            set { _SQLUserId = value; }
        }

        public static string SQLPassword
        {
            get { return _SQLPassword; }
            set { _SQLPassword = value; }
        }

        /// <summary>
        /// Starts as "dbo" rather than empty, so code that reads it before any assignment gets that
        /// schema name.
        /// </summary>
        public static string SQLSchema
        {
            get { return _SQLSchema; }
            set { _SQLSchema = value; }
        }

        public static string SQLConnection
        {
            get { return _SQLConnection; }
            set
            {
                _SQLConnection = value;
                // Setting SQLConnection also overwrites Final_Connection, making the SQL Server
                // string the active connection until LocalDBConnection is set again.
                _Final_Connection = value;
            }
        }

        /// <summary>
        /// Stored separately and never copied into Final_Connection, so assigning it does not
        /// change the active connection.
        /// </summary>
        public static string SQLConnection_Cloud
        {
            get { return _SQLConnection_Cloud; }
            set { _SQLConnection_Cloud = value; }
        }

        public static string LocalDBInstanceName
        {
            get { return _LocalDBInstanceName; }
            set { _LocalDBInstanceName = value; }
        }

        public static string LocalDBInstanceNameShared
        {
            get { return _LocalDBInstanceNameShared; }
            set { _LocalDBInstanceNameShared = value; }
        }

        public static string LocalDBConnection
        {
            get { return _LocalDBConnection; }
            set 
            { 
                _LocalDBConnection = value;
                // Mirrors the SQLConnection setter: after SQLConnection and then LocalDBConnection
                // are set, Final_Connection holds the LocalDB string; in the reverse order it
                // holds the SQL Server one.
                _Final_Connection = value;
            }
        }

        /// <summary>
        /// Unlike LocalDBConnection, this setter leaves Final_Connection unchanged.
        /// </summary>
        public static string LocalDBConnectionMaster
        {
            get { return _LocalDBConnectionMaster; }
            set { _LocalDBConnectionMaster = value; }
        }

        /// <summary>
        /// Read-only. It changes only through the SQLConnection and LocalDBConnection setters and
        /// is "" until one of them is assigned.
        /// </summary>
        public static string Final_Connection
        {
            get { return _Final_Connection; }
        }

        public static string LocalURL
        {
            get { return _LocalURL; }
            set { _LocalURL = value; }
        }

        public static string FTPURL
        {
            get { return _FTPURL; }
            set { _FTPURL = value; }
        }

        public static string FTPServerName
        {
            get { return _FTPServerName; }
            set { _FTPServerName = value; }
        }

        public static string FTPRootFolder
        {
            get { return _FTPRootFolder; }
            set { _FTPRootFolder = value; }
        }

        public static string FTPApplicationFolder
        {
            get { return _FTPApplicationFolder; }
            set { _FTPApplicationFolder = value; }
        }

        public static string FTPUserId
        {
            get { return _FTPUserId; }
            set { _FTPUserId = value; }
        }

        public static string FTPPassword
        {
            get { return _FTPPassword; }
            set { _FTPPassword = value; }
        }

        public static string ApplicationsSourceFolder
        {
            get { return _ApplicationsSourceFolder; }
            set { _ApplicationsSourceFolder = value; }
        }

        public static string LocalInstallerFolder
        {
            get { return _LocalInstallerFolder; }
            set { _LocalInstallerFolder = value; }
        }

        public static bool CompressOnly
        {
            get { return _CompressOnly; }
            set { _CompressOnly = value; }
        }

        public static string ApplicationName
        {
            get { return _ApplicationName; }
            set { _ApplicationName = value; }
        }

        public static string LocalFileName
        {
            get { return _LocalFileName; }
            set { _LocalFileName = value; }
        }

        public static string LocalFolderPath
        {
            get { return _LocalFolderPath; }
            set { _LocalFolderPath = value; }
        }

        public static bool InternetStatus
        {
            get { return _InternetStatus; }
            set { _InternetStatus = value; }
        }

        public static bool IsInstaller
        {
            get { return _IsInstaller; }
            set { _IsInstaller = value; }
        }

        /// <summary>
        /// Starts as GST, the first TaxMode member.
        /// </summary>
        public static TaxMode TaxMode
        {
            get { return _TaxMode; }
            set { _TaxMode = value; }
        }

        public static SqlServerModel SqlServerModel
        {
            get { return _SqlServerModel; }
            set { _SqlServerModel = value; }
        }

        /// <summary>
        /// Starts as EmptyDB, which is not the enum's first member, so this starting value differs
        /// from default(DBLevel), which is DemoDB.
        /// </summary>
        public static DBLevel MyDBLevel
        {
            get { return _MyDBLevel; }
            set { _MyDBLevel = value; }
        }

        /// <summary>
        /// The two step counters are independent and both start at zero; nothing here keeps
        /// CurrentInstallationStep within TotalInstallationSteps. Integer division by the total
        /// while it is still 0 throws DivideByZeroException.
        /// </summary>
        public static int TotalInstallationSteps
        {
            get { return _TotalInstallationSteps; }
            set { _TotalInstallationSteps = value; }
        }

        public static int CurrentInstallationStep
        {
            get { return _CurrentInstallationStep; }
            set { _CurrentInstallationStep = value; }
        }

        /// <summary>
        /// Starts as Online, not as Local, the enum's first member.
        /// </summary>
        public static InstallationMode MyInstallationMode
        {
            get { return _InstallationMode; }
            set { _InstallationMode = value; }
        }

        public static MyDefaultAppName MyDefaultAppName
        {
            get { return _MyDefaultAppName; }
            set { _MyDefaultAppName = value; }
        }

        /// <summary>
        /// Public static fields, not const or readonly, so any code can reassign them and every
        /// later reader sees the new value; each value equals its field name.
        /// </summary>
        public static class MyUploadType
        {
            public static string GST_Verticals = "GST_Verticals";
            public static string VAT_Verticals = "VAT_Verticals";
            public static string GST_FYCs = "GST_FYCs";
            public static string VAT_FYCs = "VAT_FYCs";
            public static string MyInstaller = "MyInstaller";
            public static string MyUpdator = "MyUpdator";
        }

        /// <summary>
        /// Same pattern as MyUploadType, and every value equals its field name except
        /// TowDBarcodePOS, whose value begins with a digit, which a C# identifier cannot.
        /// </summary>
        public static class MyApps
        {
            public static string MyAccountsInstaller = "MyAccountsInstaller";
            public static string MyAccountsUpdator = "MyAccountsUpdator";
            public static string OTHERS = "OTHERS";
            public static string TowDBarcodePOS = "2DBarcodePOS";
            public static string Apparels = "Apparels";
            public static string ArtJewellery = "ArtJewellery";
            public static string Bakery = "Bakery";
            public static string BooksAndNovelties = "BooksAndNovelties";
            public static string CakeOrderManagement = "CakeOrderManagement";
            public static string ColdStorage = "ColdStorage";
            public static string Fertilizers = "Fertilizers";
            public static string Footwear = "Footwear";
            public static string FurnitureManagement = "FurnitureManagement";
            public static string GamesZone = "GamesZone";
            public static string Jewellery = "Jewellery";
            public static string LibraryManagement = "LibraryManagement";
            public static string Perfumes = "Perfumes";
            public static string PulpAndPaper = "PulpAndPaper";
            public static string PvcRexinManagement = "PvcRexinManagement";
            public static string Restaurant = "Restaurant";
            public static string SpaAndSalon = "SpaAndSalon";
            public static string SuperMarket = "SuperMarket";
            public static string SweetShop = "SweetShop";
            public static string ToyStores = "ToyStores";
            public static string TradeAgencies = "TradeAgencies";
            public static string Vegetables = "Vegetables";
            public static string VisitorManagement = "VisitorManagement";
            public static string WarehouseManagement = "WarehouseManagement";
            public static string FYC_Apparels = "FYC_Apparels";
            public static string FYC_ArtJewellery = "FYC_ArtJewellery";
            public static string FYC_Bakery = "FYC_Bakery";
            public static string FYC_Fertilizers = "FYC_Fertilizers";
            public static string FYC_PulpAndPaper = "FYC_PulpAndPaper";
            public static string FYC_PvcRexinManagement = "FYC_PvcRexinManagement";
            public static string FYC_Restaurant = "FYC_Restaurant";
        }

        private static string[] _MyAlphabits = new string[]
            {
                "A",
                "B",
                "C",
                "D",
                "E",
                "F",
                "G",
                "H",
                "I",
                "J",
                "K",
                "L",
                "M",
                "N",
                "O",
                "P",
                "Q",
                "R",
                "S",
                "T",
                "U",
                "V",
                "W",
                "X",
                "Y",
                "Z"
            };

        /// <summary>
        /// These initializers run once, before the class is first used, and give the starting
        /// values every caller sees; nothing in this class restores them afterwards.
        /// </summary>
        private static bool _SkipRunScripts = false;
        private static string _FileVersionFormat = "yyyyMMddHHmm";
        private static string _SystemDrivePath = "";
        private static string _DestFolder = "";
        private static string _CurrentDirectory = "";
        private static string _ParentDirectory = "";
        private static string _SQLServerName = "";
        private static string _SQLDatabaseName = "";
        private static string _SQLUserId = "";
        private static string _SQLPassword = "";
        private static string _SQLSchema = "dbo";
        private static string _SQLConnection = "";
        private static string _SQLConnection_Cloud = "";
        private static string _LocalDBInstanceName = "";
        private static string _LocalDBInstanceNameShared = "";
        private static string _LocalDBConnection = "";
        private static string _LocalDBConnectionMaster = "";
        private static string _Final_Connection = "";
        private static string _LocalURL = "";
        private static string _FTPURL = "";
        private static string _FTPServerName = "";
        private static string _FTPRootFolder = "";
        private static string _FTPApplicationFolder = "";
        private static string _FTPUserId = "";
        private static string _FTPPassword = "";
        private static string _ApplicationsSourceFolder = "";
        private static string _LocalInstallerFolder = "";
        private static bool _CompressOnly = false;
        private static string _ApplicationName = "";
        private static string _LocalFileName = "";
        private static string _LocalFolderPath = "";
        private static bool _InternetStatus = false;
        private static bool _IsInstaller = false;
        private static TaxMode _TaxMode = TaxMode.GST;
        private static SqlServerModel _SqlServerModel = SqlServerModel.SQLLocalDB;
        private static DBLevel _MyDBLevel = DBLevel.EmptyDB;
        private static int _TotalInstallationSteps = 0;
        private static int _CurrentInstallationStep = 0;
        private static InstallationMode _InstallationMode = InstallationMode.Online;
        /// <summary>
        /// Starts as None, the same text that CriticalPart writes into its MyDefaultAppName
        /// element.
        /// </summary>
        private static MyDefaultAppName _MyDefaultAppName = MyDefaultAppName.None;

        /// <summary>
        /// Builds the same XML text on every call by appending fixed lines: a utf-8 declaration,
        /// then a MyDataset root with one MyDataTable row. That row's TaxMode, SqlServerModel,
        /// MyDBLevel, SQLPassword and MyInstallationMode elements contain the literal tokens
        /// ReplaceTaxMode, ReplaceSqlServerModel and so on, and MyDefaultAppName is fixed to None.
        /// The method reads none of the static properties, so the result does not reflect the
        /// current settings.
        /// </summary>
        public static string CriticalPart()
        {
            string StrData = "";
            StrData = StrData + "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n";
            StrData = StrData + "<MyDataset>\n";
            StrData = StrData + "   <MyDataTable>\n";
            StrData = StrData + "     <TaxMode>ReplaceTaxMode</TaxMode>\n";
            StrData = StrData + "     <SqlServerModel>ReplaceSqlServerModel</SqlServerModel>\n";
            StrData = StrData + "     <MyDBLevel>ReplaceMyDBLevel</MyDBLevel>\n";
            // Blank line inside the row; an XML parser reads it as whitespace between elements.
            StrData = StrData + "\n";
            StrData = StrData + "     <SQLPassword>ReplaceSQLPassword</SQLPassword>\n";
            StrData = StrData + "     <MyInstallationMode>ReplaceMyInstallationMode</MyInstallationMode>\n";
            StrData = StrData + "     <MyDefaultAppName>None</MyDefaultAppName>\n";
            StrData = StrData + " </MyDataTable>\n";
            StrData = StrData + "</MyDataset>\n";
            return StrData;
        }
    }
}
