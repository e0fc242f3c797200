// Stand-in for the image upload service at the UploadCms address: saves the posted file under ~/uploadify/Uploads
// and answers its name.
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace Stubs
{
    public class UploadController : Controller
    {
        [HttpPost]
        public string Save()
        {
            HttpPostedFileBase file = Request.Files[0];
            string folder = Server.MapPath("~/uploadify/Uploads");
            Directory.CreateDirectory(folder);
            string name = Path.GetFileName(file.FileName);
            file.SaveAs(Path.Combine(folder, name));
            return name;
        }
    }
}
