/*
 * Holds the StoreFront connector's message texts, the largest of the nested message classes in the
 * partial TextResources class. The methods return fixed sentences or interpolate one or two object
 * arguments. In two-argument methods the roles of value and other differ from method to method, so
 * a caller must pass them in the order the template reads. Null arguments leave an empty gap, and
 * quoted placeholders keep their quotes.
 */
namespace Launcher.Resources
{
    public static partial class TextResources
    {
        public static class StoreFrontConnector
        {
            public static string AuthDataParsed() => "Authentication data parsed";

            public static string Authenticating() => "Authenticating";

            public static string AuthenticationFailed() => "Authentication failed";

            public static string AuthenticationResponseReceived() => "Authentication response received";

            public static string AuthenticationSucceeded() => "Authentication succeeded";

            /// <summary>
            /// The count starts the sentence, so AvailableProtocols(2) gives "2 protocols
            /// available" and 1 gives "1 protocols available".
            /// </summary>
            public static string AvailableProtocols(object value) => $"{value} protocols available";

            public static string AvailableResources() => "Available resources";

            public static string AvailableResourcesDisplayed() => "Available resources displayed";

            /// <summary>
            /// Value is what was read and other is what was expected: BadFormat("abc", "a number")
            /// gives "Bad format of 'abc', expected a number", with other left unquoted.
            /// </summary>
            public static string BadFormat(object value, object other) => $"Bad format of '{value}', expected {other}";

            public static string BadStatusCode(object value) => $"Bad status code: {value}";

            public static string CantGetIcaResponse() => "Can't get the ICA response";

            public static string CantGetRequiredResource(object value) => $"Can't get the required resource '{value}'";

            /// <summary>
            /// Value is the source, in quotes, and other is the reason after the colon.
            /// </summary>
            public static string CantGetResources(object value, object other) => $"Can't get resources from '{value}': {other}";

            /// <summary>
            /// Same shape as CantGetResources: the quoted source comes first and the unquoted
            /// reason second.
            /// </summary>
            public static string CantProcessResponse(object value, object other) => $"Can't process the response of '{value}': {other}";

            public static string CantReadResponse() => "Can't read the response";

            public static string CantRetrieveResources() => "Can't retrieve the resources";

            public static string ConnectingToResource(object value) => $"Connecting to '{value}'";

            public static string ConnectionDone() => "Connection done";

            public static string ConnectionFinished() => "Connection finished";

            public static string ConnectionWindowCannotBeFound() => "The connection window cannot be found";

            public static string ConnectionWindowClosed(object value) => $"The connection window of user session {value} closed";

            public static string CredentialsAdded() => "Credentials added";

            public static string CurlSSLError() => "curl could not verify the server's SSL certificate";

            public static string CurlUncaughtError(object value) => $"curl failed with exit code {value}";

            public static string DefineResourceArgument() => "Define the 'resource' argument";

            public static string DoneListening() => "Done listening";

            public static string ErrorAuthenticating() => "Error authenticating";

            public static string FindingIcaFile() => "Finding the ICA file";

            public static string FinishedParsingIcaXml() => "Finished parsing the ICA XML";

            /// <summary>
            /// The value is a count followed by the word resources, so pass a number rather than a
            /// collection.
            /// </summary>
            public static string FinishedParsingResourceData(object value) => $"Finished parsing the resource data: {value} resources";

            public static string FormDataReturned(object value) => $"{value} form values returned";

            public static string FormDataSerialized(object value) => $"{value} form values serialized";

            public static string FoundResource(object value) => $"Found resource: {value}";

            /// <summary>
            /// The value appears unquoted after the word token, and the text ends in three dots.
            /// </summary>
            public static string GetResourcesRetry(object value) => $"Getting the resources again with token {value}...";

            public static string GetToken() => "Getting a token";

            public static string GetTokenByTempToken() => "Getting a token with the temporary token";

            public static string GettingAvailableResources() => "Getting the available resources";

            public static string GettingCitrixProcessStatus() => "Getting the Citrix process status";

