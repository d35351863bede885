// Stand-in for LoginPi.LoginEnterprise.Contracts (the appliance's contracts, an outside library of the launcher),
// written from its callers and the appliance API that the README lists; the appliance stand-in (stubs/Appliance) shares them.
using System;

namespace LoginPi.LoginEnterprise.Contracts.Runtime
{
    public static class RemoteConnectionTypes
    {
        public const string CitrixDesktopSession = "CitrixDesktopSession";
        public const string CitrixPublishedApp = "CitrixPublishedApp";
    }

    public class Property
    {
        public string PropertyId { get; set; }
        public string Value { get; set; }
    }
}

namespace LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions
{
    public enum UserSessionEvents
    {
        SessionReceived,
        ConnectionFailed,
        ConnectionEnded
    }

    public enum LoginStates
    {
        Pending,
        Connecting,
        Failed,
        Ended,
        LoggedOff,
        Aborted
    }

    public class NewUserSessionEvent
    {
        public UserSessionEvents Event { get; set; }
        public string ExtraInformation { get; set; }
    }

    public class UserSession
    {
        public Guid Id { get; set; }
        public LoginStates LoginState { get; set; }

        public bool IsFinal() => LoginState is LoginStates.Failed or LoginStates.Ended or LoginStates.LoggedOff or LoginStates.Aborted;
    }
}
