// Stand-in for the game's world classes (ZDO, ZDOMan, zones, net scene): not the game, only what the plug-in calls plus the host's set-up members.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class StringExtensionMethods
{
    // A deterministic 32-bit hash (FNV-1a over the UTF-16 chars); prefab ids and ZDO keys use it.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            // This hash is FNV-1a, which the game's own GetStableHashCode does not use, so every
            // id computed here (prefab hashes, ZDOVars keys) differs from the number the game
            // gives for the same string.
            uint hash = 2166136261;
            foreach (char c in str)
            {
                hash ^= c;
                hash *= 16777619;
            }

            return (int)hash;
        }
    }
}

public static class ZDOVars
{
    public static readonly int s_picked = "picked".GetStableHashCode();
    public static readonly int s_health = "health".GetStableHashCode();
}

public readonly struct ZDOID : IEquatable<ZDOID>
{
    public readonly long UserID;
    public readonly uint ID;

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);
    public override int GetHashCode() => UserID.GetHashCode() ^ ((int)ID * 397);
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

// One networked object's data: its prefab, pose and keyed values.
public class ZDO
{
    public ZDOID m_uid;

    private int m_prefab;
    private Vector3 m_position;
    private Quaternion m_rotation = Quaternion.identity;
    private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
    private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
    private readonly Dictionary<int, string> m_strings = new Dictionary<int, string>();

    public ZDO(ZDOID uid, Vector3 position)
    {
        m_uid = uid;
        m_position = position;
    }

    public int GetPrefab() => m_prefab;
    public Vector3 GetPosition() => m_position;
    public Quaternion GetRotation() => m_rotation;

    public bool GetBool(int hash, bool defaultValue = false) => m_bools.TryGetValue(hash, out bool v) ? v : defaultValue;
    public float GetFloat(string name, float defaultValue = 0f) => GetFloat(name.GetStableHashCode(), defaultValue);
    public float GetFloat(int hash, float defaultValue = 0f) => m_floats.TryGetValue(hash, out float v) ? v : defaultValue;
    public string GetString(int hash, string defaultValue = "") => m_strings.TryGetValue(hash, out string v) ? v : defaultValue;

    // STAND-IN ONLY: the host's setters.
    public void Set(int hash, bool value) => m_bools[hash] = value;
    public void Set(int hash, float value) => m_floats[hash] = value;
    public void Set(string name, float value) => m_floats[name.GetStableHashCode()] = value;
    public void Set(int hash, string value) => m_strings[hash] = value;
    public void SetPosition(Vector3 position) => m_position = position;
    public void SetRotation(Quaternion rotation) => m_rotation = rotation;
    public void SetPrefab(int prefabHash) => m_prefab = prefabHash;
}

// A little-endian byte package, written and read in order; stored as base64.
public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(string base64) : this()
    {
        byte[] data = Convert.FromBase64String(base64);
        m_stream.Write(data, 0, data.Length);
        m_stream.Position = 0;
    }

    public void Write(int value) => m_writer.Write(value);
    public void Write(float value) => m_writer.Write(value);

    public string GetBase64()
    {
        m_writer.Flush();
        return Convert.ToBase64String(m_stream.ToArray());
    }

    // Reading past the end throws EndOfStreamException.
    public int ReadInt() => m_reader.ReadInt32();
    public float ReadSingle() => m_reader.ReadSingle();
}

public struct Vector2i : IEquatable<Vector2i>
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool Equals(Vector2i other) => x == other.x && y == other.y;
    public override bool Equals(object obj) => obj is Vector2i other && Equals(other);
    public override int GetHashCode() => x * 7919 ^ y;
    public override string ToString() => "(" + x + ", " + y + ")";
}

public struct SimulationDistance
{
    public int NearSimulationDistance { get; }
    public int FarSimulationDistance { get; }
    public bool FromServer { get; }

    public SimulationDistance(int near, int far, bool fromServer)
    {
        NearSimulationDistance = near;
        FarSimulationDistance = far;
        FromServer = fromServer;
    }
}

// Keeps every ZDO of the world and answers zone queries.
public class ZDOMan
{
    public static ZDOMan instance;

    // Ids are unique in the whole process, across ZDOMan instances.
    private static uint s_nextId;
    private readonly List<ZDO> m_objects = new List<ZDO>();

    public ZDOMan()
    {
        instance = this;
    }

    // STAND-IN ONLY: the host places an object in the world.
    public ZDO CreateNewZDO(Vector3 position, int prefabHash)
    {
        var zdo = new ZDO(new ZDOID(1L, ++s_nextId), position);
        zdo.SetPrefab(prefabHash);
        m_objects.Add(zdo);
        return zdo;
    }

    // Objects whose zone lies within the near distance (zones each way) go into sectorObjects; those
    // beyond it but within the far distance into distantSectorObjects, when given.
    public void FindSectorObjects(Vector2i sector, SimulationDistance distance, List<ZDO> sectorObjects, List<ZDO> distantSectorObjects)
    {
        int near = distance.NearSimulationDistance;
        int far = distance.FarSimulationDistance;
        foreach (ZDO zdo in m_objects)
        {
            Vector2i zone = ZoneSystem.GetZone(zdo.GetPosition());
            int dx = Math.Abs(zone.x - sector.x);
            int dy = Math.Abs(zone.y - sector.y);
            if (dx <= near && dy <= near)
            {
                sectorObjects.Add(zdo);
            }
            else if (distantSectorObjects != null && dx <= far && dy <= far)
            {
                distantSectorObjects.Add(zdo);
            }
        }
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;

    // STAND-IN ONLY: the host's flat ground height.
    public float m_groundHeight;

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

    // 64 m zones; zone (0,0) spans -32..32 on x and z.
    public static Vector2i GetZone(Vector3 point)
    {
        return new Vector2i(Mathf.FloorToInt((point.x + 32f) / 64f), Mathf.FloorToInt((point.z + 32f) / 64f));
    }

    /// <summary>
    /// This always succeeds with the one flat m_groundHeight, whatever p is, while the game's
    /// version looks up the terrain under p, so a height or success seen here says nothing about
    /// real ground.
    /// </summary>
    public bool GetGroundHeight(Vector3 p, out float height)
    {
        height = m_groundHeight;
        return true;
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    // STAND-IN ONLY: what GetSyncedSimulationDistance returns.
    public SimulationDistance m_simulationDistance = new SimulationDistance(2, 4, false);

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

    public SimulationDistance GetSyncedSimulationDistance() => m_simulationDistance;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();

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

    public GameObject GetPrefab(string name)
    {
        foreach (GameObject prefab in m_prefabs)
        {
            if (prefab != null && prefab.name == name)
            {
                return prefab;
            }
        }

        return null;
    }

    public GameObject GetPrefab(int hash)
    {
        foreach (GameObject prefab in m_prefabs)
        {
            if (prefab != null && prefab.name.GetStableHashCode() == hash)
            {
                return prefab;
            }
        }

        return null;
    }
}
