/*
 * Declares the steps of a browser-like session with the gateway: reading login fields, logging in,
 * setting the ICA client, configuration, authentication, resource lookup and ICA file download.
 * The caller disposes it.
 */
using System;
using Connectors.NetScaler.Helpers.Values;

namespace Connectors.NetScaler.Helpers
{
    public interface IBrowserEmulator : IDisposable
    {
        LoginPageFields GetLoginPageFields();

        LoginResult Login(LoginPageFields loginPageFields);

        bool SetIca(LoginResult loginResult);

        bool ReadConfiguration();

        bool Authenticate();

        IcaResource GetResource(string resourceName);

        string DownloadIcaFile(IcaResource icaResource);
    }
}
