/*
 * Sets up one temporary directory per instance, holding a copied st_devcon_x64.exe and an optional
 * hub.txt, and runs the built GalneNor.exe there under mono with SENSORHUB naming that hub file.
 * Tests write the hub through Hub to set up a state and read it back to check what the program
 * changed. HubWith derives variant hub texts from the example hub, which is read once when the
 * class is first used. Dispose removes the directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace GalneNor.Tests
{
    /// <summary>
    /// A temporary working directory with its own hub file, in which the built GalneNor.exe runs
    /// as a user runs it.
    /// </summary>
    public sealed class Tool : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string ExampleHub = File.ReadAllText(Path.Combine(Root, "stubs", "sensorhub.txt"));
        /// <summary>
        /// A new GUID per instance keeps two instances from sharing a directory or hub file.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "galnenor-" + Guid.NewGuid().ToString("N"));

        public Tool(string hub)
        {
            Directory.CreateDirectory(Dir);
            File.Copy(Path.Combine(Root, "out", "st_devcon_x64.exe"), Path.Combine(Dir, "st_devcon_x64.exe"));
            // With a null hub no hub.txt is written, so reading Hub throws FileNotFoundException
            // until a hub is set.
            if (hub != null) Hub = hub;
        }

        public Tool() : this(ExampleHub) { }

        public string HubFile { get { return Path.Combine(Dir, "hub.txt"); } }

        public string Hub
        {
            get { return File.ReadAllText(HubFile); }
            set { File.WriteAllText(HubFile, value); }
        }

        public string this[string file]
        {
            get { return File.ReadAllText(Path.Combine(Dir, file)); }
            set { File.WriteAllText(Path.Combine(Dir, file), value); }
        }

        public bool Has(string file) { return File.Exists(Path.Combine(Dir, file)); }

        /// <summary>Runs GalneNor.exe with these arguments; gives its exit code and what it printed.</summary>
        public (int Code, string Output) Run(params string[] args)
        {
            // Arguments are joined with single spaces and not quoted, so an argument that holds a
            // space reaches the program as several words.
            var start = new ProcessStartInfo("mono", Path.Combine(Root, "out", "GalneNor.exe") + " " + string.Join(" ", args))
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };
            // The program finds its hub through this variable. Because it names the instance's own
            // hub.txt, a test can change the hub before a run and inspect it afterwards.
            start.EnvironmentVariables["SENSORHUB"] = HubFile;
            start.EnvironmentVariables["PROCESSOR_ARCHITECTURE"] = "AMD64";
            using (Process process = Process.Start(start))
            {
                // Closing input first makes any read by the program see end of stream instead of
                // blocking. Reading all output before waiting keeps a full pipe from stalling the
                // child.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                // Waits up to 300000 ms, which is five minutes, then kills the process. ExitCode
                // is read in either case.
                if (!process.WaitForExit(300000)) process.Kill();
                return (process.ExitCode, output);
            }
        }

        public void Dispose()
        {
            // Only IOException is ignored, for example a file still held open. Any other error
            // from the delete reaches the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The example hub, changed: "key value" replaces the lines of that key, "-text" drops the
        /// lines that start with text, "+line" appends a line.
        /// </summary>
        public static string HubWith(params string[] changes)
        {
            // Changes apply in order, so a later change sees the result of earlier ones. For
            // example, HubWith("connection i2c") replaces every line that begins with connection
            // and a space by connection i2c, and a key that matches no line leaves the hub
            // unchanged.
            string hub = ExampleHub;
            foreach (string change in changes)
            {
                // A removal needs the newline after the line, so a matching last line with no
                // trailing newline stays. The removal text is escaped, but a key in the
                // replacement case is used as a regular expression exactly as written.
                if (change.StartsWith("-"))
                    hub = Regex.Replace(hub, "^" + Regex.Escape(change.Substring(1)) + ".*\n", "", RegexOptions.Multiline);
                else if (change.StartsWith("+"))
                    hub += change.Substring(1) + "\n";
                else
                    hub = Regex.Replace(hub, "^" + change.Split(' ')[0] + " .*$", change, RegexOptions.Multiline);
            }
            return hub;
        }

        private static string FindRoot()
        {
            // Walks up from the test assembly's folder until out/GalneNor.exe exists. If no
            // ancestor has it, GetDirectoryName eventually returns null and Path.Combine throws,
            // so every use of Tool fails.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", "GalneNor.exe"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
