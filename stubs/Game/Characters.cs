// Stand-in for the game's characters (Character, Player, Skills): not the game, only what the plug-in calls plus the host's set-up members.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public Vector3 m_moveDir;
    public string m_emote = "";
    // STAND-IN ONLY: the host kills or revives the character.
    public bool m_dead;
    // Degrees per second (the stand-in snaps, so this is only passed along).
    public float m_turnSpeed = 300f;

    // Where the character turns to while the camera rotates it.
    private Quaternion m_lookYaw = Quaternion.identity;

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
    }

    public bool InEmote() => !string.IsNullOrEmpty(m_emote);
    public bool IsDead() => m_dead;
    public Vector3 GetMoveDir() => m_moveDir;

    public virtual void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
    }

    public virtual Skills GetSkills() => null;

    // True when the character turns with the camera (to m_lookYaw) instead of along its movement.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool AlwaysRotateCamera() => false;

    private void StopEmote()
    {
        m_emote = "";
    }

    // The frame's turning, for subclasses (UpdateRotation is private, as in the game).
    protected void UpdateFacing(float dt)
    {
        UpdateRotation(m_turnSpeed, dt);
    }

    protected void EndEmote() => StopEmote();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRotation(float turnSpeed, float dt)
    {
        if (AlwaysRotateCamera())
        {
            transform.rotation = m_lookYaw;
            return;
        }

        Vector3 flat = m_moveDir;
        flat.y = 0f;
        if (flat.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(flat.normalized);
        }
    }
}

public class Player : Character
{
    public static Player m_localPlayer;

    public Skills m_skills;
    public ItemDrop.ItemData m_rightItem;

    // STAND-IN ONLY: what the user steers (passed to SetControls each frame).
    public Vector3 m_inputMoveDir;
    // STAND-IN ONLY: where an equipped item's "attach" copy hangs.
    public Transform m_rightHand;
    // STAND-IN ONLY: the hung copy of the equipped item's "attach" child.
    public GameObject m_rightItemInstance;

    // STAND-IN ONLY: what reached SetControls on the last call (the host reads these).
    public bool m_attack;
    public bool m_attackHold;
    public bool m_block;
    public bool m_blocking;

    private readonly HashSet<string> m_knownMaterial = new HashSet<string>();

    private void Awake()
    {
        m_skills = GetComponent<Skills>();
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(m_localPlayer, this))
        {
            m_localPlayer = null;
        }
    }

    // The local player reads the buttons; every player passes its controls on and turns.
    private void Update()
    {
        bool local = ReferenceEquals(m_localPlayer, this);
        bool attack = local && (ZInput.GetButtonDown("Attack") || ZInput.GetButtonDown("JoyAttack"));
        bool attackHold = local && (ZInput.GetButton("Attack") || ZInput.GetButton("JoyAttack"));
        bool block = local && (ZInput.GetButtonDown("Block") || ZInput.GetButtonDown("JoyBlock"));
        bool blockHold = local && (ZInput.GetButton("Block") || ZInput.GetButton("JoyBlock"));
        SetControls(m_inputMoveDir, attack, attackHold, false, false, block, blockHold, false, false, false, false, false);
        UpdateFacing(Time.deltaTime);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold,
        bool block, bool blockHold, bool jump, bool crouch, bool run, bool autoRun, bool dodge)
    {
        m_moveDir = movedir;
        m_attack = attack;
        m_attackHold = attackHold;
        m_block = block;
        m_blocking = blockHold;
        if (movedir != Vector3.zero && InEmote())
        {
            EndEmote();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool AlwaysRotateCamera() => false;

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance != null)
        {
            MessageHud.instance.ShowMessage(type, msg, amount, icon);
        }
    }

    public override Skills GetSkills()
    {
        if (m_skills == null)
        {
            m_skills = GetComponent<Skills>();
        }

        return m_skills;
    }

    public override void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
        Skills skills = GetSkills();
        if (skills != null)
        {
            skills.RaiseSkill(skill, value);
        }
    }

    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem;

    public bool IsKnownMaterial(string name) => m_knownMaterial.Contains(name);

    public void AddKnownItem(ItemDrop.ItemData item) => m_knownMaterial.Add(item.m_shared.m_name);

    public bool StartEmote(string emote, bool oneshot = true)
    {
        m_emote = emote;
        return true;
    }

    // Takes the item in the right hand and hangs a copy of its prefab's "attach" child under the hand.
    public void EquipItem(ItemDrop.ItemData item)
    {
        RemoveRightItemInstance();
        m_rightItem = item;
        Transform attach = item != null && item.m_dropPrefab != null ? item.m_dropPrefab.transform.Find("attach") : null;
        if (attach != null && m_rightHand != null)
        {
            m_rightItemInstance = UnityEngine.Object.Instantiate(attach.gameObject, m_rightHand);
        }
    }

    public void UnequipItem(ItemDrop.ItemData item)
    {
        if (item != null && item == m_rightItem)
        {
            m_rightItem = null;
            RemoveRightItemInstance();
        }
    }

    private void RemoveRightItemInstance()
    {
        if (m_rightItemInstance != null)
        {
            UnityEngine.Object.Destroy(m_rightItemInstance);
        }

        m_rightItemInstance = null;
    }
}

