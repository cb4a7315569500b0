// Server stand-in (not the game's server): options of the in-process server.
using System;

namespace GameServerStandIn
{
    /// <summary>
    /// Ports (0 = a free port) and phase timeouts in seconds. A phase ends early once every
    /// connected player of the round has answered.
    /// </summary>
    public class ServerOptions
    {
        public int TcpPort { get; set; } = 4000;
        public int HttpPort { get; set; } = 8480;
        public double ReadySeconds { get; set; } = 15;      // between rounds, then all are made ready
        public double StartSeconds { get; set; } = 4;       // start animation (4_10 acks)
        public double GrabSeconds { get; set; } = 8;        // banker bids, then missing bids are 0
        public double BankerSeconds { get; set; } = 4;      // banker animation (4_16 acks)
        public double BetSeconds { get; set; } = 8;         // bets, then missing bets are the minimum
        public double DealSeconds { get; set; } = 4;        // deal animation (4_22 acks)
        public double ShowSeconds { get; set; } = 10;       // reveals, then the rest is revealed
        public double SettleSeconds { get; set; } = 5;      // settlement animation (4_28 acks)
        public double PauseSeconds { get; set; } = 1.5;     // after the last bet and the last reveal
        public double DismissSeconds { get; set; } = 60;    // dismiss vote, then silence agrees
        public double IdleSeconds { get; set; } = 900;      // a room never started is dismissed
        public long StartDiamonds { get; set; } = 20;       // diamonds of a new account
        public int? Seed { get; set; }                      // shuffles and random picks
        public Action<string> Log { get; set; }
    }
}
