// Stand-in for the Standalone File Browser plug-in (SFB): the dialogs ask for a path on the console
// and read one line from the host's input; an empty line is a cancelled dialog.
using System;
using System.IO;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Where the dialogs read their answer: the host's input.</summary>
        public static TextReader input = Console.In;

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            Ask($"{title}: path to save ({defaultName}), empty to cancel");

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string path = Ask($"{title}: path to open, empty to cancel");
            return path == "" ? new string[0] : new[] { path };
        }

        private static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            return input.ReadLine()?.Trim() ?? "";
        }
    }
}
