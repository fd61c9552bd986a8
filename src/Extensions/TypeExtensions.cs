/*
 * Decides whether a type is a plain value-like type: primitives, enums, string and a fixed list of
 * common structs, nullable forms of any of these, and any other type whose TypeCode is not Object.
 */
using System;
using System.Linq;

namespace Platform.Extensions;

public static class TypeExtensions
{
	public static bool IsSimpleType(this Type type)
	{
		if (type.IsPrimitive)
			return true;

		if (type.IsEnum)
			return true;

		if (new [] { typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid) }.Contains(type))
			return true;

		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && IsSimpleType(type.GetGenericArguments()[0]))
			return true;

		if (Type.GetTypeCode(type) != TypeCode.Object)
			return true;

		return false;
	}
}
