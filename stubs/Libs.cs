// Stand-in for the shared library Libs: Globals.FilterVietkey.
using System.Globalization;
using System.Linq;
using System.Text;

namespace Libs
{
    public static class Globals
    {
        // "Ảnh đẹp.jpg" -> "Anh dep.jpg": drops the Vietnamese diacritics
        public static string FilterVietkey(string text)
        {
            string letters = new string(text.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
            return letters.Replace('đ', 'd').Replace('Đ', 'D').Normalize(NormalizationForm.FormC);
        }
    }
}
