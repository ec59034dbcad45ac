/*
 * Drives the Seeker Rod mod through a scripted host, with one test for each job as a player meets
 * it. Each test starts the host, sometimes with config text. It then runs command steps and
 * asserts on recorded output lines, HUD text, prefabs, lights and skill state. Later steps in a
 * test build on the state that earlier steps left. Some tests call Start a second time to check
 * another setup, such as a different language or a load without the Club prefab. Distances in the
 * asserted HUD and tooltip text are whole metres.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

namespace ValSeeker.Tests
{
    // One test a job, as a player meets it (the jobs of PLAN.md, 1 to 11).
    public class JobTests : HostTest
    {
        [Fact]
        public void Load_BindsClampedConfig_AddsTexts_RegistersSkillAndPatches()
        {
            // RadiusBase 1000 and MaxRadius 3 lie outside their ranges, so the saved file holds
            // them clamped to 512 and 5. The untouched XpTickSeconds is written at its value of 5.
            Start("[Range]\nRadiusBase = 1000\nMaxRadius = 3\n");
            string file = File.ReadAllText(ConfigFile);
            Assert.Contains("RadiusBase = 512", file);
            Assert.Contains("MaxRadius = 5", file);
            Assert.Contains("XpTickSeconds = 5", file);
            Do("tooltip");
            // Reach is capped by the clamped MaxRadius, so the tooltip shows 5 m instead of the 40
            // m seen at level 0 elsewhere.
            Assert.EndsWith("Reach: <color=orange>5 m</color>", H.Lines.Last());
            Assert.Same(RodAssets.Icon, H.Player.GetSkills().GetSkill(H.Smelling).m_info.m_icon);
            // Owning a patch on Player.SetControls shows that patching ran during load.
            Assert.Contains(SeekerPlugin.ModGuid, Harmony.GetPatchInfo(AccessTools.Method(typeof(Player), "SetControls")).Owners);

            // A second start in Turkish checks that the equip hint is taken from the translated
            // texts.
            Start(language: "Turkish");
            Do("equip", "wait 0.1");
            Assert.Contains("message (TopLeft): Arayıcı Asa: kaynak seçmek için [Mouse 1], aramak için [Mouse 2] tuşunu basılı tut", H.Lines);
        }

        [Fact]
        public void RodItem_IsTheClubRebuiltWithShaftAndTip_RegisteredWithRecipe_OrAnErrorWithoutClub()
        {
            Start();
            GameObject rod = ObjectDB.instance.GetItemPrefab(SeekerPlugin.RodPrefabName);
            Transform attach = rod.transform.Find("attach");
            // The club's own mesh child is gone from the rod, but its BoxCollider stays.
            Assert.Null(attach.Find("default"));
            Assert.NotNull(rod.GetComponent<BoxCollider>());
            Transform visual = attach.Find("seeker_visual");
            Assert.Equal("valseeker_shaft", visual.Find("seeker_shaft").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal("valseeker_wood", visual.Find("seeker_shaft").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex").name);
            Material tip = visual.Find("seeker_tip").GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("valseeker_tip", tip.name);
            // The tip's glow depends on the _EMISSION keyword being on in its material.
            Assert.True(tip.IsKeywordEnabled("_EMISSION"));
            Assert.NotNull(visual.Find("seeker_tip").GetComponent<SeekerTip>());

            ItemDrop.ItemData.SharedData data = rod.GetComponent<ItemDrop>().m_itemData.m_shared;
            // The rod keeps the one-handed weapon type but has attack type None.
            Assert.Equal(("$item_seekerrod", ItemDrop.ItemData.ItemType.OneHandedWeapon, Attack.AttackType.None),
                (data.m_name, data.m_itemType, data.m_attack.m_attackType));
            // Renaming the rod must leave the club's shared data alone, so the club still reads
            // $item_club.
            Assert.Equal("$item_club", ObjectDB.instance.GetItemPrefab("Club").GetComponent<ItemDrop>().m_itemData.m_shared.m_name);
            Assert.Same(rod, ZNetScene.instance.GetPrefab(SeekerPlugin.RodPrefabName));
            // Single also proves that exactly one item was registered.
            ItemConfig recipe = ItemManager.Instance.Items.Single().ItemConfig;
            Assert.Equal(("piece_workbench", 2), (recipe.CraftingStation, recipe.MinStationLevel));
            Assert.Equal(new[] { "FineWood 4", "SurtlingCore 1", "GreydwarfEye 3" }, recipe.Requirements.Select(r => r.Item + " " + r.Amount));

            // Loading is held back so Club can first be taken out of both registries. The plugin
            // then logs one error and registers no rod.
            Start(load: false);
            GameObject club = ZNetScene.instance.GetPrefab("Club");
            ZNetScene.instance.m_prefabs.Remove(club);
            ObjectDB.instance.m_items.Remove(club);
            H.Load();
            Assert.Contains("[Error  :ValSeeker] Vanilla prefab 'Club' not found, the Seeker Rod was not created.", H.Lines);
            Assert.Null(ObjectDB.instance.GetItemPrefab(SeekerPlugin.RodPrefabName));
        }

        [Fact]
        public void Targets_AreReadFromTheSetting_AvailableOnlyWithAPrefab_AndReadAgainWhenChanged()
        {
            // With RequireKnownResource off, nothing has to be learned. The four entries cover an
            // unreadable colour, too few fields, an icon item that does not exist and a prefab
            // that does not exist.
            Start("[Discovery]\nRequireKnownResource = false\n[Targets]\n" +
                "Targets = Tin|TinOre|#zz|Pickable_Tin ; bad|entry ; Ghost|NoSuchItem|#ff0000|Pickable_Thistle ; Gone|TinOre|#00ff00|NoPrefab\n");
            // Only the two-field entry is reported as unreadable; the other three parse.
            Assert.Contains("[Warning:ValSeeker] Targets: cannot read 'bad|entry' (expected Name|IconItem|Colour|prefabs).", H.Lines);
            Do("place Pickable_Tin 5 0 0", "equip", "press Attack", "wait 0.3");
            // Gone is missing because its only prefab does not exist. Ghost stays because
            // Pickable_Thistle exists, even though its icon item does not. Tin counts the deposit
            // 5 m away.
            Assert.Contains("wheel: 0 Tin (1 nearby), 1 Ghost (none nearby)", H.Lines);
            var elements = global::Hud.instance.m_radialMenu.Elements;
            Assert.Same(ObjectDB.instance.GetItemPrefab("TinOre").GetComponent<ItemDrop>().m_itemData.m_shared.m_icons[0], elements[0].Sprite);
            // Without an icon item, Ghost gets a generated orb sprite named after it.
            Assert.Equal("valseeker_orb_ghost", elements[1].Sprite.name);

            Do("hover 0", "release Attack", "wait 0.3", "press Block", "wait 0.1");
            // Tin is sought with its deposit in reach, yet with its colour unreadable the tip
            // keeps the idle glow.
            Assert.Equal(RodAssets.IdleGlow.ToString(), TipLight.color.ToString());

            // Changing the setting while running replaces the list at once, and Iron now claims
            // the same Pickable_Tin deposit.
            Do("release Block", "set Targets Targets Iron|IronScrap|#8a5a3c|Pickable_Tin", "press Attack", "wait 0.3");
            Assert.Contains("wheel: 0 Iron (1 nearby)", H.Lines);
        }

        [Fact]
        public void Picker_ListsKnownTargetsWithCounts_AndChoosesTheHoveredOneOnRelease()
        {
            Start();
            // The rock4_copper 100 m behind lies outside the 40 m reach, so Copper still counts
            // one nearby.
            Do("place Pickable_Tin 10 0 0", "place MineRock_Copper 0 0 20", "place rock4_copper 0 0 -100",
                "learn TinOre", "learn CopperOre", "equip");
            Choose(1);
            Assert.Contains("wheel: 0 Tin (1 nearby), 1 Copper (1 nearby)", H.Lines);
            Assert.Contains("message (TopLeft): Seeking Copper", H.Lines);
            Assert.Contains("wheel closed", H.Lines);
            // The choice is stored on the rod item itself, under valseeker.target, as the target's
            // key.
            Assert.Equal("valseeker_copper", H.RodItem.m_customData["valseeker.target"]);
        }

        [Fact]
        public void Seeking_ShowsTheClosestLiveDepositWithinReach()
        {
            Start();
            // The tins stand 30, 12 and 39 m away. The thistle at 3 m is no Tin prefab and is
            // ignored.
            Seek("TinOre", "place Pickable_Tin 30 0 0", "place Pickable_Tin 0 0 -12", "place Pickable_Tin 0 0 39", "place Pickable_Thistle 3 0 0");
            Assert.Equal("Tin: <color=#80ff80>12 m</color>", HudLine);
            // Picking the 12 m tin leaves the 30 m one as closest.
            Do("pick 2", "wait 0.6");
            Assert.Equal("Tin: <color=#80ff80>30 m</color>", HudLine);
            // From z 100 the tins are about 104 and 61 m away, both outside the 40 m reach.
            Do("move 0 0 100", "wait 0.6");
            Assert.Equal("Tin: <color=#ff9040>nothing within 40 m</color>", HudLine);
        }

        [Fact]
        public void Facing_ThePlayerAndTheRodTurnToTheFind_TheTipGlowsInItsColour_OtherRodsStayIdle()
        {
            Start();
            Do("place Pickable_Tin 10 0 0", "learn TinOre", "equip");
            Choose(0);
            // A second player holding a clone of the rod checks that the main player's seeking
            // leaves another rod idle.
            GameObject other = new GameObject("Other");
            other.AddComponent<Skills>();
            Player otherPlayer = other.AddComponent<Player>();
            otherPlayer.m_rightHand = new GameObject("hand").transform;
            otherPlayer.m_rightHand.SetParent(other.transform, false);
            otherPlayer.EquipItem(H.RodItem.Clone());

            Do("press Block", "wait 0.7");
            // The tin lies along +x, so the player turns to a yaw of 90 degrees.
            Assert.Equal(90f, Example.Host.Yaw(H.Player.transform.rotation * Vector3.forward), 1);
            Assert.Equal("point", H.Player.m_emote);
            Vector3 aim = H.Player.GetComponentInChildren<SeekerVisual>().transform.rotation * Vector3.up;
            // The rod's up axis tilts 50 degrees off straight down and leans toward the find on
            // +x.
            Assert.Equal(50.0, System.Math.Acos(Vector3.Dot(Vector3.down, aim)) * 180 / System.Math.PI, 1);
            Assert.True(aim.x > 0.7f);
            Assert.Equal(new Color(0.784f, 0.8f, 0.831f).ToString(), TipLight.color.ToString());
            Assert.True(H.Player.GetComponentInChildren<LineRenderer>().enabled);
            Assert.Equal(RodAssets.IdleGlow.ToString(), other.GetComponentInChildren<Light>().color.ToString());

            Do("release Block", "wait 0.1");
            // Releasing block clears the emote, returns the tip to idle glow, disables the beam
            // and stands the rod upright again.
            Assert.Equal("", H.Player.m_emote);
            Assert.Equal(RodAssets.IdleGlow.ToString(), TipLight.color.ToString());
            Assert.False(H.Player.GetComponentInChildren<LineRenderer>(true).enabled);
            Assert.Equal(Vector3.up, H.Player.GetComponentInChildren<SeekerVisual>().transform.rotation * Vector3.up);
        }

        [Fact]
        public void Pings_TheNearSoundPlaysFasterTheCloserTheFind()
        {
            Start();
            // The finder's 1 s close and 5 s far frequencies, 5 m of 40: a ping every 1 + 4 * 5 / 40 = 1.5 s.
            Seek("TinOre", "place Pickable_Tin 5 0 0");
            // A 3.2 s wait fits two whole 1.5 s intervals.
            Do("wait 3.2");
            Assert.Equal(2, Count("ping: sfx_ping_near"));
        }

        [Fact]
        public void Smelling_GrowsEveryTickWhilePointing_AndOncePerDepositReached()
        {
            Start();
            Seek("TinOre", "place Pickable_Tin 4 0 0");
            // The tin 4 m away counts as reached as soon as seeking begins.
            Assert.Contains("message (Center): Found: Tin", H.Lines);
            Do("wait 5.1");
            // One 5 s tick ends within the 5.1 s wait, after which the accumulator reads 5.5.
            Assert.Equal(5.5f, H.Player.GetSkills().GetSkill(H.Smelling).m_accumulator, 3);
            // Seeking the same deposit again repeats no Found message and adds no skill. 0.5 s is
            // too short for another tick.
            Do("release Block", "wait 0.1", "press Block", "wait 0.5");
            Assert.Equal(1, Count("message (Center): Found: Tin"));
            Assert.Equal(5.5f, H.Player.GetSkills().GetSkill(H.Smelling).m_accumulator, 3);
        }

        [Fact]
        public void RodInHand_HintsAndKeepsAttackAndBlockFromTheGame_ButNotWithoutIt()
        {
            Start();
            // While the rod is equipped, neither press reaches the game, and the hint names both
            // buttons.
            Do("equip", "wait 0.1", "press Attack", "press Block", "wait 0.1");
            Assert.Contains("message (TopLeft): Seeker Rod: hold [Mouse 1] to choose a resource, hold [Mouse 2] to seek", H.Lines);
            Assert.DoesNotContain("attack reached the game", H.Lines);
            Assert.DoesNotContain("block reached the game", H.Lines);

            // Once the rod is unequipped, both inputs pass through again.
            Do("unequip", "wait 0.1");
            Assert.Contains("attack reached the game", H.Lines);
            Assert.Contains("block reached the game", H.Lines);
        }

        [Fact]
        public void Tooltip_ShowsTheChosenResourceAndTheReach()
        {
            Start();
            Do("tooltip");
            // With nothing chosen the tooltip shows a dash, and reach at skill level 0 is 40 m.
            Assert.EndsWith("Seeking: <color=orange>-</color> / Reach: <color=orange>40 m</color>", H.Lines.Last());
            Do("level 10", "learn TinOre", "equip");
            Choose(0);
            Do("tooltip");
            // Ten skill levels raise the reach from 40 to 50 m.
            Assert.EndsWith("Seeking: <color=orange>Tin</color> / Reach: <color=orange>50 m</color>", H.Lines.Last());
        }

        [Fact]
        public void Unload_RemovesThePatches_AndAnErrorInAFrameIsLoggedOnceAndStopsTheRod()
        {
            Start();
            Do("place Pickable_Tin 5 0 0", "learn TinOre", "equip");
            Choose(0);
            // Removing Skills makes the rod's frame throw. The error is logged once, the plugin
            // component disables itself and no Found message appears.
            Object.DestroyImmediate(H.Player.GetComponent<Skills>());
            Do("press Block", "wait 1");
            Assert.Single(H.Lines, l => l.StartsWith("[Error  :ValSeeker] Seeker Rod disabled after an error"));
            Assert.False(H.Plugin.GetComponent<SeekerPlugin>().enabled);
            Assert.DoesNotContain("message (Center): Found: Tin", H.Lines);

            // After unload, attack reaches the game although the rod is still equipped.
            Do("unload", "press Attack", "wait 0.1");
            Assert.Contains("attack reached the game", H.Lines);
        }
    }
}