public class Skills : MonoBehaviour
{
    public enum SkillType
    {
        None = 0,
        Swords,
        Knives,
        Clubs,
        Polearms,
        Spears,
        Blocking,
        Axes,
        Bows,
        Unarmed,
        Pickaxes,
        WoodCutting,
        Jump,
        Sneak,
        Run,
        Swim,
        Fishing
    }

    [Serializable]
    public class SkillDef
    {
        public SkillType m_skill = SkillType.None;
        public string m_description = "";
        public Sprite m_icon;
        public float m_increseStep = 1f;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
        public float m_accumulator;

        public Skill(SkillDef info)
        {
            m_info = info;
        }
    }

    // Skills every Skills component knows (custom ones arrive through RegisterSkill).
    private static readonly Dictionary<SkillType, SkillDef> s_registered = new Dictionary<SkillType, SkillDef>();

    private readonly Dictionary<SkillType, Skill> m_skillData = new Dictionary<SkillType, Skill>();

    // STAND-IN ONLY: what Jotunn's skill manager calls so that every Skills knows the skill.
    public static void RegisterSkill(SkillDef def)
    {
        s_registered[def.m_skill] = def;
    }

    public float GetSkillLevel(SkillType skillType)
    {
        return m_skillData.TryGetValue(skillType, out Skill skill) ? skill.m_level : 0f;
    }

    // Adds factor times the skill's step to its experience; an unknown skill only warns.
    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        Skill skill = GetSkill(skillType);
        if (skill == null)
        {
            Debug.LogWarning("Skills: unknown skill " + (int)skillType);
            return;
        }

        skill.m_accumulator += factor * skill.m_info.m_increseStep;
    }

    // STAND-IN ONLY: the skill's state (made on first use for a known skill; null for an unknown one).
    public Skill GetSkill(SkillType skillType)
    {
        if (m_skillData.TryGetValue(skillType, out Skill skill))
        {
            return skill;
        }

        if (!s_registered.TryGetValue(skillType, out SkillDef def))
        {
            return null;
        }

        skill = new Skill(def);
        m_skillData[skillType] = skill;
        return skill;
    }

    // STAND-IN ONLY: the host sets a level (an unregistered skill gets a plain definition).
    public void SetSkillLevel(SkillType skillType, float level)
    {
        Skill skill = GetSkill(skillType);
        if (skill == null)
        {
            skill = new Skill(new SkillDef { m_skill = skillType });
            m_skillData[skillType] = skill;
        }

        skill.m_level = level;
    }
}
