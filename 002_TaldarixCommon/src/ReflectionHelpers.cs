/*
 * Reflection utilities that find properties and methods by case-insensitive name, read property
 * values, extract the member from a property-access lambda and invoke methods with loosely typed
 * arguments. ExecuteMethod passes each argument through ConvertArgs and ConvertArg: ICoordinate
 * parameters are built with Coordinate, all others with Convert.ChangeType, and missing trailing
 * optional arguments take their declared defaults.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Taldarix.Common
{
    public static class ReflectionHelpers    
    {
        public static void SetPropertiesToDefault<T>(T obj)
        {
            // Uses the static type T, so properties declared only on a runtime subclass are left
            // untouched.
            Type objectType = typeof(T);
            foreach (PropertyInfo propertyInfo in objectType.GetProperties())
            {
                if (propertyInfo.CanWrite)
                {
                    propertyInfo.SetValue(obj, null);
                }
            }
        }

        public static MemberInfo GetMemberInfoFromUnaryExpression(Expression<Func<object>> lambdaExpression)
        {
            try
            {
                // A value-type member is boxed by Func<object>, which wraps it in a Convert
                // UnaryExpression; a reference-type member arrives as a plain MemberExpression.
                if (lambdaExpression.Body is UnaryExpression)
                {
                    UnaryExpression ue = (UnaryExpression)lambdaExpression.Body;
                    MemberExpression me = (MemberExpression)ue.Operand;
                    return me.Member;
                }
                else
                {
                    return ((MemberExpression)lambdaExpression.Body).Member;
                }
            }
            catch (Exception ex)
            {
                // Any other body shape fails its cast and is rethrown as
                // SonoLabInvalidStateException, with the original exception kept as the inner one.
                throw new SonoLabInvalidStateException($"Lambda expression is not a unary expression [{lambdaExpression.ToString()}] ({lambdaExpression.Body.GetType()})", ex);
            }
        }

        public static PropertyInfo GetPropertyInfo(Object obj, string propertyName)
        {
            Type type = obj.GetType();
            return GetPropertyInfo(type, propertyName);
        }

        public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            // Returns the first public property whose name matches ignoring case, or null if none
            // matches.
            foreach (PropertyInfo info in type.GetProperties())
            {
                if (info.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                    return info;
            }
            return null;
        }

        public static object GetPropertyValue(Object obj, System.Reflection.PropertyInfo propertyInfo)
        {
            return propertyInfo.GetValue(obj, null);
        }

        public static IEnumerable<MethodInfo> GetMethodInfos(Object obj, string methodName)
        {
            Type type = obj.GetType();
            return GetMethodInfos(type, methodName);
        }

        public static IEnumerable<MethodInfo> GetMethodInfos(Type type, string methodName)
        {
            // Lazily yields every public method whose name matches ignoring case, overloads
            // included.
            return type.GetMethods()
                .Where(methodInfo => methodInfo.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase));
        }

        public static object ExecuteMethod(Object obj, object[] args, MethodInfo methodInfo)
        {
            var convertedArgs = ConvertArgs(args, methodInfo);
            return methodInfo.Invoke(obj, convertedArgs);
        }

        private static object[] ConvertArgs(object[] args, MethodInfo methodInfo)
        {
            var convertedArgs = new List<object>();
            var parameterInfos = methodInfo.GetParameters();
            // Walks the method's parameters rather than args, so surplus arguments are ignored.
            for (int i = 0; i < parameterInfos.Length; i++)
            {
                object convertedArg = null;
                // For a method (int a, int b = 5) called with args {"3"}, a becomes 3 through
                // ChangeType and b takes 5; if b had no default this would throw.
                if(i < args.Length)
                {
                    convertedArg = ConvertArg(args[i], parameterInfos[i]);
                }
                else
                {
                    if (parameterInfos[i].IsOptional)
                    {
                        convertedArg = parameterInfos[i].DefaultValue;
                    }
                    else
                        throw new Exception("Insufficient arguments provided to " + methodInfo.Name);
                }
                convertedArgs.Add(convertedArg);
            }
            return convertedArgs.ToArray();
        }

        private static object ConvertArg(object arg, ParameterInfo parameterInfo)
        {
            object result = null;
            // The argument order asks whether ICoordinate equals or derives from the parameter
            // type, so a parameter declared as ICoordinate gets a Coordinate built from the raw
            // argument.
            if (IsSameOrSubclass(parameterInfo.ParameterType, typeof(ICoordinate)))
            {
                result = new Coordinate(arg);            
            }
            else
            {
                // ChangeType throws for null when the target is a value type, and for an argument
                // that is neither IConvertible nor already of the target type.
                result = Convert.ChangeType(arg, parameterInfo.ParameterType);
            }
            return result;
        }

        public static bool IsSameOrSubclass(Type potentialBase, Type potentialDescendant)
        {
            // IsSubclassOf follows class inheritance only and ignores implemented interfaces.
            return potentialDescendant.IsSubclassOf(potentialBase) || potentialDescendant == potentialBase;
        }
    }
}
