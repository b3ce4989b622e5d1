// Replacement of the Photon client library: the connection's status changes, as OnStatusChanged gets them.
namespace ExitGames.Client.Photon
{
	public enum StatusCode
	{
		Connect,
		Disconnect,
		ExceptionOnConnect,
		SecurityExceptionOnConnect,
		Exception,
		TimeoutDisconnect,
		DisconnectByServer,
		DisconnectByServerLogic,
		DisconnectByServerUserLimit
	}
}
