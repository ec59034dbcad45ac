// Stand-in for the game's item and effect classes (ObjectDB, ItemDrop, StatusEffect, EffectList, mine rocks): not the game, only what the plug-in calls plus the host's set-up members.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public GameObject GetItemPrefab(string name)
    {
        foreach (GameObject item in m_items)
        {
            if (item != null && item.name == name)
            {
                return item;
            }
        }

        return null;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();
        // The prefab the item was made from; an equipped item hangs a copy of its "attach" child.
        public GameObject m_dropPrefab;

        // STAND-IN ONLY: a copy for the host to hand to a player (shared data shared, custom data copied).
        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }

        // The item's localized description (the plug-in's patch appends its lines).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride = -1, bool showExtra = false)
        {
            return Localization.instance.Localize(item.m_shared.m_description);
        }

        public enum ItemType
        {
            None,
            Material,
            Consumable,
            OneHandedWeapon,
            Bow,
            Shield,
            Helmet,
            Chest,
            Ammo,
            Legs,
            TwoHandedWeapon,
            Torch,
            Trophy,
            Misc,
            Utility,
            Tool
        }

        public enum AnimationState
        {
            Unarmed,
            OneHanded,
            TwoHandedClub,
            Bow,
            Shield,
            Torch,
            Atgeir,
            FishingRod
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public Sprite[] m_icons = new Sprite[0];
            public ItemType m_itemType = ItemType.Misc;
            public AnimationState m_animationState = AnimationState.OneHanded;
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public int m_variants;
            public float m_weight = 1f;
            public int m_value;
            public string m_dlc = "";
            public bool m_teleportable = true;
            public bool m_questItem;
            public bool m_useDurability;
            public int m_toolTier;
            public HitData.DamageTypes m_damages;
            public float m_attackForce;
            public float m_backstabBonus = 1f;
            public float m_blockPower;
            public bool m_blockable;
            public StatusEffect m_attackStatusEffect;
            public StatusEffect m_equipStatusEffect;
            public string m_setName = "";
            public float m_movementModifier;
            public bool m_alwaysRotate;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
        }
    }
}

public class HitData
{
    [Serializable]
    public struct DamageTypes
    {
        public float m_damage;
    }
}

[Serializable]
public class Attack
{
    public string m_attackAnimation = "";
    public AttackType m_attackType = AttackType.Horizontal;

    public enum AttackType
    {
        Horizontal,
        Vertical,
        Projectile,
        None,
        Area
    }
}

// A plain class here (the game keeps these as assets); shared, never deep-copied.
public class StatusEffect
{
    public string name = "";
}

// The wishbone's finder effect: ping intervals and sounds.
public class SE_Finder : StatusEffect
{
    public float m_closeFrequency = 1f;
    public float m_distantFrequency = 5f;
    public EffectList m_pingEffectNear = new EffectList();
    public EffectList m_pingEffectMed = new EffectList();
    public EffectList m_pingEffectFar = new EffectList();
}

[Serializable]
public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }

    // Makes a copy of each enabled prefab at the position (parented when a parent is given).
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        var created = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            if (effect == null || !effect.m_enabled || effect.m_prefab == null)
            {
                continue;
            }

            GameObject copy = baseParent != null
                ? UnityEngine.Object.Instantiate(effect.m_prefab, baseParent)
                : UnityEngine.Object.Instantiate(effect.m_prefab);
            copy.transform.position = basePos;
            copy.transform.rotation = baseRot;
            if (scale != 1f)
            {
                copy.transform.localScale = new Vector3(scale, scale, scale);
            }

            created.Add(copy);
        }

        return created.ToArray();
    }
}

// A rock whose parts are child colliders; each part's health is the ZDO float "Health" + index.
public class MineRock : MonoBehaviour
{
    public float m_health = 2f;
    public GameObject m_areaRoot;
}

// A rock whose parts' health is a ZPackage { int count; float health * count } stored as base64 under ZDOVars.s_health.
public class MineRock5 : MonoBehaviour
{
    public float m_health = 2f;
}
