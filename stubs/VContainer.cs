// Plain stand-in for VContainer, not the library: registrations, constructor and [Inject] method
// injection, entry points started after the build, and a LifetimeScope that builds in Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace VContainer
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute { }

    /// <summary>
    /// Only Singleton exists here, whereas VContainer also defines Transient and Scoped lifetimes.
    /// </summary>
    public enum Lifetime { Singleton }

    public interface IObjectResolver
    {
        T Resolve<T>();
        void Inject(object instance);
    }

    public interface IContainerBuilder
    {
        RegistrationBuilder Register<T>(Lifetime lifetime);
        RegistrationBuilder RegisterComponent<T>(T instance);
        RegistrationBuilder RegisterEntryPoint<T>();
        void RegisterBuildCallback(Action<IObjectResolver> callback);
    }

    public class RegistrationBuilder
    {
        internal readonly List<Type> Types = new();
        internal Type Implementation;
        internal object Instance;
        public RegistrationBuilder As<T>() { Types.Add(typeof(T)); return this; }
    }

    public class ContainerBuilder : IContainerBuilder, IObjectResolver
    {
        readonly List<RegistrationBuilder> _registrations = new();
        readonly List<Action<IObjectResolver>> _callbacks = new();
        readonly List<Type> _entryPoints = new();

        public RegistrationBuilder Register<T>(Lifetime lifetime)
        {
            var r = new RegistrationBuilder { Implementation = typeof(T) };
            r.Types.Add(typeof(T));
            _registrations.Add(r);
            return r;
        }

        public RegistrationBuilder RegisterComponent<T>(T instance)
        {
            RegistrationBuilder r = Register<T>(Lifetime.Singleton);
            r.Instance = instance;
            return r;
        }

        public RegistrationBuilder RegisterEntryPoint<T>()
        {
            _entryPoints.Add(typeof(T));
            return Register<T>(Lifetime.Singleton);
        }

        public void RegisterBuildCallback(Action<IObjectResolver> callback) => _callbacks.Add(callback);

        public IObjectResolver Build()
        {
            foreach (RegistrationBuilder r in _registrations.Where(r => r.Instance != null)) Inject(r.Instance);
            _callbacks.ForEach(c => c(this));
            return this;
        }

        internal IEnumerable<object> EntryPoints() => _entryPoints.Select(Resolve).ToList();

        public T Resolve<T>() => (T)Resolve(typeof(T));

        object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            // There is no circular-dependency check here. Constructor parameters that depend on
            // each other recurse until the stack overflows, whereas VContainer throws an exception
            // when it detects a cycle.
            RegistrationBuilder r = _registrations.FirstOrDefault(r => r.Types.Contains(type))
                ?? throw new InvalidOperationException($"VContainer: no registration for {type.Name}");
            if (r.Instance == null)
            {
                // The stub always takes the constructor with the most parameters and ignores an
                // [Inject] mark on constructors, whereas VContainer prefers an [Inject]-marked
                // constructor.
                ConstructorInfo ctor = r.Implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                r.Instance = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
                Inject(r.Instance);
            }
            return r.Instance;
        }

        public void Inject(object instance)
        {
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.IsDefined(typeof(InjectAttribute)))
                        m.Invoke(instance, m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

namespace VContainer.Unity
{
    public interface IStartable
    {
        void Start();
    }

    public class LifetimeScope : MonoBehaviour
    {
        ContainerBuilder _builder;
        public IObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            _builder = new ContainerBuilder();
            Configure(_builder);
            Container = _builder.Build();
        }

        private void Start()
        {
            foreach (IStartable startable in _builder.EntryPoints().OfType<IStartable>()) startable.Start();
        }

        protected virtual void Configure(IContainerBuilder builder) { }

        public static LifetimeScope Find<T>() where T : LifetimeScope => FindFirstObjectByType<T>();
    }

    public static class ObjectResolverUnityExtensions
    {
        public static T Instantiate<T>(this IObjectResolver resolver, T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            T instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (MonoBehaviour b in instance.GetComponentsInChildren<MonoBehaviour>()) resolver.Inject(b);
            return instance;
        }
    }
}
