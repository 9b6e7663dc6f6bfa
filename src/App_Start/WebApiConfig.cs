/*
 * Registers two Web API routes, the second passing a file extension and name for video streaming.
 */
using System.Web.Http;

namespace FinalTermProject
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new
            {
                id = RouteParameter.Optional
            });

            // A path like api/VideoPlay/mp4/clip has four segments, too many for DefaultApi, so it
            // matches here with ext=mp4 and filename=clip.
            config.Routes.MapHttpRoute("DefaultVideo", "api/{controller}/{ext}/{filename}");
        }
    }
}
