/*
 * Answers whether an exception is, or an AggregateException directly wraps, an exception of type
 * T, and fetches that exception. Matching uses `is`, so subclasses of T also match. Only the
 * aggregate's immediate InnerExceptions are searched, not aggregates nested inside them.
 */
using System;
using System.Linq;

namespace Taldarix.Common
{
    public static class ExceptionHelpers
    {
        public static bool IsExceptionOrAggregateExceptionOfType<T>(this Exception ex)
        {
            if (ex is T)
            {
                return true;
            }

            if (ex is AggregateException aggregateEx && ContainsExceptionOfType<T>(aggregateEx))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is the exact negation of IsExceptionOrAggregateExceptionOfType, but it is not an
        /// extension method, and a null ex yields true.
        /// </summary>
        public static bool IsNotExceptionOrAggregateExceptionOfType<T>(Exception ex)
        {
            if (ex is T)
            {
                return false;
            }

            if (ex is AggregateException aggregateEx && ContainsExceptionOfType<T>(aggregateEx))
            {
                return false;
            }
            return true;
        }

        public static bool ContainsExceptionOfType<T>(AggregateException aggregateEx)
        {
            return aggregateEx.InnerExceptions.Any(ex => ex is T);
        }

        /// <summary>
        /// Prefers ex itself over its inner exceptions, so with T = AggregateException an aggregate
        /// returns itself. It returns null when nothing matches or ex is null.
        /// </summary>
        public static T GetExceptionOrAggregateExceptionOfType<T>(Exception ex) where T : Exception
        {
            if (ex is T exceptionOfType)
            {
                return exceptionOfType;
            }

            if (ex is AggregateException aggregateEx &&
                    GetExceptionOfType<T>(aggregateEx) is T exceptionOfTypeInAggregateEx)
            {
                return exceptionOfTypeInAggregateEx;
            }
            return null;
        }

        public static T GetExceptionOfType<T>(AggregateException aggregateEx) where T : Exception
        {
            return aggregateEx.InnerExceptions.FirstOrDefault(ex => ex is T) as T;
        }
    }
}
