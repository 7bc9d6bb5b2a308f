using System;
using System.IO;
using System.Text;
using System.Text.Json;
using CMIcebox;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

var game = new Game();
game.Place(args[1..]);
Console.Write(game.Advance(1));
game.Reload(double.Parse(args[0]));
Console.Write(game.Advance(0));

// The game's part, for this example and the tests.
public class Game
{
    public readonly GameServer Server = new();
    public BlockEntityIcebox Icebox;

    public Game()
    {
        new CMIceboxModSystem().Start(Server);
    }

    // The class that the block JSON names, created as the game does.
    public BlockEntity Create() => Server.CreateBlockEntity(JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "assets/cmicebox/blocktypes/icebox.json")))
        .RootElement.GetProperty("entityClass").GetString());

    public void Place(params string[] codes)
    {
        Icebox = (BlockEntityIcebox)Create();
        Icebox.Initialize(Server);
        for (int i = 0; i < codes.Length; i++) Icebox.Inventory[i].Itemstack = new ItemStack(new CollectibleObject(new AssetLocation(codes[i])));
    }

    // The block info and the slots once the hours have passed.
    public string Advance(double hours)
    {
        Server.TotalHours += hours;
        Server.Tick(1);
        var info = new StringBuilder();
        Icebox.GetBlockInfo(null, info);
        for (int i = 0; i < Icebox.Inventory.Count; i++)
        {
            var stack = Icebox.Inventory[i].Itemstack;
            if (stack != null) info.AppendLine($"Slot {i}: {stack.StackSize} {stack.Collectible.Code.Path}");
        }
        return info.ToString();
    }

    // As the game does with a chunk unloaded for the hours given.
    public void Reload(double hours)
    {
        var tree = new TreeAttribute();
        Icebox.ToTreeAttributes(tree);
        Server.UnloadBlockEntity(Icebox);
        Server.TotalHours += hours;
        Icebox = (BlockEntityIcebox)Create();
        Icebox.FromTreeAttributes(tree, Server);
        Icebox.Initialize(Server);
    }
}
