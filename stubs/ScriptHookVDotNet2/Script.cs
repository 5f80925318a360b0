// Stand-in for the game's script host API (v2), written for this project from Main.cs's calls: not
// the real thing. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using StandIn;

namespace GTA
{
    /// <summary>A script the host loads; its Tick is raised once a frame.</summary>
    public abstract class Script
    {
        public event EventHandler Tick;
#pragma warning disable 67 // the console has no keyboard, so nothing raises it
        public event KeyEventHandler KeyDown;
#pragma warning restore 67

        /// <summary>Runs world frames, without Ticks, until ms have passed (at least one frame).</summary>
        public static void Wait(int ms) => Sim.Wait(ms);

        public static void Yield() => Sim.Wait(0);

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>An INI file: [section] headers and key=value lines, looked up without regard to case.</summary>
    public sealed class ScriptSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static ScriptSettings Load(string path)
        {
            var settings = new ScriptSettings();
            if (!File.Exists(path))
            {
                return settings;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (eq > 0 && !line.StartsWith(";"))
                {
                    settings.values[section + "]" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultValue)
        {
            if (!values.TryGetValue(section + "]" + name, out string text))
            {
                return defaultValue;
            }
            try
            {
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return defaultValue;
            }
        }
    }
}
