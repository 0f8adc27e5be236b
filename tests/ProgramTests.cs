/*
 * Each test runs the built program as a separate dotnet process inside a temporary folder layout,
 * then checks what it printed. Run lays out the folders, writes the properties file and, if asked,
 * a log file named for today. It waits for the timers, sends a newline on standard input, reads
 * all output and deletes the folder. The checks rely on the stubs printing each outgoing message
 * to standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MQAPI;
using Xunit;

namespace VellaDor.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Today's long date string is both the log file name the program should read and the date
        /// expected in messages built when no log exists.
        /// </summary>
        static readonly string Today = DateTime.Now.Date.ToLongDateString();

        // Lays out a client root with the built program two folders below it, starts it, lets the timers run, then sends Enter.
        static string Run(string log, string conf = "Service.HeartBeat=200\nService.MaxNumberTime=300\nService.NodeName=TestNode\n")
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string bin = Directory.CreateDirectory(Path.Combine(root, "bin", "Debug")).FullName;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(root, "conf"));
            File.WriteAllText(Path.Combine(root, "conf", "dc-client.properties"), conf);
            if (log != null)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "MQAPILog", "VOA")).FullName, Today + ".txt"), log);
            var start = new ProcessStartInfo("dotnet", "VellaDor1.dll") { WorkingDirectory = bin, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process program = Process.Start(start))
            {
                Thread.Sleep(1500);
                program.StandardInput.WriteLine();
                // ReadToEnd returns only once the program closes its output, so this also waits
                // for it to act on the newline.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // The folder is deleted before the asserts, so a failed assertion does not leave
                // it behind.
                Directory.Delete(root, true);
                Assert.StartsWith("Path=" + root + ",", output);
                Assert.Equal(0, program.ExitCode);
                return output;
            }
        }

        [Fact]
        public void HeartBeatSendsVersionAndNodeName()
        {
            Assert.Contains("Version ZHENGWUBAN: " + MQAPIOB.version + "|TestNode", Run(null));
        }

        [Fact]
        public void MaxNumberSendsLastLineOfTodaysLog()
        {
            // Of the two lines, the test expects the last one, 7|x|b, reported and sent unchanged.
            string output = Run("1|x|a\n7|x|b\n");
            Assert.Contains("MaxNumber=7|x|b,", output);
            Assert.Contains("MQAPIDateNumber: 7|x|b", output);
        }

        [Fact]
        public void NoLogForTodayStartsAtZeroAndSendsOne()
        {
            // With no log file, the test expects 0 as the start value and 1 as the sent value.
            string output = Run(null);
            Assert.Contains("MaxNumber=0|" + Today + "|First,", output);
            Assert.Contains("MQAPIDateNumber: 1|" + Today + "|First", output);
        }

        [Fact]
        public void MissingIntervalsKeepTheProgramRunning()
        {
            // Only NodeName is given, yet Run still requires exit code 0.
            Assert.Contains("SystemNode=TestNode", Run(null, "Service.NodeName=TestNode\n"));
        }
    }
}
