/*
 * Video upload: the form is shown only to signed-in users. save writes each posted file under
 * ~/Videos and records a Video row owned by the session's user Id.
 */
using FinalTermProject.Models;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace FinalTermProject.Controllers
{
    public class UploadController : Controller
    {
        private IUser user_obj;
        public UploadController(IUser obj)
        {
            user_obj = obj;
        }
        //GET/ Upload/ Upload
        public ActionResult Upload()
        {
            if(Session["login"] != null)
            {
                return View();
            }
            return RedirectToAction("Login", "SignIn");
        }

        // GET/ Upload/ save
        public ActionResult save()
        {
            for(int i=0 ; i<Request.Files.Count ; i++)
            {
                var file = Request.Files[i];
                // GetFileName drops any directory part of the client's file name, so
                // C:\clips\a.mp4 becomes a.mp4.
                var name = Path.GetFileName(file.FileName);
                // The stored path is relative to the site root.
                var fileName = "Videos\\" + name;
                int Id = (int)Session["Id"];
                user_obj.Save_Video(fileName, name, Id);
                file.SaveAs(Server.MapPath("~/Videos/" + name));
            }
            return View("Upload");
        }
    }
}
