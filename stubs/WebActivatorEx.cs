// Stand-in for WebActivatorEx (not served by any package registry here): the host calls Run before
// the application starts; Run calls the assembly's start methods and, when the application's domain
// unloads, its shutdown methods.
using System;
using System.Reflection;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public MethodInfo Method { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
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
            var assembly = typeof(ActivationManager).Assembly;
            foreach (var attribute in assembly.GetCustomAttributes<PreApplicationStartMethodAttribute>())
            {
                if (attribute is ApplicationShutdownMethodAttribute)
                {
                    AppDomain.CurrentDomain.DomainUnload += (sender, e) => attribute.Method.Invoke(null, null);
                }
                else
                {
                    attribute.Method.Invoke(null, null);
                }
            }
        }
    }
}
