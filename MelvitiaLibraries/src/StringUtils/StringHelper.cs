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

        /// <summary>
        /// The data as hex, 16 bytes a line.
        /// </summary>
        public static string DataToNiceString(byte[] data)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < data.Length; i += 16)
            {
                sb.AppendLine(BitConverter.ToString(data, i, Math.Min(16, data.Length - i)));
            }

            return sb.ToString();
        }
    }
}
