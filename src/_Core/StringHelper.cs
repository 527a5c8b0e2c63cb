/*
 * Wraps text on spaces, keeping the existing line breaks.
 */
using System.Text;

namespace _Core
{
    public static class StringHelper
    {
        /// <summary>
        /// Breaks lines at spaces so that none is longer than lineLength; existing breaks stay.
        /// </summary>
        public static string Wrap(string text, int lineLength)
        {
            StringBuilder result = new StringBuilder();
            // Each existing line is wrapped on its own, and its length count starts again at zero.
            string[] lines = text.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                {
                    result.Append('\n');
                }
                int length = 0;
                string[] words = lines[l].Split(' ');
                for (int w = 0; w < words.Length; w++)
                {
                    if (w > 0)
                    {
                        // A word goes on a new line when adding a space and the word would exceed
                        // the limit. With "aa bb cc" and 5: "aa bb" is exactly 5, so it stays;
                        // "cc" would make 8, so it breaks, giving "aa bb\ncc". A word longer than
                        // the limit is never split, and doubled spaces give empty words that are
                        // kept.
                        if (length + 1 + words[w].Length > lineLength)
                        {
                            result.Append('\n');
                            length = 0;
                        }
                        else
                        {
                            result.Append(' ');
                            length++;
                        }
                    }
                    result.Append(words[w]);
                    length += words[w].Length;
                }
            }
            return result.ToString();
        }
    }
}
