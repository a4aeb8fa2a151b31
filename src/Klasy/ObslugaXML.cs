/*
 * Converts between XML text and objects with XmlSerializer. XMLToOBJ reads a string into a given
 * type with an empty default namespace. OBJToXML serializes an object's runtime type to one
 * unindented string with no XML declaration and no xmlns attributes. It writes through a
 * StringWriter subclass that reports Windows-1250.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EksportPOSNet.Klasy
{
    public class ObslugaXML
    {
        public static object XMLToOBJ(string XML, Type typ)
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typ, "");
                using (TextReader reader = new StringReader(XML))
                {
                    return deserializer.Deserialize(reader);
                }
            }
            catch
            {
                // The catch only rethrows, so serializer errors such as InvalidOperationException
                // for malformed XML reach the caller unchanged.
                throw;
            }
        }
        public static T XMLToOBJ<T>(string XML)
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T), "");
                using (TextReader reader = new StringReader(XML))
                {
                    return (T)deserializer.Deserialize(reader);
                }
            }
            catch
            {
                throw;
            }
        }
        public static string OBJToXML(object obj)
        {
            // obj must not be null, because its runtime type chooses the serializer.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            var ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from writing the
            // default xsi and xsd declarations on the root element.
            ns.Add("", "");
            var cfg = new XmlWriterSettings()
            {
                Indent = false,
                OmitXmlDeclaration = true
            };
            using (var sww = new StringWriterEnc(Encoding.GetEncoding("Windows-1250")))
            {
                using (XmlWriter writer = XmlWriter.Create(sww, cfg))
                {
                    serializer.Serialize(writer, obj, ns);
                }
                // The XmlWriter is disposed first, at the end of its using block, so its buffered
                // output is flushed into the StringWriter before it is read.
                return sww.ToString();
            }
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default. This override reports Windows-1250 instead; the
        /// settings omit the XML declaration, and the returned string is still a .NET string.
        /// </summary>
        private class StringWriterEnc : StringWriter
        {
            private Encoding _enc;
            public StringWriterEnc(Encoding Enc)
            {
                this._enc = Enc;
            }
            public override Encoding Encoding
            {
                get
                {
                    return _enc;
                }
            }
        }
    }
}
