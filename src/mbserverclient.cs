/*
 * Drives a blocking request/reply session with a game server through a single shared mbclient
 * instance. reClient must run first to create that client; connect and connectServer then open the
 * session, and later calls such as login, createAvatar and the record methods send a named server
 * method aimed at the current entity id. Each call then polls for up to one second of wall-clock
 * time until a matching event or method name arrives. Replies arrive as base64 text holding BSON,
 * which is decoded into a Hashtable. The entity id and auth message kept in static fields carry
 * state from one call to the next, and reConnectServer relies on both.
 */
using System.Collections;
using UnityEngine;

public class mbserverclient : MonoBehaviour
{
    /// <summary>
    /// Null until reClient runs; every other static method dereferences it without a check.
    /// </summary>
    private static mbclient.mbclient _client = null;
    /// <summary>
    /// Replaced whenever a create_entity event is seen by connectServer, createAvatar or
    /// reConnectServer, and sent as the target of every server method call.
    /// </summary>
    private static string _entityId;
    /// <summary>
    /// Set only by createAvatar from a set_auth_msg reply, and consumed by reConnectServer.
    /// </summary>
    private static string _auth_msg;
    /// <summary>
    /// Re-read on every access, so a changed environment variable takes effect on the next connect;
    /// falls back to the loopback address when unset.
    /// </summary>
    private static string _ip { get { return System.Environment.GetEnvironmentVariable("GAME_RPC_HOST") ?? "127.0.0.1"; } }
    /// <summary>
    /// Parsed as int and then narrowed to short; a missing variable gives 8766, and a non-numeric
    /// value makes int.Parse throw FormatException.
    /// </summary>
    private static short _port { get { return (short)int.Parse(System.Environment.GetEnvironmentVariable("GAME_RPC_PORT") ?? "8766"); } }
    public static string sdkUid = string.Empty;
    /// <summary>
    /// sendProgress takes its own udid parameter, which hides this field inside that method.
    /// </summary>
    public static string udid = string.Empty;

    void Awake()
    {
    }

    /// <summary>
    /// Any previous client is released before it is replaced, so calling this again starts a fresh
    /// client and drops the current session.
    /// </summary>
    public static void reClient()
    {
        Hashtable tParam = new Hashtable();
        tParam["entity_path"] = ".";
        tParam["enforce_encryption"] = 0;
        tParam["use_keyczar"] = 0;
        tParam["loginkeypath"] = "test_rsa.pub";
        if (_client != null)
        {
            _client.release();
        }
        _client = new mbclient.mbclient(tParam);
    }

    /// <summary>
    /// Returns the client's connect code unchanged; only logging is added.
    /// </summary>
    public static int connect()
    {
        Debug.Log(string.Format("start connect: {0}:{1}", _ip, _port));
        int ret = _client.connect(_ip, _port);
        Debug.Log("connect = " + ret);
        return ret;
    }

    /// <summary>
    /// Starts the handshake and then waits for connect_reply, returning its type as an int, or -2
    /// if a second passes without one. A create_entity event arriving first updates _entityId.
    /// </summary>
    public static int connectServer()
    {
        Debug.Log("connect_server");
        _client.connect_server();

        // Busy-waits on DateTime.Now and blocks the calling thread for up to one second; every
        // waiting method here uses this same loop, and polled events that do not match are not
        // kept.
        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["event"] == "create_entity")
            {
                _entityId = (string)ret["id"];
            }

