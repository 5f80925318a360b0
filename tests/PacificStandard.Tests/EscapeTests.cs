/*
 * Checks how the robbery ends, driving the player through Play and Host and reading the outcome
 * from Sim. One test grabs both trolleys, escapes by the side exit and loses the police. It
 * expects a single payment, a result screen that later goes away, and the entrance prompt back.
 * The other test dies at each of four stages and expects a failure that pays nothing and leaves
 * nothing drawn, followed by a fresh robbery. Both clear Sim.Log just before the deciding action,
 * so AssertMissionCleared's alarm check sees only what that action logged.
 */
using System.Linq;
using GTA;
using StandIn;
using Xunit;

namespace PacificStandard.Tests
{
    public class EscapeTests
    {
        static readonly string[] MissionModels =
        {
            "s_m_m_security_01", "hei_v_ilev_bk_gate_pris", "hei_v_ilev_bk_gate2_pris", "a_m_y_business_02", "police3",
            "ch_prop_ch_cash_trolly_01c", "ch_prop_gold_trolly_01c", "hei_prop_heist_cash_pile", "ch_prop_gold_bar_01a",
            "hei_p_m_bag_var22_arm_s", "hei_prop_hst_laptop", "hei_prop_heist_card_hack_02",
        };

        static void AssertMissionCleared(bool alarm = true)
        {
            // Play.All returns every entity of a model, so this passes only when no entity of any
            // listed model is left in the world.
            Assert.Empty(MissionModels.SelectMany(Play.All));
            Assert.DoesNotContain(Sim.Entities.OfType<Ped>(), p => p.Doing == "PROP_HUMAN_STAND_IMPATIENT" || p.Doing == "cower");
            // The alarm counts as stopped only if Sim logged STOP_SOUND for a sound id it had
            // played. A death at the guards stage passes false, and there the entry must be
            // absent.
            Assert.Equal(alarm, Play.Logged("sound Burglar_Bell stopped"));
        }

        [Fact]
        public void LosingThePoliceAfterTheGrabPaysTheTakeOnce()
        {
            Play.Start();
            Play.ToGrab();
            Play.StartGrab(Play.Cart1);
            Play.Grab();
            Play.StartGrab(Play.Cart2);
            Play.Grab();
            // The leave prompt must come within 1 s (60 frames) of the second grab finishing.
            Play.RunUntil(() => Sim.Subtitle == "Leave the bank.", 1);
            int take = Play.Take;
            // After the grab, the wanted level and the cap are both 3; the cap must be back at 0
            // once the police are lost.
            Assert.Equal(3, Game.Player.WantedLevel);
            Assert.Equal(3, Sim.MaxWanted);

            // One frame at the side exit is enough to start the escape cutscene, mark the last
            // driven vehicle as wanted, and spawn three police3 cars and six cops holding pistols.
            Host.Goto(Play.SideExit);
            Host.RunFrame();

            Assert.True(Play.Logged("cutscene mph_pac_fin_mcs1 started"));
            Assert.Equal(true, Sim.LastVehicle.Settings["SET_VEHICLE_IS_WANTED"]);
            Assert.Equal(3, Play.All("police3").Length);
            Ped[] cops = Play.All("s_m_y_cop_01").Cast<Ped>().ToArray();
            Assert.Equal(6, cops.Length);
            Assert.All(cops, c => Assert.Contains(WeaponHash.Pistol, c.Weapons.Ammo.Keys));

            // Clearing the log here limits the later Logged checks to what losing the police
            // produces.
            Sim.Log.Clear();
            Host.Lose();
            Host.RunSeconds(1.6);

            AssertMissionCleared();
            // Sim.NewWorld placed the map prop of model 961976194 at heading 160. The door native
            // sets its Z to that heading plus the given offset, so 160 means it was last set with
            // offset 0.
            Assert.Equal(160f, Play.Gate(961976194).Rotation.Z);
            Assert.Equal(take, Game.Player.Money);
            Assert.Equal(0, Sim.MaxWanted);
            Assert.Equal(new[] { "~g~HEIST SUCCESS", "Money earned  $" + take }, Sim.Screen.Movie.Strings);
            // The result screen is still drawn 9.6 s after losing the police and is gone by 14.6
            // s. The money stays at one take throughout.
            Host.RunSeconds(8);
            Assert.NotNull(Sim.Screen.Movie);
            Host.RunSeconds(5);
            Assert.Null(Sim.Screen.Movie);
            Assert.Equal(take, Game.Player.Money);
            Host.Goto(Play.Entrance);
            Assert.Equal("Press ~INPUT_CONTEXT~ to begin the robbery.", Sim.Screen.Help);
        }

        [Theory]
        [InlineData("guards")]
        [InlineData("gate")]
        [InlineData("hack")]
        [InlineData("grab")]
        public void DyingFailsTheRobberyAndANewOneCanBegin(string stage)
        {
            Play.Start();
            Play.Begin();
            // Both vault stages first need the guards down and the teller gates open.
            bool vault = stage == "hack" || stage == "grab";
            if (stage == "gate")
            {
                Play.TakeOutGuards();
                Host.Goto(Play.FirstGate);
            }
            if (vault)
            {
                Play.TakeOutGuards();
                Play.OpenTellerGates();
            }
            if (stage == "hack")
            {
                Play.StartHack();
            }
            if (stage == "grab")
            {
                Play.Hack();
                Play.OpenVaultGate();
                Play.StartGrab(Play.Cart1);
                // Two taps on control 201 each wait for one pile. The take must reach exactly
                // twice the first pile, which shows that both piles pay the same.
                Host.Press(201);
                Play.RunUntil(() => Play.Take > 0, 2);
                int pile = Play.Take;
                Host.Press(201);
                Play.RunUntil(() => Play.Take == 2 * pile, 2);
            }
            // Money is set to 7 so that any payout or charge on failure would show.
            Game.Player.Money = 7;
            Sim.Log.Clear();

            // Host.Die must return with the player alive again; Sim revives the player 8 s of game
            // time after DiedAt.
            Host.Die();

            Assert.False(Game.Player.IsDead);
            Assert.True(Play.Logged("mission audio GENERIC_FAILED"));
            // The alarm stop is expected at every stage except the first, guards.
            AssertMissionCleared(stage != "guards");
            Assert.Equal(7, Game.Player.Money);
            Assert.Null(Sim.Screen.Help);
            Assert.Empty(Sim.Screen.Sprites);
            Assert.Null(Sim.Screen.Movie);
            Assert.True(Sim.Radar);
            Assert.Null(Game.Player.Character.AnimClip);
            Assert.Equal(160f, Play.Gate(961976194).Rotation.Z);

            // A fresh start must bring back both guards and the first objective. A second run to
            // the vault starts with a take of 0.
            Play.Begin();

            Assert.Equal(2, Play.All("s_m_m_security_01").Length);
            Assert.Equal("Take out the bank ~r~security guards.", Sim.Subtitle);
            if (vault)
            {
                Play.TakeOutGuards();
                Play.OpenTellerGates();
                Play.Hack();
                Play.OpenVaultGate();
                Assert.Equal(0, Play.Take);
            }
        }
    }
}
