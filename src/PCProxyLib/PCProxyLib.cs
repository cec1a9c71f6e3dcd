/*
 * Declares enums with explicit integer values for data actions, proxy types, filtering actions,
 * filtering modes and table identifiers.
 */
namespace PCProxyLib
{
	/// <summary>
	/// Each member is numbered explicitly, so reordering members leaves their integer values
	/// unchanged.
	/// </summary>
	public enum _DataActionType {
		naAllowData = 0,
		naDataChanged = 1
	}

	public enum _IProxyType {
		iptHTTP = 0,
		iptHTTPConnect = 1,
		iptHTTPConnectSSL = 2,
		iptHTTPHybrid = 3,
		iptHTTPHybridSSL = 4,
		iptSocks4 = 5,
		iptSocks5 = 6,
		iptHTTPSSL = 7,
		iptSocks5TCPUDP = 8,
		iptRedirect = 9,
		iptRedirectBypass = 10,
		iptSSLSubst = 11,
		iptNone = 12
	}

	/// <summary>
	/// Values run from 0 to 16 without gaps, but casting any other integer still compiles and gives
	/// an unnamed value.
	/// </summary>
	public enum _ActionType {
		atNothing = 0,
		atBlock = 1,
		atRedirect = 2,
		atModifiedHeader = 3,
		atModifyBody = 4,
		atModifyBodyAndHeader = 5,
		atHTMLInString = 6,
		atDontDoParental = 7,
		atDontProcessPost = 8,
		atDontDoParentalAndDontProcessPost = 9,
		atSkip = 10,
		atModifyBodySDKAdjustHeader = 11,
		atBuildButDontAggregate = 12,
		atDefer = 13,
		atModifyDontProcessPostPayload = 14,
		atDontDoParentalAndDontProcessPostModify = 15,
		atWaitForCategory = 16
	}

	public enum _FilteringType {
		ftNothing = 0,
		ftNothingDisableParental = 1,
		ftDataOnly = 2,
		ftParentalOnly = 3,
		ftParentalTextOnly = 4,
		ftDataAndParental = 5,
		ftParentalOnlyMinimal = 6
	}

	/// <summary>
	/// Application, port and IP tables each have an Inv variant, and the set repeats for UDP
	/// (11–16) and TCPI (17–22).
	/// </summary>
	public enum _Tables {
		dtApplication = 0,
		dtPort = 1,
		dtIP = 2,
		dtApplicationInv = 3,
		dtPortInv = 4,
		dtIPInv = 5,
		dtSSLApps = 6,
		dtFlags = 7,
		dtProxy = 8,
		dtHardExclude = 9,
		dtHardInclude = 10,
		dtApplicationUDP = 11,
		dtPortUDP = 12,
		dtIPUDP = 13,
		dtApplicationInvUDP = 14,
		dtPortInvUDP = 15,
		dtIPInvUDP = 16,
		dtApplicationTCPI = 17,
		dtPortTCPI = 18,
		dtIPTCPI = 19,
		dtApplicationInvTCPI = 20,
		dtPortInvTCPI = 21,
		dtIPInvTCPI = 22,
		dtProxyApps = 23,
		dtFileDownload = 24,
		dtFieldsExclusion = 25
	}
}
