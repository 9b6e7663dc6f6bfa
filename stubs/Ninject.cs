// Stand-in for Ninject and Ninject.Web.Common (not served by any registry here): a kernel that builds
// what is asked of it from its bindings or through the widest constructor, and a Bootstrapper that
// makes that kernel the resolver of MVC's controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        Binding<T> Bind<T>();
        object TryGet(Type service);
        IEnumerable<object> GetAll(Type service);
    }

    public class Binding<T>
    {
        public List<Func<IKernel, object>> providers;

        public void To<TImplementation>() where TImplementation : T
        {
            providers.Add(kernel => kernel.TryGet(typeof(TImplementation)));
        }

        public void ToMethod(Func<IKernel, T> method)
        {
            providers.Add(kernel => method(kernel));
        }
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Func<IKernel, object>>> bindings = new Dictionary<Type, List<Func<IKernel, object>>>();

        public Binding<T> Bind<T>()
        {
            return new Binding<T> { providers = Providers(typeof(T)) };
        }

        public List<Func<IKernel, object>> Providers(Type service)
        {
            if (!bindings.ContainsKey(service))
                bindings[service] = new List<Func<IKernel, object>>();
            return bindings[service];
        }

        public object TryGet(Type service)
        {
            if (bindings.ContainsKey(service))
                return bindings[service][0](this);
            var constructor = service.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (service.IsAbstract || constructor == null)
                return null;
            // Parameters that cannot be resolved are passed as null here, whereas Ninject throws
            // an activation error.
            return constructor.Invoke(constructor.GetParameters().Select(p => TryGet(p.ParameterType)).ToArray());
        }

        public IEnumerable<object> GetAll(Type service)
        {
            return bindings.ContainsKey(service) ? bindings[service].Select(provider => provider(this)).ToList() : new List<object>();
        }

        public void Dispose()
        {
            // This only drops the bindings; Ninject's kernel also disposes the instances it
            // tracks.
            bindings.Clear();
        }
    }
}

namespace Ninject.Web.Common
{
    public class Bootstrapper
    {
        private static IKernel kernel;

        public IKernel Kernel { get { return kernel; } }

        public void Initialize(Func<IKernel> createKernelCallback)
        {
            kernel = createKernelCallback();
            DependencyResolver.SetResolver(kernel.TryGet, kernel.GetAll);
        }

        public void ShutDown()
        {
            kernel.Dispose();
        }
    }

    // Starts the IHttpModules bound in the kernel for each application instance.
    public class NinjectHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            foreach (IHttpModule module in new Bootstrapper().Kernel.GetAll(typeof(IHttpModule)))
                module.Init(context);
        }

        public void Dispose()
        {
        }
    }

    // No binding here is scoped to a request, so these have nothing to do.
    public class OnePerRequestHttpModule : HttpApplicationInitializationHttpModule
    {
    }

    public class HttpApplicationInitializationHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
        }

        public void Dispose()
        {
        }
    }
}
