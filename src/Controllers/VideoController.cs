/*
 * Video listing and search pages. Index and Index2 pass the full video list to their views, and
 * Index also passes the requested name without its extension. search returns name suggestions as
 * JSON, Search_Video lists videos whose names start with the typed text, and Logout ends the
 * session.
 */
using FinalTermProject.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace FinalTermProject.Controllers
{
    public class VideoController : Controller
    {
        private IUser user;
        public VideoController(IUser obj)
        {
            user = obj;
        }
        //GET / Video / Index
        public ActionResult Index()
        {
            string name = Request["Name"];
            // Keeps the text before the first dot, so clip.mp4 gives clip.
            string[] Splited_Name = name.Split('.');
            ViewBag.Video_Name = Splited_Name[0];
            return View(user.getList());
        }

        public ActionResult Index2()
        {
            return View(user.getList());
        }

        public JsonResult search()
        {
            UserVideoEntities dt = new UserVideoEntities();
            string value = Request["value"];
            // Entity Framework turns StartsWith into a prefix query that runs in the database.
            var information = dt.Videos.Where(m => m.Name.StartsWith(value)).Select(p => p.Name);
            List<string> list = new List<string>();
            foreach(var x in information)
            {
                string[] name = x.Split('.');
                list.Add(name[0]);
            }
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Search_Video()
        {
            string name = Request["video_name"];

            return View(user.getListByName(name));
        }

        public ActionResult Logout()
        {
            if(Session["login"] != null)
            {
                Session.Abandon();
                Session.Clear();
                // Abandon takes effect only once the request completes, so Clear and the null
                // assignment empty the session for the rest of this request.
                Session["login"] = null;
            }

            return RedirectToAction("Index2");
        }
    }
}
