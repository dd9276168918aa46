/*
 * Lets the `dynamic` keyword read and write members on derived types. `GetMetaObject` gives the
 * runtime binder a nested meta-object. For an `EntityObject` whose `ContentMap` resolves the
 * member name to an index, that meta-object binds get/set to
 * `EntityObject.GetMember(int)`/`SetMember(int, object)` with the index fixed as a constant. Any
 * other name goes to the reflection-based `GetMember(string)`/`SetMember(string, object)`. A
 * separate constructor fills public properties from key/value pairs and reports every reflection
 * failure as an `ArgumentException`.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace DaldaVia.Data
{
    [DataContract]
    public abstract class DynamicObject : IDynamicMetaObjectProvider
    {
        protected DynamicObject()
        {
        }

        /// <summary>
        /// Each key's `ToString()` must name a public property of the runtime type, and pairs are
        /// applied in enumeration order. A duplicate key therefore leaves the last value in place,
        /// and the first bad pair stops the loop with earlier properties already set.
        /// </summary>
        protected DynamicObject(IEnumerable<KeyValuePair<object, object>> properties)
            : this()
        {
            foreach (var kp in properties)
            {
                PropertyInfo pi;
                try
                {
                    // `GetProperty(string)` throws `AmbiguousMatchException` when more than one
                    // public property has this name, for example one hidden with `new` in a
                    // derived class.
                    pi = this.GetType().GetProperty(kp.Key.ToString());
                }
                catch (AmbiguousMatchException e)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "Could not retrieve CLR property '{0}' in type {1}", kp.Key as string,
                        this.GetType().Name), e);
                }
                if (pi == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "Specified property '{0}' does not exist in type {1}", kp.Key as string,
                        this.GetType().Name), "properties");
                }
                try
                {
                    var oVal = kp.Value;
                    // The only conversion attempted is to `Byte`: an `int` 200 becomes
                    // `(byte)200`, while 300 makes `Convert.ToByte` throw `OverflowException`,
                    // which none of the catches below handle. Other mismatched types reach
                    // `SetValue` unchanged, and a null value goes straight through.
                    if (kp.Value != null && !pi.PropertyType.IsAssignableFrom(kp.Value.GetType()))
                    {
                        if (pi.PropertyType == typeof(Byte))
                        {
                            oVal = Convert.ToByte(oVal, CultureInfo.InvariantCulture);
                        }
                    }
                    pi.SetValue(this, oVal, null);
                }
                catch (ArgumentException e)
                {
                    // `SetValue` raises `ArgumentException` when the property has no public setter
                    // or the value cannot be converted to the property type.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "Could not set CLR property '{0}' in type {1}; it is an indexed property or set accessor is not found.",
                        kp.Key as string, this.GetType().Name), e);
                }
                catch (TargetParameterCountException e)
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture,
                            "Could not set CLR property '{0}' in type {1}; it is an indexed property.", kp.Key as string,
                            this.GetType().Name), e);
                }
                catch (MethodAccessException e)
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture,
                            "Could not set CLR property '{0}' in type {1}; the property is private or protected.",
                            kp.Key as string, this.GetType().Name), e);
                }
                catch (TargetInvocationException e)
                {
                    // `TargetInvocationException` wraps an exception thrown inside the property's
                    // own setter.
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture,
                            "Could not set CLR property '{0}' in type {1}; maybe the value you specified is the wrong type.",
                            kp.Key as string, this.GetType().Name), e);
                }
            }
        }

        /// <summary>
        /// Reflection path used by the fallback binding below. The name "__hash__" is checked first
        /// and returns `GetHashCode()`, so a property with that name is never read here. An unknown
        /// name raises `MissingMemberException` instead of returning null.
        /// </summary>
        public virtual object GetMember(string name)
        {
            if (name == "__hash__")
                return this.GetHashCode();

            PropertyInfo pi = this.GetType().GetProperty(name);
            if (pi != null)
            {
                return pi.GetValue(this, null);
            }

            throw new MissingMemberException(string.Format(CultureInfo.InvariantCulture,
                        "Missing member {0} in DynamicObject", name));
        }

        /// <summary>
        /// Unlike `GetMember` there is no "__hash__" case, so that name is only settable if a real
        /// property has it. A property without a public setter makes `SetValue` throw
        /// `ArgumentException`.
        /// </summary>
        public virtual void SetMember(string name, object value)
        {
            PropertyInfo pi = this.GetType().GetProperty(name);
            if (pi != null)
            {
                pi.SetValue(this, value, null);
                return;
            }
            throw new MissingMemberException(string.Format(CultureInfo.InvariantCulture,
                        "Missing member {0} in DynamicObject", name));
        }
        /// <summary>
        /// The binder calls this with the expression standing for this instance at the call site.
        /// The returned meta-object produces the rules for that site.
        /// </summary>
        public virtual System.Dynamic.DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new DynamicMetaObject(this, parameter);
        }
        protected class DynamicMetaObject : System.Dynamic.DynamicMetaObject
        {
            /// <summary>
            /// The instance is passed as `Value` so the bind methods can inspect its runtime type
            /// and `ContentMap` while building a rule.
            /// </summary>
            public DynamicMetaObject(DynamicObject v, Expression e) : base(e, BindingRestrictions.Empty, v) { }
            public override System.Dynamic.DynamicMetaObject BindGetMember(GetMemberBinder info)
            {
                if (Value is EntityObject)
                {
                    // A negative result from `TryGetIndex` means the name is not mapped, and
                    // binding falls through to the reflection path.
                    if (((EntityObject)Value).ContentMap.TryGetIndex(info.Name) >= 0)
                    {
                        // The rule is cached and reused for any object that passes this type test,
                        // so it relies on every such object mapping the name to the same index
                        // baked in below.
                        var condition = Expression.TypeIs(Expression, Value.GetType());
                        return new System.Dynamic.DynamicMetaObject(
                            Expression.Call(
                                Expression.Convert(Expression, typeof(EntityObject)),
                                typeof(EntityObject).GetMethod("GetMember", new[] { typeof(int) }),
                                Expression.Constant(((EntityObject)Value).ContentMap.TryGetIndex(info.Name))),
                            BindingRestrictions.GetExpressionRestriction(condition));
                    }
                }
                // The name is a constant in the call, and the restriction only checks for
                // `DynamicObject`, so one cached rule serves every instance at this site.
                var dynamicObjectCondition = Expression.TypeIs(Expression, typeof(DynamicObject));
                return new System.Dynamic.DynamicMetaObject(
                    Expression.Call(
                        Expression.Convert(Expression, typeof(DynamicObject)),
                        typeof(DynamicObject).GetMethod("GetMember", new[] { typeof(string) }),
                        Expression.Constant(info.Name)),
                    BindingRestrictions.GetExpressionRestriction(dynamicObjectCondition));
            }
            public override System.Dynamic.DynamicMetaObject BindSetMember(SetMemberBinder info, System.Dynamic.DynamicMetaObject value)
            {
                if (Value is EntityObject)
                {
                    if (((EntityObject)Value).ContentMap.TryGetIndex(info.Name) >= 0)
                    {
                        var condition = Expression.TypeIs(Expression, Value.GetType());
                        // The block ends with the assigned value converted to `object`, because a
                        // set-member rule must yield the value as the assignment's result.
                        return new System.Dynamic.DynamicMetaObject(
                            Expression.Block(
                                Expression.Call(
                                    Expression.Convert(Expression, typeof(EntityObject)),
                                    typeof(EntityObject).GetMethod("SetMember", new[] { typeof(int), typeof(object) }),
                                    Expression.Constant(((EntityObject)Value).ContentMap.TryGetIndex(info.Name)),
                                    Expression.Convert(value.Expression, typeof(object))),
                                    Expression.Convert(value.Expression, typeof(object))),
                            BindingRestrictions.GetExpressionRestriction(condition));
                    }
                }
                // Same fallback as in `BindGetMember`, with the value boxed to `object` to match
                // the `SetMember(string, object)` signature.
                var dynamicObjectCondition = Expression.TypeIs(Expression, typeof(DynamicObject));
                return new System.Dynamic.DynamicMetaObject(
                    Expression.Block(
                        Expression.Call(
                            Expression.Convert(Expression, typeof(DynamicObject)),
                            typeof(DynamicObject).GetMethod("SetMember", new[] { typeof(string), typeof(object) }),
                            Expression.Constant(info.Name), Expression.Convert(value.Expression, typeof(object))),
                        Expression.Convert(value.Expression, typeof(object))),
                    BindingRestrictions.GetExpressionRestriction(dynamicObjectCondition));
            }
        }
    }
}
