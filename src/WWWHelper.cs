using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads the replies of the game room web services (ASMX): a value is one element with the value
/// as text, e.g. &lt;boolean xmlns="http://tempuri.org/"&gt;true&lt;/boolean&gt;, &lt;string&gt;,
/// &lt;int&gt;, &lt;long&gt;; objects are XmlSerializer output (&lt;LeaderBoardInfo&gt;,
/// &lt;ArrayOfLeaderBoardInfo&gt;, &lt;Statistics&gt;), and a user card is &lt;GameUserCard&gt; with
/// &lt;Name&gt; and &lt;Icon&gt; children. Every reader answers an unreadable reply with the marker its
/// caller checks (false, empty, -1, long.MinValue or null).
/// </summary>
public static class WWWHelper
{
	private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

	public static bool GetBoolFromXML(string xml)
	{
		bool value;
		return bool.TryParse(GetValueText(xml), out value) && value;
	}

	// The text of the reply, or string.Empty when there is none.
	public static string GetStringFromXML(string xml)
	{
		var text = GetValueText(xml);
		return text ?? string.Empty;
	}

	// The number of the reply, or -1 when it is unreadable.
	public static int GetIntFromXML(string xml)
	{
		int value;
		if (int.TryParse(GetValueText(xml), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return -1;
	}

	// The number of the reply, or long.MinValue when it is unreadable.
	public static long GetLongFromXML(string xml)
	{
		long value;
		if (long.TryParse(GetValueText(xml), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return long.MinValue;
	}

	public static LeaderBoardInfo GetLeaderBoardInfoFromXML(string xml)
	{
		var root = GetRoot(xml);
		if (root == null)
		{
			return null;
		}
		return Deserialize<LeaderBoardInfo>(root);
	}

	/// <summary>
	/// One LeaderBoardInfo per child of the root, in reply order; null when the reply or an entry
	/// is unreadable, an empty list for an empty top list.
	/// </summary>
	public static ArrayList GetLeaderBoardInfoArrayListFromXML(string xml)
	{
		var root = GetRoot(xml);
		if (root == null)
		{
			return null;
		}
		var result = new ArrayList();
		foreach (XmlNode node in root.ChildNodes)
		{
			var element = node as XmlElement;
			if (element == null)
			{
				continue;
			}
			var info = Deserialize<LeaderBoardInfo>(element);
			if (info == null)
			{
				return null;
			}
			result.Add(info);
		}
		return result;
	}

	public static GameRoom.Statistics GetStatisticsFromXML(string xml)
	{
		var root = GetRoot(xml);
		if (root == null)
		{
			return null;
		}
		return Deserialize<GameRoom.Statistics>(root);
	}

	public static string GetNameGameUserCardFromXML(string xml)
	{
		return GetChildText(GetRoot(xml), "Name");
	}

	public static string GetIconGameUserCardFromXML(string xml)
	{
		return GetChildText(GetRoot(xml), "Icon");
	}

	#region Helpers
	private static XmlElement GetRoot(string xml)
	{
		if (string.IsNullOrEmpty(xml))
		{
			return null;
		}
		try
		{
			var document = new XmlDocument();
			// A byte order mark or blank lines before the declaration would make the parser fail.
			document.LoadXml(xml.TrimStart('\uFEFF', ' ', '\t', '\r', '\n'));
			return document.DocumentElement;
		}
		catch (XmlException e)
		{
			Debug.LogWarning("WWWHelper: unreadable reply: " + e.Message);
			return null;
		}
	}

	// Text of a single-value reply; null when it is unreadable or nil.
	private static string GetValueText(string xml)
	{
		var root = GetRoot(xml);
		if (root == null || root.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true")
		{
			return null;
		}
		return root.InnerText.Trim();
	}

	// Text of the first element with this name under root, or string.Empty.
	private static string GetChildText(XmlElement root, string name)
	{
		if (root == null)
		{
			return string.Empty;
		}
		foreach (XmlNode node in root.GetElementsByTagName("*"))
		{
			if (node.LocalName == name)
			{
				return node.InnerText.Trim();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// XmlSerializer reading of an element under whatever name and namespace it has, so the same
	/// type reads as a whole reply or as an entry of a list.
	/// </summary>
	private static T Deserialize<T>(XmlElement element) where T : class
	{
		try
		{
			var serializer = GetSerializer(typeof(T), element.LocalName, element.NamespaceURI);
			using (var reader = new XmlNodeReader(element))
			{
				return serializer.Deserialize(reader) as T;
			}
		}
		catch (InvalidOperationException e)
		{
			Debug.LogWarning("WWWHelper: can't read " + typeof(T).Name + ": " + e.Message);
			return null;
		}
	}

	// Serializers with a custom root are generated code, so each one is made only once.
	private static XmlSerializer GetSerializer(Type type, string rootName, string ns)
	{
		var key = type.FullName + "|" + rootName + "|" + ns;
		XmlSerializer serializer;
		if (!serializers.TryGetValue(key, out serializer))
		{
			var root = new XmlRootAttribute(rootName) { Namespace = ns };
			serializer = new XmlSerializer(type, null, new Type[0], root, ns);
			serializers.Add(key, serializer);
		}
		return serializer;
	}
	#endregion
}
