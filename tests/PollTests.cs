/*
 * Tests the poll pages: saving a poll with optional images through a multipart form, listing by
 * keyword, reading it back as JSON and deleting. Save finds the id by searching the list for the
 * title and taking the first editPoll call, so titles must be unique. That is why each test builds
 * them from a fresh Guid.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Back.Tests
{
    public class PollTests
    {
        private readonly Site site = Site.Collaborator();

        // Saves a poll through the form of the Polls page and answers its id, found by its title
        private int Save(string title, string id = "0", params string[] images)
        {
            // PollID "0" creates a poll, and an existing id updates that poll.
            string[] fields = { "PollID", id, "PollTitle", title, "PollType", "2", "PollDescription", "Mô tả", "ImageName1", "Một", "ImageName2", "Hai" };
            // images are pairs of field name and file name, and each pair is sent with the same
            // JPEG.
            Assert.Equal("/Common/Polls", site.Post("/Common/PollsList", Site.Multipart(fields, images)).Location);
            return int.Parse(Regex.Match(site.Get("/Common/Polls?strkw=" + title).Body, @"editPoll\((\d+)\)").Groups[1].Value);
        }

        [Fact]
        public void ListsPollsByKeyword()
        {
            string key = Guid.NewGuid().ToString("N");
            Save("a" + key);
            Save("b" + key);
            Assert.Equal(2, Regex.Matches(site.Get("/Common/Polls?strkw=" + key).Body, "return editPoll\\(").Count);
            Assert.Single(Regex.Matches(site.Get("/Common/Polls?strkw=b" + key).Body, "return editPoll\\("));
            // A backslash is doubled when echoed into the script's string literal; the C# source
            // doubles each of those again.
            Assert.Contains("$('#txtsearchkey').val('AC\\\\DC')", site.Get("/Common/Polls?strkw=" + Uri.EscapeDataString("AC\\DC")).Body);
        }

        [Fact]
        public void SavesPollWithItsImagesAndEditsIt()
        {
            string key = Guid.NewGuid().ToString("N");
            // The four images are stored in a folder named after the poll id.
            int id = Save(key, "0", "PollImage1", "p1.jpg", "PollImage2", "p2.jpg", "MPollImage1", "m1.jpg", "MPollImage2", "m2.jpg");
            string images = "\"/uploads/polls/" + id + "/p1.jpg\",\"/uploads/polls/" + id + "/p2.jpg\",\"/uploads/polls/" + id + "/m1.jpg\",\"/uploads/polls/" + id + "/m2.jpg\"";
            // The detail array holds the title, type, two image names, four image paths and the
            // description, in that order.
            Assert.Equal("{\"i\":[\"" + key + "\",\"2\",\"Một\",\"Hai\"," + images + ",\"Mô tả\"]}", site.Get("/Common/NewsPollDetail?PollID=" + id).Text);
            Assert.Equal(id, Save(key + "x", id.ToString()));
            Assert.StartsWith("{\"i\":[\"" + key + "x\",", site.Get("/Common/NewsPollDetail?PollID=" + id).Body);
        }

        [Fact]
        public void DeletesPoll()
        {
            int id = Save(Guid.NewGuid().ToString("N"));
            // The member's delete answers 0 and leaves the poll, so the collaborator's delete then
            // answers 1.
            Assert.Equal("0", Site.Member().Post("/Common/DeletePoll", "PollID", id.ToString()).Body);
            Assert.Equal("1", site.Post("/Common/DeletePoll", "PollID", id.ToString()).Body);
            // Once deleted, the poll's detail answers an empty body.
            Assert.Equal("", site.Get("/Common/NewsPollDetail?PollID=" + id).Body);
        }
    }
}
