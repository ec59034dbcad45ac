/*
 * Pins down the rules beneath the rod's jobs, using the same scripted host. These cover standing
 * parts of mine rocks, the strict reach and explored-map limits, parsing of the target setting,
 * and how the picker opens and closes. They also cover input priority, the reach caps, HUD
 * wording, ping sounds, and the generated meshes, textures and icon. Each HUD check follows a
 * wait, so the changed world state has shown.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ValSeeker.Tests
{
    // The rules the jobs rest on, a test for each group of related cases.
    public class RuleTests : HostTest
    {
        [Fact]
        public void DepositLayout_MineRockAimsAtItsClosestStandingPart_TurnedWithTheRock()
        {
            Start();
            // Parts at (1.5, 0.5, 0), (-1.5, 0.5, 0) and (0, 0.5, 1.5); turned 90 degrees they stand at
            // z 18.5 and 21.5 and x 1.5.
            Seek("CopperOre", "place MineRock_Copper 0 0 20 90");
            // The part at z 18.5, half a metre up, is about 18.5 m away and shows as 19 m.
            Assert.Equal("Copper: <color=#80ff80>19 m</color>", HudLine);
            // Breaking part 0 leaves the part at x 1.5, z 20, about 20.1 m away, as the closest.
            Do("break 1 0", "wait 0.6");
            Assert.Equal("Copper: <color=#80ff80>20 m</color>", HudLine);
            Do("break 1 2", "break 1 1", "wait 0.6");
            Assert.Equal("Copper: <color=#ff9040>nothing within 40 m</color>", HudLine);
        }

        [Fact]
        public void DepositLayout_MineRock5ReadsItsPackedHealth()
        {
            Start();
            // Parts at (2, 1, 0), (-2, 1, 0), (0, 1, 2) and (0, 1, -2), the last 18 m away.
            Seek("CopperOre", "place rock4_copper 0 0 20");
            // The part at (0, 1, 18) is 18.03 m from the player, shown as 18 m.
            Assert.Equal("Copper: <color=#80ff80>18 m</color>", HudLine);
            ZDO rock = H.Zdo(1);

            // Fewer entries than parts: the parts past them are gone.
            ZPackage two = new ZPackage();
            // A count of 2, then healths 50 and 0: only part 0 stands, at (2, 1, 20), about 20.1 m
            // away.
            two.Write(2);
            two.Write(50f);
            two.Write(0f);
            rock.Set(ZDOVars.s_health, two.GetBase64());
            Do("wait 0.6");
            Assert.Equal("Copper: <color=#80ff80>20 m</color>", HudLine);

            // A package that can't be read counts every part as standing.
            ZPackage broken = new ZPackage();
            // It claims four entries but holds only one float, so reading it fails.
            broken.Write(4);
            broken.Write(0f);
            rock.Set(ZDOVars.s_health, broken.GetBase64());
            Do("wait 0.6");
            Assert.Equal("Copper: <color=#80ff80>18 m</color>", HudLine);

            // Breaking all four parts leaves nothing standing, whatever the package said.
            Do("break 1 0", "break 1 1", "break 1 2", "break 1 3", "wait 0.6");
            Assert.Equal("Copper: <color=#ff9040>nothing within 40 m</color>", HudLine);
        }

        [Fact]
        public void FindClosest_KeepsStrictlyInsideTheReach_AndToExploredAreasWhenAsked()
        {
            Start("[Discovery]\nRequireExploredMap = true\n");
            // The tin at exactly 40 m is outside the strict reach, and the one at 39.9 m is not
            // yet explored.
            Seek("TinOre", "place Pickable_Tin 40 0 0", "place Pickable_Tin 0 0 -39.9");
            Assert.Equal("Tin: <color=#ff9040>nothing within 40 m</color>", HudLine);
            // Exploring around the 40 m tin changes nothing, since it stays outside the reach.
            Do("explore 40 0 5", "wait 0.6");
            Assert.Equal("Tin: <color=#ff9040>nothing within 40 m</color>", HudLine);
            Do("explore 0 -40 5", "wait 0.6");
            // The 39.9 m tin, once explored, rounds to 40 m on the HUD.
            Assert.Equal("Tin: <color=#80ff80>40 m</color>", HudLine);
        }

        [Fact]
        public void Targets_ParseTrimsFields_DropsEntriesWithoutKeyOrPrefabs_AndCountsADepositForTheFirstTargetOnly()
        {
            // Spaces around fields and prefab names are trimmed, and Both lists two prefabs. The
            // entry keyed $ and the one with no prefabs are dropped without a warning.
            Start("[Discovery]\nRequireKnownResource = false\n[Targets]\n" +
                "Targets = Ore | TinOre | #ffffff | Pickable_Tin ;Both|TinOre|#ffffff| Pickable_Tin , Pickable_Thistle;$|TinOre|#fff|Pickable_Tin;Empty|TinOre|#fff|\n");
            Do("place Pickable_Tin 5 0 0", "place Pickable_Thistle 6 0 0", "equip", "press Attack", "wait 0.3");
            // The tin counts only for Ore, the first target claiming it, so Both's one nearby is
            // the thistle.
            Assert.Contains("wheel: 0 Ore (1 nearby), 1 Both (1 nearby)", H.Lines);
            // Two of the four entries survive parsing, and both have prefabs in this world.
            Assert.Contains("[Info   :ValSeeker] Seeker targets in this world: 2 of 2.", H.Lines);
            Assert.DoesNotContain(H.Lines, l => l.Contains("cannot read"));
        }

        [Fact]
        public void Picker_OpensOncePerPress_SaysWhyItCannotOpen()
        {
            Start();
            Do("equip", "press Attack", "wait 1");
            // Holding attack for a whole second still gives a single message; a new press gives
            // the next.
            Assert.Equal(1, Count("message (Center): You have not found any of these resources yet"));
            Do("release Attack", "wait 0.1", "press Attack", "wait 0.3");
            Assert.Equal(2, Count("message (Center): You have not found any of these resources yet"));

            // With no radial menu on the HUD, the picker reports that it could not open.
            global::Hud.instance.m_radialMenu = null;
            Do("learn TinOre", "release Attack", "wait 0.1", "press Attack", "wait 0.3");
            Assert.Contains("message (Center): The resource picker could not open", H.Lines);
        }

        [Fact]
        public void Picker_WaitsOutTheGrace_ClosesOnEscapeOrBlock_AndUnderGamepadOnlyConfirmChooses()
        {
            Start();
            // The release comes 0.2 s after opening. The wheel is still open 0.05 s later and
            // chooses only once the wait is over.
            Do("learn TinOre", "learn CopperOre", "equip", "press Attack", "wait 0.2", "hover 1", "release Attack", "wait 0.05");
            Assert.DoesNotContain("wheel closed", H.Lines);
            Do("wait 0.3");
            Assert.Contains("message (TopLeft): Seeking Copper", H.Lines);

            foreach (string close in new[] { "Escape", "Block", "JoyRadialClose" })
            {
                // Each pass opens the wheel, hovers Tin and closes it with the given input before
                // release, so nothing is chosen.
                Do("press Attack", "wait 0.3", "hover 0", "press " + close, "wait 0.05", "release Attack", "release " + close, "wait 0.3");
            }

            // There are four closings: one after choosing Copper and one for each close input.
            Assert.Equal(4, Count("wheel closed"));
            Assert.DoesNotContain("message (TopLeft): Seeking Tin", H.Lines);

            // Under gamepad, releasing the attack button leaves the wheel open until confirm is
            // pressed.
            Do("gamepad on", "press JoyAttack", "wait 0.3", "hover 0", "release JoyAttack", "wait 0.5");
            Assert.DoesNotContain("message (TopLeft): Seeking Tin", H.Lines);
            Do("press JoyRadialInteract", "wait 0.05");
            Assert.Contains("message (TopLeft): Seeking Tin", H.Lines);
        }

        [Fact]
        public void Rod_AttackWinsOverBlock_AndNoInputWhileAUiHoldsIt()
        {
            Start();
            Seek("TinOre", "place Pickable_Tin 5 0 0");
            Assert.Equal("Tin: <color=#80ff80>5 m</color>", HudLine);
            // Attack while blocking opens the picker and stops seeking, which empties the HUD
            // line.
            Do("press Attack", "wait 0.1");
            Assert.Equal("", HudLine);

            // With the inventory open, neither press starts seeking or opens another wheel.
            Do("release Attack", "release Block", "open inventory", "press Attack", "press Block", "wait 0.5");
            Assert.Equal("", HudLine);
            Assert.Equal(1, H.Lines.Count(l => l.StartsWith("wheel: ")));
        }

        [Fact]
        public void Reach_GrowsWithSmelling_CappedByMaxRadiusAndTheSimulationDistance()
        {
            Start();
            Do("level 100", "tooltip");
            // At level 100 reach is capped at 128 m.
            Assert.EndsWith("Reach: <color=orange>128 m</color>", H.Lines.Last());
            Do("set Range MaxRadius 100", "tooltip");
            Assert.EndsWith("Reach: <color=orange>100 m</color>", H.Lines.Last());
            // A short simulation distance caps reach at 64 m, below the 100 m MaxRadius.
            ZNet.instance.m_simulationDistance = new SimulationDistance(1, 2, false);
            Do("tooltip");
            Assert.EndsWith("Reach: <color=orange>64 m</color>", H.Lines.Last());
        }

        [Fact]
        public void HudLine_TellsBuriedBeforeBelowAndAbove_AndAsksForAChoiceFirst()
        {
            Start();
            // Seeking with nothing chosen asks for a choice both on the HUD and in a message.
            Do("equip", "press Block", "wait 0.1");
            Assert.Equal("<color=#ff9040>Choose a resource first (hold [Mouse 1])</color>", HudLine);
            Assert.Contains("message (Center): Choose a resource first (hold [Mouse 1])", H.Lines);
            Do("release Block");

            Seek("TinOre", "place Pickable_Tin 3 -6 0");
            // The tin at (3, -6, 0) is about 6.7 m away, shown as 7 m, and counts as buried.
            Assert.Equal("Tin: <color=#80ff80>7 m</color> (buried)", HudLine);
            // Lowering the ground beneath the tin leaves it no longer buried, only lower than the
            // player.
            ZoneSystem.instance.m_groundHeight = -10f;
            Do("wait 0.6");
            Assert.Equal("Tin: <color=#80ff80>7 m</color> (below you)", HudLine);
            // From y -12 the tin is again 6.7 m away, now above the player.
            Do("move 0 -12 0", "wait 0.6");
            Assert.Equal("Tin: <color=#80ff80>7 m</color> (above you)", HudLine);
        }

        [Fact]
        public void Pings_MediumAndFarSoundsByDistance_AndSoundsOffOnlyGlows()
        {
            Start();
            // 20 m of 40 pings the medium sound every 3 s; 30 m the far one every 4 s.
            Seek("TinOre", "place Pickable_Tin 20 0 0");
            Do("wait 3.1");
            Assert.Equal(1, Count("ping: sfx_ping_med"));
            // Moving to x -10 puts the tin 30 m away.
            Do("move -10 0 0", "wait 4.1");
            Assert.Equal(1, Count("ping: sfx_ping_far"));

            // With sounds off and the player back at 20 m, the ping counts stay at one each.
            Do("set Controls Sounds false", "move 0 0 0", "wait 3.1");
            Assert.Equal(1, Count("ping: sfx_ping_med"));
            Assert.Equal(1, Count("ping: sfx_ping_far"));
        }

        [Fact]
        public void RodAssets_MeshesHaveTheirCounts_FaceOut_TheShaftTextureWraps_TheIconCornerIsClear()
        {
            Start();
            Transform visual = ObjectDB.instance.GetItemPrefab(SeekerPlugin.RodPrefabName).transform.Find("attach").Find("seeker_visual");
            Mesh shaft = visual.Find("seeker_shaft").GetComponent<MeshFilter>().sharedMesh;
            Mesh tip = visual.Find("seeker_tip").GetComponent<MeshFilter>().sharedMesh;
            // Both meshes must keep these exact vertex and index counts.
            Assert.Equal((25 * 7 + 2, 24 * 6 * 6 + 24 * 6), (shaft.vertexCount, shaft.triangles.Length));
            Assert.Equal((21 * 15, 20 * 14 * 6), (tip.vertexCount, tip.triangles.Length));
            // Unity's front faces are clockwise from outside: Cross(b - a, c - a) points out.
            Vector3[] v = shaft.vertices, n = shaft.normals;
            int[] t = shaft.triangles;
            // Each shaft triangle's winding must agree with its vertex normals, or its front face
            // would point inward.
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
                Assert.True(Vector3.Dot(face, n[t[i]] + n[t[i + 1]] + n[t[i + 2]]) > 0f, "shaft triangle " + i / 3);
            }

            const int size = 64;
            // The left and right columns of every row must nearly match, so the texture wraps
            // round the shaft without a seam.
            Color[] wood = RodAssets.RenderShaftTexture(size);
            for (int y = 0; y < size; y++)
            {
                Color left = wood[y * size], right = wood[y * size + size - 1];
                Assert.True(Mathf.Abs(left.r - right.r) + Mathf.Abs(left.g - right.g) + Mathf.Abs(left.b - right.b) < 0.15f, "seam at row " + y);
            }

            // The icon's first and last pixels, at opposite corners, must be fully transparent.
            Color[] icon = RodAssets.RenderIcon(128);
            Assert.Equal(0f, icon[0].a);
            Assert.Equal(0f, icon[128 * 128 - 1].a);
        }
    }
}
