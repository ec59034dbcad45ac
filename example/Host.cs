// The host's part, which the loader (BepInEx) and the game do in play: a small world of the game's
// prefabs, the plug-in loaded as the loader does, the frame loop and the commands a user types.
// Program.cs and the tests both drive the plug-in through this one class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.InputSystem;
using Valheim.UI;

namespace ValSeeker.Example
{
    /// <summary>
    /// Each Host resets the engine, input and Jotunn state, then builds a fresh world, so a new
    /// Host replaces whatever an earlier one set up. It also becomes the one that ping sounds
    /// report to.
    /// </summary>
    public sealed class Host
    {
        /// <summary>Seconds of one frame; wait runs frames of this length.</summary>
        public const float Step = 0.05f;
        /// <summary>
        /// Smelling below turns this id into the skill type by taking its stable hash and making it
        /// non-negative. The level command and the experience readout in Observe both use that same
        /// value.
        /// </summary>
        public const string SkillId = "welveria.valseeker.smelling";

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Set to the most recently constructed Host. PingSound prints through it because a
        /// component's Awake has no other way to reach the host.
        /// </summary>
        private static Host s_current;

        /// <summary>Everything printed, in order; Output also gets each line as it comes.</summary>
        public readonly List<string> Lines = new List<string>();
        /// <summary>
        /// May be null. Print still records each line in Lines when it is.
        /// </summary>
        public Action<string> Output;

        public Player Player { get; private set; }
        public GameObject Plugin { get; private set; }
        public ItemDrop.ItemData RodItem { get; private set; }
        public Skills.SkillType Smelling => (Skills.SkillType)Math.Abs(SkillId.GetStableHashCode());

        /// <summary>
        /// Inactive root that every prefab hangs under, so prefab components stay dormant until the
        /// game copies them.
        /// </summary>
        private readonly GameObject m_prefabs;
        private readonly string m_configFolder;
        /// <summary>
        /// Place appends to this list. The number it prints is the list position plus one, which is
        /// what Zdo, break and pick expect.
        /// </summary>
        private readonly List<ZDO> m_placed = new List<ZDO>();
        /// <summary>
        /// Part count for each rock prefab name, made negative for packed (MineRock5) rocks. For
        /// example, MineRock_Tin gives 2 and rock4_copper gives -4.
        /// </summary>
        private readonly Dictionary<string, int> m_parts = new Dictionary<string, int>();
        /// <summary>
        /// Holds entries only for placed packed rocks: one health value per part, each starting at
        /// 50. Break rewrites this array in place.
        /// </summary>
        private readonly Dictionary<ZDO, float[]> m_health = new Dictionary<ZDO, float[]>();
        /// <summary>
        /// How many MessageHud messages have already been printed, so each message is printed
        /// exactly once across frames.
        /// </summary>
        private int m_shownMessages;
        /// <summary>
        /// These four fields hold the last state seen, so Observe prints changes rather than the
        /// same state every frame.
        /// </summary>
        private bool m_wheelOpen;
        private bool m_attack;
        private bool m_block;
        private float m_xp;

