/*
 * Registration: GetNames answers an availability check and Save stores a new user. Both upper-case
 * the name so that comparisons match stored names.
 */
using FinalTermProject.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace FinalTermProject.Controllers
{
    public class SignUpController : Controller
    {
        private IUser user_obj;
        public SignUpController(IUser obj)
        {
            user_obj = obj;
        }
        //GET / SignUp/ SignUp
        public ActionResult SignUp()
        {
            return View();
        }

        public JsonResult GetNames()
        {
            bool same_name = user_obj.Check(Request["name"].ToUpper());
            // True means the name is already taken.
            return Json(same_name, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(User u)
        {
            u.Name = u.Name.ToUpper();
            // User_Task.Save replaces the plain password with a salted hash before inserting.
            user_obj.Save(u);
            return RedirectToAction("Login" , "SignIn");
        }
    }
}
