// Replacement of the Photon client library: the wire format, shared by LiteLobbyPeer and the server stand-in.
//
// A frame is an int32 length, then that many bytes: kind (byte), code (byte), the server's time in
// ms (int32), a count of parameters (int32) and each parameter as a byte key and a value. A value is
// a type tag and its data; the types carried are null, bool, byte, int, long, float, string,
// float[] and System.Collections.Hashtable (keys and values are values too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
	public class Frame
	{
		public byte Kind;
		public byte Code;
		public int Time;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
	}

	public static class Protocol
	{
		// frame kinds
		public const byte Request = 0;
		public const byte Response = 1;
		public const byte Event = 2;

		// operation codes
		public const byte OpJoin = 255;
		public const byte OpLeave = 254;
		public const byte OpRaiseEvent = 253;

		// parameter keys
		public const byte Room = 1;
		public const byte Lobby = 2;
		public const byte EventCode = 3;
		public const byte Data = 245;
		public const byte Actor = 254;

		const byte tNull = 0, tBool = 1, tByte = 2, tInt = 3, tLong = 4, tFloat = 5, tString = 6, tFloats = 7, tHashtable = 8;

		public static void Write(Stream nStream, Frame nFrame)
		{
			byte[] tBytes = Pack(nFrame);
			nStream.Write(tBytes, 0, tBytes.Length);
		}

		/// <summary>
		/// The frame as it goes on the wire, length first.
		/// </summary>
		public static byte[] Pack(Frame nFrame)
		{
			MemoryStream tBody = new MemoryStream();
			BinaryWriter tW = new BinaryWriter(tBody, Encoding.UTF8);
			tW.Write(nFrame.Kind);
			tW.Write(nFrame.Code);
			tW.Write(nFrame.Time);
			tW.Write(nFrame.Parameters.Count);
			foreach (KeyValuePair<byte, object> tPair in nFrame.Parameters)
			{
				tW.Write(tPair.Key);
				WriteValue(tW, tPair.Value);
			}
			tW.Flush();
			byte[] tBytes = new byte[4 + tBody.Length];
			BitConverter.GetBytes((int)tBody.Length).CopyTo(tBytes, 0);
			Array.Copy(tBody.GetBuffer(), 0, tBytes, 4, tBody.Length);
			return tBytes;
		}

		/// <summary>
		/// The next frame, or null when the stream has ended.
		/// </summary>
		public static Frame Read(Stream nStream)
		{
			byte[] tLen = new byte[4];
			if (nStream.ReadAtLeast(tLen, 4, false) < 4)
			{
				return null;
			}
			byte[] tBytes = new byte[BitConverter.ToInt32(tLen, 0)];
			if (nStream.ReadAtLeast(tBytes, tBytes.Length, false) < tBytes.Length)
			{
				return null;
			}
			BinaryReader tR = new BinaryReader(new MemoryStream(tBytes), Encoding.UTF8);
			Frame tFrame = new Frame();
			tFrame.Kind = tR.ReadByte();
			tFrame.Code = tR.ReadByte();
			tFrame.Time = tR.ReadInt32();
			int tCount = tR.ReadInt32();
			for (int i = 0; i < tCount; i++)
			{
				byte tKey = tR.ReadByte();
				tFrame.Parameters[tKey] = ReadValue(tR);
			}
			return tFrame;
		}

		static void WriteValue(BinaryWriter nW, object nValue)
		{
			if (nValue == null)
			{
				nW.Write(tNull);
			}
			else if (nValue is bool)
			{
				nW.Write(tBool);
				nW.Write((bool)nValue);
			}
			else if (nValue is byte)
			{
				nW.Write(tByte);
				nW.Write((byte)nValue);
			}
			else if (nValue is int)
			{
				nW.Write(tInt);
				nW.Write((int)nValue);
			}
			else if (nValue is long)
			{
				nW.Write(tLong);
				nW.Write((long)nValue);
			}
			else if (nValue is float)
			{
				nW.Write(tFloat);
				nW.Write((float)nValue);
			}
			else if (nValue is string)
			{
				nW.Write(tString);
				nW.Write((string)nValue);
			}
			else if (nValue is float[])
			{
				float[] tFloatsValue = (float[])nValue;
				nW.Write(tFloats);
				nW.Write(tFloatsValue.Length);
				foreach (float f in tFloatsValue)
				{
					nW.Write(f);
				}
			}
			else if (nValue is Hashtable)
			{
				Hashtable tHash = (Hashtable)nValue;
				nW.Write(tHashtable);
				nW.Write(tHash.Count);
				foreach (DictionaryEntry tEntry in tHash)
				{
					WriteValue(nW, tEntry.Key);
					WriteValue(nW, tEntry.Value);
				}
			}
			else
			{
				throw new ArgumentException("cannot send a " + nValue.GetType());
			}
		}

		static object ReadValue(BinaryReader nR)
		{
			byte tType = nR.ReadByte();
			switch (tType)
			{
				case tNull: return null;
				case tBool: return nR.ReadBoolean();
				case tByte: return nR.ReadByte();
				case tInt: return nR.ReadInt32();
				case tLong: return nR.ReadInt64();
				case tFloat: return nR.ReadSingle();
				case tString: return nR.ReadString();
				case tFloats:
					float[] tFloatsValue = new float[nR.ReadInt32()];
					for (int i = 0; i < tFloatsValue.Length; i++)
					{
						tFloatsValue[i] = nR.ReadSingle();
					}
					return tFloatsValue;
				case tHashtable:
					int tCount = nR.ReadInt32();
					Hashtable tHash = new Hashtable();
					for (int i = 0; i < tCount; i++)
					{
						object tKey = ReadValue(nR);
						tHash[tKey] = ReadValue(nR);
					}
					return tHash;
			}
			throw new InvalidDataException("unknown type tag " + tType);
		}
	}
}
