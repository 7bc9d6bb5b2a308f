/*
 * Keeps stored food fresher by using ice items from the container's own inventory as fuel. On each
 * server tick, the calendar hours since the last check are drained from an ice-hour budget. When
 * the budget runs out, coolant items are taken from the slots one at a time and their hours are
 * added. While the budget is positive, the wrapped container reports a fixed low perish rate. The
 * budget and the last check time are saved with the block.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.GameContent;

namespace CMIcebox
{
    public class BlockEntityIcebox : BlockEntityGenericTypedContainer
    {
        private const double SnowHours = 48.0;
        private const double GlacierIceHours = 120.0;
        private const double PackedGlacierIceHours = 216.0;
        private const float ColdPerishRate = 0.05f;

        private double iceHoursRemaining;
        /// <summary>
        /// -1 means the timer was never started; Initialize and FromTreeAttributes both depend on
        /// this value.
        /// </summary>
        private double lastCheckTotalHours = -1.0;

        public bool HasActiveCooling => iceHoursRemaining > 0;

        public override void Initialize(ICoreAPI api)
        {
            // This is set before base.Initialize so that the base class sets up this container,
            // along with its perish-rate override.
            container = new IceboxContainer(this, () => Inventory, "inventory");
            base.Initialize(api);

            // Starting the clock at the current time keeps the first tick from counting every hour
            // since the world began.
            if (api.Side == EnumAppSide.Server && lastCheckTotalHours < 0)
            {
                lastCheckTotalHours = api.World.Calendar.TotalHours;
            }
        }

        protected override void OnTick(float dt)
        {
            base.OnTick(dt);
            if (Api == null || Api.Side != EnumAppSide.Server) return;

            double now = Api.World.Calendar.TotalHours;
            double elapsed = now - lastCheckTotalHours;
            lastCheckTotalHours = now;
            if (elapsed <= 0) return;

            bool wasActive = HasActiveCooling;

            if (iceHoursRemaining > 0) iceHoursRemaining -= elapsed;

            // A long gap can use several items. With 2 hours left and 50 elapsed, the budget falls
            // to -48. One snow block brings it to 0, and since zero counts as empty a second one
            // is taken, ending at 48.
            while (iceHoursRemaining <= 0)
            {
                double refill = ConsumeOneCoolant();
                if (refill <= 0) break;
                iceHoursRemaining += refill;
            }

            // Without coolant, the shortfall is dropped rather than carried into later refills.
            if (iceHoursRemaining < 0) iceHoursRemaining = 0;

            // A client redraw is requested only when cooling switched on or off.
            MarkDirty(wasActive != HasActiveCooling);
        }

        private double ConsumeOneCoolant()
        {
            if (Inventory == null) return 0;

            // Slots are scanned in index order, and one item is taken from the first slot that
            // holds coolant.
            for (int i = 0; i < Inventory.Count; i++)
            {
                var slot = Inventory[i];
                var stack = slot?.Itemstack;
                if (stack == null) continue;

                double hours = CoolantHours(stack);
                if (hours <= 0) continue;

                slot.TakeOut(1);
                slot.MarkDirty();
                return hours;
            }

            return 0;
        }

        private static double CoolantHours(ItemStack stack)
        {
            var code = stack.Collectible?.Code;
            if (code == null) return 0;

            // Only the code path is compared, so the domain of the code is ignored.
            switch (code.Path)
            {
                case "snowblock":
                    return SnowHours;
                case "glacierice":
                    return GlacierIceHours;
                case "packedglacierice":
                    return PackedGlacierIceHours;
                default:
                    return 0;
            }
        }

        public override void ToTreeAttributes(ITreeAttribute tree)
        {
            base.ToTreeAttributes(tree);
            tree.SetDouble("iceHoursRemaining", iceHoursRemaining);
            tree.SetDouble("lastCheckTotalHours", lastCheckTotalHours);
        }

        public override void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldAccessForResolve)
        {
            base.FromTreeAttributes(tree, worldAccessForResolve);
            iceHoursRemaining = tree.GetDouble("iceHoursRemaining", 0);
            // The -1 default keeps the not-started marker for saves that lack this value.
            lastCheckTotalHours = tree.GetDouble("lastCheckTotalHours", -1);
        }

        public override void GetBlockInfo(IPlayer forPlayer, StringBuilder sb)
        {
            base.GetBlockInfo(forPlayer, sb);
            if (iceHoursRemaining > 0)
            {
                // For example, 60 hours shows as 2.5 days.
                double days = iceHoursRemaining / 24.0;
                sb.AppendLine(string.Format("Cooling: {0:0.0} days of ice remaining", days));
            }
            else
            {
                sb.AppendLine("Cooling: inactive (add ice)");
            }
        }

        private class IceboxContainer : InWorldContainer
        {
            private readonly BlockEntityIcebox be;

            public IceboxContainer(BlockEntityIcebox be, InventorySupplierDelegate inv, string treeKey) : base(inv, treeKey)
            {
                this.be = be;
            }

            public override float GetPerishRate()
            {
                // While ice remains, this fixed rate replaces the base rate instead of scaling it.
                if (be.HasActiveCooling) return ColdPerishRate;
                return base.GetPerishRate();
            }
        }
    }
}
