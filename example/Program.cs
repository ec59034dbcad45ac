// Starts the plug-in as the game and its loader would, then runs the commands typed on standard
// input (one a line; "help" lists them). Option: --language NAME (English by default).
using System;

namespace ValSeeker.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int option = Array.IndexOf(args, "--language");
            string language = option >= 0 && option + 1 < args.Length ? args[option + 1] : "English";
            Host host = new Host(language, "BepInEx/config", System.Console.WriteLine);
            System.Console.WriteLine("ready; type 'help' for the commands");
            string line;
            while ((line = System.Console.ReadLine()) != null && host.Execute(line))
            {
            }

            return 0;
        }
    }
}
