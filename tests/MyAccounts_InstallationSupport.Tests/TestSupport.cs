using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;

// The library keeps process-wide static settings, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyAccounts_InstallationSupport.Tests
{
    static class TestSupport
    {
        static readonly object Gate = new object();
        static bool Written;

        public static string FtpPort
        {
            get { return Environment.GetEnvironmentVariable("FTP_PORT") ?? "2121"; }
        }

        public static readonly string BaseFolder = NewFolder("base");

        /// <summary>
        /// Mono reads an app's config once, so the values go into the test assembly's config file
        /// (made with the library's own Encrypt) before anything reads it; then GetConfigData runs as the callers run it.
        /// </summary>
        public static bool ConfigData()
        {
            GlobalFunctions GF = new GlobalFunctions();
            lock (Gate)
            {
                if (!Written)
                {
                    WriteAppSettings(new Dictionary<string, string>
                    {
                        { "MyCode08", "127.0.0.1:" + FtpPort },
                        { "MyCode09", "tester" },
                        { "MyCode10", "secret" },
                        { "BaseFolder", BaseFolder },
                        { "MyInstallationMode", "Online" },
                    });
                    Written = true;
                }
            }
            MyDTO.MyInstallationMode = InstallationMode.Online;
            return GF.GetConfigData();
        }

        static void WriteAppSettings(Dictionary<string, string> Values)
        {
            GlobalFunctions GF = new GlobalFunctions();
            string ConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XmlDocument doc = new XmlDocument();
            doc.Load(ConfigFile);
            foreach (KeyValuePair<string, string> kv in Values)
            {
                XmlElement add = (XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + kv.Key + "']");
                add.SetAttribute("value", GF.Encrypt(kv.Value));
            }
            doc.Save(ConfigFile);
        }

        public static string NewFolder(string Name)
        {
            string Folder = Path.Combine(Path.GetTempPath(), "myacc-tests", Name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        public static string LogText()
        {
            string LogFile = Path.Combine(Directory.GetCurrentDirectory(), "Log.txt");
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";
        }
    }
}
