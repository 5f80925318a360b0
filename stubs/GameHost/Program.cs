// Stand-in for the game's script host, written for this project: not the real thing. A console that
// loads every Script subclass from scripts/*.dll of the working folder (the game folder), runs frames
// and takes typed actions, one a line. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;

static class Program
{
    static int Main(string[] args)
    {
        Host.NewWorld(!string.Join(" ", args).Contains("--without mpheist3"));
        Load();
        Print();
        string line;
        // Time stands still between input lines: frames and Ticks run only inside an action such
        // as wait, goto or press, while in the game they run every frame whether or not anyone
        // acts.
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            int money = Game.Player.Money;
            int wanted = Game.Player.WantedLevel;
            // Only bad action text is caught here; any other exception, including one thrown by a
            // script's Tick during a frame, leaves Main and ends the console, whereas the game's
            // script host logs the failure and stops only that script.
            try
            {
                if (!Act(words))
                {
                    return 0;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? actions: goto X Y Z, press C, wait S, kill, die, lose, input pad|keyboard, look, near R, reload, quit");
            }
            Print();
            if (Game.Player.Money != money)
            {
                Console.WriteLine("money $" + Game.Player.Money);
            }
            if (Game.Player.WantedLevel != wanted)
            {
                Console.WriteLine("wanted level " + Game.Player.WantedLevel);
            }
        }
        return 0;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Load()
    {
        Host.LoadScripts("scripts");
        Console.WriteLine("loaded: " + string.Join(", ", Host.Scripts.Select(s => s.GetType().FullName)));
    }

    /// <summary>Prints once each what appeared while the action ran, and empties the log.</summary>
    static void Print()
    {
        foreach (string entry in Sim.Log.Distinct())
        {
            Console.WriteLine(entry);
        }
        Sim.Log.Clear();
    }

    static bool Act(string[] words)
    {
        switch (words[0])
        {
            case "goto":
                Host.Goto(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                break;
            case "press":
                Host.Press(int.Parse(words[1]));
                break;
            case "wait":
                Host.RunSeconds(Number(words[1]));
                break;
            case "kill":
                Ped victim = Host.Kill();
                Console.WriteLine(victim == null ? "no one to kill" : "killed " + victim.Model + " at " + victim.Position);
                break;
            case "die":
                Host.Die();
                break;
            case "lose":
                Host.Lose();
                break;
            case "input":
                Host.Input(words[1] == "pad" ? InputMode.GamePad : InputMode.MouseAndKeyboard);
                break;
            case "look":
                Look();
                break;
            case "near":
                Near(Number(words[1]));
                break;
            // Reload makes new script objects but leaves the world as it is, and Assembly.LoadFrom
            // returns the assembly already loaded from a path, so a rebuilt dll is not picked up;
            // the game's host loads the files again.
            case "reload":
                Host.Unload();
                Load();
                break;
            case "quit":
                return false;
            default:
                throw new FormatException();
        }
        return true;
    }

    static void Look()
    {
        Screen screen = Sim.Screen;
        Console.WriteLine("screen:");
        if (!string.IsNullOrEmpty(Sim.Subtitle) && Sim.GameTime < Sim.SubtitleUntil)
        {
            Console.WriteLine("  subtitle: " + Sim.Subtitle);
        }
        if (screen.Help != null)
        {
            Console.WriteLine("  help: " + screen.Help);
        }
        screen.Texts.ForEach(t => Console.WriteLine("  text " + t));
        screen.Sprites.ForEach(s => Console.WriteLine("  sprite " + s));
        screen.Markers.ForEach(m => Console.WriteLine("  marker " + m));
        if (screen.Movie != null)
        {
            Console.WriteLine("  movie " + screen.Movie.Name + " (" + screen.Movie.LastMethod + "): " + string.Join(" | ", screen.Movie.Strings));
        }
        Player player = Game.Player;
        Console.WriteLine("player: at " + player.Character.Position + (player.IsDead ? ", dead" : ", alive") + ", wanted level " + player.WantedLevel
            + " (cap " + Sim.MaxWanted + "), money $" + player.Money + ", radar " + (Sim.Radar ? "on" : "off") + ", " + Sim.InputMode
            + (Game.IsScreenFadedOut ? ", screen faded out" : ""));
        Console.WriteLine("blips:");
        foreach (Blip blip in Sim.Blips)
        {
            Console.WriteLine(FormattableString.Invariant($"  sprite {(int)blip.Sprite}, colour {blip.Color}, scale {blip.Scale}")
                + (blip.IsShortRange ? ", short range" : "") + (blip.Name != null ? ", \"" + blip.Name + "\"" : "") + " at " + blip.Position);
        }
    }

    static void Near(float radius)
    {
        Ped player = Game.Player.Character;
        foreach (Entity e in Sim.Entities.Where(e => e.Position.DistanceTo(player.Position) <= radius))
        {
            var parts = new List<string> { e.GetType().Name.ToLowerInvariant() + " " + e.Model, "at " + e.Position, "rotation " + e.Rotation };
            if (e is Ped ped)
            {
                parts.Add(ped == player ? "the player" : ped.IsAlive ? "alive" : "dead");
                if (ped.RelationshipGroup != 0)
                {
                    parts.Add("group " + Sim.NameOf(ped.RelationshipGroup));
                }
                parts.AddRange(ped.Weapons.Ammo.Keys.Select(w => "weapon " + w));
                parts.AddRange(ped.Components.Select(c => "component " + c.Key + " = " + c.Value));
                if (ped.Doing != null)
                {
                    parts.Add("does " + ped.Doing);
                }
            }
            if (e.FreezePosition)
            {
                parts.Add("frozen");
            }
            if (!e.IsVisible)
            {
                parts.Add("hidden");
            }
            if (e.IsMapObject)
            {
                parts.Add(e.Locked ? "map object, locked" : "map object, unlocked");
            }
            if (e.AttachedTo != null)
            {
                parts.Add("attached to " + e.AttachedTo.Model);
            }
            if (e.AnimClip != null)
            {
                Sim.Scenes.TryGetValue(e.AnimScene, out Scene scene);
                parts.Add("plays " + e.AnimDict + " " + e.AnimClip + (scene == null ? "" : FormattableString.Invariant($" (scene phase {scene.Phase:0.###}, rate {scene.Rate:0.##})")));
            }
            parts.AddRange(e.Effects.Values.Select(fx => "effect " + fx));
            parts.AddRange(e.Settings.Select(s => s.Key + " " + s.Value));
            if (e.CurrentBlip != null)
            {
                Blip b = e.CurrentBlip;
                parts.Add(FormattableString.Invariant($"blip sprite {(int)b.Sprite} colour {b.Color} scale {b.Scale}"));
            }
            Console.WriteLine(string.Join(", ", parts));
        }
    }
}
