/*
 * Reads a dotted property path, a value, and attributes or member names from lambdas whose body is
 * a member chain such as o => a.B.C. Each method unwraps the body with GetExpression, which
 * accepts a member access or a unary node wrapping one. It then walks inward through each member's
 * target until it reaches a node that is neither.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Lanvinex.Extensions
{
    public static class ExpressionExtensions
    {
        public static string PropertyName<TProperty>(Expression<Func<object, TProperty>> exp)
        {
            // The lambda o => x.Customer.Name gives "Customer.Name" when x is a parameter or a
            // local.
            return PropertyName(exp.Body.GetExpression());
        }

        public static object PropertyValue<TProperty>(Expression<Func<object, TProperty>> exp)
        {
            try
            {
                // The delegate receives GetExpression of the lambda itself, which is null, so the
                // body runs with a null parameter; any exception returns null.
                return exp.Compile()(exp.GetExpression());
            }
            catch
            {
                return null;
            }
        }

        public static List<object> GetCustomAttributeByProperty<TProperty>(Expression<Func<object, TProperty>> exp, Type attributeType)
        {
            var memberExpression = exp.Body.GetExpression();
            // The body must be a member access, possibly wrapped in a unary node; otherwise
            // memberExpression is null here.
            var instanceName = ResolveInstanceName(memberExpression);
            var colAttributes = new List<object>();

            return ResolveAttributes(memberExpression, attributeType, instanceName, colAttributes);
        }

        private static List<object> ResolveAttributes(MemberExpression memberExpression, Type attributeType, string instanceName, List<object> colAttributes)
        {
            // Members are visited outermost first. Each adds its first attribute of the requested
            // type, inherited ones included, or else its own name unless that name equals the
            // innermost one, so the list can mix attributes and strings.
            if (memberExpression.Member.GetCustomAttributes(attributeType, true).Length > 0)
            {
                colAttributes.Add(memberExpression.Member.GetCustomAttributes(attributeType, true).GetValue(0));
            }

            else if (memberExpression.GetExpression().Member.Name != instanceName)
            {
                colAttributes.Add(memberExpression.GetExpression().Member.Name);
            }

            if (memberExpression.Expression.GetExpression() == null)
            {
                return colAttributes;
            }
            else
            {
                return ResolveAttributes(memberExpression.Expression.GetExpression(), attributeType, instanceName, colAttributes);
            }
        }

        private static string ResolveInstanceName(MemberExpression memberExpression)
        {
            if (memberExpression.Expression.GetExpression() == null)
            {
                return memberExpression.GetExpression().Member.Name;
            }
            else
                return ResolveInstanceName(memberExpression.Expression.GetExpression());
        }

        #region Utility Methods

        private static MemberExpression GetExpression(this Expression exp)
        {
            // The operand is cast without a check, so a unary node over anything but a member
            // access throws InvalidCastException.
            if (exp is MemberExpression)
                return (MemberExpression)exp;

            if (exp is UnaryExpression)
                return (MemberExpression)((UnaryExpression)exp).Operand;

            return null;
        }

        private static string PropertyName(this MemberExpression member)
        {
            if (member == null)
                return null;

            // A field yields null, so the path holds only the properties outside it.
            if (member.Member.MemberType != System.Reflection.MemberTypes.Property)
                return null;

            var name = member.Member.Name;
            var parent = PropertyName(member.Expression.GetExpression());
            return parent == null ? name : parent + "." + name;
        }

        #endregion
    }
}
