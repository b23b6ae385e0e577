/*
 * Holds one client's identifiers, contact details, address, verification flags, result message,
 * XML buffer, numeric flag and transaction number as properties. Most properties read and write
 * private static fields, so every instance sees the same values, and a write through one object is
 * visible through all the others. Only Flag, TranNo and XMLData are kept per instance. Reset
 * clears the static contact and address group in place and leaves the other values as they are.
 */
using System;
using System.Text;

namespace DTOLayer
{
    /// <summary>
    /// Grouping the inter-dependable Fields together.
    /// </summary>
    public class ClientInfo_DTO
    {
        /// <summary>
        /// Static backing field, stored once per process rather than per object: LeadID set on one
        /// instance is returned by every other instance until it is set again, and Reset does not
        /// clear it.
        /// </summary>
        private static string _LeadID = "";
        public string LeadID
        {
            get { return _LeadID; }
            // No setter in this class checks its input, so assigning null stores null and the
            // getter then returns null instead of an empty string.
            set { _LeadID = value; }
        }

        private static string _GSTIN = "";
        public string GSTIN
        {
            get { return _GSTIN; }
            set { _GSTIN = value; }
        }

        private static string _LicenseNo = "";
        public string LicenseNo
        {
            get { return _LicenseNo; }
            set { _LicenseNo = value; }
        }

        /// <summary>
        /// Auto-property with no initializer, so it is null on each new instance until a caller
        /// assigns a builder; it is per instance and Reset leaves it untouched.
        /// </summary>
        public StringBuilder XMLData
        {
            get;
            set;
        }

        /// <summary>
        /// Instance field, unlike most others here: each object has its own Flag, starting at zero,
        /// and Reset does not change it.
        /// </summary>
        private int _Flag;
        public int Flag
        {
            get { return _Flag; }
            set { _Flag = value; }
        }

        /// <summary>
        /// Per instance and starts as an empty string, so a new object returns "" here, not null,
        /// until something else is assigned.
        /// </summary>
        private string _TranNo = "";
        public string TranNo
        {
            get { return _TranNo; }
            set { _TranNo = value; }
        }

        /// <summary>
        /// CompName
        /// </summary>
        private static string _CompName = "";
        public string CompName
        {
            get { return _CompName; }
            set { _CompName = value; }
        }

        /// <summary>
        /// BranchName
        /// </summary>
        private static string _BranchName = "";
        public string BranchName
        {
            get { return _BranchName; }
            set { _BranchName = value; }
        }

        /// <summary>
        /// PhoneNo
        /// </summary>
        private static string _PhoneNo = "";
        public string PhoneNo
        {
            get { return _PhoneNo; }
            set { _PhoneNo = value; }
        }

        /// <summary>
        /// Kept apart from PhoneNo: assigning a new PhoneNo does not clear this flag; only Reset or
        /// an explicit write changes it.
        /// </summary>
        private static bool _IsPhoneNoVerified = false;
        public bool IsPhoneNoVerified
        {
            get { return _IsPhoneNoVerified; }
            set { _IsPhoneNoVerified = value; }
        }

        /// <summary>
        /// EmailId
        /// </summary>
        private static string _EmailId = "";
        public string EmailId
        {
            get { return _EmailId; }
            set { _EmailId = value; }
        }

        private static bool _IsEmailIdVerified = false;
        public bool IsEmailIdVerified
        {
            get { return _IsEmailIdVerified; }
            set { _IsEmailIdVerified = value; }
        }

        /// <summary>
        /// ContactPerson
        /// </summary>
        private static string _ContactPerson = "";
        public string ContactPerson
        {
            get { return _ContactPerson; }
            set { _ContactPerson = value; }
        }

        /// <summary>
        /// AppName
        /// </summary>
        private static string _AppName = "";
        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }

        /// <summary>
        /// ResultMsg
        /// </summary>
        private static string _ResultMsg = "";
        public string ResultMsg
        {
            get { return _ResultMsg; }
            set { _ResultMsg = value; }
        }

        private static string _Add_Address = "";
        public string Add_Address
        {
            get { return _Add_Address; }
            set { _Add_Address = value; }
        }

        private static string _Add_District = "";
        public string Add_District
        {
            get { return _Add_District; }
            set { _Add_District = value; }
        }

        private static string _Add_City_Code = "";
        public string Add_City_Code
        {
            get { return _Add_City_Code; }
            set { _Add_City_Code = value; }
        }

        private static string _Add_State_Code = "";
        public string Add_State_Code
        {
            get { return _Add_State_Code; }
            set { _Add_State_Code = value; }
        }

        private static string _Add_ZIP = "";
        public string Add_ZIP
        {
            get { return _Add_ZIP; }
            set { _Add_ZIP = value; }
        }

        private static string _Website = "";
        public string Website
        {
            get { return _Website; }
            set { _Website = value; }
        }

        private static string _Off_Phone = "";
        public string Off_Phone
        {
            get { return _Off_Phone; }
            set { _Off_Phone = value; }
        }

        /// <summary>
        /// Static like the contact fields but not in the Reset list, so a stored licence version
        /// survives a Reset.
        /// </summary>
        private static string _LicenseVersion = "";
        public string LicenseVersion
        {
            get { return _LicenseVersion; }
            set { _LicenseVersion = value; }
        }

        /// <summary>
        /// Sets fifteen static values (company, branch, phone and its flag, email and its flag,
        /// contact person, app name, the five address parts, website and result message) back to ""
        /// or false, and because they are static this clears them for every instance at once.
        /// LeadID, GSTIN, LicenseNo, Off_Phone, LicenseVersion and the per-instance Flag, TranNo
        /// and XMLData keep their values.
        /// </summary>
        public void Reset()
        {
            try
            {
                CompName = "";
                BranchName = "";
                PhoneNo = "";
                IsPhoneNoVerified = false;
                EmailId = "";
                IsEmailIdVerified = false;
                ContactPerson = "";
                AppName = "";
                Add_Address = "";
                Add_District = "";
                Add_City_Code = "";
                Add_State_Code = "";
                Add_ZIP = "";
                Website = "";
                ResultMsg = "";
            }
            catch (Exception)
            {

            }
        }
    }
}
