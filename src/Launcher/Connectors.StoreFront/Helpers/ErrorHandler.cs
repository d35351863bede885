/*
 * Builds, but never throws, the exceptions that the StoreFront connector raises, pairing a
 * standard .NET exception type with a message formatted by TextResources.StoreFrontConnector.
 * Callers write throw _errorHandler.ThrowX(...), so the throw stays at the call site, where the
 * compiler treats it as ending that code path.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using Launcher.Resources;

namespace Connectors.StoreFront.Helpers
{
    public class ErrorHandler : IErrorHandler
    {
        public Exception ThrowAuthenticationError(string authErrorMsg)
        {
            // The message passes through unchanged, unlike every other method here, which formats
            // its arguments through TextResources first.
            return new AuthenticationException(authErrorMsg);
        }

        public Exception ThrowDataWasNotFound(string value, string values)
        {
            return new InvalidOperationException(TextResources.StoreFrontConnector.NotFoundRequiredValue(value, values));
        }

        public Exception ThrowUnknownValue(string value, string message)
        {
            return new InvalidOperationException(TextResources.StoreFrontConnector.UnknownValue(value, message));
        }

        public Exception ThrowHttpError(int code)
        {
            return new WebException(TextResources.StoreFrontConnector.HttpError(code));
        }

        public Exception ThrowWebError(string message)
        {
            return new WebException(TextResources.StoreFrontConnector.WebError(message));
        }

        public Exception ThrowNoRequiredData(string message)
        {
            // The parameter name is null, so the exception carries only the message.
            // ThrowRequiredParameterMissed instead names the missing parameter in both the name
            // and the message.
            return new ArgumentNullException(null, TextResources.StoreFrontConnector.NoRequiredData(message));
        }

        public Exception ThrowFileIOError(string error, string message)
        {
            return new IOException(TextResources.StoreFrontConnector.IOError(error, message));
        }

        public Exception ThrowBadFormat(string itemFormat, string expectedFormat)
        {
            return new InvalidOperationException(TextResources.StoreFrontConnector.BadFormat(itemFormat, expectedFormat));
        }

        public Exception ThrowRequiredParameterMissed(string parameter)
        {
            return new ArgumentNullException(parameter, TextResources.StoreFrontConnector.RequiredParameterNotSpecified(parameter));
        }

        public Exception ThrowSecurityProtocolError(string protocol, string defaultValue)
        {
            return new InvalidOperationException(TextResources.StoreFrontConnector.SecurityProtocolError(protocol, defaultValue));
        }
    }
}
