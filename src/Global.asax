<%@ Application Inherits="FinalTermProject.MvcApplication" Language="C#" %>
