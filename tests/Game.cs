using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SmallPusher.Tests
{
    /// <summary>
    /// Runs the built game as a player would: its own process, a fresh save folder, typed commands.
    /// </summary>
    public sealed class Game
    {
        public readonly string Save = Path.Combine(Path.GetTempPath(), "smallpusher-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public Game()
        {
            Directory.CreateDirectory(Save);
        }

        /// <summary>
        /// Writes a save file (PlayerPrefs.json or HB_JsonData.json) before the run.
        /// </summary>
        public Game With(string file, string json)
        {
            File.WriteAllText(Path.Combine(Save, file), json);
            return this;
        }

        public string Read(string file)
        {
            return File.ReadAllText(Path.Combine(Save, file));
        }

        /// <summary>
        /// Runs the game with these commands and returns what it printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SmallPusher.dll"));
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Save;
            start.Environment["SMALLPUSHER_SAVE"] = Save;
            foreach (KeyValuePair<string, string> kv in Settings)
            {
                start.Environment[kv.Key] = kv.Value;
            }
            using (Process p = Process.Start(start))
            {
                p.StandardInput.Write(string.Join("\n", commands) + "\n");
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                }
                Xunit.Assert.DoesNotContain("[exception]", output);
                return output;
            }
        }

        /// <summary>
        /// What the game printed for the given occurrence of a command in a run's output.
        /// </summary>
        public static string After(string output, string command, int occurrence = 1)
        {
            int at = -1;
            for (int i = 0; i < occurrence; i++)
            {
                at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
                if (at < 0)
                {
                    return "";
                }
            }
            int from = at + command.Length + 3;
            int end = output.IndexOf("\n> ", from - 1, StringComparison.Ordinal);
            return end < 0 ? output.Substring(from) : output.Substring(from, end + 1 - from);
        }
    }
}
