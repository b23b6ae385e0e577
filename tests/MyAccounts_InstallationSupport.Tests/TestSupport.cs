using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DTOLayer;
using MyAccounts_InstallationSupport;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The library keeps process-wide static settings, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestFramework("MyAccounts_InstallationSupport.Tests.ConfiguredTestFramework", "MyAccounts_InstallationSupport.Tests")]

namespace MyAccounts_InstallationSupport.Tests
{
    /// <summary>
    /// Mono reads an app's config once, on the first read of any section, so the values go into the test
    /// assembly's config file (made with the library's own Encrypt) before any test runs.
    /// </summary>
    public class ConfiguredTestFramework : XunitTestFramework
    {
        public ConfiguredTestFramework(IMessageSink MessageSink) : base(MessageSink)
        {
            TestSupport.WriteAppSettings(new Dictionary<string, string>
            {
                { "MyCode08", "127.0.0.1:" + TestSupport.FtpPort },
                { "MyCode09", "tester" },
                { "MyCode10", "secret" },
                { "BaseFolder", TestSupport.BaseFolder },
                { "MyInstallationMode", "local" },
            });
        }
    }

    static class TestSupport
    {
        public static string FtpPort
        {
            get { return Environment.GetEnvironmentVariable("FTP_PORT") ?? "2121"; }
        }

        public static readonly string BaseFolder = NewFolder("base");

        public static void WriteAppSettings(Dictionary<string, string> Values)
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

        /// <summary>
        /// Clicks the button of that text on each modal dialog this thread opens, as a user would; the caller disposes it.
        /// </summary>
        public static Timer AnswerDialogs(string Button, List<string> Titles)
        {
            Timer Clicker = new Timer { Interval = 300 };
            Clicker.Tick += (s, e) =>
            {
                foreach (Form Dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Titles.Add(Dialog.Text);
                    Controls(Dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == Button).PerformClick();
                }
            };
            Clicker.Start();
            return Clicker;
        }

        static IEnumerable<Control> Controls(Control Parent)
        {
            return Parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        public static string LogText()
        {
            string LogFile = Path.Combine(Directory.GetCurrentDirectory(), "Log.txt");
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";
        }
    }
}
