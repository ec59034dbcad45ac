/*
 * Turns the game's radial menu into a resource picker for the rod, with one element for each
 * listed target. Open checks the HUD's radial menu and builds the target list. It then clears
 * leftover menu state through reflection, records the opening time and hands the radial a new
 * SeekerRadial carrying that list. The radial then calls InitRadialConfig, which wires the input
 * callbacks, counts each target within the rod's current radius and constructs the elements. Each
 * element's interaction stores the choice through SeekerRod.Select and closes the menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.InputSystem;
using Valheim.UI;

namespace ValSeeker
{
    // The built-in radial picker, opened by holding the attack button with the rod in hand.
    // Releasing the attack button after the grace period closes the menu and chooses what the
    // mouse hovered. Under gamepad the stick drives it and the radial's own confirm button picks.
    internal class SeekerRadial : IRadialConfig
    {
        /// <summary>
        /// Reflection handles for members reached by name rather than called directly; either may
        /// be null, and each use checks for that first.
        /// </summary>
        private static readonly MethodInfo SetSubTitle = AccessTools.PropertySetter(typeof(RadialMenuElement), "SubTitle");
        private static readonly MethodInfo ResetAllVariables = AccessTools.Method(typeof(RadialBase), "ResetAllVariables");

        /// <summary>
        /// For this long after s_openedAt, GetReleaseToUse reports no release whatever the buttons
        /// do.
        /// </summary>
        private const float GraceSeconds = 0.2f;
        /// <summary>
        /// Static because Open writes it before the instance's callbacks exist, and the
        /// GetReleaseToUse closure reads it later.
        /// </summary>
        private static float s_openedAt;
        /// <summary>
        /// Set only by Open; when it is null, InitRadialConfig lists the targets itself.
        /// </summary>
        private List<SeekerTarget> m_targets;

        public string LocalizedName => SeekerPlugin.Localize(SeekerPlugin.ItemToken);
        public Sprite Sprite => RodAssets.Icon;

        // Opens the picker if it can. Called from the rod's hold timer; sets "problem" to a token
        // for the player when it cannot.
        public static bool Open(Player player, out string problem)
        {
            // Default token, replaced only when the list comes back empty.
            problem = "$valseeker_nomenu";

            RadialBase radial = Hud.instance != null ? Hud.instance.m_radialMenu : null;
            if (radial == null)
            {
                SeekerPlugin.Log.LogWarning("Picker: the HUD has no radial menu.");
                return false;
            }

            if (radial.Active)
            {
                SeekerPlugin.Log.LogDebug("Picker: a radial menu is already open.");
                return false;
            }

            List<SeekerTarget> targets = SeekerTargets.Listed(player);
            if (targets.Count == 0)
            {
                // No targets defined at all keeps the no-menu token; targets that exist but are
                // not listed for this player give the nothing-known token.
                problem = SeekerTargets.Available.Count == 0 ? "$valseeker_nomenu" : "$valseeker_nothing_known";
                SeekerPlugin.Log.LogDebug("Picker: nothing to list (" + SeekerTargets.Available.Count +
                    " targets exist, none known yet).");
                return false;
            }

            // Drop anything an earlier use of the menu left behind.
            if (ResetAllVariables != null)
            {
                ResetAllVariables.Invoke(radial, null);
            }

            s_openedAt = Time.time;
            radial.CanOpen = true;
            radial.Open(new SeekerRadial { m_targets = targets }, null);
            SeekerPlugin.Log.LogDebug("Picker opened: active=" + radial.Active + ", listed=" + targets.Count);
            // Success is read back from the radial rather than assumed, so a radial that declines
            // to open makes the caller show the problem token.
            return radial.Active;
        }

        private static bool OpenButtonHeld()
        {
            return ZInput.GetButton("Attack") || ZInput.GetButton("JoyAttack") ||
                (Mouse.current != null && Mouse.current.leftButton.isPressed);
        }

        public void InitRadialConfig(RadialBase radial)
        {
            RadialConfigHelper.SetXYControls(radial);

            radial.GetReleaseToUse = () =>
            {
                // Under gamepad, release never picks; only the confirm button below does.
                if (Time.time - s_openedAt < GraceSeconds || ZInput.IsGamepadActive())
                {
                    return false;
                }

                bool released = !OpenButtonHeld();
                if (released)
                {
                    SeekerPlugin.Log.LogDebug("Picker: attack button released, choosing the hovered resource.");
                }

                return released;
            };

            // Confirm counts only under gamepad, so mouse players choose by releasing attack
            // instead.
            radial.GetConfirm = () => ZInput.IsGamepadActive() && ZInput.GetButtonDown("JoyRadialInteract");
            radial.GetBack = () => false;
            radial.GetClose = () =>
            {
                bool close = ZInput.GetKeyDown(KeyCode.Escape, false) ||
                    ZInput.GetButtonDown("Block") || ZInput.GetButtonDown("JoyRadialClose") ||
                    ZInput.GetButtonDown("JoyRadialBack");
                if (close)
                {
                    SeekerPlugin.Log.LogDebug("Picker: closed without choosing.");
                }

                return close;
            };
            // Throw, flick and double tap are all switched off, so no other radial gesture can act
            // on an element.
            radial.GetThrow = () => false;
            radial.GetOpenThrowMenu = () => false;
            radial.GetFlick = () => false;
            radial.GetDoubleTap = () => false;
            radial.OnInteractionDelay = delay => { };
            radial.ShouldAnimateIn = true;

            Player player = Player.m_localPlayer;
            List<SeekerTarget> targets = m_targets ?? SeekerTargets.Listed(player);
            // Without a player the radius is 0 and the counts stay empty, so every element reads
            // as none nearby.
            float radius = player != null ? SeekerRod.CurrentRadius(player) : 0f;
            Dictionary<SeekerTarget, int> counts = player != null
                ? SeekerTargets.CountAll(targets, player.transform.position, radius)
                : new Dictionary<SeekerTarget, int>();

            List<RadialMenuElement> elements = new List<RadialMenuElement>();
            foreach (SeekerTarget target in targets)
            {
                // A failing element is logged and skipped, so the rest of the wheel still appears.
                try
                {
                    elements.Add(CreateElement(radial, target, counts));
                }
                catch (Exception ex)
                {
                    SeekerPlugin.Log.LogError("Picker: could not create the element for '" + target.Key + "': " + ex);
                }
            }

            radial.ConstructRadial(elements);
        }

        // One icon on the wheel with the resource's name and how much of it is within range.
        private static RadialMenuElement CreateElement(RadialBase radial, SeekerTarget target,
            Dictionary<SeekerTarget, int> counts)
        {
            // Each element is a fresh copy of the game's group element prefab.
            GroupElement element = UnityEngine.Object.Instantiate(RadialData.SO.GroupElement);
            element.Init(new ElementConfig(target), null, radial);
            element.Interact = () =>
            {
                SeekerRod.Select(target);
                return true;
            };
            element.CloseOnInteract = () => true;

            int count;
            // A target missing from counts leaves count at 0; for example, a count of 3 gives "3 "
            // followed by the localized nearby word.
            counts.TryGetValue(target, out count);
            string subTitle = count > 0
                ? count.ToString(CultureInfo.InvariantCulture) + " " + SeekerPlugin.Localize("$valseeker_nearby")
                : SeekerPlugin.Localize("$valseeker_none_nearby");

            // Without the setter the element simply shows no subtitle.
            if (SetSubTitle != null)
            {
                SetSubTitle.Invoke(element, new object[] { subTitle });
            }

            return element;
        }

        // Name and icon for one element of the wheel.
        private class ElementConfig : IRadialConfig
        {
            /// <summary>
            /// Gives the element its name and icon; its InitRadialConfig is empty because an
            /// element configures nothing on the radial.
            /// </summary>
            private readonly SeekerTarget m_target;

            public ElementConfig(SeekerTarget target)
            {
                m_target = target;
            }

            public string LocalizedName => m_target.LocalizedName;
            public Sprite Sprite => m_target.Icon;
            public void InitRadialConfig(RadialBase radial)
            {
            }
        }
    }
}
