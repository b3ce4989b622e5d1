// Replacement of the Photon client library: an event from the server (254 = sender's actor number, 245 = data).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class EventData
	{
		public byte Code { get; set; }

		public Dictionary<byte, object> Parameters { get; set; }

		/// <summary>
		/// The parameter with this key, or null when the event has none.
		/// </summary>
		public object this[byte nKey]
		{
			get
			{
				object tValue;
				Parameters.TryGetValue(nKey, out tValue);
				return tValue;
			}
		}
	}
}
