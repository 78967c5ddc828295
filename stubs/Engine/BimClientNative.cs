// Stand-in for the host's native BIM client library behind Pelvira.Bim.Gate: a connection to the
// BIM server (the host's server program; its stand-in is stubs/BimServer) over TCP, in which each
// request and each answer is a list of strings (BimServerProtocol): the request's name and its
// values; the answer "ok" and its values, or "error" and the server's reason. Progress messages
// of the server ("progress" and the text) come before the answer. The connection also keeps the
// script that the client set, which the client serializes itself. Compiled into the core.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Pelvira.Engine
{
	/// <summary>The messages between the BIM client and server: the count of strings, then each string.</summary>
	public static class BimServerProtocol
	{
		public static void Send(Stream stream, params string[] parts)
		{
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(parts.Length);
			foreach (string part in parts)
				writer.Write(part ?? "");
			writer.Flush();
		}

		/// <summary>The next message; null at the end of the stream.</summary>
		public static string[] Receive(Stream stream)
		{
			try
			{
				BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
				string[] parts = new string[reader.ReadInt32()];
				for (int i = 0; i < parts.Length; i++)
					parts[i] = reader.ReadString();
				return parts;
			}
			catch (EndOfStreamException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
		}
	}

	internal static unsafe class NativeBimClient
	{
		private sealed class Connection
		{
			public TcpClient Client;
			public string Script;
		}

		/// <summary>Connects to the server (this machine where the host is empty); zero where it cannot.</summary>
		internal static UIntPtr Connect(string host, int port, out bool remote)
		{
			remote = false;
			Connection connection = new Connection { Client = new TcpClient() };
			try
			{
				connection.Client.Connect(string.IsNullOrEmpty(host) ? "localhost" : host, port);
			}
			catch (SocketException)
			{
				return UIntPtr.Zero;
			}
			UIntPtr socket = (UIntPtr)NativeObjects.New<byte>(connection);
			string[] answer = Request(socket, null, "connect");
			if (answer == null || answer[0] != "ok")
			{
				Disconnect(socket);
				return UIntPtr.Zero;
			}
			remote = answer[1] == "remote";
			return socket;
		}

		internal static void Disconnect(UIntPtr socket)
		{
			Connection connection = (Connection)NativeObjects.Get((void*)socket);
			if (connection == null)
				return;
			if (connection.Client.Connected)
				BimServerProtocol.Send(connection.Client.GetStream(), "bye");
			connection.Client.Close();
			NativeObjects.Release((void*)socket);
		}

		/// <summary>The script that the client set on the connection; null before one is set.</summary>
		internal static string GetScript(UIntPtr socket)
		{
			Connection connection = (Connection)NativeObjects.Get((void*)socket);
			return connection == null ? null : connection.Script;
		}

		internal static void SetScript(UIntPtr socket, string script)
		{
			((Connection)NativeObjects.Get((void*)socket)).Script = script;
		}

		/// <summary>
		/// Sends a request and gives the server's answer, handing its progress messages to the
		/// callback; null where the connection is closed or broken.
		/// </summary>
		internal static string[] Request(UIntPtr socket, Action<string> progress, params string[] request)
		{
			Connection connection = (Connection)NativeObjects.Get((void*)socket);
			if (connection == null || !connection.Client.Connected)
				return null;
			NetworkStream stream = connection.Client.GetStream();
			BimServerProtocol.Send(stream, request);
			string[] answer;
			while ((answer = BimServerProtocol.Receive(stream)) != null && answer[0] == "progress")
				if (progress != null)
					progress(answer[1]);
			return answer;
		}
	}
}
