/*
 * Supports the installer as a set of helpers that share static state through MyDTO. It builds a
 * static catalog of product entries and filters it into combo-box lists. It loads settings from
 * the app config and from encoded XML files into MyDTO, such as paths, FTP details, tax mode, SQL
 * Server model and connection strings. It copies, moves, counts and deletes files and folders,
 * runs SQL against the local and cloud databases, and writes and checks the trial-licence rows.
 * GetConfigData fills CurrentDirectory and SystemDrivePath, and later calls depend on those
 * fields, as do Get_Installation_Specifications, GetClientDetails_Local, GetLocalFolderPath and
 * GetLocalDBFolderPresentStatus. Most methods log their own exceptions through WriteLogFile and
 * return '', 0, false or an empty DataSet instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Linq;
using System.IO.Compression;
using System.Runtime.Remoting;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using Shell32;
using ICSharpCode.SharpZipLib.BZip2;
using DTOLayer;

namespace MyAccounts_InstallationSupport
{
    /// <summary>
    /// Encrypt, Decrypt, EncryptDecrypt and the private ReadXmlFile and GetShell32NameSpaceFolder
    /// have no try block of their own, so their exceptions reach the caller. The other methods
    /// catch, log and return a neutral value, so callers must read such values as failure.
    /// </summary>
    public class GlobalFunctions
    {
        /// <summary>
        /// The field is static, so every GlobalFunctions instance sees the same catalog, and it is
        /// filled at most once while it stays non-empty.
        /// </summary>
        private static List<clsCmbItem> _lstMyApplications = new List<clsCmbItem>();
        List<clsCmbItem> lstMyApplications
        {
            set { _lstMyApplications = value; }
            get { return _lstMyApplications; }
        }
        /// <summary>
        /// Each construction calls InitiateMyApplist, but only a call that finds the shared catalog
        /// empty adds entries.
        /// </summary>
        public GlobalFunctions()
        {
            InitiateMyApplist();
        }
        private void InitiateMyApplist()
        {
            try
            {
                // The Count check stops repeated construction from adding every entry again as a
                // duplicate.
                if (lstMyApplications.Count == 0)
                {
                    // Entry order matters: the Get_* methods walk this list in sequence, so their
                    // results keep this order of installer, updator, OTHERS, verticals and then
                    // the FYC entries.
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.MyAccountsInstaller, "MyAccounts Installer"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.MyAccountsUpdator, "MyAccounts Updator"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.OTHERS, "OTHERS"));

                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.TowDBarcodePOS, "2D BARCODE POS"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Apparels, "APPARELS & TEXTILES(ERP)"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.ArtJewellery, "ART-JEWELLERY MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Bakery, "BAKERY & CONFECTIONERS"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.BooksAndNovelties, "BOOKS & NOVELTIES"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.CakeOrderManagement, "CAKE ORDER MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.ColdStorage, "COLD STORAGE"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Fertilizers, "FERTILIZERS MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Footwear, "FOOTWARE MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FurnitureManagement, "FURNITURE MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.GamesZone, "GAMES ZONE"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Jewellery, "JEWELLERY MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.LibraryManagement, "LIBRARY MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Perfumes, "PERFUMES"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.PulpAndPaper, "PULP AND PAPER MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.PvcRexinManagement, "PVC REXIN MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Restaurant, "F & B RESTAURENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.SpaAndSalon, "SPA & SALON"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.SuperMarket, "SUPERMARKET(SCM)"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.SweetShop, "SWEET SHOP"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.ToyStores, "TOY STORES"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.TradeAgencies, "TRADE AGENCIES"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.Vegetables, "VEGETABLES"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.VisitorManagement, "VISITOR MANAGEMENT"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.WarehouseManagement, "WAREHOUSE MANAGEMENT"));

                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_Apparels, "FYC Apparels"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_ArtJewellery, "FYC ArtJewellery"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_Bakery, "FYC Bakery"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_Fertilizers, "FYC Fertilizers"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_PulpAndPaper, "FYC PulpAndPaper"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_PvcRexinManagement, "FYC PvcRexinManagement"));
                    lstMyApplications.Add(new clsCmbItem(MyDTO.MyApps.FYC_Restaurant, "FYC Restaurant"));
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }

        /// <summary>
        /// Builds a new list each call, with a blank item followed by the catalog entries whose
        /// value equals MyAccountsInstaller, so callers never get the shared catalog itself.
        /// </summary>
        public List<clsCmbItem> Get_InstallerList()
        {
            List<clsCmbItem> Apps = new List<clsCmbItem>();

            try
            {
                // The blank item gives bound combo boxes an empty first choice, and
                // GetSelectedValue returns its empty ValueMember when it is selected.
                Apps.Add(new clsCmbItem("", ""));

                foreach (clsCmbItem Item in lstMyApplications)
                {
                    string Value = Item.ValueMember.ToString();
                    if (Value == MyDTO.MyApps.MyAccountsInstaller)
                    {
                        Apps.Add(Item);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Apps;
        }
        /// <summary>
        /// Works like Get_InstallerList, with the blank item first and then only the
        /// MyAccountsUpdator entries.
        /// </summary>
        public List<clsCmbItem> Get_UpdatorList()
        {
            List<clsCmbItem> Apps = new List<clsCmbItem>();

            try
            {
                Apps.Add(new clsCmbItem("", ""));

                foreach (clsCmbItem Item in lstMyApplications)
                {
                    string Value = Item.ValueMember.ToString();
                    if (Value == MyDTO.MyApps.MyAccountsUpdator)
                    {
                        Apps.Add(Item);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Apps;
        }
        /// <summary>
        /// Returns the blank item, then OTHERS when WithOthers is true, then the 25 vertical
        /// products. Installer, updator and FYC entries never match. Because OTHERS sits before the
        /// verticals in the catalog, WithOthers=true gives blank, OTHERS, 2D BARCODE POS, and so
        /// on.
        /// </summary>
        public List<clsCmbItem> Get_VerticalsList(bool WithOthers)
        {
            List<clsCmbItem> Apps = new List<clsCmbItem>();

            try
            {
                Apps.Add(new clsCmbItem("", ""));

                foreach (clsCmbItem Item in lstMyApplications)
                {
                    string Value = Item.ValueMember.ToString();

                    // The WithOthers test comes first, so with WithOthers false the OTHERS entry
                    // falls through to the vertical test and is skipped there.
                    if (WithOthers && Value == MyDTO.MyApps.OTHERS)
                    {
                        Apps.Add(Item);
                    }
                    else if (
                        Value == MyDTO.MyApps.TowDBarcodePOS
                        || Value == MyDTO.MyApps.Apparels
                        || Value == MyDTO.MyApps.ArtJewellery
                        || Value == MyDTO.MyApps.Bakery
                        || Value == MyDTO.MyApps.BooksAndNovelties
                        || Value == MyDTO.MyApps.CakeOrderManagement
                        || Value == MyDTO.MyApps.ColdStorage
                        || Value == MyDTO.MyApps.Fertilizers
                        || Value == MyDTO.MyApps.Footwear
                        || Value == MyDTO.MyApps.FurnitureManagement
                        || Value == MyDTO.MyApps.GamesZone
                        || Value == MyDTO.MyApps.Jewellery
                        || Value == MyDTO.MyApps.LibraryManagement
                        || Value == MyDTO.MyApps.Perfumes
                        || Value == MyDTO.MyApps.PulpAndPaper
                        || Value == MyDTO.MyApps.PvcRexinManagement
                        || Value == MyDTO.MyApps.Restaurant
                        || Value == MyDTO.MyApps.SpaAndSalon
                        || Value == MyDTO.MyApps.SuperMarket
                        || Value == MyDTO.MyApps.SweetShop
                        || Value == MyDTO.MyApps.ToyStores
                        || Value == MyDTO.MyApps.TradeAgencies
                        || Value == MyDTO.MyApps.Vegetables
                        || Value == MyDTO.MyApps.VisitorManagement
                        || Value == MyDTO.MyApps.WarehouseManagement
                        )
                    {
                        Apps.Add(Item);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Apps;
        }
        /// <summary>
        /// Returns the blank item followed by the seven FYC catalog entries, in catalog order.
        /// </summary>
        public List<clsCmbItem> Get_FYCList()
        {
            List<clsCmbItem> Apps = new List<clsCmbItem>();

            try
            {
                Apps.Add(new clsCmbItem("", ""));

                foreach (clsCmbItem Item in lstMyApplications)
                {
                    string Value = Item.ValueMember.ToString();
                    if (
                    Value == MyDTO.MyApps.FYC_Apparels
                    || Value == MyDTO.MyApps.FYC_ArtJewellery
                    || Value == MyDTO.MyApps.FYC_Bakery
                    || Value == MyDTO.MyApps.FYC_Fertilizers
                    || Value == MyDTO.MyApps.FYC_PulpAndPaper
                    || Value == MyDTO.MyApps.FYC_PvcRexinManagement
                    || Value == MyDTO.MyApps.FYC_Restaurant
                    )
                    {
                        Apps.Add(Item);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Apps;
        }
        /// <summary>
        /// Hands the exception to MyAccountException and swallows any failure of the logger itself,
        /// so a logging error can never escape from the catch blocks that call this method.
        /// </summary>
        public void WriteLogFile(Exception ex)
        {
            try
            {
                MyAccountException dlObj = new MyAccountException();
                dlObj.WriteLogFile(ex);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns true and shows a 'Required' balloon on the box when its text is blank, false
        /// when it has content. An exception, such as a null TextBox, leaves the result true.
        /// </summary>
        public bool IsEmpty(TextBox tb, string Msg)
        {
            bool Result = true;

            try
            {
                // Text of only spaces trims to '' and so counts as empty.
                if (tb.Text.Trim() == "")
                {
                    ShowTip(tb, "Required", Msg, MsgType.Info);
                    return Result;
                }
                else
                {
                    Result = false;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Creates a new balloon ToolTip on each call, with the title and the icon chosen by
        /// msgType. It shows Message over the control for 1000 ms and then moves focus to that
        /// control. MsgType values without a case get no icon.
        /// </summary>
        public void ShowTip(Control txtBox, string Title, string Message, MsgType msgType)
        {
            try
            {
                ToolTip ttp = new ToolTip();
                ttp.ToolTipTitle = Title;
                ttp.IsBalloon = true;
                switch (msgType)
                {
                    case MsgType.Err:
                        ttp.ToolTipIcon = ToolTipIcon.Error;
                        break;
                    case MsgType.Info:
                        ttp.ToolTipIcon = ToolTipIcon.Info;
                        break;
                    case MsgType.Worning:
                        ttp.ToolTipIcon = ToolTipIcon.Warning;
                        break;
                    default:
                        ttp.ToolTipIcon = ToolTipIcon.None;
                        break;
                }

                ttp.Show(Message, txtBox, 1000);
                ttp.Show(Message, txtBox, 1000);
                txtBox.Focus();
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        public bool GetConfigData()
        {
            bool Result = false;

            try
            {
                MyDTO.FTPRootFolder = "WindowsApplications";
                MyDTO.SystemDrivePath = GetSystemDrive();
                // CurrentDirectory is the folder of the running assembly with a trailing
                // backslash, so callers can append file names to it directly.
                MyDTO.CurrentDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + "\\";
                DirectoryInfo di = new DirectoryInfo(MyDTO.CurrentDirectory);
                // ParentDirectory is the folder one level above CurrentDirectory, also ending in a
                // backslash. A root folder has no Parent, which throws and makes the method return
                // false.
                MyDTO.ParentDirectory = di.Parent.FullName + @"\";

                //AppSettings
                ConfigurationManager.RefreshSection("appSettings");
                MyDTO.FTPServerName = "ftp://" + Decrypt(GetAppValue("MyCode08"));
                MyDTO.FTPUserId = Decrypt(GetAppValue("MyCode09"));
                MyDTO.FTPPassword = Decrypt(GetAppValue("MyCode10"));
                // The application and local-installer folders are both derived from the same
                // BaseFolder setting, as two fixed subfolders.
                MyDTO.ApplicationsSourceFolder = Decrypt(GetAppValue("BaseFolder")) + @"\Applications";

                MyDTO.LocalInstallerFolder = Decrypt(GetAppValue("BaseFolder")) + @"\LocalInstaller";

                // Only LOCAL, in any case, changes the mode. Any other value leaves
                // MyInstallationMode as it was, and Get_Installation_Specifications may set it
                // again.
                if (Decrypt(GetAppValue("MyInstallationMode")).ToUpper() == "LOCAL")
                {
                    MyDTO.MyInstallationMode = InstallationMode.Local;
                }

                // Result is true only when every step ran without an exception. A failure part-way
                // leaves the earlier MyDTO fields already set.
                Result = true;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }

        public string SaveClientGroupInfo(ClientInfo_DTO DTO)
        {
            try
            {
                SqlParameter[] _arrPara = new SqlParameter[3];
                // An NVarChar output parameter needs a size for SQL Server to return its text. The
                // returned id must fit in 1000 characters.
                _arrPara[0] = new SqlParameter("@TransId", SqlDbType.NVarChar, 1000);
                _arrPara[0].Direction = ParameterDirection.Output;
                _arrPara[0].Value = "";
                _arrPara[1] = new SqlParameter("@XmlData", SqlDbType.Xml);
                _arrPara[1].Value = DTO.XMLData.ToString();
                _arrPara[2] = new SqlParameter("@FLAGS", SqlDbType.Int);
                _arrPara[2].Value = DTO.Flag;

                DBFunctions.ExecuteNonQuery(MyDTO.SQLConnection_Cloud, CommandType.StoredProcedure, "Proc_tbl_ClientsGroupInfo", _arrPara);
                DTO.TranNo = _arrPara[0].Value.ToString();
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return DTO.TranNo;
        }
        public string SaveClientInfo(ClientInfo_DTO DTO)
        {
            try
            {
                SqlParameter[] _arrPara = new SqlParameter[3];
                _arrPara[0] = new SqlParameter("@LEADID", SqlDbType.NVarChar, 1000);
                _arrPara[0].Direction = ParameterDirection.Output;
                _arrPara[0].Value = "";
                _arrPara[1] = new SqlParameter("@XmlData", SqlDbType.Xml);
                _arrPara[1].Value = DTO.XMLData.ToString();
                _arrPara[2] = new SqlParameter("@FLAGS", SqlDbType.Int);
                _arrPara[2].Value = DTO.Flag;

                DBFunctions.ExecuteNonQuery(MyDTO.SQLConnection_Cloud, CommandType.StoredProcedure, "PROC_WEB_LEADGENERATION_OffLine", _arrPara);
                DTO.TranNo = _arrPara[0].Value.ToString();
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return DTO.TranNo;
        }
        /// <summary>
        /// Returns '' instead of null for a missing key, so Decrypt and the string comparisons in
        /// GetConfigData never see null.
        /// </summary>
        private string GetAppValue(string strSetting)
        {
            string strValue = "";
            try
            {
                strValue = ConfigurationManager.AppSettings[strSetting];
                if (strValue == null)
                {
                    strValue = "";
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
            return strValue;
        }

        /// <summary>
        /// Builds and creates the folder &lt;drive root&gt;&lt;MyAccountsInstallationProcess
        /// name&gt;\&lt;ApplicationName&gt;\ and returns it with a trailing backslash. It returns
        /// '' when SystemDrivePath does not exist, which includes the case where GetConfigData has
        /// not yet set it.
        /// </summary>
        public string GetLocalFolderPath()
        {
            string LocalMyAccountsSourceFolder = "";
            try
            {
                if (System.IO.Directory.Exists(MyDTO.SystemDrivePath))
                {
                    LocalMyAccountsSourceFolder = MyDTO.SystemDrivePath;

                    // SystemDrivePath is a root such as C:\ that already ends in a backslash, so
                    // the enum name is appended with no separator.
                    LocalMyAccountsSourceFolder += CurrentApplication.MyAccountsInstallationProcess.ToString();
                    Create_Directory(LocalMyAccountsSourceFolder);

                    LocalMyAccountsSourceFolder = LocalMyAccountsSourceFolder + @"\" + MyDTO.ApplicationName + @"\";
                    Create_Directory(LocalMyAccountsSourceFolder);
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return LocalMyAccountsSourceFolder;
        }
        /// <summary>
        /// Leaves the bar hidden with Maximum and Value at zero, ready for the next operation to
        /// set its own range.
        /// </summary>
        public void ResetProgressbar(MyProgressBar PB)
        {
            try
            {
                PB.Visible = false;
                PB.Maximum = 0;
                PB.Value = 0;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Counts files in every nested folder as well, by calling the recursive overload with
        /// IncludingSub set to true.
        /// </summary>
        public int GetFilesCountOfFolder(string FolderPath)
        {
            int Result = 0;

            try
            {
                Result = GetFilesCountOfFolder(FolderPath, true);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Adds the number of files in FolderPath to the counts from each subfolder when
        /// IncludingSub is set. For example, 3 files in the root plus 2 in one subfolder gives 5.
        /// </summary>
        public int GetFilesCountOfFolder(string FolderPath, bool IncludingSub)
        {
            int Result = 0;

            try
            {
                string[] arrFiles = Directory.GetFiles(FolderPath, "*.*");

                Result += arrFiles.Count();

                if (IncludingSub)
                {
                    string[] arrSubFolders = Directory.GetDirectories(FolderPath, "*.*");

                    foreach (string Folder in arrSubFolders)
                    {
                        // Each recursive call has its own try, so an unreadable subfolder only
                        // drops its own branch from the total instead of ending the whole count.
                        Result += GetFilesCountOfFolder(Folder, IncludingSub);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Counts folders at every depth by calling the recursive overload with IncludingSub set to
        /// true.
        /// </summary>
        public int GetFoldersCountOfFolder(string FolderPath)
        {
            int Result = 0;

            try
            {
                Result = GetFoldersCountOfFolder(FolderPath, true);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Counts the direct subfolders, then, when IncludingSub is set, adds each one's own nested
        /// count. For example, a root with A and B, where A holds C, gives 2 + 1 + 0 = 3.
        /// </summary>
        public int GetFoldersCountOfFolder(string FolderPath, bool IncludingSub)
        {
            int Result = 0;

            try
            {
                string[] arrFolder = Directory.GetDirectories(FolderPath, "*.*");

                Result += arrFolder.Count();

                if (IncludingSub)
                {
                    foreach (string Folder in arrFolder)
                    {
                        Result += GetFoldersCountOfFolder(Folder, IncludingSub);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Returns the length in bytes. FileInfo.Length throws for a missing file, so such a path
        /// is logged and gives 0.
        /// </summary>
        public long GetFileSize(string FileFullPath)
        {
            long Result = 0;

            try
            {
                FileInfo fi = new FileInfo(FileFullPath);
                Result += fi.Length;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Picks the largest unit the size exceeds and rounds to two decimals. For example, 1536 is
        /// above 1024 but not above 1048576, so it gives 1536/1024 = '1.5 KBs'.
        /// </summary>
        public string GetSizeString(long FullSize)
        {
            string Result = "";

            try
            {
                string Unit = "";
                double Size = 0;

                long KBytes = 1024;
                long MBytes = KBytes * 1024;
                long GBytes = MBytes * 1024;

                // The comparisons are strict, so an exact boundary stays in the smaller unit. For
                // example, 1024 gives '1024 Bytes' and 1048576 gives '1024 KBs'.
                if (FullSize > GBytes) //GB
                {
                    Unit = " GBs";
                    Size = (FullSize * 1.0) / GBytes;
                }
                else if (FullSize > MBytes) //MB
                {
                    Unit = " MBs";
                    Size = (FullSize * 1.0) / MBytes;
                }
                else if (FullSize > KBytes) //KB
                {
                    Unit = " KBs";
                    Size = (FullSize * 1.0) / KBytes;
                }
                else //B
                {
                    Unit = " Bytes";
                    Size = FullSize;
                }

                Size = Math.Round(Size, 2);

                // The double is formatted with the current culture, so the decimal separator can
                // be a comma on some systems.
                Result = Size + Unit;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }

        /// <summary>
        /// Fills a new ClientInfo_DTO from the cloud tbl_Systeminfo row that matches the DTO's
        /// licence key and GSTIN. Returns true only when such a row is found.
        /// </summary>
        public bool GetClientDetails_Online()
        {
            bool Result = false;

            try
            {
                ClientInfo_DTO DTO = new ClientInfo_DTO();
                DTO.Reset();

                // The cloud lookup runs only when the DTO holds a GSTIN after Reset. Otherwise the
                // method returns false without querying.
                if (DTO.GSTIN != "")
                {
                    string QryWithClientId1 = "";
                    QryWithClientId1 += "Select IsNull(RefLeadId,'')[RefLeadId], IsNull(ContactName, '') As ContactName, IsNull(Email, '') As Email, IsNull(Phone2, '') As M_Phone, IsNull(Phone1, '') As Off_Phone, IsNull(CompName, '') As Company, IsNull(BranchName, '') Location, IsNull(I.Desc1, '') As IndustryName,\n";
                    QryWithClientId1 += "IsNull(CompAddress, '') As Add_Address_Street, '' As Add_District, IsNull(CityId, '') As Add_City, IsNull(StateId, '') As Add_State_Province, '' As Add_Zip_postcode, '' As Website,\n";
                    QryWithClientId1 += "LicenseNo,LicenseVersion \n";
                    QryWithClientId1 += "From tbl_Systeminfo L \n";
                    // The industry join treats an empty or null Lead_Industry as '0' before
                    // comparing it with IndustryId as text.
                    QryWithClientId1 += "Left Join IndustryMaster I on I.IndustryId = Convert(Varchar(100), (Case When IsNull(L.Lead_Industry, '') = '' Then '0' else IsNull(L.Lead_Industry, '') End))\n";

                    string QryWithClientId2 = "";
                    QryWithClientId2 += QryWithClientId1;
                    // LicenseNo is matched against the DTO's LeadID. Both values are sent as
                    // parameters, with null replaced by ''.
                    QryWithClientId2 += "Where L.LicenseNo = @LeadID And GSTIN = @GSTIN ;";

                    DataSet Dataset = LoadTableData(QryWithClientId2, MyDTO.SQLConnection_Cloud, new SqlParameter("@LeadID", DTO.LeadID ?? ""), new SqlParameter("@GSTIN", DTO.GSTIN ?? ""));

                    // Only the first matching row is read. When no row matches, the DTO stays as
                    // Reset left it and the method returns false.
                    if (IsDSHasRows(Dataset))
                    {
                        DataRow dr = Dataset.Tables[0].Rows[0];

                        DTO.LeadID = dr["RefLeadId"].ToString();
                        DTO.LicenseNo = dr["LicenseNo"].ToString();
                        DTO.CompName = dr["Company"].ToString();
                        DTO.BranchName = dr["Location"].ToString();
                        DTO.PhoneNo = dr["M_Phone"].ToString();
                        // Phone and email are marked verified because they come from the cloud
                        // record. The query supplies '' for district, ZIP and website.
                        DTO.IsPhoneNoVerified = true;
                        DTO.EmailId = dr["Email"].ToString();
                        DTO.IsEmailIdVerified = true;
                        DTO.ContactPerson = dr["ContactName"].ToString();
                        DTO.AppName = dr["IndustryName"].ToString();
                        DTO.Add_Address = dr["Add_Address_Street"].ToString();
                        DTO.Add_District = dr["Add_District"].ToString();
                        DTO.Add_City_Code = dr["Add_City"].ToString();
                        DTO.Add_State_Code = dr["Add_State_Province"].ToString();
                        DTO.Add_ZIP = dr["Add_Zip_postcode"].ToString();
                        DTO.Off_Phone = dr["Off_Phone"].ToString();
                        DTO.LicenseVersion = dr["LicenseVersion"].ToString();

                        DTO.ResultMsg = "Successfull !";

                        Result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Fills a new ClientInfo_DTO from the first row of the XML file CInfo.dll in
        /// CurrentDirectory. Returns false when the file is missing, has no rows or fails to parse.
        /// </summary>
        public bool GetClientDetails_Local()
        {
            bool Result = false;

            try
            {
                ClientInfo_DTO DTO = new ClientInfo_DTO();
                DTO.Reset();

                string XmlFilePath = MyDTO.CurrentDirectory + @"\CInfo.dll";

                if (File.Exists(XmlFilePath))
                {
                    DataSet ds = new DataSet();
                    ReadXmlFile(ds, XmlFilePath);

                    if (IsDSHasRows(ds))
                    {
                        DataRow dr = ds.Tables[0].Rows[0];

                        // Every stored field is in Encrypt form and goes through Decrypt. The
                        // ServiceID column fills LicenseNo.
                        DTO.LeadID = Decrypt(dr["LeadID"].ToString());
                        DTO.GSTIN = Decrypt(dr["GSTIN"].ToString());
                        DTO.LicenseNo = Decrypt(dr["ServiceID"].ToString());
                        DTO.CompName = Decrypt(dr["CompName"].ToString());
                        DTO.BranchName = Decrypt(dr["BranchName"].ToString());
                        DTO.PhoneNo = Decrypt(dr["PhoneNo"].ToString());
                        // Convert.ToBoolean accepts only 'True' or 'False', in any case, after
                        // decoding. Any other text throws, which is logged and returns false with
                        // the fields above already filled.
                        DTO.IsPhoneNoVerified = Convert.ToBoolean(Decrypt(dr["IsPhoneNoVerified"].ToString()));
                        DTO.EmailId = Decrypt(dr["EmailId"].ToString());
                        DTO.IsEmailIdVerified = Convert.ToBoolean(Decrypt(dr["IsEmailIdVerified"].ToString()));
                        DTO.ContactPerson = Decrypt(dr["ContactPerson"].ToString());
                        DTO.AppName = Decrypt(dr["AppName"].ToString());
                        DTO.Add_Address = Decrypt(dr["Add_Address"].ToString());
                        DTO.Add_District = Decrypt(dr["Add_District"].ToString());
                        DTO.Add_City_Code = Decrypt(dr["Add_City_Code"].ToString());
                        DTO.Add_State_Code = Decrypt(dr["Add_State_Code"].ToString());
                        DTO.Add_ZIP = Decrypt(dr["Add_ZIP"].ToString());
                        DTO.Off_Phone = Decrypt(dr["Off_Phone"].ToString());
                        DTO.ResultMsg = Decrypt(dr["ResultMsg"].ToString());

                        Result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Returns the chosen folder, or '' when the dialog is cancelled or fails.
        /// </summary>
        public string BrowseFolder(FolderBrowserDialog fbd)
        {
            string Result = "";

            try
            {
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    Result = fbd.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// FileInfo.Name gives the last path segment, so D:\Apps\Bakery yields 'Bakery'. An empty
        /// path returns '' without building a FileInfo.
        /// </summary>
        public string GetSelecteFolderName(string Path)
        {
            string Result = "";

            try
            {
                if (Path != "")
                {
                    FileInfo fi = new FileInfo(Path);
                    Result = fi.Name;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        public string SendPhoneOTP(string PhNo)
        {
            string OTP = "";

            try
            {
                OTP = "2017";
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return OTP;
        }
        public string SendEmailOTP(string EmailId)
        {
            string OTP = "";

            try
            {
                OTP = "1234";
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return OTP;
        }
        /// <summary>
        /// Reads the ValueMember of the selected item straight from the bound list. It returns ''
        /// for a null combo, a missing or differently typed DataSource, or no selection.
        /// </summary>
        public string GetSelectedValue(ComboBox cmb)
        {
            string sv = "";

            try
            {
                if (cmb == null)
                {
                    return sv;
                }
                if (cmb.DataSource == null)
                {
                    return sv;
                }
                // The exact type test means only combos bound to a List<clsCmbItem>, such as the
                // Get_*List results, are read. SelectedIndex then indexes that same list.
                if (cmb.DataSource.GetType() != typeof(List<clsCmbItem>))
                {
                    return sv;
                }
                if (cmb.SelectedIndex < 0)
                {
                    return sv;
                }

                sv = ((List<clsCmbItem>)cmb.DataSource)[cmb.SelectedIndex].ValueMember;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return sv;
        }
        /// <summary>
        /// Takes the Desktop folder's path and reduces it to its root through
        /// GetBaseDriveNameOfPath.
        /// </summary>
        public string GetSystemDrive()
        {
            string SystemDrivePath = "";

            try
            {
                SystemDrivePath = GetBaseDriveNameOfPath(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return SystemDrivePath;
        }
        /// <summary>
        /// Walks up the path until no parent remains and returns the root. For example,
        /// C:\Users\x\Desktop goes to C:\Users\x, then C:\Users, then C:\, and GetDirectoryName of
        /// C:\ gives null, which ends the loop.
        /// </summary>
        public string GetBaseDriveNameOfPath(string MyPath)
        {
            string SystemDrivePath = "";

            try
            {
                SystemDrivePath = MyPath;

                bool Stat = false;
                while (!Stat)
                {
                    string Temp = Path.GetDirectoryName(SystemDrivePath);
                    if (Temp == null)
                    {
                        Stat = true;
                    }
                    else
                    {
                        SystemDrivePath = Temp;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return SystemDrivePath;
        }
        /// <summary>
        /// Shifts each character below 128 up by 128 and leaves the others unchanged. For example,
        /// 'W' (87) becomes 215 and 'y' (121) becomes 249. Decrypt reverses it, and it is the form
        /// used for the specification, client and licence values.
        /// </summary>
        public string Encrypt(string text)
        {
            string OutString = "";
            for (int i = 0; i < text.Length; i++)
            {
                char j = Convert.ToChar(text.Substring(i, 1));
                int k = j;
                if (k < 128)
                {
                    k = k + 128;
                }

                OutString = OutString + (char)k;
            }
            return OutString;
        }
        /// <summary>
        /// Shifts each character above 128 down by 128. For example, 215 becomes 'W' (87).
        /// Characters of 128 and below pass through unchanged, so plain ASCII text comes out as it
        /// went in.
        /// </summary>
        public string Decrypt(string text)
        {
            string OutString = "";
            for (int i = 0; i < text.Length; i++)
            {
                char j = Convert.ToChar(text.Substring(i, 1));
                int k = j;
                if (k > 128)
                {
                    k = k - 128;
                }

                OutString = OutString + (char)k;
            }
            return OutString;
        }
        /// <summary>
        /// Toggles each character by 128: below 128 goes up and above 128 goes down, so running it
        /// twice restores the text. For example, 'W' goes to 215 and back to 87. A character of
        /// exactly 128 is left alone.
        /// </summary>
        public string EncryptDecrypt(string text)
        {
            string OutString = "";
            for (int i = 0; i < text.Length; i++)
            {
                char j = Convert.ToChar(text.Substring(i, 1));
                int k = j;
                if (k < 128)
                {
                    k = k + 128;
                }
                else if (k > 128)
                {
                    k = k - 128;
                }

                OutString = OutString + (char)k;
            }
            return OutString;
        }

        /// <summary>
        /// Returns true only when the user presses Yes. A failure to show the dialog also gives
        /// false.
        /// </summary>
        public bool MessageYesNo(string Message, string Header)
        {
            bool Result = false;

            try
            {
                if (MessageBox.Show(Message, Header, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        public void MessageOK(string Message, string Header)
        {
            try
            {
                MessageBox.Show(Message, Header, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Clears InternetStatus before the dialog opens, so the flag is already false while the
        /// message is on screen.
        /// </summary>
        public void MessageInternetError()
        {
            try
            {
                MyDTO.InternetStatus = false;
                MessageOK("Please check internet connection !", "Error Connection");
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Returns true only when this call created the folder. An existing folder gives false,
        /// which is why callers that just need the folder ignore the result.
        /// </summary>
        public bool Create_Directory(string DirPath)
        {
            bool Result = false;

            try
            {
                if (!(Directory.Exists(DirPath)))
                {
                    Directory.CreateDirectory(DirPath);
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Removes empty folders bottom-up. It first recurses into every subfolder, then deletes
        /// DirPath itself if nothing is left in it.
        /// </summary>
        public void Delete_EmptyDirectory(string DirPath)
        {
            try
            {
                string[] arrFolder = Directory.GetDirectories(DirPath, "*.*");
                foreach (string Folder in arrFolder)
                {
                    this.Delete_EmptyDirectory(Folder);
                }

                // The folder is listed again because the recursive calls may have just removed
                // subfolders. A folder that held only empty subfolders therefore gets deleted in
                // the same pass.
                string[] arrFolder1 = Directory.GetDirectories(DirPath, "*.*");
                string[] arrFile = Directory.GetFiles(DirPath, "*.*");
                if (arrFolder1.Count() == 0 && arrFile.Count() == 0)
                {
                    this.Delete_Directory(DirPath);
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Deletes the folder and everything in it. Returns false when the folder does not exist or
        /// the delete fails.
        /// </summary>
        public bool Delete_Directory(string DirPath)
        {
            bool Result = false;

            try
            {
                if (Directory.Exists(DirPath))
                {
                    Directory.Delete(DirPath, true);
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Moves a folder tree by copying the top-level files, moving each subfolder recursively,
        /// and then deleting the source. Returns true only when every level succeeded.
        /// </summary>
        public bool Move_Directory(string Dir_SourcePath, string Dir_DestinationPath)
        {
            bool Result = false;

            try
            {
                // If any top-level file fails to copy, nothing is deleted and the files already
                // copied stay at the destination.
                if (Copy_Directory(Dir_SourcePath, Dir_DestinationPath))
                {
                    //// Copy_Directory takes the top-level files only, so each subfolder moves before the source is deleted.
                    bool SubDirectoryStatus = true;
                    foreach (string SubDirectory in Directory.GetDirectories(Dir_SourcePath, "*.*"))
                    {
                        DirectoryInfo di = new DirectoryInfo(SubDirectory);
                        if (!Move_Directory(SubDirectory, Dir_DestinationPath + @"\" + di.Name))
                        {
                            SubDirectoryStatus = false;
                        }
                    }

                    // The source is deleted only when every subfolder moved. One failed subfolder
                    // leaves the source in place, without the sibling subfolders that moved and
                    // deleted themselves, and returns false.
                    if (SubDirectoryStatus)
                    {
                        Result = Delete_Directory(Dir_SourcePath);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Copies only the top-level files of a folder into the destination, creating it if needed.
        /// Returns false for a missing source or when any file fails. An empty source gives true.
        /// </summary>
        public bool Copy_Directory(string Dir_SourcePath, string Dir_DestinationPath)
        {
            bool Result = false;

            try
            {
                if (!(Directory.Exists(Dir_SourcePath)))
                {
                    return Result;
                }

                Create_Directory(Dir_DestinationPath);

                string[] arrFiles = Directory.GetFiles(Dir_SourcePath, "*.*");

                bool BaseDirectoryStatus = true;
                // A failed file does not stop the loop. The remaining files are still copied and
                // the overall result becomes false.
                foreach (string FilePath in arrFiles)
                {
                    FileInfo fi = new FileInfo(FilePath);

                    if (!Copy_File(FilePath, Dir_DestinationPath + @"\" + fi.Name))
                    {
                        BaseDirectoryStatus = false;
                    }
                }

                Result = BaseDirectoryStatus;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// For each top-level file name in the source, deletes the file of the same name in the
        /// destination. Returns false when the source is missing or any deletion does not happen.
        /// </summary>
        public bool Delete_Copied_DirectoryFilesInDestination(string Dir_SourcePath, string Dir_DestinationPath)
        {
            bool Result = false;

            try
            {
                if (!(Directory.Exists(Dir_SourcePath)))
                {
                    return Result;
                }

                Create_Directory(Dir_DestinationPath);

                string[] arrFiles = Directory.GetFiles(Dir_SourcePath, "*.*");

                bool BaseDirectoryStatus = true;
                foreach (string FilePath in arrFiles)
                {
                    FileInfo fi = new FileInfo(FilePath);

                    // Delete_File returns false when the target is absent, so a destination that
                    // lacks one of the names also makes the result false.
                    if (!Delete_File(Dir_DestinationPath + @"\" + fi.Name))
                    {
                        BaseDirectoryStatus = false;
                    }
                }

                Result = BaseDirectoryStatus;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Replaces any existing destination file with a copy of the source. Returns false on any
        /// failure, such as a missing source or a locked target.
        /// </summary>
        public bool Copy_File(string File_SourcePath, string File_DestinationPath)
        {
            bool Result = false;

            try
            {
                // The target is removed first because File.Copy without the overwrite flag throws
                // when the destination exists.
                Delete_File(File_DestinationPath);

                File.Copy(File_SourcePath, File_DestinationPath);
                Result = true;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Copies the file, then deletes the source. If the delete fails, both files remain and the
        /// result is false.
        /// </summary>
        public bool Move_File(string File_SourcePath, string File_DestinationPath)
        {
            bool Result = false;

            try
            {
                if (Copy_File(File_SourcePath, File_DestinationPath))
                {
                    Result = Delete_File(File_SourcePath);
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Returns true only when a file existed and was deleted. A missing file gives false
        /// without an error.
        /// </summary>
        public bool Delete_File(string FilePath)
        {
            bool Result = false;

            try
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Opens the folder in Explorer with a trailing backslash added. An empty path opens
        /// nothing.
        /// </summary>
        public void Open_Directory(string DirPath)
        {
            try
            {
                if (DirPath != "")
                {
                    Process.Start("explorer.exe", DirPath + @"\");
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Checks the first table.
        /// </summary>
        public bool IsDSHasRows(DataSet DS)
        {
            bool Result = false;

            try
            {
                Result = IsDSHasRows(DS, 0);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        public bool IsDSHasRows(DataSet DS, int TableIndex)
        {
            bool Result = false;

            try
            {
                // The conditions are evaluated left to right and stop early, so a null DataSet or
                // a missing table index never reaches the Rows lookup.
                if (DS != null && DS.Tables.Count > TableIndex && DS.Tables[TableIndex].Rows.Count > 0)
                {
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Builds the one-row specification table with six columns whose values are already in
        /// Encrypt form. Get_Installation_Specifications falls back to it, and CreateSpecifications
        /// uses it as a template and overwrites every column.
        /// </summary>
        public DataSet Get_SpecificationsDefaultDataset()
        {
            DataSet ds = new DataSet();

            try
            {
                DataTable dtSpecifications = new DataTable();
                dtSpecifications.Columns.Add("TaxMode");
                dtSpecifications.Columns.Add("SqlServerModel");
                dtSpecifications.Columns.Add("MyDBLevel");
                dtSpecifications.Columns.Add("MyInstallationMode");
                dtSpecifications.Columns.Add("MyDefaultAppName");
                dtSpecifications.Columns.Add("SQLPassword");

                dtSpecifications.Rows.Add("ÇÓÔ", "ÓÑÌÌïãáìÄÂ", "ÄåíïÄÂ", "ïîìéîå", "Îïîå", "<ENCRYPTED_SQL_PASSWORD>");

                ds = new DataSet();
                ds.Tables.Add(dtSpecifications);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return ds;
        }
        /// <summary>
        /// Loads the installation specification from CriticalPart.dll in CurrentDirectory, or from
        /// the built-in defaults, into MyDTO. For a LocalDB setup it also fills the LocalDB names
        /// and connection strings.
        /// </summary>
        public bool Get_Installation_Specifications()
        {
            bool Result = false;

            try
            {
                DataSet ds = new DataSet();

                string XmlFilePath = MyDTO.CurrentDirectory + @"\CriticalPart.dll";
                if (System.IO.File.Exists(XmlFilePath))
                {
                    ReadXmlFile(ds, XmlFilePath);
                }

                // A missing or empty file falls back to the defaults. An XML parse error inside
                // ReadXmlFile throws instead, which jumps to the catch with no fallback and
                // returns false.
                if (!IsDSHasRows(ds))
                {
                    ds = Get_SpecificationsDefaultDataset();
                }

                // These defaults hold when a decoded value matches none of the cases below.
                // MyInstallationMode has no default here and keeps its previous value.
                MyDTO.TaxMode = TaxMode.GST;
                MyDTO.SqlServerModel = SqlServerModel.SQLLocalDB;
                MyDTO.MyDBLevel = DBLevel.DemoDB;

                DataRow dr = ds.Tables[0].Rows[0];
                // TaxMode, SqlServerModel and MyDBLevel are compared case-sensitively, so the
                // decoded text must equal the enum names exactly, as CreateSpecifications writes
                // them.
                switch (Decrypt(dr["TaxMode"].ToString()))
                {
                    case "GST":
                        MyDTO.TaxMode = TaxMode.GST;
                        break;
                    case "VAT":
                        MyDTO.TaxMode = TaxMode.VAT;
                        break;
                    case "DEVELOPER":
                        MyDTO.TaxMode = TaxMode.DEVELOPER;
                        break;
                    case "TESTER":
                        MyDTO.TaxMode = TaxMode.TESTER;
                        break;
                }
                switch (Decrypt(dr["SqlServerModel"].ToString()))
                {
                    case "SQLLocalDB":
                        MyDTO.SqlServerModel = SqlServerModel.SQLLocalDB;
                        break;
                    case "SQLServerDB":
                        MyDTO.SqlServerModel = SqlServerModel.SQLServerDB;
                        break;
                }
                switch (Decrypt(dr["MyDBLevel"].ToString()))
                {
                    case "DemoDB":
                        MyDTO.MyDBLevel = DBLevel.DemoDB;
                        break;
                    case "EmptyDB":
                        MyDTO.MyDBLevel = DBLevel.EmptyDB;
                        break;
                }
                // ToUpper runs on the encoded text before Decrypt. Encoded lower-case ASCII
                // letters sit at 225 to 250 and upper-case to 193 to 218, so the decoded text
                // comes out upper-case: 'z' (122), stored as 250, becomes 218 and decodes to 'Z'
                // (90).
                switch (Decrypt(dr["MyInstallationMode"].ToString().ToUpper()))
                {
                    case "LOCAL":
                        MyDTO.MyInstallationMode = InstallationMode.Local;
                        break;
                    case "ONLINE":
                        MyDTO.MyInstallationMode = InstallationMode.Online;
                        break;
                }
                // Any value not listed, including an empty one, selects Regular.
                switch (Decrypt(dr["MyDefaultAppName"].ToString().ToUpper()))
                {
                    case "FYC_APPARELS":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.FYC_Apparels;
                        break;
                    case "FYC_BAKERY":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.FYC_Bakery;
                        break;
                    case "FYC_RESTAURANT":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.FYC_Restaurant;
                        break;
                    case "KYC":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.KYC;
                        break;
                    case "KYC_APPROVE":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.KYC_Approve;
                        break;
                    case "DEMO_LICENSE_INSTALLER":
                        MyDTO.MyDefaultAppName = MyDefaultAppName.Demo_License_Installer;
                        break;
                    default:
                        MyDTO.MyDefaultAppName = MyDefaultAppName.Regular;
                        break;
                }

                MyDTO.SQLPassword = Decrypt(dr["SQLPassword"].ToString());

                // Only the LocalDB model gets instance names, a database name, a login and
                // connection strings here. For SQLServerDB these MyDTO fields keep what earlier
                // code set.
                if (MyDTO.SqlServerModel == SqlServerModel.SQLLocalDB)
                {
                    MyDTO.LocalDBInstanceName = "MyAccInstance";
                    MyDTO.LocalDBInstanceNameShared = "MyAccInstanceShared";

                    MyDTO.SQLServerName = @"(LocalDB)\" + MyDTO.LocalDBInstanceName;
                    MyDTO.SQLDatabaseName = "MyAccountsLocalDB";
                    MyDTO.SQLUserId = "MyAccUser";
                    // An empty decoded password falls back to the built-in one, so the login
                    // string is never built with an empty password.
                    if (MyDTO.SQLPassword == "")
                        MyDTO.SQLPassword = "<SQL_PASSWORD>";

                    // The master connection uses Windows integrated security. The application
                    // connection logs in with the SQL user and password set above.
                    MyDTO.LocalDBConnectionMaster = string.Format("Data Source = " + MyDTO.SQLServerName + ";Initial Catalog = master;Integrated Security = True");
                    MyDTO.LocalDBConnection = string.Format("Data Source = " + MyDTO.SQLServerName + ";Initial Catalog = " + MyDTO.SQLDatabaseName + ";User Id = " + MyDTO.SQLUserId + ";Password = " + MyDTO.SQLPassword + ";");
                }

                Result = true;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Writes the current MyDTO specification to CriticalPart.dll in strTargetDir as encoded
        /// XML, in the form Get_Installation_Specifications reads back.
        /// </summary>
        public void CreateSpecifications(string strTargetDir)
        {
            try
            {
                DataSet ds = Get_SpecificationsDefaultDataset();

                if (IsDSHasRows(ds))
                {
                    // Each value is the enum name, encoded, so the file round-trips. For example,
                    // MyDefaultAppName.FYC_Bakery is written as 'FYC_Bakery', and the reader
                    // upper-cases it to FYC_BAKERY and matches its case.
                    ds.Tables[0].Rows[0]["TaxMode"] = Encrypt(MyDTO.TaxMode.ToString());
                    ds.Tables[0].Rows[0]["MyDBLevel"] = Encrypt(MyDTO.MyDBLevel.ToString());
                    ds.Tables[0].Rows[0]["SqlServerModel"] = Encrypt(MyDTO.SqlServerModel.ToString());
                    ds.Tables[0].Rows[0]["SQLPassword"] = Encrypt(MyDTO.SQLPassword.ToString());
                    ds.Tables[0].Rows[0]["MyInstallationMode"] = Encrypt(MyDTO.MyInstallationMode.ToString());
                    ds.Tables[0].Rows[0]["MyDefaultAppName"] = Encrypt(MyDTO.MyDefaultAppName.ToString());

                    string strXMLPath = strTargetDir + "\\CriticalPart.dll";
                    if (File.Exists(strXMLPath))
                    {
                        File.Delete(strXMLPath);
                    }
                    ds.WriteXml(strXMLPath);
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Appends every file under SourceFolder, at any depth, whose path contains SearchFileName
        /// to FilePaths. Returns true when at least one match was added at any level.
        /// </summary>
        public bool SearchFile(string SourceFolder, string SearchFileName, ref List<string> FilePaths)
        {
            bool Result = false;

            try
            {
                string[] Files = System.IO.Directory.GetFiles(SourceFolder, "*.*");
                foreach (string fileName in Files)
                {
                    // Contains is tested case-sensitively against the full path that GetFiles
                    // returns, so a match within a folder name also counts.
                    if (fileName.Contains(SearchFileName))
                    {
                        FilePaths.Add(fileName);
                        Result = true;
                    }
                }

                string[] Directories = System.IO.Directory.GetDirectories(SourceFolder, "*.*");
                foreach (string dir in Directories)
                {
                    // A folder whose listing fails logs the error in its own call and contributes
                    // no matches, while the search continues with the sibling folders.
                    if (SearchFile(dir, SearchFileName, ref FilePaths))
                    {
                        Result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Looks for SqlLocalDB.exe under every 'Microsoft SQL Server' folder inside any 'Program
        /// Files' folder at the root of SystemDrivePath. Returns true when at least one copy is
        /// found.
        /// </summary>
        public bool GetLocalDBFolderPresentStatus()
        {
            bool Result = false;

            try
            {
                string BaseDirectory = "";

                //// set base program files folders
                BaseDirectory = MyDTO.SystemDrivePath;

                //// appending program files to base
                List<string> ProgramFilesFolders = new List<string>();
                string[] arrFolder = System.IO.Directory.GetDirectories(BaseDirectory, "*.*");
                foreach (string Folder in arrFolder)
                {
                    // The substring match picks up both Program Files and Program Files (x86) at
                    // the drive root.
                    if (Folder.Contains("Program Files"))
                    {
                        ProgramFilesFolders.Add(Folder);
                    }
                }

                //// appending MicroSoft folder to programfiles
                List<string> MicroSoftFolders = new List<string>();
                foreach (string pFolder in ProgramFilesFolders)
                {
                    string[] arrFolder1 = System.IO.Directory.GetDirectories(pFolder, "*.*");
                    foreach (string Folder in arrFolder1)
                    {
                        if (Folder.Contains("Microsoft SQL Server"))
                        {
                            MicroSoftFolders.Add(Folder);
                        }
                    }
                }

                List<string> AllFilePaths = new List<string>();
                foreach (string folder in MicroSoftFolders)
                {
                    // SearchFile's return value is not needed, because the count of paths it
                    // collected decides the result.
                    this.SearchFile(folder, "SqlLocalDB.exe", ref AllFilePaths);
                }

                if (AllFilePaths.Count() > 0)
                {
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Runs each command through cmd.exe /c, one after another, waiting for each to finish
        /// before starting the next. An exception stops the remaining commands.
        /// </summary>
        public void Execute_CMD_Command(List<string> Commands)
        {
            try
            {
                foreach (string Command in Commands)
                {
                    ProcessStartInfo processStartInfo = new ProcessStartInfo("cmd.exe", "/c " + Command);
                    processStartInfo.CreateNoWindow = true;
                    // With UseShellExecute set, the start goes through the shell, where
                    // CreateNoWindow is not applied, so the Minimized window style decides how the
                    // console appears.
                    processStartInfo.UseShellExecute = true;
                    processStartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    Process processTemp = Process.Start(processStartInfo);
                    processTemp.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Returns the type of the drive whose root matches the path's root, compared
        /// case-insensitively. It falls back to Fixed when no drive matches or the lookup fails.
        /// </summary>
        public DriveType GetDriveType(string DrivePath)
        {
            DriveType drvType = DriveType.Fixed;

            try
            {
                foreach (DriveInfo drv in DriveInfo.GetDrives())
                {
                    if (System.IO.Directory.GetDirectoryRoot(DrivePath).ToUpper() == drv.RootDirectory.Name.ToUpper())
                    {
                        drvType = drv.DriveType;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return drvType;

        }
        /// <summary>
        /// Returns true only when a connection with this string can be opened. The failure reason
        /// is logged.
        /// </summary>
        public bool TestConnection(string _ConnectionString)
        {
            bool _FunReturn = false;

            try
            {
                SqlConnection _Connection1 = new SqlConnection(_ConnectionString.ToString());
                _Connection1.Open();
                _Connection1.Close();

                _FunReturn = true;
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return _FunReturn;
        }
        /// <summary>
        /// Runs a query and returns all its result sets in a DataSet. A failure returns an empty
        /// DataSet, which IsDSHasRows reports as having no rows.
        /// </summary>
        public DataSet LoadTableData(string Command, string Connection)
        {
            DataSet ds = new DataSet();

            try
            {
                SqlConnection con = new SqlConnection(Connection.ToString());
                SqlCommand cmd = new SqlCommand(Command.ToString(), con);
                SqlDataAdapter da = new SqlDataAdapter(cmd);

                // Fill opens and closes the connection itself, so no explicit Open is needed
                // before it.
                da.Fill(ds);

                con.Dispose();
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return ds;
        }
        /// <summary>
        /// Same as the public overload, but with SqlParameters attached, which the cloud queries in
        /// this class use for their values.
        /// </summary>
        private DataSet LoadTableData(string Command, string Connection, params SqlParameter[] Parameters)
        {
            DataSet ds = new DataSet();

            try
            {
                SqlConnection con = new SqlConnection(Connection.ToString());
                SqlCommand cmd = new SqlCommand(Command.ToString(), con);
                cmd.Parameters.AddRange(Parameters);
                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(ds);

                con.Dispose();
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return ds;
        }
        /// <summary>
        /// Returns the first column of the first row as text. No row makes ExecuteScalar give null,
        /// so ToString throws and the method logs the error and returns ''.
        /// </summary>
        public string LoadSelectedData(string Command, string Connection)
        {
            string _FunReturn = "";

            try
            {
                using (SqlConnection con = new SqlConnection(Connection.ToString()))
                {
                    if (con.State != System.Data.ConnectionState.Open)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Command.ToString(), con);

                    _FunReturn = cmd.ExecuteScalar().ToString();

                    if (con.State != System.Data.ConnectionState.Closed)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return _FunReturn;
        }
        /// <summary>
        /// Runs a text command with a 60-second timeout and returns the affected row count. A
        /// failure returns 0, the same as a command that touched no rows.
        /// </summary>
        public int ExecuteNonQuery(string Qry, string Connection)
        {
            int Result = 0;

            try
            {
                using (SqlConnection con = new SqlConnection(Connection.ToString()))
                {
                    SqlCommand cmd = new SqlCommand(Qry.ToString(), con);
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = 60;
                    con.Open();
                    Result = cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Parameterised form of ExecuteNonQuery, used by Initiate_TrialVersion.
        /// </summary>
        private int ExecuteNonQuery(string Qry, string Connection, params SqlParameter[] Parameters)
        {
            int Result = 0;

            try
            {
                using (SqlConnection con = new SqlConnection(Connection.ToString()))
                {
                    SqlCommand cmd = new SqlCommand(Qry.ToString(), con);
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = 60;
                    cmd.Parameters.AddRange(Parameters);
                    con.Open();
                    Result = cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Records a trial licence in two places: one encoded row in the local HBSLKInfo table on
        /// Final_Connection, and the installed and renewal dates on the cloud TBL_SYSTEMINFO row
        /// for the DTO's licence.
        /// </summary>
        public void Initiate_TrialVersion(string intCurrentDate, string intTrialEndDate)
        {
            try
            {
                ClientInfo_DTO DTO = new ClientInfo_DTO();

                string QryLocalInstaller = "";
                // Truncating first keeps exactly one licence row, which Is_SkipRunScripts later
                // reads back by its 'S' status.
                QryLocalInstaller += "Truncate Table HBSLKInfo;\n";
                QryLocalInstaller += "Insert Into HBSLKInfo(MACId, SystemName, SNo, LNo, CompId, Place, InstBy, IDate, ValDays, CDate, EDate, Desc1, Desc2, Desc3, Desc4, Desc5, Val1, Val2, Val3, Status)\n";
                QryLocalInstaller += "Select @MACId, @SystemName, @SNo, @LNo, @CompId, @Place, @InstBy, @IDate, @ValDays, @CDate, @EDate, @Desc1, @Desc2, '', '', '', '', '', '', 'S';\n";

                // Every value except Status is stored through Encrypt, and MACId holds the GSTIN.
                // Is_SkipRunScripts reverses this with Decrypt when it compares the row with the
                // cloud record.
                this.ExecuteNonQuery(QryLocalInstaller, MyDTO.Final_Connection,
                    new SqlParameter("@MACId", Encrypt(DTO.GSTIN)),
                    new SqlParameter("@SystemName", Encrypt(DTO.CompName)),
                    new SqlParameter("@SNo", Encrypt(DTO.LicenseNo)),
                    new SqlParameter("@LNo", Encrypt(DTO.LeadID)),
                    new SqlParameter("@CompId", Encrypt("C001")),
                    new SqlParameter("@Place", Encrypt(DTO.BranchName)),
                    new SqlParameter("@InstBy", Encrypt("Auto Installer")),
                    new SqlParameter("@IDate", Encrypt(intCurrentDate)),
                    new SqlParameter("@ValDays", Encrypt("15")),
                    new SqlParameter("@CDate", Encrypt(intCurrentDate)),
                    new SqlParameter("@EDate", Encrypt(intTrialEndDate)),
                    new SqlParameter("@Desc1", Encrypt("TRIAL")),
                    new SqlParameter("@Desc2", Encrypt(MyDTO.TaxMode.ToString())));

                QryLocalInstaller = "";
                // Convert(Int, ...) requires both date strings to be integer text. Any other value
                // makes the server reject the update, which ExecuteNonQuery logs.
                QryLocalInstaller += "Update TBL_SYSTEMINFO Set InstalledDate = Convert(Int, @InstalledDate), RenualDate = Convert(Int, @RenualDate) Where LicenseNo = @LicenseNo;";

                // The two writes use separate connections and ExecuteNonQuery swallows errors, so
                // a failed local insert does not stop the cloud update, and the reverse.
                this.ExecuteNonQuery(QryLocalInstaller, MyDTO.SQLConnection_Cloud, new SqlParameter("@InstalledDate", intCurrentDate ?? ""), new SqlParameter("@RenualDate", intTrialEndDate ?? ""), new SqlParameter("@LicenseNo", DTO.LicenseNo ?? ""));
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// For a SQL Server setup, checks whether the local licence row matches the cloud record.
        /// On a match it switches MyDTO.SQLConnection to the configured server, so the caller can
        /// skip running scripts.
        /// </summary>
        public bool Is_SkipRunScripts()
        {
            bool Result = false;

            try
            {
                string Con = "";

                if (MyDTO.SqlServerModel == SqlServerModel.SQLServerDB)
                {
                    // If any of the four settings is empty, Con stays '' and the query below
                    // fails, which yields an empty DataSet and an early false return.
                    if (MyDTO.SQLServerName != "" && MyDTO.SQLDatabaseName != "" && MyDTO.SQLUserId != "" && MyDTO.SQLPassword != "")
                    {
                        Con += " Data Source = " + MyDTO.SQLServerName + ";";
                        Con += " Initial Catalog = " + MyDTO.SQLDatabaseName + ";";
                        Con += " User Id = " + MyDTO.SQLUserId + ";";
                        Con += " Password = " + MyDTO.SQLPassword + ";";
                    }

                    // The column order of both queries matters: GSTIN, installed date and renewal
                    // date are compared by position in the loop below.
                    string Command1 = "Select IsNull(MACId, '') As GSTIN, IsNull(IDate, 1) As InstalledDate, IsNull(EDate, 1) As RenualDate From HBSLKInfo Where Status = 'S';";
                    DataSet ds_LocalInstaller = this.LoadTableData(Command1, Con);

                    if (!IsDSHasRows(ds_LocalInstaller))
                    {
                        return Result;
                    }

                    DataRow dr_LocalInstaller = ds_LocalInstaller.Tables[0].Rows[0];

                    ClientInfo_DTO DTO = new ClientInfo_DTO();

                    string Command2 = "";
                    Command2 = "Select IsNull(GSTIN, '') As GSTIN, IsNull(InstalledDate, 0) As InstalledDate, IsNull(RenualDate, 0) As RenualDate From TBL_SYSTEMINFO Where LicenseNo = @LicenseNo;";
                    DataSet ds_CloudServer = this.LoadTableData(Command2, MyDTO.SQLConnection_Cloud, new SqlParameter("@LicenseNo", DTO.LicenseNo ?? ""));

                    DataRow dr_CloudServer = ds_CloudServer.Tables[0].Rows[0];

                    if (!IsDSHasRows(ds_CloudServer))
                    {
                        return Result;
                    }

                    bool StatValue = true;
                    // Each local value is decoded before the comparison. For example, IDate stored
                    // as Encrypt("100") decodes to "100" and matches a cloud InstalledDate of 100.
                    // A date missing on both sides never matches, because the local default is 1
                    // and the cloud default is 0.
                    for (int i = 0; i < ds_CloudServer.Tables[0].Columns.Count; i++)
                    {
                        if (Decrypt(dr_LocalInstaller[i].ToString()) != dr_CloudServer[i].ToString())
                        {
                            StatValue = false;
                        }
                    }

                    if (StatValue)
                    {
                        Result = true;
                        // The matched connection string becomes MyDTO.SQLConnection, which
                        // Update_LeadId_Local then writes through.
                        MyDTO.SQLConnection = Con;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            // The early returns above leave MyDTO.SkipRunScripts untouched. It is written only
            // when control reaches this point, including after a logged exception.
            MyDTO.SkipRunScripts = Result;

            return Result;
        }

        /// <summary>
        /// Runs a non-query command on its own connection and discards the row count. Errors are
        /// logged only.
        /// </summary>
        public void LoadUpdateDataWithcon(string Command, string Connection)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(Connection.ToString()))
                {
                    if (con.State != System.Data.ConnectionState.Open)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Command.ToString(), con);
                    cmd.ExecuteNonQuery();

                    if (con.State != System.Data.ConnectionState.Closed)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

        }
        /// <summary>
        /// Parameterised form, used by Update_LeadId_Local.
        /// </summary>
        private void LoadUpdateDataWithcon(string Command, string Connection, params SqlParameter[] Parameters)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(Connection.ToString()))
                {
                    if (con.State != System.Data.ConnectionState.Open)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(Command.ToString(), con);
                    cmd.Parameters.AddRange(Parameters);
                    cmd.ExecuteNonQuery();

                    if (con.State != System.Data.ConnectionState.Closed)
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

        }
        /// <summary>
        /// Escapes the five XML special characters and newlines. For example, a&lt;b becomes
        /// a&amp;lt;b. Null or empty input is returned unchanged.
        /// </summary>
        public String ReturnXML(String _StrXML)
        {
            try
            {
                if (!string.IsNullOrEmpty(_StrXML))
                {
                    // The & replacement must run first; otherwise the & in the entities added by
                    // the later replacements would be escaped again.
                    _StrXML = _StrXML.Replace("&", "&amp;");
                    _StrXML = _StrXML.Replace("'", "&apos;");
                    _StrXML = _StrXML.Replace("<", "&lt;");
                    _StrXML = _StrXML.Replace(">", "&gt;");
                    _StrXML = _StrXML.Replace("\"", "&quot;");
                    _StrXML = _StrXML.Replace("\n", "&#xA;");
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return _StrXML;
        }
        /// <summary>
        /// The update has no WHERE clause, so every HBSCOMPANIES row gets the same DESC5 value, on
        /// whatever MyDTO.SQLConnection points to.
        /// </summary>
        public void Update_LeadId_Local(string LeadId)
        {
            try
            {
                string QryLocalInstaller = "Update HBSCOMPANIES Set DESC5 = @LeadId;";
                LoadUpdateDataWithcon(QryLocalInstaller, MyDTO.SQLConnection, new SqlParameter("@LeadId", LeadId ?? ""));
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }
        }
        /// <summary>
        /// Starts ProcessName from the ProcessFullPath folder and returns true when the file
        /// exists. It changes the current directory to that folder before starting, so the new
        /// process starts there, then restores CurrentPath.
        /// </summary>
        public bool StartProcess(string ProcessFullPath, string ProcessName, string CurrentPath)
        {
            bool Result = false;

            try
            {
                if (File.Exists(ProcessFullPath + @"\" + ProcessName))
                {
                    Directory.SetCurrentDirectory(ProcessFullPath);
                    Process.Start(ProcessFullPath + @"\" + ProcessName);
                    Result = true;
                }

                // The current directory is restored whether or not the file existed. If
                // Process.Start throws, this line is skipped and the directory stays at
                // ProcessFullPath.
                Directory.SetCurrentDirectory(CurrentPath);
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Result;
        }
        /// <summary>
        /// Ends every running process with this name; GetProcessesByName expects the name without
        /// .exe. The result stays true when none run or the lookup fails, and turns false only when
        /// ending one of the found processes throws.
        /// </summary>
        public bool Close_Application(string ApplicationName)
        {
            bool Status = true;

            try
            {
                Process[] prs = Process.GetProcessesByName(ApplicationName);

                if (prs.Count() > 0)
                {
                    foreach (Process pr in prs)
                    {
                        try
                        {
                            // Looking the process up again by Id throws if it has already exited,
                            // which is logged and turns Status to false.
                            Process proc = Process.GetProcessById(pr.Id);

                            proc.CloseMainWindow();

                            // Kill follows CloseMainWindow at once, so the process ends whether or
                            // not it answers the close request. WaitForExit then blocks until it
                            // is gone.
                            proc.Kill();

                            proc.WaitForExit();
                        }
                        catch (Exception ex)
                        {
                            WriteLogFile(ex);

                            Status = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Status;
        }

        /// <summary>
        /// Uses only the first dropped file. If its name contains .lnk, the shortcut is resolved
        /// through the Windows shell and the folder of its target is returned; anything else
        /// returns ''.
        /// </summary>
        [STAThread]
        public string Read_PathFromLink(DragEventArgs e)
        {
            string myPath = "";

            try
            {
                string[] myFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop);

                string Path = myFilePaths[0].ToString();
                string myPath_Dir = System.IO.Path.GetDirectoryName(Path);
                string myPath_File = System.IO.Path.GetFileName(Path);

                // The check is a substring test, so any name containing .lnk is treated as a
                // shortcut. A non-shortcut that parses this way ends up logged or returns ''.
                if (myPath_File.Contains(".lnk"))
                {
                    Folder objFolder = GetShell32NameSpaceFolder(myPath_Dir);
                    FolderItem lnkObj = objFolder.ParseName(myPath_File);
                    if (lnkObj != null)
                    {
                        ShellLinkObject lnk = (ShellLinkObject)lnkObj.GetLink;
                        // The result is the folder holding the link's target, not the target file
                        // itself.
                        myPath = System.IO.Path.GetDirectoryName(lnk.Path);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return myPath;
        }
        /// <summary>
        /// Creates Shell.Application from its ProgID and calls its NameSpace method through
        /// reflection, returning the shell Folder for the given path.
        /// </summary>
        private Shell32.Folder GetShell32NameSpaceFolder(object folder)
        {
            Type shellAppType = Type.GetTypeFromProgID("Shell.Application");
            Object shellApp = Activator.CreateInstance(shellAppType);
            return (Shell32.Folder)shellAppType.InvokeMember("NameSpace",
            BindingFlags.InvokeMethod, null, shellApp, new object[] { folder });
        }

        /// <summary>
        /// Builds a SQL login connection string from the encoded report settings in
        /// MyAccounts.exe.config, or else from MyaccountsJS.exe.config. The four values are also
        /// stored in the MyDTO SQL fields.
        /// </summary>
        public string Get_ConnectionString(string ApplicationPath)
        {
            string Con = "";
            try
            {
                string XmlFilePath = ApplicationPath + @"\MyAccounts.exe.config";
                DataSet ds = new DataSet();

                bool IsJS = false;
                if (File.Exists(XmlFilePath))
                {
                    ReadXmlFile(ds, XmlFilePath);
                }
                else
                {
                    XmlFilePath = ApplicationPath + @"\MyaccountsJS.exe.config";
                    if (File.Exists(XmlFilePath))
                    {
                        ReadXmlFile(ds, XmlFilePath);
                        IsJS = true;
                    }
                }

                // When neither config file exists, ds has no tables and the method returns ''.
                if (ds.Tables.Count > 0)
                {
                    if (!IsJS)
                    {
                        // DataSet infers a table from each element name. The indexer matches
                        // 'Setting' to a single table named 'setting' ignoring case, and returns
                        // null when no such table exists, which throws and leaves Con as ''.
                        if (ds.Tables["Setting"].Rows.Count > 0)
                        {
                            for (int Index = 0; Index <= ds.Tables["Setting"].Rows.Count - 1; Index++)
                            {
                                string Name = ds.Tables["Setting"].Rows[Index]["Name"].ToString();
                                string Value = Decrypt(ds.Tables["Setting"].Rows[Index]["Value"].ToString());

                                // Setting names are matched ignoring case; other settings are
                                // skipped. A name that is absent leaves the matching MyDTO field
                                // with its earlier value, and that value goes into the string
                                // below.
                                if (Name.ToUpper() == "RPTSERVERNAME")
                                {
                                    MyDTO.SQLServerName = Value;
                                }
                                else if (Name.ToUpper() == "RPTDATABASENAME")
                                {
                                    MyDTO.SQLDatabaseName = Value;
                                }
                                else if (Name.ToUpper() == "RPTUSERID")
                                {
                                    MyDTO.SQLUserId = Value;
                                }
                                else if (Name.ToUpper() == "RPTPASSWORD")
                                {
                                    MyDTO.SQLPassword = Value;
                                }
                            }

                            Con = string.Format("Data Source = " + MyDTO.SQLServerName + ";Initial Catalog = " + MyDTO.SQLDatabaseName + ";User Id = " + MyDTO.SQLUserId + ";Password = " + MyDTO.SQLPassword + ";");
                        }
                    }
                    else
                    {
                        if (ds.Tables["Add"].Rows.Count > 0)
                        {

                            for (int Index = 0; Index <= ds.Tables["Add"].Rows.Count - 1; Index++)
                            {
                                // The JS file keeps the values as connectionString attributes on
                                // add elements. Both 'Add' and 'add' reach the same inferred table
                                // because lookups ignore case when only one table matches.
                                string Name = ds.Tables["add"].Rows[Index]["Name"].ToString();
                                string Value = Decrypt(ds.Tables["add"].Rows[Index]["connectionString"].ToString());

                                if (Name.ToUpper() == "RPTJSSERVERNAME")
                                {
                                    MyDTO.SQLServerName = Value;
                                }
                                else if (Name.ToUpper() == "RPTJSDATABASENAME")
                                {
                                    MyDTO.SQLDatabaseName = Value;
                                }
                                else if (Name.ToUpper() == "RPTJSUSERID")
                                {
                                    MyDTO.SQLUserId = Value;
                                }
                                else if (Name.ToUpper() == "RPTJSPASSWORD")
                                {
                                    MyDTO.SQLPassword = Value;
                                }
                            }

                            Con = string.Format("Data Source = " + MyDTO.SQLServerName + ";Initial Catalog = " + MyDTO.SQLDatabaseName + ";User Id = " + MyDTO.SQLUserId + ";Password = " + MyDTO.SQLPassword + ";");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile(ex);
            }

            return Con;
        }
        /// <summary>
        /// Loads an XML file into the DataSet with DTDs refused, so a DOCTYPE makes the reader
        /// throw, and with no resolver for external resources. Parse errors are not caught here and
        /// pass to the caller.
        /// </summary>
        private void ReadXmlFile(DataSet ds, string FilePath)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(FilePath, settings))
            {
                ds.ReadXml(reader);
            }
        }
    }
}
