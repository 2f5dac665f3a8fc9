using System;
using System.Text;

namespace Melvitia.StringUtils
{
    public static class StringHelper
    {
        private const string Indent = "    ";

        /// <summary>
        /// Appends every line of text to target, indented and newline-terminated.
        /// </summary>
        public static void AppendWithIndent(this string text, StringBuilder target)
        {
            foreach (string line in (text ?? string.Empty).Replace("\r\n", "\n").TrimEnd('\n').Split('\n'))
            {
                target.Append(Indent).AppendLine(line);
            }
        }

        /// <summary>
        /// The same as AppendWithIndent, for chaining on the StringBuilder.
        /// </summary>
        public static StringBuilder AppendTextWithIndent(this StringBuilder sb, string text)
        {
            text.AppendWithIndent(sb);
            return sb;
        }
    }
}
