/*
 * Packages, publishes, fetches and unpacks installation sets named after MyProcessSpecific values,
 * sharing paths, FTP credentials and SQL settings through the static DTOLayer.MyDTO. On the
 * publishing side ZipFolder compresses a folder to LocalFolderPath\<MS>. UploadFTPFile then sends
 * it to the FTP folder chain that CheckAndCreateFTPFolders builds and records in MyDTO.FTPURL, and
 * moves the zip into the local installer tree. On the installing side Download_File or
 * Prepare_File puts the archive in DestFolder, UnZipIt extracts it and Confugure rewrites its
 * config with the SQL values. Progress goes out through three events in a fixed order: set a
 * maximum, make visible, then send increments. Most public methods catch their exceptions and
 * report failure as false, an empty string or a sentinel date rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Data;
namespace MyAccounts_InstallationSupport
{
    /// <summary>
    /// Each instance keeps its own subscriber lists and GlobalFunctions helper, but every path and
    /// credential comes from static DTOLayer.MyDTO, so instances working at once share FTPURL and
    /// LocalURL.
    /// </summary>
    public class MyFTP
    {
        #region ProgressBar Link

        /// <summary>
        /// The explicit add/remove accessors keep subscribers in the private r_ fields, which the
        /// methods invoke directly. With no subscriber the field is null and invoking it throws
        /// NullReferenceException; each call site's empty catch absorbs that, so progress reporting
        /// is optional.
        /// </summary>
        public delegate void UpdateProgressIncriment(int Value);
        private UpdateProgressIncriment r_UpdateProgressIncriment;
        public event UpdateProgressIncriment MyPBIncriment
        {
            add
            {
                r_UpdateProgressIncriment = (UpdateProgressIncriment)System.Delegate.Combine(r_UpdateProgressIncriment, value);
            }
            remove
            {
                r_UpdateProgressIncriment = (UpdateProgressIncriment)System.Delegate.Remove(r_UpdateProgressIncriment, value);
            }
        }

        /// <summary>
        /// Wraps the increment callback but, unlike the inline calls elsewhere, logs a missing
        /// subscriber or a failing handler through GF.WriteLogFile instead of discarding the
        /// exception.
        /// </summary>
        private void ProgressBarIncriment(int IncrimentValue)
        {
            try
            {
                r_UpdateProgressIncriment(IncrimentValue);
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
        }

        /// <summary>
        /// Subscribers receive the step count an operation expects before it sends increments: a
        /// file count for zipping, bytes divided by bufferSize for FTP transfers, fixed numbers for
        /// unzipping and configuring.
        /// </summary>
        public delegate void UpdateProgressMaximum(int Value);
        private UpdateProgressMaximum r_UpdateProgressMaximum;
        public event UpdateProgressMaximum MyPBSetMaximum
        {
            add
            {
                r_UpdateProgressMaximum = (UpdateProgressMaximum)System.Delegate.Combine(r_UpdateProgressMaximum, value);
            }
            remove
            {
                r_UpdateProgressMaximum = (UpdateProgressMaximum)System.Delegate.Remove(r_UpdateProgressMaximum, value);
            }
        }


        /// <summary>
        /// Raised with no argument right after the maximum is set, just before the work starts.
        /// </summary>
        public delegate void UpdateProgressVisible();
        private UpdateProgressVisible r_UpdateProgressVisible;
        public event UpdateProgressVisible MyPBVisible
        {
            add
            {
                r_UpdateProgressVisible = (UpdateProgressVisible)System.Delegate.Combine(r_UpdateProgressVisible, value);
            }
            remove
            {
                r_UpdateProgressVisible = (UpdateProgressVisible)System.Delegate.Remove(r_UpdateProgressVisible, value);
            }
        }
        #endregion

        GlobalFunctions GF = new GlobalFunctions();
        /// <summary>
        /// Chunk size for every stream copy here: 2048 * 7 = 14336 bytes. FTP transfers also divide
        /// file sizes by it to size the progress bar, so changing it changes the bar's maximum.
        /// </summary>
        int bufferSize = 2048 * 7;

        public bool ZipFolder(MyProcessSpecific MS, string SelectedFolderPath, ref string LocalFileFullName)
        {
            bool ReturnValue = false;
            try
            {

                // Only an empty string stops the method here; a null path goes on and ends in an
                // exception that the outer catch logs and turns into false.
                if (SelectedFolderPath == string.Empty) { return ReturnValue; }
                LocalFileFullName = "";
                // The archive path is LocalFolderPath plus the MS name with no extension, e.g.
                // LocalFolderPath\Application for MyProcessSpecific.Application.
                LocalFileFullName = DTOLayer.MyDTO.LocalFolderPath + "\\" + MS.ToString();
                // Clears whatever already sits at the archive path, file or folder, and makes sure
                // the parent folder exists, because File.Create below fails if a directory holds
                // that name.
                GF.Delete_File(LocalFileFullName);
                GF.Create_Directory(DTOLayer.MyDTO.LocalFolderPath);
                GF.Delete_Directory(LocalFileFullName);
                GF.Delete_File(LocalFileFullName);

                using (FileStream fsOut = File.Create(LocalFileFullName))
                using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(fsOut))
                {
                    // Level 9 is SharpZipLib's strongest deflate setting, trading speed for a
                    // smaller archive.
                    zipStream.SetLevel(9);

                    try
                    {
                        // The maximum comes from GF.GetFilesCountOfFolder, while the recursive
                        // ZipFolder sends one increment per non-empty file it adds.
                        r_UpdateProgressMaximum(GF.GetFilesCountOfFolder(SelectedFolderPath));
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        r_UpdateProgressVisible();
                    }
                    catch (Exception)
                    { }

                    // The offset strips the selected folder and its separator from each entry
                    // name. Example: C:\Data has length 7 and no trailing backslash, so the offset
                    // is 8 and C:\Data\sub\a.txt becomes sub\a.txt; for C:\Data\ the length is
                    // already 8 and 0 is added.
                    int folderOffset = SelectedFolderPath.Length + (SelectedFolderPath.EndsWith("\\") ? 0 : 1);
                    ZipFolder(SelectedFolderPath, zipStream, folderOffset, MS);

                    // IsStreamOwner makes closing the zip stream close fsOut as well; Finish
                    // writes the zip's central directory, without which the archive cannot be
                    // read.
                    zipStream.IsStreamOwner = true;
                    zipStream.Finish();
                    zipStream.Close();
                }

                // Reached only when the recursive ZipFolder did not throw; it logs and rethrows,
                // so a file that cannot be read leaves a partial archive on disk and false is
                // returned.
                ReturnValue = true;
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Adds every non-empty file of path, then recurses into each subfolder with the same
        /// folderOffset so entry names stay relative to the top folder. Zero-length files, and
        /// folders holding none but such files, produce no entries. Each recursion level logs and
        /// rethrows, so one failure is logged once per level before the public overload turns it
        /// into false.
        /// </summary>
        public void ZipFolder(string path, ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream, int folderOffset, MyProcessSpecific MS)
        {
            try
            {

                string[] files = Directory.GetFiles(path);

                foreach (string filename in files)
                {
                    FileInfo fi = new FileInfo(filename);
                    if (fi.Length != 0)
                    {
                        string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder
                        entryName = ICSharpCode.SharpZipLib.Zip.ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
                        ICSharpCode.SharpZipLib.Zip.ZipEntry newEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(entryName);
                        newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity
                        // Setting Size before PutNextEntry records the uncompressed length in the
                        // entry header.
                        newEntry.Size = fi.Length;
                        zipStream.PutNextEntry(newEntry);

                        // Zip the file in buffered chunks
                        byte[] buffer = new byte[bufferSize];
                        using (FileStream streamReader = File.OpenRead(filename))
                        {
                            int sourceBytes;
                            // The last pass reads 0 bytes and writes an empty slice, which adds no
                            // data and ends the loop.
                            do
                            {
                                sourceBytes = streamReader.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                        zipStream.CloseEntry();
                        try
                        {
                            r_UpdateProgressIncriment(1);
                        }
                        catch (Exception)
                        { }
                    }
                }
                string[] folders = Directory.GetDirectories(path);
                foreach (string folder in folders)
                {
                    ZipFolder(folder, zipStream, folderOffset, MS);
                }
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
                throw;
            }
        }

        /// <summary>
        /// Sequence: make sure the FTP folders exist (which also sets FTPURL), delete the old
        /// remote copy, stream the file up, then move the local zip into the installer tree. Only a
        /// completed upload sets the result true, yet the local move and cleanup after the inner
        /// try run whether or not the transfer succeeded.
        /// </summary>
        public bool UploadFTPFile(MyProcessSpecific MS, string LocalFileFullName)
        {
            bool ReturnValue = false;
            FtpWebRequest request = null;

            try
            {
                if (this.CheckAndCreateFTPFolders() == false) { return ReturnValue; }
                // The result is ignored: when no old file exists the delete fails, is logged, and
                // the upload goes ahead.
                this.Delete_FTPFile(MS);

                FileInfo file = new FileInfo(LocalFileFullName);
                // The remote name is the local file name, so a zip made by ZipFolder keeps its MS
                // name on the server.
                request = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + file.Name));
                // Timeout is in milliseconds, so 1000000 allows about 16.7 minutes for the
                // request.
                request.Timeout = 1000000;
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                // KeepAlive false closes the control connection once this request ends; UseBinary
                // sends image type so the zip's bytes are not altered by ASCII translation.
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UseBinary = true;
                request.ContentLength = file.Length;

                byte[] buffer = new byte[bufferSize];
                int available;


                using (FileStream fileStreamReader = file.OpenRead())
                {

                    try
                    {
                        // The maximum counts whole buffers: a 30000-byte file gives 30000 / 14336
                        // = 2, while the loop below sends one increment per chunk written, three
                        // here (14336, 14336, 1328), so the bar can reach its maximum before the
                        // end.
                        r_UpdateProgressMaximum((int)(file.Length / bufferSize));
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        r_UpdateProgressVisible();
                    }
                    catch (Exception)
                    { }


                    try
                    {
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            available = fileStreamReader.Read(buffer, 0, bufferSize);

                            while (available != 0)
                            {
                                requestStream.Write(buffer, 0, available);
                                // The next chunk is read before the increment, so each tick
                                // follows a chunk that has been written.
                                available = fileStreamReader.Read(buffer, 0, bufferSize);
                                try
                                {
                                    r_UpdateProgressIncriment(1);
                                }
                                catch (Exception)
                                { }
                            }
                            requestStream.Close();
                            fileStreamReader.Close();
                            ReturnValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.GF.WriteLogFile(ex);
                        // Abort cancels the pending FTP request after a failed write so its
                        // connection is released; ReturnValue stays false.
                        request.Abort();
                        fileStreamReader.Close();
                    }
                }

                String folderName = file.Directory.FullName;
                // Moves the zip to
                // LocalInstallerFolder\FTPRootFolder\TaxMode\ApplicationName\<MS>. If the move did
                // not happen the next line deletes the file, and the temporary folder is removed
                // once GF.GetFilesCountOfFolder reports it empty.
                FillLocalInstallationSetups(MS, file.FullName);
                if (File.Exists(file.FullName)) { File.Delete(file.FullName); }
                if (GF.GetFilesCountOfFolder(folderName) == 0) { GF.Delete_Directory(folderName); }
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Keeps a local copy of each published archive, replacing any earlier one with the same MS
        /// name. File.Move needs the destination free, so the old file is deleted first; a missing
        /// source is skipped silently and any exception is only logged.
        /// </summary>
        private void FillLocalInstallationSetups(MyProcessSpecific MS, string strSourceFileFullPath)
        {
            try
            {

                String LocalInstalationFolder = "";
                LocalInstalationFolder = DTOLayer.MyDTO.LocalInstallerFolder + "\\" + DTOLayer.MyDTO.FTPRootFolder + "\\" + DTOLayer.MyDTO.TaxMode + "\\" + DTOLayer.MyDTO.ApplicationName;
                if (Directory.Exists(LocalInstalationFolder) == false)
                {
                    Directory.CreateDirectory(LocalInstalationFolder);
                }

                string strDestinationFileFullPath = LocalInstalationFolder + "\\" + MS.ToString();

                
                if (File.Exists(strDestinationFileFullPath)) { File.Delete(strDestinationFileFullPath); }


                if (File.Exists(strSourceFileFullPath))
                {
                    File.Move(strSourceFileFullPath, strDestinationFileFullPath);
                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
        }

        /// <summary>
        /// Walks FTPServerName, FTPRootFolder, TaxMode and FTPApplicationFolder one level at a
        /// time; the one-argument Is_FTPDirectoryExists creates each level that does not list. Only
        /// when all four succeed is MyDTO.FTPURL set, with a trailing slash, so the FTP methods
        /// after it depend on this call. On failure FTPURL keeps its earlier value.
        /// </summary>
        public bool CheckAndCreateFTPFolders()
        {
            bool ReturnValue = false;

            try
            {
                String FolderPath = DTOLayer.MyDTO.FTPServerName + "/";

                if (Is_FTPDirectoryExists(FolderPath))
                {
                    FolderPath = FolderPath + DTOLayer.MyDTO.FTPRootFolder + "/";

                    if (Is_FTPDirectoryExists(FolderPath))
                    {
                        FolderPath = FolderPath + DTOLayer.MyDTO.TaxMode + "/";

                        if (Is_FTPDirectoryExists(FolderPath))
                        {
                            FolderPath = FolderPath + DTOLayer.MyDTO.FTPApplicationFolder + "/";

                            if (Is_FTPDirectoryExists(FolderPath))
                            {
                                DTOLayer.MyDTO.FTPURL = FolderPath;
                                ReturnValue = true;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Deletes &lt;FTPURL&gt;/&lt;MS&gt; on the server, so FTPURL must already be set by
        /// CheckAndCreateFTPFolders. A missing file makes GetResponse throw, which is logged and
        /// gives false.
        /// </summary>
        public bool Delete_FTPFile(MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            FtpWebRequest request = null;

            try
            {

                request = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + MS.ToString()));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.DeleteFile;

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();

                ReturnValue = true;

            }
            catch (Exception ex)
            {
               this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }
        #region DownLoadSetups

        /// <summary>
        /// Always copies from the local setup tree, whatever MyInstallationMode says, into
        /// DestFolder plus the MS name. DestFolder is joined with no separator here and in UnZipIt,
        /// so it is expected to end with a backslash.
        /// </summary>
        public bool Prepare_File(MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            try
            {
               
                {
                    String LocalFile = MS.ToString();
                    String FullPath = DTOLayer.MyDTO.DestFolder + LocalFile;
                    GF.Create_Directory(DTOLayer.MyDTO.DestFolder);
                    GF.Delete_File(FullPath);
                    ReturnValue = this.Download_FileFromLocalSetup(MS, LocalFile, FullPath);
                }
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;

        }
        /// <summary>
        /// Picks the source by MyInstallationMode: Online downloads from FTP, Local copies from the
        /// setup tree; any other mode returns false after clearing the target file.
        /// </summary>
        public bool Download_File(MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            try
            {
                String LocalFile = MS.ToString();
                String FullPath = DTOLayer.MyDTO.DestFolder + LocalFile;
                GF.Create_Directory(DTOLayer.MyDTO.DestFolder);
                GF.Delete_File(FullPath);

                if (DTOLayer.MyDTO.MyInstallationMode == InstallationMode.Online)
                {
                    ReturnValue = this.Download_FileFromFTP(LocalFile, FullPath);
                }

                else if (DTOLayer.MyDTO.MyInstallationMode == InstallationMode.Local)
                {
                    ReturnValue = this.Download_FileFromLocalSetup(MS, LocalFile, FullPath);
                }
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }
        
        /// <summary>
        /// The source is CurrentDirectory\FTPRootFolder\TaxMode\FTPApplicationFolder\&lt;name&gt;,
        /// and that folder path is left in MyDTO.LocalURL. If the file is absent, false is returned
        /// with no progress events.
        /// </summary>
        private bool Download_FileFromLocalSetup(MyProcessSpecific MS,String LocalFileName, String FullPath)
        {
            bool ReturnValue = false;

            try
            {

                DTOLayer.MyDTO.LocalURL = "";
                DTOLayer.MyDTO.LocalURL = DTOLayer.MyDTO.CurrentDirectory + "\\" + DTOLayer.MyDTO.FTPRootFolder + "\\" + DTOLayer.MyDTO.TaxMode + "\\" + DTOLayer.MyDTO.FTPApplicationFolder;
                // The folder is created even when the file is missing, so only the File.Exists
                // check below decides the result.
                GF.Create_Directory(DTOLayer.MyDTO.LocalURL);


                String strSourceFile = DTOLayer.MyDTO.LocalURL + "\\" + LocalFileName;
                if (File.Exists(strSourceFile))
                {

                    try
                    {
                        // Both calls share one try, so without a maximum subscriber the visible
                        // event is never raised.
                        r_UpdateProgressMaximum(100);
                        r_UpdateProgressVisible();
                    }
                    catch (Exception)
                    { }
                    // Clears a file or folder at the target name because File.Copy without
                    // overwrite throws when the destination exists.
                    GF.Delete_File(FullPath);
                    GF.Delete_Directory(FullPath);
                    try
                    {
                        // Against a maximum of 100 this puts the running total at 50 before the
                        // copy; the 100 added after it brings the total to 150.
                        r_UpdateProgressIncriment(50);
                    }
                    catch (Exception)
                    { }

                    File.Copy(strSourceFile, FullPath);
                    try
                    {
                        r_UpdateProgressIncriment(100);
                    }
                    catch (Exception)
                    { }
                    ReturnValue = true;

                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }

            return ReturnValue;
        }

        /// <summary>
        /// Makes two requests: GetFileSize to size the progress bar, then DownloadFile to stream
        /// the content into FullPath. Proxy is cleared only on the size request. Any failure, a
        /// missing remote file included, is logged and returns false, and a partly written file
        /// stays at FullPath.
        /// </summary>
        private bool Download_FileFromFTP(String LocalFileName, String FullPath)
        {
            bool ReturnValue = false;
            try
            {
                if (this.CheckAndCreateFTPFolders() == false) { return ReturnValue; }

                FtpWebRequest ReqSize = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + LocalFileName));
                ReqSize.Proxy = null;
                ReqSize.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                ReqSize.Method = WebRequestMethods.Ftp.GetFileSize;
                FtpWebResponse ResSize = (FtpWebResponse)ReqSize.GetResponse();
                // For a GetFileSize reply, ContentLength holds the size the server reported.
                long DownloadFileSize = ResSize.ContentLength;
                ResSize.Close();


                FtpWebRequest request = null;

                request = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + LocalFileName));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                WebResponse response = request.GetResponse();
                using (Stream responseStream = response.GetResponseStream())
                {
                    try
                    {
                        // Example: a 1433600-byte file gives a maximum of 1433600 / 14336 = 100
                        // steps.
                        r_UpdateProgressMaximum((int)(DownloadFileSize / bufferSize));
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        r_UpdateProgressVisible();
                    }
                    catch (Exception)
                    { }
                    GF.Delete_File(FullPath);
                    GF.Delete_Directory(FullPath);

                    // FileMode.CreateNew throws if anything still sits at FullPath, which is why
                    // the file and folder deletes come just before it.
                    using (FileStream fileStreamWriter = new FileStream(FullPath, FileMode.CreateNew))
                    {
                        byte[] buffer = new byte[bufferSize];
                        int available = responseStream.Read(buffer, 0, bufferSize);
                        // Counts bytes since the last tick; once it reaches a full buffer one
                        // increment is sent and 14336 subtracted, matching the byte-based maximum.
                        // Network reads often return less than a buffer: four reads of 4000 bytes
                        // reach 16000, giving one tick and 1664 carried over. At most one tick is
                        // sent per read.
                        int totalbytesWritenForBuffer = available;
                        while (available > 0)
                        {
                            fileStreamWriter.Write(buffer, 0, available);
                            available = responseStream.Read(buffer, 0, bufferSize);
                            totalbytesWritenForBuffer += available;

                            if (totalbytesWritenForBuffer >= bufferSize)
                            
                            {
                                try
                                {
                                    r_UpdateProgressIncriment(1);
                                }
                                catch (Exception)
                                { }
                                totalbytesWritenForBuffer -= bufferSize;
                            }
                        }
                        try
                        {
                            // A final increment of 100 pushes the bar to or past its maximum,
                            // whatever remainder the loop left.
                            r_UpdateProgressIncriment(100);
                        }
                        catch (Exception)
                        { }
                        responseStream.Close();
                        fileStreamWriter.Close();
                    }
                    response.Close();

                    request.Abort();
                }
                ReturnValue = true;
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }

            return ReturnValue;
        }

        /// <summary>
        /// Check-and-create form: passes CheckOnly false so a missing folder gets created, and maps
        /// any WebException that escapes to false.
        /// </summary>
        private bool Is_FTPDirectoryExists(string directoryPath)
        {
            bool ReturnValue = false;
            try
            {
                ReturnValue = Is_FTPDirectoryExists(directoryPath, false);
            }
            catch (WebException ) 
            {
            }
            return ReturnValue;
        }

        /// <summary>
        /// A successful ListDirectory means the folder exists. Any WebException, whether a missing
        /// folder, a refused login or no network, is treated as absence; with CheckOnly false
        /// Create_FTPDirectory is then tried, and its success makes the result true.
        /// </summary>
        private bool Is_FTPDirectoryExists(string directoryPath,bool CheckOnly)
        {
            bool ReturnValue = false;

            FtpWebRequest request = null;

            try
            {
                request = (FtpWebRequest)WebRequest.Create(new Uri(directoryPath));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();

                request.Abort();
                ReturnValue = true;
                

            }
            catch (WebException)
            {
                ReturnValue = false;
                request.Abort();
               if( CheckOnly==false && Create_FTPDirectory(directoryPath) == true)
                {
                    ReturnValue = true;
                }    
            }
            
            return ReturnValue;
        }

        /// <summary>
        /// Returns "Size : " plus GF.GetSizeString of the remote file's length, or an empty string
        /// when the folder chain cannot be set up or the request fails; these failures are not
        /// logged.
        /// </summary>
        public String FTPDetails_Size(MyProcessSpecific MS)
        {
            String ReturnValue = "";
            FtpWebRequest request = null;
            try
            {
                if (this.CheckAndCreateFTPFolders() == false) { return ReturnValue; }
                
                // Concatenating MS uses its enum name, the same name uploads use.
                request = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + MS));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.GetFileSize;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();

                ReturnValue = ReturnValue + "Size : " + GF.GetSizeString(response.ContentLength);

                request.Abort();
            }
            catch (Exception )
            {
                request.Abort();
               
            }

            return ReturnValue;
        }

        /// <summary>
        /// Returns the server's last-modified time for the MS file, or the 1900 sentinel when the
        /// folders cannot be prepared or the request fails; as with the size query, failures are
        /// not logged.
        /// </summary>
        public DateTime FTPDetails_DateTime(MyProcessSpecific MS)
        {
            DateTime ReturnValue = new DateTime(1900,1,1);
            FtpWebRequest request = null;
            try
            {

                if (this.CheckAndCreateFTPFolders() == false) { return ReturnValue; }
                
                request = (FtpWebRequest)WebRequest.Create(new Uri(DTOLayer.MyDTO.FTPURL + "/" + MS));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();

                // LastModified is read after Close, from the value the response already holds.
                ReturnValue = response.LastModified;
              
                request.Abort();
            }
            catch (Exception )
            {
                request.Abort();
               
            }

            return ReturnValue;
        }

        /// <summary>
        /// Sends MakeDirectory for the full path, so the parent must already exist;
        /// CheckAndCreateFTPFolders meets this by creating levels top-down. Success also sets
        /// MyDTO.InternetStatus to true, and a WebException calls GF.MessageInternetError before
        /// logging.
        /// </summary>
        private bool Create_FTPDirectory(string directoryPath)
        {
            bool ReturnValue = false;

            FtpWebRequest request = null;

            try
            {
                request = (FtpWebRequest)WebRequest.Create(new Uri(directoryPath));
                request.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();

                request.Abort();
                ReturnValue = true;
                DTOLayer.MyDTO.InternetStatus  = true;

            }
            catch (WebException  webException)
            {
                ReturnValue = false;
                request.Abort();
                GF.MessageInternetError();
                this.GF.WriteLogFile(webException);
            }
            catch(Exception ex)
            {
                ReturnValue = false;
                request.Abort();
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Extracts the downloaded zip at DestFolder\&lt;MS&gt;. DemoDB and EmptyDB unpack straight
        /// into CurrentDirectory after its BackUpFiles folder is removed. Other kinds unpack into a
        /// fresh DestFolder\TempFolder\&lt;MS&gt; and are then moved to DestFolder\&lt;MS&gt;, the
        /// path the zip had. MyDTO.LocalFileName is set as a side effect.
        /// </summary>
        public bool UnZipIt(MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            try
            {

                DTOLayer.MyDTO.LocalFileName = MS.ToString();
                string ZipedFile = DTOLayer.MyDTO.DestFolder + DTOLayer.MyDTO.LocalFileName;
                string sourceFolder = DTOLayer.MyDTO.DestFolder + "TempFolder\\" + DTOLayer.MyDTO.LocalFileName;




                if (MS == MyProcessSpecific.DemoDB || MS==MyProcessSpecific.EmptyDB)
                {
                    // Only BackUpFiles is cleared; other files already in CurrentDirectory are
                    // overwritten one entry at a time by File.Create.
                    sourceFolder = DTOLayer.MyDTO.CurrentDirectory + "\\BackUpFiles";
                    GF.Delete_Directory(sourceFolder);
                    sourceFolder = DTOLayer.MyDTO.CurrentDirectory;
                }
                else
                {
                    // Delete then create gives an empty staging folder, so files from an earlier
                    // run are not moved along with the new ones.
                    GF.Delete_Directory(sourceFolder);
                    GF.Create_Directory(sourceFolder);
                }

                using (ICSharpCode.SharpZipLib.Zip.ZipInputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(ZipedFile)))
                {

                    int TotalProcessCounts = 0;

                    // Per-kind step counts set the bar's maximum; UnzipFromStream sends one
                    // increment per extracted file, so the bar fills only when the count is close
                    // to the archive's file count. Kinds not listed leave 0.
                    switch (MS)
                    {
                        case MyProcessSpecific.Application:
                            TotalProcessCounts = 2000;
                            break;
                        case MyProcessSpecific.Settings:
                            TotalProcessCounts = 500;
                            break;
                        case MyProcessSpecific.EmptyDB:
                            TotalProcessCounts = 8000;
                            break;
                        case MyProcessSpecific.DemoDB:
                            TotalProcessCounts = 8000;
                            break;
                        case MyProcessSpecific.AndroidApp:
                            TotalProcessCounts = 5;
                            break;
                        case MyProcessSpecific.LocalDB32Bit:
                            TotalProcessCounts = 10;
                            break;
                        case MyProcessSpecific.LocalDB64Bit:
                            TotalProcessCounts = 10;
                            break;
                        case MyProcessSpecific.MyAccounts_Updator:
                            TotalProcessCounts = 10;
                            break;
                        case MyProcessSpecific.Updator_Downloader:
                            TotalProcessCounts = 10;
                            break;

                    }

                    try
                    {
                        r_UpdateProgressMaximum(TotalProcessCounts);
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        r_UpdateProgressVisible();
                    }
                    catch (Exception)
                    { }

                    UnzipFromStream(zipStream, sourceFolder, MS);


                    try
                    {
                        // Adding TotalProcessCounts + 1 takes the bar past its maximum however
                        // many files were extracted.
                        r_UpdateProgressIncriment(TotalProcessCounts + 1);
                    }
                    catch (Exception)
                    { }
                }


                // The zip has to go first: its path, DestFolder plus the MS name, is also the
                // folder the extracted files move into.
                GF.Delete_File(ZipedFile);
                if (MS != MyProcessSpecific.DemoDB && MS != MyProcessSpecific.EmptyDB)
                {

                    this.Move_Folder(sourceFolder, ZipedFile);
                }

                // TempFolder is removed only when GF.GetFilesCountOfFolder reports it empty, so
                // anything still staged under it stays.
                if (GF.GetFilesCountOfFolder(DTOLayer.MyDTO.DestFolder + "TempFolder") == 0)
                {
                    GF.Delete_Directory(DTOLayer.MyDTO.DestFolder + "TempFolder");
                }
                ReturnValue = true;
            }
            catch (Exception ex)
            {
                 this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Writes each entry under outFolder in archive order. Entries that resolve outside
        /// outFolder are skipped: ..\x.txt under C:\T resolves to C:\x.txt, which does not start
        /// with C:\T\. Folder entries only get their directory created. Each written file sends one
        /// increment, and exceptions are logged and rethrown to UnZipIt.
        /// </summary>
        public void UnzipFromStream(ICSharpCode.SharpZipLib.Zip.ZipInputStream zipStream, string outFolder, MyProcessSpecific MS)
        {
            try
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry = zipStream.GetNextEntry();

                while (zipEntry != null)
                {
                    String entryFileName = zipEntry.Name;
                    GF.Create_Directory(outFolder);

                    string fullZipToPath = Path.Combine(outFolder, entryFileName);
                    string outFolderFullPath = Path.GetFullPath(outFolder);
                    // The trailing separator keeps a sibling such as C:\T2 from passing the prefix
                    // test for C:\T.
                    if (!outFolderFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        outFolderFullPath += Path.DirectorySeparatorChar;
                    if (!Path.GetFullPath(fullZipToPath).StartsWith(outFolderFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        zipEntry = zipStream.GetNextEntry();
                        continue;
                    }
                    string directoryName = Path.GetDirectoryName(fullZipToPath);

                    if (directoryName.Length > 0)
                        GF.Create_Directory(directoryName);

                    String fileName = Path.GetFileName(fullZipToPath);


                    if (fileName.Length == 0)
                    {
                        zipEntry = zipStream.GetNextEntry();
                        continue;
                    }
                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                    // of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        byte[] buffer = new byte[bufferSize];
                        int sourceBytes = zipStream.Read(buffer, 0, buffer.Length);

                        while (sourceBytes > 0)
                        {
                            streamWriter.Write(buffer, 0, sourceBytes);
                            sourceBytes = zipStream.Read(buffer, 0, buffer.Length);
                        }
                        try
                        {
                            r_UpdateProgressIncriment(1);
                        }
                        catch (Exception )
                        { }
                    }
                    zipEntry = zipStream.GetNextEntry();
                }
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Rewrites connection settings in an extracted config. For Application and Settings it
        /// edits DestFolder\&lt;MS&gt;\MyAccounts.exe.config or MySettings.exe.config in place; for
        /// EmptyDB and DemoDB it only copies the Application config into the working directory. Any
        /// other kind points at DestFolder\&lt;MS&gt; itself, read as XML only if it is a file.
        /// Returns true once the file is written back.
        /// </summary>
        public bool Confugure(MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            try
            {
                try
                {
                    r_UpdateProgressMaximum(10);
                }
                catch (Exception) { }
                try
                {
                    r_UpdateProgressVisible();
                }
                catch (Exception) { }
                String ConfigFile = DTOLayer.MyDTO.DestFolder + MS.ToString();
                switch (MS)
                {
                    case MyProcessSpecific.Application:
                        ConfigFile = ConfigFile + "\\MyAccounts.exe.config";
                        break;

                    case MyProcessSpecific.Settings:
                        ConfigFile = ConfigFile + "\\MySettings.exe.config";
                        break;

                    case MyProcessSpecific.EmptyDB:
                    case MyProcessSpecific.DemoDB:
                        // Directory.GetCurrentDirectory is the process's working directory, which
                        // need not equal MyDTO.CurrentDirectory. The copy carries the SQL settings
                        // only if Application was configured before this call.
                        String FileName = Directory.GetCurrentDirectory() + "\\MyAccounts.exe.config";
                        String SoruceFileName = DTOLayer.MyDTO.DestFolder + MyProcessSpecific.Application.ToString() + "\\MyAccounts.exe.config";

                        GF.Delete_File(FileName);
                        if (File.Exists(SoruceFileName))
                        {
                            File.Copy(SoruceFileName, FileName);
                            ReturnValue = true;
                        }
                        try
                        {
                            r_UpdateProgressIncriment(20);
                        }
                        catch (Exception) { }
                        return ReturnValue;
                }

                DataSet ProjectConfigurationSettings = new DataSet();
                
                 // The code needs a table named Setting with Name and Value columns; a missing
                 // file leaves the DataSet with no tables, so the checks below return false.
                 if(File.Exists(ConfigFile))
                    ProjectConfigurationSettings.ReadXml(ConfigFile);

                if (ProjectConfigurationSettings == null) { return ReturnValue; }
                if (ProjectConfigurationSettings.Tables.Count == 0) { return ReturnValue; }
                if (ProjectConfigurationSettings.Tables.Contains("Setting") == false) { return ReturnValue; }

                foreach (DataRow ProjectVariable in ProjectConfigurationSettings.Tables["Setting"].Rows)
                {
                    string VariableName = ProjectVariable["Name"].ToString();
                    string VariableValue = ProjectVariable["Value"].ToString();
                    bool IsEncrypted = false;
                    // A value counts as encrypted when GF.Decrypt returns something different from
                    // it; the new value is then passed through GF.Encrypt so it is stored in the
                    // same form.
                    if (VariableValue != GF.Decrypt(VariableValue))
                    {
                        IsEncrypted = true;
                    }
                    // An unmatched name keeps its original value, because SetVariableValue false
                    // skips the write below.
                    VariableValue = "";
                    bool SetVariableValue = true;
                    // Names match case-insensitively through ToUpper; report and main settings
                    // receive the same server, database, user and password values from MyDTO.
                    switch (VariableName.ToUpper())
                    {
                        case "REPORTSERVER":
                            VariableValue = DTOLayer.MyDTO.SQLServerName;
                            break;
                        case "RPTSERVERNAME":
                            VariableValue = DTOLayer.MyDTO.SQLServerName;
                            break;
                        case "SERVERNAME":
                            VariableValue = DTOLayer.MyDTO.SQLServerName;
                            break;
                        case "RPTDATABASENAME":
                            VariableValue = DTOLayer.MyDTO.SQLDatabaseName;
                            break;
                        case "DATABASENAME":
                            VariableValue = DTOLayer.MyDTO.SQLDatabaseName;
                            break;
                        case "RPTUSERID":
                            VariableValue = DTOLayer.MyDTO.SQLUserId;
                            break;
                        case "USERID":
                            VariableValue = DTOLayer.MyDTO.SQLUserId;
                            break;
                        case "RPTPASSWORD":
                            VariableValue = DTOLayer.MyDTO.SQLPassword;
                            break;
                        case "PASSWORD":
                            VariableValue = DTOLayer.MyDTO.SQLPassword;
                            break;
                        case "CONNECTION":

                            // CONNECTION is rebuilt whole from the four SQL values, with a pool of
                            // up to 2000 connections and a connect timeout of 2000 seconds.
                            VariableValue = "Data Source=" + DTOLayer.MyDTO.SQLServerName + ";" +
                                              "Initial Catalog=" + DTOLayer.MyDTO.SQLDatabaseName + ";" +
                                              "User ID=" + DTOLayer.MyDTO.SQLUserId + ";" +
                                              "pwd=" + DTOLayer.MyDTO.SQLPassword + ";" +
                                                "Max Pool Size=2000;Pooling='True';Connect Timeout=2000;";
                            break;
                        default:
                            SetVariableValue = false;
                            break;
                    }

                    if (SetVariableValue == true)
                    {
                        if(IsEncrypted == true)
                        {
                            VariableValue= GF.Encrypt(VariableValue);
                        }

                        ProjectVariable["Value"] = VariableValue;
                    }
                }
                // The whole file is regenerated from the DataSet by WriteXml rather than patched
                // in place.
                GF.Delete_File(ConfigFile);
                ProjectConfigurationSettings.WriteXml(ConfigFile);

                try
                {
                    r_UpdateProgressIncriment(20);
                }
                catch (Exception) { }
                ReturnValue = true;
            }
            catch (Exception ex)
            {
                GF.WriteLogFile(ex);
            }

            return ReturnValue;
        }

        /// <summary>
        /// Deletes FTPRootFolder and everything in it on the server. It uses CheckOnly false, so a
        /// missing server root or root folder is created first and then removed; FTPURL is not
        /// touched.
        /// </summary>
        public bool Clear_RootFolder()
        {
            bool ReturnValue = false;
            try
            {
                String FolderPath = DTOLayer.MyDTO.FTPServerName + "/";

                if (Is_FTPDirectoryExists(FolderPath,  false))
                {
                    FolderPath = FolderPath + DTOLayer.MyDTO.FTPRootFolder + "/";

                    if (Is_FTPDirectoryExists(FolderPath,  false))
                    {
                        ReturnValue = Remove_FTPDirectory(FolderPath);
                    }
                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Removes a remote path recursively: list it, recurse into each listed name, then try
        /// RemoveDirectory and fall back to DeleteFile. Results of the recursive calls are ignored;
        /// true means this path itself was removed. If the listing request throws, nothing at this
        /// path is removed and false is returned.
        /// </summary>
        private bool Remove_FTPDirectory(string DirPath)
        {
            bool ReturnValue = false;
            try
            {
                FtpWebRequest ftpreq = (FtpWebRequest)WebRequest.Create(new Uri(DirPath));
                ftpreq.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                 ftpreq.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                System.IO.StreamReader rd = new System.IO.StreamReader(ftpreq.GetResponse().GetResponseStream());
                
                List<String> dir_details = new List<String>();
               
                // Each listing line is split on single spaces; repeated spaces leave empty tokens,
                // so joining a prefix with single spaces rebuilds the original text and the date
                // regex sees the real spacing.
                while (!rd.EndOfStream)
                {
                    string line = rd.ReadLine();
                    String[] entry = line.Split(' ');

                    if (entry.Count() > 0)
                    {
                        string dirName = "";
                        bool DateFound = false;
                        for (int i = 0; i < entry.Count(); i++)
                        {
                            // Tokens after the date are rejoined with single spaces, which also
                            // restores spaces inside names.
                            if(DateFound == true)
                            {
                                dirName += entry[i];
                                if (i < entry.Count() - 1)
                                {
                                    dirName += " ";
                                }
                            }
                            // The name follows the listing's date: month, day, then year or time.
                            if (DateFound == false && System.Text.RegularExpressions.Regex.IsMatch(string.Join(" ", entry, 0, i + 1), @"\s[A-Za-z]{3}\s+\d{1,2}\s+(\d{4}|\d{1,2}:\d{2})$"))
                            {
                                DateFound = true;
                            }
                        }
                        // Without a recognisable date, as in a bare name list, the last token is
                        // taken as the name, so a name with spaces is cut to its last word.
                        if(DateFound == false)
                        {
                            dirName = entry[entry.Count() - 1];
                        }
                        // . and .. are skipped, otherwise the recursion would climb to the parent
                        // or loop on the same folder.
                        if (dirName != "." && dirName != "..")
                        {
                            dir_details.Add(dirName);
                        }
                        
                       
                    }
                }
                rd.Close();
                foreach (String dd in dir_details)
                {
                    // Children are handled before the parent, so the folder is empty by the time
                    // RemoveDirectory is sent.
                    Remove_FTPDirectory(DirPath + "/" + dd);
                }
                try
                {
                    // delete folder
                    FtpWebRequest ftpFolder = (FtpWebRequest)WebRequest.Create(new Uri(DirPath));
                    ftpFolder.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                    ftpFolder.Method = WebRequestMethods.Ftp.RemoveDirectory;
                    ftpFolder.GetResponse().Close();
                }
                catch (Exception)
                {
                    try
                    {
                        //delete file
                        FtpWebRequest ftpFile = (FtpWebRequest)WebRequest.Create(new Uri(DirPath));
                        ftpFile.Credentials = new NetworkCredential(DTOLayer.MyDTO.FTPUserId, DTOLayer.MyDTO.FTPPassword);
                        ftpFile.Method = WebRequestMethods.Ftp.DeleteFile;
                        ftpFile.GetResponse().Close();
                    }
                    catch (Exception ex)
                    {
                        this.GF.WriteLogFile(ex);
                        return ReturnValue;
                    }
                }
                ReturnValue = true;
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Copies files and subfolders recursively, overwriting same-named files. Returns true only
        /// if at least one file was copied directly from SourceFolder; subfolder results are
        /// ignored, so a folder holding only subfolders returns false even when they copy.
        /// </summary>
        public bool Copy_Folder(String SourceFolder, String DestFolder)
        {
            bool ReturnValue = false;
            try
            {

                GF.Create_Directory(DestFolder);

                string[] Files = Directory.GetFiles(SourceFolder, "*.*");
                foreach (string fileName in Files)
                {
                    if (File.Exists(fileName) == true)
                    {
                        FileInfo fi = new FileInfo(fileName);
                        String DestFile = DestFolder + "\\" + fi.Name;
                        GF.Delete_File(DestFile);
                        File.Copy(fileName, DestFile);
                        ReturnValue = true;
                    }
                }

                string[] Directorys = Directory.GetDirectories(SourceFolder, "*.*");
                foreach (string DirName in Directorys)
                {
                    DirectoryInfo di = new DirectoryInfo(DirName);
                    this.Copy_Folder(DirName, DestFolder + "\\" + di.Name);
                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Moves with no progress reporting by passing MyProcessSpecific.None.
        /// </summary>
        public bool Move_Folder(String SourceFolder, String DestFolder)
        {
            bool ReturnValue = false;
            try
            {
                 ReturnValue =this.Move_Folder(SourceFolder, DestFolder, MyProcessSpecific.None);
            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }


        /// <summary>
        /// Moves files, replacing same-named ones, recurses into subfolders, and deletes
        /// SourceFolder once GF.GetFilesCountOfFolder reports it empty. One increment per moved
        /// file is sent only when MS is not None. As with Copy_Folder, true means a file was moved
        /// at this level.
        /// </summary>
        public bool Move_Folder(String SourceFolder, String DestFolder, MyProcessSpecific MS)
        {
            bool ReturnValue = false;
            try
            {

                GF.Create_Directory(DestFolder);

                string[] Files = Directory.GetFiles(SourceFolder,"*.*");
                foreach (string fileName in Files)
                {
                    if (File.Exists(fileName) == true)
                    {
                        FileInfo fi = new FileInfo(fileName);
                        String DestFile = DestFolder + "\\" + fi.Name;
                        GF.Delete_File(DestFile);
                        File.Move(fileName, DestFile);
                        if (MS != MyProcessSpecific.None)
                        {
                            try
                            {
                                r_UpdateProgressIncriment(1);
                            }
                            catch (Exception) { }
                        }
                        ReturnValue = true;
                    }
                }


                string[] Directorys = Directory.GetDirectories(SourceFolder, "*.*");
                foreach (string DirName in Directorys)
                {
                    DirectoryInfo di = new DirectoryInfo(DirName);
                    this.Move_Folder(DirName, DestFolder + "\\" + di.Name, MS);
                }
                if (GF.GetFilesCountOfFolder(SourceFolder) == 0)
                {
                    GF.Delete_Directory(SourceFolder);
                }

            }
            catch (Exception ex)
            {
                this.GF.WriteLogFile(ex);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Writes the remote last-modified time of the MS archive, formatted with
        /// MyDTO.FileVersionFormat, as the only cell of a one-table DataSet to FilePath; with
        /// default names the XML holds NewDataSet, Table1 and Column1 elements.
        /// </summary>
        public void Generate_VersionFile(MyProcessSpecific MS,String FilePath)
        {
            try
            {
                // FTPDetails_DateTime calls CheckAndCreateFTPFolders first, so this can create
                // missing remote folders as a side effect.
                DateTime dt = FTPDetails_DateTime(MS);
                // FTPDetails_DateTime gives 1 Jan 1900 when the server's date can't be had: no version is written then.
                if (dt == new DateTime(1900, 1, 1)) { return; }
                DataSet ds = new DataSet();

                ds.Tables.Add();
                ds.Tables[0].Columns.Add();
                ds.Tables[0].Rows.Add();
                ds.Tables[0].Rows[0][0] = dt.ToString(DTOLayer.MyDTO.FileVersionFormat);

                ds.WriteXml(FilePath);

            }
            catch (Exception ex)
            {
                GF.WriteLogFile(ex);
            }
        }

    }



}
