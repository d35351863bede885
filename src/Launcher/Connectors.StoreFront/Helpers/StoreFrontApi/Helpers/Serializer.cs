using System;
using System.IO;
using System.Text;
using System.Xml;
using Connectors.StoreFront.Helpers.Settings;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers
{
    /// <summary>
    /// Class for serializing xml data.
    /// </summary>
    public class Serializer : ISerializer
    {
        /// <summary>
        /// Request token namespace.
        /// </summary>
        private const string RequestTokenXmlns = "http://citrix.com/delivery-services/1-0/auth/requesttoken";

        /// <summary>
        /// Launch namespace.
        /// </summary>
        private const string LaunchParamsXmlns = "http://citrix.com/delivery-services/1-0/launchparams";

        /// <summary>
        /// Handles errors.
        /// </summary>
        private readonly IErrorHandler _errorHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="Serializer"/> class.
        /// </summary>
        /// <param name="errorHandler">Handles errors.</param>
        public Serializer(IErrorHandler errorHandler)
        {
            this._errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
        }

        /// <summary>
        /// Serializes data to xml.
        /// </summary>
        /// <param name="rootElement">Root element name.</param>
        /// <param name="xmlns">Namespace.</param>
        /// <param name="callback">Callback with xml writer.</param>
        /// <returns>Serialized xml data.</returns>
        private static byte[] Serialize(string rootElement, string xmlns, Action<XmlWriter> callback)
        {
            // UTF8Encoding(false) writes no byte order mark, so the body starts directly with the
            // XML declaration.
            var xmlSettings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
                ConformanceLevel = ConformanceLevel.Document
            };

            using (var stream = new MemoryStream())
            {
                using (var xmlDataWriter = XmlWriter.Create(stream, xmlSettings))
                {
                    xmlDataWriter.WriteStartDocument();
                    xmlDataWriter.WriteStartElement(rootElement, xmlns);
                    // This declares the default namespace explicitly. XmlWriter accepts it only
                    // because it matches the element's namespace; a different value would throw.
                    xmlDataWriter.WriteAttributeString("xmlns", xmlns);
                    callback(xmlDataWriter);
                    xmlDataWriter.WriteEndElement();
                    xmlDataWriter.WriteEndDocument();
                }

                // Read after the writer is disposed so that its buffered output has been flushed
                // into the stream.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Serializes parameters to xml.
        /// </summary>
        /// <param name="settings">StoreFront connector settings.</param>
        /// <returns>Serialized xml data.</returns>
        /// <exception cref="StoreFrontConnectorException">Throws if display property has wrong format.</exception>
        public byte[] GenerateICAXml(StoreFrontSettings settings) => Serialize("launchparams", LaunchParamsXmlns, xmlDataWriter =>
        {
            // COMPUTERNAME is a Windows environment variable and may be unset on other systems.
            xmlDataWriter.WriteElementString("clientName", Environment.GetEnvironmentVariable("COMPUTERNAME"));

            foreach (var parameter in settings.ConnectorParameters)
            {
                var key = parameter.Key;
                var value = parameter.Value;
                if (key == "displayAbsolute")
                {
                    // For example, "1920x1080" gives width 1920 and height 1080. Only lowercase
                    // 'x' splits, so "1920X1080", "1920" and "1x2x3" are rejected. The parts are
                    // not checked to be numbers.
                    var values = value.Split(new[] { 'x' });
                    if (values.Length != 2)
                    {
                        throw _errorHandler.ThrowBadFormat(value, key);
                    }

                    xmlDataWriter.WriteStartElement(key);
                    xmlDataWriter.WriteElementString("width", values[0]);
                    xmlDataWriter.WriteElementString("height", values[1]);
                    xmlDataWriter.WriteEndElement();
                    continue;
                }

                // Each key becomes an element name, so it must be a valid XML name or XmlWriter
                // throws. Elements follow the dictionary's enumeration order.
                xmlDataWriter.WriteElementString(key, value);
            }
        });

        /// <summary>
        /// Serializes parameters to xml.
        /// </summary>
        /// <param name="service">For service data.</param>
        /// <param name="serviceUrl">Url for service.</param>
        /// <param name="tokenTemplate">Token template.</param>
        /// <param name="lifetime">Time span.</param>
        /// <returns>Serialized xml data.</returns>
        public byte[] GenerateTokenXml(string service, string serviceUrl, string tokenTemplate, TimeSpan lifetime) => Serialize("requesttoken", RequestTokenXmlns, xmlDataWriter =>
        {
            xmlDataWriter.WriteElementString("for-service", service);
            xmlDataWriter.WriteElementString("for-service-url", serviceUrl);
            xmlDataWriter.WriteElementString("reqtokentemplate", tokenTemplate);
            // The format is d.hh:mm:ss, e.g. 1 day 2 h 5 min gives "1.02:05:00". Milliseconds are
            // dropped.
            xmlDataWriter.WriteElementString("requested-lifetime", $"{lifetime.Days}.{lifetime.Hours:00}:{lifetime.Minutes:00}:{lifetime.Seconds:00}");
        });
    }
}
