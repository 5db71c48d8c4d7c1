using System;

namespace LORVITRA.Text {
    /// <summary>
    /// Helpers for working with text.
    /// </summary>
    public sealed class StringHelper {
        private StringHelper() {
        }
        /// <summary>
        /// Returns the lines of a text, split at "\r\n", "\n" or "\r".
        /// </summary>
        public static string[] SplitLines(string text) {
            if(text == null)
                throw new ArgumentNullException("text");
            return text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }
    }
}
