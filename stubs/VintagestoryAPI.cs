// A plain stand-in for the game, which can't be had here: the parts of its API that the mod calls,
// and a server that does the game's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

namespace Vintagestory.API.Common
{
    public enum EnumAppSide
    {
        Server,
        Client
    }

    public interface IGameCalendar
    {
        double TotalHours { get; }
    }

    public interface IWorldAccessor
    {
        IGameCalendar Calendar { get; }
    }

    public interface IPlayer
    {
    }

    public interface ICoreAPI
    {
        EnumAppSide Side { get; }
        IWorldAccessor World { get; }
        void RegisterBlockEntityClass(string className, Type blockEntity);
        void RegisterGameTickListener(Action<float> onGameTick);
    }

    public abstract class ModSystem
    {
        public abstract void Start(ICoreAPI api);
    }

    public record AssetLocation(string Path);

    public record CollectibleObject(AssetLocation Code);

    public record ItemStack(CollectibleObject Collectible, int StackSize = 1);

    public class ItemSlot
    {
        public ItemStack Itemstack;

        /// <summary>
        /// Returns nothing in this stub, while the game's TakeOut returns the stack that was taken
        /// out.
        /// </summary>
        public void TakeOut(int quantity)
        {
            Itemstack = Itemstack.StackSize > quantity ? Itemstack with { StackSize = Itemstack.StackSize - quantity } : null;
        }

        /// <summary>
        /// Does nothing here, unlike the game, where it flags the slot's inventory as changed so
        /// that it gets synced.
        /// </summary>
        public void MarkDirty()
        {
        }
    }

    public class InventoryBase : List<ItemSlot>
    {
    }

    public abstract class BlockEntity
    {
        public ICoreAPI Api;

        public virtual void Initialize(ICoreAPI api)
        {
            Api = api;
        }

        /// <summary>
        /// Does nothing here, whereas in the game it marks the block entity as changed so that it
        /// is saved and sent to clients.
        /// </summary>
        public void MarkDirty(bool redrawOnClient)
        {
        }

        public abstract void ToTreeAttributes(ITreeAttribute tree);
        public abstract void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldAccessForResolve);
        public abstract void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc);
    }

    public class GameServer : ICoreAPI, IWorldAccessor, IGameCalendar
    {
        private readonly Dictionary<string, Type> blockEntityClasses = new();
        private readonly List<Action<float>> tickListeners = new();

        public EnumAppSide Side { get; set; }
        public IWorldAccessor World => this;
        public IGameCalendar Calendar => this;
        public double TotalHours { get; set; }

        public void RegisterBlockEntityClass(string className, Type blockEntity) => blockEntityClasses[className] = blockEntity;
        public void RegisterGameTickListener(Action<float> onGameTick) => tickListeners.Add(onGameTick);
        public BlockEntity CreateBlockEntity(string className) => (BlockEntity)Activator.CreateInstance(blockEntityClasses[className]);
        public void UnloadBlockEntity(BlockEntity blockEntity) => tickListeners.RemoveAll(listener => listener.Target == blockEntity);
        public void Tick(float dt) => tickListeners.ForEach(listener => listener(dt));
    }
}

namespace Vintagestory.API.Datastructures
{
    public interface ITreeAttribute
    {
        object this[string key] { get; set; }
        void SetDouble(string key, double value);
        double GetDouble(string key, double defaultValue);
    }

    public class TreeAttribute : Dictionary<string, object>, ITreeAttribute
    {
        public void SetDouble(string key, double value) => this[key] = value;
        public double GetDouble(string key, double defaultValue) => TryGetValue(key, out var value) ? (double)value : defaultValue;
    }
}

namespace Vintagestory.GameContent
{
    public delegate InventoryBase InventorySupplierDelegate();

    public class InWorldContainer(InventorySupplierDelegate inventorySupplier, string treeKey)
    {
        /// <summary>
        /// A fixed 1 here, whereas the game works the rate out from where the container stands.
        /// </summary>
        public virtual float GetPerishRate() => 1;

        public void ToTreeAttributes(ITreeAttribute tree) => tree[treeKey] = inventorySupplier().Select(slot => slot.Itemstack).ToArray();

        public void FromTreeAttributes(ITreeAttribute tree)
        {
            foreach (var (slot, stack) in inventorySupplier().Zip((ItemStack[])tree[treeKey])) slot.Itemstack = stack;
        }
    }

    public class BlockEntityGenericTypedContainer : BlockEntity
    {
        protected InWorldContainer container;

        public BlockEntityGenericTypedContainer()
        {
            container = new InWorldContainer(() => Inventory, "inventory");
            // The game takes the number of slots from the block's attributes; the icebox's give 16.
            for (int i = 0; i < 16; i++) Inventory.Add(new ItemSlot());
        }

        public InventoryBase Inventory { get; } = new();

        public override void Initialize(ICoreAPI api)
        {
            base.Initialize(api);
            api.RegisterGameTickListener(OnTick);
        }

        protected virtual void OnTick(float dt)
        {
        }

        public override void ToTreeAttributes(ITreeAttribute tree) => container.ToTreeAttributes(tree);

        public override void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldAccessForResolve) => container.FromTreeAttributes(tree);

        public override void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc)
        {
            dsc.AppendLine(string.Format("Perish rate: {0:0.00}x", container.GetPerishRate()));
        }
    }
}
