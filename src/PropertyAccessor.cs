/*
 * Wraps one reflected property in delegates compiled once from expression trees, so a value can be
 * read or written on an object typed only as object. The instance is cast to the property's
 * declaring type, and a read result is boxed to object. When the property has no getter or setter,
 * that delegate stays null: GetValue then returns null and SetValue does nothing.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Syncfusion.Maui.Maps
{
    /// <summary>
    /// Reads and writes one property through compiled delegates.
    /// </summary>
    internal class PropertyAccessor : IPropertyAccessor
    {
        private readonly Action<object, object?>? setMethod;

        internal PropertyAccessor(PropertyInfo propertyInfo)
        {
            var instance = Expression.Parameter(typeof(object), "instance");
            var typedInstance = Expression.Convert(instance, propertyInfo.DeclaringType!);
            if (propertyInfo.CanRead)
            {
                var body = Expression.Convert(Expression.Property(typedInstance, propertyInfo), typeof(object));
                this.GetMethod = Expression.Lambda<Func<object, object>>(body, instance).Compile();
            }

            if (propertyInfo.CanWrite)
            {
                var value = Expression.Parameter(typeof(object), "value");
                // The incoming value is cast to the property type, so a value of another type
                // makes the setter throw when it runs.
                var assign = Expression.Assign(Expression.Property(typedInstance, propertyInfo), Expression.Convert(value, propertyInfo.PropertyType));
                this.setMethod = Expression.Lambda<Action<object, object?>>(assign, instance, value).Compile();
            }
        }

        public Func<object, object> GetMethod { get; }

        public object? GetValue(object instance)
        {
            return this.GetMethod?.Invoke(instance);
        }

        public void SetValue(object instance, object? value)
        {
            this.setMethod?.Invoke(instance, value);
        }
    }
}