        /// <summary>Builds the world and, unless told not to, loads the plug-in into it.</summary>
        public Host(string language = "English", string configFolder = "BepInEx/config", Action<string> output = null,
            bool load = true)
        {
            Output = output;
            s_current = this;
            Engine.Reset();
            ZInput.Reset();
            Jotunn.Main.Reset();
            // Routes every log line into Print, with the level padded to seven characters, for
            // example "[Info   :BepInEx] text".
            ManualLogSource.Listener = (level, source, text) =>
                Print("[" + level.ToString().PadRight(7) + ":" + source + "] " + text);

            // Registered before any Material call, because Material looks shaders up by these
            // names.
            Shader.Register("Standard", "_MainTex", "_Color", "_BumpMap", "_MetallicGlossMap", "_EmissionMap",
                "_EmissionColor", "_Metallic", "_Glossiness");
            Shader.Register("Particles/Standard Unlit", "_MainTex", "_Color", "_EmissionColor");
            Shader.Register("Sprites/Default", "_MainTex", "_Color");

            // The game keeps its prefabs out of the world: nothing under this runs.
            m_prefabs = new GameObject("prefabs");
            m_prefabs.SetActive(false);

            GameObject main = new GameObject("_GameMain");
            ZNetScene scene = main.AddComponent<ZNetScene>();
            ObjectDB db = main.AddComponent<ObjectDB>();
            main.AddComponent<ZoneSystem>();
            main.AddComponent<ZNet>();
            main.AddComponent<Minimap>();
            main.AddComponent<MessageHud>();
            main.AddComponent<Chat>();
            new ZDOMan();
            new Localization().SetLanguage(language);
            // Every listed UI starts closed.
            foreach (string ui in Uis)
            {
                Ui(ui, false);
            }

            // The hover command later passes its typed number to this same call. The world starts
            // with -1.
            RadialConfigHelper.Point(-1);

            GameObject hud = new GameObject("hud");
            Hud hudComponent = hud.AddComponent<Hud>();
            hudComponent.m_hoverName = Child(hud, "hover").AddComponent<TMPro.TextMeshProUGUI>();
            hudComponent.m_radialMenu = Child(hud, "radial").AddComponent<RadialBase>();
            // Uses Prefab, so the element's template also sits under the inactive root.
            RadialData.SO.GroupElement = Prefab("GroupElement").AddComponent<GroupElement>();

            // Items: the rod's base and core, the recipe's other ingredients, the targets' items.
            GameObject club = Item("Club");
            club.AddComponent<BoxCollider>();
            GameObject model = Child(Child(club, "attach"), "default");
            model.transform.localPosition = new Vector3(0f, 0.1f, 0f);
            // A two-triangle mesh whose bounds run from -0.1 to 0.8 in y, positioned over the
            // club's attach point.
            model.AddComponent<MeshFilter>().sharedMesh = Box("club", new Vector3(-0.05f, -0.1f, -0.05f), new Vector3(0.05f, 0.8f, 0.05f));
            model.AddComponent<MeshRenderer>().sharedMaterials = new[] { Material("club_mat", "Standard") };

            GameObject core = Item("SurtlingCore");
            GameObject sparks = Child(core, "sparks");
            sparks.AddComponent<ParticleSystem>();
            sparks.AddComponent<MeshRenderer>().sharedMaterials = new[] { Material("sparks_mat", "Particles/Standard Unlit") };
            Child(core, "core").AddComponent<MeshRenderer>().sharedMaterials = new[] { Material("surtlingcore_mat", "Standard") };

            foreach (string name in new[] { "FineWood", "GreydwarfEye", "TinOre", "CopperOre", "SilverOre", "IronScrap",
                "Obsidian", "BlackMarble", "FlametalOreNew", "GoldOre", "Sulfur", "Thistle", "DragonEgg", "Guck", "Tar", "Cloudberry" })
            {
                Item(name);
            }

            // Deposits: points (pickables) and rocks whose parts are child colliders.
            Deposit("Pickable_Tin");
            Deposit("Pickable_Thistle");
            Rock("MineRock_Tin", false, new Vector3(1f, 0.5f, 0f), new Vector3(-1f, 0.5f, 0f));
            Rock("MineRock_Copper", false, new Vector3(1.5f, 0.5f, 0f), new Vector3(-1.5f, 0.5f, 0f), new Vector3(0f, 0.5f, 1.5f));
            Rock("rock4_copper", true, new Vector3(2f, 1f, 0f), new Vector3(-2f, 1f, 0f), new Vector3(0f, 1f, 2f), new Vector3(0f, 1f, -2f));
            Rock("silvervein", true, new Vector3(0f, 1f, 3f), new Vector3(0f, 1f, -3f));
            // Runs before the SE_Finder below is built, so the ping sound prefabs made by Sound
            // are children of the prefab root but never enter the scene's prefab list.
            foreach (Transform prefab in m_prefabs.transform)
            {
                scene.m_prefabs.Add(prefab.gameObject);
            }

            // The finder status effect gets one ping effect per distance band. Each one names a
            // prefab carrying PingSound, so playing it prints a line.
            db.m_StatusEffects.Add(new SE_Finder
            {
                m_pingEffectNear = Sound("sfx_ping_near"),
                m_pingEffectMed = Sound("sfx_ping_med"),
                m_pingEffectFar = Sound("sfx_ping_far")
            });

            // The local player, with an arm whose hand holds what is equipped.
            GameObject body = new GameObject("Player");
            body.AddComponent<Skills>();
            Player = body.AddComponent<Player>();
            GameObject arm = Child(body, "arm");
            arm.transform.localPosition = new Vector3(0.3f, 1.5f, 0f);
            GameObject hand = Child(arm, "hand");
            hand.transform.localPosition = new Vector3(0f, -0.6f, 0f);
            Player.m_rightHand = hand.transform;
            // Marks this player as the local one; the rest of the world checks against this
            // reference.
            Player.m_localPlayer = Player;
            Mouse.current = new Mouse();
            m_configFolder = configFolder;
            // With load false, a caller can prepare things, such as the config folder's contents,
            // and call Load itself later.
            if (load)
            {
                Load();
            }
        }

