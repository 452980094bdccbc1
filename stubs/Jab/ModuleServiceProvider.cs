// Stand-in for the service provider that Jab's source generator writes for a provider that
// [Import]s a module: Jab is not served here, so this reads the module's [Singleton] registrations
// at run time instead of at build time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jab
{
    /// <summary>
    /// Gives the singletons that a module registers, built from the host's own services
    /// </summary>
    public class ModuleServiceProvider
    {
        private readonly Dictionary<Type, Type> _registrations = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly object[] _hostServices;

        /// <summary>
        /// Reads the module's registrations; the host's services serve as their dependencies
        /// </summary>
        public ModuleServiceProvider(Type moduleType, params object[] hostServices)
        {
            _hostServices = hostServices;
            foreach (CustomAttributeData attribute in moduleType.GetCustomAttributesData())
            {
                if (attribute.AttributeType.Name == "SingletonAttribute" && attribute.ConstructorArguments.Count == 2)
                {
                    _registrations[(Type)attribute.ConstructorArguments[0].Value] =
                        (Type)attribute.ConstructorArguments[1].Value;
                }
            }
        }

        /// <summary>
        /// Gives the service, building a registered one on the first call only
        /// </summary>
        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        private object GetService(Type serviceType)
        {
            if (_singletons.TryGetValue(serviceType, out object service))
            {
                return service;
            }

            service = _hostServices.FirstOrDefault(serviceType.IsInstanceOfType);
            if (service != null)
            {
                return service;
            }

            if (!_registrations.TryGetValue(serviceType, out Type implementationType))
            {
                throw new InvalidOperationException($"Service with type {serviceType} not registered");
            }

            ConstructorInfo constructor = implementationType.GetConstructors().Single();
            object[] arguments = constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
            return _singletons[serviceType] = constructor.Invoke(arguments);
        }
    }
}
