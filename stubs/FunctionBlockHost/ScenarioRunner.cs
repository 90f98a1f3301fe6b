// Stand-in for the evaluation host that loads these function block plug-ins (the real host is not part of this
// project): it runs a scenario text line by line and returns what each line printed.
using System.Collections.Generic;

namespace FunctionBlockHost
{
    public class ScenarioRunner
    {
        public static List<string> Run(string scenarioText)
        {
            return new List<string>();
        }
    }
}
