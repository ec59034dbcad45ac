using System.Collections.Generic;
using UnityEngine;

namespace ValSeeker
{
    // One resource the rod can look for, with its name, icon, colour and the prefabs that count
    // as a find.
    internal class SeekerTarget
    {
        public string Key;
        public string Name;
        public string IconItem;
        public Color Color;
        public string[] Prefabs;

        public Sprite Icon;
        public string KnownToken;

        /// <summary>
        /// Prefab hashes used when matching finds; filled outside this class.
        /// </summary>
        public readonly HashSet<int> Hashes = new HashSet<int>();

        public string LocalizedName { get { return SeekerPlugin.Localize(Name); } }

        public bool IsKnown(Player player)
        {
            // A target with no KnownToken is never known to any player.
            return player != null && KnownToken != null && player.IsKnownMaterial(KnownToken);
        }
    }
}
