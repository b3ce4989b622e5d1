// Replacement of the Photon client library: the server's answer to an operation (255 join, 254 leave).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class OperationResponse
	{
		public byte OperationCode { get; set; }

		public Dictionary<byte, object> Parameters { get; set; }

		/// <summary>
		/// The parameter with this key, or null when the response has none.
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
