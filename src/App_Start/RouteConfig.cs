/*
 * Registers one MVC route: URLs read as controller/action/id, defaulting to the Video controller's
 * Index2 action, with id optional.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace FinalTermProject
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Video", action = "Index2", id = UrlParameter.Optional });
        }
    }
}
