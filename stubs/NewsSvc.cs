// Stand-in for the news web service (cms.business.CMS.NewsSvc): news with their categories and related news,
// the categories of each site, video categories, videos, polls, the keyword calendar and the sign-out log,
// kept in memory for the life of the site.
using System;
using System.Collections.Generic;
using System.Linq;

namespace cms.business.CMS.NewsSvc
{
    public class NewsBO
    {
        public int NewsID { get; set; }
        public int CategoryID { get; set; }
        public int SiteID { get; set; }
        public int StoreID { get; set; }
        public int Status { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string MobileContent { get; set; }
        public string ShortDescription { get; set; }
        public string CategoryName { get; set; }
        public string CategoryNodeTree { get; set; }
        public string CategoryUrl { get; set; }
        public bool IsGallery { get; set; }
        public bool IsVideo { get; set; }
        public bool IsDraft { get; set; }
        public bool IsActived { get; set; }
        public string KeyWord { get; set; }
        public string Tags { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeyWord { get; set; }
        public string URL { get; set; }
        public int PostType { get; set; }
        public string LabelName { get; set; }
        public string LabelColor { get; set; }
        public string VideoLink { get; set; }
        public string VideoDuration { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ActivedDate { get; set; }
        public string CreatedCustomerID { get; set; }
        public string CreatedUser { get; set; }
        public string UpdatedCustomerID { get; set; }
        public string UpdatedUser { get; set; }
        public ViewTrackingBO ViewTrackingBO { get; set; }
        public int TotalRows { get; set; }
    }

    public class ViewTrackingBO
    {
        public int NewsID { get; set; }
        public int Doping { get; set; }
        public string UserModified { get; set; }
    }

    public class CategoryBO
    {
        public int CategoryID { get; set; }
        public int ParentID { get; set; }
        public int SiteID { get; set; }
        public string CategoryName { get; set; }
    }

    public class NewsKeyWordCalendarBO
    {
        public int NewsID { get; set; }
        public string KeyWord { get; set; }
        public DateTime? KeyWordDate { get; set; }
        public int KeyWordType { get; set; }
        public int CreatedCustomerID { get; set; }
        public string CreatedFullName { get; set; }
    }

    public class NewsVideoBO
    {
        public int VideoID { get; set; }
        public string VideoLink { get; set; }
        public string ListCategoryID { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string ListRelatedNewsID { get; set; }
        public string MetaTitle { get; set; }
        public string MetaKeyword { get; set; }
        public string MetaDescription { get; set; }
        public string Keyword { get; set; }
        public string VideoDuration { get; set; }
        public string THUMNAILImage { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ActivedDate { get; set; }
        public string ActivedUser { get; set; }
        public string CreatedUser { get; set; }
        public string UpdatedUser { get; set; }
        public string DeletedUser { get; set; }
        public int TotalRecord { get; set; }
    }

    public class NewsPollBO
    {
        public int PollID { get; set; }
        public string Title { get; set; }
        public int PollType { get; set; }
        public string ShortDescription { get; set; }
        public string RepresentName1 { get; set; }
        public string RepresentName2 { get; set; }
        public string RepresentImage1 { get; set; }
        public string RepresentImage2 { get; set; }
        public string MRepresentImage1 { get; set; }
        public string MRepresentImage2 { get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedUser { get; set; }
        public string UpdatedUser { get; set; }
        public int TotalRecord { get; set; }
    }

    public class NewsService
    {
        private static readonly object Sync = new object();
        private static int lastId;
        private static readonly List<NewsBO> News = new List<NewsBO>();
        private static readonly Dictionary<int, int[]> NewsCategories = new Dictionary<int, int[]>();
        private static readonly Dictionary<int, int[]> RelatedNews = new Dictionary<int, int[]>();
        private static readonly List<NewsVideoBO> Videos = new List<NewsVideoBO>();
        private static readonly List<NewsPollBO> Polls = new List<NewsPollBO>();
        private static readonly List<NewsKeyWordCalendarBO> KeyWords = new List<NewsKeyWordCalendarBO>();
        private static readonly List<Tuple<string, DateTime>> UserLogins = new List<Tuple<string, DateTime>>();

        private static readonly CategoryBO[] Categories =
        {
            new CategoryBO { CategoryID = 1, ParentID = 0, SiteID = 1, CategoryName = "Tin công nghệ" },
            new CategoryBO { CategoryID = 2, ParentID = 1, SiteID = 1, CategoryName = "Điện thoại" },
            new CategoryBO { CategoryID = 3, ParentID = 1, SiteID = 1, CategoryName = "Máy tính bảng" },
            new CategoryBO { CategoryID = 4, ParentID = 0, SiteID = 1, CategoryName = "Đánh giá" },
            new CategoryBO { CategoryID = 5, ParentID = 0, SiteID = 1, CategoryName = "Khuyến mãi" },
            new CategoryBO { CategoryID = 6, ParentID = 0, SiteID = 2, CategoryName = "Tin tức" }
        };

        private static readonly CategoryBO[] VideoCategories =
        {
            new CategoryBO { CategoryID = 1, CategoryName = "Đánh giá" },
            new CategoryBO { CategoryID = 2, CategoryName = "Mở hộp" },
            new CategoryBO { CategoryID = 3, CategoryName = "Thủ thuật" }
        };

        // One page of rows, each carrying the count of all rows
        private static T[] Page<T>(IEnumerable<T> rows, int pageIndex, int pageSize, Action<T, int> setTotal)
        {
            List<T> all = rows.ToList();
            T[] page = all.Skip(pageIndex * pageSize).Take(pageSize).ToArray();
            foreach (T row in page)
            {
                setTotal(row, all.Count);
            }
            return page;
        }

        private static bool Replace<T>(List<T> rows, Predicate<T> match, T row)
        {
            int index = rows.FindIndex(match);
            if (index >= 0)
            {
                rows[index] = row;
            }
            return index >= 0;
        }

        private static bool Has(string text, string keyword)
        {
            return string.IsNullOrEmpty(keyword) || (text ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #region News
        public NewsBO[] GetNewsByCustomerID(string key, string customerId, int status, int pageIndex, int pageSize)
        {
            lock (Sync)
            {
                return Page(News.Where(n => n.CreatedCustomerID == customerId && n.Status == status && Has(n.Title, key)).OrderByDescending(n => n.NewsID),
                    pageIndex, pageSize, (n, total) => n.TotalRows = total);
            }
        }

        public NewsBO LoadInfo(int newsId)
        {
            lock (Sync)
            {
                return News.FirstOrDefault(n => n.NewsID == newsId);
            }
        }

        public int InsertNews(NewsBO news, int[] categoryIds, int[] relatedNewsIds)
        {
            lock (Sync)
            {
                news.NewsID = ++lastId;
                News.Add(news);
                return UpdateNews(news, categoryIds, relatedNewsIds) ? news.NewsID : 0;
            }
        }

        public bool UpdateNews(NewsBO news, int[] categoryIds, int[] relatedNewsIds)
        {
            lock (Sync)
            {
                if (!Replace(News, n => n.NewsID == news.NewsID, news))
                {
                    return false;
                }
                NewsCategories[news.NewsID] = categoryIds ?? new int[0];
                RelatedNews[news.NewsID] = relatedNewsIds ?? new int[0];
                return true;
            }
        }

        public bool DeleteNews(int newsId, string customerId)
        {
            lock (Sync)
            {
                return News.RemoveAll(n => n.NewsID == newsId && n.CreatedCustomerID == customerId) > 0;
            }
        }

        public int[] GetCategoryByNewsID(int newsId)
        {
            lock (Sync)
            {
                int[] categoryIds;
                return NewsCategories.TryGetValue(newsId, out categoryIds) ? categoryIds : new int[0];
            }
        }

        public CategoryBO[] GetListCategory(int siteId)
        {
            return Categories.Where(c => c.SiteID == siteId).ToArray();
        }

        public bool CheckExistName(string name, int type, int siteId)
        {
            lock (Sync)
            {
                return News.Any(n => n.SiteID == siteId && string.Equals((n.Title ?? "").Trim(), (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool InsertNewsKeyWordCalendar(NewsKeyWordCalendarBO keyword)
        {
            lock (Sync)
            {
                KeyWords.Add(keyword);
                return true;
            }
        }

        public void NEWS_USERLOGIN_ADD(string customerId)
        {
            lock (Sync)
            {
                UserLogins.Add(Tuple.Create(customerId, DateTime.Now));
            }
        }
        #endregion

        #region Video
        public CategoryBO[] GetListNewsVideoCategory()
        {
            return VideoCategories;
        }

        public NewsVideoBO[] GetListNewsVideo(string keyword, int categoryId, DateTime? fromDate, DateTime? toDate, int pageIndex, int pageSize, string user)
        {
            lock (Sync)
            {
                return Page(Videos.Where(v => v.CreatedUser == user && Has(v.Title + " " + v.Keyword, keyword)
                        && (categoryId == -1 || (v.ListCategoryID ?? "").Split(',').Contains(categoryId.ToString()))
                        && (fromDate == null || v.CreatedDate >= fromDate) && (toDate == null || v.CreatedDate < toDate)).OrderByDescending(v => v.VideoID),
                    pageIndex, pageSize, (v, total) => v.TotalRecord = total);
            }
        }

        public NewsVideoBO LoadNewsVideoInfo(int videoId)
        {
            lock (Sync)
            {
                return Videos.FirstOrDefault(v => v.VideoID == videoId);
            }
        }

        public int InsertNewsVideo(NewsVideoBO video)
        {
            lock (Sync)
            {
                video.VideoID = ++lastId;
                video.CreatedDate = DateTime.Now;
                Videos.Add(video);
                return video.VideoID;
            }
        }

        public bool UpdateNewsVideo(NewsVideoBO video)
        {
            lock (Sync)
            {
                return Replace(Videos, v => v.VideoID == video.VideoID, video);
            }
        }

        public bool DeleteNewsVideo(NewsVideoBO video)
        {
            lock (Sync)
            {
                return Videos.RemoveAll(v => v.VideoID == video.VideoID && v.CreatedUser == video.DeletedUser) > 0;
            }
        }
        #endregion

        #region Poll
        public NewsPollBO[] GetListNewsPoll(string keyword, DateTime fromDate, DateTime toDate, int pageIndex, int pageSize)
        {
            lock (Sync)
            {
                return Page(Polls.Where(p => Has(p.Title, keyword) && p.CreatedDate >= fromDate && p.CreatedDate < toDate).OrderByDescending(p => p.PollID),
                    pageIndex, pageSize, (p, total) => p.TotalRecord = total);
            }
        }

        public NewsPollBO LoadNewsPollInfo(int pollId)
        {
            lock (Sync)
            {
                return Polls.FirstOrDefault(p => p.PollID == pollId);
            }
        }

        public int InsertNewsPoll(NewsPollBO poll)
        {
            lock (Sync)
            {
                poll.PollID = ++lastId;
                poll.CreatedDate = DateTime.Now;
                Polls.Add(poll);
                return poll.PollID;
            }
        }

        public bool UpdateNewsPoll(NewsPollBO poll)
        {
            lock (Sync)
            {
                return Replace(Polls, p => p.PollID == poll.PollID, poll);
            }
        }

        public bool DeleteNewsPoll(int pollId, string user)
        {
            lock (Sync)
            {
                return Polls.RemoveAll(p => p.PollID == pollId && p.CreatedUser == user) > 0;
            }
        }
        #endregion
    }
}
