// Stand-in for TGDD.Library.Caching: the site's own cache, entries kept ten minutes.
using System;
using System.Web;
using System.Web.Caching;

namespace TGDD.Library.Caching
{
    public static class CacheHelper
    {
        public static object Get(string key)
        {
            return HttpRuntime.Cache.Get(key);
        }

        public static void Add(string key, object value)
        {
            HttpRuntime.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(10), Cache.NoSlidingExpiration);
        }
    }
}
