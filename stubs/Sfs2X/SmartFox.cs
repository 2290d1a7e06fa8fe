// Stands in for the SmartFoxServer 2X client API (Sfs2X): the SmartFox client. It speaks to the game server
// stand-in (stubs/GameServer) over loopback TCP, one JSON message a line, reads on a background thread and
// queues the events for ProcessEvents, which dispatches them on the caller's thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		private readonly Queue<BaseEvent> eventsQueue = new Queue<BaseEvent>();
		private readonly object sync = new object();
		private TcpClient socket;
		private StreamWriter writer;

		public bool IsConnected { get { lock (sync) return writer != null; } }
		public Room LastJoinedRoom { get; set; }

		// Connects in the background; CONNECTION tells the outcome (param "success").
		public void Connect(string host, int port)
		{
			var client = new TcpClient();
			lock (sync) socket = client;
			var thread = new Thread(() => Run(client, host, port));
			thread.IsBackground = true;
			thread.Start();
		}

		// Closes the connection; CONNECTION_LOST follows with reason "manual".
		public void Disconnect()
		{
			if (Close(socket)) Arrived(new SFSEvent(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", "manual" } }));
		}

		public void Send(IRequest request)
		{
			string line = ((BaseRequest)request).Message().ToString(Formatting.None);
			lock (sync)
			{
				if (writer == null) return;
				try
				{
					writer.Write(line + "\n");
				}
				catch (IOException)
				{
				}
			}
		}

		public void ProcessEvents()
		{
			List<BaseEvent> events;
			lock (sync)
			{
				events = new List<BaseEvent>(eventsQueue);
				eventsQueue.Clear();
			}
			foreach (BaseEvent evt in events) Dispatch(evt);
		}

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			lock (sync)
			{
				if (!listeners.ContainsKey(eventType)) listeners[eventType] = new List<EventListenerDelegate>();
				listeners[eventType].Add(listener);
			}
		}

		public void RemoveAllEventListeners()
		{
			lock (sync) listeners.Clear();
		}

		private void Run(TcpClient client, string host, int port)
		{
			StreamReader reader;
			try
			{
				client.Connect(host, port);
				NetworkStream stream = client.GetStream();
				reader = new StreamReader(stream, new UTF8Encoding(false));
				lock (sync)
				{
					if (socket != client) return;
					writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
				}
			}
			catch (Exception e)
			{
				client.Close();
				lock (sync)
				{
					if (socket != client) return;
					socket = null;
				}
				Arrived(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", false }, { "errorMessage", e.Message } }));
				return;
			}
			Arrived(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", true } }));
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null) Arrived(FromMessage(JObject.Parse(line)));
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			if (Close(client)) Arrived(new SFSEvent(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", "unknown" } }));
		}

		// True if this call closed the current connection.
		private bool Close(TcpClient client)
		{
			lock (sync)
			{
				if (client == null || socket != client) return false;
				socket = null;
				writer = null;
			}
			client.Close();
			return true;
		}

		// A server line {"e": type, "p": typed params, "user": {...}, "room": {...}} as the client's event.
		private static BaseEvent FromMessage(JObject msg)
		{
			var args = new Hashtable();
			var p = (ISFSObject)SFSData.FromTyped(msg["p"]).Data;
			foreach (string key in p.GetKeys()) args[key] = p.GetData(key).Data;
			JToken r = msg["room"];
			if (r != null) args["room"] = new Room((int)r["id"]) { IsGame = (bool?)r["isGame"] == true };
			if (r != null && r["vars"] != null) ((Room)args["room"]).Variables = (ISFSObject)SFSData.FromTyped(r["vars"]).Data;
			return new SFSEvent((string)msg["e"], args);
		}

		// The client's state follows the server's answers as they arrive, as the real client does.
		private void Arrived(BaseEvent evt)
		{
			switch (evt.Type)
			{
				case SFSEvent.LOGOUT:
				case SFSEvent.CONNECTION_LOST:
					LastJoinedRoom = null;
					break;
				case SFSEvent.ROOM_JOIN:
					LastJoinedRoom = (Room)evt.Params["room"];
					break;
			}
			lock (sync) eventsQueue.Enqueue(evt);
		}

		private void Dispatch(BaseEvent evt)
		{
			List<EventListenerDelegate> list;
			lock (sync)
			{
				if (!listeners.ContainsKey(evt.Type)) return;
				list = new List<EventListenerDelegate>(listeners[evt.Type]);
			}
			foreach (EventListenerDelegate listener in list) listener(evt);
		}
	}
}
