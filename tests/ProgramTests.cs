using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace leomonitor.Tests
{
    // One class, so that xunit runs the two jobs' tests one after the other.
    public class ProgramTests
    {
        // Runs the built leomonitor as the scheduler does, in a folder beside a copy of the leo_main.exe stand-in.
        private static string Run(string folder)
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "leo_main.exe"), Path.Combine(folder, "leo_main.exe"), true);
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "leomonitor.dll"))
            { WorkingDirectory = folder, RedirectStandardOutput = true };
            using Process run = Process.Start(start);
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            Thread.Sleep(1000); // the stand-in's processes take their name just after it exits
            return output;
        }

        private static int[] LeoMainIds() => Process.GetProcessesByName("leo_main").Select(p => p.Id).Order().ToArray();

        private static void EndLeoMain()
        {
            foreach (int id in LeoMainIds()) { Process p = Process.GetProcessById(id); p.Kill(); p.WaitForExit(); }
        }

        [Fact]
        public void PruneDeletesOnlyFilesPastTheirDays()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            var files = new (string, int, bool)[] // file, days since written, deleted
            { ("logs/old.log", 2, true), ("logs/new.log", 0, false), ("mapping/old.map", 4, true), ("mapping/new.map", 2, false) };
            foreach (var (file, days, _) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), "");
                File.SetLastWriteTime(Path.Combine(folder, file), DateTime.Now.AddDays(-days));
            }

            string output = Run(folder);
            EndLeoMain();

            foreach (var (file, _, deleted) in files)
            {
                Assert.Equal(deleted, output.Contains(file));
                Assert.Equal(deleted, !File.Exists(Path.Combine(folder, file)));
            }
        }

        [Fact]
        public void WatchdogStartsLeoMainThenLeavesItRunning()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Assert.Empty(LeoMainIds());

            Assert.Contains("指定的路徑不存在", Run(folder));
            int[] started = LeoMainIds();
            string second = Run(folder);
            int[] after = LeoMainIds();
            EndLeoMain();

            Assert.Equal(5, started.Length);
            Assert.Contains("目前leo_main正常執行", second);
            Assert.Equal(started, after);
        }
    }
}
