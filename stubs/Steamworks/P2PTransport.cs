// Stand-in for the Steam P2P transport: messages between the instances on this machine over loopback UDP.
// Each instance binds 127.0.0.1:SteamSettings.PortOf(its id). Reliable messages (and any message over one
// datagram) are cut into numbered datagrams that are acknowledged, resent and delivered in order.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Steamworks
{
	internal static class P2PTransport
	{
		const byte KData = 0, KUnreliable = 1, KAck = 2, KPing = 3, KPong = 4;
		const byte First = 1, Last = 2;
		const int DataHeader = 26; // kind, sender, epoch, seq, base, channel, flags
		const int Chunk = 60000, Window = 512 * 1024, ResendMs = 200, PingMs = 1000;

		class Outgoing { public uint seq; public byte[] dgram; public long sent; }

		class Peer
		{
			public ulong id;
			public IPEndPoint ep;
			public bool open, requested;
			public long opened, lastHeard, lastPing;
			public readonly List<(int channel, byte[] data)> held = new List<(int, byte[])>();
			public readonly uint epoch = (uint)Random.Shared.Next(1, int.MaxValue);
			public uint nextSeq;
			public int inFlight;
			public readonly SortedDictionary<uint, Outgoing> unacked = new SortedDictionary<uint, Outgoing>();
			public readonly Queue<Outgoing> pending = new Queue<Outgoing>();
			public uint recvEpoch, recvNext;
			public bool assembling;
			public readonly Dictionary<uint, byte[]> early = new Dictionary<uint, byte[]>();
			public readonly MemoryStream partial = new MemoryStream();
		}

		static Socket socket;
		static Thread thread;
		static volatile bool running;
		static ulong self;
		static readonly object gate = new object();
		static readonly Dictionary<ulong, Peer> peers = new Dictionary<ulong, Peer>();
		static readonly Dictionary<int, Queue<(ulong from, byte[] data)>> inbox = new Dictionary<int, Queue<(ulong, byte[])>>();

		static long Now => Environment.TickCount64;
		static long TimeoutMs => (long)(SteamSettings.P2PTimeoutSeconds * 1000);

		public static bool Start(ulong id)
		{
			if (running) return true;
			try
			{
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				socket.ReceiveBufferSize = 4 << 20;
				socket.SendBufferSize = 4 << 20;
				socket.Bind(new IPEndPoint(IPAddress.Loopback, SteamSettings.PortOf(id)));
			}
			catch (SocketException e)
			{
				Console.Error.WriteLine("Steam stand-in: cannot bind UDP port " + SteamSettings.PortOf(id) + ": " + e.Message);
				socket?.Close();
				socket = null;
				return false;
			}
			self = id;
			running = true;
			thread = new Thread(Run) { IsBackground = true, Name = "Steam P2P" };
			thread.Start();
			return true;
		}

		public static void Stop()
		{
			if (!running) return;
			running = false;
			thread.Join(1000);
			socket.Close();
			socket = null;
			lock (gate) { peers.Clear(); inbox.Clear(); }
		}

		public static bool Send(ulong to, byte[] data, uint length, EP2PSend type, int channel)
		{
			if (!running || to == 0) return false;
			int len = (int)Math.Min(length, (uint)data.Length);
			lock (gate)
			{
				Peer p = GetPeer(to);
				Open(p);
				// Unreliable messages up to 60000 bytes go as one datagram, and larger ones
				// quietly take the reliable path; Steam limits unreliable sends to 1200 bytes.
				if (type == EP2PSend.k_EP2PSendUnreliable && len <= Chunk)
				{
					byte[] d = new byte[13 + len];
					d[0] = KUnreliable;
					BinaryPrimitives.WriteUInt64LittleEndian(d.AsSpan(1), self);
					BinaryPrimitives.WriteInt32LittleEndian(d.AsSpan(9), channel);
					Buffer.BlockCopy(data, 0, d, 13, len);
					SendTo(d, p.ep);
					return true;
				}
				int off = 0;
				do
				{
					int n = Math.Min(Chunk, len - off);
					byte[] d = new byte[DataHeader + n];
					d[0] = KData;
					BinaryPrimitives.WriteUInt64LittleEndian(d.AsSpan(1), self);
					BinaryPrimitives.WriteUInt32LittleEndian(d.AsSpan(9), p.epoch);
					BinaryPrimitives.WriteUInt32LittleEndian(d.AsSpan(13), p.nextSeq);
					BinaryPrimitives.WriteInt32LittleEndian(d.AsSpan(21), channel);
					d[25] = (byte)((off == 0 ? First : 0) | (off + n == len ? Last : 0));
					Buffer.BlockCopy(data, off, d, DataHeader, n);
					p.pending.Enqueue(new Outgoing { seq = p.nextSeq++, dgram = d });
					off += n;
				} while (off < len);
				Pump(p);
			}
			return true;
		}

		public static bool Available(int channel, out uint size)
		{
			lock (gate)
			{
				bool any = inbox.TryGetValue(channel, out var q) && q.Count > 0;
				size = any ? (uint)q.Peek().data.Length : 0;
				return any;
			}
		}

		public static bool Read(byte[] dest, uint destSize, out uint size, out CSteamID from, int channel)
		{
			lock (gate)
			{
				size = 0;
				from = new CSteamID(0);
				if (!inbox.TryGetValue(channel, out var q) || q.Count == 0) return false;
				var (id, data) = q.Dequeue();
				Buffer.BlockCopy(data, 0, dest, 0, (int)Math.Min(Math.Min(destSize, (uint)dest.Length), (uint)data.Length));
				size = (uint)data.Length;
				from = new CSteamID(id);
				return true;
			}
		}

		public static bool Accept(ulong id)
		{
			if (id == 0) return false;
			lock (gate) Open(GetPeer(id));
			return true;
		}

		public static bool Close(ulong id)
		{
			lock (gate)
			{
				if (!peers.TryGetValue(id, out Peer p)) return false;
				bool was = p.open;
				p.open = p.requested = false;
				p.held.Clear();
				foreach (int ch in inbox.Keys.ToList())
					inbox[ch] = new Queue<(ulong, byte[])>(inbox[ch].Where(m => m.from != id));
				return was;
			}
		}

		public static bool State(ulong id, out P2PSessionState_t state)
		{
			state = default;
			lock (gate)
			{
				if (!peers.TryGetValue(id, out Peer p) || !p.open) return false;
				bool heard = p.lastHeard > p.opened;
				state.m_bConnectionActive = (byte)(heard ? 1 : 0);
				state.m_bConnecting = (byte)(heard ? 0 : 1);
				return true;
			}
		}

		static Peer GetPeer(ulong id)
		{
			if (!peers.TryGetValue(id, out Peer p))
				peers[id] = p = new Peer { id = id, ep = new IPEndPoint(IPAddress.Loopback, SteamSettings.PortOf(id)), lastHeard = Now };
			return p;
		}

		static void Open(Peer p)
		{
			if (p.open) return;
			p.open = true;
			p.requested = false;
			p.opened = p.lastPing = Now;
			foreach (var (ch, data) in p.held) Inbox(ch).Enqueue((p.id, data));
			p.held.Clear();
		}

		static Queue<(ulong, byte[])> Inbox(int channel)
		{
			if (!inbox.TryGetValue(channel, out var q)) inbox[channel] = q = new Queue<(ulong, byte[])>();
			return q;
		}

		static void SendTo(byte[] d, IPEndPoint ep)
		{
			try { socket.SendTo(d, ep); }
			catch (SocketException) { } // lost like any datagram; reliable ones are resent
		}

		static void Pump(Peer p)
		{
			while (p.pending.Count > 0 && p.inFlight < Window)
			{
				Outgoing o = p.pending.Dequeue();
				p.unacked[o.seq] = o;
				p.inFlight += o.dgram.Length;
				Transmit(p, o);
			}
		}

		static void Transmit(Peer p, Outgoing o)
		{
			// "base": the oldest datagram not yet acknowledged; a receiver that starts late (or after a gap
			// the sender gave up on) begins there.
			BinaryPrimitives.WriteUInt32LittleEndian(o.dgram.AsSpan(17), p.unacked.Keys.First());
			o.sent = Now;
			SendTo(o.dgram, p.ep);
		}

		static void DropOutgoing(Peer p)
		{
			p.unacked.Clear();
			p.pending.Clear();
			p.inFlight = 0;
		}

		static void Run()
		{
			byte[] buf = new byte[65536];
			EndPoint from = new IPEndPoint(IPAddress.Loopback, 0);
			long lastTick = 0;
			while (running)
			{
				try
				{
					if (socket.Poll(20000, SelectMode.SelectRead))
						do
						{
							int n = socket.ReceiveFrom(buf, ref from);
							if (n >= 9) lock (gate) Handle(buf, n);
						} while (running && socket.Available > 0);
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { return; }
				if (Now - lastTick >= 20)
				{
					lastTick = Now;
					lock (gate) Tick();
				}
			}
		}

		static void Handle(byte[] b, int n)
		{
			ulong sender = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(1));
			Peer p = GetPeer(sender);
			p.lastHeard = Now;
			switch (b[0])
			{
				case KPing:
					SendTo(Small(KPong), p.ep);
					break;
				case KUnreliable when n >= 13:
					Deliver(p, BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(9)), b.AsSpan(13, n - 13).ToArray());
					break;
				case KAck when n >= 17:
					if (BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(9)) == p.epoch
						&& p.unacked.Remove(BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(13)), out Outgoing o))
					{
						p.inFlight -= o.dgram.Length;
						Pump(p);
					}
					break;
				case KData when n >= DataHeader:
					ReceiveData(p, b, n);
					break;
			}
		}

		static void ReceiveData(Peer p, byte[] b, int n)
		{
			uint epoch = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(9));
			uint seq = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(13));
			uint first = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(17));
			byte[] ack = Small(KAck, 17);
			BinaryPrimitives.WriteUInt32LittleEndian(ack.AsSpan(9), epoch);
			BinaryPrimitives.WriteUInt32LittleEndian(ack.AsSpan(13), seq);
			SendTo(ack, p.ep);

			if (epoch != p.recvEpoch)
			{
				p.recvEpoch = epoch;
				p.recvNext = first;
				p.early.Clear();
				p.assembling = false;
			}
			for (; p.recvNext < first; p.recvNext++)
			{
				if (p.early.Remove(p.recvNext, out byte[] e)) Assemble(p, e);
				else p.assembling = false;
			}
			if (seq < p.recvNext || p.early.ContainsKey(seq)) return;
			p.early[seq] = b.AsSpan(0, n).ToArray();
			for (; p.early.Remove(p.recvNext, out byte[] d); p.recvNext++) Assemble(p, d);
		}

		static void Assemble(Peer p, byte[] d)
		{
			byte flags = d[25];
			if ((flags & First) != 0)
			{
				p.partial.SetLength(0);
				p.assembling = true;
			}
			if (!p.assembling) return;
			p.partial.Write(d, DataHeader, d.Length - DataHeader);
			if ((flags & Last) == 0) return;
			p.assembling = false;
			Deliver(p, BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(21)), p.partial.ToArray());
		}

		static void Deliver(Peer p, int channel, byte[] data)
		{
			if (p.open)
			{
				Inbox(channel).Enqueue((p.id, data));
				return;
			}
			// No session with this peer: hold the message until it is accepted, and ask once.
			p.held.Add((channel, data));
			if (p.requested) return;
			p.requested = true;
			CallbackDispatcher.Post(new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(p.id) });
		}

		static void Tick()
		{
			long now = Now;
			foreach (Peer p in peers.Values)
			{
				foreach (Outgoing o in p.unacked.Values)
					if (now - o.sent >= ResendMs) Transmit(p, o);
				if (p.open)
				{
					if (now - p.lastPing >= PingMs)
					{
						p.lastPing = now;
						SendTo(Small(KPing), p.ep);
					}
					if (now - Math.Max(p.lastHeard, p.opened) > TimeoutMs)
					{
						p.open = p.requested = false;
						p.held.Clear();
						DropOutgoing(p);
						CallbackDispatcher.Post(new P2PSessionConnectFail_t
						{
							m_steamIDRemote = new CSteamID(p.id),
							m_eP2PSessionError = (byte)EP2PSessionError.k_EP2PSessionErrorTimeout
						});
					}
				}
				else if (p.unacked.Count > 0 && now - p.lastHeard > TimeoutMs) DropOutgoing(p);
			}
		}

		static byte[] Small(byte kind, int size = 9)
		{
			byte[] d = new byte[size];
			d[0] = kind;
			BinaryPrimitives.WriteUInt64LittleEndian(d.AsSpan(1), self);
			return d;
		}
	}
}
