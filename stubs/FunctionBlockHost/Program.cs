// Stand-in for the evaluation host program (not part of this project): `list` prints the blocks it finds,
// a scenario file runs blocks line by line.
using System;

namespace FunctionBlockHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
