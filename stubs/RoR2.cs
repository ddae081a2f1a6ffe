// Stand-in for the game's own code (namespace RoR2) and its generated hooks (namespace
// On.RoR2): a small fixed content table, pickups, masters and summons, and droplets that are
// made through the hooks. Nothing is rendered; what happens is printed and kept in lists.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2
{
    public enum ItemIndex { None = -1 }

    public enum EquipmentIndex { None = -1 }

    public enum ItemTier { Tier1, Tier2, Tier3, Lunar, Boss }

    /// <summary>
    /// These numbers differ from the game's, where 0 is Any and Damage, Healing and Utility are 1,
    /// 2 and 3. Code that stores or compares tag numbers sees other values here.
    /// </summary>
    public enum ItemTag { Damage, Utility, Healing }

    public enum TeamIndex { Player = 1 }

    public class ItemDef
    {
        public string name;
        public ItemTier tier;
        public ItemTag[] tags;
    }

    public static class ItemCatalog
    {
        /// <summary>The stand-in game's items; an item's ItemIndex is its place here.</summary>
        internal static readonly ItemDef[] itemDefs =
        {
            new ItemDef { name = "Whetstone", tier = ItemTier.Tier1, tags = new[] { ItemTag.Damage } },
            new ItemDef { name = "Stopwatch", tier = ItemTier.Tier1, tags = new[] { ItemTag.Utility } },
            new ItemDef { name = "Bandage", tier = ItemTier.Tier1, tags = new[] { ItemTag.Healing } },
            new ItemDef { name = "Battery", tier = ItemTier.Tier2, tags = new[] { ItemTag.Utility } },
            new ItemDef { name = "Crown", tier = ItemTier.Tier3, tags = new[] { ItemTag.Damage } },
            new ItemDef { name = "Moonstone", tier = ItemTier.Lunar, tags = new[] { ItemTag.Utility } },
            new ItemDef { name = "Trophy", tier = ItemTier.Boss, tags = new[] { ItemTag.Damage } },
        };

        internal static readonly string[] equipmentNames = { "Flare" };

        public static ItemDef GetItemDef(ItemIndex itemIndex) =>
            itemIndex >= 0 && (int)itemIndex < itemDefs.Length ? itemDefs[(int)itemIndex] : null;
    }

    public struct PickupIndex
    {
        public readonly int value;

        public PickupIndex(int value) => this.value = value;

        public static bool operator ==(PickupIndex a, PickupIndex b) => a.value == b.value;
        public static bool operator !=(PickupIndex a, PickupIndex b) => a.value != b.value;
        public override bool Equals(object obj) => obj is PickupIndex other && other.value == value;
        public override int GetHashCode() => value;
        public override string ToString() => PickupCatalog.GetPickupDef(this)?.internalName ?? "None";
    }

    public class PickupDef
    {
        public string internalName;
        public ItemIndex itemIndex = ItemIndex.None;
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
    }

    public static class PickupCatalog
    {
        static readonly List<PickupDef> pickupDefs = new List<PickupDef>();

        static PickupCatalog()
        {
            for (var i = 0; i < ItemCatalog.itemDefs.Length; i++)
            {
                pickupDefs.Add(new PickupDef { internalName = "ItemIndex." + ItemCatalog.itemDefs[i].name, itemIndex = (ItemIndex)i });
            }
            for (var i = 0; i < ItemCatalog.equipmentNames.Length; i++)
            {
                pickupDefs.Add(new PickupDef { internalName = "EquipmentIndex." + ItemCatalog.equipmentNames[i], equipmentIndex = (EquipmentIndex)i });
            }
            pickupDefs.Add(new PickupDef { internalName = "LunarCoin.Coin0" });
        }

        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) =>
            new PickupIndex(itemIndex == ItemIndex.None ? -1 : pickupDefs.FindIndex(d => d.itemIndex == itemIndex));

        public static PickupIndex FindPickupIndex(string pickupName) =>
            new PickupIndex(pickupDefs.FindIndex(d => d.internalName == pickupName));

        public static PickupDef GetPickupDef(PickupIndex pickupIndex) =>
            pickupIndex.value >= 0 && pickupIndex.value < pickupDefs.Count ? pickupDefs[pickupIndex.value] : null;
    }

    public static class MasterCatalog
    {
        static readonly GameObject[] masterPrefabs =
        {
            new GameObject("PlayerMaster"), new GameObject("Drone1Master"), new GameObject("Drone2Master"),
            new GameObject("DroneMissileMaster"), new GameObject("EmergencyDroneMaster"), new GameObject("MegaDroneMaster"),
        };

        public static GameObject FindMasterPrefab(string name) => Array.Find(masterPrefabs, p => p.name == name);
    }

    public class CharacterMaster : MonoBehaviour
    {
        static readonly List<CharacterMaster> instances = new List<CharacterMaster>();
        public static readonly ReadOnlyCollection<CharacterMaster> readOnlyInstancesList = instances.AsReadOnly();

        public TeamIndex? teamIndex;
        GameObject bodyObject;

        public GameObject GetBodyObject() => bodyObject;

        internal static CharacterMaster Spawn(GameObject prefab, TeamIndex? team)
        {
            var master = new GameObject(prefab.name).AddComponent<CharacterMaster>();
            master.teamIndex = team;
            master.bodyObject = new GameObject(prefab.name.Replace("Master", "Body"));
            instances.Add(master);
            return master;
        }
    }

    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject summonerBodyObject;
        public bool ignoreTeamMemberLimit;
        public TeamIndex? teamIndexOverride;

        /// <summary>
        /// Only the prefab's name and the team override are used, and position is only printed.
        /// Rotation, summonerBodyObject and ignoreTeamMemberLimit are ignored, and a new object is
        /// made in place of an instance of the prefab. The game instantiates the prefab at the
        /// given position and rotation.
        /// </summary>
        public CharacterMaster Perform()
        {
            var master = CharacterMaster.Spawn(masterPrefab, teamIndexOverride);
            Console.WriteLine($"summoned {masterPrefab.name} on team {teamIndexOverride} at {position}");
            return master;
        }
    }

    public class PickupDropletController : MonoBehaviour
    {
        /// <summary>Every droplet made so far, so the host can see them.</summary>
        public static readonly List<PickupDropletController> instances = new List<PickupDropletController>();
        public PickupIndex pickupIndex;
        public Vector3 position;

        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity) =>
            On.RoR2.PickupDropletController.Chain(Create)(pickupIndex, position, velocity);

        /// <summary>
        /// Velocity is ignored and the droplet only records its index and position. In the game the
        /// droplet is spawned as a moving object launched with that velocity.
        /// </summary>
        static void Create(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            var droplet = new GameObject("PickupDroplet").AddComponent<PickupDropletController>();
            droplet.pickupIndex = pickupIndex;
            droplet.position = position;
            instances.Add(droplet);
            Console.WriteLine($"droplet of {pickupIndex} made at {position}");
        }
    }
}

namespace On.RoR2
{
    using RoR2 = global::RoR2;

    /// <summary>The hooks on RoR2.PickupDropletController; the last hook added runs outermost.</summary>
    public static class PickupDropletController
    {
        public delegate void orig_CreatePickupDroplet(RoR2.PickupIndex pickupIndex, Vector3 position, Vector3 velocity);
        public delegate void hook_CreatePickupDroplet(orig_CreatePickupDroplet orig, RoR2.PickupIndex pickupIndex, Vector3 position, Vector3 velocity);

        static readonly List<hook_CreatePickupDroplet> hooks = new List<hook_CreatePickupDroplet>();

        public static event hook_CreatePickupDroplet CreatePickupDroplet
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        internal static orig_CreatePickupDroplet Chain(orig_CreatePickupDroplet original)
        {
            var next = original;
            foreach (var hook in hooks)
            {
                var inner = next;
                next = (pickupIndex, position, velocity) => hook(inner, pickupIndex, position, velocity);
            }
            return next;
        }
    }
}
