/*
 * A minimal browser for the running site. Each Site has its own cookie jar and does not follow
 * redirects, so a test reads Location to see where the server sends it. Requests run synchronously
 * and come back as a Reply holding the status, the raw body and Location. The static constructor
 * registers the collaborator before any Site is used. Parallel runs are off for the assembly
 * because all tests share that account and the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Back.Tests
{
    public class Reply
    {
        public HttpStatusCode Status;
        public string Body;
        public string Location;

        // The body as a person reads it: the server writes some letters as entities
        public string Text
        {
            // HtmlDecode turns character references back into letters, so Vietnamese text compares
            // as written.
            get { return WebUtility.HtmlDecode(Body); }
        }
    }

    // A browser on the site: its own cookies, redirects not followed
    public class Site
    {
        public const string CollaboratorEmail = "ctv@caldaria.test", Password = "matkhau";
        /// <summary>
        /// SITE_URL overrides the default local address.
        /// </summary>
        public static readonly string Root = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        /// <summary>
        /// A counter for NewEmail, increased with Interlocked.
        /// </summary>
        private static int accounts;
        private readonly HttpClient client;

        // The first account registered is the collaborator (UserGroup.CTVNews in Web.config)
        static Site()
        {
            // Runs once, before the first use of Site. Its answer is not checked, so on a database
            // that already holds the account the -1 goes unnoticed.
            new Site().Post("/Common/SubmitRegisterInformationString", "fullname", "Cộng Tác Viên", "email", CollaboratorEmail, "password", Password, "gender", "1");
        }

        public Site()
        {
            // With AllowAutoRedirect off, each 302 reaches the test. The long timeout covers slow
            // first requests to the site.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = new Uri(Root),
                Timeout = TimeSpan.FromMinutes(5)
            };
        }

        public static Site Collaborator()
        {
            Site site = new Site();
            // Fails the calling test unless sign-in answers "1".
            Assert.Equal("1", site.Post("/Common/LoginNew_News", "email", CollaboratorEmail, "password", Password).Body);
            return site;
        }

        public static string NewEmail()
        {
            // The counter and the Guid together keep each address unique within a run and across
            // runs.
            return "member" + System.Threading.Interlocked.Increment(ref accounts) + "." + Guid.NewGuid().ToString("N") + "@caldaria.test";
        }

        public static Site Member()
        {
            Site site = new Site();
            Assert.Equal("1", site.Post("/Common/SubmitRegisterInformationString", "fullname", "Thành Viên", "email", NewEmail(), "password", Password, "gender", "0").Body);
            return site;
        }

        // A 600 x 450 JPEG, from the thumbnails of the YouTube stand-in
        public static readonly byte[] Jpeg = new HttpClient().GetByteArrayAsync(Root + "/YouTube/Thumbnail/Back0000001?width=600").GetAwaiter().GetResult();

        public static MultipartFormDataContent Multipart(string[] fields, params string[] images)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            // fields holds name and value pairs; an odd count throws IndexOutOfRangeException at i
            // + 1.
            for (int i = 0; i < fields.Length; i += 2)
            {
                content.Add(new StringContent(fields[i + 1]), fields[i]);
            }
            for (int i = 0; i < images.Length; i += 2)
            {
                // Every image carries the same Jpeg bytes, under the field name images[i] and the
                // file name images[i + 1].
                content.Add(new ByteArrayContent(Jpeg), images[i], images[i + 1]);
            }
            return content;
        }

        public Reply Get(string path, string referrer = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, path);
            if (referrer != null)
            {
                request.Headers.Referrer = new Uri(referrer);
            }
            return Send(request);
        }

        public Reply Post(string path, params string[] fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Repeated names are kept as separate pairs, which DeleteNews relies on.
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            }
            return Post(path, new FormUrlEncodedContent(form));
        }

        public Reply Post(string path, HttpContent content)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = content });
        }

        private Reply Send(HttpRequestMessage request)
        {
            // Blocks on the send. The body is read as a string whatever the status.
            HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
            // OriginalString keeps a relative Location exactly as sent, so tests compare
            // "/dang-nhap" and not an absolute URL.
            return new Reply
            {
                Status = response.StatusCode,
                Body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult(),
                Location = response.Headers.Location == null ? null : response.Headers.Location.OriginalString
            };
        }
    }
}
