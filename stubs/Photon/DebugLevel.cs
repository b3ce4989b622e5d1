// Replacement of the Photon client library: the level of a DebugReturn message.
namespace ExitGames.Client.Photon
{
	public enum DebugLevel
	{
		Error
	}
}
