using System;
using System.IO;
using System.Linq;
using UnityEngine;
using ValSeeker.Example;
using Xunit;

// The plug-in, the engine and the game keep their state in statics: one world at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValSeeker.Tests
{
    // Each test runs the plug-in in the example's world, as the example does, with its own config folder.
    public abstract class HostTest
    {
        protected Host H;
        protected string ConfigFile;

        protected void Start(string config = null, string language = "English", bool load = true)
        {
            string folder = Path.Combine(Path.GetTempPath(), "valseeker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ConfigFile = Path.Combine(folder, SeekerPlugin.ModGuid + ".cfg");
            if (config != null)
            {
                File.WriteAllText(ConfigFile, config);
            }

            H = new Host(language, folder, null, load);
        }

        protected void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                H.Execute(command);
            }
        }

        // Opens the picker with attack, points at element `index` and chooses it by releasing.
        protected void Choose(int index)
        {
            Do("press Attack", "wait 0.3", "hover " + index, "release Attack", "wait 0.3");
        }

        // Places deposits, learns the item, chooses the first listed target and holds block.
        protected void Seek(string item, params string[] places)
        {
            Do(places);
            Do("learn " + item, "equip");
            Choose(0);
            Do("press Block", "wait 0.1");
        }

        protected static string HudLine => global::Hud.instance.m_hoverName.text;

        protected int Count(string line) => H.Lines.Count(l => l == line);

        protected Light TipLight => H.Player.GetComponentInChildren<Light>();
    }
}
