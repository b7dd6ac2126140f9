// The start: does the host's part of Unity's player (registers the scene builders, builds the first scene,
// runs frames) and reads the typed commands, one per line, from standard input.
using System;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Boot();
            string line;
            while (!Host.Quit && (line = Console.ReadLine()) != null)
            {
                string output = Host.Execute(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }
    }
}
