/*
 * Turns a semicolon-separated config string into SeekerTarget entries, narrows them to those whose
 * prefabs exist in the loaded scene, and searches nearby ZDOs for deposits of them. Bind parses
 * the setting at once and again on every change; parsing clears the availability marker so
 * RefreshAvailable rebuilds Available, with icons and item names, the next time it runs.
 * FindClosest and CountAll both pull objects from the zone sectors around a point through Collect,
 * keep those whose prefab hash belongs to a target, apply the explored-map check, and ask
 * DepositLayout for the nearest live part before comparing with the radius.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace ValSeeker
{
    /// What the rod can seek.
    ///
    /// Entries in the config: `Name|IconItem|GlowColour|prefab,prefab,...`, entries separated by ';'.
    /// Prefabs that do not exist in the game are ignored, which is what keeps this safe alongside
    /// other mods: an entry that matches nothing never enters the rotation.
    internal static class SeekerTargets
    {
        /// <summary>
        /// The first field becomes a lower-case key without the leading $, e.g. $valseeker_tin
        /// becomes valseeker_tin, which is what Find matches.
        /// </summary>
        public const string DefaultTargets =
            "$valseeker_tin|TinOre|#c8ccd4|MineRock_Tin,Pickable_Tin;" +
            "$valseeker_copper|CopperOre|#d2782a|rock4_copper,rock4_copper_frac,MineRock_Copper;" +
            "$valseeker_silver|SilverOre|#e8eef7|silvervein,silvervein_frac;" +
            "$valseeker_iron|IronScrap|#8a5a3c|mudpile2,mudpile2_frac,mudpile,mudpile_frac,mudpile_beacon,mudpile_old,MineRock_Iron,Pickable_BogIronOre;" +
            "$valseeker_obsidian|Obsidian|#7a5cff|MineRock_Obsidian,Pickable_Obsidian,Pickable_MountainCaveObsidian;" +
            "$valseeker_blackmarble|BlackMarble|#9aa4b0|giant_brain,giant_brain_frac,giant_ribs,giant_ribs_frac,giant_skull,giant_skull_frac,giant_sword1,giant_sword2,giant_helmet1,giant_helmet2,giant_arm;" +
            "$valseeker_flametal|FlametalOreNew|#ff6a1a|FlametalRockstand,FlametalRockstand_frac,MineRock_Meteorite,Pickable_Meteorite;" +
            "$valseeker_gold|GoldOre|#ffd23f|goldvein,goldvein_frac;" +
            "$valseeker_sulfur|Sulfur|#e6d84a|Pickable_SulfurRock;" +
            "$valseeker_thistle|Thistle|#5fd3ff|Pickable_Thistle;" +
            "$valseeker_dragonegg|DragonEgg|#b58cff|Pickable_DragonEgg;" +
            "$valseeker_guck|Guck|#7dff3a|GuckSack,GuckSack_small;" +
            "$valseeker_tar|Tar|#5a5a5a|Pickable_Tar,Pickable_TarBig;" +
            "$valseeker_cloudberry|Cloudberry|#ffb347|CloudberryBush";

        /// Every target read from the config.
        public static readonly List<SeekerTarget> All = new List<SeekerTarget>();

        /// Targets with at least one prefab in the current world.
        public static readonly List<SeekerTarget> Available = new List<SeekerTarget>();

        private static ConfigEntry<string> s_targets;
        /// <summary>
        /// The scene Available was built for; Parse resets it so the list is rebuilt for the new
        /// target set even in the same scene.
        /// </summary>
        private static ZNetScene s_availabilitySource;

        public static void Bind(ConfigFile config)
        {
            s_targets = config.Bind("Targets", "Targets", DefaultTargets,
                "What the rod can seek. Entries separated by ';', fields by '|': "
                + "Name|IconItem|GlowColour|prefab,prefab,... Name may be a $token. IconItem is the "
                + "item whose inventory icon is shown and, with RequireKnownResource, the item the "
                + "player must have found first. Prefabs that do not exist in the world are ignored, "
                + "so entries for other mods are safe.");
            s_targets.SettingChanged += (sender, args) => Parse();
            Parse();
        }

        private static void Parse()
        {
            // All is rebuilt from scratch, so targets held from an earlier parse are no longer in
            // it and Find will not return them.
            All.Clear();
            s_availabilitySource = null;

            foreach (var entry in (s_targets.Value ?? "").Split(new[] { ';' },
                StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = entry.Split('|');
                // Fields past the fourth are ignored; fewer than four skips the entry with a
                // warning.
                if (fields.Length < 4)
                {
                    SeekerPlugin.Log.LogWarning("Targets: cannot read '" + entry.Trim()
                        + "' (expected Name|IconItem|Colour|prefabs).");
                    continue;
                }

                var target = new SeekerTarget
                {
                    Name = fields[0].Trim(),
                    IconItem = fields[1].Trim(),
                    Prefabs = fields[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                };
                for (var i = 0; i < target.Prefabs.Length; i++)
                {
                    target.Prefabs[i] = target.Prefabs[i].Trim();
                    // Hashes are what the scans compare ZDO prefabs against; the names in Prefabs
                    // are only used to test that a prefab exists.
                    target.Hashes.Add(target.Prefabs[i].GetStableHashCode());
                }

                target.Key = target.Name.TrimStart('$').ToLowerInvariant();
                // An unreadable colour falls back to the idle glow rather than dropping the entry.
                if (!ColorUtility.TryParseHtmlString(fields[2].Trim(), out target.Color))
                {
                    target.Color = RodAssets.IdleGlow;
                }

                // An entry with an empty name or no prefab names is dropped without a warning.
                if (target.Key.Length != 0 && target.Hashes.Count != 0)
                {
                    All.Add(target);
                }
            }
        }

        public static SeekerTarget Find(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            foreach (var target in All)
            {
                if (target.Key == key)
                {
                    return target;
                }
            }
            return null;
        }

        public static void RefreshAvailable()
        {
            var scene = ZNetScene.instance;
            // Without a scene Available keeps what the last scene produced; with the same scene
            // the work is done only once.
            if (scene == null || s_availabilitySource == scene)
            {
                return;
            }
            s_availabilitySource = scene;
            Available.Clear();

            foreach (var target in All)
            {
                var exists = false;
                foreach (var prefab in target.Prefabs)
                {
                    if (scene.GetPrefab(prefab) != null)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    SeekerPlugin.Log.LogDebug("Target '" + target.Key + "' has no prefab in this world and is hidden.");
                    continue;
                }

                var item = FindItem(target.IconItem);
                if (item != null)
                {
                    target.KnownToken = item.m_itemData.m_shared.m_name;
                    var icons = item.m_itemData.m_shared.m_icons;
                    // An icon already on the target is kept; only a missing one is taken from the
                    // item's first icon.
                    if (target.Icon == null && icons != null && icons.Length != 0)
                    {
                        target.Icon = icons[0];
                    }
                }
                else
                {
                    SeekerPlugin.Log.LogWarning("Target '" + target.Key + "': item '" + target.IconItem
                        + "' not found. It gets a plain icon and, with RequireKnownResource, is never listed.");
                }

                if (target.Icon == null)
                {
                    // The fallback is a 64-pixel orb in the target's colour, so every available
                    // target ends up with an icon.
                    target.Icon = RodAssets.CreateSprite("valseeker_orb_" + target.Key, 64,
                        RodAssets.RenderOrb(64, target.Color));
                }

                Available.Add(target);
            }
            SeekerPlugin.Log.LogInfo("Seeker targets in this world: " + Available.Count + " of " + All.Count + ".");
        }

        /// What the cycle shows and the scanner reports: the available targets, only the known ones
        /// when RequireKnownResource is on. Never writes to the player.
        public static List<SeekerTarget> Listed(Player player)
        {
            // Refreshing here means callers need not track scene changes; a new list is returned
            // each time, in Available's order.
            RefreshAvailable();
            var listed = new List<SeekerTarget>();
            foreach (var target in Available)
            {
                if (!SeekerPlugin.RequireKnownResource.Value || target.IsKnown(player))
                {
                    listed.Add(target);
                }
            }
            return listed;
        }

        private static ItemDrop FindItem(string itemName)
        {
            if (string.IsNullOrEmpty(itemName) || ObjectDB.instance == null)
            {
                return null;
            }
            var prefab = ObjectDB.instance.GetItemPrefab(itemName);
            var item = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            return item != null && item.m_itemData != null && item.m_itemData.m_shared != null ? item : null;
        }

        /// <summary>
        /// Minimap's IsExplored is reached through reflection; if no such method is found the field
        /// is null and Allowed lets every position through.
        /// </summary>
        private static readonly MethodInfo IsExploredMethod =
            AccessTools.Method(typeof(Minimap), "IsExplored", new[] { typeof(Vector3) });

        private static readonly List<ZDO> s_sectorObjects = new List<ZDO>();
        private static readonly List<ZDO> s_distantObjects = new List<ZDO>();

        /// <summary>
        /// Returns a shared list that the next call clears, so a caller must finish iterating
        /// before calling again; the distant list is filled and then left unused.
        /// </summary>
        private static List<ZDO> Collect(Vector3 from, float radius)
        {
            s_sectorObjects.Clear();
            s_distantObjects.Clear();
            if (ZDOMan.instance == null)
            {
                return s_sectorObjects;
            }

            // One extra sector per 64 units of radius, plus one, clamped to 1–8; e.g. radius 100
            // gives ceil(1.5625)+1 = 3, radius 0 gives 1, radius 1000 gives 17, clamped to 8.
            var range = Mathf.Clamp(Mathf.CeilToInt(radius / 64f) + 1, 1, 8);
            ZDOMan.instance.FindSectorObjects(ZoneSystem.GetZone(from),
                new SimulationDistance(range, range, true), s_sectorObjects, s_distantObjects);
            return s_sectorObjects;
        }

        /// Only places already revealed on the map, when RequireExploredMap is on.
        private static bool Allowed(Vector3 position)
        {
            if (!SeekerPlugin.RequireExploredMap.Value || Minimap.instance == null || IsExploredMethod == null)
            {
                return true;
            }
            return (bool)IsExploredMethod.Invoke(Minimap.instance, new object[] { position });
        }

        /// Closest live deposit of the target within the radius, and the point to aim at: for mining
        /// groups, the closest part still standing.
        public static ZDO FindClosest(SeekerTarget target, Vector3 from, float radius,
            out Vector3 point, out float distance)
        {
            point = from;
            distance = 0f;
            ZDO closest = null;
            // Starting at radius squared means only deposits strictly inside the radius qualify,
            // and each later one must be strictly closer.
            var bestSqr = radius * radius;

            foreach (var zdo in Collect(from, radius))
            {
                var prefab = zdo.GetPrefab();
                if (!target.Hashes.Contains(prefab) || !Allowed(zdo.GetPosition()))
                {
                    continue;
                }
                // Distance is measured to the aim point, so a rock ranks by its nearest remaining
                // piece; a fully broken or picked deposit is skipped.
                if (!DepositLayout.Of(prefab).ClosestLivePart(zdo, from, out var aim, out var sqr)
                    || sqr >= bestSqr)
                {
                    continue;
                }
                bestSqr = sqr;
                closest = zdo;
                point = aim;
            }

            // With nothing found, the result is null, point stays at from and distance is 0.
            distance = closest != null ? Mathf.Sqrt(bestSqr) : 0f;
            return closest;
        }

        /// How much is there for each target, for the scanner. One sector scan, every deposit read
        /// once.
        public static Dictionary<SeekerTarget, int> CountAll(List<SeekerTarget> targets, Vector3 from, float radius)
        {
            // Every requested target gets an entry, so a target with nothing nearby reads as 0
            // rather than missing.
            var counts = new Dictionary<SeekerTarget, int>();
            foreach (var target in targets)
            {
                counts[target] = 0;
            }
            var radiusSqr = radius * radius;

            foreach (var zdo in Collect(from, radius))
            {
                var prefab = zdo.GetPrefab();
                // Each ZDO is credited to at most one target: the first in the list whose hashes
                // contain its prefab.
                foreach (var target in targets)
                {
                    if (!target.Hashes.Contains(prefab))
                    {
                        continue;
                    }
                    if (!Allowed(zdo.GetPosition())
                        || !DepositLayout.Of(prefab).ClosestLivePart(zdo, from, out _, out var sqr) || sqr >= radiusSqr)
                    {
                        // Failing the explored, live or radius test ends the search for this ZDO,
                        // so a later target sharing the prefab does not count it either.
                        break;
                    }
                    counts[target]++;
                    break;
                }
            }
            return counts;
        }
    }
}
