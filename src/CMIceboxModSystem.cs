/*
 * Registers the icebox block entity class so blocks can use it.
 */
using Vintagestory.API.Common;

namespace CMIcebox
{
    public class CMIceboxModSystem : ModSystem
    {
        public override void Start(ICoreAPI api)
        {
            api.RegisterBlockEntityClass("CMIcebox", typeof(BlockEntityIcebox));
        }
    }
}
