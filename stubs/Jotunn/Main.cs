// Stand-in for Jotunn (a library of the game's mods), not the real thing: its id, attribute and a reset.
using System;
using Jotunn.Managers;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";

        // STAND-IN ONLY: drops every manager's state (event handlers, cloned prefabs, items, translations) between the host's worlds.
        public static void Reset()
        {
            PrefabManager.Drop();
            SkillManager.s_instance = null;
            ItemManager.s_instance = null;
            LocalizationManager.s_instance = null;
        }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        NotEnforced,
        VersionCheckOnly,
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        None,
        Major,
        Minor,
        Patch
    }

    // Read by the game's server to refuse clients whose mods differ; nothing here checks it.
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }

        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }
    }
}
