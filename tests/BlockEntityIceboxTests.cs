using Vintagestory.API.Common;
using Xunit;

namespace CMIcebox.Tests
{
    // Through the example's Game, which joins the mod as the game does.
    public class BlockEntityIceboxTests
    {
        // A world far along, so that an icebox charged the hours from before it was placed shows it.
        private readonly Game game = new Game { Server = { TotalHours = 10000 } };

        [Fact]
        public void BlockJsonNamesTheRegisteredClass()
        {
            Assert.IsType<BlockEntityIcebox>(game.Create());
        }

        [Fact]
        public void BurnsTheFirstCoolantOneItemAtATimeDownToZero()
        {
            game.Place("dirt", "glacierice", "snowblock");
            var slot = game.Icebox.Inventory[1];
            slot.Itemstack = slot.Itemstack with { StackSize = 2 };
            var snow = game.Icebox.Inventory[2].Itemstack;
            Assert.EndsWith("Slot 0: 1 dirt\nSlot 1: 1 glacierice\nSlot 2: 1 snowblock\n", game.Advance(1));

            // 120 - 300 + 120 + 48 leaves 12 hours owed, which are not carried over.
            Assert.EndsWith("Cooling: inactive (add ice)\nSlot 0: 1 dirt\n", game.Advance(300));
            game.Icebox.Inventory[3].Itemstack = snow;
            Assert.Contains("Cooling: 2.0 days", game.Advance(1));
        }

        [Fact]
        public void SlowsPerishingWhileItHasIce()
        {
            game.Place("packedglacierice");
            Assert.StartsWith("Perish rate: 0.05x\nCooling: 9.0 days of ice remaining", game.Advance(1));
            Assert.StartsWith("Perish rate: 1.00x\nCooling: inactive (add ice)", game.Advance(216));
        }

        [Fact]
        public void ChargesTheHoursThatPassedWhileUnloaded()
        {
            game.Place("snowblock", "glacierice");
            game.Advance(1);
            game.Reload(100);
            // 48 - 100 + 120, the glacier ice used
            Assert.EndsWith("Cooling: 2.8 days of ice remaining\n", game.Advance(0));
        }

        [Fact]
        public void UsesNoIceOnTheClient()
        {
            game.Server.Side = EnumAppSide.Client;
            game.Place("snowblock");
            Assert.EndsWith("Slot 0: 1 snowblock\n", game.Advance(1));
        }
    }
}
