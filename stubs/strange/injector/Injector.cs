// Stand-in for StrangeIoC's injector: creates objects and fills their [Inject] properties, then
// runs their [PostConstruct] methods in priority order (lowest first).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class Injector : IInjector
    {
        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, InjectionPoints> pointsByType = new Dictionary<Type, InjectionPoints>();

        private readonly InjectionBinder binder;

        internal Injector(InjectionBinder binder)
        {
            this.binder = binder;
        }

        public object Inject(object target)
        {
            return Inject(target, null);
        }

        /// <param name="extras">values injected by type ahead of the bindings (a command's payload, a mediator's view)</param>
        internal object Inject(object target, IDictionary<Type, object> extras)
        {
            InjectionPoints points = GetPoints(target.GetType());
            foreach (KeyValuePair<PropertyInfo, InjectAttribute> point in points.properties)
            {
                PropertyInfo property = point.Key;
                object name = point.Value.name;
                object value;
                if (name != null || extras == null || !extras.TryGetValue(property.PropertyType, out value))
                {
                    try
                    {
                        value = binder.GetInstance(property.PropertyType, name);
                    }
                    catch (InjectionException e)
                    {
                        throw new InjectionException(e.Message + ", injected into " + target.GetType().FullName + "." + property.Name);
                    }
                }
                property.SetValue(target, value, null);
            }
            foreach (MethodInfo method in points.postConstructs)
            {
                Call(method, target, null);
            }
            return target;
        }

        /// <param name="created">told of the new object before it is injected (a singleton's binding keeps it)</param>
        internal object Create(Type type, IDictionary<Type, object> extras, Action<object> created)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InjectionException("No concrete type bound for " + type.FullName);
            }
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(ConstructAttribute), false))
                ?? constructors.OrderBy(c => c.GetParameters().Length).First();
            ParameterInfo[] parameters = constructor.GetParameters();
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                arguments[i] = binder.GetInstance(parameters[i].ParameterType, null);
            }
            object instance;
            try
            {
                instance = constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (created != null)
            {
                created(instance);
            }
            return Inject(instance, extras);
        }

        /// <summary>Calls a method found by reflection; its own exceptions come out as they are.</summary>
        internal static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static InjectionPoints GetPoints(Type type)
        {
            lock (pointsByType)
            {
                InjectionPoints points;
                if (!pointsByType.TryGetValue(type, out points))
                {
                    points = new InjectionPoints(type);
                    pointsByType[type] = points;
                }
                return points;
            }
        }

        private class InjectionPoints
        {
            internal readonly List<KeyValuePair<PropertyInfo, InjectAttribute>> properties =
                new List<KeyValuePair<PropertyInfo, InjectAttribute>>();
            internal readonly List<MethodInfo> postConstructs;

            internal InjectionPoints(Type type)
            {
                List<KeyValuePair<MethodInfo, int>> methods = new List<KeyValuePair<MethodInfo, int>>();
                HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
                // Base classes first, so that at equal priority a base's method runs first.
                List<Type> hierarchy = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    hierarchy.Insert(0, t);
                }
                foreach (Type t in hierarchy)
                {
                    foreach (PropertyInfo property in t.GetProperties(Declared))
                    {
                        InjectAttribute inject = (InjectAttribute)property.GetCustomAttribute(typeof(InjectAttribute), false);
                        // Non-public properties with [Inject] are injected here too, as are
                        // properties whose setter is private; StrangeIoC's reflection throws for
                        // an [Inject] property that is not public.
                        if (inject != null && property.GetSetMethod(true) != null)
                        {
                            properties.Add(new KeyValuePair<PropertyInfo, InjectAttribute>(property, inject));
                        }
                    }
                    foreach (MethodInfo method in t.GetMethods(Declared))
                    {
                        PostConstructAttribute post = (PostConstructAttribute)method.GetCustomAttribute(typeof(PostConstructAttribute), false);
                        // An overridden method is called once, through its most derived override.
                        if (post != null && seen.Add(method.GetBaseDefinition()))
                        {
                            methods.Add(new KeyValuePair<MethodInfo, int>(method.GetBaseDefinition(), post.priority));
                        }
                    }
                }
                postConstructs = methods.OrderBy(m => m.Value).Select(m => m.Key).ToList();
            }
        }
    }
}
