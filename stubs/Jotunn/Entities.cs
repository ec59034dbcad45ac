// Stand-in for Jotunn (a library of the game's mods), not the real thing: a mod's item and its words.
using System.Collections.Generic;
using Jotunn.Configs;
using UnityEngine;

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public CustomItem(GameObject itemPrefab, bool fixReference, ItemConfig itemConfig)
        {
            ItemPrefab = itemPrefab;
            ItemDrop = itemPrefab != null ? itemPrefab.GetComponent<ItemDrop>() : null;
            FixReference = fixReference;
            ItemConfig = itemConfig;
        }

        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        public bool FixReference { get; set; }
        public ItemConfig ItemConfig { get; }
    }

    public class CustomLocalization
    {
        // Every word added, by language and key, kept so that none is lost.
        public Dictionary<string, Dictionary<string, string>> Translations { get; } = new Dictionary<string, Dictionary<string, string>>();

        // Keys carry no '$'; each word also goes to the game's Localization for that language.
        public void AddTranslation(ref string language, Dictionary<string, string> translations)
        {
            if (string.IsNullOrEmpty(language) || translations == null)
            {
                return;
            }
            if (!Translations.TryGetValue(language, out Dictionary<string, string> words))
            {
                Translations[language] = words = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, string> pair in translations)
            {
                words[pair.Key] = pair.Value;
                Localization.instance?.AddWord(language, pair.Key, pair.Value);
            }
        }
    }
}
