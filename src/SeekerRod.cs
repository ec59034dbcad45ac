using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace ValSeeker
{
    // The rod's state. Holding block points it at the closest find of the chosen resource, with a
    // glowing tip, pings and a HUD readout; holding attack opens the resource picker instead
    // (SeekerRadial). Facing the find is done through the patches below.
    internal static class SeekerRod
    {
        /// <summary>
        /// The choice is stored in the rod item's custom data, so it stays with that rod item
        /// rather than with the player.
        /// </summary>
        private const string SelectionKey = "valseeker.target";

        // The skill whose level the search radius scales with and that the rod trains.
        public static Skills.SkillType Skill;

        private static bool s_equipped;
        private static bool s_pointing;
        private static bool s_hasTarget;
        private static SeekerTarget s_target;
        private static Vector3 s_targetPosition;
        private static ZDOID s_targetId;
        private static float s_targetDistance;
        private static float s_radius;
        private static float s_holdTimer;
        private static float s_scanTimer;
        private static float s_pulseTimer;
        private static float s_pulseStrength;
        private static float s_xpTimer;
        private static float s_emoteTimer;
        private static SE_Finder s_finder; // cached finder effect, for its ping sounds
        private static ObjectDB s_finderSource;
        /// <summary>
        /// Ids that have already paid the find reward; see UpdateSkill.
        /// </summary>
        private static readonly HashSet<ZDOID> s_found = new HashSet<ZDOID>();

        public static bool Facing => s_pointing && s_hasTarget;
        public static bool Pointing => s_pointing;

        private static readonly MethodInfo StopEmoteMethod = AccessTools.Method(typeof(Character), "StopEmote");

        // Where the character is turning to; the game keeps it as private state.
        private static readonly AccessTools.FieldRef<Character, Quaternion> LookYaw =
            AccessTools.FieldRefAccess<Character, Quaternion>("m_lookYaw");

        public static bool AttackHeld()
        {
            return ZInput.GetButton("Attack") || ZInput.GetButton("JoyAttack");
        }

        private static bool BlockHeld()
        {
            return ZInput.GetButton("Block") || ZInput.GetButton("JoyBlock");
        }

        public static bool IsRod(ItemDrop.ItemData item)
        {
            // The name is a localization token, so this holds in every language.
            return item != null && item.m_shared != null && item.m_shared.m_name == SeekerPlugin.ItemToken;
        }

        public static bool RodEquipped(Player player)
        {
            return player != null && IsRod(player.GetCurrentWeapon());
        }

        private static bool CanTakeInput()
        {
            return !InventoryGui.IsVisible() && !Menu.IsVisible() && !Console.IsVisible() &&
                !TextInput.IsVisible() && !Minimap.IsOpen() && !StoreGui.IsVisible() &&
                !Hud.IsPieceSelectionVisible() &&
                (Chat.instance == null || !Chat.instance.HasFocus());
        }

        // The resource the rod is set on, or null if it has never been picked.
        public static SeekerTarget SelectedTarget(Player player)
        {
            ItemDrop.ItemData weapon = player != null ? player.GetCurrentWeapon() : null;
            // IsRod is false for null, so weapon is not null past this check.
            if (!IsRod(weapon) || weapon.m_customData == null)
            {
                return null;
            }

            string token;
            if (!weapon.m_customData.TryGetValue(SelectionKey, out token))
            {
                return null;
            }

            return SeekerTargets.Find(token);
        }

        // The same, for a rod that is not equipped.
        public static SeekerTarget SelectedTarget(ItemDrop.ItemData rod)
        {
            string token;
            if (rod == null || rod.m_customData == null || !rod.m_customData.TryGetValue(SelectionKey, out token))
            {
                return null;
            }

            return SeekerTargets.Find(token);
        }

        public static void Select(SeekerTarget target)
        {
            Player player = Player.m_localPlayer;
            ItemDrop.ItemData weapon = player != null ? player.GetCurrentWeapon() : null;
            if (!IsRod(weapon) || target == null)
            {
                return;
            }

            if (weapon.m_customData == null)
            {
                weapon.m_customData = new Dictionary<string, string>();
            }

            // Clearing the find and the scan timer makes the next pointing frame scan at once for
            // the new resource.
            weapon.m_customData[SelectionKey] = target.Key;
            s_hasTarget = false;
            s_scanTimer = 0f;

            player.Message(MessageHud.MessageType.TopLeft,
                SeekerPlugin.Localize("$valseeker_selected").Replace("{0}", target.LocalizedName),
                0, target.Icon);
        }

        public static float CurrentRadius(Player player)
        {
            float level = player != null ? player.GetSkills().GetSkillLevel(Skill) : 0f;
            float radius = SeekerPlugin.RadiusBase.Value + SeekerPlugin.RadiusPerLevel.Value * level;
            // Example: with RadiusBase 20, RadiusPerLevel 2 and skill level 15, this gives 50 m,
            // then MaxRadius and the known world radius can cut it down.
            return Mathf.Min(radius, SeekerPlugin.MaxRadius.Value, KnownWorldRadius());
        }

        // The simulation distance is how far out the game keeps anything updating for players. Past
        // that there is no live data, so the rod can only search to the edge of what is known
        // (one world sector is 64 m).
        private static float KnownWorldRadius()
        {
            // Used when there is no ZNet or the call throws: 2 sectors, that is 128 m. Max(1, ...)
            // keeps at least one sector, 64 m.
            int sectors = 2;
            try
            {
                if (ZNet.instance != null)
                {
                    sectors = Mathf.Max(1, ZNet.instance.GetSyncedSimulationDistance().NearSimulationDistance);
                }
            }
            catch (Exception)
            {
            }

            return sectors * 64f;
        }

        public static void Update(float dt)
        {
            Player player = Player.m_localPlayer;
            if (player == null || player.IsDead() || !RodEquipped(player))
            {
                if (s_pointing)
                {
                    StopPointing(player);
                }

                // Clearing this makes the hint show again the next time the rod is equipped.
                s_equipped = false;
                s_holdTimer = 0f;
                return;
            }

            if (!s_equipped)
            {
                s_equipped = true;
                s_holdTimer = 0f;
                if (SeekerPlugin.ShowHints.Value)
                {
                    player.Message(MessageHud.MessageType.TopLeft,
                        SeekerPlugin.Localize("$valseeker_hint"), 0, RodAssets.Icon);
                }
            }

            // While a radial or any input-taking UI is open, pointing stops and the hold must
            // start again from zero.
            if (Hud.InRadial() || !CanTakeInput())
            {
                if (s_pointing)
                {
                    StopPointing(player);
                }

                s_holdTimer = 0f;
                return;
            }

            // The Player.SetControls patch below keeps these buttons from reaching the game as
            // attack and block while the rod is in hand; they are read directly here.
            bool attackHeld = AttackHeld();
            bool pointHeld = BlockHeld();

            if (attackHeld)
            {
                // A timer of -1 means the picker already opened on this press. It is re-armed to 0
                // only when attack is released.
                if (s_holdTimer >= 0f)
                {
                    s_holdTimer += dt;
                    if (s_holdTimer >= SeekerPlugin.HoldToOpen.Value)
                    {
                        // Opens once per press: the timer stays off until the button is let go.
                        s_holdTimer = -1f;
                        if (s_pointing)
                        {
                            StopPointing(player);
                        }

                        string problem;
                        if (!SeekerRadial.Open(player, out problem))
                        {
                            player.Message(MessageHud.MessageType.Center,
                                SeekerPlugin.Localize(problem), 0, null);
                        }

                        // No pointing on the frame the picker opens.
                        return;
                    }
                }
            }
            else
            {
                s_holdTimer = 0f;
            }

            // Attack wins over block: holding both never points.
            if (pointHeld && !attackHeld)
            {
                if (!s_pointing)
                {
                    StartPointing(player);
                }

                UpdatePointing(player, dt);
            }
            else if (s_pointing)
            {
                StopPointing(player);
            }
        }

        private static void StartPointing(Player player)
        {
            s_pointing = true;
            s_hasTarget = false;
            s_scanTimer = 0f;
            s_pulseTimer = 0f;
            s_pulseStrength = 0f;
            s_xpTimer = 0f;
            s_emoteTimer = 0f;
            // May be null when nothing has been picked yet; the HUD and tip then show the choose
            // prompt.
            s_target = SelectedTarget(player);

            if (s_target == null)
            {
                player.Message(MessageHud.MessageType.Center,
                    SeekerPlugin.Localize("$valseeker_choose"), 0, null);
            }
        }

        private static void StopPointing(Player player)
        {
            s_pointing = false;
            s_hasTarget = false;
            s_pulseStrength = 0f;
            // Ends the point emote started in UpdatePointing, so the player does not keep pointing
            // after letting go.
            if (player != null && player.InEmote() && StopEmoteMethod != null)
            {
                StopEmoteMethod.Invoke(player, null);
            }
        }

        private static void UpdatePointing(Player player, float dt)
        {
            // Read again every frame, so a pick made in the wheel takes effect without re-pressing
            // block.
            s_target = SelectedTarget(player);
            if (s_target == null)
            {
                s_hasTarget = false;
                return;
            }

            s_radius = CurrentRadius(player);

            s_scanTimer -= dt;
            if (s_scanTimer <= 0f)
            {
                // The 0.1 s floor keeps a zero or negative setting from scanning every frame.
                s_scanTimer = Mathf.Max(0.1f, SeekerPlugin.ScanInterval.Value);
                Scan(player);
            }

            if (!s_hasTarget)
            {
                // With nothing found, any leftover glow fades out over at most one second.
                s_pulseStrength = Mathf.MoveTowards(s_pulseStrength, 0f, dt);
                return;
            }

            // The find's position only changes on a scan, but the distance follows the player
            // every frame.
            s_targetDistance = Vector3.Distance(player.transform.position, s_targetPosition);

            // The "point" emote is started again from time to time while the player stands still;
            // it ends when the player moves.
            s_emoteTimer -= dt;
            if (s_emoteTimer <= 0f && !player.InEmote() && player.GetMoveDir() == Vector3.zero)
            {
                // Retries at most every 0.6 s.
                s_emoteTimer = 0.6f;
                player.StartEmote("point", false);
            }

            UpdatePulse(player, dt);
            UpdateSkill(player, dt);
        }

        private static void Scan(Player player)
        {
            Vector3 position;
            float distance;
            ZDO zdo = SeekerTargets.FindClosest(s_target, player.transform.position, s_radius,
                out position, out distance);

            if (zdo == null)
            {
                s_hasTarget = false;
                return;
            }

            if (!s_hasTarget || zdo.m_uid != s_targetId)
            {
                s_pulseTimer = 0f; // let a new find announce itself
            }

            s_hasTarget = true;
            s_targetId = zdo.m_uid;
            s_targetPosition = position;
            s_targetDistance = distance;
        }

        // The rod keeps pinging on its own, like the game's finder: the interval follows the
        // distance to the find, and the sound is the game's own (near / medium / far).
        private static void UpdatePulse(Player player, float dt)
        {
            SE_Finder finder = Finder();
            float close = finder != null ? finder.m_closeFrequency : 0.5f;
            float far = finder != null ? finder.m_distantFrequency : 2.0f;
            // Example: close 0.5 s and far 2.0 s, with a find 30 m away in a 60 m radius, give t =
            // 0.5 and a ping every 1.25 s. Max(1, ...) avoids dividing by a zero radius.
            float interval = Mathf.Lerp(close, far, Mathf.Clamp01(s_targetDistance / Mathf.Max(1f, s_radius)));

            // A ping's glow falls from 1 to 0 in 0.4 s.
            s_pulseStrength = Mathf.MoveTowards(s_pulseStrength, 0f, dt * 2.5f);
            s_pulseTimer += dt;
            if (s_pulseTimer < interval)
            {
                return;
            }

            s_pulseTimer = 0f;
            s_pulseStrength = 1f;

            // Without a finder effect or with sounds off, the glow still pulses but nothing plays.
            if (finder == null || !SeekerPlugin.Sounds.Value)
            {
                return;
            }

            float normalized = s_targetDistance / Mathf.Max(1f, s_radius);
            // Example: in an 80 m radius, finds under 20 m use the near sound, under 48 m the
            // medium sound, and the rest the far sound.
            EffectList list = normalized < 0.25f ? finder.m_pingEffectNear :
                normalized < 0.6f ? finder.m_pingEffectMed : finder.m_pingEffectFar;
            if (list != null)
            {
                list.Create(player.transform.position, Quaternion.identity, null, 1f);
            }
        }

        private static SE_Finder Finder()
        {
            ObjectDB db = ObjectDB.instance;
            if (db == null)
            {
                return null;
            }

            // The lookup is cached per ObjectDB instance and only runs again when that instance
            // changes. A null result is cached too, so the fallback intervals stay in use.
            if (s_finderSource == db)
            {
                return s_finder;
            }

            s_finderSource = db;
            s_finder = null;
            foreach (StatusEffect effect in db.m_StatusEffects)
            {
                SE_Finder seFinder = effect as SE_Finder;
                if (seFinder != null)
                {
                    s_finder = seFinder;
                    break;
                }
            }

            return s_finder;
        }

        private static void UpdateSkill(Player player, float dt)
        {
            s_xpTimer += dt;
            if (s_xpTimer >= SeekerPlugin.XpTickSeconds.Value)
            {
                // Resetting to 0 drops any overshoot past the tick length.
                s_xpTimer = 0f;
                if (SeekerPlugin.XpPerTick.Value > 0f)
                {
                    player.RaiseSkill(Skill, SeekerPlugin.XpPerTick.Value);
                }
            }

            // One small reward per distinct thing reached this close, so walking back and forth
            // past the same find cannot be farmed.
            if (s_targetDistance <= SeekerPlugin.FindDistance.Value && s_found.Add(s_targetId))
            {
                // Keeps the set bounded. After clearing, earlier finds can pay again; the current
                // one is added back so it does not pay twice in a row.
                if (s_found.Count > 1000)
                {
                    s_found.Clear();
                    s_found.Add(s_targetId);
                }

                if (SeekerPlugin.XpPerFind.Value > 0f)
                {
                    player.RaiseSkill(Skill, SeekerPlugin.XpPerFind.Value);
                }

                player.Message(MessageHud.MessageType.Center,
                    SeekerPlugin.Localize("$valseeker_found").Replace("{0}", s_target.LocalizedName), 0, null);
            }
        }

        // Asked by the patches below: true, with the yaw to turn to, while the local player
        // should face the find.
        public static bool ShouldFace(Character character, out Quaternion yaw)
        {
            yaw = Quaternion.identity;
            if (!Facing || character == null || character != Player.m_localPlayer)
            {
                return false;
            }

            Vector3 direction = s_targetPosition - character.transform.position;
            // Only the horizontal direction counts, so the character turns but never tilts. Within
            // 0.1 m the direction is too small to turn toward.
            direction.y = 0f;
            if (direction.sqrMagnitude < 0.01f)
            {
                return false;
            }

            yaw = Quaternion.LookRotation(direction.normalized);
            return true;
        }

        // The direction the rod should be aimed along from the given point, in world space, or
        // false while it is not pointing at anything or while the player moves outside an emote.
        public static bool AimDirection(Vector3 from, out Vector3 direction)
        {
            direction = Vector3.zero;

            Player player = Player.m_localPlayer;
            if (!Facing || player == null)
            {
                return false;
            }

            // While the player walks outside an emote, the rod rests instead of aiming.
            if (!player.InEmote() && player.GetMoveDir() != Vector3.zero)
            {
                return false;
            }

            direction = s_targetPosition - from;
            if (direction.sqrMagnitude < 0.01f)
            {
                return false;
            }

            direction.Normalize();
            return true;
        }

        // What the tip should do this frame: its colour, how hard it glows and where the beam
        // points, or false while the rod is not being pointed.
        public static bool TipState(out Color color, out float intensity, out Vector3 direction, out bool beam)
        {
            color = RodAssets.IdleGlow;
            intensity = 0.25f;
            direction = Vector3.zero;
            beam = false;

            if (!s_pointing)
            {
                return false;
            }

            if (s_target == null)
            {
                // With no resource chosen, the glow breathes between 0.15 and 0.25.
                intensity = 0.15f + 0.1f * Mathf.PingPong(Time.time, 1f);
                return true;
            }

            color = s_target.Color;

            if (!s_hasTarget)
            {
                // While searching without a find, the glow breathes between 0.2 and 0.35.
                intensity = 0.2f + 0.15f * Mathf.PingPong(Time.time * 0.8f, 1f);
                return true;
            }

            Player player = Player.m_localPlayer;
            Vector3 from = player != null ? player.transform.position : Vector3.zero;
            direction = (s_targetPosition - from).normalized;
            // The glow ranges from 0.4 to 1.0, peaking on each ping.
            intensity = 0.4f + 0.6f * s_pulseStrength;
            beam = SeekerPlugin.Beam.Value;
            return true;
        }

        // The HUD line shown while pointing; null otherwise.
        public static string HudText(Player player)
        {
            if (!s_pointing || player != Player.m_localPlayer)
            {
                return null;
            }

            if (s_target == null)
            {
                return "<color=#ff9040>" + SeekerPlugin.Localize("$valseeker_choose") + "</color>";
            }

            if (!s_hasTarget)
            {
                return s_target.LocalizedName + ": <color=#ff9040>" +
                    SeekerPlugin.Localize("$valseeker_nothing")
                        .Replace("{0}", Mathf.RoundToInt(s_radius).ToString(CultureInfo.InvariantCulture)) +
                    "</color>";
            }

            string text = s_target.LocalizedName + ": <color=#80ff80>" +
                Mathf.RoundToInt(s_targetDistance).ToString(CultureInfo.InvariantCulture) + " m</color>";

            float ground;
            // Buried is checked first, for a find more than 1.5 m under the ground. Otherwise a
            // height gap of more than 4 m shows below or above.
            float up = s_targetPosition.y - player.transform.position.y;
            if (ZoneSystem.instance != null && ZoneSystem.instance.GetGroundHeight(s_targetPosition, out ground) &&
                s_targetPosition.y < ground - 1.5f)
            {
                text += " (" + SeekerPlugin.Localize("$valseeker_buried") + ")";
            }
            else if (up < -4f)
            {
                text += " (" + SeekerPlugin.Localize("$valseeker_below") + ")";
            }
            else if (up > 4f)
            {
                text += " (" + SeekerPlugin.Localize("$valseeker_above") + ")";
            }

            return text;
        }

        // With the rod in hand, attack and block never reach the game; the rod reads the buttons
        // itself in Update.
        [HarmonyPatch(typeof(Player), "SetControls")]
        private static class Player_SetControls_Patch
        {
            private static void Prefix(Player __instance, ref bool attack, ref bool attackHold,
                ref bool block, ref bool blockHold)
            {
                // Only the local player holding the rod is affected; other characters keep their
                // attack and block.
                if (__instance == Player.m_localPlayer && SeekerRod.RodEquipped(__instance))
                {
                    attack = false;
                    attackHold = false;
                    block = false;
                    blockHold = false;
                }
            }
        }

        // Makes the game turn the character to its look direction while it should face the find.
        [HarmonyPatch(typeof(Player), "AlwaysRotateCamera")]
        private static class Player_AlwaysRotateCamera_Patch
        {
            private static void Postfix(Player __instance, ref bool __result)
            {
                // This only ever turns rotation on; a true result from the game is never
                // overridden.
                if (!__result && ShouldFace(__instance, out _))
                {
                    __result = true;
                }
            }
        }

        // Swaps the private look yaw for the direction of the find during the turn and puts the
        // original back afterwards.
        [HarmonyPatch(typeof(Character), "UpdateRotation")]
        private static class Character_UpdateRotation_Patch
        {
            private static void Prefix(Character __instance, out Quaternion? __state)
            {
                __state = null;

                Quaternion yaw;
                if (ShouldFace(__instance, out yaw))
                {
                    // __state stays null when the character should not face the find, so the
                    // postfix restores the yaw only if this prefix changed it.
                    __state = LookYaw(__instance);
                    LookYaw(__instance) = yaw;
                }
            }

            private static void Postfix(Character __instance, Quaternion? __state)
            {
                if (__state.HasValue)
                {
                    LookYaw(__instance) = __state.Value;
                }
            }
        }
    }
}
