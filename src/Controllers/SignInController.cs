/*
 * Handles login: Check_Login verifies the posted name and password through IUser. On success it
 * fills the session keys the other controllers read (login, Name, Password, Id) and sends the user
 * to the video list.
 */
using FinalTermProject.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace FinalTermProject.Controllers
{
    public class SignInController : Controller
    {
        private IUser user_obj;
        public SignInController(IUser obj)
        {
            user_obj = obj;
        }
        //GET/SignIn/Login
        public ActionResult Login()
        {
            return View();
        }

        public ActionResult Check_Login()
        {
            string Name = Request["Name"];
            // Names are stored upper-cased at sign-up, so upper-casing here makes the name part of
            // login case-insensitive.
            Name = Name.ToUpper();
            string Password = Request["Password"];
            bool check = user_obj.Check_Validity(Name, Password);
            if(check)
            {
                Session["login"] = "Ok";
                Session["Name"] = Name;
                Session["Password"] = Password;
                int Id = user_obj.getId(Name);
                Session["Id"] = Id;
                return RedirectToAction("Index2","Video");
            }

            Session["login"] = null;
            return Json("Your PassWord or UserName is Is Invalid", JsonRequestBehavior.AllowGet);
        }
    }
}
