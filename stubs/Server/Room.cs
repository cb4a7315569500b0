// Server stand-in (not the game's server): one private room with a 6-digit key, its seats,
// spectators and the round, driven by phase timers. Hands and scores follow a simple rule of
// this stand-in: special hands > three face cards > points, ties by the highest card.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    internal class Seat
    {
        public Account Acc;
        public bool Ready;
        public bool InRound;
        public List<int> Cards = new List<int>();
        public long Bet;
        public int Bid = 255;
        public bool Shown;
        public long Win;
    }

    internal class RoundEntry
    {
        public int Uid;
        public string Nick;
        public int Site;
        public string Cards;
        public int Pattern;
        public long Bet;
        public long Win;
    }

    internal class RoundRecord
    {
        public string Senum;
        public int Sort;
        public string Time;
        public int BankerSite;
        public List<RoundEntry> Players = new List<RoundEntry>();
        public Dictionary<int, long> Totals;
    }

    internal class RoomRecord
    {
        public string OfflineKey;
        public string Key;
        public string Time;
        public Account Owner;
        public int Difen;
        public int PlayType;
        public int BankerType;
        public List<RoundEntry> Players = new List<RoundEntry>();
        public List<RoundRecord> Rounds;
    }

    internal class Room
    {
        // DeskState
        private const int WaitStart = 0, WaitGameOk = 12, WaitGrab = 19, WaitBankerOk = 21, WaitBet = 30,
            WaitBetOk = 31, WaitDealOk = 41, WaitShow = 43, WaitShowOk = 44, WaitSettle = 50, GameOver = 60;
        // BrankerType
        private const int GuDing = 0, JiuDian = 1, KanPai = 3, DaHunZhan = 4;
        private const int KanPaiLimit = 4;
        private static readonly long[] BetOptions = { 1, 2, 3, 4, 5 };

        public readonly string Key;
        public readonly int Id;
        public readonly Account Owner;
        public readonly int PlayType, Difen, Rounds, Cost, PayType, BankerType;

        private readonly GameServer srv;
        private readonly Seat[] seats = new Seat[6];
        private readonly List<Account> watchers = new List<Account>();
        private readonly Dictionary<int, long> totals = new Dictionary<int, long>();
        private readonly HashSet<int> paid = new HashSet<int>();
        private readonly HashSet<int> acks = new HashSet<int>();
        private readonly HashSet<int> voteAgreed = new HashSet<int>();
        private readonly List<RoundRecord> history = new List<RoundRecord>();
        private readonly double created;
        private int state = WaitStart;
        private int round;
        private int bankerSite = 255;
        private int bankerRate = 1;
        private int nextBanker = 255;
        private int voteSite = 255;
        private bool preDeal;
        private bool closed;
        private double deadline = double.MaxValue;
        private double voteDeadline;
        private string juhao = string.Empty;
        private List<int> deck = new List<int>();

        public Room(GameServer srv, string key, Account owner, int[] args)
        {
            this.srv = srv;
            Key = key;
            Id = int.Parse(key);
            Owner = owner;
            PlayType = args[0];
            Difen = args[1];
            Rounds = args[2];
            Cost = args[3];
            PayType = args[4];
            BankerType = args[5];
            created = srv.Now;
        }

        public string Arguments
        {
            get { return PlayType + "#" + Difen + "#" + Rounds + "#" + Cost + "#" + PayType + "#" + BankerType; }
        }

        public bool Has(Account a)
        {
            return SeatOf(a) != null || a == Owner;
        }

        public int SeatedCount
        {
            get { return Seated().Count; }
        }

        private bool Running
        {
            get { return state > 10 && state < GameOver; }
        }

        private int RateLimit
        {
            get { return BankerType == KanPai ? KanPaiLimit : 0; }
        }

        #region members
        private Seat SeatOf(Account a)
        {
            return a.Site < 6 && seats[a.Site] != null && seats[a.Site].Acc == a ? seats[a.Site] : null;
        }

        private List<Seat> Seated()
        {
            return seats.Where(s => s != null).ToList();
        }

        private List<Seat> InRound()
        {
            return seats.Where(s => s != null && s.InRound).ToList();
        }

        private List<Account> Members()
        {
            List<Account> list = Seated().Select(s => s.Acc).ToList();
            list.AddRange(watchers);
            return list;
        }

        private void Broadcast(Packet p)
        {
            foreach (Account a in Members())
            {
                SendTo(a, p);
            }
        }

        private void BroadcastSeated(Packet p, Account except = null)
        {
            foreach (Seat s in Seated())
            {
                if (s.Acc != except)
                {
                    SendTo(s.Acc, p);
                }
            }
        }

        private static void SendTo(Account a, Packet p)
        {
            if (a.Game != null)
            {
                a.Game.Send(p);
            }
        }

        private long Score(Account a)
        {
            long v;
            return totals.TryGetValue(a.Uid, out v) ? v : 0;
        }

        private static byte T(double seconds)
        {
            return (byte)Math.Clamp(Math.Ceiling(seconds), 0, 199);
        }

        private byte UserStateOf(Seat s)
        {
            if (s.InRound && Running)
            {
                switch (state)
                {
                    case WaitGrab: return 32;
                    case WaitBankerOk: return 33;
                    case WaitBet: case WaitBetOk: return 34;
                    case WaitDealOk: return preDeal ? (byte)32 : (byte)35;
                    case WaitShow: case WaitShowOk: return 36;
                    case WaitSettle: return 37;
                    default: return 31;
                }
            }
            return s.Ready ? (byte)20 : round > 0 ? (byte)21 : (byte)10;
        }
        #endregion

        #region entering and leaving
        /// <summary>2_106: the account becomes a spectator unless it is seated here already.</summary>
        public void Enter(Account a)
        {
            Seat s = SeatOf(a);
            if (s == null && !watchers.Contains(a))
            {
                watchers.Add(a);
            }
            a.Room = this;
            bool full = seats.All(x => x != null);
            Packet p = new Packet(2, 106).U8(0).U8(s != null ? a.Site : 255).U8(PlayType).U8(BankerType).I32(Difen);
            p.U8(a == Owner ? 1 : 0).I32(0).Str(Key, 6).U8(PayType).I32(Rounds).U8(s != null || full ? 1 : 0).U8(0);
            p.I32(Owner.Uid).Str(Owner.Nick, 36).U8(0).U8(0).U8(0).U8(RateLimit).I32(0);
            SendTo(a, p);
            SendTo(a, SeatList());
            SendTo(a, Snapshot(a));
        }

        /// <summary>2_107: the first free seat; AA rooms need the diamonds of one share.</summary>
        public void Sit(Account a)
        {
            Seat s = SeatOf(a);
            if (s == null)
            {
                int site = Array.IndexOf(seats, null);
                int error = PayType != 1 && !paid.Contains(a.Uid) && a.Diamonds < Cost ? 139 : site < 0 ? 65 : 0;
                if (error != 0)
                {
                    SendTo(a, new Packet(2, 107).U8(error).U8(255));
                    return;
                }
                watchers.Remove(a);
                s = new Seat();
                s.Acc = a;
                seats[site] = s;
                a.Site = site;
                a.Room = this;
            }
            // No 4_2 here: the one at 2_106 holds, and a later one would turn the owner's start
            // off again before its own ready arrives (GameMsg counts ready players).
            SendTo(a, new Packet(2, 107).U8(0).U8(a.Site));
            Broadcast(SeatList());
        }

        /// <summary>2_108; false while the account plays in the running round.</summary>
        public bool Leave(Account a)
        {
            Seat s = SeatOf(a);
            if (s != null)
            {
                if (Running && s.InRound)
                {
                    return false;
                }
                seats[a.Site] = null;
                voteAgreed.Remove(a.Site);
                a.Site = 255;
                a.Room = null;
                Broadcast(SeatList());
                CheckAllReady();
                return true;
            }
            RemoveWatcher(a);
            return true;
        }

        public void RemoveWatcher(Account a)
        {
            watchers.Remove(a);
            if (a.Room == this)
            {
                a.Room = null;
            }
        }

        public void Offline(Account a)
        {
            if (SeatOf(a) == null)
            {
                RemoveWatcher(a);
                return;
            }
            BroadcastSeated(new Packet(4, 7).U8(a.Site).U8(1), a);
            foreach (Account w in watchers)
            {
                SendTo(w, new Packet(4, 7).U8(a.Site).U8(1));
            }
            CheckAcks();
        }

        /// <summary>A seated account came back (2_1): the table, then who is still away.</summary>
        public void Online(Account a)
        {
            SendTo(a, SeatList());
            SendTo(a, Snapshot(a));
            foreach (Seat s in Seated())
            {
                if (s.Acc.Game == null)
                {
                    SendTo(a, new Packet(4, 7).U8(s.Acc.Site).U8(1));
                }
            }
            foreach (Account m in Members())
            {
                if (m != a)
                {
                    SendTo(m, new Packet(4, 7).U8(a.Site).U8(0));
                }
            }
        }
        #endregion

        #region messages
        public void OnMessage(Account a, int cmd, int scmd, BodyReader b)
        {
            if (closed)
            {
                return;
            }
            Seat s = SeatOf(a);
            switch (cmd * 1000 + scmd)
            {
                case 3010: Chat(a, s, b); break;
                case 3072: Dismiss(a, s, b.U8()); break;
                case 3073: Vote(s, b.U8()); break;
                case 4001: Ready(s, b.U8()); break;
                case 4002: SendTo(a, Snapshot(a)); break;
                case 4009: OwnerStart(a); break;
                case 4010: Ack(s, WaitGameOk); break;
                case 4014: b.U8(); Bid(s, b.U8()); break;
                case 4016: Ack(s, WaitBankerOk); break;
                case 4017: b.U8(); Bet(s, b.I64()); break;
                case 4022: Ack(s, WaitDealOk); break;
                case 4024: Reveal(s); break;
                case 4028: Ack(s, WaitSettle); break;
            }
        }

        /// <summary>3_10 in layout A to everyone seated, the sender too; a 21-byte prop message
        /// (layout B) is turned into layout A. Text chat (type2 1 in layout A) goes on as it is.</summary>
        private void Chat(Account a, Seat s, BodyReader b)
        {
            if (s == null)
            {
                return;
            }
            int type1 = b.U8();
            int type2 = b.U8();
            int range = b.U8();
            b.I32();
            int toUid = b.I32();
            int item;
            int toSite;
            byte[] text;
            if (type2 == 1 && b.Size == 21)
            {
                item = b.U8();
                Account to = srv.FindByUid(toUid);
                toSite = to != null && to.Room == this ? to.Site : 255;
                text = new byte[0];
            }
            else
            {
                item = b.I32();
                toSite = b.I32();
                int len = b.I32();
                if (type1 == 3)
                {
                    b.U8();
                }
                text = b.Bytes(Math.Min(len, 900));
            }
            Packet p = new Packet(3, 10).U8(type1).U8(type2).U8(range).I32(a.Uid).I32(toUid).I32(item).I32(toSite);
            p.I32(text.Length);
            if (type1 == 3)
            {
                p.U8(a.Site);
            }
            BroadcastSeated(p.Raw(text, 0, text.Length));
        }

        private void Ready(Seat s, int opt)
        {
            if (s == null || s.Ready || (state != WaitStart && state != GameOver))
            {
                return;
            }
            s.Ready = true;
            Broadcast(new Packet(4, 1).U8(s.Acc.Site).U8(opt));
            CheckAllReady();
        }

        private void CheckAllReady()
        {
            List<Seat> list = Seated();
            if (!closed && state == GameOver && round >= 1 && list.Count >= 2 && list.All(x => x.Ready))
            {
                StartRound();
            }
        }

        private void OwnerStart(Account a)
        {
            int error = 0;
            if (a != Owner || round != 0 || state != WaitStart || SeatedCount < 2
                || (BankerType == GuDing && SeatOf(a) == null))
            {
                error = 65;
            }
            else if (PayType == 1 && Owner.Diamonds < Cost)
            {
                error = 139;
            }
            SendTo(a, new Packet(4, 9).U8(error));
            if (error == 0)
            {
                StartRound();
            }
        }

        private void Ack(Seat s, int phase)
        {
            if (s != null && s.InRound && state == phase)
            {
                acks.Add(s.Acc.Site);
                CheckAcks();
            }
        }

        private void CheckAcks()
        {
            if (state != WaitGameOk && state != WaitBankerOk && state != WaitDealOk && state != WaitSettle)
            {
                return;
            }
            if (InRound().All(x => x.Acc.Game == null || acks.Contains(x.Acc.Site)))
            {
                deadline = double.MaxValue;
                Timeout();
            }
        }

        private void Bid(Seat s, int value)
        {
            if (s == null || !s.InRound || state != WaitGrab || s.Bid != 255)
            {
                return;
            }
            SetBid(s, value);
            if (InRound().All(x => x.Bid != 255))
            {
                ChooseBanker();
            }
        }

        private void SetBid(Seat s, int value)
        {
            s.Bid = Math.Clamp(value, 0, BankerType == KanPai ? KanPaiLimit : 1);
            Broadcast(new Packet(4, 15).U8(s.Acc.Site).U8(s.Bid));
        }

        private void Bet(Seat s, long amount)
        {
            if (s == null || !s.InRound || state != WaitBet || s.Acc.Site == bankerSite || s.Bet != 0)
            {
                return;
            }
            PlaceBet(s, amount);
            if (Bettors().All(x => x.Bet != 0))
            {
                SetPhase(WaitBetOk, srv.Opt.PauseSeconds);
            }
        }

        private List<Seat> Bettors()
        {
            return InRound().Where(x => x.Acc.Site != bankerSite).ToList();
        }

        private void PlaceBet(Seat s, long amount)
        {
            s.Bet = BetOptions.Contains(amount) ? amount : BetOptions[0];
            Broadcast(new Packet(4, 18).U8(s.Acc.Site).I64(s.Bet).I64(Score(s.Acc)));
        }

        private void Reveal(Seat s)
        {
            if (s == null || !s.InRound || state != WaitShow || s.Shown)
            {
                return;
            }
            Show(s);
            if (InRound().All(x => x.Shown))
            {
                SetPhase(WaitShowOk, srv.Opt.PauseSeconds);
            }
        }

        private void Show(Seat s)
        {
            s.Shown = true;
            Packet p = new Packet(4, 25).U8(s.Acc.Site).U8(Pattern(s.Cards)).U8(255);
            foreach (int c in s.Cards)
            {
                p.I32(c);
            }
            Broadcast(p);
        }
        #endregion

        #region dismiss
        /// <summary>3_72: opt 1 asks to dismiss (the owner before round 1 dismisses at once), opt 2
        /// lets the banker end the room between rounds.</summary>
        private void Dismiss(Account a, Seat s, int opt)
        {
            Packet refused = new Packet(3, 72).U8(2).U8(a.Site).Str(a.Nick, 32).I32(0);
            if (opt == 2)
            {
                if (s != null && BankerType != DaHunZhan && a.Site == bankerSite && state == GameOver)
                {
                    Broadcast(new Packet(3, 72).U8(3).U8(a.Site).Str(a.Nick, 32).I32(0));
                    Finish();
                }
                else
                {
                    SendTo(a, refused);
                }
                return;
            }
            if (round == 0 && state == WaitStart)
            {
                if (a == Owner)
                {
                    Broadcast(new Packet(3, 72).U8(1).U8(a.Site).Str(a.Nick, 32).I32(0));
                    Close();
                }
                else
                {
                    SendTo(a, refused);
                }
                return;
            }
            if (s == null || voteSite != 255)
            {
                SendTo(a, refused);
                return;
            }
            voteSite = a.Site;
            voteAgreed.Clear();
            voteAgreed.Add(a.Site);
            voteDeadline = srv.Now + srv.Opt.DismissSeconds;
            Broadcast(new Packet(3, 72).U8(0).U8(a.Site).Str(a.Nick, 32).I32((int)srv.Opt.DismissSeconds));
            CheckVote();
        }

        private void Vote(Seat s, int opt)
        {
            if (voteSite == 255 || s == null || voteAgreed.Contains(s.Acc.Site))
            {
                return;
            }
            if (opt == 1)
            {
                voteAgreed.Add(s.Acc.Site);
                Broadcast(new Packet(3, 73).U8(1).U8(s.Acc.Site));
                CheckVote();
            }
            else
            {
                voteSite = 255;
                Broadcast(new Packet(3, 73).U8(0).U8(s.Acc.Site).U8(deadline == double.MaxValue ? 0 : T(deadline - srv.Now)));
            }
        }

        private void CheckVote()
        {
            if (Seated().All(x => voteAgreed.Contains(x.Acc.Site)))
            {
                PassVote();
            }
        }

        private void PassVote()
        {
            voteSite = 255;
            Broadcast(new Packet(3, 73).U8(2));
            Finish();
        }
        #endregion

        #region round
        public void Tick(double now)
        {
            if (closed)
            {
                return;
            }
            if (voteSite != 255 && now >= voteDeadline)
            {
                PassVote();
            }
            else if (round == 0 && state == WaitStart && now - created > srv.Opt.IdleSeconds)
            {
                Broadcast(new Packet(3, 73).U8(4));
                Close();
            }
            else if (now >= deadline)
            {
                deadline = double.MaxValue;
                Timeout();
            }
        }

        private void SetPhase(int phase, double seconds)
        {
            state = phase;
            acks.Clear();
            deadline = srv.Now + seconds;
        }

        private void Timeout()
        {
            switch (state)
            {
                case WaitGameOk:
                    AfterStart();
                    break;
                case WaitDealOk:
                    if (preDeal)
                    {
                        StartGrab();
                    }
                    else
                    {
                        Broadcast(new Packet(4, 24).U8(T(srv.Opt.ShowSeconds)));
                        SetPhase(WaitShow, srv.Opt.ShowSeconds);
                    }
                    break;
                case WaitGrab:
                    foreach (Seat s in InRound().Where(x => x.Bid == 255))
                    {
                        SetBid(s, 0);
                    }
                    ChooseBanker();
                    break;
                case WaitBankerOk:
                    StartBet();
                    break;
                case WaitBet:
                    foreach (Seat s in Bettors().Where(x => x.Bet == 0))
                    {
                        PlaceBet(s, BetOptions[0]);
                    }
                    SetPhase(WaitBetOk, srv.Opt.PauseSeconds);
                    break;
                case WaitBetOk:
                    preDeal = false;
                    Deal(BankerType == KanPai ? 1 : 3);
                    break;
                case WaitShow:
                    foreach (Seat s in InRound().Where(x => !x.Shown))
                    {
                        Show(s);
                    }
                    SetPhase(WaitShowOk, srv.Opt.PauseSeconds);
                    break;
                case WaitShowOk:
                    Settle();
                    break;
                case WaitSettle:
                    EndRound();
                    break;
                case GameOver:
                    foreach (Seat s in Seated().Where(x => !x.Ready))
                    {
                        s.Ready = true;
                        Broadcast(new Packet(4, 1).U8(s.Acc.Site).U8(20));
                    }
                    if (SeatedCount >= 2)
                    {
                        StartRound();
                    }
                    break;
            }
        }

        private void StartRound()
        {
            round++;
            juhao = Key + srv.NextSerial();
            bankerSite = 255;
            bankerRate = 1;
            List<Seat> list = Seated();
            Packet p = new Packet(4, 10).U8(round == 1 ? 1 : 2).Str(juhao, 15).Str(string.Empty, 128);
            p.I32(round).I32(Rounds).U8(list.Count);
            foreach (Seat s in list)
            {
                s.InRound = true;
                s.Ready = false;
                s.Cards.Clear();
                s.Bet = 0;
                s.Bid = 255;
                s.Shown = false;
                s.Win = 0;
                p.U8(31).U8(s.Acc.Site);
                if (PayType != 1 && paid.Add(s.Acc.Uid))
                {
                    Charge(s.Acc, "房费(AA) ");
                }
            }
            if (PayType == 1 && round == 1)
            {
                Charge(Owner, "房费 ");
            }
            deck.Clear();
            foreach (int suit in new[] { 1, 2, 4, 8 })
            {
                for (int rank = 2; rank <= 14; rank++)
                {
                    deck.Add((suit << 5) | rank);
                }
            }
            deck = deck.OrderBy(c => srv.Rng.Next()).ToList();
            srv.Log("room " + Key + " round " + round + "/" + Rounds + " starts");
            Broadcast(p);
            SetPhase(WaitGameOk, srv.Opt.StartSeconds);
        }

        /// <summary>Takes the room's diamonds; 2_109 tells the client its new balance.</summary>
        private void Charge(Account a, string desc)
        {
            srv.AddDiamonds(a, -Cost, desc + Key);
            SendTo(a, new Packet(2, 109).I64(a.Diamonds).I32(a.RoundsPlayed));
        }

        /// <summary>Banker by banker type: fixed owner, 9-point rule, bids, or none.</summary>
        private void AfterStart()
        {
            List<Seat> list = InRound();
            Seat owner = SeatOf(Owner);
            int first = owner != null && owner.InRound ? Owner.Site : list[0].Acc.Site;
            switch (BankerType)
            {
                case GuDing:
                    bankerSite = first;
                    SendBanker(0, new List<Seat> { seats[first] });
                    break;
                case JiuDian:
                    bankerSite = nextBanker < 6 && seats[nextBanker] != null && seats[nextBanker].InRound ? nextBanker : first;
                    SendBanker(0, new List<Seat> { seats[bankerSite] });
                    break;
                case KanPai:
                    preDeal = true;
                    Deal(2);
                    break;
                case DaHunZhan:
                    StartBet();
                    break;
                default:
                    StartGrab();
                    break;
            }
        }

        private void StartGrab()
        {
            preDeal = false;
            Broadcast(new Packet(4, 14).U8(BankerType == KanPai ? KanPaiLimit : 1).U8(T(srv.Opt.GrabSeconds)).U8(0));
            SetPhase(WaitGrab, srv.Opt.GrabSeconds);
        }

        /// <summary>Highest bid wins, ties drawn at random; nobody bidding draws among all.</summary>
        private void ChooseBanker()
        {
            List<Seat> list = InRound();
            int max = list.Max(x => x.Bid);
            List<Seat> candidates = max > 0 ? list.Where(x => x.Bid == max).ToList() : list;
            int robType = max == 0 ? 1 : candidates.Count > 1 ? 2 : 0;
            bankerSite = candidates[srv.Rng.Next(candidates.Count)].Acc.Site;
            bankerRate = BankerType == KanPai ? Math.Max(max, 1) : 1;
            SendBanker(robType, candidates);
        }

        private void SendBanker(int robType, List<Seat> candidates)
        {
            Packet p = new Packet(4, 16).U8(bankerSite).U8(robType).U8(candidates.Count);
            foreach (Seat s in candidates)
            {
                p.U8(s.Acc.Site);
            }
            Broadcast(p);
            SetPhase(WaitBankerOk, srv.Opt.BankerSeconds);
        }

        private void StartBet()
        {
            Packet p = new Packet(4, 17).U8(T(srv.Opt.BetSeconds)).U8(BetOptions.Length);
            foreach (long v in BetOptions)
            {
                p.I64(v);
            }
            Broadcast(p);
            SetPhase(WaitBet, srv.Opt.BetSeconds);
        }

        /// <summary>4_22 to each member: its own new cards, zeros for those not playing.</summary>
        private void Deal(int count)
        {
            List<Seat> list = InRound();
            foreach (Seat s in list)
            {
                s.Cards.AddRange(deck.Take(count));
                deck.RemoveRange(0, count);
            }
            foreach (Account a in Members())
            {
                Seat mine = SeatOf(a);
                bool playing = mine != null && mine.InRound;
                Packet p = new Packet(4, 22).U8(count);
                for (int i = 0; i < count; i++)
                {
                    p.I32(playing ? mine.Cards[mine.Cards.Count - count + i] : 0);
                }
                p.U8(list.Count);
                foreach (Seat s in list)
                {
                    p.U8(s.Acc.Site);
                }
                SendTo(a, p.U8(playing ? Pattern(mine.Cards) : 255).U8(255));
            }
            SetPhase(WaitDealOk, srv.Opt.DealSeconds);
        }

        /// <summary>Banker against each player (DaHunZhan: every pair); stake = bet x base score
        /// (x the banker's bid in KanPai).</summary>
        private void Settle()
        {
            List<Seat> list = InRound();
            if (BankerType == DaHunZhan || bankerSite == 255)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        bool iWins = Compare(list[i].Cards, list[j].Cards) > 0;
                        Seat w = iWins ? list[i] : list[j];
                        Seat l = iWins ? list[j] : list[i];
                        long stake = Math.Max(l.Bet, 1) * Difen;
                        w.Win += stake;
                        l.Win -= stake;
                    }
                }
            }
            else
            {
                Seat banker = seats[bankerSite];
                foreach (Seat s in list.Where(x => x != banker))
                {
                    long stake = Math.Max(s.Bet, 1) * Difen * bankerRate;
                    if (Compare(s.Cards, banker.Cards) < 0)
                    {
                        stake = -stake;
                    }
                    s.Win += stake;
                    banker.Win -= stake;
                }
            }
            Seat best = list.Where(x => x.Acc.Site != bankerSite && Pattern(x.Cards) >= 9)
                .OrderByDescending(x => x.Cards, Comparer<List<int>>.Create(Compare)).FirstOrDefault();
            nextBanker = best != null ? best.Acc.Site : bankerSite;

            RoundRecord rec = new RoundRecord();
            rec.Senum = juhao;
            rec.Sort = round;
            rec.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            rec.BankerSite = bankerSite;
            Packet p = new Packet(4, 28).U8(bankerSite).U8(T(srv.Opt.SettleSeconds)).U8(list.Count);
            foreach (Seat s in list)
            {
                totals[s.Acc.Uid] = Score(s.Acc) + s.Win;
                s.Acc.RoundsPlayed++;
                p.U8(s.Acc.Site).I64(s.Win).I32((int)s.Win).I32(0).I64(Score(s.Acc));
                RoundEntry e = new RoundEntry();
                e.Uid = s.Acc.Uid;
                e.Nick = s.Acc.Nick;
                e.Site = s.Acc.Site;
                e.Cards = string.Join("|", s.Cards);
                e.Pattern = Pattern(s.Cards);
                e.Bet = s.Bet;
                e.Win = s.Win;
                rec.Players.Add(e);
            }
            rec.Totals = new Dictionary<int, long>(totals);
            history.Add(rec);
            Broadcast(p);
            SetPhase(WaitSettle, srv.Opt.SettleSeconds);
        }

        private void EndRound()
        {
            if (round >= Rounds)
            {
                Finish();
                return;
            }
            foreach (Seat s in Seated())
            {
                s.InRound = false;
                s.Ready = false;
            }
            int ableToEnd = BankerType != DaHunZhan && bankerSite != 255 ? 1 : 0;
            BroadcastSeated(new Packet(4, 5).U8(T(srv.Opt.ReadySeconds)).U8(ableToEnd));
            SetPhase(GameOver, srv.Opt.ReadySeconds);
        }

        /// <summary>4_50 final report (a block per finished round, the last holds the totals),
        /// then the room closes and its record is kept.</summary>
        private void Finish()
        {
            List<Seat> list = Seated();
            bool full = 13 + history.Count * (5 + 9 * list.Count) <= Packet.MaxBody;
            Packet p = new Packet(4, 50).U8(1).I32(history.Count).I32(Rounds);
            for (int i = 0; i < history.Count; i++)
            {
                bool write = full || i == history.Count - 1;
                p.I32(history[i].Sort).U8(write ? list.Count : 0);
                foreach (Seat s in write ? list : new List<Seat>())
                {
                    long v;
                    p.U8(s.Acc.Site).I64(history[i].Totals.TryGetValue(s.Acc.Uid, out v) ? v : 0);
                }
            }
            Broadcast(p.I32((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
            Close();
        }

        private void Close()
        {
            closed = true;
            deadline = double.MaxValue;
            voteSite = 255;
            foreach (Account a in Members())
            {
                a.Room = null;
                a.Site = 255;
            }
            Array.Clear(seats);
            watchers.Clear();
            srv.Rooms.Remove(Key);
            srv.Log("room " + Key + " closed after " + history.Count + " rounds");
            if (history.Count == 0)
            {
                return;
            }
            RoomRecord r = new RoomRecord();
            r.OfflineKey = Key + "-" + srv.NextSerial();
            r.Key = Key;
            r.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            r.Owner = Owner;
            r.Difen = Difen;
            r.PlayType = PlayType;
            r.BankerType = BankerType;
            r.Rounds = history;
            foreach (RoundEntry e in history.SelectMany(h => h.Players))
            {
                if (r.Players.All(x => x.Uid != e.Uid) && r.Players.Count < 6)
                {
                    RoundEntry t = new RoundEntry();
                    t.Uid = e.Uid;
                    t.Nick = e.Nick;
                    t.Site = e.Site;
                    t.Win = totals[e.Uid];
                    r.Players.Add(t);
                }
            }
            srv.Records.Add(r);
        }
        #endregion

        #region snapshots
        /// <summary>3_3: every seated player (spectators are never listed).</summary>
        private Packet SeatList()
        {
            List<Seat> list = Seated();
            Packet p = new Packet(3, 3).U8(1).U8(1).U8(list.Count).U8(list.Count);
            foreach (Seat s in list)
            {
                Account a = s.Acc;
                p.U8(a.Site).I32(a.Uid).Str(a.Nick, 32).I32(GameServer.LocalIp).I64(Score(a)).U8(UserStateOf(s));
                p.I32(a.RegisterTime).I32(0).I32(0).I32(0).Str(a.City, 36).U8(a.Sex);
            }
            return p;
        }

        /// <summary>4_2 as seen by one member: others' cards stay hidden until shown.</summary>
        private Packet Snapshot(Account viewer)
        {
            double left = voteSite != 255 ? voteDeadline - srv.Now : deadline - srv.Now;
            Packet p = new Packet(4, 2).U8(state).U8(PlayType).U8(BankerType).U8(0).Str(Key, 6).U8(round).U8(Rounds);
            p.I32(Difen).U8(0).U8(deadline == double.MaxValue && voteSite == 255 ? 0 : T(left)).U8(bankerSite);
            // The banker bets nothing, as on the live path (4_17).
            long[] bets = viewer.Site == bankerSite ? new long[0] : BetOptions;
            p.U8(bets.Length);
            foreach (long v in bets)
            {
                p.I64(v);
            }
            int mask = 0;
            foreach (int site in voteAgreed)
            {
                mask |= voteSite != 255 ? 1 << site : 0;
            }
            p.U8(voteSite).U8(mask).I32(Owner.Uid).Str(Owner.Nick, 36);
            List<Seat> list = Seated();
            p.U8(list.Count);
            foreach (Seat s in list)
            {
                bool visible = s.Acc == viewer || s.Shown || state == WaitSettle;
                List<int> cards = s.InRound ? s.Cards : new List<int>();
                p.U8(s.Acc.Site).I64(Score(s.Acc)).U8(visible ? Pattern(cards) : 255).U8(255).U8(cards.Count);
                foreach (int c in cards)
                {
                    p.I32(visible ? c : 0);
                }
                p.U8(UserStateOf(s)).I64(s.Bet).I64(s.Win).U8(s.Bid).U8(s.Shown ? 1 : 0);
            }
            return p.Str(juhao, 15).U8(PayType).U8(0).U8(0).U8(0).U8(RateLimit).I32(0);
        }
        #endregion

        #region hands
        private static int Rank(int card)
        {
            return card & 31;
        }

        /// <summary>Paitype: BAOSAN 12 (three 3s), SANTIAO 11, SANGONG 10 (three face cards),
        /// else the points 0..9 (ace 1, ten and faces 0); 255 for an unfinished hand.</summary>
        internal static int Pattern(List<int> cards)
        {
            if (cards.Count != 3)
            {
                return 255;
            }
            int[] r = cards.Select(Rank).ToArray();
            if (r.All(x => x == 3))
            {
                return 12;
            }
            if (r[0] == r[1] && r[1] == r[2])
            {
                return 11;
            }
            if (r.All(x => x >= 11 && x <= 13))
            {
                return 10;
            }
            return r.Sum(x => x == 14 ? 1 : x >= 10 ? 0 : x) % 10;
        }

        internal static int Compare(List<int> a, List<int> b)
        {
            int c = Pattern(a).CompareTo(Pattern(b));
            return c != 0 ? c : High(a).CompareTo(High(b));
        }

        private static int High(List<int> cards)
        {
            return cards.Count == 0 ? 0 : cards.Max(c => (Rank(c) << 4) | (c >> 5));
        }
        #endregion
    }
}
