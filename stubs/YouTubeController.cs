// Stand-in for the YouTube Data API and its thumbnails: answers, in the API's JSON form, for the videos of
// youtube-videos.txt (id|title|duration, copied to bin) and serves each a blank thumbnail; an unknown id is not found.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Stubs
{
    public class YouTubeController : Controller
    {
        private static string[] Find(string id)
        {
            return System.IO.File.ReadAllLines(Path.Combine(HttpRuntime.BinDirectory, "youtube-videos.txt")).Select(l => l.Split('|')).FirstOrDefault(v => v[0] == id);
        }

        // GET /YouTube/Videos?id=ID
        public ActionResult Videos(string id)
        {
            string[] video = Find(id);
            if (video == null)
            {
                return HttpNotFound();
            }
            string thumbnail = Request.Url.GetLeftPart(System.UriPartial.Authority) + "/YouTube/Thumbnail/" + id + "?width=";
            var thumbnails = new { high = new { url = thumbnail + 480 }, @default = new { url = thumbnail + 120 } };
            return Json(new { items = new[] { new { id, snippet = new { title = video[1], thumbnails }, contentDetails = new { duration = video[2] } } } }, JsonRequestBehavior.AllowGet);
        }

        // GET /YouTube/Thumbnail/ID?width=N: a blank 4:3 JPEG
        public ActionResult Thumbnail(string id, int width)
        {
            if (Find(id) == null)
            {
                return HttpNotFound();
            }
            using (Bitmap bmp = new Bitmap(width, width * 3 / 4))
            using (Graphics graphics = Graphics.FromImage(bmp))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                bmp.Save(stream, ImageFormat.Jpeg);
                return File(stream.ToArray(), "image/jpeg");
            }
        }
    }
}
