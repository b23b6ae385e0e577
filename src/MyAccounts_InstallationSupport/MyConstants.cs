/*
 * Declares the enums the installer uses for message kinds, fill colours, running processes and
 * their targets, tax mode, SQL Server model, database level, installation mode, verification stage
 * and default application name.
 */
namespace MyAccounts_InstallationSupport
{
    /// <summary>
    /// Grouping the interdependable constant fields together.
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// No member has an explicit value, so each enum numbers its members from 0 in order, and
        /// the first member is what default(T) and an unassigned field hold.
        /// </summary>
        None,
        Info,
        Worning,
        Err
    }

    public enum MyFillColor
    {
        DarkBlue,
        DarkRed,
        DarkGreen
    }

    public enum MyProcessRunning
    {
        None,
        Upload,  
        Download,
        Compress,
        Extract,
        Configure,
        LocalCopy,
        DBConverter,
    }

    public enum MyProcessSpecific
    {
        None,
        Application,
        Settings,
        MyAccounts_Updator,
        Updator_Downloader,
        EmptyDB,
        DemoDB,
        AndroidApp,
        LocalDB32Bit,
        LocalDB64Bit,
        All,
        AllButNone,
    }

    public enum TaxMode
    {
        GST,
        VAT,
        DEVELOPER,
        TESTER,
    }

    public enum SqlServerModel
    {
        SQLLocalDB,
        SQLServerDB,
    }

    public enum DBLevel
    {
        /// <summary>
        /// DemoDB is 0 and so the enum default, while MyDTO sets its DBLevel to EmptyDB explicitly.
        /// </summary>
        DemoDB,
        EmptyDB,
    }

    public enum InstallationMode
    {
        Local,
        Online,
    }

    public enum CurrentApplication
    {
        MyAccountsInstallationProcess,
    }

    public enum VerifyLevel
    {
        None,
        GetOTP,
        VerifyOTP,
        VerifiedOK,
    }

    public enum MyDefaultAppName
    {
        None,
        Regular,
        KYC,
        KYC_Approve,
        /// <summary>
        /// These names match the FYC_ strings in MyDTO.MyApps, so ToString on them gives the same
        /// text.
        /// </summary>
        FYC_Apparels,
        FYC_Bakery,
        FYC_Restaurant,
        Updator,
        Demo_License_Installer,
    }
}
