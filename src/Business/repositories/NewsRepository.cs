/*
 * Passes one call to the news service, making a new NewsService each time, and Current gives the
 * shared instance.
 */
using cms.business.CMS.NewsSvc;

namespace cms.business.repositories
{
    public class NewsRepository
    {
        public static readonly NewsRepository Current = new NewsRepository();

        // Records a collaborator's sign-out
        public void NEWS_USERLOGIN_ADD(string customerId)
        {
            new NewsService().NEWS_USERLOGIN_ADD(customerId);
        }
    }
}
