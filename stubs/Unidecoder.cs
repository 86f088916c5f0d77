// Stand-in for BinaryAnalysis.UnidecodeSharp (not served): hands the transliteration on to the
// Diacritics package.
using Diacritics.Extensions;

namespace BinaryAnalysis.UnidecodeSharp
{
    /// <summary>
    /// Turns text with diacritics into plain ASCII letters.
    /// </summary>
    public static class Unidecoder
    {
        public static string Unidecode(string input)
        {
            return input.RemoveDiacritics();
        }
    }
}
