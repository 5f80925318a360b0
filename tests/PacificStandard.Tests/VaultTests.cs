/*
 * Tests the middle of the robbery: thermal charges on both teller gates, the hacking minigame that
 * opens the vault, and the last charge on the vault gate. Each test reaches its stage by calling
 * Play.Start, Begin, TakeOutGuards, OpenTellerGates and StartHack in that order, because each
 * stage builds on the one before. Minigame progress is read through Play.Bars(): current is the
 * bar index and y holds the bar positions. Hits and misses are counted through the Good and Bad
 * sound lines in Sim.Log.
 */
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;

namespace PacificStandard.Tests
{
    public class VaultTests
    {
        /// <summary>
        /// Logged once per minigame hit, so counting it in Sim.Log gives the number of locked bars.
        /// </summary>
        const string Good = "sound Pin_Good (DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS)";
        const string Bad = "sound Pin_Bad (DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS)";

        [Fact]
        public void ThermalChargesOpenBothTellerGates()
        {
            Play.Start();
            Play.Begin();
            Play.TakeOutGuards();
            Entity gate = Play.All("hei_v_ilev_bk_gate_pris")[0];
            Entity gate2 = Play.All("hei_v_ilev_bk_gate2_pris")[0];
            Host.Goto(Play.FirstGate);
            Assert.Equal("Press ~INPUT_CONTEXT~ to place the thermal charge.", Sim.Screen.Help);
            // Clearing the log makes the thermite effect check see only output from this press.
            Sim.Log.Clear();

            Host.Press(51);

            Assert.True(Play.Logged("effect scr_heist_ornate_thermal_burn_patch on hei_prop_heist_thermite_flash"));
            // The charge turns the first gate from -20 to 85, removes the thermite and bag props,
            // and leaves no effect on any entity. It also moves the green blip to the second gate.
            Assert.Equal(85f, gate.Rotation.Z);
            Assert.Empty(Play.All("hei_prop_heist_thermite_flash").Concat(Play.All("hei_p_m_bag_var22_arm_s")));
            Assert.All(Sim.Entities, e => Assert.Empty(e.Effects));
            Assert.Null(gate.CurrentBlip);
            Assert.Equal(BlipColor.Green, gate2.CurrentBlip.Color);

            Host.Goto(Play.SecondGate);
            Host.Press(51);
            // As in RobberyTests, the new subtitle is read only after one more frame.
            Host.RunFrame();

            Assert.Equal(-1f, gate2.Rotation.Z);
            Assert.Equal("Hack the ~b~control panel ~w~for the bank vault.", Sim.Subtitle);
            Assert.StartsWith("VerticalCylinder at 253.6136, 228.2907, 100.6832", Assert.Single(Sim.Screen.Markers));
        }

        [Fact]
        public void ContextAwayFromTheGateDoesNothing()
        {
            Play.Start();
            Play.Begin();
            Play.TakeOutGuards();
            Entity gate = Play.All("hei_v_ilev_bk_gate_pris")[0];

            // Moving 1.5 off the gate on X is enough for the press to be ignored, so the gate
            // keeps its -20 yaw and its blip.
            Host.Goto(new Vector3(Play.FirstGate.X - 1.5f, Play.FirstGate.Y, Play.FirstGate.Z));
            Host.Press(51);

            Assert.Equal(-20f, gate.Rotation.Z);
            Assert.NotNull(gate.CurrentBlip);
        }

        [Fact]
        public void HackOpensTheVaultAndTheLastChargeTheVaultGate()
        {
            Play.Start();
            Play.Begin();
            Play.TakeOutGuards();
            Play.OpenTellerGates();
            // Play.Gate finds each prop by the hash value given here.
            Prop vaultDoor = Play.Gate(961976194);
            Prop vaultGate = Play.Gate(1655182495);

            Play.StartHack();
            Assert.Equal("hack_enter", Game.Player.Character.AnimClip);
            Assert.Single(Play.All("hei_prop_hst_laptop"));
            Assert.Single(Play.All("hei_prop_heist_card_hack_02"));
            Assert.Equal(0, Play.Bars().current);
            Sim.Log.Clear();
            // Each pass releases on a hit. The loop ends once the y array no longer has length 8,
            // and the eight Good sounds then mean eight hits with no miss.
            while (Play.Bars().y.Length == 8)
            {
                Play.ReleaseWhen(true);
            }

            Assert.True(Play.Logged("sound Hack_Success (DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS)"));
            Assert.Equal(8, Sim.Log.Count(l => l == Good));
            // The door turns over several frames; RunUntil advances until its yaw equals 9.3
            // exactly. At that point the vault gate has a green blip but is still frozen.
            Play.RunUntil(() => vaultDoor.Rotation.Z == 9.3f);
            Assert.Equal(BlipColor.Green, vaultGate.CurrentBlip.Color);
            Assert.True(vaultGate.FreezePosition);

            Play.OpenVaultGate();

            Assert.Null(vaultGate.CurrentBlip);
            Assert.False(vaultGate.FreezePosition);
            // The carts are found by their X positions, not by model, because either trolley set
            // may be in use; both must now carry a blip.
            Entity[] carts = Sim.Entities.Where(e => e.CurrentBlip != null && (e.Position.X == 263.4479f || e.Position.X == 262.289f)).ToArray();
            Assert.Equal(2, carts.Length);
            // Whether cash or gold was chosen decides the subtitle, sprite and colour together.
            // The test accepts either, but they must agree.
            bool cash = Sim.Subtitle == "Grab the ~g~cash.";
            Assert.True(cash || Sim.Subtitle == "Grab the ~y~gold.");
            Assert.All(carts, c => Assert.Equal(cash ? (BlipSprite)108 : (BlipSprite)618, c.CurrentBlip.Sprite));
            Assert.All(carts, c => Assert.Equal(cash ? BlipColor.Green : (BlipColor)66, c.CurrentBlip.Color));
        }

        [Fact]
        public void MinigameHitLocksAndMissGoesBackOneBar()
        {
            Play.Start();
            Play.Begin();
            Play.TakeOutGuards();
            Play.OpenTellerGates();
            Play.StartHack();

            // A miss on the first bar leaves current at 0, so there is no lower bar to fall back
            // to.
            Play.ReleaseWhen(false);
            Assert.True(Play.Logged(Bad));
            Assert.Equal(0, Play.Bars().current);

            Play.ReleaseWhen(true);
            Assert.Equal(1, Play.Bars().current);
            // A locked bar keeps y at 0.574.
            Assert.Equal(0.574f, Play.Bars().y[0]);
            Play.ReleaseWhen(true);
            Assert.Equal(2, Play.Bars().current);
            Assert.Equal(new[] { 0.574f, 0.574f }, Play.Bars().y.Take(2));

            Sim.Log.Clear();
            // A miss at bar 2 drops current to 1: bar 0 stays locked at 0.574, and bar 1 is free
            // again.
            Play.ReleaseWhen(false);

            Assert.True(Play.Logged(Bad));
            Assert.Equal(1, Play.Bars().current);
            Assert.Equal(0.574f, Play.Bars().y[0]);
            // The freed bar moves once more, so RunUntil waits for y[1] to leave 0.574.
            Play.RunUntil(() => Play.Bars().y[1] != 0.574f, 1);
        }
    }
}
