// Part of the stand-in for Zenject: ModestTree's Assert and the list extensions (Join, IndexOf) that the project calls.
using System.Collections.Generic;
using Zenject;

namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition) => That(condition, null);

        public static void That(bool condition, string message, params object[] args)
        {
            if (!condition) throw Fail("Assert hit", message, args);
        }

        public static void IsNotNull(object value, string message = null, params object[] args)
        {
            if (value == null || value is UnityEngine.Object o && !o) throw Fail("Assert hit: expected a value, got null", message, args);
        }

        public static void IsNull(object value, string message = null, params object[] args)
        {
            if (!(value == null || value is UnityEngine.Object o && !o)) throw Fail($"Assert hit: expected null, got '{value}'", message, args);
        }

        public static void IsEqual(object left, object right, string message = null, params object[] args)
        {
            if (!Equals(left, right)) throw Fail($"Assert hit: expected '{right}', got '{left}'", message, args);
        }

        static ZenjectException Fail(string what, string message, object[] args) =>
            new ZenjectException(message == null ? what : what + ": " + (args.Length == 0 ? message : string.Format(message, args)));
    }

    public static class LinqExtensions
    {
        public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);

        public static int IndexOf<T>(this IList<T> list, T item) => list.IndexOf(item);
    }
}
