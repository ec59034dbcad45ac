/*
 * Adds a craftable rod item made from a cloned vanilla club, along with its configuration, a
 * skill, English and Turkish text, and two Harmony patches. Awake binds the settings, builds the
 * icon, registers the skill and subscribes CreateRod to the vanilla-prefab event. CreateRod then
 * runs once: it measures the club body, strips its visuals, attaches a new shaft and glowing tip,
 * rewrites the shared item data and registers a workbench recipe. Each frame, Update passes the
 * delta time to SeekerRod.Update. The two patch classes append text from SeekerRod to the
 * crosshair hover label and to the rod's tooltip.
 */
using System;
using System.Globalization;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace ValSeeker
{
    /// <summary>
    /// Jotunn checks this on connection: every peer must have the plugin, and their versions must
    /// match down to the minor number.
    /// </summary>
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public class SeekerPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony id, so UnpatchSelf in OnDestroy removes only the patches made
        /// under this id.
        /// </summary>
        public const string ModGuid = "welveria.valseeker";
        public const string ModName = "ValSeeker";
        public const string ModVersion = "1.0.0";

        public const string RodPrefabName = "SeekerRod";
        /// <summary>
        /// Token written into m_name; AddLocalizations defines its text under the same key without
        /// the leading $.
        /// </summary>
        public const string ItemToken = "$item_seekerrod";

        private const string BaseItemName = "Club";
        /// <summary>
        /// Serves twice: it is the prefab the emissive core material is taken from, and it is a
        /// recipe ingredient.
        /// </summary>
        private const string GlowDonorName = "SurtlingCore";

        /// <summary>
        /// Static so that the static helpers here can log; it is assigned first thing in Awake.
        /// </summary>
        internal static ManualLogSource Log;

        /// <summary>
        /// Internal statics so other classes in the assembly can read the settings; all of them
        /// stay null until Awake has bound them.
        /// </summary>
        internal static ConfigEntry<float> RadiusBase;
        internal static ConfigEntry<float> RadiusPerLevel;
        internal static ConfigEntry<float> MaxRadius;
        internal static ConfigEntry<float> ScanInterval;
        internal static ConfigEntry<float> HoldToOpen;
        internal static ConfigEntry<bool> ShowHints;
        internal static ConfigEntry<bool> Beam;
        internal static ConfigEntry<bool> Sounds;
        internal static ConfigEntry<float> XpPerFind;
        internal static ConfigEntry<float> XpPerTick;
        internal static ConfigEntry<float> XpTickSeconds;
        internal static ConfigEntry<float> FindDistance;
        internal static ConfigEntry<bool> RequireKnownResource;
        internal static ConfigEntry<bool> RequireExploredMap;

        private Harmony m_harmony;

        private void Awake()
        {
            // Set before anything else so that failures in the later steps can be logged.
            Log = Logger;

            // AcceptableValueRange makes BepInEx clamp values read from the file, so a RadiusBase
            // of 1000 in the file is read as 512.
            RadiusBase = Config.Bind("Range", "RadiusBase", 40f,
                new ConfigDescription("Seeking range in metres at Smelling level 0.", new AcceptableValueRange<float>(5f, 512f)));
            RadiusPerLevel = Config.Bind("Range", "RadiusPerLevel", 1f,
                new ConfigDescription("Metres of range every Smelling level adds.", new AcceptableValueRange<float>(0f, 10f)));
            // Only its own range is enforced here; nothing checks that MaxRadius is at least
            // RadiusBase.
            MaxRadius = Config.Bind("Range", "MaxRadius", 128f,
                new ConfigDescription("Upper limit of the range. The game only knows the world about 128 m (2 zones) around a player, " +
                    "so a larger value only helps with a higher simulation distance.", new AcceptableValueRange<float>(5f, 512f)));
            ScanInterval = Config.Bind("Range", "ScanInterval", 0.5f,
                new ConfigDescription("Seconds between two looks for the nearest deposit while seeking.", new AcceptableValueRange<float>(0.1f, 5f)));
            HoldToOpen = Config.Bind("Controls", "HoldToOpen", 0.15f,
                new ConfigDescription("Seconds the attack button must be held before the resource picker opens.", new AcceptableValueRange<float>(0f, 2f)));
            ShowHints = Config.Bind("Controls", "ShowHints", true, "Show a short reminder of the buttons when the rod is equipped.");
            Beam = Config.Bind("Controls", "Beam", true, "Draw a short beam of light from the core towards the deposit while seeking.");
            Sounds = Config.Bind("Controls", "Sounds", true, "Play the wishbone pings while seeking (faster the closer the deposit is).");
            XpPerFind = Config.Bind("Smelling", "XpPerFind", 5f,
                new ConfigDescription("Smelling experience for reaching a deposit the rod led you to (once per deposit).", new AcceptableValueRange<float>(0f, 100f)));
            XpPerTick = Config.Bind("Smelling", "XpPerTick", 0.5f,
                new ConfigDescription("Smelling experience every XpTickSeconds while the rod is pointing at a deposit.", new AcceptableValueRange<float>(0f, 100f)));
            XpTickSeconds = Config.Bind("Smelling", "XpTickSeconds", 5f,
                new ConfigDescription("Seconds between two experience ticks while seeking.", new AcceptableValueRange<float>(1f, 60f)));
            FindDistance = Config.Bind("Smelling", "FindDistance", 6f,
                new ConfigDescription("Distance in metres at which a deposit counts as found.", new AcceptableValueRange<float>(1f, 30f)));
            RequireKnownResource = Config.Bind("Discovery", "RequireKnownResource", true,
                "The picker only lists resources you have already found: the item must be a known material (you picked one up " +
                "before). The first deposit of a kind still has to be found on foot.");
            RequireExploredMap = Config.Bind("Discovery", "RequireExploredMap", false,
                "The rod only finds deposits inside map areas you have already uncovered.");

            // SeekerTargets binds its own entries into the same config file.
            SeekerTargets.Bind(Config);

            AddLocalizations();
            // Must run before the skill config and before CreateRod, since both read
            // RodAssets.Icon.
            RodAssets.BuildIcon();

            // The skill id returned by Jotunn is kept in SeekerRod.Skill.
            SeekerRod.Skill = SkillManager.Instance.AddSkill(new SkillConfig
            {
                Identifier = "welveria.valseeker.smelling",
                Name = "$skill_smelling",
                Description = "$skill_smelling_desc",
                Icon = RodAssets.Icon,
                IncreaseStep = 1f
            });

            // Vanilla prefabs cannot be cloned yet during Awake, so the rod is built when Jotunn
            // raises this event.
            PrefabManager.OnVanillaPrefabsAvailable += CreateRod;

            m_harmony = new Harmony(ModGuid);
            try
            {
                // Scans the whole assembly for HarmonyPatch classes, including the two at the end
                // of this file. On failure the error is logged and the plugin keeps running
                // without the patches.
                m_harmony.PatchAll(typeof(SeekerPlugin).Assembly);
            }
            catch (Exception ex)
            {
                Log.LogError("Harmony patching failed (the rod will swing instead of seeking): " + ex);
            }
        }

        private void Update()
        {
            try
            {
                // Catching here means the first exception sets enabled to false, which stops Unity
                // calling Update from then on, while the patches stay active.
                SeekerRod.Update(Time.deltaTime);
            }
            catch (Exception ex)
            {
                Log.LogError("Seeker Rod disabled after an error: " + ex);
                enabled = false;
            }
        }

        private void OnDestroy()
        {
            // Null-conditional because Awake may not have reached the Harmony construction.
            m_harmony?.UnpatchSelf();
        }

        // ------------------------------------------------------------------
        // items

        private void CreateRod()
        {
            try
            {
                // Jotunn clones the club under the new prefab name. If the clone is null or has no
                // ItemDrop, the method returns early, and the finally block still unsubscribes.
                GameObject rod = PrefabManager.Instance.CreateClonedPrefab(RodPrefabName, BaseItemName);
                if (rod == null || rod.GetComponent<ItemDrop>() == null)
                {
                    Log.LogError("Vanilla prefab '" + BaseItemName + "' not found, the Seeker Rod was not created.");
                    return;
                }

                // Dumps the clone's hierarchy with its component names, only at debug log level.
                Log.LogDebug("Seeker Rod is built from:\n" + Describe(rod.transform, 0));

                // Where the vanilla club body sits, and which way it points.
                Transform donor = rod.transform.Find("attach");
                // If the club has no usable mesh, the defaults are returned: up and 0.9 m.
                MeasureDonor(rod, donor, out Vector3 donorAxis, out float donorLength);
                // With no required property, the first textured, non-particle material of the club
                // is used. The core material additionally needs _EmissionColor, and stays null if
                // the donor prefab or such a material is missing.
                Material shaftMaterial = FindMaterial(rod, null);
                GameObject glowBase = PrefabManager.Instance.GetPrefab(GlowDonorName);
                Material glowMaterial = glowBase != null ? FindMaterial(glowBase, "_EmissionColor") : null;
                Log.LogInfo("Seeker Rod materials: shaft from " + (shaftMaterial != null
                    ? shaftMaterial.name + " (" + shaftMaterial.shader.name + ")" : "Standard")
                    + ", core from " + (glowMaterial != null
                    ? glowMaterial.name + " (" + glowMaterial.shader.name + ")" : "the shaft"));
                // Must come before AddVisual, which reads the meshes, materials and Length that
                // RodAssets builds from these inputs; either material may be null here.
                RodAssets.Build(shaftMaterial, glowMaterial, donorLength);

                // Vanilla body off, own shaft and glowing ball in its place.
                bool hasModelOutside = HasModelOutside(rod.transform, donor);
                StripVisuals(rod, donor);
                if (donor != null)
                {
                    // The new shaft goes where the club body was, turned along the measured axis.
                    AddVisual(donor, donorAxis, rod.layer);
                }

                // A second copy goes under the root when there is no attach child, or when club
                // meshes sat outside it; with an attach child and outside meshes, both copies
                // exist.
                if (donor == null || hasModelOutside)
                {
                    AddVisual(rod.transform, donorAxis, rod.layer);
                }

                // Item data.
                ItemDrop.ItemData.SharedData data = rod.GetComponent<ItemDrop>().m_itemData.m_shared;
                data.m_name = ItemToken;
                data.m_description = "$item_seekerrod_desc";
                data.m_icons = new[] { RodAssets.Icon };
                data.m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon;
                data.m_animationState = ItemDrop.ItemData.AnimationState.OneHanded;
                data.m_maxStackSize = 1;
                data.m_maxQuality = 1;
                data.m_variants = 0;
                data.m_weight = 1.0f;
                data.m_value = 0;
                data.m_dlc = "";
                data.m_teleportable = true;
                data.m_questItem = false;
                data.m_useDurability = false;
                data.m_toolTier = 0;
                // default zeroes every damage type at once.
                data.m_damages = default;
                data.m_attackForce = 0f;
                data.m_backstabBonus = 1f;
                data.m_blockPower = 0f;
                data.m_blockable = true;
                data.m_attackStatusEffect = null;
                data.m_equipStatusEffect = null;
                data.m_setName = "";
                data.m_movementModifier = 0f;
                data.m_alwaysRotate = false;
                data.m_attack.m_attackAnimation = "";
                data.m_attack.m_attackType = Attack.AttackType.None;
                data.m_secondaryAttack.m_attackAnimation = "";

                // Recipe at a level 2 workbench.
                CustomItem item = new CustomItem(rod, false, new ItemConfig
                {
                    CraftingStation = "piece_workbench",
                    MinStationLevel = 2,
                    Amount = 1,
                    Requirements = new[]
                    {
                        new RequirementConfig("FineWood", 4, 0, true),
                        new RequirementConfig(GlowDonorName, 1, 0, true),
                        new RequirementConfig("GreydwarfEye", 3, 0, true)
                    }
                });
                ItemManager.Instance.AddItem(item);

                // Invariant culture keeps the decimal point fixed, so a length of 0.9 is logged as
                // "0.90" whatever the system locale.
                Log.LogInfo("Seeker Rod registered (" + RodPrefabName + ", " + donorLength.ToString("0.00", CultureInfo.InvariantCulture)
                    + " m along " + donorAxis + ").");
            }
            catch (Exception ex)
            {
                Log.LogError("Failed to create the Seeker Rod: " + ex);
            }
            finally
            {
                // Runs on every path, including the early return and exceptions, so a later raise
                // of the event cannot build a second prefab.
                PrefabManager.OnVanillaPrefabsAvailable -= CreateRod;
            }
        }

        // ------------------------------------------------------------------
        // the rod's own visual

        // Measures the vanilla club along its longest local axis.
        private static void MeasureDonor(GameObject prefab, Transform attach, out Vector3 axis, out float length)
        {
            // Defaults kept when there is no mesh or when the measured tip is too close to the
            // host origin.
            axis = Vector3.up;
            length = 0.9f;

            // Falls back to the prefab root when there is no attach child.
            Transform hostRoot = attach != null ? attach : prefab.transform;
            // Only the first mesh found, inactive ones included, is measured.
            MeshFilter filter = hostRoot.GetComponentInChildren<MeshFilter>(true);
            if (filter == null || filter.sharedMesh == null)
            {
                return;
            }

            Bounds b = filter.sharedMesh.bounds;
            Vector3 size = b.size;
            // Index of the largest bounds dimension; ties favour x, then y. For a size of (0.1,
            // 0.9, 0.2) it picks 1.
            int longest = size.x >= size.y && size.x >= size.z ? 0 : (size.y >= size.z ? 1 : 2);
            Vector3 tip = b.center;
            // The tip is the bounds extreme farther from the mesh origin along that axis; the
            // other coordinates stay at the center. With min.y -0.1 and max.y 0.8, tip.y becomes
            // 0.8.
            tip[longest] = Mathf.Abs(b.max[longest]) >= Mathf.Abs(b.min[longest]) ? b.max[longest] : b.min[longest];

            // Going through world space expresses the tip in the host's local frame, the same
            // frame the visual holder is parented into.
            Vector3 world = filter.transform.TransformPoint(tip);
            Vector3 local = hostRoot.InverseTransformPoint(world);
            // Under 0.2 m the direction would be unreliable, so the defaults stay.
            if (local.magnitude < 0.2f)
            {
                return;
            }

            axis = local.normalized;
            // A tip 1.5 m out gives a length of 1.2; one at 0.5 m passes the check above and
            // becomes 0.7.
            length = Mathf.Clamp(local.magnitude, 0.7f, 1.2f);
        }

        private static Material FindMaterial(GameObject source, string requiredProperty)
        {
            // Renderers are walked in hierarchy order, inactive ones included, and the first
            // material passing all checks wins; null means none qualified.
            foreach (MeshRenderer renderer in source.GetComponentsInChildren<MeshRenderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    // Materials without a main texture cannot carry the shaft look, so they are
                    // skipped.
                    if (material == null || material.shader == null || !material.HasProperty("_MainTex"))
                    {
                        continue;
                    }

                    // Case-insensitive substring test, so any shader whose name contains
                    // "particle" is rejected.
                    if (material.shader.name.IndexOf("Particle", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        continue;
                    }

                    if (requiredProperty == null || material.HasProperty(requiredProperty))
                    {
                        return material;
                    }
                }
            }

            return null;
        }

        // True when the prefab has model parts that are not inside the attach subtree.
        private static bool HasModelOutside(Transform root, Transform attach)
        {
            // IsChildOf is also true for attach itself. With a null attach, any renderer counts as
            // outside; with no renderers at all, the result is false.
            foreach (MeshRenderer renderer in root.GetComponentsInChildren<MeshRenderer>(true))
            {
                if (attach == null || !renderer.transform.IsChildOf(attach))
                {
                    return true;
                }
            }

            return false;
        }

        // Destroys the vanilla visuals of the cloned prefab; children that carry a collider stay.
        private static void StripVisuals(GameObject prefab, Transform attach)
        {
            // Candidates are gathered first and destroyed after the scan, so the loop never
            // touches an object it has already destroyed.
            var doomed = new System.Collections.Generic.List<GameObject>();

            foreach (Transform transform in prefab.GetComponentsInChildren<Transform>(true))
            {
                if (transform == prefab.transform || transform == attach)
                {
                    continue;
                }

                // Only direct children of the root or of attach are judged, and each one is
                // removed together with its whole subtree.
                if (transform.parent != prefab.transform && transform.parent != attach)
                {
                    continue;
                }

                // Both tests look at the whole subtree, so any collider below a child keeps that
                // child, visuals included.
                bool hasVisual = transform.GetComponentInChildren<Renderer>(true) != null
                    || transform.GetComponentInChildren<Light>(true) != null
                    || transform.GetComponentInChildren<ParticleSystem>(true) != null
                    || transform.GetComponentInChildren<MeshFilter>(true) != null;
                bool hasCollider = transform.GetComponentInChildren<Collider>(true) != null;

                if (hasVisual && !hasCollider)
                {
                    doomed.Add(transform.gameObject);
                }
            }

            foreach (GameObject go in doomed)
            {
                UnityEngine.Object.DestroyImmediate(go);
            }

            // Second pass on the attach subtree only. It removes LOD groups, renderers and mesh
            // filters as components but keeps the GameObjects and their colliders. With no attach,
            // nothing further is stripped.
            Transform[] hosts = attach != null ? new[] { attach } : Array.Empty<Transform>();
            foreach (Transform host in hosts)
            {
                // LOD groups go first, before the renderers they list.
                foreach (LODGroup lod in host.GetComponentsInChildren<LODGroup>(true))
                {
                    UnityEngine.Object.DestroyImmediate(lod);
                }

                foreach (Renderer renderer in host.GetComponentsInChildren<Renderer>(true))
                {
                    UnityEngine.Object.DestroyImmediate(renderer);
                }

                foreach (MeshFilter filter in host.GetComponentsInChildren<MeshFilter>(true))
                {
                    UnityEngine.Object.DestroyImmediate(filter);
                }
            }
        }

        // Shaft and glowing ball under a holder whose up axis is turned along `axis`.
        private static void AddVisual(Transform parent, Vector3 axis, int layer)
        {
            GameObject holder = new GameObject("seeker_visual");
            holder.layer = layer;
            holder.transform.SetParent(parent, false);
            // Turns the holder's up axis onto the measured axis, so the shaft, built along +Y,
            // points where the club did; an axis of up gives the identity rotation.
            holder.transform.localRotation = Quaternion.FromToRotation(Vector3.up, axis);
            holder.AddComponent<SeekerVisual>();

            GameObject shaft = new GameObject("seeker_shaft") { layer = layer };
            shaft.transform.SetParent(holder.transform, false);
            // The mesh comes from RodAssets and is shared by every copy.
            shaft.AddComponent<MeshFilter>().sharedMesh = RodAssets.ShaftMesh;
            MeshRenderer shaftRenderer = shaft.AddComponent<MeshRenderer>();
            // The material is left unset when RodAssets has none.
            if (RodAssets.ShaftMaterial != null)
            {
                shaftRenderer.sharedMaterial = RodAssets.ShaftMaterial;
            }

            GameObject tip = new GameObject("seeker_tip") { layer = layer };
            tip.transform.SetParent(holder.transform, false);
            // The tip sits just past the shaft end along the holder's up axis: a Length of 0.9
            // puts it at 0.9288.
            tip.transform.localPosition = new Vector3(0f, RodAssets.Length + 0.0288f, 0f);
            tip.AddComponent<MeshFilter>().sharedMesh = RodAssets.TipMesh;
            MeshRenderer tipRenderer = tip.AddComponent<MeshRenderer>();
            if (RodAssets.TipMaterial != null)
            {
                tipRenderer.sharedMaterial = RodAssets.TipMaterial;
            }

            // A small light of its own at the tip.
            Light light = tip.AddComponent<Light>();
            // A shadowless point light with a 4 m range that starts in the idle colour; SeekerTip
            // is added after it on the same object.
            light.type = LightType.Point;
            light.color = RodAssets.IdleGlow;
            light.intensity = 0.5f;
            light.range = 4f;
            light.shadows = LightShadows.None;
            tip.AddComponent<SeekerTip>();
        }

        private static string Describe(Transform transform, int depth)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Indents two spaces per depth level and marks inactive objects, so a grandchild line
            // starts with four spaces.
            sb.Append(' ', depth * 2).Append(transform.name)
                .Append(transform.gameObject.activeSelf ? " [" : " (inactive) [");
            foreach (Component component in transform.GetComponents<Component>())
            {
                // Null entries, as left by missing scripts, and Transform itself are left out of
                // the list.
                if (component != null && !(component is Transform))
                {
                    sb.Append(component.GetType().Name).Append(' ');
                }
            }

            sb.Append("]\n");
            foreach (Transform child in transform)
            {
                // Recursion covers every child, so the returned string lists the whole subtree.
                sb.Append(Describe(child, depth + 1));
            }

            return sb.ToString();
        }

        // ------------------------------------------------------------------
        // localization

        internal static string Localize(string text)
        {
            // Before the game's Localization exists, the raw token text is returned unchanged.
            return Localization.instance != null ? Localization.instance.Localize(text) : text;
        }

        private static void AddLocalizations()
        {
            CustomLocalization translation = LocalizationManager.Instance.GetLocalization();

            string language = "English";
            // Keys carry no leading $. The $KEY_ placeholders inside the values and the {0} slots
            // are left in the text for later substitution.
            translation.AddTranslation(ref language, new System.Collections.Generic.Dictionary<string, string>
            {
                {"item_seekerrod", "Seeker Rod"},
                {"item_seekerrod_desc", "A fine wood rod crowned with a surtling core. Hold $KEY_Attack to choose a resource, hold $KEY_Block to seek the nearest one. Its reach grows with your Smelling."},
                {"skill_smelling", "Smelling"},
                {"skill_smelling_desc", "Your nose for hidden riches. Extends the reach of the Seeker Rod."},
                {"valseeker_hint", "Seeker Rod: hold $KEY_Attack to choose a resource, hold $KEY_Block to seek"},
                {"valseeker_choose", "Choose a resource first (hold $KEY_Attack)"},
                {"valseeker_selected", "Seeking {0}"},
                {"valseeker_nothing", "nothing within {0} m"},
                {"valseeker_found", "Found: {0}"},
                {"valseeker_nearby", "nearby"},
                {"valseeker_none_nearby", "none nearby"},
                {"valseeker_above", "above you"},
                {"valseeker_below", "below you"},
                {"valseeker_range", "Reach"},
                {"valseeker_seeking", "Seeking"},
                {"valseeker_nomenu", "The resource picker could not open"},
                {"valseeker_nothing_known", "You have not found any of these resources yet"},
                {"valseeker_buried", "buried"},
                {"valseeker_tin", "Tin"},
                {"valseeker_copper", "Copper"},
                {"valseeker_silver", "Silver"},
                {"valseeker_iron", "Iron scrap"},
                {"valseeker_obsidian", "Obsidian"},
                {"valseeker_blackmarble", "Black marble"},
                {"valseeker_flametal", "Flametal"},
                {"valseeker_gold", "Gold"},
                {"valseeker_sulfur", "Sulfur"},
                {"valseeker_thistle", "Thistle"},
                {"valseeker_dragonegg", "Dragon egg"},
                {"valseeker_guck", "Guck"},
                {"valseeker_tar", "Tar"},
                {"valseeker_cloudberry", "Cloudberries"}
            });

            language = "Turkish";
            // The same keys as the English table, reusing the language variable.
            translation.AddTranslation(ref language, new System.Collections.Generic.Dictionary<string, string>
            {
                {"item_seekerrod", "Arayıcı Asa"},
                {"item_seekerrod_desc", "Tepesinde surtling çekirdeği olan ince ahşap bir asa. Kaynak seçmek için $KEY_Attack tuşunu, en yakınını aramak için $KEY_Block tuşunu basılı tut. Menzili Koku Alma ile artar."},
                {"skill_smelling", "Koku Alma"},
                {"skill_smelling_desc", "Gizli zenginlikleri koklama yeteneğin. Arayıcı Asa'nın menzilini artırır."},
                {"valseeker_hint", "Arayıcı Asa: kaynak seçmek için $KEY_Attack, aramak için $KEY_Block tuşunu basılı tut"},
                {"valseeker_choose", "Önce bir kaynak seç ($KEY_Attack tuşunu basılı tut)"},
                {"valseeker_selected", "{0} aranıyor"},
                {"valseeker_nothing", "{0} m içinde yok"},
                {"valseeker_found", "Bulundu: {0}"},
                {"valseeker_nearby", "yakında"},
                {"valseeker_none_nearby", "yakında yok"},
                {"valseeker_above", "yukarıda"},
                {"valseeker_below", "aşağıda"},
                {"valseeker_range", "Menzil"},
                {"valseeker_seeking", "Aranan"},
                {"valseeker_nomenu", "Kaynak seçim menüsü açılamadı"},
                {"valseeker_nothing_known", "Bu kaynaklardan henüz hiçbirini bulmadın"},
                {"valseeker_buried", "gömülü"},
                {"valseeker_tin", "Kalay"},
                {"valseeker_copper", "Bakır"},
                {"valseeker_silver", "Gümüş"},
                {"valseeker_iron", "Demir hurdası"},
                {"valseeker_obsidian", "Obsidyen"},
                {"valseeker_blackmarble", "Kara mermer"},
                {"valseeker_flametal", "Alev metali"},
                {"valseeker_gold", "Altın"},
                {"valseeker_sulfur", "Kükürt"},
                {"valseeker_thistle", "Devedikeni"},
                {"valseeker_dragonegg", "Ejderha yumurtası"},
                {"valseeker_guck", "Guck"},
                {"valseeker_tar", "Katran"},
                {"valseeker_cloudberry", "Bulut yemişi"}
            });
        }
    }

    // ------------------------------------------------------------------
    // Hud.UpdateCrosshair: appends the rod's hint line to the hover text.
    [HarmonyPatch(typeof(Hud), "UpdateCrosshair")]
    internal static class Hud_UpdateCrosshair_Patch
    {
        private static void Postfix(Hud __instance, Player player)
        {
            // Skips when there is no player or no hover label to write into.
            if (player == null || __instance.m_hoverName == null)
            {
                return;
            }

            // A null hint means there is nothing to add for this player.
            string hint = SeekerRod.HudText(player);
            if (hint == null)
            {
                return;
            }

            string current = __instance.m_hoverName.text;
            // Replaces an empty label, otherwise appends on a new line: "Rock" plus hint X becomes
            // "Rock\nX".
            __instance.m_hoverName.text = string.IsNullOrEmpty(current) ? hint : current + "\n" + hint;
        }
    }

    // ------------------------------------------------------------------
    // ItemData.GetTooltip: the rod's tooltip also shows the chosen resource and the current reach.
    [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip),
        new[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
    internal static class ItemData_GetTooltip_Patch
    {
        private static void Postfix(ItemDrop.ItemData item, ref string __result)
        {
            // Only the rod's tooltip is changed; every other item keeps its text.
            if (!SeekerRod.IsRod(item))
            {
                return;
            }

            SeekerTarget target = SeekerRod.SelectedTarget(item);
            // Shows "-" while no resource is selected.
            string name = target != null ? target.LocalizedName : "-";
            float radius = SeekerRod.CurrentRadius(Player.m_localPlayer);

            // Appended after a blank line using Unity rich-text colour tags. The reach is rounded
            // to whole metres, so 40.6 shows as "41 m".
            __result += "\n\n" + SeekerPlugin.Localize("$valseeker_seeking")
                + ": <color=orange>" + name + "</color>"
                + "\n" + SeekerPlugin.Localize("$valseeker_range")
                + ": <color=orange>" + Mathf.RoundToInt(radius).ToString(CultureInfo.InvariantCulture) + " m</color>";
        }
    }
}
