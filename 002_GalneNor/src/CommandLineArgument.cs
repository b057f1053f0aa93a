/*
 * Holds a command-line argument's name, help message and usage text, and formats them for display
 * as labelled lines joined by newlines.
 */
using System;
using System.Collections.Generic;

namespace GalneNor
{
    class CommandLineArgument
    {
        private List<CommandLineParams> args = new List<CommandLineParams>();

        public string Name { get; set; }
        public string HelpMessage { get; set; }
        public string Usage { get; set; }

        public override string ToString() {
            String result = "Name:  " + Name;


            // A null help message or usage adds no line, so an argument with only a name prints
            // just "Name:  " followed by the name.
            if (HelpMessage != null) {
                result += "\nHelp Message:  " + HelpMessage;
            }

            if (Usage != null) {
                result += "\nUsage:  " + Usage;
            }

            return result;
        }

        private class CommandLineParams
        {
            public string Name { get; set; }
            public string HelpMessage { get; set; }
            public string Usage{ get; set; }
        }
    }
}
