using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// A second player at the table: a small protocol client made of the game's own MessageDate and
/// clientSocket. While it waits, the game's frames go on.
/// </summary>
public class Peer : IDisposable
{
    public readonly string Name;
    public int Uid;
    public byte Site = 255;
    readonly int port;
    clientSocket socket;
    readonly List<MessageDate> inbox = new List<MessageDate>();
    static readonly List<Peer> live = new List<Peer>();

    public Peer(int port, string name)
    {
        this.port = port;
        Name = name;
        Connect();
        Send(1, 1, m =>
        {
            m.WriteDate("xxp-" + name, 32);
            m.WriteDate(MessageDate.JalrevexPwdMd5("123456"), 32);
            m.WriteDate(new byte[2 + 32 + 1]);
            m.WriteDate(GameConfig.GameId);
        });
        Expect(1, 1, m => m.ReadByte() == 1);
        socket.Close();
        Connect();
        Send(2, 1, m =>
        {
            m.WriteDate(0);
            m.WriteDate(GameConfig.GameId);
            m.WriteDate("xxp-" + name, 32);
            m.WriteDate(MessageDate.JalrevexPwdMd5("123456"), 32);
            m.WriteDate(0);
            m.WriteDate((byte)11);
        });
        MessageDate reply = Expect(2, 1, m => m.ReadByte() == 1);
        reply.ReadInt32();
        reply.ReadUTf8String(32);
        Uid = reply.ReadInt32();
        live.Add(this);
    }

    /// <summary>
    /// Takes in what every peer received, acking the table's animations as the game does, so the
    /// server need not wait for its timers.
    /// </summary>
    public static void PumpAll()
    {
        foreach (Peer peer in live.ToArray())
        {
            peer.Pump();
        }
    }

    void Pump()
    {
        MessageDate m;
        while ((m = socket.pre_Decode()) != null)
        {
            inbox.Add(m);
            if (m.MessageCmd == 4 && (m.MessageSCmd == 10 || m.MessageSCmd == 16 || m.MessageSCmd == 22 || m.MessageSCmd == 28))
            {
                Send(4, m.MessageSCmd, a => a.WriteDate((byte)1));
            }
            else if (m.MessageCmd == 4 && (m.MessageSCmd == 18 || m.MessageSCmd == 25))
            {
                byte site = m.MessageValue[0];
                Send(4, m.MessageSCmd, a => a.WriteDate(site));
            }
        }
    }

    /// <summary>
    /// The nick as a seat shows it: the server names a new account 游客 and its uid.
    /// </summary>
    public string ShownNick
    {
        get { return StringUtil.suitString("游客" + Uid, 8); }
    }

    void Connect()
    {
        socket = new clientSocket("127.0.0.1", port, 9, AddressFamily.Unknown);
        socket.SockConnect();
        Assert.True(socket.Connected);
    }

    public void Send(ushort cmd, ushort scmd, Action<MessageDate> body)
    {
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(cmd, scmd, 1024, Uid, 0);
        body(msg);
        socket.SendMessage(msg);
    }

    /// <summary>
    /// The first message cmd_scmd, received from now on or earlier and not taken yet, for which
    /// match (reading from the start of its body) holds; the game runs frames meanwhile. The
    /// message is returned with its read position after what match read.
    /// </summary>
    public MessageDate Expect(int cmd, int scmd, Func<MessageDate, bool> match = null, float seconds = 15)
    {
        MessageDate found = null;
        EngineHost.RunUntil(() => (found = Take(cmd, scmd, match)) != null, seconds);
        Assert.True(found != null, Name + " got no " + cmd + "_" + scmd);
        return found;
    }

    /// <summary>
    /// The matching message received so far, taken out of the inbox, or null.
    /// </summary>
    public MessageDate Take(int cmd, int scmd, Func<MessageDate, bool> match = null)
    {
        Pump();
        PumpAll();
        foreach (MessageDate candidate in inbox.Where(x => x.MessageCmd == cmd && x.MessageSCmd == scmd))
        {
            MessageDate copy = Reread(candidate);
            if (match == null || match(copy))
            {
                inbox.Remove(candidate);
                return copy;
            }
        }
        return null;
    }

    static MessageDate Reread(MessageDate m)
    {
        MessageDate copy = new MessageDate();
        copy.InitMessageHead(m.MessageCmd, m.MessageSCmd, 1024, 0, 0);
        copy.WriteDate(m.MessageValue.Take(m.MessageSize).ToArray());
        return copy;
    }

    /// <summary>
    /// Enters the table with that key and sits down at the site the server gives.
    /// </summary>
    public void Join(string key)
    {
        // What came from an earlier table is of no use at this one.
        Pump();
        inbox.Clear();
        Send(2, 106, m => m.WriteDate(key, 6));
        Expect(2, 106, m => m.ReadByte() == 0);
        Send(2, 107, m => m.WriteDate(0));
        MessageDate sat = Expect(2, 107, m => m.ReadByte() == 0);
        Site = sat.ReadByte();
    }

    public void Ready()
    {
        Send(4, 1, m => m.WriteDate((byte)20));
    }

    public void Bid(byte value)
    {
        Send(4, 14, m =>
        {
            m.WriteDate(Site);
            m.WriteDate(value);
        });
    }

    public void Bet(long amount)
    {
        Send(4, 17, m =>
        {
            m.WriteDate(Site);
            m.WriteDate(amount);
        });
    }

    public void ShowCards()
    {
        Send(4, 24, m => m.WriteDate(Site));
    }

    /// <summary>
    /// 3_10 as the game sends chat: emoji (2), phrase (3), voice (5) or text (1).
    /// </summary>
    public void Chat(byte type2, int item, string text = "")
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
        Send(3, 10, m =>
        {
            m.WriteDate((byte)3);
            m.WriteDate(type2);
            m.WriteDate((byte)0);
            m.WriteDate(Uid);
            m.WriteDate(0);
            m.WriteDate(item);
            m.WriteDate(0);
            m.WriteDate(bytes.Length);
            m.WriteDate(Site);
            m.WriteDate(bytes);
        });
    }

    /// <summary>
    /// A prop thrown at toUid, in the 21-byte form UIPlayerInfo sends.
    /// </summary>
    public void Prop(int toUid, byte item)
    {
        Send(3, 10, m =>
        {
            m.WriteDate((byte)3);
            m.WriteDate((byte)1);
            m.WriteDate((byte)0);
            m.WriteDate(Uid);
            m.WriteDate(toUid);
            m.WriteDate(item);
            m.WriteDate(0);
            m.WriteDate(0);
            m.WriteDate(Site);
        });
    }

    public void Leave()
    {
        Send(2, 108, m => m.WriteDate((byte)1));
        Expect(2, 108, m => m.ReadByte() == 0);
    }

    /// <summary>
    /// createTable over HTTP as the client does: playType#difen#jushu#diamonds#payType#bankerType.
    /// </summary>
    public string CreateRoom(string httpBase, string arguments)
    {
        using (HttpClient http = new HttpClient())
        {
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "gameid", GameConfig.GameId.ToString() }, { "username", Name }, { "groupid", "0" },
                { "tableName", "0" }, { "bnear", "0" }, { "arguments", arguments }
            });
            string json = http.PostAsync(httpBase + "/api/games/createTable", form).Result.Content.ReadAsStringAsync().Result;
            return LitJson.JsonMapper.ToObject(json)["record"].ToString();
        }
    }

    public void Dispose()
    {
        live.Remove(this);
        socket.Close();
    }
}
