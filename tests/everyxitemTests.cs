/*
 * Tests the plugin's drop replacement. The static constructor points the game root at a fresh temp
 * folder and writes a config holding only "[items] replace with = 03". It then loads the plugin,
 * keeps the config lines the plugin saved, and summons a player master. Each test rewrites the
 * whole config from those kept lines through Configure, then calls Drop, which reports only the
 * droplet and master that the call added. The droplet and master lists are static and shared, so
 * Drop finds new objects by counting before the call rather than by clearing the lists.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using every_item_is_x;
using RoR2;
using UnityEngine;
using Xunit;

// The plugin is loaded once, as the mod loader loads it; each test writes the config file,
// which the plugin rereads on every drop, then drops pickups through the game's hook.
public class everyxitemTests
{
    /// <summary>
    /// Full path of the plugin's config, named from its GUID under Paths.ConfigPath.
    /// </summary>
    static readonly string configPath;
    /// <summary>
    /// The config as the plugin left it after its first load: the "03" from the file plus every
    /// other setting at its default value.
    /// </summary>
    static readonly string[] loadedConfig;

    static everyxitemTests()
    {
        // This must run before the plugin is created, because the BaseUnityPlugin constructor
        // reads Paths.ConfigPath to place the config file.
        Paths.GameRootPath = Directory.CreateTempSubdirectory().FullName;
        configPath = Path.Combine(Paths.ConfigPath, "TelbeTro.everyitemisx.cfg");
        Directory.CreateDirectory(Paths.ConfigPath);
        // The value is set before loading so the test can check that Bind keeps "03" from the file
        // instead of overwriting it with the default.
        File.WriteAllText(configPath, "[items]\nreplace with = 03\n");
        new GameObject("everyxitem").AddComponent<everyxitem>();
        // The file is read after the plugin has bound its settings, so it includes each default
        // that Bind saved.
        loadedConfig = File.ReadAllLines(configPath);
        // Drop counts masters before each call, so this player master is never reported as a
        // drone.
        new MasterSummon { masterPrefab = MasterCatalog.FindMasterPrefab("PlayerMaster"), teamIndexOverride = TeamIndex.Player }.Perform();
    }

    // Writes the config as loaded, with each "[section] key = value" given in place of its line.
    static void Configure(params string[] settings)
    {
        // Holds the last "[...]" header seen. The section is needed because "replace equipment" is
        // a key in three sections. For example, under "[items]" the line "replace with = 03" meets
        // the prefix "[items] replace with = ". The setting "[items] replace with = 01" matches
        // it, and the Substring gives "replace with = 01".
        var section = "";
        File.WriteAllLines(configPath, loadedConfig.Select(line =>
        {
            section = line.StartsWith("[") ? line : section;
            // Description and header lines have no " = ", so their whole text becomes the key and
            // they never match a setting.
            var setting = settings.FirstOrDefault(s => s.StartsWith(section + " " + line.Split(" = ")[0] + " = "));
            return setting?.Substring(section.Length + 1) ?? line;
        }).ToList());
    }

    // Drops the pickup through the game's hook: the droplet made and the master summoned, if any.
    static (string droplet, string drone) Drop(string pickup)
    {
        // Counts taken before the call, so the Skip calls below see only what this drop added.
        var droplets = RoR2.PickupDropletController.instances.Count;
        var masters = CharacterMaster.readOnlyInstancesList.Count;
        RoR2.PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(pickup), new Vector3(1, 2, 3), new Vector3());
        // SingleOrDefault returns null when nothing was made and throws if two were made.
        // PickupIndex.ToString gives the pickup's internal name.
        return (RoR2.PickupDropletController.instances.Skip(droplets).SingleOrDefault()?.pickupIndex.ToString(),
            CharacterMaster.readOnlyInstancesList.Skip(masters).SingleOrDefault()?.gameObject.name);
    }

    [Fact]
    public void LoadingWritesDefaultsKeepsFileValuesAndHooksDrops()
    {
        // Only "replace with" keeps a value from the file. Every other line is a default that the
        // plugin wrote. "replace equipment" appears three times, once in each section.
        Assert.Equal(new[]
        {
            "replace with = 03", "replace equipment = True",
            "replace items in tiers = False", "replace equipment = True",
            "replace tier 1 items = True", "replace tier 1 with if t1 replace is true = 00",
            "replace tier 2 items = True", "replace tier 2 with if t2 replace is true = 03",
            "replace tier 3 items = True", "replace tier 3 with if t3 replace is true = 02",
            "replace boss items = True", "replace boss items with if boss items replace is true = 02",
            "replace lunar items = True", "replace luner items with if lunar items replace is true = 02",
            "replace with drones = False", "replace equipment = True",
            "replace items with drones of same type and tier = True", "can give gunner drone = True",
            "can give heal drone = True", "can give missile drone = True", "can give megadrone = False",
        }, loadedConfig.Where(line => line.Contains(" = ") && !line.StartsWith("#")));
        // Calling Configure with no settings restores the file as loaded. "03" then names item
        // index 3, Battery, and drones are off by default, so no master is expected.
        Configure();
        Assert.Equal(("ItemIndex.Battery", null), Drop("ItemIndex.Whetstone"));
    }

    [Fact]
    public void ItemListReplacesItemsAndEquipmentButNotCoins()
    {
        // "01.03" lists two ids, Stopwatch at 1 and Battery at 3, so either one may replace the
        // drop.
        Configure("[items] replace with = 01.03");
        Assert.Contains(Drop("ItemIndex.Crown").droplet, new[] { "ItemIndex.Stopwatch", "ItemIndex.Battery" });
        Assert.Contains(Drop("EquipmentIndex.Flare").droplet, new[] { "ItemIndex.Stopwatch", "ItemIndex.Battery" });
        // The coin is neither an item nor equipment, so it drops unchanged.
        Assert.Equal("LunarCoin.Coin0", Drop("LunarCoin.Coin0").droplet);
        Configure("[items] replace with = 01", "[items] replace equipment = False");
        Assert.Equal("EquipmentIndex.Flare", Drop("EquipmentIndex.Flare").droplet);
        Assert.Equal("ItemIndex.Stopwatch", Drop("ItemIndex.Crown").droplet);
    }

    [Fact]
    public void TierModeUsesEachTiersListAndItsOwnEquipmentOption()
    {
        var tiers = new[]
        {
            "[tier items] replace items in tiers = True", "[tier items] replace tier 1 with if t1 replace is true = 01",
            "[tier items] replace tier 2 with if t2 replace is true = 04", "[tier items] replace tier 3 items = False",
        };
        Configure(tiers);
        // Battery is tier 2 and its list is "04", which gives Crown. Tier 3 is switched off, so
        // Crown stays Crown. Flare falls under the tier 1 list, "01", which gives Stopwatch.
        Assert.Equal("ItemIndex.Crown", Drop("ItemIndex.Battery").droplet);
        Assert.Equal("ItemIndex.Crown", Drop("ItemIndex.Crown").droplet);
        Assert.Equal("ItemIndex.Stopwatch", Drop("EquipmentIndex.Flare").droplet);
        Assert.Equal("LunarCoin.Coin0", Drop("LunarCoin.Coin0").droplet);
        // In tier mode the equipment switch in "[tier items]" decides whether Flare is replaced.
        // Setting the "[items]" switch instead changes nothing.
        Configure(tiers.Append("[tier items] replace equipment = False").ToArray());
        Assert.Equal("EquipmentIndex.Flare", Drop("EquipmentIndex.Flare").droplet);
        Configure(tiers.Append("[items] replace equipment = False").ToArray());
        Assert.Equal("ItemIndex.Stopwatch", Drop("EquipmentIndex.Flare").droplet);
    }

    [Fact]
    public void TierDronesMatchTheItemsTierAndTags()
    {
        Configure("[drones] replace with drones = True");
        // A null droplet means the pickup turned into a drone rather than a droplet. Each drone is
        // chosen from the item's tier and tag: Crown is tier 3 damage, Whetstone tier 1 damage,
        // Stopwatch tier 1 utility, Bandage healing and Trophy boss.
        Assert.Equal((null, "MegaDroneMaster"), Drop("ItemIndex.Crown"));
        Assert.Equal((null, "Drone1Master"), Drop("ItemIndex.Whetstone"));
        Assert.Equal((null, "DroneMissileMaster"), Drop("ItemIndex.Stopwatch"));
        Assert.Contains(Drop("ItemIndex.Bandage").drone, new[] { "Drone2Master", "EmergencyDroneMaster" });
        Assert.Equal((null, "Drone2Master"), Drop("ItemIndex.Trophy"));
        Assert.Equal((null, "DroneMissileMaster"), Drop("EquipmentIndex.Flare"));
        Assert.Equal(("LunarCoin.Coin0", null), Drop("LunarCoin.Coin0"));
        // With the drones section's equipment switch off, Flare drops as itself while items still
        // become drones.
        Configure("[drones] replace with drones = True", "[drones] replace equipment = False");
        Assert.Equal(("EquipmentIndex.Flare", null), Drop("EquipmentIndex.Flare"));
        Assert.Equal((null, "MegaDroneMaster"), Drop("ItemIndex.Crown"));
    }

    [Fact]
    public void RandomDronesComeFromTheDronesThatCanBeGiven()
    {
        // In random mode with gunner and missile drones off and the megadrone on, only the drones
        // still allowed can be given.
        Configure("[drones] replace with drones = True", "[drones] replace items with drones of same type and tier = False",
            "[drones] can give gunner drone = False", "[drones] can give missile drone = False", "[drones] can give megadrone = True");
        var drone = Drop("ItemIndex.Whetstone");
        Assert.Null(drone.droplet);
        Assert.Contains(drone.drone, new[] { "Drone2Master", "MegaDroneMaster" });
    }

    [Fact]
    public void ConfigEditedBetweenDropsAppliesToTheNextDrop()
    {
        // The config is reread on every drop, so each rewrite applies to the very next drop with
        // no reload call.
        Configure("[items] replace with = 00");
        Assert.Equal("ItemIndex.Whetstone", Drop("ItemIndex.Crown").droplet);
        Configure("[items] replace with = 04");
        Assert.Equal("ItemIndex.Crown", Drop("ItemIndex.Crown").droplet);
    }

    [Fact]
    public void IdThatIsNotANumberThrows()
    {
        // An id that does not parse makes the FormatException reach the caller of Drop. An empty
        // tier 1 list does the same.
        Configure("[items] replace with = x");
        Assert.Throws<FormatException>(() => Drop("ItemIndex.Crown"));
        Configure("[tier items] replace items in tiers = True", "[tier items] replace tier 1 with if t1 replace is true = ");
        Assert.Throws<FormatException>(() => Drop("ItemIndex.Whetstone"));
    }
}
