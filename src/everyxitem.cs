/*
 * Replaces what drops in Risk of Rain 2 by hooking droplet creation. Each drop is either swapped
 * for an item index drawn at random from a config list, swapped by the item's tier from per-tier
 * lists, or replaced by a summoned player-team drone. Awake binds every config entry through
 * InitConfig before installing the hook, and each drop reloads the config file so all three paths
 * read current values. changedrop picks the path: drone mode wins, then tiered mode, then the
 * plain list. Lunar coins drop unchanged on every path, and equipment is replaced only when that
 * path's equipment option is on.
 */
using BepInEx;
using R2API.Utils;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using BepInEx.Configuration;

namespace every_item_is_x
{
    //this says what other mods i need
    [BepInDependency("com.bepis.r2api")]
    [R2APISubmoduleDependency("ItemAPI")]
    [R2APISubmoduleDependency("EntityAPI")]
    //descripes my mod
    [BepInPlugin("TelbeTro.everyitemisx", "Every item is x", "1.0.0")]
    public class everyxitem : BaseUnityPlugin
    {
        //this is what the config are
        public static ConfigEntry<string> itemtype;
        /// <summary>
        /// When true, the plain-list path replaces equipment too; when false, it only replaces
        /// pickups with no equipment index.
        /// </summary>
        public static ConfigEntry<bool> changeequip;
        /// <summary>
        /// Selects itemdetierchange over itemdefaltchange, but only while itemtodrone is off.
        /// </summary>
        public static ConfigEntry<bool> itemtiered;
        public static ConfigEntry<bool> changeequiptier;
        /// <summary>
        /// Each tierXe/tierXi pair covers one tier (1, 2, 3, b for Boss, l for Lunar): the bool
        /// enables replacing that tier, and the string is its dot-separated list of numeric item
        /// indices.
        /// </summary>
        public static ConfigEntry<bool> tier1e;
        public static ConfigEntry<string> tier1i;
        public static ConfigEntry<bool> tier2e;
        public static ConfigEntry<string> tier2i;
        public static ConfigEntry<bool> tier3e;
        public static ConfigEntry<string> tier3i;
        public static ConfigEntry<bool> tierbe;
        public static ConfigEntry<string> tierbi;
        public static ConfigEntry<bool> tierle;
        public static ConfigEntry<string> tierli;
        /// <summary>
        /// Drone mode is checked first in changedrop, so it overrides both item-replacing modes.
        /// </summary>
        public static ConfigEntry<bool> itemtodrone;
        public static ConfigEntry<bool> changeequipdrone;
        /// <summary>
        /// When on, the drone comes from the item's tier and tags; otherwise drone1c, drone2c,
        /// dronemic and megachance build an equal-chance pool.
        /// </summary>
        public static ConfigEntry<bool> tierdrones;
        public static ConfigEntry<bool> drone1c;
        public static ConfigEntry<bool> drone2c;
        public static ConfigEntry<bool> dronemic;
        public static ConfigEntry<bool> megachance;
        // One generator for every drop: a time-seeded one made per drop repeats within a tick.
        static readonly System.Random rnd = new System.Random();

        //thos is stuff that happens when the game starts (sets up the configs and then prints what every item is ) Then does the change item option
        public void Awake()
        {
            //sets up the configs
            InitConfig();

            //gets the item +idfor every item
            var id = itemtype.Value;
            // InitConfig must run first because itemtype is null until it is bound. "00.01.02" is
            // logged as "00 01 02 " with a trailing space.
            var idsplit = id.Split('.');
            var printstring = "";
            foreach (string j in idsplit)
            {
                printstring = printstring + j + " ";
            }

            Logger.LogError(" I AM ALIVE AND EVERY ITEM IS " + printstring);
            Logger.LogError("equipment replaceing is " + changeequip.Value);


            // The hook runs in place of every CreatePickupDroplet call, so a droplet spawns only
            // when changedrop calls orig.
            On.RoR2.PickupDropletController.CreatePickupDroplet += changedrop;

        }

