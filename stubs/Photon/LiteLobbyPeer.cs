// Replacement of the Photon client library: a peer of a LiteLobby server, over TCP (frames in Protocol.cs).
//
// A background thread connects and queues whatever arrives; operations are packed when called
// and wait until SendOutgoingCommands; DispatchIncomingCommands and Service hand status changes,
// responses and events to the listener on the caller's thread, in the order they came.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
	public class LiteLobbyPeer
	{
		private IPhotonPeerListener pListener;
		private readonly object pLock = new object();
		private Queue<object> pIncoming = new Queue<object>();
		private List<byte[]> pOutgoing = new List<byte[]>();
		private TcpClient pClient;
		private NetworkStream pStream;
		private bool pClosed;
		private Stopwatch pClock = Stopwatch.StartNew();
		private long pTimeOffset;

		public LiteLobbyPeer(IPhotonPeerListener nListener)
		{
			pListener = nListener;
		}

		/// <summary>
		/// The server's clock in ms, from the time stamp of the last frame that came and the time
		/// since.
		/// </summary>
		public int ServerTimeInMilliSeconds
		{
			get { return (int)(pClock.ElapsedMilliseconds + Interlocked.Read(ref pTimeOffset)); }
		}

		/// <summary>
		/// Connects to "host:port" on a background thread; the listener hears Connect, or
		/// ExceptionOnConnect when it can't.
		/// </summary>
		public void Connect(string nAddress, string nApp)
		{
			int tColon = nAddress.LastIndexOf(':');
			string tHost = nAddress.Substring(0, tColon);
			int tPort = int.Parse(nAddress.Substring(tColon + 1));
			Thread tThread = new Thread(() => Run(tHost, tPort));
			tThread.IsBackground = true;
			tThread.Name = "LiteLobbyPeer " + nAddress;
			tThread.Start();
		}

		private void Run(string nHost, int nPort)
		{
			TcpClient tClient = new TcpClient();
			try
			{
				tClient.NoDelay = true;
				tClient.Connect(nHost, nPort);
			}
			catch (Exception e)
			{
				tClient.Close();
				lock (pLock)
				{
					if (!pClosed)
					{
						pIncoming.Enqueue(e.Message);
						pIncoming.Enqueue(StatusCode.ExceptionOnConnect);
					}
				}
				return;
			}
			NetworkStream tStream;
			lock (pLock)
			{
				if (pClosed)
				{
					tClient.Close();
					return;
				}
				pClient = tClient;
				pStream = tStream = tClient.GetStream();
				pIncoming.Enqueue(StatusCode.Connect);
			}
			try
			{
				Frame tFrame;
				while ((tFrame = Protocol.Read(tStream)) != null)
				{
					Interlocked.Exchange(ref pTimeOffset, tFrame.Time - pClock.ElapsedMilliseconds);
					lock (pLock)
					{
						if (tFrame.Kind == Protocol.Response)
						{
							pIncoming.Enqueue(new OperationResponse { OperationCode = tFrame.Code, Parameters = tFrame.Parameters });
						}
						else if (tFrame.Kind == Protocol.Event)
						{
							pIncoming.Enqueue(new EventData { Code = tFrame.Code, Parameters = tFrame.Parameters });
						}
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			lock (pLock)
			{
				// the server ended it (we did not)
				if (!pClosed)
				{
					pClosed = true;
					pClient.Close();
					pIncoming.Enqueue(StatusCode.Exception);
					pIncoming.Enqueue(StatusCode.Disconnect);
				}
			}
		}

		/// <summary>
		/// Sends what is queued and closes the connection; the next Service or
		/// DispatchIncomingCommands tells the listener Disconnect.
		/// </summary>
		public void Disconnect()
		{
			SendOutgoingCommands();
			lock (pLock)
			{
				if (!pClosed)
				{
					pClosed = true;
					if (pClient != null)
					{
						pClient.Close();
					}
					pIncoming.Enqueue(StatusCode.Disconnect);
				}
			}
		}

		/// <summary>
		/// Ends the background thread (by closing its connection) without telling the listener.
		/// </summary>
		public void StopThread()
		{
			lock (pLock)
			{
				pClosed = true;
				if (pClient != null)
				{
					pClient.Close();
				}
			}
		}

		public void Service()
		{
			SendOutgoingCommands();
			while (DispatchIncomingCommands())
			{
			}
		}

		/// <summary>
		/// Sends the operations queued since the last call; before the connection is up they stay
		/// queued.
		/// </summary>
		public void SendOutgoingCommands()
		{
			NetworkStream tStream;
			List<byte[]> tFrames;
			lock (pLock)
			{
				if (pStream == null || pClosed || pOutgoing.Count == 0)
				{
					return;
				}
				tStream = pStream;
				tFrames = pOutgoing;
				pOutgoing = new List<byte[]>();
			}
			try
			{
				foreach (byte[] tBytes in tFrames)
				{
					tStream.Write(tBytes, 0, tBytes.Length);
				}
			}
			catch (IOException)
			{
				// the reader thread sees the connection go and says so
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Gives the listener the oldest thing that came; true when more wait.
		/// </summary>
		public bool DispatchIncomingCommands()
		{
			object tItem;
			lock (pLock)
			{
				if (pIncoming.Count == 0)
				{
					return false;
				}
				tItem = pIncoming.Dequeue();
			}
			if (tItem is StatusCode)
			{
				pListener.OnStatusChanged((StatusCode)tItem);
			}
			else if (tItem is OperationResponse)
			{
				pListener.OnOperationResponse((OperationResponse)tItem);
			}
			else if (tItem is EventData)
			{
				pListener.OnEvent((EventData)tItem);
			}
			else
			{
				pListener.DebugReturn(DebugLevel.Error, (string)tItem);
			}
			lock (pLock)
			{
				return pIncoming.Count > 0;
			}
		}

		/// <summary>
		/// Joins the lobby room of that name; answered by 255 (254 = actor number), then event 252
		/// with the lobby's rooms and their counts.
		/// </summary>
		public void OpJoin(string nLobby)
		{
			Frame tFrame = NewRequest(Protocol.OpJoin);
			tFrame.Parameters[Protocol.Room] = nLobby;
			Queue(tFrame);
		}

		/// <summary>
		/// Leaves the lobby for the room of that name (opened when it is not there); answered by 255
		/// (254 = actor number).
		/// </summary>
		public void OpJoinFromLobby(string nRoom, string nLobby, Hashtable nProps, bool nBroadcast)
		{
			Frame tFrame = NewRequest(Protocol.OpJoin);
			tFrame.Parameters[Protocol.Room] = nRoom;
			tFrame.Parameters[Protocol.Lobby] = nLobby;
			Queue(tFrame);
		}

		/// <summary>
		/// Leaves the room; answered by 254.
		/// </summary>
		public void OpLeave()
		{
			Queue(NewRequest(Protocol.OpLeave));
		}

		/// <summary>
		/// Sends the data to the room's other actors as event nCode. All of it goes by TCP, so
		/// reliable or not makes no difference.
		/// </summary>
		public void OpRaiseEvent(byte nCode, Hashtable nData, bool nReliable)
		{
			Frame tFrame = NewRequest(Protocol.OpRaiseEvent);
			tFrame.Parameters[Protocol.EventCode] = nCode;
			tFrame.Parameters[Protocol.Data] = nData;
			Queue(tFrame);
		}

		private Frame NewRequest(byte nCode)
		{
			Frame tFrame = new Frame();
			tFrame.Kind = Protocol.Request;
			tFrame.Code = nCode;
			return tFrame;
		}

		private void Queue(Frame nFrame)
		{
			lock (pLock)
			{
				pOutgoing.Add(Protocol.Pack(nFrame));
			}
		}
	}
}
