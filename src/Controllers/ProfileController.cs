/*
 * Serves the profile pages of a signed-in user. Each action continues only when SignIn has set
 * Session["login"]; otherwise it redirects to the login page. Change_Now reads the new and old
 * passwords from the request and checks the old one against the session's user name before a new
 * hash is stored.
 */
using FinalTermProject.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace FinalTermProject.Controllers
{
    public class ProfileController : Controller
    {
        private IUser user_obj;
        public ProfileController(IUser obj)
        {
            user_obj = obj;
        }

        //GET/Profile/Index
        public ActionResult Index()
        {
            if(Session["login"] != null)
            {
                return View(user_obj.getList());
            }
            return RedirectToAction("Login","SignIn");
        }

        //GET/Profile/Change password
        public ActionResult Change_password()
        {
            if(Session["login"] != null)
            {
                return View();
            }
               return RedirectToAction("Login","SignIn");
        }

        public ActionResult Change_Now()
        {
            if(Session["login"] != null)
            {
                string Value = Request["Password"];
                string Name = (string)Session["Name"];
                // An empty new password or a wrong old one is rejected; Name is the upper-cased
                // name saved at login, which matches how names are stored.
                if(string.IsNullOrEmpty(Value) || !user_obj.Check_Validity(Name, Request["Old_Password"]))
                {
                    return Json("Your PassWord is Invalid", JsonRequestBehavior.AllowGet);
                }
                user_obj.change_password(Name, Value);
                return RedirectToAction("Index");
            }
            return RedirectToAction("Login", "SignIn");
        }
    }

}
