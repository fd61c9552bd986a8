/*
 * Enum helpers that parse by name, test, set and clear flag bits, and list declared values. The
 * flag methods unbox both operands to int, which succeeds only for enums whose underlying type is
 * int. Has and Is turn any failure into false, while Add and Remove wrap it in an
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platform.Extensions
{
    public static class EnumExtensions
    {
        public static T Parse<T>(this string source, T @default)
            where T : struct
        {
            // Check if type is enumerator
            var type = typeof(T);
            if (!type.IsEnum)
            {
                // A non-enum T is rejected before any reflection runs.
                throw new ArgumentException("Expected an Enum");
            }
            var values = type.GetFields();
            var field = values.FirstOrDefault(f => f.Name.IsEqualTo(source));
            // Check if sources matches field name
            if (field == null)
            {
                return @default;
            }
            // Done
            return (T) field.GetValue(null);
        }

        public static bool Has<T>(
            this Enum type,
            T value)
        {
            try
            {
                // The value's bits must all be set in type: with 6 and 2, 6 & 2 = 2, so this is
                // true. A value of 0 is always contained.
                return (((int) (object) type & (int) (object) value) == (int) (object) value);
            }
            catch
            {
                return false;
            }
        }

        public static bool Is<T>(
            this Enum type,
            T value)
        {
            try
            {
                // This is an exact match of the whole int value, unlike Has, which tests a subset
                // of bits.
                return ((int) (object) type == (int) (object) value);
            }
            catch
            {
                return false;
            }
        }

        public static T Add<T>(
            this Enum type,
            T value)
        {
            try
            {
                // The ORed int is boxed and then unboxed as T: for example, 4 | 1 = 5.
                return (T) (object) ((int) (object) type | (int) (object) value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    $"Could not append value from enumerated type '{typeof(T).Name}'.",
                    ex);
            }
        }

        public static T Remove<T>(
            this Enum type,
            T value)
        {
            try
            {
                // Clears the value's bits by ANDing with its complement: for example, 5 & ~1 = 4.
                return (T) (object) ((int) (object) type & ~(int) (object) value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    $"Could not remove value from enumerated type '{typeof(T).Name}'.",
                    ex);
            }
        }


        public static IEnumerable<T> GetValues<T>()
        {
            // IsLiteral keeps only the declared constants and drops the instance field that holds
            // an enum's underlying value.
            return from x
                    in typeof(T).GetFields()
                where x.IsLiteral
                select (T) x.GetValue(null);
        }
    }
}
