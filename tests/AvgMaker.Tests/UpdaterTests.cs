using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UpdateSoft;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The updater's steps through MainViewModel, against the web stand-in (its update package tool/update1.0.0.1.zip).
    /// The window (WPF) does not run under Mono. MainViewModel builds its paths with "\\", so the checks build them the
    /// same way.
    /// </summary>
    public class UpdaterTests : IClassFixture<WebStandInFixture>, IDisposable
    {
        private readonly WebStandInFixture web;
        private readonly string package;
        private readonly string install;

        public UpdaterTests(WebStandInFixture web)
        {
            this.web = web;
            package = Path.Combine(web.Folder, "tool", "update1.0.0.1.zip");
            if (!File.Exists(package))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(package));
                WriteZip(package, "1.0.0.1/AvgMaker_Editor_WPF.exe");
            }
            install = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(install);
            GlobalCache.WebSiteUrl = web.BaseUrl;
        }

        public void Dispose()
        {
            Directory.Delete(install, true);
        }

        [Fact]
        public void NewerVersionIsDownloadedAndUnpacked()
        {
            GlobalCache.CurrentToolVersion = "1.0.0.0";
            MainViewModel model = new MainViewModel();

            Assert.Equal("Continue", CheckAndDownload(model));
            string downloaded = install + RegistryHelper.TempName + "\\update1.0.0.1.zip";
            Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes(downloaded));

            model.UnZipFile(downloaded, install, Worker());
            Assert.Equal("1.0.0.1/AvgMaker_Editor_WPF.exe", File.ReadAllText(install + "\\1.0.0.1\\AvgMaker_Editor_WPF.exe"));
        }

        [Fact]
        public void PartialDownloadIsResumed()
        {
            GlobalCache.CurrentToolVersion = "1.0.0.0";
            byte[] whole = File.ReadAllBytes(package);
            byte[] half = new byte[whole.Length / 2];
            Array.Copy(whole, half, half.Length);
            Directory.CreateDirectory(install + RegistryHelper.TempName);
            File.WriteAllBytes(install + RegistryHelper.TempName + "\\update1.0.0.1.zip", half);

            Assert.Equal("Continue", CheckAndDownload(new MainViewModel()));
            Assert.Equal(whole, File.ReadAllBytes(install + RegistryHelper.TempName + "\\update1.0.0.1.zip"));
        }

        [Fact]
        public void SameVersionFindsNothingToDo()
        {
            GlobalCache.CurrentToolVersion = "1.0.0.1";

            Assert.Equal("sucess", CheckAndDownload(new MainViewModel()));
            Assert.Empty(Directory.GetFileSystemEntries(install));
        }

        [Fact]
        public void UnzipRefusesAnEntryLeavingTheFolder()
        {
            string zip = install + "slip.zip";
            WriteZip(zip, "1.0.0.1/AvgMaker_Editor_WPF.exe", "1.0.0.1/../../evil.txt");
            string target = install + "target" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(target);

            new MainViewModel().UnZipFile(zip, target, Worker());

            Assert.True(File.Exists(target + "\\1.0.0.1\\AvgMaker_Editor_WPF.exe"));
            Assert.Empty(Directory.GetFiles(install, "*evil*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// The version check and download: the work of CheckVersion's worker (CheckVersion itself first reads the
        /// registry, and when its worker ends the updater unpacks, restarts the editor and exits).
        /// </summary>
        private object CheckAndDownload(MainViewModel model)
        {
            typeof(MainViewModel).GetField("installPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, install);
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            typeof(MainViewModel).GetMethod("checkWorker_DoWork", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, new object[] { Worker(), e });
            return e.Result;
        }

        private static BackgroundWorker Worker()
        {
            return new BackgroundWorker { WorkerReportsProgress = true };
        }

        /// <summary>A zip whose entries hold their own names.</summary>
        private static void WriteZip(string path, params string[] names)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (string name in names)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] data = Encoding.UTF8.GetBytes(name);
                    zip.Write(data, 0, data.Length);
                }
            }
        }
    }
}
