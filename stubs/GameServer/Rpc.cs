// Stand-in for the game's own server: the RPC side that the native client library speaks
// (stubs/csharpclientcpp, one text line per message): the entities it creates on the client and the methods
// that mbserverclient calls, each answered as the reply the game waits for. Replies are the events the client
// reads: {"event": "entity_message", "id": ..., "methodname": ..., "parameters": <base64 BSON>}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class RpcServer
    {
        // An avatar kept for reconnects: its player and the auth message the client must show.
        class Avatar
        {
            public Account Player;
            public string Auth;
        }

        // One connected client: its account entity (before create_avatar), its avatar entity (after).
        class Session
        {
            public StreamWriter Out;
            public string AccountId;
            public string AvatarId;
            public Account Player;
        }

        readonly GameState state;
        readonly TcpListener listener;
        readonly Dictionary<string, Avatar> avatars = new Dictionary<string, Avatar>();

        public RpcServer(GameState state, int port)
        {
            this.state = state;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient c = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(c));
                }
            });
        }

        void Serve(TcpClient c)
        {
            using (c)
            using (NetworkStream ns = c.GetStream())
            using (StreamReader r = new StreamReader(ns, new UTF8Encoding(false)))
            {
                Session s = new Session { Out = new StreamWriter(ns, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true } };
                try
                {
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        lock (state.Lock)
                        {
                            Handle(s, line.Split(' '));
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 24);
        }

        void Send(Session s, params object[] keysAndValues)
        {
            s.Out.WriteLine(Json.Obj(keysAndValues));
        }

        void Reply(Session s, string id, string method, params object[] keysAndValues)
        {
            Console.WriteLine("RPC " + id + " <- " + method + " " + Json.Obj(keysAndValues));
            Send(s, "event", "entity_message", "id", id, "methodname", method,
                "parameters", Convert.ToBase64String(Bson.Write(keysAndValues)));
        }

        void Handle(Session s, string[] msg)
        {
            switch (msg[0])
            {
                case "connect_server":
                    s.AccountId = NewId();
                    Console.WriteLine("RPC connect_server " + msg[1] + " -> ClientAccount " + s.AccountId);
                    Send(s, "event", "create_entity", "id", s.AccountId, "entitytype", "ClientAccount", "info", "");
                    Send(s, "event", "connect_reply", "type", 1);
                    break;
                case "reconnect_server":
                    Reconnect(s, msg[2], msg.Length > 3 ? msg[3] : "");
                    break;
                case "call":
                    Call(s, msg[1], msg[2], Bson.Read(Convert.FromBase64String(msg[3])));
                    break;
                default:
                    Console.WriteLine("RPC unknown message " + msg[0]);
                    break;
            }
        }

        // reconnect_server: the avatar comes back with its auth message (connect_reply 2), else a new account
        // entity is made (connect_reply 3) on which the client names its player again (reconnect_get_gameUid).
        void Reconnect(Session s, string avatarId, string auth)
        {
            Avatar a;
            if (avatars.TryGetValue(avatarId, out a) && a.Auth == auth)
            {
                s.AvatarId = avatarId;
                s.Player = a.Player;
                Console.WriteLine("RPC reconnect_server " + avatarId + " -> reconnected");
                Send(s, "event", "create_entity", "id", avatarId, "entitytype", "ClientAvatar", "info", "");
                Send(s, "event", "connect_reply", "type", 2, "entityid", avatarId, "extramsg", "reconnected");
                return;
            }
            s.AccountId = NewId();
            Console.WriteLine("RPC reconnect_server " + avatarId + " -> failed");
            Send(s, "event", "create_entity", "id", s.AccountId, "entitytype", "ClientAccount", "info", "");
            Send(s, "event", "connect_reply", "type", 3);
        }

        void Call(Session s, string id, string method, Dictionary<string, object> p)
        {
            Console.WriteLine("RPC " + id + " -> " + method);
            if (id == s.AccountId && s.AccountId != null)
                AccountCall(s, id, method, p);
            else if (id == s.AvatarId && s.AvatarId != null)
                AvatarCall(s, id, method, p);
            else
                Console.WriteLine("RPC no entity " + id + " on this connection");
        }

        void AccountCall(Session s, string id, string method, Dictionary<string, object> p)
        {
            switch (method)
            {
                // login {u: SDK uid, s: SDK session} -> login_ret {s: 0 | -1 refused, d: base64 {aid, sdkUid, numid}}
                case "login":
                {
                    string uid = Str(p, "u"), session = Str(p, "s");
                    if (uid == "" || session == "")
                    {
                        Reply(s, id, "login_ret", "s", -1, "d", "");
                        return;
                    }
                    Account a;
                    if (!state.AccountsBySdkUid.TryGetValue(uid, out a))
                        a = state.CreateAccount(null, uid);
                    s.Player = a;
                    Reply(s, id, "login_ret", "s", 0, "d", Json.Base64(Json.Obj("aid", a.Aid, "sdkUid", a.SdkUid, "numid", a.NumId)));
                    return;
                }
                // create_avatar (after login): the avatar entity with its auth message, then the account entity goes.
                case "create_avatar":
                {
                    if (s.Player == null)
                        return;
                    s.AvatarId = NewId();
                    Avatar a = new Avatar { Player = s.Player, Auth = Guid.NewGuid().ToString("N") };
                    avatars[s.AvatarId] = a;
                    Send(s, "event", "create_entity", "id", s.AvatarId, "entitytype", "ClientAvatar", "info", "");
                    Reply(s, s.AvatarId, "set_auth_msg", "auth", a.Auth);
                    Send(s, "event", "destroy_entity", "id", id, "entitytype", "ClientAccount", "info", "");
                    s.AccountId = null;
                    return;
                }
                // reconnect_get_gameUid {u: SDK uid} -> {s: 0 known player, 1 unknown}
                case "reconnect_get_gameUid":
                {
                    Account a;
                    bool known = state.AccountsBySdkUid.TryGetValue(Str(p, "u"), out a);
                    if (known)
                        s.Player = a;
                    Reply(s, id, "reconnect_get_gameUid_ret", "s", known ? 0 : 1);
                    return;
                }
                case "save_record_test":
                    SaveProgress(s, id);
                    return;
            }
            Console.WriteLine("RPC ClientAccount has no method " + method);
        }

        void AvatarCall(Session s, string id, string method, Dictionary<string, object> p)
        {
            string aid = s.Player.Aid;
            switch (method)
            {
                case "ping_aft_login":
                    Reply(s, id, "ping_aft_login_suc");
                    return;
                case "get_support_token":
                    Reply(s, id, "get_support_token_ret", "d", Guid.NewGuid().ToString("N"));
                    return;
                case "save_record_test":
                    SaveProgress(s, id);
                    return;
                // save_record {d: base64 save, v: platform, s: sn, l: soul, g: gold, c: completed} -> {s: 0 | 1 no data}
                case "save_record":
                {
                    if (Str(p, "d") == "")
                    {
                        Reply(s, id, "save_record_ret", "s", 1);
                        return;
                    }
                    state.Records[aid + "/" + Str(p, "v")] = new SaveRecord { Data = Str(p, "d"),
                        Completed = Num(p, "c"), Gold = Num(p, "g"), Soul = Num(p, "l") };
                    Reply(s, id, "save_record_ret", "s", 0);
                    return;
                }
                // get_record {de: platform} -> the record under the keys it was saved with (empty if none)
                case "get_record":
                {
                    SaveRecord r;
                    if (!state.Records.TryGetValue(aid + "/" + Str(p, "de"), out r))
                        r = new SaveRecord { Data = "" };
                    Reply(s, id, "get_record_ret", "d", r.Data, "c", r.Completed, "g", r.Gold, "l", r.Soul);
                    return;
                }
                // ifGrantMoney -> {s: 0}: the stand-in has no money to grant
                case "ifGrantMoney":
                    Reply(s, id, "ifGrantMoney_ret", "s", 0);
                    return;
                case "salog_require_data":
                    Console.WriteLine("RPC login log of " + aid + ": " + string.Join(" ", p.Keys));
                    return;
            }
            Console.WriteLine("RPC ClientAvatar has no method " + method);
        }

        // save_record_test {c: completed, r: crowned, n: night, u: udid} -> {s: 0}
        void SaveProgress(Session s, string id)
        {
            Reply(s, id, "save_record_test_ret", "s", 0);
        }

        static string Str(Dictionary<string, object> p, string key)
        {
            object v;
            return p.TryGetValue(key, out v) && v != null ? Convert.ToString(v) : "";
        }

        static long Num(Dictionary<string, object> p, string key)
        {
            object v;
            return p.TryGetValue(key, out v) && v is long n ? n : 0;
        }
    }
}
