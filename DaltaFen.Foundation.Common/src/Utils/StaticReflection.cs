/*
 * Gets a member name from an expression: a conversion wrapper is removed first, a field or
 * property access gives its member's name, and any other expression is treated as a method call.
 */
using System.Linq.Expressions;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class StaticReflection
    {
        public static string GetMemberName(Expression expression)
        {
            var unary = expression as UnaryExpression;
            if (unary != null)
                expression = unary.Operand;

            var member = expression as MemberExpression;
            if (member != null)
                return member.Member.Name;

            // Any other kind of expression throws InvalidCastException here.
            return ((MethodCallExpression)expression).Method.Name;
        }
    }
}
