using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Back.Tests
{
    public class VideoTests
    {
        /// <summary>
        /// The server's upload root on the test machine; the paths below join their parts with
        /// backslashes.
        /// </summary>
        private const string UploadPath = "/var/tmp/back-uploads/";
        private readonly Site site = Site.Collaborator();

        // Saves a video through the form of the Video page and answers its id, found by its keyword
        private int Save(string keyword, string link, string title, string id = "0", string category = "1", string image = null)
        {
            string[] fields = { "VideoID", id, "VideoLink", link, "VideoCategory", category, "VideoTitle", title, "Keyword", keyword, "ActivedDate", "" };
            Reply reply = site.Post("/Common/VideoList", image == null ? Site.Multipart(fields) : Site.Multipart(fields, "VideoImage", image));
            Assert.Equal("/Common/Video", reply.Location);
            // The first editVideo call in the searched list gives the id.
            return int.Parse(Regex.Match(site.Get("/Common/Video?strkw=" + keyword).Body, @"editVideo\((\d+)\)").Groups[1].Value);
        }

        private static int JpegWidth(byte[] data)
        {
            // Starts after the two-byte start-of-image marker. At each step, i is the 0xFF of a
            // marker, i + 1 is its type, and i + 2..i + 3 is its big-endian length, so the loop
            // skips 2 plus that length.
            int i = 2;
            // Stops at a start-of-frame marker from C0 to C2.
            while (data[i + 1] < 0xC0 || data[i + 1] > 0xC2)
            {
                i += 2 + (data[i + 2] << 8 | data[i + 3]);
            }
            // After a frame marker come the length (2 bytes), the precision (1 byte), the height
            // (2 bytes) and the width (2 bytes), so the width sits at i + 7 and i + 8.
            return data[i + 7] << 8 | data[i + 8];
        }

        [Fact]
        public void ListsVideosByKeywordAndCategory()
        {
            string key = Guid.NewGuid().ToString("N");
            Save(key, "https://example.com/a", "Một", category: "1");
            Save(key, "https://example.com/b", "Hai", category: "2");
            Reply page = site.Get("/Common/Video?strkw=" + key);
            Assert.Equal(2, Regex.Matches(page.Body, "return editVideo\\(").Count);
            // The keyword is echoed into the search box script.
            Assert.Contains("$('#txtsearchkey').val('" + key + "')", page.Body);
            Assert.Contains("$('#txtsearchkey').val('AC\\\\DC')", site.Get("/Common/Video?strkw=" + Uri.EscapeDataString("AC\\DC")).Body);
            Reply category = site.Get("/Common/Video?intCategoryId=2&strkw=" + key);
            Assert.Contains("<td>Hai</td>", category.Text);
            Assert.DoesNotContain("<td>Một</td>", category.Text);
            // A date range that ends before these videos were added lists none of them.
            Assert.DoesNotContain("return editVideo(", site.Get("/Common/Video?strkw=" + key + "&datefrom=01/01/2020&dateto=01/02/2020").Body);
        }

        [Fact]
        public void SavesThumbnailAndItsSmallCopy()
        {
            string key = Guid.NewGuid().ToString("N");
            // The space in the file name becomes a hyphen. The "-s" copy is half the width, so 600
            // becomes 300.
            int id = Save(key, "https://example.com/c", "Ảnh riêng", image: "anh dep.jpeg");
            string folder = UploadPath + "\\video\\" + id + "\\";
            Assert.Equal(600, JpegWidth(File.ReadAllBytes(folder + "anh-dep.jpeg")));
            Assert.Equal(300, JpegWidth(File.ReadAllBytes(folder + "anh-dep-s.jpeg")));
            Assert.Contains("<td>anh-dep.jpeg</td>", site.Get("/Common/Video?strkw=" + key).Body);
        }

        [Fact]
        public void TakesTitleDurationAndThumbnailsFromYouTube()
        {
            string key = Guid.NewGuid().ToString("N");
            int id = Save(key, "https://www.youtube.com/watch?v=Back0000001", "");
            Assert.Contains("<td>Đánh giá điện thoại Galaxy mới</td><td>00:03:20</td><td>danh-gia-dien-thoai-galaxy-moi.jpg</td>", site.Get("/Common/Video?strkw=" + key).Text);
            Assert.Equal(120, JpegWidth(File.ReadAllBytes(UploadPath + "\\video\\" + id + "\\danh-gia-dien-thoai-galaxy-moi-s.jpg")));
        }

        [Fact]
        public void EditsShowsAndDeletesVideo()
        {
            string key = Guid.NewGuid().ToString("N");
            int id = Save(key, "https://example.com/d", "Cũ");
            // Saving with the id replaces the title and the categories "2,3" on the same video.
            Save(key, "https://example.com/d", "Mới", id.ToString(), "2,3");
            Assert.Matches("^\\{\"i\":\\[\"https://example.com/d\",\"2,3\",\"\",\"Mới\",", site.Get("/Common/NewsVideoDetail?VideoID=" + id).Text);
            Assert.Equal("1", site.Post("/Common/DeleteVideo", "VideoID", id.ToString()).Body);
            Assert.Equal("", site.Get("/Common/NewsVideoDetail?VideoID=" + id).Body);
            // A second delete of the same id answers 0.
            Assert.Equal("0", site.Post("/Common/DeleteVideo", "VideoID", id.ToString()).Body);
        }

        [Fact]
        public void AddsVideoFromTheEditor()
        {
            string name = "editor-" + Guid.NewGuid().ToString("N") + ".jpg";
            // The upload's answer is not checked; only the stored name is reused below.
            site.Post("/Upload/Save", Site.Multipart(new string[0], "Filedata", name));
            string[] fields = { "VideoLink", "https://youtu.be/Back0000002", "VideoCategory", "1,", "VideoTitle", "", "VideoImage", name, "VideoDescription", "",
                "VideoNews", "", "MetaTitle", "", "MetaKeyword", "", "MetaDescription", "", "Keyword", "", "ActivedDate", "" };
            // The answer is an embed iframe built from the youtu.be id.
            Assert.Equal("<iframe width='640' height='360' src='https://www.youtube.com/embed/Back0000002' frameborder='0' allowfullscreen='1'></iframe>",
                site.Post("/Common/AddVideoNews", fields).Body);

            // fields[7] is the VideoImage value. A name leading out of the uploads folder gets an
            // empty answer.
            fields[7] = "../Web.config";
            Assert.Equal("", site.Post("/Common/AddVideoNews", fields).Body);
        }
    }
}
