// Stand-in for the evaluation host program (not part of this project): `list` prints the blocks it finds,
// a scenario file runs blocks line by line.
using System;
using System.IO;

namespace FunctionBlockHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: FunctionBlockHost.exe list | <scenario file>");
                return 2;
            }
            if (args[0] == "list")
            {
                foreach (string line in BlockCatalog.List()) Console.WriteLine(line);
                return 0;
            }
            return new ScenarioRunner(Console.WriteLine).Execute(File.ReadAllText(args[0]));
        }
    }
}
