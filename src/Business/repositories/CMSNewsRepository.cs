/*
 * Passes the CMS's news, video and poll operations through to one NewsService. The only things it
 * adds are the starting status of new news and two HTML builders, one for the preview parts of a
 * news item and one for the category checkbox tree. Callers reach it through Current, so that
 * single NewsService instance is shared by every caller of the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using cms.business.CMS.NewsSvc;

namespace cms.business.repositories
{
    public class CMSNewsRepository
    {
        public static readonly CMSNewsRepository Current = new CMSNewsRepository();
        private readonly NewsService service = new NewsService();

        #region News
        public NewsBO[] GetNewsByCustomerID(string key, string customerId, int status, int pageIndex, int pageSize)
        {
            return service.GetNewsByCustomerID(key, customerId, status, pageIndex, pageSize);
        }

        public NewsBO LoadInfo(int newsId)
        {
            return service.LoadInfo(newsId);
        }

        // A collaborator's news waits in Processing until the editors move it on
        public int InsertNewsCMS(NewsBO news, int[] categoryIds, int[] relatedNewsIds)
        {
            // Set here, so any status the caller put on the news is overwritten before the insert.
            news.Status = (int)NEWS_STATUS.Processing;
            return service.InsertNews(news, categoryIds, relatedNewsIds);
        }

        public bool UpdateNewsCMS(NewsBO news, int[] categoryIds, int[] relatedNewsIds)
        {
            return service.UpdateNews(news, categoryIds, relatedNewsIds);
        }

        public bool DeleteNewsCMS(int newsId, string customerId)
        {
            return service.DeleteNews(newsId, customerId);
        }

        public int[] GetCategoryByNewsID(int newsId)
        {
            return service.GetCategoryByNewsID(newsId);
        }

        public bool InsertNewsKeyWordCalendar(NewsKeyWordCalendarBO keyword)
        {
            return service.InsertNewsKeyWordCalendar(keyword);
        }

        // The parts of the preview: title, date and author, short description, content
        public List<string> GenHTMLTopRight(NewsBO news)
        {
            // Title, author and short description are HTML-encoded, while Content is inserted as
            // given. The date is ActivedDate when it has a value, else CreatedDate, formatted as
            // day/month/year and 24-hour time.
            return new List<string>
            {
                "<h1>" + HttpUtility.HtmlEncode(news.Title) + "</h1>",
                "<p class=\"info\">" + (news.ActivedDate ?? news.CreatedDate).ToString("dd/MM/yyyy HH:mm") + " - " + HttpUtility.HtmlEncode(news.CreatedUser) + "</p>",
                "<p class=\"short\">" + HttpUtility.HtmlEncode(news.ShortDescription) + "</p>",
                news.Content
            };
        }

        // Nested lists of checkboxes named NewsCate, one for each category of the site
        public string GenCategoryTree(int siteId)
        {
            // Starts the recursion at the top level, where categories have ParentID 0. It fetches
            // the site's categories once and hands the same array down to every level.
            return GenCategoryTree(service.GetListCategory(siteId), 0);
        }

        /// <summary>
        /// Builds one &lt;ul&gt; for the children of parentId, each &lt;li&gt; holding a checkbox
        /// with that child's own list nested inside it. A leaf adds nothing, since an empty level
        /// returns "" instead of an empty &lt;ul&gt;. For example, A (id 1, parent 0) with child B
        /// (id 2, parent 1) gives
        /// &lt;ul&gt;&lt;li&gt;A&lt;ul&gt;&lt;li&gt;B&lt;/li&gt;&lt;/ul&gt;&lt;/li&gt;&lt;/ul&gt;.
        /// The whole array is scanned at each level, and the ParentIDs must form no cycle or the
        /// recursion never ends.
        /// </summary>
        private string GenCategoryTree(CategoryBO[] categories, int parentId)
        {
            StringBuilder sb = new StringBuilder();
            foreach (CategoryBO category in categories.Where(c => c.ParentID == parentId))
            {
                sb.Append("<li><label><input type=\"checkbox\" name=\"NewsCate\" value=\"" + category.CategoryID + "\" /> " + HttpUtility.HtmlEncode(category.CategoryName) + "</label>");
                sb.Append(GenCategoryTree(categories, category.CategoryID) + "</li>");
            }
            // The check is on sb, so a level with no matching categories gives "" rather than
            // "<ul></ul>".
            return sb.Length == 0 ? "" : "<ul>" + sb + "</ul>";
        }
        #endregion

        #region Video
        public CategoryBO[] GetListNewsVideoCategory()
        {
            return service.GetListNewsVideoCategory();
        }

        public NewsVideoBO[] GetListNewsVideo(string keyword, int categoryId, DateTime? fromDate, DateTime? toDate, int pageIndex, int pageSize, string user)
        {
            return service.GetListNewsVideo(keyword, categoryId, fromDate, toDate, pageIndex, pageSize, user);
        }

        public NewsVideoBO LoadNewsVideoInfo(int videoId)
        {
            return service.LoadNewsVideoInfo(videoId);
        }

        public int InsertNewsVideo(NewsVideoBO video)
        {
            return service.InsertNewsVideo(video);
        }

        public bool UpdateNewsVideo(NewsVideoBO video)
        {
            return service.UpdateNewsVideo(video);
        }

        public bool DeleteNewsVideo(NewsVideoBO video)
        {
            return service.DeleteNewsVideo(video);
        }
        #endregion

        #region Poll
        public NewsPollBO[] GetListNewsPoll(string keyword, DateTime fromDate, DateTime toDate, int pageIndex, int pageSize)
        {
            return service.GetListNewsPoll(keyword, fromDate, toDate, pageIndex, pageSize);
        }

        public NewsPollBO LoadNewsPollInfo(int pollId)
        {
            return service.LoadNewsPollInfo(pollId);
        }

        public int InsertNewsPoll(NewsPollBO poll)
        {
            return service.InsertNewsPoll(poll);
        }

        public bool UpdateNewsPoll(NewsPollBO poll)
        {
            return service.UpdateNewsPoll(poll);
        }

        public bool DeleteNewsPoll(int pollId, string user)
        {
            return service.DeleteNewsPoll(pollId, user);
        }
        #endregion
    }
}