        //this is the stuff that happens when an item is dropped + th change item options
        public void changedrop(On.RoR2.PickupDropletController.orig_CreatePickupDroplet orig, PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            // Rereads the config file and updates the bound entries in place, so edits made during
            // a run apply to the next drop without a restart.
            Config.Reload();
            // Drone mode wins over tiered mode, which wins over the plain list. Drone mode calls
            // orig only when no drone is summoned, so a summoned drone stands in for the droplet.
            if (itemtodrone.Value==true)
            {
                // dronechange returns true only when it summoned a drone; on false the original
                // pickup drops unchanged, such as a lunar coin or equipment with equipment
                // replacing off.
                if (!dronechange(pickupIndex,position))//do drone stuff
                {
                    orig(pickupIndex, position, velocity);
                }
                pickupIndex = PickupCatalog.FindPickupIndex(ItemIndex.None);//make it droo none
            }
            else
            {
                if (!itemtiered.Value)
                {
                    // Both item paths return either a replacement or the same index, and orig then
                    // spawns whichever they return.
                    pickupIndex = itemdefaltchange(pickupIndex);
                    orig(pickupIndex, position, velocity);
                }
                else
                {
                    pickupIndex = itemdetierchange(pickupIndex);
                    orig(pickupIndex, position, velocity);
                }

            }
        }
        public PickupIndex itemdefaltchange(PickupIndex pi)
        {
            // For "00.01.02" the split gives three strings, rnd.Next(3) yields 0, 1 or 2, and a
            // draw of 2 parses "02" to 2 and casts it to ItemIndex 2.
            var id = itemtype.Value;
            var idsplit = id.Split('.');
            var rndchose = rnd.Next(idsplit.Length);
            // int.Parse accepts leading zeros, but a segment that is not a number, such as the
            // empty one in "00..01", throws FormatException out of the hook.
            var idrnd = int.Parse(idsplit[rndchose]);
            var itemid = (ItemIndex)idrnd;
            // The coin index is looked up by name on each call. It is excluded here so lunar coins
            // are never turned into items.
            if (pi != PickupCatalog.FindPickupIndex("LunarCoin.Coin0"))
            {
                if (changeequip.Value)
                {
                    if (pi != PickupCatalog.FindPickupIndex(itemid))
                    {
                        pi = PickupCatalog.FindPickupIndex(itemid);
                    }
                }
                else
                {
                    // An item pickup's def has EquipmentIndex.None, so this branch swaps only
                    // non-equipment pickups and leaves equipment as it dropped.
                    var piDef = PickupCatalog.GetPickupDef(pi);
                    if (piDef.equipmentIndex == EquipmentIndex.None)
                    {
                        pi = PickupCatalog.FindPickupIndex(itemid);
                    }
                }
            }
            return pi;
        }

