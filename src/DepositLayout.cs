/*
 * Records, per prefab hash, where a deposit's collider pieces sit relative to its root, then
 * combines those offsets with a ZDO's position, rotation and stored health to find the nearest
 * piece still standing. Of builds a layout on first request and keeps it until ZNetScene.instance
 * changes. Build picks the kind from the prefab's mining component and gathers offsets through
 * PartCenters. ClosestLivePart reads health from the ZDO on every call, so the cache holds only
 * geometry and key names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValSeeker
{
    /// Where a target's pieces sit, for aiming at the nearest live one instead of the ZDO position.
    ///
    /// Mine rocks are the reason: a rock with only some of its pieces left may have nothing at the
    /// position the ZDO carries.
    ///
    /// Cached per prefab.
    internal class DepositLayout
    {
        private enum Kind { Point, MineRock, MineRock5 }
        private static readonly int PickedHash = ZDOVars.s_picked;
        private static readonly int HealthHash = ZDOVars.s_health;

        private Kind m_kind = Kind.Point;
        /// <summary>
        /// Offsets in the prefab root's local space, indexed the same way as the health values read
        /// back in ClosestLivePart.
        /// </summary>
        private Vector3[] m_parts = new Vector3[0];
        private string[] m_healthKeys = new string[0];
        /// <summary>
        /// The MineRock's m_health, used as the default for a part whose key was never written, so
        /// an untouched part counts as alive.
        /// </summary>
        private float m_fullHealth;

        private static readonly Dictionary<int, DepositLayout> s_cache = new Dictionary<int, DepositLayout>();
        /// <summary>
        /// Scratch list shared by every ClosestLivePart call and cleared at its start.
        /// </summary>
        private static readonly List<int> s_indices = new List<int>();
        private static ZNetScene s_cacheSource;

        /// The cache is dropped whenever the scene changes.
        public static DepositLayout Of(int prefabHash)
        {
            var scene = ZNetScene.instance;
            if (s_cacheSource != scene)
            {
                s_cache.Clear();
                s_cacheSource = scene;
            }

            if (!s_cache.TryGetValue(prefabHash, out var layout))
            {
                // A null scene or unknown hash still caches a Point layout, so the same hash is
                // not retried until the scene changes.
                layout = Build(scene != null ? scene.GetPrefab(prefabHash) : null);
                s_cache[prefabHash] = layout;
            }
            return layout;
        }

        private static DepositLayout Build(GameObject prefab)
        {
            var layout = new DepositLayout();
            if (prefab == null)
            {
                return layout;
            }

            // MineRock5 is checked first, so a prefab carrying both components is laid out as
            // MineRock5 and gets no health keys.
            var mr5 = prefab.GetComponent<MineRock5>();
            var mr = prefab.GetComponent<MineRock>();
            if (mr5 != null)
            {
                layout.m_kind = Kind.MineRock5;
                layout.m_parts = PartCenters(prefab.transform, prefab);
            }
            else if (mr != null)
            {
                layout.m_kind = Kind.MineRock;
                layout.m_fullHealth = mr.m_health;
                // Pieces are searched under m_areaRoot when set, but offsets are still taken
                // relative to the prefab root so they line up with the ZDO position.
                layout.m_parts = PartCenters(prefab.transform, mr.m_areaRoot != null ? mr.m_areaRoot : prefab);
                layout.m_healthKeys = new string[layout.m_parts.Length];
                for (var i = 0; i < layout.m_healthKeys.Length; i++)
                {
                    layout.m_healthKeys[i] = "Health" + i;
                }
            }

            SeekerPlugin.Log.LogDebug("Deposit layout " + prefab.name + ": " + layout.m_kind + ", "
                + layout.m_parts.Length + " parts");
            return layout;
        }

        /// Part centres as offsets from the node, in the order the colliders are found.
        private static Vector3[] PartCenters(Transform root, GameObject areaRoot)
        {
            var points = new List<Vector3>();
            foreach (var collider in areaRoot.GetComponentsInChildren<Collider>(true))
            {
                if (!ActiveWithin(root, collider.transform))
                {
                    continue; // inactive pieces are skipped
                }

                Vector3 center;
                if (collider is BoxCollider box)
                {
                    center = box.center;
                }
                else if (collider is SphereCollider sphere)
                {
                    center = sphere.center;
                }
                else if (collider is CapsuleCollider capsule)
                {
                    center = capsule.center;
                }
                else if (collider is MeshCollider mesh && mesh.sharedMesh != null)
                {
                    // The bounds centre is the next most useful thing.
                    center = mesh.sharedMesh.bounds.center;
                }
                else
                {
                    // Other shapes: the collider's own origin.
                    center = Vector3.zero;
                }

                // Collider-local centre to world, then into the root's local space; e.g. a box
                // centred at (0,1,0) on a child at (2,0,0) with no rotation or scale gives
                // (2,1,0).
                points.Add(root.InverseTransformPoint(collider.transform.TransformPoint(center)));
            }
            return points.ToArray();
        }

        private static bool ActiveWithin(Transform root, Transform t)
        {
            // Walks up to, but not including, root, so root's own active state is never checked.
            while (t != null && t != root)
            {
                if (!t.gameObject.activeSelf)
                {
                    return false;
                }
                t = t.parent;
            }
            return true;
        }

        /// Closest part that is actually there, reading the health the world holds. Health <= 0 counts
        /// as broken.
        public bool ClosestLivePart(ZDO zdo, Vector3 from, out Vector3 point, out float sqrDistance)
        {
            var position = zdo.GetPosition();
            point = position;
            sqrDistance = (position - from).sqrMagnitude;

            // With no parts to choose between, the answer is the ZDO position itself, live unless
            // the picked flag is set.
            if (m_kind == Kind.Point || m_parts.Length == 0)
            {
                return !zdo.GetBool(PickedHash, false);
            }

            s_indices.Clear();
            if (m_kind == Kind.MineRock5)
            {
                var packed = zdo.GetString(HealthHash, "");
                if (packed.Length == 0)
                {
                    for (var i = 0; i < m_parts.Length; i++)
                    {
                        s_indices.Add(i);
                    }
                }
                else
                {
                    // { int count; float health * count }
                    try
                    {
                        var package = new ZPackage(packed);
                        var count = package.ReadInt();
                        // Only indices below both the stored count and the layout's part count are
                        // read; extra stored values are ignored and parts past the stored count
                        // are not added.
                        for (var i = 0; i < count && i < m_parts.Length; i++)
                        {
                            if (package.ReadSingle() > 0f)
                            {
                                s_indices.Add(i);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // A string that fails to parse is treated like an undamaged rock: any
                        // partial result is discarded and all parts count as live.
                        s_indices.Clear();
                        for (var i = 0; i < m_parts.Length; i++)
                        {
                            s_indices.Add(i);
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < m_parts.Length; i++)
                {
                    // Missing keys default to full health, so a part drops out only once its own
                    // key holds zero or less.
                    if (zdo.GetFloat(m_healthKeys[i], m_fullHealth) > 0f)
                    {
                        s_indices.Add(i);
                    }
                }
            }

            if (s_indices.Count == 0)
            {
                return false; // every piece gone
            }

            var rotation = zdo.GetRotation();
            sqrDistance = float.MaxValue;
            foreach (var i in s_indices)
            {
                // Offsets are rotated by the ZDO's rotation and added to its position; e.g. offset
                // (1,0,0), a 90-degree turn about Y and position (10,0,10) give (10,0,9).
                var p = position + rotation * m_parts[i];
                var d = (p - from).sqrMagnitude;
                if (d < sqrDistance)
                {
                    sqrDistance = d;
                    point = p;
                }
            }
            return true;
        }
    }
}
