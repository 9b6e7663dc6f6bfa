// Stand-in for WebActivatorEx (not served by any registry here): the host calls Run before the
// application starts; Run calls this assembly's start methods now and its shutdown methods when
// the application's domain unloads.
using System;
using System.Reflection;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class PreApplicationStartMethodAttribute : Attribute
    {
        public readonly MethodInfo Method;

        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Method = type.GetMethod(methodName);
        }
    }

    public class ApplicationShutdownMethodAttribute : PreApplicationStartMethodAttribute
    {
        public ApplicationShutdownMethodAttribute(Type type, string methodName) : base(type, methodName)
        {
        }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            // Only this assembly is scanned; WebActivatorEx reads the attributes of every assembly
            // in bin.
            foreach (var attribute in typeof(ActivationManager).Assembly.GetCustomAttributes<PreApplicationStartMethodAttribute>())
            {
                if (attribute is ApplicationShutdownMethodAttribute)
                    AppDomain.CurrentDomain.DomainUnload += (sender, e) => attribute.Method.Invoke(null, null);
                else
                    attribute.Method.Invoke(null, null);
            }
        }
    }
}
