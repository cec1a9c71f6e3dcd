// Stand-in for the redirect driver (a network interception component) that cannot be had here.
// It is not the driver: it records the connections it is handed and passes each request to the
// handler the client registers, as the driver does, so that the Redirector runs.
using System.Collections.Generic;

namespace PCProxyLib
{
	/// <summary>
	/// The calls the driver makes on the client for every connection and request.
	/// </summary>
	public interface IParentalControl
	{
		_ActionType NewReply(int lConnectionID, string bRequestHeader, string bFullRequestURL, string bReplyHeader,
			string bContentType, int lReplyOnly, ref DataContainer pReplyHeader, ref DataContainer pReplyBody,
			ref string bRedirectTo, ref string bStringToStore);

		void ConnectionClosed(int lConnectionID, int lError, string bStringToStore);

		_DataActionType DataBeforeReceive(int lConnectionID, ref DataContainer pData, ref int lTerminateSession,
			int lServerClosed, ref string bStringToStore);

		_DataActionType DataBeforeSend(int lConnectionID, ref DataContainer pData, ref int lTerminateSession,
			ref int lNewBufferToReceive, ref string bStringToStore);

		int NewConnection(int lConnectionID, int lFromEncryption, int lPID, string bProcessName, string bUsername,
			string bDomain, string bIPString, ref int lIP, ref int lPort, ref int lSSL, ref int lProxyModified,
			ref _IProxyType lProxyType, ref int lProxyIP, ref int lProxyPort, ref string pUsername, ref string pPassword,
			string bDNSEntry, ref _FilteringType pFilteringType, ref string bStringToStore);

		_ActionType NewRequest(int lConnectionID, ref DataContainer pHeader, string bHeaderNoPost, string bHost,
			string bURL, string bFullRequest, int lPartialPost, ref string bRedirectTo, ref string bStringToStore);
	}

	/// <summary>
	/// A block of request or reply data; the client only passes it along.
	/// </summary>
	public class DataContainer
	{
	}

	public class DataController
	{
		private class Connection
		{
			public int ProcessId;
			public string Address;
			public int Port;
			public bool Ssl;
		}

		private readonly Dictionary<int, Connection> _connections = new Dictionary<int, Connection>();
		private int _lastConnectionId;

		/// <summary>
		/// The client's handler, called for every connection and request.
		/// </summary>
		public IParentalControl ParentalControl { get; set; }

		public void GetConnectionInfo(int lConnectionID, out int processId, out string protocolName, out string address,
			out string note, out int socket, out string protocolOption, out int port, out int ssl)
		{
			Connection connection;
			lock (_connections)
			{
				_connections.TryGetValue(lConnectionID, out connection);
			}
			connection = connection ?? new Connection();
			processId = connection.ProcessId;
			protocolName = connection.Ssl ? "HTTPS" : "HTTP";
			address = connection.Address;
			note = string.Empty;
			socket = lConnectionID;
			protocolOption = string.Empty;
			port = connection.Port;
			ssl = connection.Ssl ? 1 : 0;
		}

		/// <summary>
		/// Plays the driver for one request of a process: records its connection, tells the handler
		/// of the connection and then of the request, and returns what the handler decided.
		/// </summary>
		public _ActionType Request(int processId, string address, int port, bool ssl, string host, string url, out string redirectTo)
		{
			int id;
			lock (_connections)
			{
				id = ++_lastConnectionId;
				_connections[id] = new Connection { ProcessId = processId, Address = address, Port = port, Ssl = ssl };
			}

			int ip = 0, lSsl = ssl ? 1 : 0, proxyModified = 0, proxyIp = 0, proxyPort = 0;
			var proxyType = _IProxyType.iptNone;
			var filteringType = _FilteringType.ftNothing;
			string userName = null, password = null, stringToStore = null;
			ParentalControl.NewConnection(id, lSsl, processId, string.Empty, string.Empty, string.Empty, address, ref ip,
				ref port, ref lSsl, ref proxyModified, ref proxyType, ref proxyIp, ref proxyPort, ref userName, ref password,
				host, ref filteringType, ref stringToStore);

			var header = new DataContainer();
			redirectTo = null;
			string fullRequest = (ssl ? "https://" : "http://") + host + url;
			return ParentalControl.NewRequest(id, ref header, "GET " + url + " HTTP/1.1\r\nHost: " + host + "\r\n\r\n", host,
				url, fullRequest, 0, ref redirectTo, ref stringToStore);
		}
	}
}