            /// <summary>
            /// The value is the attempt number: GettingIcaContent(2) gives "Getting the ICA
            /// content, try 2".
            /// </summary>
            public static string GettingIcaContent(object value) => $"Getting the ICA content, try {value}";

            public static string GettingIcaFileContent() => "Getting the ICA file content";

            /// <summary>
            /// The value is printed bare, so an enum shows its name and an int shows its number.
            /// </summary>
            public static string HttpError(object value) => $"HTTP error {value}";

            /// <summary>
            /// Other completes a clause that starts with "when", so it reads best as a lowercase
            /// phrase: IOError("disk full", "writing the file") gives "I/O error 'disk full' when
            /// writing the file".
            /// </summary>
            public static string IOError(object value, object other) => $"I/O error '{value}' when {other}";

            public static string IcaContentNotFound() => "ICA content not found";

            public static string IcaContentReceived() => "ICA content received";

            public static string IcaContentResponseReceived() => "ICA content response received";

            /// <summary>
            /// The value is a size followed by the word bytes.
            /// </summary>
            public static string IcaDataGenerated(object value) => $"ICA launch data generated: {value} bytes";

            public static string IcaFailedReceived(object value) => $"ICA request answered with status {value}";

            /// <summary>
            /// Value is what gets started, in quotes, and other is its arguments, printed unquoted
            /// after the word arguments.
            /// </summary>
            public static string IcaFileInfo(object value, object other) => $"Starting '{value}' with arguments {other}";

            public static string IcaFileNotFound() => "ICA file not found";

            public static string IcaHttpResponseInfo(object value, object other) => $"ICA response: {value} {other}";

            /// <summary>
            /// The value goes before the word seconds, so pass a number of seconds; a TimeSpan
            /// would print as text like 00:00:05 followed by "seconds".
            /// </summary>
            public static string IcaRetryReceived(object value) => $"ICA request asks to retry after {value} seconds";

            public static string LaunchIcaMissing() => "A resource has no launch ICA address";

            public static string LaunchingIcaFile() => "Launching the ICA file";

            /// <summary>
            /// Starts in lowercase, unlike most sentences here, and prints the value unchanged
            /// after the colon.
            /// </summary>
            public static string ListOfConfiguredProtocols(object value) => $"configured protocols: {value}";

            public static string MissingArgument() => "Missing argument";

            public static string NoCloseConfirmationForWindow(object value) => $"No close confirmation for the window of user session {value}";

            public static string NoRequiredData(object value) => $"Required data missing: {value}";

            public static string NoServiceForUrl(object value) => $"No service for URL '{value}'";

            public static string NoTokenForUrl(object value) => $"No token for service '{value}'";

            public static string NoValidProtocolFound() => "No valid protocol found";

            /// <summary>
            /// The value is a count and fills the clause after the semicolon.
            /// </summary>
            public static string NodeNotFound(object value) => $"Requirement nodes not found; {value} form values parsed";

            /// <summary>
            /// Value is the missing name, in quotes, and other is where it was looked for,
            /// unquoted.
            /// </summary>
            public static string NotFoundRequiredValue(object value, object other) => $"Required value '{value}' not found in {other}";

            public static string NotValidUri(object value) => $"'{value}' is not a valid URI";

            /// <summary>
            /// ParsedDomain and UsernameCombined print their value bare after the colon, so an
            /// empty value leaves the line ending in a colon and a space.
            /// </summary>
            public static string ParsedDomain(object value) => $"Domain parsed from the username: {value}";

            public static string ParsingIcaXml() => "Parsing the ICA XML";

            public static string ParsingProtocolData() => "Parsing the protocol data";

            public static string ParsingResourceData() => "Parsing the resource data";

            public static string ParsingSettings() => "Parsing the settings";

            public static string PreparingToRequestIca() => "Preparing to request the ICA file";

            public static string ProcessCrash(object value, object other) => $"Process '{value}' crashed: {other}";

            public static string ProcessFailedToStart(object value) => $"Process '{value}' failed to start";

            public static string ProcessFound() => "Process found";

            public static string ReadingIcaFromStream() => "Reading the ICA from the stream";

            public static string ReadingProtocolData() => "Reading the protocol data";

            public static string ReadingResourceData() => "Reading the resource data";

