/*
 * Drives a collaborator's editing tools: the SEO checker, the name lookup, calendar keywords and
 * the image upload panel. xUnit builds a new class instance for each test, so each test gets its
 * own signed-in Site. Each row of the SEO theory pushes one input just past a single limit, so
 * every row fails on one rule.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Back.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Passes every HTML rule the checker applies: it has an h2, an image with alt and a link
        /// with title. Each failing HTML row below drops one of these.
        /// </summary>
        private const string GoodHtml = "<h2>Tiêu đề</h2><img src=\"a.jpg\" alt=\"Ảnh\" /><a href=\"/b\" title=\"B\">b</a>";
        private readonly Site site = Site.Collaborator();

        private Reply CheckSEO(string title, string description, string keyword, string html)
        {
            return site.Post("/Common/CheckSEO", "title", title, "description", description, "keyword", keyword, "html", html);
        }

        [Fact]
        public void ChecksSEO()
        {
            Reply check = CheckSEO("Tiêu đề", "Mô tả", "a,b", GoodHtml);
            Assert.Contains("Đạt chuẩn SEO", check.Text);
            Assert.Contains("<td><b>h2 heading</b></td><td>Tiêu đề</td>", check.Text);
            // The title is echoed HTML-encoded into the result table.
            Assert.Contains("<td>a &lt; b</td>", CheckSEO("a < b", "Mô tả", "a,b", GoodHtml).Body);
        }

        /// <summary>
        /// Each row breaks one rule while the rest stay within limits: a 61-character title, a
        /// 161-character description, six keywords, no h2, an image without alt, or a link without
        /// title.
        /// </summary>
        [Theory]
        [InlineData(61, 10, 5, GoodHtml)]
        [InlineData(10, 161, 5, GoodHtml)]
        [InlineData(10, 10, 6, GoodHtml)]
        [InlineData(10, 10, 5, "<h3>x</h3><a href=\"/b\" title=\"B\">b</a>")]
        [InlineData(10, 10, 5, "<h2>x</h2><img src=\"a.jpg\" /><a href=\"/b\" title=\"B\">b</a>")]
        [InlineData(10, 10, 5, "<h2>x</h2><a href=\"/b\">b</a>")]
        public void SEORulesFail(int titleLength, int descriptionLength, int keywords, string html)
        {
            // new string[keywords] holds nulls, which string.Join writes as empty, so 6 gives
            // ",,,,," — six empty keywords.
            Reply check = CheckSEO(new string('t', titleLength), new string('d', descriptionLength), string.Join(",", new string[keywords]), html);
            Assert.Contains("Chưa đạt chuẩn SEO", check.Text);
        }

        [Fact]
        public void ChecksExistingName()
        {
            string title = "Tên " + Guid.NewGuid();
            // The answer is "0" before the save and "1" after it. The Guid keeps the name unseen
            // across runs.
            Assert.Equal("0", site.Get("/Common/CheckExistName?intType=1&strName=" + Uri.EscapeDataString(title)).Body);
            site.Post("/them-tin-moi", "NewsID", "", "post_title", title, "content", "x", "PostType", "1", "dd", "1", "mm", "1", "yy", "2026", "hh", "1", "mn", "1", "publish", "1");
            Assert.Equal("1", site.Get("/Common/CheckExistName?intType=1&strName=" + Uri.EscapeDataString(title)).Body);
        }

        [Fact]
        public void AddsKeywordToTheCalendar()
        {
            string keyword = "từ khóa " + Guid.NewGuid();
            // The date is in month/day order. When SITE_LOG names the server's log file, the event
            // is looked up there in the logged form.
            Assert.Equal("", site.Post("/Common/AddKewordCalendar", "NewsID", "0", "Keyword", keyword, "EventDate", "12/20/2026 09:30").Body);
            string log = Environment.GetEnvironmentVariable("SITE_LOG");
            if (log != null)
            {
                Assert.Contains("Google Calendar primary: event \"" + keyword + "\" at 2026-12-20 09:30:00Z", File.ReadAllText(log));
            }
            // Without a session, the endpoint answers the not-signed-in text.
            Assert.Equal("Bạn chưa đăng nhập", new Site().Post("/Common/AddKewordCalendar", "NewsID", "0", "Keyword", keyword).Body);
        }

        [Fact]
        public void UploadPanelPostsToTheUploadService()
        {
            Reply panel = site.Get("/Common/UploadImageNews?NewsId=7");
            // The panel's form targets the upload service and carries the news id as ProductId.
            Assert.Contains("action=\"/Upload/Save\"", panel.Body);
            Assert.Contains("name=\"ProductId\" value=\"7\"", panel.Body);
            string name = "news-" + Guid.NewGuid().ToString("N") + ".jpg";
            // The service answers with the stored file name, and that file is then served under
            // the uploadify uploads path.
            Assert.Equal(name, site.Post("/Upload/Save", Site.Multipart(new[] { "UserName", "1" }, "Filedata", name)).Body);
            Assert.Equal(HttpStatusCode.OK, site.Get("/uploadify/Uploads/" + name).Status);
        }
    }
}
