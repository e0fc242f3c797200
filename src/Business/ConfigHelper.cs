/*
 * Reads appSettings, recompresses uploaded images in place and fetches a YouTube video's details.
 * GetString is the settings reader behind both PageSize and the YouTube API address, and the class
 * keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace cms.business
{
    public static class ConfigHelper
    {
        public static int PageSize
        {
            // A missing setting gives 0, as Convert.ToInt32(null) does, while a non-numeric one
            // throws FormatException.
            get { return Convert.ToInt32(GetString("PageSize")); }
        }

        public static string GetString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        // Writes the image file again in its own format, a JPEG at quality 80
        public static void CompressImage(string path)
        {
            // Reading the bytes first keeps GDI+ from holding the file open, so the save can
            // overwrite the same path. The stream stays open as long as the image does.
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            using (Image image = Image.FromStream(stream))
            {
                if (!image.RawFormat.Equals(ImageFormat.Jpeg))
                {
                    image.Save(path, image.RawFormat);
                    return;
                }
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 80L);
                image.Save(path, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
            }
        }

        // [title, thumbnail URL, small thumbnail URL, duration, video id] from the YouTube API at the setting
        // "YouTube.ApiUrl" (relative to this site, or absolute); null for a link that isn't a known YouTube video
        public static List<string> GetYouTubeInfo(string link)
        {
            // "youtu.be/abcdefghijk?t=5" yields group 1 = "abcdefghijk", and a watch link may
            // carry other parameters before v=.
            Match match = Regex.Match(link ?? "", @"(?:youtube\.com/(?:watch\?(?:.*&)?v=|embed/)|youtu\.be/)([\w-]{11})");
            if (!match.Success)
            {
                return null;
            }
            string id = match.Groups[1].Value;
            try
            {
                // The setting is a format string with {0} for the id. It is resolved against the
                // current request's URL, so a relative setting points at this site.
                Uri api = new Uri(HttpContext.Current.Request.Url, string.Format(GetString("YouTube.ApiUrl"), id));
                JToken item = JObject.Parse(new WebClient() { Encoding = Encoding.UTF8 }.DownloadString(api))["items"].FirstOrDefault();
                if (item == null)
                {
                    return null;
                }
                JToken thumbnails = item["snippet"]["thumbnails"];
                // Durations come in ISO 8601 form, so "PT4M13S" becomes the TimeSpan text
                // "00:04:13".
                return new List<string> { (string)item["snippet"]["title"], (string)thumbnails["high"]["url"], (string)thumbnails["default"]["url"],
                    XmlConvert.ToTimeSpan((string)item["contentDetails"]["duration"]).ToString(), id };
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
