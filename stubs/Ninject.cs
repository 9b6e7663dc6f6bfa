// Stand-in for Ninject and Ninject.Web.Common (not served by any package registry here): a kernel of
// bindings that builds the types asked of it through their constructors, and the Bootstrapper that
// makes its kernel the resolver of MVC's controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Ninject
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }

    public interface IKernel : IDisposable
    {
        Binding<T> Bind<T>();
        void Add(Type service, Func<IContext, object> provider);
        IEnumerable<object> GetAll(Type service);
        object TryGet(Type service);
    }

    public class Binding<T>
    {
        private readonly IKernel kernel;
        public Binding(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            kernel.Add(typeof(T), ctx => ctx.Kernel.TryGet(typeof(TImplementation)));
        }

        public void ToMethod(Func<IContext, T> method)
        {
            kernel.Add(typeof(T), ctx => method(ctx));
        }
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly Dictionary<Type, List<Func<IContext, object>>> bindings = new Dictionary<Type, List<Func<IContext, object>>>();

        public IKernel Kernel { get { return this; } }

        public Binding<T> Bind<T>()
        {
            return new Binding<T>(this);
        }

        public void Add(Type service, Func<IContext, object> provider)
        {
            if (!bindings.ContainsKey(service))
                bindings[service] = new List<Func<IContext, object>>();
            bindings[service].Add(provider);
        }

        public IEnumerable<object> GetAll(Type service)
        {
            List<Func<IContext, object>> providers;
            if (!bindings.TryGetValue(service, out providers))
                return Enumerable.Empty<object>();
            return providers.Select(provider => provider(this)).ToList();
        }

        // Bound types come from their bindings; other concrete types are built through their widest constructor.
        public object TryGet(Type service)
        {
            if (bindings.ContainsKey(service))
                return GetAll(service).First();
            if (service.IsAbstract || service.IsInterface || service.ContainsGenericParameters)
                return null;
            var constructor = service.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                return null;
            return constructor.Invoke(constructor.GetParameters().Select(p => TryGet(p.ParameterType)).ToArray());
        }

        public void Dispose()
        {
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

    // Initializes the IHttpModules bound in the kernel for each application instance.
    public class NinjectHttpModule : IHttpModule
    {
        private List<IHttpModule> modules = new List<IHttpModule>();

        public void Init(HttpApplication context)
        {
            modules = new Bootstrapper().Kernel.GetAll(typeof(IHttpModule)).Cast<IHttpModule>().ToList();
            modules.ForEach(module => module.Init(context));
        }

        public void Dispose()
        {
            modules.ForEach(module => module.Dispose());
        }
    }

    // No binding here is scoped to a request or an application, so these two have nothing to release.
    public class OnePerRequestHttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
        }

        public void Dispose()
        {
        }
    }

    public class HttpApplicationInitializationHttpModule : OnePerRequestHttpModule
    {
    }
}
