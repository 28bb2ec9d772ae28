using System;
using System.Collections.Generic;
using System.IO;
using MovieMaker.Common.Utls;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MovieMaker.Permission.Tests
{
    /// <summary>
    /// Points the application-data folder (and so PathUtils) at a new temporary folder for one test.
    /// </summary>
    public abstract class TestAppData : IDisposable, ILog
    {
        private readonly string _Root = Path.Combine(Path.GetTempPath(), "mm-permission-" + Guid.NewGuid().ToString("N"));

        private readonly string _SavedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        /// <summary>
        /// Lines that the library logged through this test.
        /// </summary>
        protected readonly List<string> Logged = new List<string>();

        protected TestAppData()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this._Root);
            Directory.CreateDirectory(PathUtils.PasCheckCachePath);
        }

        /// <summary>
        /// Copies the stand-in licence client, built beside the tests, into PathUtils.PasCheckCachePath.
        /// </summary>
        protected void InstallStandIn()
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "MovieMaker.P*"))
            {
                string name = Path.GetFileName(file);
                if (name.StartsWith("MovieMaker.PasCheck.exe") || name == "MovieMaker.Permission.dll")
                {
                    File.Copy(file, Path.Combine(PathUtils.PasCheckCachePath, name));
                }
            }
        }

        /// <summary>
        /// Writes the licence client's cached activation, its .ini and .key files.
        /// </summary>
        protected void WriteActivationFiles(string ini, string key)
        {
            File.WriteAllText(Path.Combine(PathUtils.PasCheckCachePath, "MovieMaker.PasCheck.exe.ini"), ini);
            File.WriteAllText(Path.Combine(PathUtils.PasCheckCachePath, "MovieMaker.PasCheck.exe.key"), key);
        }

        public void Log(LogType logType, string message)
        {
            this.Logged.Add(logType + " " + message);
        }

        public void Log(LogType logType, string message, Exception exception)
        {
            this.Logged.Add(logType + " " + message + " " + exception.Message);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this._SavedConfigHome);
            Directory.Delete(this._Root, true);
        }
    }
}