            if ((string)ret["event"] == "connect_reply")
            {
                return System.Convert.ToInt32(ret["type"]);
            }

        }

        return -2;
    }

    /// <summary>
    /// Returns true only if ping_aft_login_suc arrives within one second of sending the ping.
    /// </summary>
    public static bool isConnected()
    {
        _client.callServerMethod("ping_aft_login", null, _entityId);

        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();

            if ((string)ret["methodname"] == "ping_aft_login_suc")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a table of string keys to string values taken from the reply's d field; the table is
    /// empty on timeout or when s is -1.
    /// </summary>
    public static Hashtable login(Hashtable s)
    {
        Debug.Log("start login, entityId: " + (string)s["u"]);
        _client.callServerMethod("login", s, _entityId);
   
        Hashtable resultParams = new Hashtable();
        System.DateTime t = System.DateTime.Now;
        
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();

            if ((string)ret["methodname"] == "login_ret")
            {             
                // The parameters string is turned into UTF-8 bytes and back into chars, then
                // base64-decoded into BSON bytes, which Json.NET reads into a Hashtable; every
                // reply handler here decodes the same way.
                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));                
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);                          
                Hashtable reply = new Hashtable();

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms)) {
                        Newtonsoft.Json.JsonSerializer serializer= new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }                

                // These casts need s to come back boxed as a long and d as a string, otherwise
                // they throw InvalidCastException.
                Debug.Log("login_ret:" + (long)reply["s"]+ "  "+(string)reply["d"]);
                if ((long)reply["s"] == -1)
                {
                    return resultParams;
                }                
                
                // d is itself base64-encoded UTF-8 text, so it is decoded once more before
                // parsing.
                string data = (string)reply["d"];                
                byte[] out_b64 = System.Convert.FromBase64String(data);           
                data = System.Text.Encoding.UTF8.GetString(out_b64);
                Debug.Log("get login_ret:" + data);

                // Flat text parse rather than JSON: for example {"a": "1",\n"b": "x"} becomes {a:
                // 1,b: x} and is split on commas into "{a: 1" and "b: x}".
                data = data.Replace("\n", string.Empty);
                data = data.Replace("\t", string.Empty);
                data = data.Replace("\"", string.Empty);
                string[] parts = data.Split(',');
                
                foreach (string value in parts)
                {
                    string v = value;
                    // Only text after the last { and before the first } is kept, so "{a: 1"
                    // becomes "a: 1" and "b: x}" becomes "b: x"; an entry inside a nested object
                    // keeps only its innermost key.
                    int begin = v.LastIndexOf("{");
                    int end = v.IndexOf("}");
                    if (begin >= 0)
                    {
                        v = v.Remove(0, begin + 1);
                    }
                    if (end >= 0)
                    {
                        v = v.Remove(end);
                    }
                    // Splitting at the first colon only means "t: 12:30" gives key t and value
                    // 12:30; a piece with no colon is skipped.
                    string[] keyValue = v.Split(new char[] { ':' }, 2);
                    if (keyValue.Length < 2)
                    {
                        continue;
                    }
                    // A repeated key overwrites the earlier value.
                    resultParams[keyValue[0].Trim()] = keyValue[1].Trim();
                }
                return resultParams;
            }
        }
        return resultParams;
    }

    /// <summary>
    /// Returns true when a destroy_entity event arrives and false after one second; until then it
    /// keeps polling, taking a new entity id and the auth message as they arrive.
    /// </summary>
    public static bool createAvatar()
    {
        Debug.Log("call create_avatar, " + _entityId);
        _client.callServerMethod("create_avatar", null, _entityId);

        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["event"] == "create_entity")
            {
                _entityId = (string)ret["id"];
            }

            if ((string)ret["methodname"] == "set_auth_msg")
            {
                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);                
                Hashtable reply = new Hashtable();

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }
                
                // Stored for reConnectServer, which passes it back with the entity id.
                _auth_msg = (string)reply["auth"];
                Debug.Log("get authmsg");
            }

            if ((string)ret["event"] == "destroy_entity")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the entity id and auth message from earlier calls, and returns the connect_reply type
    /// or -2 on timeout, the same as connectServer.
    /// </summary>
    public static int reConnectServer()
    {
        Debug.Log(string.Format("call reconnect_server, entityid={0}", _entityId));
        _client.reconnect_server(_entityId, _auth_msg);

        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["event"] == "create_entity")
            {
                _entityId = (string)ret["id"];
                Debug.Log(string.Format("_entityId:{0}", _entityId));
            }

            if ((string)ret["event"] == "connect_reply")
            {
                return System.Convert.ToInt32(ret["type"]);
            }
        }
        return -2;
    }

    /// <summary>
    /// Sends sdkUid under key u and returns the reply's s, or -2 if no reply arrives within a
    /// second.
    /// </summary>
    public static int sendReconnectUID()
    {
        Hashtable msg = new Hashtable();
        msg["u"] = sdkUid;
        Debug.Log("sendReconnectUID, uid=" + sdkUid + ", entityId=" + _entityId);
        _client.callServerMethod("reconnect_get_gameUid", msg, _entityId);

        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "reconnect_get_gameUid_ret")
            {
                Debug.Log("get reconnect_get_gameUid_ret");

                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);
                Hashtable reply = new Hashtable();
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }
                // Convert.ToInt32 accepts any boxed numeric type and returns 0 for a null object,
                // so a reply without s gives 0; a value outside the int range throws
                // OverflowException.
                return System.Convert.ToInt32(reply["s"]);
            }
        }
        return -2;
    }

    /// <summary>
    /// Always returns a URL; if no token arrives within one second the token part is empty.
    /// </summary>
    public static string getSupportUrl()
    {
        _client.callServerMethod("get_support_token", null, _entityId);
        string support_token = string.Empty;

        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "get_support_token_ret")
            {
                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);
                
                Hashtable reply = new Hashtable();
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }

                support_token = (string)reply["d"];
                // Break instead of return, so the URL is built in one place for both the reply and
                // the timeout path.
                break;
            }
        }
        // EscapeDataString percent-encodes the token so that characters such as + / = cannot break
        // the query string.
        return string.Format("https://support.example/cgi-bin/csa/guide_csa.py?act=do_login_with_token&token={0}&refer=/submit_question.html", System.Uri.EscapeDataString(support_token));
    }

    /// <summary>
    /// The four values go out under the short keys c, r, n and u; the result is the reply's s, or
    /// -2 on timeout.
    /// </summary>
    public static int sendProgress(int completed, int crowned, int night, string udid)
    {
        Hashtable msg = new Hashtable();
        msg["c"] = completed;
        msg["r"] = crowned;
        msg["n"] = night;
        msg["u"] = udid;

        Debug.Log("call save_record_test," + _entityId);
        _client.callServerMethod("save_record_test", msg, _entityId);
        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "save_record_test_ret")
            {
                Debug.Log("get save_record_test_ret");

                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);
                
                Hashtable reply = new Hashtable();

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }

                return System.Convert.ToInt32(reply["s"]);
            }
        }
        return -2;
    }

    /// <summary>
    /// Platform tag v is always "android"; the result is the reply's s, or -2 on timeout.
    /// </summary>
    public static int sendRecord(string data, string sn, int soul, int gold, int completed)
    {
        Hashtable msg = new Hashtable();
        msg["d"] = data;
        msg["v"] = "android";
        msg["s"] = sn; 
        msg["l"] = soul;           
        msg["g"] = gold;
        msg["c"] = completed;

        Debug.Log("call save_record," + _entityId);
        _client.callServerMethod("save_record", msg, _entityId);
        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "save_record_ret")
            {
                Debug.Log("get save_record_ret");

                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);
                
                Hashtable reply = new Hashtable();
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }
                return System.Convert.ToInt32(reply["s"]);
            }
        }
        return -2;
    }

    /// <summary>
    /// Returns the whole decoded reply, or an empty table on timeout, which the caller cannot tell
    /// apart from an empty reply.
    /// </summary>
    public static Hashtable getRecord()
    {
        Hashtable msg = new Hashtable();          
        msg["de"] = "android";

        Debug.Log("call get_record," + _entityId);
        _client.callServerMethod("get_record", msg, _entityId);

        Hashtable noReply = new Hashtable();
        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "get_record_ret")
            {
                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"])); 
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);                
                Hashtable reply = new Hashtable(); 

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }
                return reply;           
            }
        }
        return noReply;
    }

    /// <summary>
    /// Sends the method and returns at once, without polling or reading any reply.
    /// </summary>
    public static void sendLoginLog(Hashtable s)
    {
        Debug.Log("call salog_require_data," + _entityId);
        _client.callServerMethod("salog_require_data", s, _entityId);
    }

    /// <summary>
    /// Returns the ifGrantMoney_ret reply's s, or -2 if none arrives within one second.
    /// </summary>
    public static int sendGift()
    {
        Debug.Log("call ifGrantMoney," + _entityId);
        _client.callServerMethod("ifGrantMoney", null, _entityId);
        System.DateTime t = System.DateTime.Now;
        while (System.DateTime.Now.Subtract(t).TotalSeconds < 1)
        {
            Hashtable ret = _client.poll();
            if ((string)ret["methodname"] == "ifGrantMoney_ret")
            {
                Debug.Log("get ifGrantMoney_ret");
                char[] base64Chars = System.Text.Encoding.UTF8.GetChars(System.Text.Encoding.UTF8.GetBytes((string)ret["parameters"]));
                byte[] bytes = System.Convert.FromBase64CharArray(base64Chars, 0, base64Chars.Length);                               
                Hashtable reply = new Hashtable();

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes))
                {
                    using (Newtonsoft.Json.Bson.BsonReader reader = new Newtonsoft.Json.Bson.BsonReader(ms))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        reply = serializer.Deserialize<Hashtable>(reader);
                    }
                }
                return System.Convert.ToInt32(reply["s"]);
            }
        }
        return -2;
    }

    void Update()
    {
    }
}
