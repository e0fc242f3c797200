using System.Text.RegularExpressions;
using Libs;

namespace cms.business
{
    public static class SEOHelper
    {
        // A news title without the characters that break a page title or an attribute
        public static string RemoveCharNewsTitleBad(string title)
        {
            return Regex.Replace(title ?? "", "[\"'<>\\\\]", "").Trim();
        }

        // "Điện thoại mới!" -> "dien-thoai-moi"
        public static string GenSEOUrl(string title)
        {
            return Regex.Replace(Globals.FilterVietkey(title ?? "").ToLower(), "[^a-z0-9]+", "-").Trim('-');
        }
    }
}