        /// <summary>
        /// This picks a drone master by name and summons it at the drop position, and says whether
        /// it did.
        /// </summary>
        public bool dronechange(PickupIndex pi, Vector3 position)
        {
            var rndi = new List<string>();
            int rndp = 0;
            var piDef = PickupCatalog.GetPickupDef(pi);
            string dronename;
         //this picks the drone by the item's tier and type if tierdrones is on
            if(tierdrones.Value==true)
            {
                if (piDef.equipmentIndex == EquipmentIndex.None)
                {
                    var itemDef = ItemCatalog.GetItemDef(piDef.itemIndex);
                    // A pickup that is no item, such as a lunar coin, summons nothing.
                    if (itemDef == null)
                    {
                        return false;
                    }
                    // The trailing numbers are one higher than the list index: Drone1Master is
                    // index 0 and MegaDroneMaster is index 4.
                    rndi.Add("Drone1Master");//1
                    rndi.Add("DroneMissileMaster");//2
                    rndi.Add("Drone2Master");//3
                    rndi.Add("EmergencyDroneMaster");//4
                    rndi.Add("MegaDroneMaster");//5
                    //these are for the drones it sets them acourdingly to the tier then calls the rando
                    if (itemDef.tier == ItemTier.Tier1)
                    {
                        // Tier1, Tier2 and any tier not listed here all leave rndp at 0, which
                        // sends them on to the tag check below.
                        rndp = 0;
                    }
                    else if (itemDef.tier == ItemTier.Tier2)
                    {
                        rndp = 0;
                    }
                    else if (itemDef.tier == ItemTier.Tier3)
                    {
                        // Tier3 maps to MegaDroneMaster, Boss to Drone2Master and Lunar to
                        // DroneMissileMaster. Because rndp is then nonzero, these tiers skip the
                        // tag check.
                        rndp = 4;
                    }
                    else if (itemDef.tier == ItemTier.Boss)
                    {
                        rndp = 2;
                    }
                    else if (itemDef.tier == ItemTier.Lunar)
                    {
                        rndp = 1;
                    }
                    if (rndp == 0)
                    {
                        // Each matching tag overwrites rndp, so the last Damage, Utility or
                        // Healing tag in the array decides. For tags [Utility, Damage] the result
                        // is 0, Drone1Master.
                        foreach (ItemTag j in itemDef.tags)
                        {
                            if (j == ItemTag.Damage)
                            {
                                rndp = 0;

                            }
                            if (j == ItemTag.Utility)
                            {
                                rndp = 1;
                            }
                            else if (j == ItemTag.Healing)
                            {
                                // The upper bound of Next is exclusive, so this yields 2 or 3,
                                // which is Drone2Master or EmergencyDroneMaster with equal chance.
                                rndp = rnd.Next(2, 4);

                            }
                        }
                    }
                }
                else if (piDef.equipmentIndex != EquipmentIndex.None)
                {
                    // Every equipment pickup gets index 1 of this two-name list,
                    // DroneMissileMaster.
                    rndi.Add("Drone1Master");
                    rndi.Add("DroneMissileMaster");
                    rndp = 1;
                }
            }
            else//default rando
            {
                // Each enabled option adds one name in a fixed order. With gunner, heal and
                // missile on, the list has three names and each is drawn with a one-in-three
                // chance.
                if (drone1c.Value==true)
                {
                    rndi.Add("Drone1Master");
                }
                if (drone2c.Value==true)
                {
                    rndi.Add("Drone2Master");
                }
                if (dronemic.Value==true)
                {
                    rndi.Add("DroneMissileMaster");
                }
                if (megachance.Value==true)
                {
                    rndi.Add("MegaDroneMaster");
                }
                rndp= rnd.Next(rndi.Count);
                if (rndp==-1)
                {
                    rndp = 0;
                }
            }

            // In tiered mode, a tier with no list, such as Lunar, still reaches here, because rndp
            // always lands inside the five-name list.
            dronename = rndi[rndp];

            //this is stuff so it dosnt happen on coin chests and summons a drone 

            if (pi != PickupCatalog.FindPickupIndex("LunarCoin.Coin0"))
            {
                // With equipment replacing on, every pickup except the coin becomes a drone,
                // including equipment.
                if(changeequipdrone.Value==true)
                {
                    new MasterSummon
                        {

                            // The master is found by name. The rotation comes from the plugin's
                            // own object, the summoner is the body of the first CharacterMaster in
                            // the instance list, and ignoreTeamMemberLimit lets the summon succeed
                            // past the team cap.
                            masterPrefab = MasterCatalog.FindMasterPrefab(dronename),
                            position = position,
                            rotation = gameObject.transform.rotation,
                            summonerBodyObject = CharacterMaster.readOnlyInstancesList[0].GetBodyObject(),
                            ignoreTeamMemberLimit = true,
                            teamIndexOverride = TeamIndex.Player
                        }.Perform();

                    Logger.Log(BepInEx.Logging.LogLevel.None, "quack");
                    // Returning true tells changedrop to skip orig, so the drone replaces the
                    // droplet entirely.
                    return true;

                }
                else
                {
                    // With equipment replacing off, equipment drops summon nothing and drop as
                    // they are.
                    if (piDef.equipmentIndex == EquipmentIndex.None)
                    {
                        // Same summon as above, reached only for non-equipment pickups.
                        new MasterSummon
                        {

                            masterPrefab = MasterCatalog.FindMasterPrefab(dronename),
                            position = position,
                            rotation = gameObject.transform.rotation,
                            summonerBodyObject = CharacterMaster.readOnlyInstancesList[0].GetBodyObject(),
                            ignoreTeamMemberLimit = true,
                            teamIndexOverride = TeamIndex.Player
                        }.Perform();

                        Logger.Log(BepInEx.Logging.LogLevel.None, "quack");
                        return true;
                    }
                }
                
            }
            // Reached for the lunar coin and for equipment with equipment replacing off, so the
            // caller drops the original pickup.
            return false;
        }
        public PickupIndex itemdetierchange(PickupIndex pi)
        {
            // The selected tier's list is read into id. A disabled tier returns early below,
            // before any random draw.
            string id = "";

            //this sets id depending on tier and if that replaceing is enabled. if false stop change
            var piDef = PickupCatalog.GetPickupDef(pi);
            if (piDef.equipmentIndex == EquipmentIndex.None)
            {
                var itemDef = ItemCatalog.GetItemDef(piDef.itemIndex);
                // A pickup that is no item, such as a lunar coin, is not replaced.
                if (itemDef == null)
                {
                    return pi;
                }
                // Logs each item's tier and name at error level on every drop that reaches the
                // tiered path.
                Logger.LogError($"{itemDef.tier} --------------- {itemDef.name}");
                Logger.LogError("QUACK!!!");
                // Each enabled tier reads only its own list. For example, a Tier2 item with tier2e
                // on draws from tier2i ("03" by default).
                if (itemDef.tier == ItemTier.Tier1)
                {
                    if (tier1e.Value==true)
                    {
                        id = tier1i.Value;
                    }
                    else
                    {
                        return pi;
                    }
                    
                }
                else if (itemDef.tier == ItemTier.Tier2)
                {
                    if (tier2e.Value == true)
                    {
                        id = tier2i.Value;
                    }
                    else
                    {
                        return pi;
                    }

                }
                else if (itemDef.tier == ItemTier.Tier3)
                {
                    if (tier3e.Value == true)
                    {
                        id = tier3i.Value;
                    }
                    else
                    {
                        return pi;
                    }

                }
                else if (itemDef.tier == ItemTier.Boss)
                {
                    if (tierbe.Value == true)
                    {
                        id = tierbi.Value;
                    }
                    else
                    {
                        return pi;
                    }

                }
                else if (itemDef.tier == ItemTier.Lunar)
                {
                    if (tierle.Value == true)
                    {
                        id = tierli.Value;
                    }
                    else
                    {
                        return pi;
                    }

                }
            }
            else
            {
                // Equipment draws from the tier 1 list, and changeequiptier below decides whether it
                // is actually replaced.
                id = tier1i.Value;
            }
            
            //this does the index then changes based on chosen
            var idsplit = id.Split('.');
            // For the single-entry "03", Split gives one element, rnd.Next(1) is always 0, and the
            // drop becomes ItemIndex 3 every time.
            var rndchose = rnd.Next(idsplit.Length);
            var idrnd = int.Parse(idsplit[rndchose]);
            var itemid = (ItemIndex)idrnd;
            // The same swap rules as itemdefaltchange apply, but changeequiptier decides for
            // equipment instead of changeequip.
            if (pi != PickupCatalog.FindPickupIndex("LunarCoin.Coin0"))
            {
                if (changeequiptier.Value)
                {
                    if (pi != PickupCatalog.FindPickupIndex(itemid))
                    {
                        pi = PickupCatalog.FindPickupIndex(itemid);
                    }
                }
                else
                {
                    // With changeequiptier off, equipment keeps its own pickup even though a tier
                    // 1 item was drawn for it above.
                    if (piDef.equipmentIndex == EquipmentIndex.None)
                    {
                        pi = PickupCatalog.FindPickupIndex(itemid);
                    }
                }

            }
            return pi;
        }
        //creates all the config options and sets them up. 
        public void InitConfig()
        {
            //default 
            itemtype = Config.Bind("items", "replace with", "00.01.02", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            // Bind returns the value already saved in the config file under this section and key,
            // or saves the default if there is none.
            changeequip = Config.Bind("items", "replace equipment", true, "will the mod replace equipment ");
            //tier items
            itemtiered = Config.Bind("tier items", "replace items in tiers", false, "will the mod replace items in tiers (overides item replaceing)");
            // Each "replace equipment" key sits in a different section, so it binds a separate
            // entry from the ones in "items" and "drones".
            changeequiptier= Config.Bind("tier items", "replace equipment", true, "will the mod replace equipment ");
            tier1e = Config.Bind("tier items", "replace tier 1 items", true, "will the mod replace tier 1 items ");
            // Tier 1 defaults to "00". Equipment in tiered mode also draws from this list.
            tier1i = Config.Bind("tier items", "replace tier 1 with if t1 replace is true", "00", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            tier2e = Config.Bind("tier items", "replace tier 2 items", true, "will the mod replace tier 2 items ");
            tier2i = Config.Bind("tier items", "replace tier 2 with if t2 replace is true", "03", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            tier3e = Config.Bind("tier items", "replace tier 3 items", true, "will the mod replace tier 3 items ");
            tier3i = Config.Bind("tier items", "replace tier 3 with if t3 replace is true", "02", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            tierbe = Config.Bind("tier items", "replace boss items", true, "will the mod replace tier boss items ");
            tierbi = Config.Bind("tier items", "replace boss items with if boss items replace is true", "02", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            tierle = Config.Bind("tier items", "replace lunar items", true, "will the mod replace lunar items ");
            tierli = Config.Bind("tier items", "replace luner items with if lunar items replace is true", "02", "get the ids from https://github.com/risk-of-thunder/R2Wiki/wiki/Item-&-Equipment-IDs-and-Names and put it here with a . in-between if multiple");
            //drone stuff
            itemtodrone = Config.Bind("drones", "replace with drones", false, "will the mod replace items with drones (if true overides item replaceing and tier items) ");
            // Consulted only in drone mode, where equipment otherwise drops unchanged.
            changeequipdrone = Config.Bind("drones", "replace equipment", true, "will the mod replace equipment ");
            // On by default, so the four chance options below take effect only after this is
            // turned off.
            tierdrones = Config.Bind("drones", "replace items with drones of same type and tier", true, "will the mod replace items with drones of same type and tier (overides other drone options)");
            drone1c = Config.Bind("drones", "can give gunner drone", true, "adds chance to give gunner drone");
            drone2c = Config.Bind("drones", "can give heal drone", true, "adds chance to give heal drone");
            dronemic = Config.Bind("drones", "can give missile drone", true, "adds chance to give missile drone");
            // The megadrone is off by default, so the default pool is gunner, heal and missile
            // drones.
            megachance = Config.Bind("drones", "can give megadrone", false, "adds chance to give megadrone");

        }
    }

}
