// Stand-in for Mono.Xml.SecurityParser (Mono runtime, public in Unity's mscorlib): parses XML text into a
// System.Security.SecurityElement tree (tags, attributes, text, child elements). Parsing is handed to System.Xml.
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        private SecurityElement root;

        public SecurityParser()
        {
        }

        public void LoadXml(string xml)
        {
            root = null;
            Stack<SecurityElement> stack = new Stack<SecurityElement>();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            // Malformed XML throws System.Xml's XmlException here, whereas Mono's own parser
            // reports errors with its own exception type.
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                SecurityElement element = new SecurityElement(reader.Name);
                                bool isEmpty = reader.IsEmptyElement;
                                if (reader.MoveToFirstAttribute())
                                {
                                    do
                                    {
                                        element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                                    }
                                    while (reader.MoveToNextAttribute());
                                    reader.MoveToElement();
                                }
                                if (stack.Count > 0)
                                    stack.Peek().AddChild(element);
                                else
                                    root = element;
                                if (!isEmpty)
                                    stack.Push(element);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            stack.Pop();
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            if (stack.Count > 0)
                            {
                                SecurityElement current = stack.Peek();
                                current.Text = SecurityElement.Escape((current.Text ?? string.Empty) + reader.Value);
                            }
                            break;
                    }
                }
            }
        }

        public SecurityElement ToXml()
        {
            return root;
        }
    }
}
