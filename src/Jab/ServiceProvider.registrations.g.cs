namespace Jab
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class ServiceProviderAttribute : global::System.Attribute
    {
        public global::System.Type[] RootServices { get; set; }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class ServiceProviderModuleAttribute : global::System.Attribute
    {
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class ImportAttribute : global::System.Attribute
    {
        public global::System.Type ModuleType { get; }

        public ImportAttribute(global::System.Type moduleType)
        {
            ModuleType = moduleType;
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class SingletonAttribute : global::System.Attribute
    {
        public global::System.Type ServiceType { get; }
        public string Name { get; set; }

        public global::System.Type ImplementationType { get; }
        public string Instance { get; set; }
        public string Factory { get; set; }

        public SingletonAttribute(global::System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public SingletonAttribute(global::System.Type serviceType, global::System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class TransientAttribute : global::System.Attribute
    {
        public global::System.Type ServiceType { get; }
        public string Name { get; set; }

        public global::System.Type ImplementationType { get; }
        public string Factory { get; set; }

        public TransientAttribute(global::System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public TransientAttribute(global::System.Type serviceType, global::System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class ScopedAttribute : global::System.Attribute
    {
        public global::System.Type ServiceType { get; }
        public string Name { get; set; }

        public global::System.Type ImplementationType { get; }
        public string Factory { get; set; }

        public ScopedAttribute(global::System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public ScopedAttribute(global::System.Type serviceType, global::System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal partial class FromNamedServicesAttribute : global::System.Attribute
    {
        public string Name { get; set; }

        public FromNamedServicesAttribute(string name)
        {
            Name = name;
        }
    }
}

namespace Jab
{
    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal interface IServiceProvider<T>
    {
        T GetService();
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal interface INamedServiceProvider<T>
    {
        T GetService(string name);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal static partial class JabHelpers
    {
        public static global::System.InvalidOperationException CreateServiceNotFoundException<T>(string name = null)
            => CreateServiceNotFoundException(typeof(T), name);

        public static global::System.InvalidOperationException CreateServiceNotFoundException(global::System.Type type, string name = null)
            => new global::System.InvalidOperationException(name is object
                    ? $"Service with type {type} and name {name} not registered"
                    : $"Service with type {type} not registered");
    }

    [global::Jab.ServiceProviderModule]
    [global::Jab.Singleton(typeof(global::Google.Play.Games.Service.Encryption.IEncryptionModule), typeof(global::Google.Play.Games.Service.Encryption.EncryptionModule))]
    public partial class IEncryptionModuleServiceProvider
    {
    }
}
