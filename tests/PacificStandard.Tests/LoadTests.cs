/*
 * Checks the bank blip that loading the script creates: one short-range green blip of sprite 434
 * at the player's start point, with the wanted cap at 0. Unloading and loading Main again must
 * still leave exactly one blip. The ini decides whether it shows: ShowBlips=false gives none, and
 * no ini file at all gives one.
 */
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;

namespace PacificStandard.Tests
{
    public class LoadTests
    {
        static Blip[] BankBlips() => World.GetActiveBlips().Where(b => b.Name == "Pacific Standard Public Deposit Bank").ToArray();

        [Fact]
        public void LoadShowsOneBankBlipAndReloadKeepsOne()
        {
            Play.Start();

            Blip blip = Assert.Single(BankBlips());
            Assert.Equal((BlipSprite)434, blip.Sprite);
            Assert.Equal(BlipColor.Green, blip.Color);
            Assert.True(blip.IsShortRange);
            Assert.Equal(new Vector3(227.8271f, 213.3344f, 104.5534f), blip.Position);
            Assert.Equal(0, Sim.MaxWanted);
            Assert.True(Game.Player.Character.Position.DistanceTo(Play.Entrance) > 5f);

            Host.Unload();
            Host.Load(typeof(Main).Assembly);
            Assert.Single(BankBlips());
        }

        [Theory]
        [InlineData("[blips]\nShowBlips=false\n", 0)]
        [InlineData(null, 1)]
        public void IniDecidesTheBankBlip(string ini, int blips)
        {
            Play.Start(ini: ini);

            Assert.Equal(blips, BankBlips().Length);
        }
    }
}