            public static string RequestSent(object value) => $"Request sent to '{value}'";

            public static string RequiredParameterNotSpecified(object value) => $"Required parameter '{value}' not specified";

            public static string RequiredResourceNotFound(object value) => $"Required resource '{value}' not found";

            /// <summary>
            /// The value is a length counted in characters.
            /// </summary>
            public static string ResponseRead(object value) => $"Response read: {value} characters";

            public static string ResponseReceived(object value) => $"Response received from '{value}'";

            /// <summary>
            /// Lowercase and without a verb, this text and WebResponseByActiveProtocol read as
            /// fragments to place inside another message rather than as sentences.
            /// </summary>
            public static string ResponseStream() => "response stream";

            public static string RunningIcaFile() => "Running the ICA file";

            public static string SavedAuthData(object value) => $"Authentication data saved for '{value}'";

            /// <summary>
            /// Value is the protocol that was asked for and other is the one in force, both printed
            /// through ToString.
            /// </summary>
            public static string SecurityProtocolError(object value, object other) => $"Security protocol '{value}' can't be set; current: {other}";

            public static string SendingGetRequest(object value) => $"Sending GET request to '{value}'";

            /// <summary>
            /// Value is the target address and other is the body size, so a body of 128 bytes ends
            /// the text with "with 128 bytes".
            /// </summary>
            public static string SendingPostRequest(object value, object other) => $"Sending POST request to '{value}' with {other} bytes";

            public static string SendingProtocolResponse() => "Sending the protocol response";

            /// <summary>
            /// The order is the reverse of most two-argument methods here: the error comes first
            /// and the address second.
            /// </summary>
            public static string SendingRequestError(object value, object other) => $"Error '{value}' sending the request to '{other}'";

            public static string ServerCheckFailed(object value) => $"Server check failed for '{value}'";

            public static string SettingProxySettings() => "Setting the proxy settings";

            public static string StartParsingXml() => "Start parsing the XML";

            public static string StartReadingData() => "Start reading the data";

            public static string StartedAddingCredentials() => "Started adding the credentials";

            /// <summary>
            /// The value follows the words "user session", as in WaitingForWindowToClose and
            /// WindowClosed.
            /// </summary>
            public static string StartingConnection(object value) => $"Starting the connection of user session {value}";

            /// <summary>
            /// Value is what was saved and starts the sentence; other is the destination, in
            /// quotes.
            /// </summary>
            public static string SuccessfullySaved(object value, object other) => $"{value} successfully saved to '{other}'";

            public static string TempTokenCreated() => "Temporary token created";

            public static string TokenCreated() => "Token created";

            /// <summary>
            /// Value is the protocol and other is the address the token is requested from.
            /// </summary>
            public static string TokenInfo(object value, object other) => $"Getting a token with protocol '{value}' from '{other}'";

            public static string UnauthorizedGettingToken() => "Unauthorized when getting the token";

            public static string UnauthorizedResponse() => "Unauthorized response";

            /// <summary>
            /// The status is quoted, so an empty status shows as ''.
            /// </summary>
            public static string UnknownStatus(object value) => $"Unknown status '{value}'";

            /// <summary>
            /// Value is the unexpected value, in quotes, and other is what it belongs to, unquoted.
            /// </summary>
            public static string UnknownValue(object value, object other) => $"Unknown value '{value}' of {other}";

            public static string UsernameCombined(object value) => $"Username combined with the domain: {value}";

            public static string WaitingForProcessStart() => "Waiting for the process to start";

            public static string WaitingForWindowToClose(object value) => $"Waiting for the window of user session {value} to close";

            public static string WebError(object value) => $"Web error: {value}";

            public static string WebResponseByActiveProtocol() => "web response of the active protocol";

            public static string WindowAlreadyClosed() => "The window is already closed";

            public static string WindowClosed(object value) => $"The window of user session {value} was closed";

            public static string WindowNotFound() => "The window was not found";

            public static string WritingToFile(object value) => $"Writing to file '{value}'";

            public static string WrongCredentials() => "Wrong credentials";

            public static string XdoToolNotAvailable() => "xdotool is not available";
        }
    }
}
