/*
 * Web API endpoint that streams a stored video. VideoStream.WriteToStream writes the body later
 * through PushStreamContent, with content type video/ plus the extension, e.g. video/mp4.
 */
using FinalTermProject.Models;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace FinalTermProject.Controllers
{
    public class VideoPlayController:ApiController
    {
        public HttpResponseMessage Get(string filename , string ext)
        {
            var video = new VideoStream(filename , ext);
            var response = Request.CreateResponse();
            response.Content = new PushStreamContent(video.WriteToStream, new System.Net.Http.Headers.MediaTypeHeaderValue("video/"+ext));
            return response;
        }
    }
}
