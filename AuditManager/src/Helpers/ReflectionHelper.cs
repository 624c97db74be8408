/*
 * Static reflection helpers. They list the types in a named assembly that belong to one namespace,
 * sorted by name, and they list the properties of a type, or of a type named by a string, either
 * as PropertyInfo objects or as names. The constructor does nothing, and every method is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace AuditManager.Helpers
{
    public class ReflectionHelper
    {
        #region Public Constructors

        public ReflectionHelper()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Assembly.Load sits outside the try, so a missing assembly throws to the caller. Only
        /// failures in GetTypes are logged, and then the empty list is returned. The namespace must
        /// match exactly, so sub-namespaces are not included.
        /// </summary>
        public static async Task<List<Type>> GetTypesByAsync(string assemblyName, string nameSpace)
        {
            List<Type> actionList = new List<Type>();

            var asambly = Assembly.Load(new AssemblyName(assemblyName));
            try
            {
                actionList = asambly.GetTypes().Where(w => w != null
                                                   && w.Namespace != null
                                                   && w.Namespace.Equals(nameSpace)).OrderBy(o => o.Name).ToList();
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log("GetTypesByAsync", ex.Message);
            }

            return actionList;
        }

        public static List<Type> GetTypesBy(string assemblyName, string nameSpace)
        {
            List<Type> actionList = new List<Type>();

            var asambly = Assembly.Load(new AssemblyName(assemblyName));
            try
            {
                actionList = asambly.GetTypes().Where(w => w != null
                                                   && w.Namespace != null
                                                   && w.Namespace.Equals(nameSpace)).OrderBy(o => o.Name).ToList();
            }
            catch (Exception ex)
            {
                // The log task is not awaited, so this synchronous method returns without waiting
                // for the log write.
                FunctionsHelper.Log("GetTypesByAsync", ex.Message);
            }

            return actionList;
        }

        public static List<string> GetPropertiesNames(Type type)
        {
            return GetProperties(type)?.Select(s => s.Name)?.ToList();
        }

        /// <summary>
        /// Type.GetType finds a plain name only in the calling assembly or mscorlib unless the name
        /// is assembly-qualified. An unresolved name gives null, and GetRuntimeProperties then
        /// throws ArgumentNullException.
        /// </summary>
        public static List<string> GetPropertiesNames(string type)
        {
            return GetPropertiesNames(Type.GetType(type));
        }

        /// <summary>
        /// GetRuntimeProperties returns public and non-public, instance and static properties,
        /// including inherited ones.
        /// </summary>
        public static List<PropertyInfo> GetProperties(Type type)
        {
            return type.GetRuntimeProperties().ToList();
        }

        public static List<PropertyInfo> GetProperties(string type)
        {
            return (GetProperties(Type.GetType(type)));
        }

        /// <summary>
        /// Returns null when no property has that exact, case-sensitive name.
        /// </summary>
        public static PropertyInfo GetProperty(Type type, string property)
        {
            return ((GetProperties(type)).FirstOrDefault(w => w.Name == property));
        }

        /// <summary>
        /// For example, GetPropertyName(() =&gt; item.Ordine) gives "Ordine". A body that is not a
        /// member access makes the cast produce null, so the call throws NullReferenceException.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ((propertyExpression.Body as MemberExpression).Member).Name;
        }

        #endregion Public Methods
    }
}
