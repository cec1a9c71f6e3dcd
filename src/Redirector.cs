/*
 * Callback object for the PCProxyLib proxy that decides, for each request, whether to let it
 * through or redirect it. NewConnection sets parental filtering on each connection, and NewReply,
 * DataBeforeReceive and DataBeforeSend pass everything unchanged. NewRequest applies the rules:
 * cashout calls to the API domain are processed, and remaining user time or a whitelist match lets
 * requests pass. A blacklisted host opened by the logged-on Windows user triggers the time-is-up
 * popup and a redirect. Any exception inside NewRequest lets the request through.
 */
using System;
using System.Security.Policy;

using System.Windows;
using AftermathClient.HelperClasses;
using AftermathClient.Business;
using RestSharp;

namespace AftermathClient
{
    public class Redirector : PCProxyLib.IParentalControl
    {
        private PCProxyLib.DataController _dt;

        public Redirector(PCProxyLib.DataController dt)
        {
            _dt = dt;
        }

        public PCProxyLib._ActionType NewReply(int lConnectionID, String bRequestHeader, 
            String bFullRequestURL, String bReplyHeader, String bContentType,
            int lReplyOnly, ref PCProxyLib.DataContainer pReplyHeader, ref PCProxyLib.DataContainer pReplyBody,
            ref String bRedirectTo, ref String bStringToStore)
        {
            return ( PCProxyLib._ActionType.atSkip );
        }

        public void ConnectionClosed(int lConnectionID, int lError, String bStringToStore)
        {
        }

        public PCProxyLib._DataActionType DataBeforeReceive(int lConnectionID, ref PCProxyLib.DataContainer pData,
            ref int lTerminateSession, int lServerClosed, ref String bStringToStore)
        {
            return ( PCProxyLib._DataActionType.naAllowData );
        }

        public PCProxyLib._DataActionType DataBeforeSend(int lConnectionID, ref PCProxyLib.DataContainer pData,
            ref int lTerminateSession, ref int lNewBufferToReceive, ref String bStringToStore)
        {
            return ( PCProxyLib._DataActionType.naAllowData );
        }

        public int NewConnection(int lConnectionID, int lFromEncryption, int lPID, String bProcessName, String bUsername, 
            String bDomain, String bIPString,
            ref int lIP, ref int lPort, ref int lSSL, ref int lProxyModified, ref PCProxyLib._IProxyType lProxyType, 
            ref int lProxyIP, ref int lProxyPort, ref String pUsername, ref String pPassword, String bDNSEntry,
            ref PCProxyLib._FilteringType pFilteringType, ref String bStringToStore)
        {
            // Every connection gets ftParentalOnly filtering and the return value 1, whatever the
            // process or address.
            pFilteringType = PCProxyLib._FilteringType.ftParentalOnly;

            return ( 1 );
        }

        public PCProxyLib._ActionType NewRequest(int lConnectionID, ref PCProxyLib.DataContainer pHeader, String bHeaderNoPost,
            String bHost, String bURL, String bFullRequest, int lPartialPost, ref String bRedirectTo, ref String bStringToStore)
        {
            try
            {
                var action = PCProxyLib._ActionType.atSkip;

                if (GlobalVariables.CurrentLoggedOnUser == null)
                {
                    return (action); // If User is null... Let them in...
                }

                if (bHost == null)
                {
                    return (action);
                }

                var hostToLower = bHost.ToLowerInvariant();

                // leave if inside API_DOMAIN
                if (IsApiHost(hostToLower) && bFullRequest.IndexOf("/cashout?") >= 0)
                {
                    CommonRoutines.ProcessGameParameters(bFullRequest);
                    return (PCProxyLib._ActionType.atSkip);
                }
                
                // MUST do this switch FIRST!...
                if (GlobalVariables.UserTime > TimeSpan.Zero)
                {
                    return (action);
                }

                // With no time left, other API-domain traffic still passes.
                if (IsApiHost(hostToLower) && bFullRequest.IndexOf("/cashout?") < 0)
                {
                    return (action);
                }

                //Check Whitelist to see if we can let things thru...
                if (GlobalVariables.Whitelist != null)
                {
                    foreach (var whitelistItem in GlobalVariables.Whitelist)
                    {
                        // Both tests are plain substring searches: the host must contain the
                        // entry's host, and the full request must contain host followed by url, so
                        // an entry with an empty url only needs its host to appear in both
                        // strings.
                        if ((hostToLower.IndexOf(whitelistItem.host) >= 0) && (bFullRequest.IndexOf(whitelistItem.host + whitelistItem.url) >= 0))
                        {
                            return (action);
                        }
                    }
                }

                int processID;
                string protocolName;
                string addr;
                string note;

                string protocolOption;
                int port;
                int lSocket, bContinue;

                _dt.GetConnectionInfo(lConnectionID, out processID, out protocolName, out addr, out note, out lSocket, out protocolOption, out port, out bContinue);

                string redirectProtocol = bContinue != 0 ? "https://" : "http://";
                
                // now check the blacklist
                var redirectContent = string.Empty;
                foreach (var blacklist in GlobalVariables.CurrentLoggedOnUser.Blacklist)
                {
                    if (hostToLower.IndexOf(blacklist.url) >= 0)
                    {
                        // Is this process owned by our user?
                        // Must do AFTER app has logged on user...
                        var domainName = CommonRoutines.GetProcessOwner(processID);

                        // Requests from processes owned by another Windows account are let through
                        // even when their host is blacklisted.
                        if (domainName != GlobalVariables.CurrentLoggedOnUser.WindowsUserName)
                        {
                            // If not for our user... leave the app alone...
                            return (action);
                        }

                        //Using the Dispatcher will make the popup occur on the main thread making the popup stable...
                        CommonRoutines.ShowTimeIsUpPopupDispatcher(blacklist.url);

                        redirectContent = CommonRoutines.GetGameRedirectionString(bFullRequest);

                        bRedirectTo = CommonRoutines.AddPrefix(redirectContent, redirectProtocol);
                        return PCProxyLib._ActionType.atRedirect;
                    }
                }
                // let url go
                return (action);
            }
            catch (Exception ex)
            {
                return (PCProxyLib._ActionType.atSkip);
            }
        }

        private static bool IsApiHost(string host)
        {
            string domain = GlobalVariables.API_DOMAIN;
            if (string.IsNullOrEmpty(domain))
                return false;

            var name = host.Trim().TrimEnd('.');
            var colon = name.LastIndexOf(':');
            if (colon > 0 && name.IndexOf(':') == colon && domain.IndexOf(':') < 0)
                name = name.Substring(0, colon);

            return name.Equals(domain, StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
        }
    }
}
