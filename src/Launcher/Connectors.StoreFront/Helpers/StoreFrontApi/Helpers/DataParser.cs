using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Connectors.Contracts;
using Connectors.Helpers;
using Connectors.StoreFront.Helpers.Extensions;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Helpers.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers
{
    /// <summary>
    /// Class for parsing xml data.
    /// </summary>
    public class DataParser : IDataParser
    {
        /// <summary>
        /// Handler for errors.
        /// </summary>
        private readonly IErrorHandler _errorHandler;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataParser"/> class.
        /// </summary>
        /// <param name="errorHandler">Handles errors.</param>
        /// <param name="logger">Logger.</param>
        public DataParser(IErrorHandler errorHandler, ILogger<DataParser> logger)
        {
            this._errorHandler = errorHandler ?? throw new ArgumentNullException(nameof(errorHandler));
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Returns dictionary mapping.
        /// </summary>
        /// <returns>Mapping for data types.</returns>
        private static Dictionary<string, string> GetDataTypesMap() => new Dictionary<string, string>
        {
            { "username", "Text/x:InitialValue" },
            { "password", "Text/x:InitialValue" },
            { "domain", "Text/x:InitialValue" },
            { "savecredentials", "CheckBox/x:InitialValue" },
            { "loginbtn", "Button" }
        };

        /// <summary>
        /// Returns inner text of the node with specified name or <c>null</c> if it is not found.
        /// </summary>
        /// <param name="node">xml node.</param>
        /// <param name="name">child node name.</param>
        /// <param name="xmlNsMgr">current namespace.</param>
        /// <returns>Data from xml node.</returns>
        private static string GetNodeText(XmlNode node, string name, XmlNamespaceManager xmlNsMgr) => node.SelectSingleNode("./x:" + name, xmlNsMgr)?.InnerText;

        /// <summary>
        /// Returns inner text of the child node with specified name or <c>null</c> if it is not found.
        /// </summary>
        /// <param name="node">xml node.</param>
        /// <param name="name">child node name.</param>
        /// <returns>Data from xml node.</returns>
        private static string GetChildNodeText(XmlNode node, string name) => node.ChildNodes.OfType<XmlNode>().FirstOrDefault(x => x.Name == name)?.InnerText;

        /// <summary>
        /// Returns xml document from string.
        /// </summary>
        /// <param name="xmlData">Data to xml.</param>
        /// <returns>Xml document.</returns>
        /// <exception cref="StoreFrontConnectorException">Throws if corrupted xml.</exception>
        private XmlDocument GetXmlDoc(string xmlData)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the response are not
                // fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlData);
                return xmlDocument;
            }
            catch (Exception e)
            {
                _logger.LogWithConnectorName(e.Message, LogLevel.Error);
                // Any load failure, including null or empty input, is reported as a bad-format
                // error carrying the raw data.
                throw _errorHandler.ThrowBadFormat(xmlData, "valid XML");
            }
        }

        /// <summary>
        /// Returns value of the auth list.
        /// </summary>
        /// <param name="list">The list of auth items.</param>
        /// <param name="name">Name of the value.</param>
        /// <returns>Auth value.</returns>
        /// <exception cref="StoreFrontConnectorException">Throws if data was not found.</exception>
        private string GetAuthValue(IEnumerable<GroupCollection> list, string name)
        {
            // Group 1 is the key and group 2 the value, both trimmed, with quotes stripped from
            // the value. For ` realm="Store"` this gives "Store". When a key repeats, the first
            // occurrence wins.
            var val = list.Where(group => group[1].Value.Trim() == name)
                .Select(group => group[2].Value.Replace("\"", "").Trim()).FirstOrDefault();
            if (val == null)
            {
                throw _errorHandler.ThrowDataWasNotFound(name, "Citrix auth collection");
            }

            return val;
        }

        /// <summary>
        /// Returns xml data that contains ICA file and request status.
        /// </summary>
        /// <param name="xmlData">Xml raw data.</param>
        /// <returns>ICA xml object with status, file content, retry url and timeout.</returns>
        /// <exception cref="StoreFrontConnectorException">Throws if data was not found.</exception>
        public ICAXmlData ParseICA(string xmlData)
        {
            var xmlDoc = GetXmlDoc(xmlData);
            var xmlNsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlNsMgr.AddNamespace("x", "http://citrix.com/delivery-services/1-0/launch");
            var node = xmlDoc.SelectSingleNode("//x:launch", xmlNsMgr);
            if (node == null)
            {
                throw _errorHandler.ThrowDataWasNotFound("launch", "xml nodes");
            }

            var statusAttribute = node.Attributes?["status"];
            if (statusAttribute == null)
            {
                throw _errorHandler.ThrowDataWasNotFound("status", "xml attributes");
            }

            var status = statusAttribute.Value;
            var xmlContent = new ICAXmlData();
            // Status is matched case-insensitively. An unknown status is logged and returned as
            // Failure rather than thrown.
            switch (status.ToLower())
            {
                case "success":
                    xmlContent.Status = ICAStatus.Success;
                    // ICAContent stays null when the result/ica node is missing.
                    xmlContent.ICAContent = GetNodeText(node, "result/x:ica", xmlNsMgr);
                    break;
                case "retry":
                    xmlContent.Status = ICAStatus.Retry;
                    var retryNode = node.SelectSingleNode("./x:result/x:retry", xmlNsMgr);
                    var retryUrl = GetNodeText(retryNode, "url", xmlNsMgr);
                    if (retryUrl == null)
                    {
                        throw _errorHandler.ThrowDataWasNotFound("url", "xml nodes");
                    }

                    xmlContent.RetryUrl = retryUrl;
                    var retryAfterString = GetNodeText(retryNode, "after", xmlNsMgr);
                    // RetryTimeout keeps its default when "after" is absent or not an integer.
                    if (retryAfterString != null && int.TryParse(retryAfterString, out var retryAfter))
                    {
                        xmlContent.RetryTimeout = retryAfter;
                    }

                    break;
                default:
                    _logger.LogWithConnectorName(TextResources.StoreFrontConnector.UnknownStatus(status), LogLevel.Error);
                    xmlContent.Status = ICAStatus.Failure;
                    break;
            }

            return xmlContent;
        }

        /// <summary>
        /// Returns dictionary with authentication data.
        /// </summary>
        /// <param name="xmlData">Xml data.</param>
        /// <returns>Authentication data.</returns>
        public Dictionary<string, string> ParseForms(string xmlData)
        {
            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.StartParsingXml(), LogLevel.Information);
            var xmlDoc = GetXmlDoc(xmlData);
            var xmlNsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlNsMgr.AddNamespace("x", "http://citrix.com/authentication/response/1");

            // Keys are case-insensitive, so a requirement ID overwrites an earlier entry differing
            // only in case.
            var authData = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            string[] singleNodes =
            {
                "StateContext",
                "AuthenticationRequirements/x:PostBack",
                "AuthenticationRequirements/x:CancelPostBack"
            };

            // parse single nodes and add data to resultDictionary
            foreach (var selectString in singleNodes)
            {
                var nodes = xmlDoc.SelectNodes("//x:" + selectString, xmlNsMgr);
                if (nodes == null || nodes.Count == 0)
                {
                    continue;
                }

                foreach (XmlNode node in nodes)
                {
                    // Keys are node names such as "StateContext" or "PostBack". When a name
                    // repeats, the last node wins.
                    authData[node.Name] = node.InnerText;
                }
            }

            // parse requirements and add values on existing keys
            var reqNodes = xmlDoc.SelectNodes("/x:AuthenticateResponse/x:AuthenticationRequirements/x:Requirements/x:Requirement", xmlNsMgr);
            if(reqNodes == null || reqNodes.Count == 0)
            {
                // A response without requirements still returns the single-node values found so
                // far.
                _logger.LogWithConnectorName(TextResources.StoreFrontConnector.NodeNotFound(authData.Count), LogLevel.Warning);
                return authData;
            }

            var typeDict = GetDataTypesMap();
            foreach (XmlNode node in reqNodes)
            {
                var idKey = GetNodeText(node, "Credential/x:ID", xmlNsMgr);
                // Only IDs listed in the type map are read, with the lookup done in lowercase. The
                // value is stored under the ID as it appears in the response.
                if (idKey == null || !typeDict.TryGetValue(idKey.ToLower(), out var typeKey))
                {
                    continue;
                }

                var value = GetNodeText(node, "Input/x:" + typeKey, xmlNsMgr);
                if (value != null)
                {
                    authData[idKey] = value;
                }
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.FormDataReturned(authData.Count), LogLevel.Information);
            return authData;
        }

        /// <summary>
        /// Returns available resources collection.
        /// </summary>
        /// <param name="xmlData">Xml data.</param>
        /// <returns>Collection of available resources.</returns>
        public List<AvailableResource> ParseResources(string xmlData)
        {
            var xmlDoc = GetXmlDoc(xmlData);
            // The tag name is matched without a namespace, at any depth.
            var resources = xmlDoc.GetElementsByTagName("resource");
            var resConfigList = new List<AvailableResource>(resources.Count);

            // foreach xml resource add data to list
            foreach (XmlNode resNode in resources)
            {
                var icaAddress = GetChildNodeText(resNode, "launchica");
                // A resource with no launch address cannot be started, so it is dropped instead of
                // failing the whole list.
                if (string.IsNullOrEmpty(icaAddress))
                {
                    _logger.LogWithConnectorName(TextResources.StoreFrontConnector.LaunchIcaMissing(), LogLevel.Warning);
                    continue;
                }

                var id = GetChildNodeText(resNode, "id");
                var title = GetChildNodeText(resNode, "title");
                var resType = GetChildNodeText(resNode, "resourcetype");
                // Only "Citrix.MPS.Desktop", in any letter case, is a desktop. Every other type,
                // including a missing one, is treated as a published app.
                var sessionType = string.Compare("Citrix.MPS.Desktop", resType, StringComparison.InvariantCultureIgnoreCase) == 0
                    ? RemoteSessionTypes.DesktopSession
                    : RemoteSessionTypes.CitrixPublishedApp;

                var resConfig = new AvailableResource
                {
                    ICAAddress = icaAddress,
                    Id = id,
                    Title = title,
                    RemoteSessionType = sessionType
                };

                resConfigList.Add(resConfig);
            }

            // Titles are adjusted across the finished list, so this must run after every resource
            // has been added.
            AvailableResource.SetStoreWebTitles(resConfigList);

            return resConfigList;
        }

        /// <summary>
        /// Returns service token from xml data.
        /// </summary>
        /// <param name="xmlData">Xml data.</param>
        /// <returns>Token data.</returns>
        public ServiceToken ParseToken(string xmlData)
        {
            var xmlDoc = GetXmlDoc(xmlData);
            // Index 1 assumes the document starts with an XML declaration followed by the root
            // element.
            var node = xmlDoc.ChildNodes[1];
            var token = GetChildNodeText(node, "token");
            if (token == null)
            {
                throw _errorHandler.ThrowDataWasNotFound("token", xmlData);
            }

            var forService = GetChildNodeText(node, "for-service");
            if (forService == null)
            {
                throw _errorHandler.ThrowDataWasNotFound("for-service", xmlData);
            }

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.TokenCreated(), LogLevel.Information);
            return new ServiceToken(forService, token);
        }

        /// <summary>
        /// Returns dictionary with microsoft protocols.
        /// </summary>
        /// <param name="xmlData">Xml data.</param>
        /// <returns>Dictionary of microsoft protocols.</returns>
        public Dictionary<string, string> ParseProtocols(string xmlData)
        {
            var xmlDoc = GetXmlDoc(xmlData);
            var protocols = xmlDoc.GetElementsByTagName("choice");
            var proDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            // foreach xml choice add data to dictionary
            foreach (XmlNode node in protocols)
            {
                var list = node.ChildNodes;
                // Needs at least two children, name then value. Any later duplicate name
                // overwrites the earlier one, ignoring case.
                if (list.Count < 2)
                {
                    // skip nodes without positions
                    continue;
                }

                proDict[list[0].InnerText] = list[1].InnerText;
            }

            return proDict;
        }

        /// <summary>
        /// Parses the auth header.
        /// </summary>
        /// <param name="wwwHeader">Www authentication header</param>
        /// <returns>Parsed service data.</returns>
        /// <exception cref="StoreFrontConnectorException">Throws if data was not found.</exception>
        public AuthHeader ParseAuthHeader(string wwwHeader)
        {
            // split auth header
            if (!wwwHeader.StartsWith("CitrixAuth"))
            {
                throw _errorHandler.ThrowBadFormat(wwwHeader, "Citrix auth format");
            }

            // Removes every occurrence of the scheme name, leaving only the comma-separated
            // key=value list.
            wwwHeader = wwwHeader.Replace("CitrixAuth", "");
            // A value is either a quoted string, which may contain commas, or an unquoted run up
            // to the next comma.
            var citrixRegex = new Regex("([^=,]*)=(\"[^\"]*\"|[^,\"]*)");
            if (!citrixRegex.IsMatch(wwwHeader))
            {
                throw _errorHandler.ThrowBadFormat(wwwHeader, "Citrix auth format");
            }

            var groupCollection = citrixRegex.Matches(wwwHeader).OfType<Match>()
                .Select(m => m.Groups).ToArray();

            // search values
            var authHeader = new AuthHeader
            {
                Realm = GetAuthValue(groupCollection, "realm"),
                ReqTokenTemplate = GetAuthValue(groupCollection, "reqtokentemplate"),
                Location = GetAuthValue(groupCollection, "locations"),
                ServiceRootHint = GetAuthValue(groupCollection, "serviceroot-hint")
            };

            _logger.LogWithConnectorName(TextResources.StoreFrontConnector.AuthDataParsed(), LogLevel.Information);
            return authHeader;
        }
    }
}
