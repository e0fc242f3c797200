/*
 * Registers the routes at start-up. Three fixed paths go to actions of the Common controller, and
 * any other path falls to {controller}/{action}/{id}, defaulting to Common/Index. Routes match in
 * the order they are added, so the fixed ones stay before Default.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace CTV.caldaria.com
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteCollection routes = RouteTable.Routes;
            routes.MapRoute("LoginNew", "dang-nhap", new { controller = "Common", action = "LoginNew" });
            routes.MapRoute("Index", "cong-tac-vien", new { controller = "Common", action = "Index" });
            routes.MapRoute("New", "them-tin-moi", new { controller = "Common", action = "New" });
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Common", action = "Index", id = UrlParameter.Optional });
        }
    }
}
