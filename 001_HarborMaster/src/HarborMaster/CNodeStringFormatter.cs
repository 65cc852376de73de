/*
 * Expands {a.b.c} placeholders in text with values read from a node graph. GetFormattedText finds
 * each placeholder with ValueRegex, resolves its dotted path through TraversePath starting at the
 * given node, and splices in the value's ToString() or "<PATH NOT FOUND>". Intermediate path parts
 * follow input contacts back to the node feeding them, and only the last part is read as a value.
 */
using System.Text.RegularExpressions;

namespace HarborMaster
{
    /// <summary>
    /// Replaces formatted strings (my.{input.1} should find node with name 'input.1' and replace the capture with its value
    /// </summary>
    public static class CNodeStringFormatter
    {
        public const string ValueRegex = @"(?<CompleteMatch>\{(?<Data>[\w\s]+(?:\.[\w\s]+)*)\})";

        public static string GetFormattedText(string rawText, CNode startNode)
        {
            var re = new Regex(ValueRegex);
            var matches = re.Matches(rawText);
            // Match indices refer to the original string, so offset accumulates the length change
            // from earlier replacements. Replacing {x} (3 chars) with "42" gives difference -1,
            // which shifts later matches one place left.
            var offset = 0;
            foreach (Match match in matches)
            {
                var path = match.Groups["Data"].Value;
                var value = GetValue(path, startNode);
                var valueText = value != null ? value.ToString() : "<PATH NOT FOUND>";
                var difference = valueText.Length - match.Length;
                rawText = rawText.Remove(match.Index + offset, match.Length);
                rawText = rawText.Insert(match.Index + offset, valueText);
                offset += difference;
            }
            return rawText;
        }

        private static object GetValue(string path, CNode startNode)
        {
            string[] pathParts = path.Split('.');
            return TraversePath(pathParts, 0, startNode);
        }

        private static object TraversePath(string[] pathParts, int curIdx, CNode curNode)
        {
            // On the last segment, an input contact with that name wins over an output contact,
            // and if neither exists the result is null.
            if (pathParts.Length-1 == curIdx)
            {
                CTypedNodeContact searchedContact;
                searchedContact = curNode.GetInput(pathParts[curIdx]) as CTypedNodeContact;
                if (searchedContact != null)
                {
                    return searchedContact.GetValueAsObject();
                }
                searchedContact = curNode.GetOutput(pathParts[curIdx]) as CTypedNodeContact;
                if (searchedContact != null)
                {
                    return searchedContact.GetValueAsObject();
                }
                return null;
            }
            CTypedNodeContact inputContact = (curNode.GetInput(pathParts[curIdx]) as CTypedNodeContact);
            if (inputContact != null)
            {
                // Non-final segments must name an input, and traversal continues at the start node
                // of that input's first connection.
                return TraversePath(pathParts, curIdx + 1, inputContact.Connections[0].StartNode);
            }
            return null;
        }

    }

}
