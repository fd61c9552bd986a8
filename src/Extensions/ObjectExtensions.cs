/*
 * Reads, writes and invokes members by name through reflection, where a dotted path such as
 * "A.B.C" walks from one member's value to the next. A Type passed as the target switches lookups
 * to that type's static members; otherwise lookups use the instance members of the object's
 * runtime type, public or not. SetPropertyValue and InvokeMethod resolve every path segment but
 * the last through GetPropertyValue, then act on the final segment alone.
 */
using System.Reflection;
using System.Linq;

namespace Platform.Extensions;

using System;

public static class ObjectExtensions
{
	public static object GetPropertyValue(this object item, string name, params object[] indexes)
	{
		// Each pass peels one segment off the front of the path: with "A.B" it reads A, then B,
		// then meets an empty segment and returns the value reached, so an empty name returns the
		// target itself.
		while (true)
		{
			var property = name;
			var c = name.IndexOf('.');
			if (c is -1)
				name = "";
			else
			{
				property = name.Substring(0, c);
				name = name.Substring(c + 1);
			}

			if (string.IsNullOrEmpty(property)) return item;

			if (item == null)
				throw new NullReferenceException();

			var type = item is Type ? (Type)item : item.GetType();
			var flags = item is Type ? BindingFlags.Static : BindingFlags.Instance;
			// Properties declared on implemented interfaces are searched after the type's own
			// ones; indexers never match because only parameterless properties are accepted, and
			// the first exact name match wins.
			var prop = (type.GetProperties(flags | BindingFlags.Public | BindingFlags.NonPublic)
					.Concat(type.GetInterfaces().SelectMany(i => i.GetProperties())))
				.FirstOrDefault(p => p.Name == property && p.GetIndexParameters().Length == 0);

			if (prop == null)
				throw new MissingMemberException(string.Format("The property {1} was not found on type {0}", type.Name, property));

			item = prop.GetValue(item, indexes);
		}
	}

	public static object GetFieldValue(this object item, string name, params object[] indexes)
	{
		while (true)
		{
			var property = name;
			var c = name.IndexOf('.');
			if (c is -1)
				name = "";
			else
			{
				property = name.Substring(0, c);
				name = name.Substring(c + 1);
			}

			if (string.IsNullOrEmpty(property)) return item;

			if (item == null)
				throw new NullReferenceException();

			var type = item is Type ? (Type)item : item.GetType();

			var flags = item is Type ? BindingFlags.Static : BindingFlags.Instance;
			var prop = type.GetField(property, flags | BindingFlags.Public | BindingFlags.NonPublic);
			if (prop == null)
				throw new MissingMemberException(string.Format("The property {1} was not found on type {0}", type.Name, property));

			item = prop.GetValue(item);
		}
	}

	public static void SetPropertyValue(this object item, string name, object value, params object[] indexes)
	{
		var c = name.LastIndexOf('.');
		if (c is not -1)
		{
			item = item.GetPropertyValue(name.Substring(0, c));
			name = name.Substring(c + 1);
		}

		if (item == null)
			throw new NullReferenceException();

		var type = item is Type ? (Type)item : item.GetType();

		var flags = item is Type ? BindingFlags.Static : BindingFlags.Instance;
		var prop = type.GetProperty(name, flags | BindingFlags.Public | BindingFlags.NonPublic);
		if (prop == null)
			throw new MissingMemberException(string.Format("The property {1} was not found on type {0}", type.Name, name));
		prop.SetValue(item, value, indexes);
	}

	public static object InvokeMethod(this object item, string name, params object[] args)
	{
		var c = name.LastIndexOf('.');
		if (c is not -1)
		{
			item = item.GetPropertyValue(name.Substring(0, c));
			name = name.Substring(c + 1);
		}

		if (item == null)
			throw new NullReferenceException();

		var type = item is Type ? (Type)item : item.GetType();
		var flags = item is Type ? BindingFlags.Static : BindingFlags.Instance;

		while(true)
		{
			// The lookup climbs the BaseType chain one level at a time, because a lookup on a
			// derived type does not return private methods of its base classes.
			var method = type.GetMethod(name, flags | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				return method.Invoke(item, args);
			}

			if (type.BaseType is null)
				throw new MissingMethodException(string.Format("The method {1} was not found on type {0}", type.Name, name));

			type = type.BaseType;
		}
	}

}
