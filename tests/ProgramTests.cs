using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace leomonitor.Tests
{
    // Both jobs in one class, so that xunit runs them one after the other.
    public class ProgramTests
    {
        // A scratch folder as the scheduler's, holding a copy of the leo_main.exe stand-in.
        private static string NewFolder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "leo_main.exe"), Path.Combine(folder, "leo_main.exe"));
            return folder;
        }

        // Runs the built leomonitor as its users do and returns what it printed.
        private static string Run(string folder)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "leomonitor.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true
            };
            using (Process run = Process.Start(start))
            {
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                Thread.Sleep(1000); // the stand-in's processes take their name just after it exits
                return output;
            }
        }

        private static int[] LeoMainIds()
        {
            return Process.GetProcessesByName("leo_main").Select(p => p.Id).OrderBy(id => id).ToArray();
        }

        private static void End(int[] ids)
        {
            foreach (int id in ids)
            {
                Process p = Process.GetProcessById(id);
                p.Kill();
                p.WaitForExit();
            }
        }

        [Fact]
        public void PruneDeletesOnlyFilesPastTheirDays()
        {
            string folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "logs"));
            Directory.CreateDirectory(Path.Combine(folder, "mapping"));
            string[] old = { Path.Combine("logs", "old.log"), Path.Combine("mapping", "old.map") };
            string[] kept = { Path.Combine("logs", "new.log"), Path.Combine("mapping", "new.map") };
            foreach (string f in old.Concat(kept)) File.WriteAllText(Path.Combine(folder, f), "");
            File.SetLastWriteTime(Path.Combine(folder, old[0]), DateTime.Now.AddDays(-2));
            File.SetLastWriteTime(Path.Combine(folder, old[1]), DateTime.Now.AddDays(-4));
            File.SetLastWriteTime(Path.Combine(folder, kept[1]), DateTime.Now.AddDays(-2));

            string output = Run(folder);
            End(LeoMainIds());

            Assert.All(old, f => { Assert.False(File.Exists(Path.Combine(folder, f))); Assert.Contains(f, output); });
            Assert.All(kept, f => { Assert.True(File.Exists(Path.Combine(folder, f))); Assert.DoesNotContain(f, output); });
        }

        [Fact]
        public void WatchdogStartsLeoMainOnceAndThenLeavesItRunning()
        {
            string folder = NewFolder();

            Assert.Empty(LeoMainIds());
            Assert.Contains("指定的路徑不存在", Run(folder));
            int[] started = LeoMainIds();
            string second = Run(folder);
            int[] after = LeoMainIds();
            End(started);

            Assert.Equal(5, started.Length);
            Assert.Contains("目前leo_main正常執行", second);
            Assert.Equal(started, after);
        }
    }
}
