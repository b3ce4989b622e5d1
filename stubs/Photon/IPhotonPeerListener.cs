// Replacement of the Photon client library: what a LiteLobbyPeer tells its owner, on the owner's thread.
namespace ExitGames.Client.Photon
{
	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);

		void OnEvent(EventData photonEvent);

		void OnOperationResponse(OperationResponse operationResponse);

		void OnStatusChanged(StatusCode statusCode);
	}
}
