// Stand-in for Jotunn (a library of the game's mods), not the real thing: what registers skills, prefabs, items and words.
using System;
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn.Managers
{
    public class SkillManager
    {
        internal static SkillManager s_instance;
        public static SkillManager Instance => s_instance ?? (s_instance = new SkillManager());

        // The skill type comes from the identifier, so it is the same in every session.
        public Skills.SkillType AddSkill(SkillConfig config)
        {
            if (config == null || string.IsNullOrEmpty(config.Identifier))
            {
                return Skills.SkillType.None;
            }
            var type = (Skills.SkillType)Math.Abs(config.Identifier.GetStableHashCode());
            Skills.RegisterSkill(new Skills.SkillDef
            {
                m_skill = type,
                m_description = config.Description,
                m_icon = config.Icon,
                m_increseStep = config.IncreaseStep
            });
            return type;
        }
    }

    public class PrefabManager
    {
        internal static PrefabManager s_instance;
        public static PrefabManager Instance => s_instance ?? (s_instance = new PrefabManager());

        // Raised once the game's own prefabs exist.
        public static event Action OnVanillaPrefabsAvailable;

        private readonly Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();
        private GameObject m_container;

        // STAND-IN ONLY: the host calls this once the game's prefabs are there.
        public static void RaiseVanillaPrefabsAvailable()
        {
            OnVanillaPrefabsAvailable?.Invoke();
        }

        internal static void Drop()
        {
            OnVanillaPrefabsAvailable = null;
            if (s_instance != null && s_instance.m_container != null)
            {
                UnityEngine.Object.DestroyImmediate(s_instance.m_container);
            }
            s_instance = null;
        }

        // A copy of the game's prefab baseName named name, kept under an inactive container so that it never runs
        // in the world; null when baseName is not there.
        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            if (m_prefabs.TryGetValue(name, out GameObject known) && known != null)
            {
                return known;
            }
            GameObject original = GameFind(baseName);
            if (original == null)
            {
                return null;
            }
            if (m_container == null)
            {
                m_container = new GameObject("PrefabContainer");
                m_container.SetActive(false);
            }
            GameObject copy = UnityEngine.Object.Instantiate(original, m_container.transform);
            copy.name = name;
            m_prefabs[name] = copy;
            return copy;
        }

        // The mod's own prefabs first, then the game's.
        public GameObject GetPrefab(string name)
        {
            return m_prefabs.TryGetValue(name, out GameObject own) && own != null ? own : GameFind(name);
        }

        private static GameObject GameFind(string name)
        {
            GameObject found = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null;
            if (found == null && ObjectDB.instance != null)
            {
                found = ObjectDB.instance.GetItemPrefab(name);
            }
            return found;
        }
    }

    public class ItemManager
    {
        internal static ItemManager s_instance;
        public static ItemManager Instance => s_instance ?? (s_instance = new ItemManager());

        // Every item added, with its recipe in ItemConfig.
        public List<CustomItem> Items { get; } = new List<CustomItem>();

        // The item's prefab goes into the game's ObjectDB and ZNetScene (those that exist).
        public bool AddItem(CustomItem item)
        {
            if (item == null || item.ItemPrefab == null)
            {
                return false;
            }
            Items.Add(item);
            if (ObjectDB.instance != null && !ObjectDB.instance.m_items.Contains(item.ItemPrefab))
            {
                ObjectDB.instance.m_items.Add(item.ItemPrefab);
            }
            if (ZNetScene.instance != null && !ZNetScene.instance.m_prefabs.Contains(item.ItemPrefab))
            {
                ZNetScene.instance.m_prefabs.Add(item.ItemPrefab);
            }
            return true;
        }
    }

    public class LocalizationManager
    {
        internal static LocalizationManager s_instance;
        public static LocalizationManager Instance => s_instance ?? (s_instance = new LocalizationManager());

        private readonly CustomLocalization m_localization = new CustomLocalization();

        public CustomLocalization GetLocalization() => m_localization;
    }
}
