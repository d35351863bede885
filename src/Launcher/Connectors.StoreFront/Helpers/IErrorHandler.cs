/*
 * Declares the error-reporting contract for the connector. Each method returns an Exception built
 * from its arguments, so a call site can use the result in its own throw statement.
 */
using System;

namespace Connectors.StoreFront.Helpers
{
    public interface IErrorHandler
    {
        Exception ThrowAuthenticationError(string authErrorMsg);

        Exception ThrowDataWasNotFound(string value, string values);

        Exception ThrowFileIOError(string error, string message);

        Exception ThrowNoRequiredData(string message);

        Exception ThrowUnknownValue(string value, string message);

        /// <summary>
        /// Takes only a numeric HTTP status code, with no message text.
        /// </summary>
        Exception ThrowHttpError(int code);

        Exception ThrowWebError(string message);

        Exception ThrowBadFormat(string itemFormat, string expectedFormat);

        Exception ThrowRequiredParameterMissed(string parameter);

        Exception ThrowSecurityProtocolError(string protocol, string defaultValue);
    }
}
