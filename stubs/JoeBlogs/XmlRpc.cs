/*
 * XML-RPC values, requests and replies, for the JoeBlogs stand-in and the WordPress part of the
 * services stand-in: strings, ints, booleans, dates, arrays and structs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace JoeBlogs
{
    internal static class XmlRpc
    {
        private const string DATE_FORMAT = "yyyyMMdd'T'HH:mm:ss";

        internal static XElement Value(object value)
        {
            switch (value)
            {
                case int number: return new XElement("value", new XElement("int", number));
                case bool flag: return new XElement("value", new XElement("boolean", flag ? 1 : 0));
                case DateTime date: return new XElement("value", new XElement("dateTime.iso8601", date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture)));
                case IDictionary<string, object> members:
                    return new XElement("value", new XElement("struct", members.Select(m => new XElement("member", new XElement("name", m.Key), Value(m.Value)))));
                case IEnumerable<object> items: return new XElement("value", new XElement("array", new XElement("data", items.Select(Value))));
            }
            // Any other type, long and double included, goes out as a string, though XML-RPC has a
            // double type; a null value gives an empty string element.
            return new XElement("value", new XElement("string", value));
        }

        /// <summary>
        /// Structs come back as dictionaries and arrays as lists.
        /// </summary>
        internal static object Parse(XElement value)
        {
            XElement typed = value.Elements().FirstOrDefault();
            switch (typed?.Name.LocalName)
            {
                case null: return value.Value;
                case "int":
                case "i4": return int.Parse(typed.Value);
                case "boolean": return typed.Value == "1";
                case "dateTime.iso8601": return DateTime.ParseExact(typed.Value, DATE_FORMAT, CultureInfo.InvariantCulture);
                case "struct": return typed.Elements("member").ToDictionary(m => m.Element("name").Value, m => Parse(m.Element("value")));
                case "array": return typed.Element("data").Elements("value").Select(Parse).ToList();
            }
            // double, base64 and any other type come back as their text, not converted.
            return typed.Value;
        }

        internal static XElement Request(string method, params object[] args)
        {
            return new XElement("methodCall", new XElement("methodName", method), new XElement("params", args.Select(a => new XElement("param", Value(a)))));
        }

        internal static XElement Reply(object result)
        {
            return new XElement("methodResponse", new XElement("params", new XElement("param", Value(result))));
        }

        internal static XElement Fault(int code, string message)
        {
            return new XElement("methodResponse", new XElement("fault", Value(new Dictionary<string, object> { { "faultCode", code }, { "faultString", message } })));
        }
    }
}
