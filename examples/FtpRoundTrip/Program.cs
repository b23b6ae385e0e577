/*
 * Runs one round trip through the installation support library from the command line. It loads the
 * config, points the shared MyDTO fields at an example application, a temp zip folder and the
 * destination, then zips SOURCE_FOLDER, uploads it, downloads it and unzips it. Each step prints
 * its result. The exit code is 0 when all steps return true, 1 when any fails, and 2 for a wrong
 * argument count.
 */
using System;
using System.IO;
using DTOLayer;
using MyAccounts_InstallationSupport;

namespace FtpRoundTrip
{
    /// <summary>
    /// Uploads a folder the way the uploader does and brings it back the way the installer does.
    /// usage: FtpRoundTrip.exe SOURCE_FOLDER DESTINATION_FOLDER
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: FtpRoundTrip.exe SOURCE_FOLDER DESTINATION_FOLDER");
                return 2;
            }

            GlobalFunctions GF = new GlobalFunctions();
            MyFTP FTP = new MyFTP();

            bool Result = GF.GetConfigData();
            Console.WriteLine("GetConfigData: " + Result + " (" + MyDTO.FTPServerName + ")");

            MyDTO.FTPApplicationFolder = "Example";
            MyDTO.ApplicationName = "Example";
            MyDTO.LocalFolderPath = Path.Combine(Path.GetTempPath(), "myaccounts-example-zip");
            MyDTO.DestFolder = Path.GetFullPath(args[1]) + "\\";

            string Zip = "";
            // Each call sits to the left of && Result, so it still runs after an earlier failure
            // while Result stays false. For example, a failed GetConfigData still zips, uploads,
            // downloads and unzips, and then exits with 1.
            Result = FTP.ZipFolder(MyProcessSpecific.Application, Path.GetFullPath(args[0]), ref Zip) && Result;
            Console.WriteLine("ZipFolder: " + Result + " (" + Zip + ")");
            Result = FTP.UploadFTPFile(MyProcessSpecific.Application, Zip) && Result;
            Console.WriteLine("UploadFTPFile: " + Result + " (" + MyDTO.FTPURL + ")");
            Result = FTP.Download_File(MyProcessSpecific.Application) && Result;
            Console.WriteLine("Download_File: " + Result);
            Result = FTP.UnZipIt(MyProcessSpecific.Application) && Result;
            Console.WriteLine("UnZipIt: " + Result + " (" + MyDTO.DestFolder + "Application)");

            return Result ? 0 : 1;
        }
    }
}
