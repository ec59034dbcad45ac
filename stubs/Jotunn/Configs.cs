// Stand-in for Jotunn (a library of the game's mods), not the real thing: skill, item and recipe descriptions.
namespace Jotunn.Configs
{
    public class SkillConfig
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public UnityEngine.Sprite Icon { get; set; }
        public float IncreaseStep { get; set; } = 1f;
    }

    /// <summary>
    /// Holds only recipe settings; Jotunn's real ItemConfig also carries the item's name,
    /// description, icons and more.
    /// </summary>
    public class ItemConfig
    {
        public string CraftingStation { get; set; }
        public int MinStationLevel { get; set; } = 1;
        public int Amount { get; set; } = 1;
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
    }

    public class RequirementConfig
    {
        public RequirementConfig(string item, int amount, int amountPerLevel = 0, bool recover = true)
        {
            Item = item;
            Amount = amount;
            AmountPerLevel = amountPerLevel;
            Recover = recover;
        }

        public string Item { get; set; }
        public int Amount { get; set; }
        public int AmountPerLevel { get; set; }
        public bool Recover { get; set; }
    }
}
