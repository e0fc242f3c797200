/*
 * Covers a collaborator's news: saving through the editor form, listing and searching, paging,
 * editing, link rewriting, deletion and preview. Save posts the whole form and reads the id from
 * the redirect, so every test relies on the editor answering /them-tin-moi?id=N. Each test puts a
 * fresh Guid in its titles and searches by it, so rows from earlier runs or other tests are not
 * counted.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Back.Tests
{
    public class NewsTests
    {
        private readonly Site site = Site.Collaborator();

        // Saves a news through the editor's form and answers its id
        private int Save(string title, string button = "publish", string id = "", string content = "<p>Nội dung</p>", string categories = "2,4", string related = "")
        {
            // The button is posted as a field named after it, so "publish" or "draft" picks the
            // save action. The remaining fields fill the date and time parts the form requires.
            Reply reply = site.Post("/them-tin-moi", "NewsID", id, "post_title", title, "content", content, "shortdes", "Tóm tắt", "PostType", "1",
                "dd", "1", "mm", "6", "yy", "2026", "hh", "8", "mn", "30", "NewsCate", categories, "hdRelateNews", related, button, "1");
            // A missing Location becomes empty, so the assert fails and shows the Location instead
            // of throwing.
            Match match = Regex.Match(reply.Location ?? "", @"^/them-tin-moi\?id=(\d+)$");
            Assert.True(match.Success, reply.Location);
            return int.Parse(match.Groups[1].Value);
        }

        private static int Rows(Reply list)
        {
            // Counts list rows by their title cell class, so 0 means no row matched.
            return Regex.Matches(list.Body, "class=\"title\"").Count;
        }

        [Fact]
        public void MyNewsListFindsByKey()
        {
            string key = Guid.NewGuid().ToString("N");
            Save("Tin nháp " + key, "draft");
            Save("Tin đăng " + key);
            // Both the draft and the published news are listed for their author.
            Assert.Equal(2, Rows(site.Get("/Common/NewsList?key=" + key)));
            Reply found = site.Get("/Common/NewsList?key=" + Uri.EscapeDataString("nháp " + key));
            Assert.Equal(1, Rows(found));
            Assert.Contains("(nháp)", found.Text);
            // A member's list shows none of these rows.
            Assert.Equal(0, Rows(Site.Member().Get("/Common/GetNewsList?key=" + key)));
        }

        [Fact]
        public void ListIsPaged()
        {
            string key = Guid.NewGuid().ToString("N");
            // Eleven saves give one full page of ten rows and a single row on page 2.
            for (int i = 0; i < 11; i++)
            {
                Save("Tin " + i + " " + key);
            }
            Reply first = site.Get("/Common/NewsList?key=" + key);
            Assert.Equal(10, Rows(first));
            // The current page is bold, and the next page is a link that keeps the key, with &
            // written as &amp;.
            Assert.Matches("<b>1</b> +<a href=\"\\?key=" + key + "&amp;page=2\">2</a>", first.Body);
            Assert.Equal(1, Rows(site.Get("/Common/NewsList?key=" + key + "&page=2")));
        }

        [Fact]
        public void WritesAndEditsNews()
        {
            // The empty editor already offers the category checkboxes.
            Assert.Contains("name=\"NewsCate\" value=\"2\"", site.Get("/them-tin-moi").Body);
            string key = Guid.NewGuid().ToString("N");
            // The trailing comma matches the form the editor's hidden related-news field takes.
            int id = Save("Bài " + key, related: "3,");
            Reply editor = site.Get("/them-tin-moi?id=" + id);
            Assert.Contains("value=\"Bài " + key + "\"", editor.Text);
            // Saved categories come back as a script array literal: "2,4" becomes [2,4].
            Assert.Contains("return [2,4].indexOf", editor.Body);

            Assert.Equal(id, Save("Bài đã sửa " + key, id: id.ToString(), categories: "5"));
            Assert.Equal("/Common/Message", Site.Member().Post("/them-tin-moi", "NewsID", id.ToString(), "post_title", "Thành viên sửa", "content", "x", "PostType", "1",
                "dd", "1", "mm", "6", "yy", "2026", "hh", "8", "mn", "30", "publish", "1").Location);
            Assert.Contains("Bài đã sửa " + key, site.Get("/Common/NewsList?key=" + key).Text);
            Assert.Contains("return [5].indexOf", site.Get("/them-tin-moi?id=" + id).Body);
        }

        [Fact]
        public void ForeignLinksGetNofollow()
        {
            int id = Save("Liên kết " + Guid.NewGuid(), content: "<a href=\"http://other.example/a\">x</a> <a href=\"http://caldaria.com/b\">y</a>");
            // The saved content comes back entity-encoded inside the editor, so it is decoded
            // before matching.
            string content = WebUtility.HtmlDecode(site.Get("/them-tin-moi?id=" + id).Body);
            // Only the link to another host gains rel="nofollow", placed first among its
            // attributes. The link to the site's own host is left as written.
            Assert.Contains("<a rel=\"nofollow\" href=\"http://other.example/a\">", content);
            Assert.Contains("<a href=\"http://caldaria.com/b\">", content);
        }

        [Fact]
        public void DeletesSeveralNews()
        {
            string key = Guid.NewGuid().ToString("N");
            int first = Save("Xóa " + key), second = Save("Xóa " + key), kept = Save("Giữ " + key);
            // Repeating idNews deletes several news in one request; the body is empty on success.
            Assert.Equal("", site.Post("/Common/DeleteNews", "idNews", first.ToString(), "idNews", second.ToString()).Body);
            Reply list = site.Get("/Common/NewsList?key=" + key);
            Assert.Equal(1, Rows(list));
            Assert.Contains("Giữ " + key, list.Text);
            Assert.Equal("Bạn chưa đăng nhập", new Site().Post("/Common/DeleteNews", "idNews", kept.ToString()).Body);
        }

        [Fact]
        public void PreviewsNews()
        {
            int id = Save("Xem \"trước\"", content: "<p>Nội dung <b>xem</b></p>");
            Reply preview = site.Get("/Common/NewsPreview?NewsId=" + id);
            // The quotes of the title are dropped in the preview's title tag.
            Assert.Contains("<title>Xem trước</title>", preview.Text);
            // The content is shown as raw markup, not encoded.
            Assert.Contains("<p>Nội dung <b>xem</b></p>", preview.Body);
        }
    }
}
