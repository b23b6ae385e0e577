-- Schema of the SQL Server stand-in: run once on each new database. SQLite dialect.
-- Cloud tables.
CREATE TABLE tbl_Systeminfo (
    LicenseNo TEXT PRIMARY KEY, RefLeadId TEXT, GSTIN TEXT, ContactName TEXT, Email TEXT, Phone1 TEXT, Phone2 TEXT,
    CompName TEXT, BranchName TEXT, CompAddress TEXT, CityId TEXT, StateId TEXT, Lead_Industry TEXT,
    LicenseVersion TEXT, InstalledDate INT, RenualDate INT);
CREATE TABLE IndustryMaster (IndustryId INT PRIMARY KEY, Desc1 TEXT);
CREATE TABLE tbl_ClientsGroupInfo (TransId INTEGER PRIMARY KEY AUTOINCREMENT, XmlData TEXT, FLAGS INT);
CREATE TABLE tbl_LeadGeneration_OffLine (LEADID INTEGER PRIMARY KEY AUTOINCREMENT, XmlData TEXT, FLAGS INT);

-- Local MyAccounts tables.
CREATE TABLE HBSLKInfo (
    MACId TEXT, SystemName TEXT, SNo TEXT, LNo TEXT, CompId TEXT, Place TEXT, InstBy TEXT, IDate TEXT, ValDays TEXT,
    CDate TEXT, EDate TEXT, Desc1 TEXT, Desc2 TEXT, Desc3 TEXT, Desc4 TEXT, Desc5 TEXT, Val1 TEXT, Val2 TEXT, Val3 TEXT, Status TEXT);
CREATE TABLE HBSCOMPANIES (CompId TEXT PRIMARY KEY, CompName TEXT, DESC5 TEXT);

-- Stored procedures: the body runs with the call's parameters; the columns of its last row set the output
-- parameters of the same name.
CREATE TABLE StandIn_Procedures (Name TEXT PRIMARY KEY COLLATE NOCASE, Body TEXT NOT NULL);
INSERT INTO StandIn_Procedures VALUES ('Proc_tbl_ClientsGroupInfo',
    'INSERT INTO tbl_ClientsGroupInfo (XmlData, FLAGS) VALUES (@XmlData, @FLAGS); SELECT last_insert_rowid() AS TransId;');
INSERT INTO StandIn_Procedures VALUES ('PROC_WEB_LEADGENERATION_OffLine',
    'INSERT INTO tbl_LeadGeneration_OffLine (XmlData, FLAGS) VALUES (@XmlData, @FLAGS); SELECT last_insert_rowid() AS LEADID;');