        // The loader: a plug-in is a component on its manager object, with its config under the
        // working folder; then the game's prefabs are announced, and the game runs a frame.
        public void Load()
        {
            // Set first, so the plug-in's config ends up under the folder given to the
            // constructor.
            Paths.ConfigPath = m_configFolder;
            Plugin = new GameObject("BepInEx_Manager");
            Plugin.AddComponent<SeekerPlugin>();
            PrefabManager.RaiseVanillaPrefabsAvailable();
            GameObject rod = ObjectDB.instance.GetItemPrefab(SeekerPlugin.RodPrefabName);
            // The player's own rod: a copy of the item, as a crafted one is.
            RodItem = rod != null ? rod.GetComponent<ItemDrop>().m_itemData.Clone() : null;

            // A single frame, matching Wait's minimum.
            Wait(Step);
        }

        // ------------------------------------------------------------------
        // the world

        private GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            // Passing false keeps local coordinates, so prefab positions are not shifted by the
            // parent.
            prefab.transform.SetParent(m_prefabs.transform, false);
            return prefab;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private GameObject Item(string name)
        {
            GameObject prefab = Prefab(name);
            ItemDrop drop = prefab.AddComponent<ItemDrop>();
            // Localization tokens come from the lowercased name. For example, SurtlingCore gives
            // "$item_surtlingcore" and "$item_surtlingcore_description".
            drop.m_itemData.m_shared.m_name = "$item_" + name.ToLowerInvariant();
            drop.m_itemData.m_shared.m_description = "$item_" + name.ToLowerInvariant() + "_description";
            drop.m_itemData.m_dropPrefab = prefab;
            // The art is not here: a blank icon stands in.
            drop.m_itemData.m_shared.m_icons = new[] { Sprite.Create(new Texture2D(32, 32, TextureFormat.RGBA32, false),
                new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f), 100f) };
            // Uses ObjectDB.instance; the constructor adds the ObjectDB component before any Item
            // call.
            ObjectDB.instance.m_items.Add(prefab);
            return prefab;
        }

        private static Material Material(string name, string shader)
        {
            return new Material(Shader.Find(shader)) { name = name };
        }

        private static Mesh Box(string name, Vector3 min, Vector3 max)
        {
            Mesh mesh = new Mesh { name = name };
            // Vertex 0 is min, 1 is max, and 2 and 3 are two mixed corners. Both triangles share
            // the edge 0–1, so RecalculateBounds spans exactly min to max.
            mesh.vertices = new[] { min, max, new Vector3(min.x, max.y, min.z), new Vector3(max.x, min.y, max.z) };
            mesh.triangles = new[] { 0, 2, 1, 0, 1, 3 };
            mesh.RecalculateBounds();
            return mesh;
        }

        private void Deposit(string name)
        {
            Prefab(name).AddComponent<SphereCollider>();
        }

        /// <summary>
        /// Packed rocks get a MineRock5 and a negative part count. Other rocks get a MineRock whose
        /// area root holds the part colliders. Every rock starts at 50 health.
        /// </summary>
        private void Rock(string name, bool packed, params Vector3[] parts)
        {
            GameObject rock = Prefab(name);
            GameObject area = Child(rock, "area");
            for (int i = 0; i < parts.Length; i++)
            {
                // Parts are named part0, part1 and so on, matching the part numbers used by break.
                Child(area, "part" + i).AddComponent<BoxCollider>().center = parts[i];
            }

            if (packed)
            {
                rock.AddComponent<MineRock5>().m_health = 50f;
            }
            else
            {
                MineRock mineRock = rock.AddComponent<MineRock>();
                mineRock.m_health = 50f;
                mineRock.m_areaRoot = area;
            }

            m_parts[name] = packed ? -parts.Length : parts.Length;
        }

