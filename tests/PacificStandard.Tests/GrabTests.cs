/*
 * Checks the trolley grab once the vault gate is open. It covers the take after each pile, the
 * number of piles a trolley's scene phase allows, and the tap prompt for mouse and gamepad. It
 * also covers taps made before a pile lands and a context press away from the trolleys. Pile
 * counts are read with Play.Piles right after ToGrab, before any grab starts.
 */
using System.Linq;
using GTA;
using StandIn;
using Xunit;

namespace PacificStandard.Tests
{
    public class GrabTests
    {
        [Fact]
        public void GrabBothTrolleysPilesFollowTheirStartingPhase()
        {
            Play.Start();
            Play.ToGrab();
            // The loot type is read from the subtitle; with the shipped ini, the test expects
            // 55500 per cash pile and 90500 per gold pile.
            bool cash = Sim.Subtitle == "Grab the ~g~cash.";
            int pile = cash ? 55500 : 90500;
            // Trolleys are found by the exact X of their props, in Sim.Entities order.
            Prop[] carts = Sim.Entities.OfType<Prop>().Where(e => e.Position.X == 263.4479f || e.Position.X == 262.289f).ToArray();
            int[] piles = carts.Select(Play.Piles).ToArray();
            Assert.Equal(0, Play.Take);

            Host.Goto(Play.Cart1);
            Assert.Contains("timerbars/all_black_bg at 0.89, 0.97", Sim.Screen.Sprites);
            Assert.Equal("Press ~INPUT_CONTEXT~ to begin grabbing the " + (cash ? "~g~cash." : "~y~gold."), Sim.Screen.Help);
            Play.StartGrab(Play.Cart1);
            Assert.Null(carts[0].CurrentBlip);
            Assert.Equal("Repeatedly tap ~INPUT_CURSOR_ACCEPT~ to quickly grab the " + (cash ? "~g~cash." : "~y~gold."), Sim.Screen.Help);
            int[] takes = Play.Grab();

            // Each pile adds one pile's value to the take: with cash and 3 piles, the takes are
            // 55500, 111000, 166500.
            Assert.Equal(Enumerable.Range(1, piles[0]).Select(n => n * pile), takes);
            // Component slot 9 must end at drawable 1, as stored by SET_PED_COMPONENT_VARIATION in
            // Sim.
            Assert.Equal(1, Game.Player.Character.Components[9]);

            Host.Input(InputMode.GamePad);
            Play.StartGrab(Play.Cart2);
            Assert.StartsWith("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~", Sim.Screen.Help);
            Play.Grab();

            Assert.Equal((piles[0] + piles[1]) * pile, Play.Take);
            Play.RunUntil(() => Sim.Subtitle == "Leave the bank.", 1);
        }

        [Fact]
        public void EachReleasePaysOnePileAndQueuedTapsEachGrabOne()
        {
            // With CashStackValue=1000, the test expects every pile to pay 1000.
            Play.Start(false, "[settings]\nCashStackValue=1000\n");
            Play.ToGrab();
            Prop cart = Sim.Entities.OfType<Prop>().First(e => e.Position.X == 263.4479f);
            int piles = Play.Piles(cart);
            Play.StartGrab(Play.Cart1);

            // Two taps on different controls, 237 then 201, go in before any pile lands. Each must
            // grab one pile, paying 2000 within 3 s. The 2 s that follow must add no third pile
            // and start no exit clip.
            Host.Press(237);
            Host.Press(201);
            Play.RunUntil(() => Sim.Log.Count(l => l.StartsWith("sound ROBBERY_MONEY_TOTAL")) == 2, 3);
            Host.RunSeconds(2);

            Assert.Equal(2000, Play.Take);
            Assert.NotEqual("exit", Game.Player.Character.AnimClip);
            Play.Grab();
            Assert.Equal(piles * 1000, Play.Take);
        }

        [Fact]
        public void ContextAwayFromBothTrolleysDoesNothing()
        {
            Play.Start();
            Play.ToGrab();

            // Standing 1.3 m off Cart2 along X, the context press must start nothing: no clip
            // plays, and both non-bank blips remain (sprite 434 is the bank's, see LoadTests).
            Host.Goto(new GTA.Math.Vector3(Play.Cart2.X - 1.3f, Play.Cart2.Y, Play.Cart2.Z));
            Host.Press(51);
            Host.RunSeconds(1);

            Assert.Null(Game.Player.Character.AnimClip);
            Assert.Equal(2, Sim.Blips.Count(b => b.Sprite != (BlipSprite)434));
        }
    }
}
