/*
 * Exercises the account pages over HTTP through Site. Each test starts from a fresh cookie jar,
 * from a signed-in collaborator or from a newly registered member. Sign-in and sign-up answer
 * short numeric codes as their body, and each test pins those codes one by one. Protected pages
 * answer with a redirect, and the tests compare its Location instead of following it. The
 * reset-password test builds its own token with the cipher settings the server reads, so the two
 * must stay in step.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Back.Tests
{
    public class AccountTests
    {
        [Fact]
        public void HomeIsForCollaboratorsOnly()
        {
            // An anonymous visitor is redirected to the sign-in path instead of being served the
            // collaborator home.
            Assert.Equal("/dang-nhap", new Site().Get("/cong-tac-vien").Location);

            Reply home = Site.Collaborator().Get("/cong-tac-vien");
            Assert.Equal(HttpStatusCode.OK, home.Status);
            // Text is used where the server writes letters as entities, and Body where the raw
            // markup must match.
            Assert.Contains("<b id=\"fullname\">Cộng Tác Viên</b>", home.Text);
            Assert.Contains("Cộng tác viên tin tức</p>", home.Body);

            Site member = Site.Member();
            // A member without collaborator rights is sent to the message page, which then shows
            // the access-denied text.
            Assert.Equal("/Common/Message", member.Get("/Common/NewsList").Location);
            Assert.Contains("Bạn không có quyền truy cập trang này!", member.Get("/Common/Message").Body);
            // The strMess text comes back HTML-encoded, so "1 < 2" appears as "1 &lt; 2" between
            // tags.
            Assert.Contains(">1 &lt; 2<", member.Get("/Common/Message?strMess=" + Uri.EscapeDataString("1 < 2")).Body);
        }

        [Fact]
        public void SignInAnswersItsCodes()
        {
            Site site = new Site();
            Assert.Contains("thành viên", site.Get("/dang-nhap").Body);
            // The codes traced here are -1 for an unknown email, 0 for a known email with a wrong
            // password and 1 on success. Only the success gives this cookie jar a session that
            // opens the collaborator home.
            Assert.Equal("-1", site.Post("/Common/LoginNew_News", "email", "nobody@caldaria.test", "password", "x").Body);
            Assert.Equal("0", site.Post("/Common/LoginNew_News", "email", Site.CollaboratorEmail, "password", "wrong").Body);
            // The failed attempts above leave the session anonymous.
            Assert.Equal("/dang-nhap", site.Get("/cong-tac-vien").Location);
            Assert.Equal("1", site.Post("/Common/LoginNew_News", "email", Site.CollaboratorEmail, "password", Site.Password).Body);
            Assert.Equal(HttpStatusCode.OK, site.Get("/cong-tac-vien").Status);
        }

        [Fact]
        public void SignUpAnswersItsCodes()
        {
            Site site = new Site();
            Assert.Contains("txtemailpr", site.Get("/Common/RegisterNew").Body);
            string email = Site.NewEmail();
            // Each request changes one field of a valid one. An empty fullname gives -3, an empty
            // password -2, and an email already registered -1.
            Assert.Equal("-3", site.Post("/Common/SubmitRegisterInformationString", "fullname", "", "email", email, "password", "x").Body);
            Assert.Equal("-2", site.Post("/Common/SubmitRegisterInformationString", "fullname", "Lê Văn B", "email", email, "password", "").Body);
            Assert.Equal("-1", site.Post("/Common/SubmitRegisterInformationString", "fullname", "Lê Văn B", "email", Site.CollaboratorEmail, "password", "x").Body);
            // A successful registration also signs the account in within the same Site, as the
            // next line shows.
            Assert.Equal("1", site.Post("/Common/SubmitRegisterInformationString", "fullname", "Lê Văn B", "email", email, "password", "x", "gender", "1").Body);
            Assert.Contains("<b id=\"fullname\">Lê Văn B</b>", site.Get("/cong-tac-vien").Text);
        }

        [Fact]
        public void SignUpFormRefusesTakenEmailAndSignsInNewOne()
        {
            Site site = new Site();
            // The form version answers "0" for a taken email and leaves the visitor signed out.
            Assert.Equal("0", site.Post("/Common/SubmitRegisterInformation", "txtname", "Trần C", "txtemailpr", Site.CollaboratorEmail, "txtpassword", "x").Body);
            Assert.Equal("/dang-nhap", site.Get("/cong-tac-vien").Location);
            // Its answer for a fresh email is not checked here; only the sign-in that follows is
            // checked.
            site.Post("/Common/SubmitRegisterInformation", "txtname", "Trần C", "txtemailpr", Site.NewEmail(), "txtpassword", "x");
            Assert.Contains("<b id=\"fullname\">Trần C</b>", site.Get("/cong-tac-vien").Text);
        }

        [Fact]
        public void SignOutGoesBackToTheReferrer()
        {
            Site site = Site.Collaborator();
            // With a Referer header, sign-out redirects back to that absolute URL. The next Get
            // shows that the session cookie no longer works.
            Assert.Equal(Site.Root + "/Common/NewsList", site.Get("/Common/LogOutForum", Site.Root + "/Common/NewsList").Location);
            Assert.Equal("/dang-nhap", site.Get("/cong-tac-vien").Location);
            // Without a referrer, sign-out falls back to the root path.
            Assert.Equal("/", Site.Collaborator().Get("/Common/LogOutForum").Location);
        }

        [Fact]
        public void ForgottenPasswordPageShowsTheMemberCount()
        {
            // The count may be written with group separators, so digits, dots and commas are all
            // accepted.
            Assert.Matches("<p>[0-9.,]+ thành viên</p>", new Site().Get("/Common/GetPasswordNew").Body);
        }

        // The e-mailed token: "address#next", Rijndael with the PassKey of Web.config, URL-safe base64
        private static string Token(string text)
        {
            // These bytes derive both the key and the IV below, so changing this text changes
            // both.
            byte[] key = Encoding.UTF8.GetBytes("ctv-news-pass-key");
            using (Aes aes = Aes.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                byte[] sealedData = aes.CreateEncryptor(SHA256.HashData(key), MD5.HashData(key)).TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(sealedData).Replace("+", "-").Replace("/", "_");
            }
        }

        [Fact]
        public void CreateNewPasswordReadsTheToken()
        {
            string token = Token("ctv@caldaria.test#doi-mat-khau");
            // The page echoes the token unchanged into a form field for the next step.
            Reply page = new Site().Get("/Common/CreateNewPassword?req=" + Uri.EscapeDataString(token));
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("value=\"" + token + "\"", page.Body);
            // A token whose address part is empty sends the visitor back to sign-in.
            Assert.Equal("/dang-nhap", new Site().Get("/Common/CreateNewPassword?req=" + Token("#doi-mat-khau")).Location);
        }

        [Fact]
        public void ChecksEmailAndMobile()
        {
            Site site = new Site();
            // The answers are the .NET boolean text "True" or "False". No test registers this
            // mobile number.
            Assert.Equal("True", site.Get("/Common/CheckExistEmail?strEmail=" + Site.CollaboratorEmail).Body);
            Assert.Equal("False", site.Get("/Common/CheckExistEmail?strEmail=nobody@caldaria.test").Body);
            Assert.Equal("False", site.Get("/Common/CheckExistMobile?strMobile=0909123456").Body);
        }
    }
}
