// Server stand-in (not the game's server): accounts, the TCP login/game roles on one port, and
// the table messages handed on to Room. Everything runs under one lock; a ticker drives timers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServerStandIn
{
    internal class Trade
    {
        public string No;
        public long Delta;
        public long Balance;
        public string Desc;
        public string Time;
    }

    internal class Account
    {
        public int Uid;
        public string UserName;
        public string Password;
        public string Nick;
        public int Sex = 1;
        public long Diamonds;
        public long AgentId;
        public int RoundsPlayed;
        public int RegisterTime;
        public string City = string.Empty;
        public Conn Game;
        public Room Room;
        public int Site = 255;
        public List<Trade> Trades = new List<Trade>();
    }

    public partial class GameServer
    {
        internal const int LocalIp = 16777343;   // 127.0.0.1 as the client reads an IPv4 int

        internal readonly ServerOptions Opt;
        internal readonly Random Rng;
        internal readonly object Sync = new object();
        internal readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        internal readonly List<RoomRecord> Records = new List<RoomRecord>();
        private readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
        private readonly Dictionary<int, Account> byUid = new Dictionary<int, Account>();
        private readonly Dictionary<string, Account> byOpenId = new Dictionary<string, Account>();
        private readonly List<Conn> conns = new List<Conn>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private TcpListener tcp;
        private HttpListener http;
        private volatile bool running;
        private int nextUid = 10001;
        private long serial;

        public GameServer(ServerOptions options)
        {
            Opt = options ?? new ServerOptions();
            Rng = Opt.Seed.HasValue ? new Random(Opt.Seed.Value) : new Random();
        }

        /// <summary>The TCP port bound (login and game roles).</summary>
        public int TcpPort { get; private set; }

        /// <summary>The HTTP port bound (lobby).</summary>
        public int HttpPort { get; private set; }

        internal double Now
        {
            get { return clock.Elapsed.TotalSeconds; }
        }

        public void Start()
        {
            running = true;
            tcp = new TcpListener(IPAddress.Loopback, Opt.TcpPort);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            StartHttp();
            StartThread(AcceptLoop);
            StartThread(TickLoop);
            Log("server stand-in: tcp 127.0.0.1:" + TcpPort + ", http 127.0.0.1:" + HttpPort);
        }

        public void Stop()
        {
            running = false;
            try
            {
                tcp.Stop();
                http.Close();
            }
            catch (Exception)
            {
            }
            lock (Sync)
            {
                foreach (Conn c in conns)
                {
                    c.Close();
                }
                conns.Clear();
            }
        }

        internal void Log(string text)
        {
            if (Opt.Log != null)
            {
                Opt.Log(text);
            }
        }

        internal string NextSerial()
        {
            return (++serial).ToString("D9");
        }

        private static void StartThread(ThreadStart run)
        {
            Thread t = new Thread(run);
            t.IsBackground = true;
            t.Start();
        }

        private void AcceptLoop()
        {
            while (running)
            {
                try
                {
                    Conn c = new Conn(tcp.AcceptTcpClient());
                    lock (Sync)
                    {
                        conns.Add(c);
                    }
                    c.Run(OnMessage, OnClosed);
                }
                catch (Exception)
                {
                }
            }
        }

        private void TickLoop()
        {
            while (running)
            {
                Thread.Sleep(50);
                lock (Sync)
                {
                    foreach (Room r in new List<Room>(Rooms.Values))
                    {
                        r.Tick(Now);
                    }
                }
            }
        }

        #region accounts
        internal Account FindByName(string userName)
        {
            Account a;
            return userName != null && byName.TryGetValue(userName, out a) ? a : null;
        }

        internal Account FindByUid(int uid)
        {
            Account a;
            return byUid.TryGetValue(uid, out a) ? a : null;
        }

        /// <summary>The client logs in as "xxp-NAME"; NAME is the account's user name.</summary>
        private Account FindOrCreate(string uname)
        {
            int dash = uname.IndexOf('-');
            string name = dash >= 0 ? uname.Substring(dash + 1) : uname;
            Account a = FindByName(name);
            if (a == null)
            {
                a = NewAccount(name);
                a.Nick = "游客" + a.Uid;
            }
            return a;
        }

        private Account NewAccount(string name)
        {
            Account a = new Account();
            a.Uid = nextUid++;
            a.UserName = name ?? a.Uid.ToString();
            a.Password = Md5Hex("stand-in" + a.Uid);
            a.RegisterTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            byName[a.UserName] = a;
            byUid[a.Uid] = a;
            AddDiamonds(a, Opt.StartDiamonds, "新用户赠送");
            return a;
        }

        /// <summary>WeChat sign-in: one account per openId, its user name is its uid.</summary>
        internal Account WeChatAccount(string openId, string nick, int sex)
        {
            Account a;
            if (!byOpenId.TryGetValue(openId ?? string.Empty, out a))
            {
                a = NewAccount(null);
                byName.Remove(a.UserName);
                a.UserName = a.Uid.ToString();
                byName[a.UserName] = a;
                byOpenId[openId ?? string.Empty] = a;
            }
            a.Nick = string.IsNullOrEmpty(nick) ? "玩家" + a.Uid : nick;
            a.Sex = sex;
            return a;
        }

        internal void AddDiamonds(Account a, long delta, string desc)
        {
            a.Diamonds += delta;
            Trade t = new Trade();
            t.No = "T" + NextSerial();
            t.Delta = delta;
            t.Balance = a.Diamonds;
            t.Desc = desc;
            t.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            a.Trades.Add(t);
        }

        internal static string Md5Hex(string s)
        {
            byte[] h = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(s));
            return Convert.ToHexString(h).ToLowerInvariant();
        }
        #endregion

        #region tcp
        private void OnClosed(Conn c)
        {
            lock (Sync)
            {
                conns.Remove(c);
                Account a = c.Acc;
                if (a == null || a.Game != c)
                {
                    return;
                }
                a.Game = null;
                if (a.Room != null)
                {
                    a.Room.Offline(a);
                }
            }
        }

        private void OnMessage(Conn c, int cmd, int scmd, BodyReader b)
        {
            lock (Sync)
            {
                if (c.Closed)
                {
                    return;
                }
                try
                {
                    Dispatch(c, cmd, scmd, b);
                }
                catch (Exception e)
                {
                    Log("message " + cmd + "_" + scmd + " failed: " + e);
                }
            }
        }

        private void Dispatch(Conn c, int cmd, int scmd, BodyReader b)
        {
            if (cmd == 1 && scmd == 1)
            {
                Login(c, b);
                return;
            }
            if (cmd == 2 && scmd == 1)
            {
                EnterGame(c, b);
                return;
            }
            if (cmd == 100)
            {
                int count = b.I32();
                c.Send(new Packet(100, 1).I32(count).I32((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
                return;
            }
            Account a = c.Acc;
            if (a == null)
            {
                return;
            }
            if (cmd != 4)
            {
                Log("<- " + a.Uid + " " + cmd + "_" + scmd);
            }
            Room r = a.Room;
            switch (cmd * 1000 + scmd)
            {
                case 2106:
                    EnterRoom(a, b.Str(6));
                    break;
                case 2107:
                    if (r == null)
                    {
                        c.Send(new Packet(2, 107).U8(67).U8(255));
                    }
                    else
                    {
                        r.Sit(a);
                    }
                    break;
                case 2108:
                    if (r != null && !r.Leave(a))
                    {
                        c.Send(new Packet(2, 108).U8(1));
                        break;
                    }
                    c.Send(new Packet(2, 108).U8(0));
                    break;
                case 2109:
                    c.Send(new Packet(2, 109).I64(a.Diamonds).I32(a.RoundsPlayed));
                    break;
                case 2118:
                    a.City = b.Str(36);
                    break;
                default:
                    if (r != null)
                    {
                        r.OnMessage(a, cmd, scmd, b);
                    }
                    break;
            }
        }

        private void Login(Conn c, BodyReader b)
        {
            Account a = FindOrCreate(b.Str(32));
            b.Str(32 + 2 + 32 + 1);
            int gameId = b.I32();
            Log("login " + a.UserName + " uid " + a.Uid);
            Packet p = new Packet(1, 1).U8(1).I32(gameId).I32(a.Uid * 7919).Str(a.Nick, 32).I32(a.Uid);
            p.I64(0).I64(a.Diamonds).I64(0).I64(0).I64(0).I64(0).I64(0);
            p.I32(0).U8(a.Sex).I32(0).I32(0).I32(0).I64(0).I64(0).I32(0).I32(0).I64(0).I32(0);
            p.I32(LocalIp).I32(LocalIp).I32(TcpPort).I32(0);
            p.U8(1).U8(1).U8(24).U8(1);
            for (int i = 0; i < 14; i++)
            {
                p.U8(0);
            }
            p.U8(0).U8(0).I32(0).U8(0);
            c.Send(p);
        }

        private void EnterGame(Conn c, BodyReader b)
        {
            b.I32();
            b.I32();
            Account a = FindOrCreate(b.Str(32));
            if (a.Game != null && a.Game != c)
            {
                Conn old = a.Game;
                old.Acc = null;
                old.Close();
            }
            a.Game = c;
            c.Acc = a;
            Room r = a.Room;
            if (r != null && a.Site == 255)
            {
                r.RemoveWatcher(a);
                r = null;
            }
            Log("enter game " + a.UserName + " uid " + a.Uid + (r != null ? " at table " + r.Key : string.Empty));
            Packet p = new Packet(2, 1).U8(1).I32(a.Uid * 7919).Str(a.Nick, 32).I32(a.Uid).I32(0).U8(a.Sex);
            p.I64(0).I64(a.Diamonds).I64(0).I64(0).I64(0).I64(0).I64(0);
            p.I64(a.Diamonds).I64(a.AgentId).I32(LocalIp);
            p.I64(0).I64(0).I64(0).I64(0).I32(0).I32(0).I32(0).I32(0).I32(0);
            p.U8(r != null ? a.Site : 255).I32(r != null ? r.Id : 0).I32(0).U8(0).U8(0).Str(string.Empty, 19);
            p.I32(a.RegisterTime).Str(a.City, 36);
            c.Send(p);
            if (r != null)
            {
                r.Online(a);
            }
        }

        private void EnterRoom(Account a, string key)
        {
            Room r;
            if (!Rooms.TryGetValue(key ?? string.Empty, out r))
            {
                a.Game.Send(new Packet(2, 106).U8(67));
                return;
            }
            if (a.Room != null && a.Room != r)
            {
                if (!a.Room.Leave(a))
                {
                    a.Game.Send(new Packet(2, 106).U8(65));
                    return;
                }
            }
            r.Enter(a);
        }
        #endregion
    }
}
