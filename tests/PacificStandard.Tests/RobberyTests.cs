/*
 * Tests the robbery's opening stage with xUnit: each test starts the scenario through Play, moves
 * the player with Host, presses a control or kills a target, and then checks the world, screen and
 * log exposed by Sim. The theory checks which peds, gates, guards and trolleys exist once the
 * robbery begins. The other two tests check that a press too far from the entrance does nothing,
 * and that killing the two guards in turn advances the stage. Sim.Log is cleared before a step
 * whose log lines must come from that step alone.
 */
using System.Linq;
using GTA;
using StandIn;
using Xunit;

namespace PacificStandard.Tests
{
    public class RobberyTests
    {
        /// <summary>
        /// Log line written when a stage advances; Play.Logged checks for it after the start press
        /// and after the second guard dies.
        /// </summary>
        const string Checkpoint = "sound CHECKPOINT_PERFECT (HUD_MINI_GAME_SOUNDSET)";

        /// <summary>
        /// Each row pairs a control number with the trolley flag, and both rows expect the same
        /// robbery start, so either control begins it.
        /// </summary>
        [Theory]
        [InlineData(51, true)]
        [InlineData(75, false)]
        public void ContextAtTheEntranceBeginsTheRobbery(int control, bool mpheist3)
        {
            Play.Start(mpheist3);
            Host.Goto(Play.Entrance);
            Assert.Equal("Press ~INPUT_CONTEXT~ to begin the robbery.", Sim.Screen.Help);

            Host.Press(control);

            Assert.True(Play.Logged(Checkpoint));
            Assert.Equal("Take out the bank ~r~security guards.", Sim.Subtitle);
            // Once the robbery begins, these models and the entity with this hash must be absent.
            // Gates with the same base names come back below as frozen hei_ props.
            Assert.Empty(Play.All("a_f_y_business_01").Concat(Play.All("a_m_m_business_01")));
            Assert.DoesNotContain(Sim.Entities, e => e.Model == 589738836);
            Assert.Empty(Play.All("v_ilev_bk_gate").Concat(Play.All("v_ilev_bk_gate2")));
            Ped[] tellers = Play.All("a_m_y_business_02").Cast<Ped>().ToArray();
            Assert.Equal(4, tellers.Length);
            Assert.All(tellers, t => Assert.Equal("WORLD_HUMAN_CLIPBOARD", t.Doing));
            // The eight impatient standers are counted over every ped, not only one model.
            Assert.Equal(8, Sim.Entities.OfType<Ped>().Count(p => p.Doing == "PROP_HUMAN_STAND_IMPATIENT"));
            Entity gate = Assert.Single(Play.All("hei_v_ilev_bk_gate_pris"));
            Entity gate2 = Assert.Single(Play.All("hei_v_ilev_bk_gate2_pris"));
            Assert.True(gate.FreezePosition && gate2.FreezePosition);
            // These closed yaws are the baseline; VaultTests expects -20 to stay after a press too
            // far from the gate.
            Assert.Equal(-20f, gate.Rotation.Z);
            Assert.Equal(-110f, gate2.Rotation.Z);
            Ped[] guards = Play.All("s_m_m_security_01").Cast<Ped>().ToArray();
            Assert.Equal(2, guards.Length);
            Assert.All(guards, g =>
            {
                Assert.Equal((BlipSprite)270, g.CurrentBlip.Sprite);
                Assert.Equal(BlipColor.Red, g.CurrentBlip.Color);
                Assert.Equal(0.7f, g.CurrentBlip.Scale);
                Assert.Equal(Game.GenerateHash("PACSTAND_GUARD"), g.RelationshipGroup);
                Assert.Equal("WORLD_HUMAN_GUARD_STAND", g.Doing);
                Assert.Contains(WeaponHash.Pistol, g.Weapons.Ammo.Keys);
            });
            // The flag chooses which trolley models may appear. With mpheist3 either cash or gold
            // may be used, but the single Distinct model means both carts share one.
            string[] trolleys = mpheist3
                ? new[] { "ch_prop_ch_cash_trolly_01c", "ch_prop_gold_trolly_01c" }
                : new[] { "hei_prop_hei_cash_trolly_01" };
            Entity[] carts = Sim.Entities.Where(e => trolleys.Any(t => e.Model == new Model(t))).ToArray();
            Assert.Equal(2, carts.Length);
            Assert.Single(carts.Select(c => c.Model).Distinct());
            Assert.All(carts, c => Assert.True(c.FreezePosition));
            // Sequence equality is element-wise, so the carts must appear in Sim.Entities in this
            // X order. VaultTests later finds the carts by these same X values.
            Assert.Equal(new[] { 263.4479f, 262.289f }, carts.Select(c => c.Position.X));
        }

        [Fact]
        public void ContextAwayFromTheEntranceDoesNothing()
        {
            Play.Start();
            // Offsetting X by 5.1 puts the player outside the prompt's range, so there is no help
            // text and no guards spawn.
            Host.Goto(new GTA.Math.Vector3(Play.Entrance.X - 5.1f, Play.Entrance.Y, Play.Entrance.Z));

            Host.Press(51);

            Assert.Null(Sim.Screen.Help);
            Assert.Empty(Play.All("s_m_m_security_01"));
        }

        [Fact]
        public void KillingBothGuardsRaisesTheAlarmAndMarksTheFirstGate()
        {
            Play.Start();
            Play.Begin();
            Ped[] guards = Play.All("s_m_m_security_01").Cast<Ped>().ToArray();

            Host.Goto(Play.Guard1);
            Host.Kill();

            // The first kill clears only that guard's blip, sets max wanted to 3 and leaves twelve
            // peds cowering.
            Assert.Null(guards[0].CurrentBlip);
            Assert.NotNull(guards[1].CurrentBlip);
            Assert.Equal(3, Sim.MaxWanted);
            Assert.Equal(12, Sim.Entities.OfType<Ped>().Count(p => p.Doing == "cower"));

            // Clearing the log here makes the checkpoint assertion reflect the second kill, not
            // the earlier start press.
            Sim.Log.Clear();
            Host.Goto(Play.Guard2);
            Host.Kill();

            Assert.True(Play.Logged(Checkpoint));
            Assert.True(Play.Logged("cutscene mph_pac_fin_mcs2 started") && Play.Logged("cutscene mph_pac_fin_mcs2 stopped"));
            Assert.True(Play.Logged("sound Burglar_Bell (Generic_Alarms)"));
            Blip gateBlip = Play.All("hei_v_ilev_bk_gate_pris")[0].CurrentBlip;
            Assert.Equal(BlipColor.Green, gateBlip.Color);
            // The new objective text is asserted only after one more frame, while the gate's green
            // blip is already set before it.
            Host.RunFrame();
            Assert.Equal("Place a thermal charge on the ~g~teller's gate.", Sim.Subtitle);
        }
    }
}
