/*
 * Serves the contributor area of a news CMS on ASP.NET MVC. Members of the CTVNews group can list,
 * create, edit and delete news posts, YouTube-backed videos and polls that carry two
 * representative images, while other actions render login, registration and logout pages and an
 * SEO checklist. Access depends on two things. AddCookie issues a forms ticket whose name is the
 * literal "login", so most actions compare Identity.Name to that string. Editing rights are then
 * decided by MemberHelper.Current.UserLogedIn and MasterDataHelper group membership. Posted forms
 * are copied into NewsBO, NewsVideoBO or NewsPollBO objects that CMSNewsRepository inserts or
 * updates, and uploaded images are written to per-item folders under the News.UploadImagePath
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using HtmlAgilityPack;
using cms.business;
using cms.business.CMS.NewsSvc;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using WebLibs;
using System.Globalization;
using System.Net.Mail;
using Libs;
using cms.business.com.nortezo.crmservices;
using TGDD.Library.Caching;
using cms.business.repositories;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;


namespace CTV.caldaria.com.Controllers
{
    /// <summary>
    /// Holds no fields of its own. All state lives in the request, session, forms ticket and the
    /// singleton helpers (MemberHelper.Current, CMSNewsRepository.Current, CacheHelper), so every
    /// action looks up the logged-in member again.
    /// </summary>
    public class CommonController : Controller
    {
        // GET: /Common/
        public ActionResult Index()
        {
            // strIsLogin becomes "1" only for an authenticated request and is not read afterwards.
            // In the other branch the same variable holds the redirect URL.
            string strIsLogin = "0";
            // Both checks must pass: the request is authenticated and the ticket name is "login",
            // the name AddCookie writes. Any other ticket is sent to the login page like an
            // anonymous request.
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                strIsLogin = "1";
                ViewBag.titlePage = "CMS - Cộng tác viên tin tức";
                ViewBag.MetaKeywords = "CMS - Cộng tác viên tin tức";
                ViewBag.MetaDescription = "CMS - Cộng tác viên tin tức";
            }
            else
            {
                // The login URL is the root app setting plus the fixed login path, e.g. a root of
                // "/ctv" gives "/ctv/dang-nhap".
                strIsLogin = ConfigurationManager.AppSettings["root"] + "/dang-nhap";
                return Redirect(strIsLogin);
            }

            return View();
        }

        #region News
        public ActionResult NewsList()
        {
            // Three-level gate shared by NewsList, New, Video and Polls: a "login" ticket, a
            // resolvable member, and membership in the CTVNews group. A member without the group
            // goes to Message with its default text. An authenticated request whose member lookup
            // returns null falls through to the login redirect, the same as an anonymous one.
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                if (MemberHelper.Current.UserLogedIn != null)
                {
                    if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                    {
                        return View();
                    }
                    return RedirectToAction("Message");
                }
            }

            return Redirect(ConfigurationManager.AppSettings["root"] + "/dang-nhap");
        }

        public ActionResult GetNewsList(int? page, string key)
        {
            // Without a member or without CTVNews membership, an empty list is rendered and none
            // of the paging ViewBag values below are set.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            { return PartialView(new List<NewsBO>()); }
            CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

            int PageIndex = page ?? 1;
            int RowPerPage = ConfigHelper.PageSize;
            ViewBag.TotalRecords = 0;
            ViewBag.CurrentPage = 1;
            ViewBag.TotalPages = 0;
            List<NewsBO> lstNews = new List<NewsBO>();

            // The repository takes a zero-based page index, so page 1 from the client becomes 0.
            // Only posts in the Processing status created by this customer are requested, filtered
            // by the optional key.
            NewsBO[] arrNews = CMSNewsRepository.Current.GetNewsByCustomerID(key, CurCustomer.CUSTOMERID.ToString(), (int)NEWS_STATUS.Processing, PageIndex - 1, RowPerPage);

            if (arrNews != null && arrNews.Length > 0)
            {
                lstNews = arrNews.ToList();
                // Every row carries the grand total in TotalRows, so the first row is enough to
                // size the pager.
                ViewBag.TotalRecords = lstNews[0].TotalRows;
                // Ceiling division: with 45 rows and 20 per page, 45 % 20 = 5 > 0 gives 45 / 20 +
                // 1 = 3 pages. With exactly 40 rows the remainder is 0 and the result is 2.
                int Pages = lstNews[0].TotalRows % RowPerPage > 0 ? lstNews[0].TotalRows / RowPerPage + 1 : lstNews[0].TotalRows / RowPerPage;
                ViewBag.CurrentPage = PageIndex;
                ViewBag.TotalPages = Pages;
            }

            // A null key becomes an empty string, so the view always receives a string to echo
            // back.
            ViewBag.Key = key ?? "";

            return PartialView(lstNews);
        }

        /// <summary>
        /// Builds the mobile copy of article HTML. The content is HTML-encoded, then each match of
        /// the img pattern is replaced with the same captured values but with "-480x480" inserted
        /// before the data-original extension, e.g. "photo.jpg" becomes "photo-480x480.jpg". The
        /// pattern requires the attributes in the order class, title, src, alt, data-original. The
        /// result is HTML-decoded before returning.
        /// </summary>
        public string ConvertMobileContent(string content)
        {
            Regex ImageData = new Regex(@"<img.+?class=[""'](.*?)[""'].+?title=[""'](.*?)[""'].+?src=[""'](.*?)[""'].+?alt=[""'](.*?)[""'].+?data-original=[""'](.*?)(.jpeg|.jpg|.png|.gif|.bmp)[""'].+?>");
            content = ImageData.Replace(Server.HtmlEncode(content), @"&lt;img class=""$1"" title=""$2"" src=""$3"" alt=""$4"" data-original=""$5-480x480$6"" /&gt;");

            return Server.HtmlDecode(content);
        }

        /// <summary>
        /// Supplies the upload widget's parameters. SiteId defaults to 1, the news id travels as
        /// ProductId, CategoryId is fixed at 0 and the UploadCms setting gives the target URL. A
        /// request without the "login" ticket still gets the partial, just without these values.
        /// </summary>
        public ActionResult UploadImageNews(int NewsId, int? SiteId)
        {
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

                ViewBag.SiteId = SiteId ?? 1;
                ViewBag.CategoryId = 0;
                ViewBag.ProductId = NewsId;
                ViewBag.UserName = CurCustomer.CUSTOMERID.ToString();
                ViewBag.Module = 1; // Module CMS
                ViewBag.UrlUpload = System.Configuration.ConfigurationManager.AppSettings["UploadCms"].ToString();
            }

            return PartialView();
        }
        #region New CMS
        public ActionResult NewsPreview(int NewsId)
        {
            // The model is the list of HTML fragments from GenHTMLTopRight. A non-positive id or a
            // post that cannot be loaded leaves it empty.
            List<string> htmlcontent = new List<string>();
            if (NewsId > 0)
            {
                NewsBO News = CMSNewsRepository.Current.LoadInfo(NewsId);
                if (News != null)
                {
                    ViewBag.Name = SEOHelper.RemoveCharNewsTitleBad(News.Title);
                    ViewBag.NewsID = News.NewsID;
                    ViewBag.CategoryID = News.CategoryID;
                    // The stored content passes through HtmlDecode before the fragments are
                    // generated from it.
                    News.Content = HttpUtility.HtmlDecode(News.Content);
                    htmlcontent = CMSNewsRepository.Current.GenHTMLTopRight(News);
                }
            }
            return View(htmlcontent);
        }

        public ActionResult New(int? id)
        {
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                if (MemberHelper.Current.UserLogedIn != null)
                {
                    if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                    {
                        CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;
                        // A null or 0 id renders a blank NewsBO with SiteID 1. An existing post
                        // takes its SiteID from the store.
                        int NewsID = id ?? 0;

                        int SiteID = 1;
                        ViewBag.UserName = CurCustomer.CUSTOMERID.ToString();
                        ViewBag.NewsID = NewsID;
                        ViewBag.NoData = false;
                        NewsBO News = new NewsBO();
                        if (NewsID > 0)
                        {
                            News = CMSNewsRepository.Current.LoadInfo(NewsID);
                            if (News != null)
                            {
                                SiteID = News.SiteID;
                                // Only site 1 posts can be edited here. Posts of any other site
                                // get the Message view with a link back to the new-post page.
                                if (SiteID != 1)
                                {
                                    ViewBag.Message = "Tin này không thuộc Caldaria.com!<br /><a href=\"http://cms.caldaria.com/ctv\">Quay về trang tạo tin mới</a>";
                                    return View("Message");
                                }
                                ViewBag.Category = CMSNewsRepository.Current.GetCategoryByNewsID(NewsID);
                            }
                        }
                        ViewBag.SiteID = SiteID;
                        // The category tree and video categories are loaded for new and existing
                        // posts alike. The tree is built for SiteID, which is 1 whenever this line
                        // is reached.
                        ViewBag.HtmlCategory = CMSNewsRepository.Current.GenCategoryTree(SiteID);
                        ViewBag.ListCategoryVideo = CMSNewsRepository.Current.GetListNewsVideoCategory();

                        return View(News);
                    }
                    return RedirectToAction("Message");
                }
            }

            return Redirect(ConfigurationManager.AppSettings["root"] + "/dang-nhap");
        }

        /// <summary>
        /// ValidateInput(false) lets the rich-text content field carry HTML. The three string
        /// parameters are the submit buttons, and only draft is inspected below.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult New(string draft, string pending, string publish, FormCollection objForm)
        {
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                if (MemberHelper.Current.UserLogedIn != null)
                {
                    if (!MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                    {
                        return RedirectToAction("Message");
                    }
                    try
                    {
                        CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

                        // Prefixing "0" makes an empty or missing field parse as 0 instead of
                        // throwing: "" becomes "0", and "12" becomes "012", which parses as 12.
                        int NewsID = Convert.ToInt32("0" + objForm["NewsID"]);
                        int SiteID = 1;
                        int StoreID = 0;

                        NewsBO News = new NewsBO();
                        if (NewsID > 0)
                        {
                            News = CMSNewsRepository.Current.LoadInfo(NewsID);
                            // A post that belongs to another site is not saved. The user is sent
                            // back to the GET editor, which then shows the wrong-site message.
                            if (News.SiteID != SiteID)
                            {
                                return RedirectToAction("New", "Common", new { id = NewsID });
                            }
                        }
                        else
                        {
                            // New posts record the customer id as creator, with StoreID 0 and
                            // SiteID 1. Existing posts keep their stored creator fields.
                            News.CreatedCustomerID = CurCustomer.CUSTOMERID.ToString();
                            News.CreatedUser = CurCustomer.CUSTOMERID.ToString();
                            News.CreatedDate = DateTime.Now;
                            News.StoreID = StoreID;
                            News.SiteID = SiteID;
                        }

                        // The draft button stores an inactive draft. Any other button stores the
                        // post as active and not a draft.
                        if (draft != null)
                        {
                            News.IsDraft = true;
                            News.IsActived = false;
                        }
                        else
                        {
                            News.IsDraft = false;
                            News.IsActived = true;
                        }
                        News.Title = objForm["post_title"];
                        string strContent = objForm["content"];

                        // The HTML is parsed only to find anchors. The changes themselves are text
                        // replacements on strContent, so the parsed document is never written
                        // back.
                        HtmlDocument html = new HtmlDocument();
                        html.LoadHtml(strContent);
                        HtmlNodeCollection hrefCollection = html.DocumentNode.SelectNodes("//a");
                        if (hrefCollection != null)
                        {
                            foreach (var href in hrefCollection)
                            {
                                // Anchors with no href, or with any rel attribute already present,
                                // are left untouched.
                                if (href.Attributes["href"] != null && href.Attributes["rel"] == null)
                                {
                                    // A link counts as external on site 1 when its lowercased href
                                    // lacks the site 1 domain; the SiteID == 2 clause tests a
                                    // second domain. SiteID is fixed at 1 in this method, so only
                                    // the first clause can hold.
                                    if (
                                      (!href.Attributes["href"].Value.ToLower().Contains("caldaria.com") && SiteID == 1) ||
                                      (!href.Attributes["href"].Value.ToLower().Contains("nortezo.com") && SiteID == 2)
                                      )
                                    {
                                        // The replacement turns href="X into rel="nofollow"
                                        // href="X wherever that exact double-quoted text occurs in
                                        // the raw content. Single-quoted hrefs do not match this
                                        // text.
                                        strContent = strContent.Replace("href=\"" + href.Attributes["href"].Value, "rel=\"nofollow\" href=\"" + href.Attributes["href"].Value);
                                    }
                                }
                            }
                        }
                        News.Content = strContent;
                        // The mobile copy is derived after link tagging, so both versions carry
                        // the same rel attributes.
                        News.MobileContent = ConvertMobileContent(strContent);
                        News.ShortDescription = objForm["shortdes"];
                        // Category name, tree and URL are cleared here. The chosen categories go
                        // to the repository separately as the CateId array.
                        News.CategoryName = "";
                        News.CategoryNodeTree = "";
                        News.CategoryUrl = "";
                        // A ticked checkbox posts "on" and an unticked one posts nothing, so any
                        // value other than "on" counts as false.
                        News.IsGallery = objForm["IsGallery"] == "on";
                        News.IsVideo = objForm["IsVideo"] == "on";
                        News.KeyWord = objForm["Keyword"];
                        News.Tags = objForm["Tags"];
                        News.MetaDescription = objForm["SEODescription"];
                        News.MetaKeyWord = objForm["SEOKeyword"];
                        News.MetaTitle = objForm["SEOTitle"];
                        News.URL = objForm["txtUrl"];
                        // Convert.ToInt32 gives 0 for a missing PostType but throws on non-numeric
                        // text, which the catch below turns into the error redirect.
                        News.PostType = Convert.ToInt32(objForm["PostType"]);
                        News.LabelName = objForm["LabelName"];
                        News.LabelColor = objForm["LabelColor"];
                        News.VideoLink = objForm["NewsVideoLink"];
                        News.VideoDuration = objForm["VideoDuration"];
                        // The publish time is built from five separate fields, with seconds fixed
                        // at 0. A missing field converts to 0, so an absent year, month or day
                        // makes the DateTime constructor throw, as does any out-of-range value,
                        // and the request ends in the catch.
                        DateTime actived = new DateTime(Convert.ToInt32(objForm["yy"]), Convert.ToInt32(objForm["mm"]), Convert.ToInt32(objForm["dd"]), Convert.ToInt32(objForm["hh"]), Convert.ToInt32(objForm["mn"]), 0);

                        // Tracking data travels with the post: the news id (0 for a new post), a
                        // Doping value of 0 and the customer as modifier.
                        ViewTrackingBO objViewTrackingBO = new ViewTrackingBO();
                        objViewTrackingBO.NewsID = NewsID;
                        objViewTrackingBO.Doping = 0;
                        objViewTrackingBO.UserModified = CurCustomer.CUSTOMERID.ToString();

                        News.ViewTrackingBO = objViewTrackingBO;

                        int[] CateId = null;
                        int[] Relnews = null;

                        // NewsCate is a comma-separated id list, e.g. "3,7" becomes [3, 7]. An
                        // empty field leaves CateId null.
                        if (!string.IsNullOrEmpty(objForm["NewsCate"]))
                        {
                            List<string> tempCate = objForm["NewsCate"].Split(',').ToList();
                            CateId = tempCate.ConvertAll(
                            delegate(string s)
                            {
                                return Convert.ToInt32(s);
                            }).ToArray();
                        }

                        if (!string.IsNullOrEmpty(objForm["hdRelateNews"]))
                        {
                            // hdRelateNews ends with a separator that is cut off before splitting:
                            // "4,9," becomes "4,9" and then [4, 9]. A non-numeric piece throws and
                            // lands in the catch.
                            List<string> tempRel = objForm["hdRelateNews"].Substring(0, objForm["hdRelateNews"].Length - 1).Split(',').ToList();
                            Relnews = tempRel.ConvertAll(
                            delegate(string s)
                            {
                                return Convert.ToInt32(s);
                            }).ToArray();
                        }

                        // For edits ActivedDate always ends up equal to the submitted time. It is
                        // set when empty and replaced when different, and when equal it already
                        // holds that value.
                        if (NewsID > 0)
                        {
                            if (News.ActivedDate == null)
                            {
                                News.ActivedDate = actived;
                            }
                            else
                            {
                                if (DateTime.Compare(actived, (DateTime)News.ActivedDate) != 0)
                                {
                                    News.ActivedDate = actived;
                                }
                            }

                            News.UpdatedUser = CurCustomer.CUSTOMERID.ToString();
                            News.UpdatedCustomerID = CurCustomer.CUSTOMERID.ToString();
                            CMSNewsRepository.Current.UpdateNewsCMS(News, CateId, Relnews);
                        }
                        else
                        {
                            // New posts keep a future publish time, but any time not later than
                            // now is stored as now. For example, a time an hour in the past
                            // becomes the current time.
                            if (DateTime.Compare(actived, DateTime.Now) > 0)
                            {
                                News.ActivedDate = actived;
                            }
                            else
                            {
                                News.ActivedDate = DateTime.Now;
                            }

                            // InsertNewsCMS returns the new id. A non-positive result falls
                            // through to the error view below.
                            NewsID = CMSNewsRepository.Current.InsertNewsCMS(News, CateId, Relnews);
                        }

                        // For edits NewsID is still the submitted positive id, so the redirect to
                        // the GET editor follows the update call directly.
                        if (NewsID > 0)
                        {
                            return RedirectToAction("New", "Common", new { id = NewsID });
                        }

                        ViewBag.Error = "Có lỗi xảy ra. Vui lòng thử lại sau";
                        return View(News);
                    } // end try 
                    catch (Exception)
                    {
                        // Any exception while parsing or saving becomes a redirect to Message with
                        // the error text, which Message HTML-encodes before display.
                        return RedirectToAction("Message", new { strMess = "Có lỗi xảy ra. Vui lòng thử lại sau" });
                    }
                }
            }

            return Redirect(ConfigurationManager.AppSettings["root"] + "/dang-nhap");
        }

        /// <summary>
        /// Returns an empty string on success, otherwise a message. Ids are deleted one at a time,
        /// and a failed delete sets the generic error without stopping the loop, so a batch can
        /// partly succeed. A non-numeric id throws from Convert.ToInt32. A null or empty array does
        /// nothing and returns empty.
        /// </summary>
        public string DeleteNews(string[] idNews)
        {
            string strMsg = string.Empty;
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login" && MemberHelper.Current.UserLogedIn != null)
            {
                if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                {
                    CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

                    if (idNews != null && idNews.Length > 0)
                    {
                        foreach (string strId in idNews)
                        {
                            if (!CMSNewsRepository.Current.DeleteNewsCMS(Convert.ToInt32(strId), CurCustomer.CUSTOMERID.ToString()))
                            {
                                strMsg = "Có lỗi trong quá trình thực hiện, vui lòng thử lại sau.";
                            }
                        }
                    }
                }
                else
                {
                    strMsg = "Bạn không có quyền thực hiện tác vụ này";
                }
            }
            else
            {
                strMsg = "Bạn chưa đăng nhập";
            }

            return strMsg;
        }

        /// <summary>
        /// Stores a keyword with its date through the repository, then mirrors it as a Google
        /// Calendar event. An empty keyword does nothing and returns an empty string.
        /// </summary>
        public string AddKewordCalendar(int NewsID, string Keyword, string EventDate)
        {
            string strMsg = string.Empty;
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login" && MemberHelper.Current.UserLogedIn != null)
            {
                if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                {
                    CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

                    if (!string.IsNullOrEmpty(Keyword))
                    {
                        NewsKeyWordCalendarBO objNewsCalendar = new NewsKeyWordCalendarBO();
                        objNewsCalendar.KeyWord = Keyword;
                        // EventDate must match MM/dd/yyyy HH:mm exactly, with the current culture
                        // supplying the separators because no provider is given. An empty value
                        // means now, and malformed text throws.
                        objNewsCalendar.KeyWordDate = string.IsNullOrEmpty(EventDate) ? DateTime.Now : DateTime.ParseExact(EventDate, "MM/dd/yyyy HH:mm", null);
                        objNewsCalendar.CreatedCustomerID = Convert.ToInt32(CurCustomer.CUSTOMERID);
                        objNewsCalendar.CreatedFullName = CurCustomer.FULLNAME;
                        // Every keyword stored by this method gets KeyWordType 1.
                        objNewsCalendar.KeyWordType = 1;
                        objNewsCalendar.NewsID = NewsID;
                        if (!CMSNewsRepository.Current.InsertNewsKeyWordCalendar(objNewsCalendar))
                        {
                            strMsg = "Có lỗi trong quá trình thực hiện, vui lòng thử lại sau.";
                        }

                        // The calendar event is created even when the repository insert failed.
                        // InsertEventToCalendar catches its own errors, so the returned message
                        // reflects only the insert.
                        InsertEventToCalendar(Keyword, (DateTime)objNewsCalendar.KeyWordDate);
                    }
                }
                else
                {
                    strMsg = "Bạn không có quyền thực hiện tác vụ này";
                }
            }
            else
            {
                strMsg = "Bạn chưa đăng nhập";
            }

            return strMsg;
        }

        /// <summary>
        /// Authenticates as a service account with a PKCS#12 certificate from the site's Scripts
        /// folder, requests the Calendar scope and inserts an event on that account's primary
        /// calendar. A failure at any step, such as a missing key file or a rejected request, is
        /// reported through WebLibs.SystemMessage and not rethrown.
        /// </summary>
        public void InsertEventToCalendar(string strEvent, DateTime dtDate)
        {
            try
            {
                String serviceAccountEmail = "YOUR_SERVICE_ACCOUNT_ID@developer.gserviceaccount.com";
                String keyFilePath = Server.MapPath("~/Scripts/MyGA-privatekey.p12");
                String keyPassword = "YOUR_KEY_FILE_PASSWORD";
                var certificate = new X509Certificate2(keyFilePath, keyPassword, X509KeyStorageFlags.Exportable);

                string[] scopes = new string[] { CalendarService.Scope.Calendar };

                ServiceAccountCredential credential1 = new ServiceAccountCredential(
                   new ServiceAccountCredential.Initializer(serviceAccountEmail)
                   {
                       Scopes = scopes
                   }.FromCertificate(certificate));

                var service = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential1
                });

                List<EventAttendee> attendeesList = new List<EventAttendee>();
                // Attendees come from the comma-separated News.ListEmailCalendar setting. Each
                // piece becomes one attendee without trimming, so a space after a comma stays part
                // of the address.
                string[] arrEmailAttendees = ConfigHelper.GetString("News.ListEmailCalendar").Split(',');
                foreach (string strMail in arrEmailAttendees)
                {
                    EventAttendee Attendees = new EventAttendee();
                    Attendees.Email = strMail;
                    attendeesList.Add(Attendees);
                }

                // The event takes the keyword as its summary, lasts 30 minutes from dtDate, uses
                // the Asia/Bangkok time zone at both ends and repeats yearly with weeks starting
                // on Monday.
                Event dayEvent = new Event
                {
                    Summary = strEvent,
                    Location = "Tin tức Contoso",
                    Start = new EventDateTime() { DateTime = dtDate, TimeZone = "Asia/Bangkok" },
                    End = new EventDateTime() { DateTime = dtDate.Add(TimeSpan.FromMinutes(30d)), TimeZone = "Asia/Bangkok" },
                    Recurrence = new String[] { "RRULE:FREQ=YEARLY;WKST=MO;" },
                    Attendees = attendeesList
                };

                var request = service.Events.Insert(dayEvent, "primary");
                // SendNotifications asks the Calendar service to notify the attendees of the new
                // event.
                request.SendNotifications = true;
                request.Execute();
            }
            catch (Exception objEx)
            {
                new WebLibs.SystemMessage("Lỗi thêm sự kiện vào Google Calendar - CTV", "", objEx.Message);
            }
        }

        public ActionResult Header()
        {
            return PartialView();
        }

        public ActionResult Footer()
        {
            return PartialView();
        }

        public ActionResult HeaderUserInfo()
        {
            ViewBag.FullName = "";
            // FullName stays empty unless the ticket is the "login" one and a member with a
            // non-empty FULLNAME is resolved.
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                ViewBag.FullName = (MemberHelper.Current.UserLogedIn != null) ? (string.IsNullOrEmpty(MemberHelper.Current.UserLogedIn.FULLNAME) ? "" : MemberHelper.Current.UserLogedIn.FULLNAME) : "";
            }

            return PartialView();
        }
        #endregion
        #endregion
        #region login and register
        public ActionResult CreateNewPassword()
        {
            // The forum member count is cached under one key that this action shares with
            // LoginNew, RegisterNew and GetPasswordNew. After a cache miss, only the first of them
            // calls the CRM service. N0 formatting adds group separators, e.g. 1234567 becomes
            // "1,234,567" under an en-US culture.
            string key = "Forummenber";
            string countMem = CacheHelper.Get(key) as string;
            if (string.IsNullOrEmpty(countMem))
            {
                countMem = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.Count_Forum_Member().ToString("N0");
                CacheHelper.Add(key, countMem);
            }
            ViewBag.CountForumMember = countMem;
            int DisplayMember = 0;
            string strAffiliateSSo = ConfigurationManager.AppSettings["SSODefaultReturn"];
            try
            {
                // The req value is a URL-safe token. FromUrlSafe restores '+' and '/' before
                // decryption with the PassKey setting, and the decrypted text is split on '#'.
                if (!string.IsNullOrEmpty(Request["req"]))
                {
                    ViewBag.token = Request["req"];
                    string strRequest = WebLibs.EncryptDecrypt.DecryptRijinDael(FromUrlSafe(Request["req"]), ConfigurationManager.AppSettings["PassKey"]);
                    string[] arrRequest = strRequest.Split('#');
                    // With at least two parts, a non-empty first part shows the form and an empty
                    // first part redirects to the SSODefaultReturn URL. Fewer parts fall through
                    // to the fallback view below.
                    if (arrRequest.Length > 1)
                    {
                        string address = arrRequest[0];
                        address = address.ToLower();
                        if (!string.IsNullOrEmpty(address))
                        {
                            return View();
                        }
                        else
                        {
                            return Redirect(strAffiliateSSo);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Decryption and parsing errors are swallowed. A missing or unreadable token ends
            // here, and the same view is rendered with 0 as its model.
            return View(DisplayMember);
        }
        public ActionResult LoginNew()
        {
            // Shares the cached member count described in CreateNewPassword, then sets fixed title
            // and meta values for the login page.
            string key = "Forummenber";
            string countMem = CacheHelper.Get(key) as string;
            if (string.IsNullOrEmpty(countMem))
            {
                countMem = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.Count_Forum_Member().ToString("N0");
                CacheHelper.Add(key, countMem);
            }
            ViewBag.CountForumMember = countMem;
            ViewBag.titlePage = "caldaria.com - Đăng nhập hệ thống";
            ViewBag.MetaKeywords = "caldaria.com - Đăng nhập hệ thống";
            ViewBag.MetaDescription = "caldaria.com - Đăng nhập hệ thống";
            return View();
        }

        public ActionResult RegisterNew()
        {
            // Same cached count as the other login-related actions, followed by fixed title and
            // meta values for the registration page.
            string key = "Forummenber";
            string countMem = CacheHelper.Get(key) as string;
            if (string.IsNullOrEmpty(countMem))
            {
                countMem = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.Count_Forum_Member().ToString("N0");
                CacheHelper.Add(key, countMem);
            }
            ViewBag.CountForumMember = countMem;
            ViewBag.titlePage = "caldaria.com - Đăng ký thành viên tại caldaria.com";
            ViewBag.MetaKeywords = "caldaria.com - Đăng ký thành viên tại caldaria.com";
            ViewBag.MetaDescription = "caldaria.com - Đăng ký thành viên tại caldaria.com";
            return View();
        }

        public ActionResult LogOutForum()
        {
            CRMCUSTOMER currentUser = MemberHelper.Current.UserLogedIn;
            if (currentUser != null)
            {
                // The customer id is passed to NEWS_USERLOGIN_ADD first, while the member can
                // still be resolved from the session.
                NewsRepository.Current.NEWS_USERLOGIN_ADD(currentUser.CUSTOMERID + string.Empty);
            }
            System.Web.HttpContext.Current.Session[ConfigurationManager.AppSettings["UsrSessionName"]] = null;
            System.Web.HttpContext.Current.Session["UserCookieContainer"] = null;
            // Sign-out happens in layers. The session keys are cleared, forms sign-out runs,
            // response cookies are cleared, and then an empty forms cookie dated a year back is
            // added so the browser drops the ticket.
            FormsAuthentication.SignOut();
            Response.Cookies.Clear();
            FormsAuthentication.SignOut();
            Session.Abandon();
            HttpCookie facookie = new HttpCookie(FormsAuthentication.FormsCookieName, "");
            facookie.Expires = DateTime.Now.AddYears(-1);
            this.Response.Cookies.Add(facookie);
            // If the request carries the remember-me cookie, its username is blanked and it is
            // sent back already expired.
            HttpCookie cck = Request.Cookies["RememberAccount"];
            if (cck != null)
            {
                cck["username"] = "";
                cck.Expires = DateTime.Now.AddDays(-1);
                Response.Cookies.Add(cck);
            }
            Session.Abandon();
            var strRedir = string.Empty;
            var urlsite = string.Empty;
            // Session can still be read after Abandon, because abandonment takes effect only when
            // the request ends.
            if (Session["urlreference"] != null)
            {
                var RequestUri = string.Empty;
                // A value containing '/' is treated as a plain URL and round-tripped through
                // EncryptQeryString and DecryptQueryString, which returns the same text. A value
                // without '/' is treated as an encrypted ticket and decrypted.
                if (Session["urlreference"].ToString().IndexOf("/") > -1)
                {
                    RequestUri = EncryptQeryString(Session["urlreference"].ToString());
                    urlsite = DecryptQueryString(RequestUri);
                }
                else
                {
                    urlsite = DecryptQueryString(Session["urlreference"].ToString());
                }
                if (urlsite == "" || urlsite.IndexOf("dang-nhap") > -1 || urlsite.IndexOf("dang-ky") > -1 || urlsite.IndexOf("tao-mat-khau-thanh-cong") > -1 || urlsite.IndexOf("khach-hang") > -1 || urlsite.IndexOf("lich-su-dat-hang-va-diem-thuong") > -1)
                {
                    strRedir = "/";
                }
                else if (urlsite.IndexOf("them-tin-moi") > -1)
                    strRedir = "/cong-tac-vien";
                else if (urlsite.IndexOf("http://") > -1)
                    strRedir = urlsite;
                else
                    strRedir = "http://" + urlsite;
            }
            else if (Request.UrlReferrer != null && !string.IsNullOrEmpty(Request.UrlReferrer.ToString()))
            {
                // Without a stored reference, the referrer is used and round-tripped through the
                // same ticket helpers.
                var RequestUri = EncryptQeryString(Request.UrlReferrer.ToString());
                strRedir = DecryptQueryString(RequestUri);
            }
            else
                strRedir = "/";
            // An empty result falls back to the OriginalDomainforum setting.
            if (strRedir == "")
                return Redirect(ConfigurationManager.AppSettings["OriginalDomainforum"]);
            else
                return Redirect(strRedir);
        }
        public ActionResult GetPasswordNew()
        {
            string key = "Forummenber";
            string countMem = CacheHelper.Get(key) as string;
            if (string.IsNullOrEmpty(countMem))
            {
                countMem = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.Count_Forum_Member().ToString("N0");
                CacheHelper.Add(key, countMem);
            }
            ViewBag.CountForumMember = countMem;
            ViewBag.titlePage = "caldaria.com - Quên mật khẩu";
            ViewBag.MetaKeywords = "caldaria.com - Quên mật khẩu";
            ViewBag.MetaDescription = "caldaria.com - Quên mật khẩu";
            return View();
        }
        /// <summary>
        /// Returns a status code as text. "-1" means the email is already registered, "-3" an empty
        /// full name, "-2" an empty password, and "0" that CRM_CreateCustomer returned -1. Any
        /// other CRM result gives "1", after which the new member is logged in and given the forms
        /// ticket through AddCookie.
        /// </summary>
        public string SubmitRegisterInformationString(string fullname, string email, string password, string gender)
        {
            StringBuilder returnString = new StringBuilder();
            string registerCheck = String.Empty;
            long returnCheck = 0;
            CRMTGDDService tgComService = new CRMTGDDService();
            tgComService.Url = ConfigurationManager.AppSettings["CRM.WebService.URL"];

            // Checks run in a fixed order, so an existing email is reported before an empty name,
            // and an empty name before an empty password.
            if (this.CheckExistEmail(email)) 
            { 
                registerCheck = "-1";
                return registerCheck;
            }
            string strFirstName = string.Empty;
            string strLastName = string.Empty;
            // The last space splits the name. "Alpha Beta Gamma" gives first name "Gamma" and last
            // name "Alpha Beta", while a single word becomes the first name with an empty last
            // name.
            if (fullname.IndexOf(" ") > -1)
            {
                strFirstName = fullname.IndexOf(" ") > -1 ? fullname.Substring(fullname.LastIndexOf(" ") + 1) : "";
                strLastName = fullname.IndexOf(" ") > -1 ? fullname.Substring(0, fullname.LastIndexOf(" ")) : "";
            }
            else
            {
                strFirstName = fullname;
            }
            if (string.IsNullOrEmpty(fullname))
            {
                registerCheck = "-3";
                return registerCheck;
            }
            else if (string.IsNullOrEmpty(password))
            {
                registerCheck = "-2";
                return registerCheck;
            }
            else
            {
                // gender must be numeric text, since Convert.ToInt32 throws otherwise. The other
                // literal arguments are the same for every registration.
                returnCheck = tgComService.CRM_CreateCustomer("", 2, 0, 0, false, true, strLastName , strFirstName, Convert.ToInt32(gender), null, "", "", "", email, "", "", password, "");
            }
            if (returnCheck == -1)
            {
                registerCheck = "0";
                returnString.Append(registerCheck);
            }
            else
            {
                registerCheck = "1";
                returnString.Append(registerCheck);
                if (MemberHelper.LogIn(email, password, false))
                {
                    CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;
                    AddCookie(CurCustomer.CUSTOMERID.ToString());
                }
            }
            return returnString.ToString();
        }
        /// <summary>
        /// Returns "-1" for an unknown email, "1" after a successful login with the seven-day forms
        /// ticket added, and "0" when the login fails.
        /// </summary>
        public string LoginNew_News(string email, string password)
        {
            StringBuilder returnString = new StringBuilder();
            if (!this.CheckExistEmail(email))
            {
                returnString.Append("-1");
                return returnString.ToString();
            }
            if (cms.business.MemberHelper.LogIn(email, password, false))
            {
                cms.business.com.nortezo.crmservices.CRMCUSTOMER CurCustomer = cms.business.MemberHelper.Current.UserLogedIn;
                AddCookie(CurCustomer.CUSTOMERID.ToString());
                returnString.Append("1");
            }
            else
            {
                returnString.Append("0");
            }
            return returnString.ToString();
        }
        /// <summary>
        /// Form-based registration with gender fixed to 2 and no existing-email check. It returns
        /// "-3" for a missing name, "-2" for a missing password, "0" when the CRM returns -1, and
        /// an empty string on success.
        /// </summary>
        public string SubmitRegisterInformation(FormCollection f)
        {
            StringBuilder returnString = new StringBuilder();
            string registerCheck = String.Empty;
            long returnCheck = 0;
            CRMTGDDService tgComService = new CRMTGDDService();
            tgComService.Url = ConfigurationManager.AppSettings["CRM.WebService.URL"];
            string fullname = f["txtname"].ToString();
            string email = f["txtemailpr"].ToString();
            string password = f["txtpassword"].ToString();
            string strFirstName = string.Empty;
            string strLastName = string.Empty;
            if (fullname.IndexOf(" ") > -1)
            {
                strFirstName = fullname.IndexOf(" ") > -1 ? fullname.Substring(fullname.LastIndexOf(" ") + 1) : "";
                strLastName = fullname.IndexOf(" ") > -1 ? fullname.Substring(0, fullname.LastIndexOf(" ")) : "";
            }
            else
            {
                strFirstName = fullname;
            }
            if (string.IsNullOrEmpty(fullname))
            {
                registerCheck = "-3";
                returnString.Append(registerCheck);
            }
            else if (string.IsNullOrEmpty(password))
            {
                registerCheck = "-2";
                returnString.Append(registerCheck);
            }
            else
            {
                returnCheck = tgComService.CRM_CreateCustomer("", 2, 0, 0, false, true, strLastName, strFirstName, 2, null, "", "", "", email, "", "", password, "");
            }
            // In the "-3" and "-2" cases returnCheck keeps its initial 0, not -1, so control still
            // reaches the login attempt in the else branch.
            if (returnCheck == -1)
            {
                registerCheck = "0";
                returnString.Append(registerCheck);
            }
            else
            {
                if (MemberHelper.LogIn(email, password, false))
                {
                    CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;
                    AddCookie(CurCustomer.CUSTOMERID.ToString());
                }
            }
            return returnString.ToString();
        }
        /// <summary>
        /// Converts the boolean from MasterDataHelper.CheckExistName into the int value of
        /// CHECK_EXIST.Exist or CHECK_EXIST.Not_Exist.
        /// </summary>
        public int CheckExistName(string strName, int intType)
        {
            if (!MasterDataHelper.Current.CheckExistName(strName, intType, 1))
            {
                return (int)CHECK_EXIST.Not_Exist;
            }

            return (int)CHECK_EXIST.Exist;
        }
        #endregion
        #region Check SEO
        /// <summary>
        /// Scores an article's SEO fields and HTML and returns a two-item model: "1" or "0" as the
        /// overall flag, then an HTML table with one row per check. Any failed required check sets
        /// the flag to 0. A missing h5 or h6 is marked in its row but does not change the flag.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult CheckSEO(string title, string description, string keyword, string html)
        {
            StringBuilder sb = new StringBuilder();

            int flagCheck = 1;

            sb.Append("<table class=\"wp-list-table widefat fixed posts\" cellspacing=\"0\" style=\"margin-top:0;border-collapse: inherit;\">");
            sb.Append("<tr><th width=\"20%\">Các tag</th><th width=\"40%\">Nội dung</th><th width=\"40%\">Đo lường</th></tr>");

            // title 
            if (string.IsNullOrEmpty(title))
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Title meta</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
            }
            else if (title.Length > 60)
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Title meta</b></td><td>" + Server.HtmlEncode(title) + "</td><td><span class=\"unfinish\"></span> " + title.Length + " ký tự</td>");
            }
            else
            {
                sb.Append("<tr><td><b>Title meta</b></td><td>" + Server.HtmlEncode(title) + "</td><td><span class=\"finish\"></span> " + title.Length + " ký tự</td>");
            }

            // description 
            if (string.IsNullOrEmpty(description))
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Description meta</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
            }
            else if (description.Length > 160)
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Description meta</b></td><td>" + Server.HtmlEncode(description) + "</td><td><span class=\"unfinish\"></span> " + description.Length + " ký tự</td>");
            }
            else
            {
                sb.Append("<tr><td><b>Description meta</b></td><td>" + Server.HtmlEncode(description) + "</td><td><span class=\"finish\"></span> " + description.Length + " ký tự</td>");
            }

            // keyword 
            if (string.IsNullOrEmpty(keyword))
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Keyword meta</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
            }
            else if (keyword.Split(',').Length > 5)
            {
                flagCheck = 0;
                sb.Append("<tr><td><b>Keyword meta</b></td><td>" + Server.HtmlEncode(keyword) + "</td><td><span class=\"unfinish\"></span> " + keyword.Split(',').Length + " từ khóa</td>");
            }
            else
            {
                sb.Append("<tr><td><b>Keyword meta</b></td><td>" + Server.HtmlEncode(keyword) + "</td><td><span class=\"finish\"></span> " + keyword.Split(',').Length + " từ khóa</td>");
            }

            // html 
            if (!string.IsNullOrEmpty(html))
            {
                // The heading, image and link checks run only when html is non-empty.
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);

                // Only the first h2 is inspected, and its inner HTML is shown in the row.
                HtmlNode node = doc.DocumentNode.SelectSingleNode("//h2");
                if (node == null)
                {
                    flagCheck = 0;
                    sb.Append("<tr><td><b>h2 heading</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
                }
                else
                {
                    sb.Append("<tr><td><b>h2 heading</b></td><td>" + node.InnerHtml + "</td><td><span class=\"finish\"></span></td>");
                }

                node = doc.DocumentNode.SelectSingleNode("//h5");
                if (node == null)
                {
                    sb.Append("<tr><td><b>h5 heading</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
                }
                else
                {
                    sb.Append("<tr><td><b>h5 heading</b></td><td>" + node.InnerHtml + "</td><td><span class=\"finish\"></span></td>");
                }

                node = doc.DocumentNode.SelectSingleNode("//h6");
                if (node == null)
                {
                    sb.Append("<tr><td><b>h6 heading</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
                }
                else
                {
                    sb.Append("<tr><td><b>h6 heading</b></td><td>" + node.InnerHtml + "</td><td><span class=\"finish\"></span></td>");
                }

                // Each img is checked. A missing src, or a missing or empty alt, clears the flag,
                // while images with both are listed with their alt text.
                HtmlNodeCollection NodeCollection = doc.DocumentNode.SelectNodes("//img");
                if (NodeCollection != null)
                {
                    foreach (var _node in NodeCollection)
                    {
                        if (_node.Attributes["src"] != null)
                        {
                            if (_node.Attributes["alt"] == null || string.IsNullOrEmpty(_node.Attributes["alt"].Value))
                            {
                                flagCheck = 0;
                                sb.Append("<tr><td><b>Image</b></td><td>" + _node.GetAttributeValue("src", null) + "</td><td><span class=\"unfinish\"></span></td>");
                            }
                            else
                            {
                                sb.Append("<tr><td><b>Image</b></td><td>" + _node.GetAttributeValue("src", null) + "</td><td>Alt: " + _node.Attributes["alt"].Value + "</span></td>");
                            }
                        }
                        else
                        {
                            flagCheck = 0;
                            sb.Append("<tr><td><b>Image</b></td><td>Không có link hình</td><td><span class=\"unfinish\"></span></td>");
                        }
                    }
                }

                // Content with no anchors at all fails the link check. Otherwise every anchor
                // needs a non-empty href and a non-empty title.
                NodeCollection = doc.DocumentNode.SelectNodes("//a");
                if (NodeCollection == null)
                {
                    flagCheck = 0;
                    sb.Append("<tr><td><b>Link</b></td><td>Không có</td><td><span class=\"unfinish\"></span></td>");
                }
                else
                {
                    foreach (var _node in NodeCollection)
                    {
                        if (_node.Attributes["href"] == null || string.IsNullOrEmpty(_node.Attributes["href"].Value))
                        {
                            flagCheck = 0;
                            sb.Append("<tr><td><b>Link</b></td><td>Không có href</td><td><span class=\"unfinish\"></span></td>");
                        }
                        else if (_node.Attributes["title"] == null || string.IsNullOrEmpty(_node.Attributes["title"].Value))
                        {
                            flagCheck = 0;
                            sb.Append("<tr><td><b>Link</b></td><td>" + _node.Attributes["href"].Value + "</td><td><span class=\"unfinish\"></span></td>");
                        }
                        else
                        {
                            sb.Append("<tr><td><b>Link</b></td><td>" + _node.Attributes["href"].Value + "</td><td>Title: " + _node.Attributes["title"].Value + "</span></td>");
                        }
                    }
                }

                sb.Append("</table>");
            }

            // Order matters: index 0 holds the flag and index 1 the table markup.
            List<string> ReturnHTML = new List<string>();
            ReturnHTML.Add(flagCheck.ToString());
            ReturnHTML.Add(sb.ToString());

            return PartialView(ReturnHTML);
        }
        #endregion

        #region Message
        /// <summary>
        /// ValidateInput(false) allows markup characters in strMess, which is HTML-encoded before
        /// display. With no text, a default no-access message with a login link is shown instead.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult Message(string strMess)
        {
            if (string.IsNullOrEmpty(strMess))
            {
                ViewBag.Message = "Bạn không có quyền truy cập trang này!<br /><a href=\"http://cms.caldaria.com/ctv/dang-nhap\">Quay về trang đăng nhập</a>";
            }
            else
            {
                ViewBag.Message = Server.HtmlEncode(strMess);
            }

            return View();
        }

        /// <summary>
        /// Wraps arbitrary text in a forms authentication ticket and encrypts it with the
        /// application's forms settings. The ticket is version 1, uses the client's IP as its name,
        /// is valid for one day and is not persistent. The result is an opaque string that
        /// DecryptQueryString reverses.
        /// </summary>
        public string EncryptQeryString(string content)
        {
            // Create the FormsAuthenticationTicket
            FormsAuthenticationTicket tkt = new FormsAuthenticationTicket(
             1, // Version Number
             // Host Address
             this.HttpContext.Request.UserHostAddress,
             DateTime.Now,  // Issue Date
             DateTime.Now.AddDays(1), // Expire in 24h
             false, // not persistent cookie
             content); // Additional data for the cookie

            // Encrypt it
            return FormsAuthentication.Encrypt(tkt);
        }

        /// <summary>
        /// Returns the text stored by EncryptQeryString, or null once the ticket is past its
        /// one-day expiry.
        /// </summary>
        public string DecryptQueryString(string encryptedContent)
        {
            // Get the content back
            FormsAuthenticationTicket tkt = FormsAuthentication.Decrypt(encryptedContent);

            // See if the ticket has expired
            if (tkt.Expired)
            {
                return null;
            }
            return tkt.UserData;
        }

        #endregion
        /// <summary>
        /// Reverses URL-safe Base64 substitution by mapping '-' back to '+' and '_' back to '/',
        /// e.g. "ab-c_d" becomes "ab+c/d". Padding is not added back.
        /// </summary>
        public string FromUrlSafe(string input)
        {
            return input.Replace("-", "+").Replace("_", "/");
        }

        /// <summary>
        /// Issues the ticket that the "login" checks throughout this controller look for. It has
        /// name "login", user data strvalue (the customer id at each call here) and seven days of
        /// validity. The cookie has no Expires, so it lasts for the browser session even though the
        /// ticket inside stays valid for a week. Errors while adding it are swallowed.
        /// </summary>
        public void AddCookie(string strvalue)
        {
            var cookie = new FormsAuthenticationTicket(1, "login", DateTime.Now, DateTime.Now.AddDays(7), false, strvalue, FormsAuthentication.FormsCookiePath);
            string encCookieval = FormsAuthentication.Encrypt(cookie);
            HttpCookie faCookie = new HttpCookie(FormsAuthentication.FormsCookieName, encCookieval);

            try
            {
                this.Response.Cookies.Add(faCookie);
            }
            catch { }
        }
        /// <summary>
        /// True only when the CheckMobile result prints as exactly "1". Any other value, including
        /// larger numbers, counts as not existing.
        /// </summary>
        public bool CheckExistMobile(string strMobile)
        {
            string check_ExistMobile = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.CheckMobile(strMobile).ToString();
            if (check_ExistMobile == "1")
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// True when the CheckEmail result parses as a positive long, e.g. "15". "0", "-1" and
        /// non-numeric text all give false.
        /// </summary>
        public bool CheckExistEmail(string strEmail)
        {
            string check_ExistEmail = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.CheckEmail(strEmail).ToString();
            long temp = 0;
            if (long.TryParse(check_ExistEmail, out temp) && temp > 0)
            {
                return true;
            }
            return false;
        }
        private bool IsValidEmail(string strEmail)
        {
            string strRegex = @"^(([^<>()[\]\\.,;:\s@\""]+"
    + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@"
    + @"((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\."
    + @"[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+"
    + @"[a-zA-Z]{2,}))$";
            Regex re = new Regex(strRegex);
            return re.IsMatch(strEmail);
        }

        #region News Video
        // GET: /Common/Video
        public ActionResult Video()
        {
            // Same three-level gate as NewsList, rendering the video management page.
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                if (MemberHelper.Current.UserLogedIn != null)
                {
                    if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                    {
                        return View();
                    }
                    return RedirectToAction("Message");
                }
            }

            return Redirect(ConfigurationManager.AppSettings["root"] + "/dang-nhap");
        }

        [HttpGet]
        public ActionResult VideoList(int? page, string strkw, int? intCategoryId, DateTime? datefrom, DateTime? dateto)
        {
            // Without rights an empty list is rendered, and neither ListCategory nor the paging
            // values are set.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            { return PartialView(new List<NewsVideoBO>()); }
            ViewBag.TotalRecords = 0;

            // Missing dates default to the last seven days ending now.
            if (datefrom == null){ datefrom = DateTime.Now.AddDays(-7); }
            if (dateto == null) { dateto = DateTime.Now; }

            int PageIndex = page ?? 1;
            // Apostrophes are removed from the keyword before it reaches the repository, e.g.
            // "it's" becomes "its".
            if (!string.IsNullOrEmpty(strkw) && strkw.Contains('\''))
            {
                strkw = strkw.Replace("'", "");
            }

            int RowPerPage = ConfigHelper.PageSize;
            List<NewsVideoBO> lstNewsVideo = new List<NewsVideoBO>();

            ViewBag.ListCategory = CMSNewsRepository.Current.GetListNewsVideoCategory();
            ViewBag.TotalRecords = 0;
            ViewBag.CurrentPage = 1;
            ViewBag.TotalPages = 0;

            // The end bound is pushed one day later so the whole last day is included; a dateto at
            // midnight becomes the next midnight. A missing category is sent as -1, the page index
            // is zero-based, and results are limited to the current customer.
            NewsVideoBO[] arrNewsVideo = CMSNewsRepository.Current.GetListNewsVideo(strkw, intCategoryId ?? -1, datefrom, dateto.Value.AddDays(1), PageIndex - 1, RowPerPage, MemberHelper.Current.UserLogedIn.CUSTOMERID.ToString());
            if (arrNewsVideo != null && arrNewsVideo.Length > 0)
            {
                lstNewsVideo = arrNewsVideo.ToList();
                ViewBag.TotalRecords = lstNewsVideo[0].TotalRecord;
                // Same ceiling division as GetNewsList, using TotalRecord from the first row.
                int Pages = lstNewsVideo[0].TotalRecord % RowPerPage > 0 ? lstNewsVideo[0].TotalRecord / RowPerPage + 1 : lstNewsVideo[0].TotalRecord / RowPerPage;
                ViewBag.CurrentPage = PageIndex;
                ViewBag.TotalPages = Pages;
            }

            // Builds a jQuery snippet that sets the category, search box and date-range controls
            // to the current filters. The keyword is JavaScript-string-encoded, so its quotes and
            // backslashes are escaped.
            ViewBag.ActiveDate = "$('#cboCategory').val('" + (intCategoryId ?? -1) + "');$('#txtsearchkey').val('" + HttpUtility.JavaScriptStringEncode(strkw ?? "") + "');$('#datetimepicker').val('" + datefrom.Value.ToString("MM/dd/yyyy") + " - " + dateto.Value.ToString("MM/dd/yyyy") + "');";

            return PartialView(lstNewsVideo);
        }

        /// <summary>
        /// Create-or-update for a video from the management form. Outcomes are reported through
        /// Session["Error"] before redirecting to Video: null on success, a message on failure. New
        /// videos are inserted first so their id can name the image folder. Then an uploaded
        /// thumbnail, or otherwise the images fetched for the YouTube link, are stored and saved
        /// with a further update.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult VideoList(FormCollection objForm, HttpPostedFileBase VideoImage)
        {
            // Without rights, the message goes into Session["Error"] and the request redirects to
            // Video without changing anything.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            {
                Session["Error"] = "Bạn không có quyền chỉnh sửa video";
                return RedirectToAction("Video");
            }
            CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

            // A VideoID of 0, or a missing field, means a new video.
            int VideoID = Convert.ToInt32(objForm["VideoID"]);
            NewsVideoBO objVideo = new NewsVideoBO();
            if (VideoID > 0)
            {
                objVideo = CMSNewsRepository.Current.LoadNewsVideoInfo(VideoID);
            }

            objVideo.VideoLink = objForm["VideoLink"];
            objVideo.ListCategoryID = objForm["VideoCategory"];
            objVideo.Title = objForm["VideoTitle"];
            objVideo.ShortDescription = objForm["VideoDescription"];
            objVideo.ListRelatedNewsID = objForm["VideoNews"];
            objVideo.MetaTitle = objForm["MetaTitle"];
            objVideo.MetaKeyword = objForm["MetaKeyword"];
            objVideo.MetaDescription = objForm["MetaDescription"];
            objVideo.Keyword = objForm["Keyword"];
            if (string.IsNullOrEmpty(objForm["ActivedDate"]))
            {
                objVideo.ActivedDate = DateTime.Now;
            }
            else
            {
                // ActivedDate must match MM/dd/yyyy HH:mm, otherwise it throws.
                objVideo.ActivedDate = DateTime.ParseExact(objForm["ActivedDate"], "MM/dd/yyyy HH:mm", null);
            }

            // This controller reads the returned list by position: [0] title, [1] and [2] the
            // image URLs saved as the normal and "-s" thumbnails, [3] duration, and [4] the id
            // used in the embed URL. When it is null, none of the YouTube-based steps run.
            List<string> youtubeinfo = ConfigHelper.GetYouTubeInfo(objForm["VideoLink"]);
            if (youtubeinfo != null)
            {  
                // A title typed by the user takes priority; the YouTube title is used only when
                // the field is empty.
                if (string.IsNullOrEmpty(objVideo.Title))
                {
                    objVideo.Title = youtubeinfo[0];
                }
                objVideo.VideoDuration = youtubeinfo[3];
            }

            if (VideoID == 0)
            {
                objVideo.ActivedUser = CurCustomer.CUSTOMERID.ToString();
                objVideo.CreatedUser = CurCustomer.CUSTOMERID.ToString();
                // InsertNewsVideo returns the new id. A non-positive id stops here with an error.
                VideoID = CMSNewsRepository.Current.InsertNewsVideo(objVideo);
                if (VideoID > 0)
                {
                    Session["Error"] = null;
                    // The inserted record is reloaded so the later thumbnail update starts from
                    // the stored state.
                    objVideo = CMSNewsRepository.Current.LoadNewsVideoInfo(VideoID);
                }
                else
                {
                    Session["Error"] = "Có lỗi xảy ra. Vui lòng thử lại sau";
                    return RedirectToAction("Video");
                }
            }
            else
            {
                objVideo.UpdatedUser = CurCustomer.CUSTOMERID.ToString();
                // For an existing video the form fields are saved here, before any image handling.
                if (!CMSNewsRepository.Current.UpdateNewsVideo(objVideo))
                {
                    Session["Error"] = "Có lỗi xảy ra. Vui lòng thử lại sau";
                    return RedirectToAction("Video");
                }
                else
                {
                    Session["Error"] = null;
                }
            }

            if (VideoImage != null && VideoImage.ContentLength > 0)
            {
                // The upload's name is cut to its last path segment, passed through
                // Globals.FilterVietkey, and has its spaces turned into hyphens.
                string fileimg = Path.GetFileName(VideoImage.FileName);
                fileimg = Globals.FilterVietkey(fileimg);
                if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                // Images go to <News.UploadImagePath>\video\<VideoID>\, which is created on
                // demand. A file with the same name is deleted first, so SaveAs writes a fresh
                // copy.
                string path = ConfigHelper.GetString("News.UploadImagePath") + "\\video\\" + VideoID;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + fileimg;
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                VideoImage.SaveAs(path);

                // Compression runs before the small copy is made, so the thumbnail is derived from
                // the compressed file.
                ConfigHelper.CompressImage(path);

                try
                {
                    // The small copy sits beside the original with "-s" before the extension, so
                    // "cover.png" gives "cover-s.png", but its content is always saved as JPEG.
                    string path_small = path.Substring(0, path.LastIndexOf('.')) + "-s" + path.Substring(path.LastIndexOf('.'));

                    if (System.IO.File.Exists(path_small))
                    {
                        System.IO.File.Delete(path_small);
                    }

                    Image imgPhoto = Image.FromFile(path);
                    int imgWidth = imgPhoto.Width;
                    int imgHeight = imgPhoto.Height;
                    // The thumbnail is 300 pixels wide, with the height scaled to keep the aspect
                    // ratio. A 1200 x 800 image gives ratio 0.6667 and height 200. Decimal
                    // division keeps the fraction that integer division would drop.
                    decimal ratio = (decimal)imgHeight / imgWidth;
                    int newHeight = decimal.ToInt32(ratio * 300);
                    var bmp = new Bitmap(300, newHeight);
                    var gp = Graphics.FromImage(bmp);
                    gp.SmoothingMode = SmoothingMode.HighQuality;
                    gp.CompositingQuality = CompositingQuality.HighQuality;
                    gp.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    var rectDestination = new Rectangle(0, 0, 300, newHeight);
                    gp.DrawImage(imgPhoto, rectDestination, 0, 0, imgWidth, imgHeight, GraphicsUnit.Pixel);
                    bmp.Save(path_small, ImageFormat.Jpeg);
                    ConfigHelper.CompressImage(path_small);

                    bmp.Dispose();
                    gp.Dispose();
                    imgPhoto.Dispose();
                }
                catch (Exception)
                {
                    // Resize errors are rethrown here, so they escape the action; AddVideoNews
                    // only reports them.
                    throw;
                }

                // Only the file name is stored. NewsVideoDetail rebuilds the URL from
                // News.ImageViewPath and the video id.
                objVideo.THUMNAILImage = fileimg;
                objVideo.UpdatedUser = CurCustomer.CUSTOMERID.ToString();
                if (!CMSNewsRepository.Current.UpdateNewsVideo(objVideo))
                {
                    Session["Error"] = "Lỗi cập nhật ảnh đại diện. Vui lòng thử lại sau";
                    return RedirectToAction("Video");
                }
                else
                {
                    Session["Error"] = null;
                }

            }

            if (youtubeinfo != null)
            {
                // YouTube images are fetched only when the video still has no image, meaning
                // nothing was uploaded now and nothing was stored before.
                if (string.IsNullOrEmpty(objVideo.THUMNAILImage))
                {
                    try
                    {
                        string path = ConfigHelper.GetString("News.UploadImagePath") + "\\video\\" + VideoID;
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        WebClient webClient = new WebClient();
                        // Both downloads are named after the SEO form of the title, the second
                        // with "-s", matching the small-copy naming used for uploads.
                        webClient.DownloadFile(youtubeinfo[1], path + "\\" + SEOHelper.GenSEOUrl(objVideo.Title) + ".jpg");
                        webClient.DownloadFile(youtubeinfo[2], path + "\\" + SEOHelper.GenSEOUrl(objVideo.Title) + "-s.jpg");

                        objVideo.THUMNAILImage = (SEOHelper.GenSEOUrl(objVideo.Title) + ".jpg");

                        objVideo.UpdatedUser = CurCustomer.CUSTOMERID.ToString();
                        if (!CMSNewsRepository.Current.UpdateNewsVideo(objVideo))
                        {
                            Session["Error"] = "Có lỗi cập nhật ảnh đại diện. Vui lòng thử lại sau";
                        }
                        else
                        {
                            Session["Error"] = null;
                        }

                    }
                    catch (WebException)
                    {
                        // A failed download stops processing and redirects, leaving
                        // Session["Error"] as the earlier steps set it.
                        return RedirectToAction("Video");
                    }
                }
            }

            return RedirectToAction("Video");
        }

        public ActionResult NewsVideoDetail(int VideoID)
        {
            // Returns the video as a hand-built object whose single key "i" holds a positional
            // array. The order is: link, category ids, thumbnail URL or "", title, description,
            // related news ids, meta title, meta keyword, meta description, keyword, and
            // activation date as MM/dd/yyyy HH:mm or "". Position carries meaning, so adding or
            // reordering elements changes what each index holds. An unknown id returns an empty
            // body.
            StringBuilder strReturn = new StringBuilder();

            NewsVideoBO objVideo = CMSNewsRepository.Current.LoadNewsVideoInfo(VideoID);
            if (objVideo != null && objVideo.VideoID > 0)
            {
                strReturn.Append("{\"i\":[");
                strReturn.Append("\"" + objVideo.VideoLink + "\"");
                strReturn.Append(",\"" + objVideo.ListCategoryID + "\"");
                if (!string.IsNullOrEmpty(objVideo.THUMNAILImage))
                {
                    strReturn.Append(",\"" + ConfigHelper.GetString("News.ImageViewPath") + "/video/" + objVideo.VideoID + "/" + objVideo.THUMNAILImage + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }
                // Text fields pass through HtmlEncode before being placed between the quotes.
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.Title) + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.ShortDescription) + "\"");
                strReturn.Append(",\"" + objVideo.ListRelatedNewsID + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.MetaTitle) + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.MetaKeyword) + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.MetaDescription) + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objVideo.Keyword) + "\"");
                if (objVideo.ActivedDate != null)
                {
                    strReturn.Append(",\"" + objVideo.ActivedDate.Value.ToString("MM/dd/yyyy HH:mm") + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }

                strReturn.Append("]}");
            }

            return Content(strReturn.ToString());
        }

        public int DeleteVideo(int VideoID)
        {
            // Returns 1 when the repository reports the delete and 0 when rights are missing or
            // the delete fails. Only the id and the deleting user are filled in; the rest of the
            // NewsVideoBO stays at its defaults.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            {
                return 0;
            }

            NewsVideoBO objVideo = new NewsVideoBO();
            objVideo.DeletedUser = MemberHelper.Current.UserLogedIn.CUSTOMERID.ToString();

            objVideo.VideoID = VideoID;

            if (!CMSNewsRepository.Current.DeleteNewsVideo(objVideo))
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Creates a video from separate parameters and returns embed markup. After the insert, and
        /// only when YouTube info is available, it stores a thumbnail, updates the record and
        /// returns an iframe for youtubeinfo[4]. Every failure returns an empty string, as does a
        /// link that yields no YouTube info, even though the insert may already have happened.
        /// </summary>
        public string AddVideoNews(string VideoLink, string VideoCategory, string VideoTitle, string VideoImage,
            string VideoDescription, string VideoNews, string MetaTitle, string MetaKeyword, string MetaDescription,
            string Keyword, string ActivedDate)
        {
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            {
                return string.Empty;
            }

            NewsVideoBO objVideo = new NewsVideoBO();

            // VideoLink, VideoTitle and VideoNews are trimmed, so each must be non-null.
            objVideo.VideoLink = VideoLink.Trim();
            if (!string.IsNullOrEmpty(VideoCategory))
            {
                // VideoCategory arrives with a trailing separator that is cut off, e.g. "2,5,"
                // becomes "2,5".
                VideoCategory = VideoCategory.Substring(0, VideoCategory.Length - 1);
            }
            objVideo.ListCategoryID = VideoCategory;
            objVideo.Title = VideoTitle.Trim();
            objVideo.ShortDescription = VideoDescription;
            objVideo.ListRelatedNewsID = VideoNews.Trim();
            objVideo.MetaTitle = MetaTitle;
            objVideo.MetaKeyword = MetaKeyword;
            objVideo.MetaDescription = MetaDescription;
            objVideo.Keyword = Keyword;

            if (string.IsNullOrEmpty(ActivedDate))
            {
                objVideo.ActivedDate = DateTime.Now;
            }
            else
            {
                objVideo.ActivedDate = DateTime.ParseExact(ActivedDate, "MM/dd/yyyy HH:mm", null);
            }

            List<string> youtubeinfo = ConfigHelper.GetYouTubeInfo(VideoLink.Trim());
            if (youtubeinfo != null)
            {
                if (string.IsNullOrEmpty(objVideo.Title))
                {
                    objVideo.Title = youtubeinfo[0];
                }
                objVideo.VideoDuration = youtubeinfo[3];
            }

            objVideo.CreatedUser = MemberHelper.Current.UserLogedIn.CUSTOMERID.ToString();

            // The insert happens before any image work, and the record is reloaded only when it
            // returns a positive id.
            int VideoID = CMSNewsRepository.Current.InsertNewsVideo(objVideo);

            if (VideoID > 0)
            {
                objVideo = CMSNewsRepository.Current.LoadNewsVideoInfo(VideoID);

                if (youtubeinfo != null)
                {

                    string path = ConfigHelper.GetString("News.UploadImagePath") + "\\video\\" + VideoID;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    if (!string.IsNullOrEmpty(VideoImage))
                    {
                        // VideoImage names a file already uploaded to ~/uploadify/Uploads. The
                        // combined full path must stay inside that folder, otherwise the method
                        // returns empty before touching any file. For example, "a.png" resolves
                        // inside, while "..\a.png" resolves to the parent and is rejected.
                        string path_upload = Path.GetFullPath(Server.MapPath("~/uploadify/Uploads"));
                        string path_source = Path.GetFullPath(Path.Combine(path_upload, VideoImage));
                        if (!path_source.StartsWith(path_upload.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        {
                            return string.Empty;
                        }

                        string fileimg = Path.GetFileName(VideoImage);
                        fileimg = Globals.FilterVietkey(fileimg);
                        if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                        path = path + "\\" + fileimg;
                        // An existing target of the same name is removed first, because File.Move
                        // throws when the destination exists. The move also takes the file out of
                        // the upload folder.
                        if (System.IO.File.Exists(path))
                        {
                            System.IO.File.Delete(path);
                        }

                        // move image
                        System.IO.File.Move(path_source, path);

                        ConfigHelper.CompressImage(path);

                        try
                        {
                            // Same 300-pixel-wide "-s" thumbnail as in VideoList, with the height
                            // scaled by the image's aspect ratio.
                            string path_small = path.Substring(0, path.LastIndexOf('.')) + "-s" + path.Substring(path.LastIndexOf('.'));

                            if (System.IO.File.Exists(path_small))
                            {
                                System.IO.File.Delete(path_small);
                            }

                            Image imgPhoto = Image.FromFile(path);
                            int imgWidth = imgPhoto.Width;
                            int imgHeight = imgPhoto.Height;
                            decimal ratio = (decimal)imgHeight / imgWidth;
                            int newHeight = decimal.ToInt32(ratio * 300);
                            var bmp = new Bitmap(300, newHeight);
                            var gp = Graphics.FromImage(bmp);
                            gp.SmoothingMode = SmoothingMode.HighQuality;
                            gp.CompositingQuality = CompositingQuality.HighQuality;
                            gp.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            var rectDestination = new Rectangle(0, 0, 300, newHeight);
                            gp.DrawImage(imgPhoto, rectDestination, 0, 0, imgWidth, imgHeight, GraphicsUnit.Pixel);
                            bmp.Save(path_small, ImageFormat.Jpeg);
                            ConfigHelper.CompressImage(path_small);

                            bmp.Dispose();
                            gp.Dispose();
                            imgPhoto.Dispose();
                        }
                        catch (Exception exx)
                        {
                            // Here a resize error is only reported through SystemMessage. The
                            // video keeps its full-size image even if no small copy was made.
                            new SystemMessage("Lỗi Resize hình đại diện mobile cho video tin tức CTV", "", exx.Message);
                        }

                        objVideo.THUMNAILImage = fileimg;
                    }
                    else
                    {
                        // With no uploaded image, the two YouTube images are downloaded under
                        // SEO-title names, and the larger one becomes the thumbnail.
                        WebClient webClient = new WebClient();
                        webClient.DownloadFile(youtubeinfo[1], path + "\\" + SEOHelper.GenSEOUrl(objVideo.Title) + ".jpg");
                        webClient.DownloadFile(youtubeinfo[2], path + "\\" + SEOHelper.GenSEOUrl(objVideo.Title) + "-s.jpg");
                        objVideo.THUMNAILImage = (SEOHelper.GenSEOUrl(objVideo.Title) + ".jpg");
                    }

                    objVideo.UpdatedUser = MemberHelper.Current.UserLogedIn.CUSTOMERID.ToString();
                    if (!CMSNewsRepository.Current.UpdateNewsVideo(objVideo))
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // Success returns a 640 x 360 iframe pointing at the YouTube embed path
                        // for youtubeinfo[4].
                        return "<iframe width='640' height='360' src='https://www.youtube.com/embed/" + youtubeinfo[4] + "' frameborder='0' allowfullscreen='1'></iframe>";
                    }
                }
                else
                {
                    return string.Empty;
                }

            }

            return string.Empty;
        }
        #endregion

        #region News Poll
        // GET: /Common/Polls
        public ActionResult Polls()
        {
            // Same three-level gate as NewsList, rendering the poll management page.
            if (HttpContext.User.Identity.IsAuthenticated && System.Web.HttpContext.Current.User.Identity.Name == "login")
            {
                if (MemberHelper.Current.UserLogedIn != null)
                {
                    if (MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
                    {
                        return View();
                    }
                    return RedirectToAction("Message");
                }
            }

            return Redirect(ConfigurationManager.AppSettings["root"] + "/dang-nhap");
        }

        [HttpGet]
        public ActionResult PollsList(int? page, string strkw, DateTime? datefrom, DateTime? dateto)
        {
            // Poll version of the GET VideoList: the same seven-day default range, apostrophe
            // removal, next-day end bound, zero-based page and ceiling page count, but with no
            // category or customer filter.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            { return PartialView(new List<NewsPollBO>()); }
            ViewBag.TotalRecords = 0;

            if (datefrom == null) { datefrom = DateTime.Now.AddDays(-7); }
            if (dateto == null) { dateto = DateTime.Now; }

            int PageIndex = page ?? 1;
            if (!string.IsNullOrEmpty(strkw) && strkw.Contains('\''))
            {
                strkw = strkw.Replace("'", "");
            }

            int RowPerPage = ConfigHelper.PageSize;
            List<NewsPollBO> lstNewsPoll = new List<NewsPollBO>();

            ViewBag.TotalRecords = 0;
            ViewBag.CurrentPage = 1;
            ViewBag.TotalPages = 0;

            NewsPollBO[] arrNewsPoll = CMSNewsRepository.Current.GetListNewsPoll(strkw, datefrom.Value, dateto.Value.AddDays(1), PageIndex - 1, RowPerPage);
            if (arrNewsPoll != null && arrNewsPoll.Length > 0)
            {
                lstNewsPoll = arrNewsPoll.ToList();
                ViewBag.TotalRecords = lstNewsPoll[0].TotalRecord;
                int Pages = lstNewsPoll[0].TotalRecord % RowPerPage > 0 ? lstNewsPoll[0].TotalRecord / RowPerPage + 1 : lstNewsPoll[0].TotalRecord / RowPerPage;
                ViewBag.CurrentPage = PageIndex;
                ViewBag.TotalPages = Pages;
            }

            // Restores only the search box and date range, since polls have no category control.
            ViewBag.ActiveDate = "$('#txtsearchkey').val('" + HttpUtility.JavaScriptStringEncode(strkw ?? "") + "');$('#datetimepicker').val('" + datefrom.Value.ToString("MM/dd/yyyy") + " - " + dateto.Value.ToString("MM/dd/yyyy") + "');";

            return PartialView(lstNewsPoll);
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult PollsList(FormCollection objForm)
        {
            // Create-or-update for a poll with up to four optional images, a normal and an
            // M-prefixed variant for each of the two choices. New polls are inserted first so
            // their id can name the folder <News.UploadImagePath>\polls\<PollID>\. After the
            // uploads, UpdateNewsPoll runs for both new and existing polls, saving the text fields
            // and any new image names in one call.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            {
                Session["Error"] = "Bạn không có quyền chỉnh sửa poll";
                return RedirectToAction("Polls");
            }
            CRMCUSTOMER CurCustomer = MemberHelper.Current.UserLogedIn;

            // A PollID of 0, or a missing field, means insert.
            int PollID = Convert.ToInt32(objForm["PollID"]);
            NewsPollBO objPoll = new NewsPollBO();
            if (PollID > 0)
            {
                objPoll = CMSNewsRepository.Current.LoadNewsPollInfo(PollID);
            }

            objPoll.Title = objForm["PollTitle"];
            // PollType must be numeric or missing; any other text throws.
            objPoll.PollType = Convert.ToInt32(objForm["PollType"]);
            objPoll.ShortDescription = objForm["PollDescription"];
            objPoll.RepresentName1 = objForm["ImageName1"];
            objPoll.RepresentName2 = objForm["ImageName2"];

            if (PollID == 0)
            {
                objPoll.CreatedUser = CurCustomer.CUSTOMERID.ToString();
                PollID = CMSNewsRepository.Current.InsertNewsPoll(objPoll);
                if (PollID > 0)
                {
                    Session["Error"] = null;
                    objPoll = CMSNewsRepository.Current.LoadNewsPollInfo(PollID);
                }
                else
                {
                    Session["Error"] = "Có lỗi xảy ra. Vui lòng thử lại sau";
                    return RedirectToAction("Polls");
                }
            }

            #region Poll Image 1
            // Each image block follows the same steps. It cuts the name to its last segment,
            // applies FilterVietkey, turns spaces into hyphens, deletes any same-named file,
            // saves, compresses, and records the name. All four share one folder, so two uploads
            // with the same cleaned name overwrite each other on disk.
            HttpPostedFileBase PollImage1 = Request.Files["PollImage1"];
            if (PollImage1 != null && PollImage1.ContentLength > 0)
            {
                string fileimg = Path.GetFileName(PollImage1.FileName);
                fileimg = Globals.FilterVietkey(fileimg);
                if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                string path = ConfigHelper.GetString("News.UploadImagePath") + "\\polls\\" + PollID;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + fileimg;
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                PollImage1.SaveAs(path);
                ConfigHelper.CompressImage(path);

                objPoll.RepresentImage1 = fileimg;
            }
            #endregion

            #region mpoll Image 1
            // The MPollImage1 upload fills MRepresentImage1, the M variant of choice 1.
            HttpPostedFileBase mpollImage1 = Request.Files["MPollImage1"];
            if (mpollImage1 != null && mpollImage1.ContentLength > 0)
            {
                string fileimg = Path.GetFileName(mpollImage1.FileName);
                fileimg = Globals.FilterVietkey(fileimg);
                if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                string path = ConfigHelper.GetString("News.UploadImagePath") + "\\polls\\" + PollID;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + fileimg;
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                mpollImage1.SaveAs(path);
                ConfigHelper.CompressImage(path);

                objPoll.MRepresentImage1 = fileimg;
            }
            #endregion

            #region Poll Image 2
            // The PollImage2 upload fills RepresentImage2, the normal image of choice 2.
            HttpPostedFileBase PollImage2 = Request.Files["PollImage2"];
            if (PollImage2 != null && PollImage2.ContentLength > 0)
            {
                string fileimg = Path.GetFileName(PollImage2.FileName);
                fileimg = Globals.FilterVietkey(fileimg);
                if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                string path = ConfigHelper.GetString("News.UploadImagePath") + "\\polls\\" + PollID;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + fileimg;
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                PollImage2.SaveAs(path);
                ConfigHelper.CompressImage(path);

                objPoll.RepresentImage2 = fileimg;
            }
            #endregion

            #region mpoll Image 2
            // The MPollImage2 upload fills MRepresentImage2, the M variant of choice 2.
            HttpPostedFileBase mpollImage2 = Request.Files["MPollImage2"];
            if (mpollImage2 != null && mpollImage2.ContentLength > 0)
            {
                string fileimg = Path.GetFileName(mpollImage2.FileName);
                fileimg = Globals.FilterVietkey(fileimg);
                if (fileimg.Contains(" ")) { fileimg = fileimg.Replace(' ', '-'); }

                string path = ConfigHelper.GetString("News.UploadImagePath") + "\\polls\\" + PollID;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + fileimg;
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                mpollImage2.SaveAs(path);
                ConfigHelper.CompressImage(path);

                objPoll.MRepresentImage2 = fileimg;
            }
            #endregion

            // The update runs even when no file was sent, so text edits to existing polls are
            // saved here. Image fields left untouched keep their stored names because the record
            // was loaded first.
            objPoll.UpdatedUser = CurCustomer.CUSTOMERID.ToString();
            if (!CMSNewsRepository.Current.UpdateNewsPoll(objPoll))
            {
                Session["Error"] = "Lỗi cập nhật. Vui lòng thử lại sau";
                return RedirectToAction("Polls");
            }
            else
            {
                Session["Error"] = null;
            }

            return RedirectToAction("Polls");
        }

        public ActionResult NewsPollDetail(int PollID)
        {
            // Positional array under "i": title, poll type, the two choice names, the two image
            // URLs, the two M-variant image URLs, then description. A missing image is "" and an
            // unknown id gives an empty body.
            StringBuilder strReturn = new StringBuilder();

            NewsPollBO objPoll = CMSNewsRepository.Current.LoadNewsPollInfo(PollID);
            if (objPoll != null && objPoll.PollID > 0)
            {
                strReturn.Append("{\"i\":[");
                strReturn.Append("\"" + Server.HtmlEncode(objPoll.Title) + "\"");
                strReturn.Append(",\"" + objPoll.PollType + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objPoll.RepresentName1) + "\"");
                strReturn.Append(",\"" + Server.HtmlEncode(objPoll.RepresentName2) + "\"");
                if (!string.IsNullOrEmpty(objPoll.RepresentImage1))
                {
                    strReturn.Append(",\"" + ConfigHelper.GetString("News.ImageViewPath") + "/polls/" + objPoll.PollID + "/" + objPoll.RepresentImage1 + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }
                if (!string.IsNullOrEmpty(objPoll.RepresentImage2))
                {
                    strReturn.Append(",\"" + ConfigHelper.GetString("News.ImageViewPath") + "/polls/" + objPoll.PollID + "/" + objPoll.RepresentImage2 + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }

                // mpoll
                if (!string.IsNullOrEmpty(objPoll.MRepresentImage1))
                {
                    strReturn.Append(",\"" + ConfigHelper.GetString("News.ImageViewPath") + "/polls/" + objPoll.PollID + "/" + objPoll.MRepresentImage1 + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }
                if (!string.IsNullOrEmpty(objPoll.MRepresentImage2))
                {
                    strReturn.Append(",\"" + ConfigHelper.GetString("News.ImageViewPath") + "/polls/" + objPoll.PollID + "/" + objPoll.MRepresentImage2 + "\"");
                }
                else
                {
                    strReturn.Append(",\"\"");
                }
                strReturn.Append(",\"" + Server.HtmlEncode(objPoll.ShortDescription) + "\"");
                strReturn.Append("]}");
            }

            return Content(strReturn.ToString());
        }

        public int DeletePoll(int PollID)
        {
            // Returns 1 when the repository confirms the delete and 0 when rights are missing or
            // it fails. The customer id is passed as the deleting user.
            if (MemberHelper.Current.UserLogedIn == null || !MasterDataHelper.Current.GetUserGroup(MemberHelper.Current.UserLogedIn.CUSTOMERID, (int)UserPermission.CTVNews))
            {
                return 0;
            }

            if (!CMSNewsRepository.Current.DeleteNewsPoll(PollID, MemberHelper.Current.UserLogedIn.CUSTOMERID.ToString()))
            {
                return 0;
            }

            return 1;
        }
        #endregion
    }
}
