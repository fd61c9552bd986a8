/*
 * Converts XML text to typed values and fills new objects from XML elements by matching element
 * names to public property names. ReadCollectionAsync pulls objects one after another from a
 * single reader through ReadObject, which converts each element's text through Convert. Each read
 * advances the shared reader past the element it consumed.
 */
using System;
using System.Xml;
using System.Linq;

using System.Xml.Linq;
using System.Collections.Generic;
using System.Threading;

namespace Platform.Extensions;

public static class XmlConvert
{
	public static object Convert(string source, Type type)
	{
		// Get the nullable type by itself
		var name = type.Name;
		// For a nullable target, an empty or null string yields null; otherwise the text is
		// converted to the underlying type, and the boxed result is accepted by a nullable
		// property.
		if (Nullable.GetUnderlyingType(type) is not null)
		{
			if (string.IsNullOrEmpty(source))
				return null;
			type = Nullable.GetUnderlyingType(type);
			name = type.Name;
		}

		// Check if we have converted from base64 string
		if (type == typeof(byte[]))
			return System.Convert.FromBase64String(source);

		// Check if the convert is an enum
		if (type.IsEnum)
			return Enum.Parse(type, source);

		// handle anyother conversion types
		switch (name)
		{
			// Cases match on the short type name only, so any type with one of these names, in
			// whatever namespace, takes that branch.
			case @"Boolean":
				return System.Xml.XmlConvert.ToBoolean(source);
			case @"Char":
				return System.Xml.XmlConvert.ToChar(source);
			case @"Decimal":
				return System.Xml.XmlConvert.ToDecimal(source);
			case @"SByte":
				return System.Xml.XmlConvert.ToSByte(source);
			case @"Int16":
				return System.Xml.XmlConvert.ToInt16(source);
			case @"Int32":
				return System.Xml.XmlConvert.ToInt32(source);
			case @"Int64":
				return System.Xml.XmlConvert.ToInt64(source);
			case @"Byte":
				return System.Xml.XmlConvert.ToByte(source);
			case @"UInt16":
				return System.Xml.XmlConvert.ToUInt16(source);
			case @"UInt32":
				return System.Xml.XmlConvert.ToUInt32(source);
			case @"UInt64":
				return System.Xml.XmlConvert.ToUInt64(source);
			case @"Single":
				return System.Xml.XmlConvert.ToSingle(source);
			case @"Double":
				return System.Xml.XmlConvert.ToDouble(source);
			case @"TimeSpan":
				return System.Xml.XmlConvert.ToTimeSpan(source);
			case @"DateTime":
				// RoundtripKind keeps the Kind implied by the text: a trailing Z gives Utc, an
				// offset gives Local, and neither gives Unspecified.
				return System.Xml.XmlConvert.ToDateTime(source, XmlDateTimeSerializationMode.RoundtripKind);
			case @"DateTimeOffset":
				return System.Xml.XmlConvert.ToDateTimeOffset(source);
			case @"Guid":
				return System.Xml.XmlConvert.ToGuid(source);
			case @"Uri":
				return new Uri(source);
			case @"String":
				return source;
		}

		// attempt a standard convert
		return System.Convert.ChangeType(source, type);
	}

	public static TModel ReadObject<TModel>(this XmlReader reader, CancellationToken cancellationToken = default(CancellationToken)) where TModel : class, new()
	{
		// MoveToContent skips whitespace, comments and processing instructions; an end tag or the
		// end of input here ends the read with null.
		if(reader.MoveToContent() != XmlNodeType.Element)
			return null;

		// Read the node into an element
		if(XNode.ReadFrom(reader) is not XElement element)
			return null;
		var type = typeof(TModel);

		// Descendants covers every nested level, so a deeper element that shares a property's name
		// also sets it, and later elements overwrite earlier values.
		var model = new TModel();
		// Goes through each node and transfers it into the model
		foreach(var node in element.Descendants())
		{
			// work out if this is a node in the model
			var property = type.GetProperty(node.Name.LocalName);
			if(property == null || property.GetSetMethod() == null)
				continue;

			if(cancellationToken.IsCancellationRequested)
				return null;

			// convert
			object value;
			try
			{
				value = Convert(node.Value, property.PropertyType);
			}
			catch (Exception)
			{
				continue;
			}

			try
			{
				property.SetValue(model, value);
			}
			catch(Exception)
			{
				// ignored
			}
		}

		return model;
	}

	public static IEnumerable<TModel> ReadCollectionAsync<TModel>(this XmlReader reader, string name, CancellationToken cancellationToken = default(CancellationToken)) where TModel : class, new()
	{

		// Nothing is read until enumeration starts, and the sequence ends on cancellation or at
		// the first position where there is no element to read.
		while (!cancellationToken.IsCancellationRequested)
		{
			var model = reader.ReadObject<TModel>(cancellationToken);
			if(model == null)
				yield break;
			yield return model;

		}
	}
}
