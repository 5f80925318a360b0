// Test helpers: the player's actions through the stand-in host, from the first commit's Main.
using System;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using PacificStandard;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PacificStandard.Tests
{
    /// <summary>
    /// The helpers call Host and read Sim, so Play.Start must run first. Most helpers end by
    /// polling with RunUntil, which fails the test on timeout.
    /// </summary>
    static class Play
    {
        public static readonly Vector3 Entrance = new Vector3(235.1483f, 216.8433f, 106.2867f);
        public static readonly Vector3 Guard1 = new Vector3(238.9266f, 223.5900f, 105.3114f);
        public static readonly Vector3 Guard2 = new Vector3(243.4593f, 214.8712f, 105.2869f);
        public static readonly Vector3 FirstGate = new Vector3(256.5426f, 219.4616f, 105.3111f);
        public static readonly Vector3 SecondGate = new Vector3(261.5365f, 221.7982f, 105.308f);
        public static readonly Vector3 HackPanel = new Vector3(253.6136f, 228.2907f, 100.6832f);
        public static readonly Vector3 VaultGate = new Vector3(253.2228f, 221.2582f, 100.708f);
        public static readonly Vector3 Cart1 = new Vector3(263.1514f, 215.3877f, 100.708f);
        public static readonly Vector3 Cart2 = new Vector3(262.3633f, 214.0968f, 100.708f);
        public static readonly Vector3 SideExit = new Vector3(260.9478f, 207.6684f, 105.3078f);

        /// <summary>
        /// The exact log line that Sim's Sound writes for the money sound, so one entry marks one
        /// paid pile.
        /// </summary>
        const string Pile = "sound ROBBERY_MONEY_TOTAL (HUD_FRONTEND_CUSTOM_SOUNDSET)";

        public static string ShippedIni => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacificStandard.ini"));

        /// <summary>A new world and a game folder whose scripts/ holds the ini (none when null); Main loaded as the host loads it.</summary>
        public static void Start(bool mpheist3 = true, string ini = "")
        {
            // A fresh folder per start keeps one test's ini out of the next. ini holds the file's
            // text: "" writes the shipped ini, and null writes no file.
            string game = Path.Combine(Path.GetTempPath(), "pacific-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(game, "scripts"));
            if (ini != null)
            {
                File.WriteAllText(Path.Combine(game, "scripts", "PacificStandard.ini"), ini == "" ? ShippedIni : ini);
            }
            // The current directory and the ini are in place before NewWorld and Load, so the
            // script loads against this run's folder.
            Directory.SetCurrentDirectory(game);
            Host.NewWorld(mpheist3);
            Host.Load(typeof(Main).Assembly);
        }

        public static Entity[] All(string model) => Sim.Entities.Where(e => e.Model == new Model(model)).ToArray();

        /// <summary>
        /// Single fails the test unless exactly one prop has the model.
        /// </summary>
        public static Prop Gate(int model) => Sim.Entities.OfType<Prop>().Single(e => e.Model == model);

        public static bool Logged(string entry) => Sim.Log.Contains(entry);

        public static void RunUntil(Func<bool> done, double seconds = 30)
        {
            // done is checked before each frame, for at most seconds × 60 frames (1800 for the
            // default 30 s), and once more for the assertion. A condition that is already true
            // runs no frame.
            for (int i = 0; i < seconds * 60 && !done(); i++)
            {
                Host.RunFrame();
            }
            Assert.True(done(), "timed out");
        }

        public static void Begin()
        {
            Host.Goto(Entrance);
            Host.Press(51);
        }

        public static void TakeOutGuards()
        {
            Host.Goto(Guard1);
            Host.Kill();
            Host.Goto(Guard2);
            Host.Kill();
        }

        public static void OpenTellerGates()
        {
            Host.Goto(FirstGate);
            Host.Press(51);
            Host.Goto(SecondGate);
            Host.Press(51);
            Host.RunFrame();
        }

        /// <summary>Y of every hack bar this frame, and which one is current (DHCompHi).</summary>
        public static (float[] y, int current) Bars()
        {
            // Sprites are recorded as "dict/name at x, y", so the text after the last comma is y.
            // current is -1 when no bar is highlighted.
            var bars = Sim.Screen.Sprites.Where(s => s.StartsWith("hackingNG/DHComp")).ToArray();
            return (bars.Select(s => float.Parse(s.Split(',').Last())).ToArray(), Array.FindIndex(bars, s => s.StartsWith("hackingNG/DHCompHi")));
        }

        /// <summary>Waits for the current bar to be inside (or well outside) the window, releases 201 there and
        /// runs a frame to draw the outcome.</summary>
        public static void ReleaseWhen(bool inside)
        {
            RunUntil(() =>
            {
                var (bars, current) = Bars();
                float y = bars[current];
                // The outside test keeps a margin around the window (below 0.5 or above 0.65), so
                // a miss is clearly out of it.
                return inside ? y > 0.545f && y < 0.605f : y < 0.5f || y > 0.65f;
            });
            Host.Press(201);
            Host.RunFrame();
        }

        public static void StartHack()
        {
            Host.Goto(HackPanel);
            Host.Press(51);
            RunUntil(() => Sim.Screen.Sprites.Contains("hackingNG/DHMain at 0.5, 0.5"));
        }

        public static void Hack()
        {
            StartHack();
            // Releases inside the window as long as eight bars are drawn; the loop ends once the
            // count changes.
            while (Bars().y.Length == 8)
            {
                ReleaseWhen(true);
            }
        }

        public static void OpenVaultGate()
        {
            RunUntil(() => Sim.Subtitle == "Place the remaining thermal charge on the ~g~vault gate.");
            Host.Goto(VaultGate);
            Host.Press(51);
            Host.RunFrame();
        }

        public static void ToGrab()
        {
            Begin();
            TakeOutGuards();
            OpenTellerGates();
            Hack();
            OpenVaultGate();
        }

        /// <summary>Starts the grab at a trolley and waits for the tap prompt.</summary>
        public static void StartGrab(Vector3 at)
        {
            Host.Goto(at);
            Host.Press(51);
            RunUntil(() => Sim.Screen.Help != null && Sim.Screen.Help.StartsWith("Repeatedly tap"));
        }

        /// <summary>Taps once per grab until the exit scene; returns the take after each pile.</summary>
        public static int[] Grab()
        {
            var takes = new System.Collections.Generic.List<int>();
            Ped player = Game.Player.Character;
            while (player.AnimClip != "exit")
            {
                // The log is cleared for each tap so Logged(Pile) sees only this tap's payment.
                // The extra frame lets the take text be drawn, since Sim starts a new Screen every
                // frame.
                Sim.Log.Clear();
                Host.Press(201);
                RunUntil(() => Logged(Pile) || player.AnimClip == "exit");
                Host.RunFrame();
                if (Logged(Pile))
                {
                    takes.Add(Take);
                }
            }
            // After the exit clip, waits for the player's animation to clear.
            RunUntil(() => player.AnimClip == null);
            return takes.ToArray();
        }

        /// <summary>
        /// Sim writes a drawn text as the label, a space and the parts, so the second
        /// space-separated word holds the take. Single requires exactly one ESDOLLA line in this
        /// frame.
        /// </summary>
        public static int Take => int.Parse(Sim.Screen.Texts.Single(t => t.StartsWith("\"ESDOLLA")).Split(' ')[1]);

        /// <summary>Piles a trolley holds: one per release point (0.1, 0.2 ... 1.0) past its phase.</summary>
        public static int Piles(Prop trolley) => 10 - (int)(Sim.Scenes[trolley.AnimScene].Phase * 10);
    }
}
