/*
 * Converts objects to and from XML text, either through XmlSerializer or by hand-building a root
 * element holding one item element per object, with one child element per chosen property. No
 * state is shared between methods. The hand-built overloads differ in how they pick properties and
 * name elements. Those that format arbitrary values switch the thread culture to en-US while
 * building and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Security;

namespace MeltaTor
{
    public static class Xml
    {
        /// <summary>
        /// Serializes by the object's runtime type, so a derived instance keeps its own members;
        /// writing to a StringWriter makes the XML declaration say utf-16.
        /// </summary>
        public static string GetXml(object obj)
        {
            using (var stringwriter = new System.IO.StringWriter())
            {

                var serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(stringwriter, obj);
                return stringwriter.ToString();
            }
        }
        public static T GetObject<T>(string xmlText)
        {
            using (var stringwriter = new System.IO.StringReader(xmlText))
            {

                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stringwriter);
            }
        }
        /// <summary>
        /// Expects the serializer's own list layout with an ArrayOf root, so text built by
        /// GenerateSQLXml with its root element does not deserialize here; XMLDesrializer behaves
        /// the same way.
        /// </summary>
        public static List<T> GetList<T>(string xmlText)
        {
            using (var stringwriter = new System.IO.StringReader(xmlText))
            {

                var serializer = new XmlSerializer(typeof(List<T>));
                return (List<T>)serializer.Deserialize(stringwriter);
            }
        }
        /// <summary>
        /// Writes one item with a Key and a Value element per public property. Values are their
        /// ToString text with XML's special characters escaped, and a null value gives an empty
        /// Value element.
        /// </summary>
        public static string GenerateKeyValueTagXml(object obj)
        {
            StringBuilder stb = new StringBuilder("<root>");
            PropertyInfo[] propertyInfos = obj.GetType().GetProperties();
            foreach (var item in propertyInfos)
            {
                stb.Append("<item><Key>" + item.Name + "</Key><Value>" + SecurityElement.Escape(item.GetValue(obj)?.ToString()) + "</Value></item>");
            }
            stb.Append("</root>");
            return stb.ToString();
        }
        /// <summary>
        /// Element names are the field names, and values come from the property of that name on
        /// each item's runtime type. Because of the en-US culture, {Id=1, Price=1.5} with fields Id
        /// and Price gives
        /// &lt;item&gt;&lt;Id&gt;1&lt;/Id&gt;&lt;Price&gt;1.5&lt;/Price&gt;&lt;/item&gt;, not 1,5.
        /// </summary>
        public static string GenerateSQLXml<T>(List<T> objList, List<string> Fields)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            StringBuilder stb = new StringBuilder("<root>");
            foreach (var item in objList)
            {
                stb.Append("<item>");
                foreach (var prop in Fields)
                {
                    stb.Append($"<{prop}>{SecurityElement.Escape(Convert.ToString(item.GetType().GetProperty(prop).GetValue(item)))}</{prop}>");
                }
                stb.Append("</item>");
            }
            stb.Append("</root>");
            Thread.CurrentThread.CurrentCulture = current;
            return stb.ToString();
        }

        /// <summary>
        /// Dictionary keys name the properties to read and values name the elements written, so
        /// {"Id":"ProductId"} reads Id and writes a ProductId element.
        /// </summary>
        public static string GenerateSQLXml<T>(List<T> objList, Dictionary<string, string> Fields)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            StringBuilder stb = new StringBuilder("<root>");
            foreach (var item in objList)
            {
                stb.Append("<item>");
                foreach (var prop in Fields)
                {
                    stb.Append($"<{prop.Value}>{SecurityElement.Escape(Convert.ToString(item.GetType().GetProperty(prop.Key).GetValue(item)))}</{prop.Value}>");
                }
                stb.Append("</item>");
            }
            stb.Append("</root>");
            Thread.CurrentThread.CurrentCulture = current;
            return stb.ToString();
        }
        /// <summary>
        /// Uses every public property of the declared type T, not each item's runtime type, so
        /// members only a derived type has are left out.
        /// </summary>
        public static string GenerateSQLXml<T>(List<T> objList)
        {
            var culBack = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            StringBuilder stb = new StringBuilder("<root>");
            PropertyInfo[] objectProperties = typeof(T).GetProperties();
            foreach (var item in objList)
            {
                stb.Append("<item>");
                foreach (var prop in objectProperties)
                {
                    stb.Append($"<{prop.Name}>{SecurityElement.Escape(Convert.ToString(prop.GetValue(item)))}</{prop.Name}>");
                }
                stb.Append("</item>");
            }
            stb.Append("</root>");
            Thread.CurrentThread.CurrentCulture = culBack;
            return stb.ToString();
        }
        /// <summary>
        /// Wraps each int in an element named prop inside its own item; this overload makes no
        /// culture switch.
        /// </summary>
        public static string GenerateSQLXml(List<int> objList, string prop)
        {
            StringBuilder stb = new StringBuilder("<root>");
            foreach (var item in objList)
            {
                stb.Append($"<item><{prop}>{item}</{prop}></item>");
            }
            return stb.Append("</root>").ToString();
        }

        /// <summary>
        /// Joins without spaces, so {"a","b"} gives "a,b".
        /// </summary>
        public static string ConvertToStringComma(string[] array)
        {
            return string.Join(",", array);
        }

        public static List<T> XMLDesrializer<T>(string XML)
        {
            var serializer = new XmlSerializer(typeof(List<T>));
            List<T> result;
            using (TextReader reader = new StringReader(XML))
            {
                result = (List<T>)serializer.Deserialize(reader);
            }
            return result;
        }
    }
}
