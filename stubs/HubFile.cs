// Stand-in support: reads the simulated hub file (shared/HOST.md) for the stand-ins of WMI and
// the Windows sensor platform. Path: $SENSORHUB, else sensorhub.txt in the working directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HostStubs
{
    internal static class HubFile
    {
        /// <summary>The hub file's lines split into words, comments dropped; null when no hub is attached.</summary>
        internal static List<string[]> Read()
        {
            string path = Environment.GetEnvironmentVariable("SENSORHUB");
            if (string.IsNullOrEmpty(path)) path = "sensorhub.txt";
            if (!File.Exists(path)) return null;
            return File.ReadAllLines(path)
                .Select(line => line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 0).ToList();
        }

        internal static string Value(List<string[]> hub, string key)
        {
            string[] line = hub.FirstOrDefault(words => words[0] == key && words.Length > 1);
            return line == null ? "" : string.Join(" ", line.Skip(1));
        }

        /// <summary>The sensor lines (hid index, model, friendly name) the OS lists: none outside sensor mode, none hidden.</summary>
        internal static List<string[]> ListedSensors()
        {
            List<string[]> hub = Read();
            if (hub == null || Value(hub, "mode") != "sensor") return new List<string[]>();
            return hub.Where(words => words[0] == "sensor" && words.Length > 3 &&
                    !hub.Any(h => h.Length > 2 && h[0] == "hidden" && h[1] == "hid" && h[2] == words[1]))
                .Select(words => new[] { words[1], words[2], string.Join(" ", words.Skip(3)), Value(hub, "manufacturer") }).ToList();
        }
    }
}
