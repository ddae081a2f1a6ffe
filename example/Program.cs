// The example host: does the mod loader's part (creates the plugin) and the game's part
// (starts a run with the player's master, then drops each pickup named on the command line).
using System;
using every_item_is_x;
using RoR2;
using UnityEngine;

new GameObject("everyxitem").AddComponent<everyxitem>();
new MasterSummon { masterPrefab = MasterCatalog.FindMasterPrefab("PlayerMaster"), teamIndexOverride = TeamIndex.Player }.Perform();

for (var i = 0; i < args.Length; i++)
{
    Console.WriteLine($"-- drop {args[i]}");
    try
    {
        PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(args[i]), new Vector3(i, 0, 0), new Vector3(0, 20, 0));
    }
    catch (Exception e)
    {
        Console.WriteLine(e);
    }
}
