using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Defines and the host keep static state and read the current directory once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArtChecker.Tests
{
    /// <summary>
    /// A small project folder in the stand-in's file form, and the host started on it as the
    /// README starts it.
    /// </summary>
    public sealed class Project : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "artchecker-" + Guid.NewGuid().ToString("N"));

        public int ExitCode;

        public Project() { Directory.CreateDirectory(Dir); }

        public string PathOf(string relative) { return Path.Combine(Dir, relative); }

        public Project Write(string relative, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(relative)));
            File.WriteAllText(PathOf(relative), text);
            return this;
        }

        /// <summary>An asset with a .meta holding its guid.</summary>
        public Project Asset(string relative, string guid, string text)
        {
            return Write(relative, text).Write(relative + ".meta", "fileFormatVersion: 2\nguid: " + guid + "\n");
        }

        public Project Material(string relative, string guid, string shader)
        {
            return Asset(relative, guid, "Material: " + Path.GetFileNameWithoutExtension(relative) + "\n  shader: " + shader + "\n");
        }

        /// <summary>
        /// Writes the scene and gives the host options that open it and leave it with an unsaved
        /// edit (显示法线, installed by a run here first, adds a component to Rock), then the rest.
        /// </summary>
        public string[] EditScene(string scene, params string[] then)
        {
            Write(scene, "GameObject: SceneRoot\n  GameObject: Rock\n");
            Run("-executeMenuItem", "Selrifen/ArtChecker/显示法线");
            return new[] { "-openScene", scene, "-select", "SceneRoot/Rock", "-executeMenuItem", "Selrifen/ArtChecker/显示法线" }.Concat(then).ToArray();
        }

        public string Read(string relative) { return File.ReadAllText(PathOf(relative)); }

        public bool Exists(string relative) { return File.Exists(PathOf(relative)); }

        /// <summary>Runs the host on this folder and gives what it printed.</summary>
        public string Run(params string[] args)
        {
            string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnityEditor.exe");
            string line = string.Join(" ", new[] { host, "-projectPath", Dir }.Concat(args).Select(a => "\"" + a.Replace("\"", "\\\"") + "\""));
            ProcessStartInfo start = new ProcessStartInfo("mono", line)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using (Process p = Process.Start(start))
            {
                string error = null;
                p.ErrorDataReceived += (s, e) => error += e.Data == null ? "" : e.Data + "\n";
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                ExitCode = p.ExitCode;
                return output + error;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }
    }
}
