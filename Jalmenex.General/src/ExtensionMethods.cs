using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Jalmenex.General
{
    /// <summary>
    /// Helpers for exceptions, for names of members taken from expressions and for sequences.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The innermost exception of the chain; for an AggregateException the chain goes through
        /// its first inner exception.
        /// </summary>
        public static Exception GetBaseInnerException(this Exception exception)
        {
            var current = exception ?? throw new ArgumentNullException(nameof(exception));
            while (current.InnerException != null)
            {
                current = current.InnerException;
            }

            return current;
        }

        /// <summary>
        /// The exceptions below this one, each followed by those below it: the inner exception,
        /// or for an AggregateException all its inner exceptions.
        /// </summary>
        public static IEnumerable<Exception> GetInnerExceptions(this Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            var inner = exception is AggregateException aggregate
                ? aggregate.InnerExceptions
                : exception.InnerException == null
                    ? Enumerable.Empty<Exception>()
                    : new[] { exception.InnerException };

            return inner.SelectMany(item => new[] { item }.Concat(item.GetInnerExceptions())).ToList();
        }

        /// <summary>
        /// Name of the property or field that the expression reads, e.g. () => Name gives "Name".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            if (body is MemberExpression member)
                return member.Member.Name;

            throw new ArgumentException("The expression does not read a member.", nameof(propertyExpression));
        }

        /// <summary>
        /// The smallest index below count that the sequence does not hold; false when every one
        /// is taken.
        /// </summary>
        public static bool GetFreeIndex(this IEnumerable<uint> usedIndexes, out uint index, uint count)
        {
            if (usedIndexes == null)
                throw new ArgumentNullException(nameof(usedIndexes));

            var used = new HashSet<uint>(usedIndexes);
            for (index = 0; index < count; index++)
            {
                if (!used.Contains(index))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The bytes followed by zero bytes up to the given length; a longer sequence is given
        /// whole.
        /// </summary>
        public static IEnumerable<byte> ComplementBytes(this IEnumerable<byte> bytes, int length)
        {
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            var result = bytes.ToList();
            while (result.Count < length)
                result.Add(0);

            return result;
        }

        /// <summary>
        /// Runs the action on every item, in order, as soon as it is called.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
