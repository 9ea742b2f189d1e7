using System;
using System.IO;
using System.Xml.Serialization;

namespace Assets.Scripts.Logic.Utility
{
    /// <summary>
    /// Reads objects from XML text with System.Xml.Serialization.
    /// </summary>
    public static class GenericXmlSerializer
    {
        /// <summary>
        /// The object the XML text describes; default (null for classes) when the text is empty
        /// or does not parse, the error being logged.
        /// </summary>
        public static T ReadFromXmlString<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringReader reader = new StringReader(xml))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("ReadFromXmlString<" + typeof(T).Name + ">: " + e.ToString());
                return default(T);
            }
        }
    }
}