        private EffectList Sound(string name)
        {
            Prefab(name).AddComponent<PingSound>();
            // Finds the prefab just created by name under the root and wraps it as the list's
            // single effect.
            return new EffectList { m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = m_prefabs.transform.Find(name).gameObject } } };
        }

        // On a ping prefab: says which one played when the game creates it.
        private sealed class PingSound : MonoBehaviour
        {
            private void Awake()
            {
                // Strips "(Clone)" from the instance name, so "sfx_ping_near(Clone)" prints as
                // "ping: sfx_ping_near".
                s_current?.Print("ping: " + name.Replace("(Clone)", ""));
            }
        }

        // ------------------------------------------------------------------
        // frames

        public void Print(string line)
        {
            Lines.Add(line);
            Output?.Invoke(line);
        }

        public void Wait(float seconds)
        {
            // The frame count is round(seconds / Step), but never less than one. For example, 1
            // second gives 20 frames, while 0.01 seconds or a negative time gives 1 frame.
            for (int frame = 0; frame < Mathf.Max(1, Mathf.RoundToInt(seconds / Step)); frame++)
            {
                Engine.RunFrame(Step);
                // Runs after every frame, so a state that flips and flips back within one Wait is
                // still reported.
                Observe();
            }
        }

        // Prints what the frame showed: messages, the wheel, what reached the game, experience.
        private void Observe()
        {
            if (MessageHud.instance != null)
            {
                // Continues from the last printed index, so only messages added since the previous
                // frame are printed.
                for (; m_shownMessages < MessageHud.instance.m_shown.Count; m_shownMessages++)
                {
                    var message = MessageHud.instance.m_shown[m_shownMessages];
                    Print("message (" + message.m_type + "): " + message.m_text);
                }
            }

            RadialBase radial = Hud.instance != null ? Hud.instance.m_radialMenu : null;
            bool open = radial != null && radial.Active;
            // The wheel's contents are printed only when it goes from closed to open, as "index
            // name (subtitle)" entries.
            if (open && !m_wheelOpen)
            {
                Print("wheel: " + string.Join(", ", radial.Elements.Select((e, i) => i + " " + e.Name + " (" + e.SubTitle + ")")));
            }
            else if (!open && m_wheelOpen)
            {
                Print("wheel closed");
            }

            m_wheelOpen = open;
            if (Player.m_attackHold != m_attack)
            {
                m_attack = Player.m_attackHold;
                Print(m_attack ? "attack reached the game" : "attack ended");
            }

            if (Player.m_blocking != m_block)
            {
                m_block = Player.m_blocking;
                Print(m_block ? "block reached the game" : "block ended");
            }

            Skills.Skill skill = Player.GetSkills()?.GetSkill(Smelling);
            float xp = skill != null ? skill.m_accumulator : 0f;
            // Only gains are printed, such as "Smelling +0.5 experience (1.25)". A drop, for
            // example after a level change, just resets the baseline silently.
            if (xp > m_xp)
            {
                Print("Smelling +" + F(xp - m_xp) + " experience (" + F(xp) + ")");
            }

            m_xp = xp;
        }

        // ------------------------------------------------------------------
        // commands

        public static string Help =>
            "place PREFAB X Y Z [YAW] | break N PART | pick N | learn ITEM | level L | move X Y Z | walk X Z | stand\n" +
            "equip | unequip | press BUTTON | release BUTTON | gamepad on|off | hover N | open UI | close UI\n" +
            "explore X Z RADIUS | set SECTION KEY VALUE | wait SECONDS | show | tooltip | unload | quit\n" +
            "BUTTON: Attack Block JoyAttack JoyBlock JoyRadialInteract JoyRadialClose Escape; UI: " + string.Join(" ", Uis);

        /// <summary>Runs one typed command; false when the host should stop.</summary>
        public bool Execute(string line)
        {
            // A null separator splits on any whitespace, and empty entries are dropped. A line of
            // only spaces gives no words and is skipped like a comment.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }

            try
            {
                // Only the command word is lowercased; prefab, item, button and config names must
                // match case.
                return Run(words[0].ToLowerInvariant(), words);
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException
                || ex is NullReferenceException)
            {
                Print("cannot read '" + line.Trim() + "': " + ex.Message);
                return true;
            }
        }

        private bool Run(string command, string[] w)
        {
            switch (command)
            {
                case "place":
                    // The yaw word is optional and defaults to 0.
                    Place(w[1], new Vector3(N(w[2]), N(w[3]), N(w[4])), w.Length > 5 ? N(w[5]) : 0f);
                    break;
                case "break":
                    Break(int.Parse(w[1], Invariant), int.Parse(w[2], Invariant));
                    break;
                case "pick":
                    // The number is the one place printed, counting from 1.
                    Placed(w[1]).Set(ZDOVars.s_picked, true);
                    Print("#" + w[1] + " picked");
                    break;
                case "learn":
                    Player.AddKnownItem(ObjectDB.instance.GetItemPrefab(w[1]).GetComponent<ItemDrop>().m_itemData);
                    Print("the player knows " + w[1]);
                    break;
                case "level":
                    Player.GetSkills().SetSkillLevel(Smelling, N(w[1]));
                    // Echoes the text as typed, not the parsed value.
                    Print("Smelling level " + w[1]);
                    break;
                case "move":
                    Player.transform.position = new Vector3(N(w[1]), N(w[2]), N(w[3]));
                    Print("the player stands at " + Player.transform.position);
                    break;
                case "walk":
                    // Only the direction counts: "walk 3 4" and "walk 6 8" both give (0.6, 0,
                    // 0.8). "walk 0 0" normalizes to zero, which stops the player like stand.
                    Player.m_inputMoveDir = new Vector3(N(w[1]), 0f, N(w[2])).normalized;
                    break;
                case "stand":
                    Player.m_inputMoveDir = Vector3.zero;
                    break;
                case "equip":
                    Player.EquipItem(RodItem);
                    break;
                case "unequip":
                    Player.UnequipItem(RodItem);
                    break;
                case "press":
                case "release":
                    Button(w[1], command == "press");
                    break;
                case "gamepad":
                    ZInput.SetGamepadActive(w[1] == "on");
                    break;
                case "hover":
                    RadialConfigHelper.Point(int.Parse(w[1], Invariant));
                    break;
                case "open":
                case "close":
                    Ui(w[1], command == "open");
                    break;
                case "explore":
                    Minimap.instance.Explore(new Vector3(N(w[1]), 0f, N(w[2])), N(w[3]));
                    break;
                case "set":
                    // Words after the key are rejoined with single spaces, so values containing
                    // spaces survive, though runs of spaces collapse. An unknown section or key
                    // makes the indexer return null.
                    Plugin.GetComponent<SeekerPlugin>().Config[w[1], w[2]].SetSerializedValue(string.Join(" ", w.Skip(3)));
                    // Reads the entry back, so a rejected or clamped value shows what was actually
                    // kept.
                    Print(w[1] + "." + w[2] + " = " + Plugin.GetComponent<SeekerPlugin>().Config[w[1], w[2]].GetSerializedValue());
                    break;
                case "wait":
                    Wait(N(w[1]));
                    break;
                case "show":
                    Show();
                    break;
                case "tooltip":
                    Print("tooltip: " + ItemDrop.ItemData.GetTooltip(RodItem, 1, false, 1f, -1, false).Replace("\n", " / "));
                    break;
                case "unload":
                    UnityEngine.Object.DestroyImmediate(Plugin);
                    Print("plug-in unloaded");
                    break;
                case "quit":
                case "exit":
                    return false;
                default:
                    Print(Help);
                    break;
            }

            return true;
        }

        private static float N(string text)
        {
            // Invariant culture, so "1.5" parses on any machine and "1,5" throws FormatException.
            return float.Parse(text, NumberStyles.Float, Invariant);
        }

        private static string F(float value)
        {
            return value.ToString("0.##", Invariant);
        }

        private ZDO Placed(string number)
        {
            return Zdo(int.Parse(number, Invariant));
        }

        /// <summary>The world object of a placed deposit, by the number place printed.</summary>
        public ZDO Zdo(int number)
        {
            // Numbers count from 1. A number of 0 or one beyond Count throws
            // ArgumentOutOfRangeException.
            return m_placed[number - 1];
        }

        public void Place(string prefab, Vector3 position, float yaw)
        {
            if (ZNetScene.instance.GetPrefab(prefab) == null)
            {
                // Checked before a world object is created, so a bad name leaves m_placed
                // unchanged.
                throw new ArgumentException("no prefab " + prefab);
            }

            // The world object is keyed by the stable hash of the prefab name, and the yaw turns
            // it about the vertical axis in degrees.
            ZDO zdo = ZDOMan.instance.CreateNewZDO(position, prefab.GetStableHashCode());
            zdo.SetRotation(Quaternion.Euler(0f, yaw, 0f));
            m_placed.Add(zdo);
            if (m_parts.TryGetValue(prefab, out int parts) && parts < 0)
            {
                // For example, a placed rock4_copper (-4 parts) gets [50, 50, 50, 50].
                m_health[zdo] = Enumerable.Repeat(50f, -parts).ToArray();
            }

            // The turn is mentioned only when the yaw is non-zero.
            Print("#" + m_placed.Count + " " + prefab + " at " + position + (yaw != 0f ? " turned " + F(yaw) : ""));
        }

        // A MineRock keeps each part's health under its own key; a MineRock5 packs them all in one.
        public void Break(int number, int part)
        {
            ZDO zdo = Zdo(number);
            if (m_health.TryGetValue(zdo, out float[] health))
            {
                // A part outside the array throws IndexOutOfRangeException before anything is
                // written. For example, part 2 of rock4_copper leaves [50, 50, 0, 50].
                health[part] = 0f;
                ZPackage package = new ZPackage();
                package.Write(health.Length);
                foreach (float value in health)
                {
                    package.Write(value);
                }

                // The packed layout is the count followed by each value, stored as one Base64
                // string.
                zdo.Set(ZDOVars.s_health, package.GetBase64());
            }
            else
            {
                // For example, part 1 is stored under "Health1". Nothing checks here that the part
                // exists.
                zdo.Set("Health" + part, 0f);
            }

            Print("#" + number + " part " + part + " broken");
        }

        private static void Button(string name, bool pressed)
        {
            // Escape is a raw key, not a named button, so it skips SetButton.
            if (name == "Escape")
            {
                ZInput.SetKey(KeyCode.Escape, pressed);
                return;
            }

            ZInput.SetButton(name, pressed);
            // The game binds Attack to the left mouse button.
            if (name == "Attack")
            {
                Mouse.current.leftButton.Press(pressed);
            }
        }

        /// <summary>
        /// The constructor closes each of these, and Help lists them for the open and close
        /// commands.
        /// </summary>
        private static readonly string[] Uis = { "inventory", "menu", "console", "text", "map", "store", "build", "chat" };

        private static void Ui(string name, bool open)
        {
            switch (name)
            {
                case "inventory": InventoryGui.s_visible = open; break;
                case "menu": Menu.s_visible = open; break;
                case "console": global::Console.s_visible = open; break;
                case "text": TextInput.s_visible = open; break;
                case "map": Minimap.s_open = open; break;
                case "store": StoreGui.s_visible = open; break;
                case "build": Hud.s_pieceSelectionVisible = open; break;
                case "chat": Chat.instance.m_hasFocus = open; break;
                // Caught by Execute, so "open foo" prints an error.
                default: throw new ArgumentException("no UI " + name);
            }
        }

        // What the player sees: the HUD line, which way the player and the rod point, the tip's glow.
        public void Show()
        {
            // A null hover text prints as empty, and line breaks become " / ".
            Print("hud: " + (Hud.instance.m_hoverName.text ?? "").Replace("\n", " / "));
            Vector3 facing = Player.transform.rotation * Vector3.forward;
            Print("facing: " + F(Yaw(facing)) + " deg");
            // Found only while the rod's visual is under the player, that is while it is equipped.
            SeekerVisual visual = Player.GetComponentInChildren<SeekerVisual>();
            if (visual == null)
            {
                Print("rod: not in hand");
                return;
            }

            Print("rod aim: " + (visual.transform.rotation * Vector3.up));
            Light light = visual.GetComponentInChildren<Light>();
            Print("tip: colour " + light.color + ", intensity " + F(light.intensity) + ", range " + F(light.range) + " m");
            // Passing true also finds an inactive beam. It prints "off" when it is absent or
            // disabled.
            LineRenderer beam = visual.GetComponentInChildren<LineRenderer>(true);
            Print(beam != null && beam.enabled
                ? "beam: " + beam.GetPosition(0) + " to " + beam.GetPosition(1)
                : "beam: off");
        }

        public static float Yaw(Vector3 direction)
        {
            // Atan2(x, z) measures from +z toward +x. For example, +z gives 0, +x gives 90, -x
            // gives -90 and -z gives 180.
            return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        }
    }
}
