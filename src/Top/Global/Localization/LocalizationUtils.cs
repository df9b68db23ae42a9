/*
 * Helpers for splitting text on the '~' key delimiter and for testing whether a string holds only
 * spaces, used by LocalizationManager and LocalizationFileManager.
 */
using System.Collections.Generic;

namespace Brarorix.Top.Global.Localization
{
    public static class LocalizationUtils
    {
        //Splits text enclosed with '~' on separate groups and fills listToFill
        public static void SpliTextOnKeys(string text, List<string> listToFill, bool exceptWhiteSpaces)
        {
            // "~a~ ~b~" splits into "", "a", " ", "b", ""; the empty groups are always dropped.
            var groups = text.Split('~');

            for (var i = 0; i < groups.Length; i++)
            {
                var group = groups[i];

                if (string.IsNullOrEmpty(group))
                {
                    continue;
                }

                if (exceptWhiteSpaces && StringIsWhiteSpaces(group))
                {
                    continue;
                }

                listToFill.Add(group);
            }
        }

        public static bool StringIsWhiteSpaces(string str)
        {
            // Only ' ' is trimmed, so tabs or '\r' make a string count as non-blank; an empty
            // string counts as blank.
            if (str.Trim(' ').Length == 0)
            {
                return true;
            }

            return false;
        }
    }
}
