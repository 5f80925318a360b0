// Stand-in for the game's script host, written for this project: not the real thing. The host-side
// calls that the console and the tests use: load scripts, run frames, act as the player. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;
using GTA.Math;

namespace StandIn
{
    public static class Host
    {
        static readonly List<Script> scripts = new List<Script>();

        public static IReadOnlyList<Script> Scripts => scripts;

        /// <summary>Drops the scripts and makes the world anew (mpheist3: whether that content is present).</summary>
        public static void NewWorld(bool mpheist3 = true)
        {
            scripts.Clear();
            Sim.NewWorld(mpheist3);
        }

        /// <summary>Makes one object of every non-abstract Script subclass in the assembly.</summary>
        public static void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
            {
                try
                {
                    scripts.Add((Script)Activator.CreateInstance(type));
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }

        /// <summary>Loads the scripts of every dll in the folder.</summary>
        public static void LoadScripts(string folder)
        {
            foreach (string dll in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                Load(Assembly.LoadFrom(dll));
            }
        }

        public static void Unload() => scripts.Clear();

        /// <summary>One frame: controls and world step, then every script's Tick.</summary>
        public static void RunFrame()
        {
            Sim.Step();
            foreach (Script script in scripts.ToList())
            {
                script.RaiseTick();
            }
        }

        public static void RunSeconds(double seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        public static void Goto(Vector3 position)
        {
            Sim.Player.Character.Position = position;
            RunFrame();
        }

        /// <summary>The control is down for one frame and up the next.</summary>
        public static void Press(int control)
        {
            Sim.Pending.Add(control);
            RunFrame();
            RunFrame();
        }

        /// <summary>The living ped nearest the player, not the player, dies; null when there is none.</summary>
        public static Ped Kill()
        {
            Ped player = Sim.Player.Character;
            Ped victim = Sim.Entities.OfType<Ped>().Where(p => p != player && p.IsAlive)
                .OrderBy(p => p.Position.DistanceTo(player.Position)).FirstOrDefault();
            if (victim != null)
            {
                victim.IsAlive = false;
                victim.Task.ClearAll();
            }
            RunFrame();
            return victim;
        }

        /// <summary>The player dies: the screen fades out 3 s later and in at 8 s, when the player is alive again.</summary>
        public static void Die()
        {
            Sim.Player.Character.IsAlive = false;
            Sim.DiedAt = Sim.GameTime;
            RunFrame();
        }

        public static void Lose()
        {
            Sim.Player.WantedLevel = 0;
            RunFrame();
        }

        public static void Input(InputMode mode)
        {
            Sim.InputMode = mode;
            RunFrame();
        }
    }
}
