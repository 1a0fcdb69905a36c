// Stand-in for the game's own server: the HTTP endpoints the game calls (see the callers in src/),
// each answering in the reply shape the caller parses. Errors are plain non-zero statuses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    public class HttpServer
    {
        readonly GameState state;
        readonly HttpListener listener = new HttpListener();

        public HttpServer(GameState state, int port)
        {
            this.state = state;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = await listener.GetContextAsync();
                    _ = Task.Run(() => Serve(ctx));
                }
            });
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            NameValueCollection q = new NameValueCollection(req.QueryString);
            string shown = req.Url.PathAndQuery;
            if (req.HttpMethod == "POST" && req.HasEntityBody)
            {
                NameValueCollection form;
                using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                    form = HttpUtility.ParseQueryString(r.ReadToEnd());
                q.Add(form);
                List<string> fields = new List<string>();
                foreach (string key in form.AllKeys)
                    fields.Add(key + "=" + (form[key].Length > 40 ? "(" + form[key].Length + " chars)" : form[key]));
                shown += "?" + string.Join("&", fields);
            }
            string reply;
            lock (state.Lock)
            {
                reply = Handle(req.Url.AbsolutePath.TrimStart('/'), q);
            }
            Console.WriteLine(req.HttpMethod + " " + shown + " -> " + (reply ?? "404"));
            byte[] body = Encoding.UTF8.GetBytes(reply ?? "not found");
            ctx.Response.StatusCode = reply == null ? 404 : 200;
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        string Handle(string path, NameValueCollection q)
        {
            switch (path)
            {
                case "Login": return Login(q);
                case "GetNubId": return GetNubId(q);
                case "GenOrder": return GenOrder(q);
                case "PayLog": return PayLog(q);
                case "ContiSign": return ContiSign(q);
                case "UsrSign": return UsrSign(q);
                case "GameMessage": return GameMessage(q);
                case "MsgReadStatus": return MsgReadStatus(q);
                case "ma38GiftCode": return GiftCodeRedeem(q);
                case "IfPaid": return IfPaid(q);
                case "PayFirstPack": return PayFirstPack(q);
                case "SaveRecord": return SaveRecordUpload(q);
                case "GetRecord": return GetRecord(q);
                case "GetSupToken": return GetSupToken(q);
                default: return null;
            }
        }

        static bool Missing(string v)
        {
            return string.IsNullOrEmpty(v) || v == "0";
        }

        // Login?u=sdkUid&s=session&l=login_channel&... -> {s, d = base64 {aid, sdkUid, token}}
        string Login(NameValueCollection q)
        {
            string uid = q["u"], session = q["s"];
            if (Missing(uid) || string.IsNullOrEmpty(session))
                return Json.Obj("s", 1, "d", "");
            Account a;
            if (!state.AccountsBySdkUid.TryGetValue(uid, out a))
                a = state.CreateAccount(null, uid);
            return Json.Obj("s", 0, "d", Json.Base64(Json.Obj("aid", a.Aid, "sdkUid", a.SdkUid, "token", Guid.NewGuid().ToString("N"))));
        }

        // GetNubId?u=aid -> {s, d = numid}. Carrier channels skip Login and use the device id as
        // aid: such an account is made here.
        string GetNubId(NameValueCollection q)
        {
            string aid = q["u"];
            if (Missing(aid))
                return Json.Obj("s", 1, "d", "");
            Account a = state.FindAid(aid) ?? state.CreateAccount(aid, aid);
            return Json.Obj("s", 0, "d", a.NumId);
        }

        // GenOrder?u=UIN&n=name&p=price -> {s, d = order id}
        string GenOrder(NameValueCollection q)
        {
            if (Missing(q["u"]) || !state.AccountsBySdkUid.ContainsKey(q["u"]))
                return Json.Obj("s", 1, "d", "");
            return Json.Obj("s", 0, "d", state.NewOrderId());
        }

        // PayLog?... -> {s} (the game only logs the reply).
        string PayLog(NameValueCollection q)
        {
            return Json.Obj("s", 0);
        }

        // ContiSign?u=aid&d=ANDROID -> {s, d = "null" | base64 flat event}
        string ContiSign(NameValueCollection q)
        {
            Account a = state.FindAid(q["u"]);
            if (a == null)
                return Json.Obj("s", 1, "d", "");
            if (DateTime.Now > state.SignEnd)
                return Json.Obj("s", 0, "d", "null");
            string[] pri = state.SignPrizes;
            int[] num = state.SignNums;
            string ev = Json.Obj("sn", state.SignSn, "des", state.SignDes,
                "startTime", state.SignStart.ToString("yyyy-MM-dd HH:mm:ss"), "endTime", state.SignEnd.ToString("yyyy-MM-dd HH:mm:ss"),
                "canSign", state.CanSign(a) ? 1 : 0, "combo", a.SignCombo,
                "firstPri", pri[0], "secPri", pri[1], "thirdPri", pri[2], "fourthPri", pri[3], "fifthPri", pri[4],
                "firstNum", num[0], "secNum", num[1], "thirdNum", num[2], "fourthNum", num[3], "fifthNum", num[4]);
            return Json.Obj("s", 0, "d", Json.Base64(ev));
        }

        // UsrSign?u=aid&s=sn&d=ANDROID -> {s}: 0 claimed, 1 no such account, 2 wrong event, 3 not today
        string UsrSign(NameValueCollection q)
        {
            Account a = state.FindAid(q["u"]);
            if (a == null)
                return Json.Obj("s", 1);
            if (q["s"] != state.SignSn)
                return Json.Obj("s", 2);
            if (!state.CanSign(a))
                return Json.Obj("s", 3);
            a.SignCombo++;
            a.LastSign = DateTime.Now;
            return Json.Obj("s", 0, "d", a.SignCombo);
        }

        // GameMessage?u=numid&a=channel&d=ANDROID -> {s, d = base64 of a JSON array of base64 mails}
        string GameMessage(NameValueCollection q)
        {
            Account a = state.FindNumId(q["u"]);
            if (a == null)
                return Json.Obj("s", 1, "d", "");
            List<string> mails = new List<string>();
            foreach (Mail m in a.Mails)
            {
                if (m.Read) continue;
                List<object> args = new List<object> { "sn", m.Sn, "sender", m.Sender, "time", m.Time,
                    "head", m.Head, "msg", m.Msg };
                args.AddRange(m.Reward.ToJsonArgs());
                mails.Add(Json.Base64(Json.Obj(args.ToArray())));
            }
            return Json.Obj("s", 0, "d", Json.Base64(Json.Array(mails)));
        }

        // MsgReadStatus?u=numid&s=sn&t=0 -> {s, d = time}: the mail is read and its rewards given once.
        string MsgReadStatus(NameValueCollection q)
        {
            Account a = state.FindNumId(q["u"]);
            Mail mail = a == null ? null : a.Mails.Find(m => m.Sn.ToString() == q["s"] && !m.Read);
            if (mail == null)
                return Json.Obj("s", 1, "d", "");
            mail.Read = true;
            return Json.Obj("s", 0, "d", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        // ma38GiftCode?userid=numid&device=ANDROID&code=C&type=channel -> {code, info = base64 rewards}
        // code: 0 ok, 1 wrong code, 2 expired, 3 used, 4 already claimed, 5 server busy (unknown player)
        string GiftCodeRedeem(NameValueCollection q)
        {
            Account a = state.FindNumId(q["userid"]);
            if (a == null)
                return Json.Obj("code", 5, "info", "");
            GiftCode g;
            string code = (q["code"] ?? string.Empty).Trim();
            if (!state.GiftCodes.TryGetValue(code, out g))
                return Json.Obj("code", 1, "info", "");
            if (DateTime.Now > g.Expires)
                return Json.Obj("code", 2, "info", "");
            if (a.GiftCodesClaimed.Contains(code))
                return Json.Obj("code", 4, "info", "");
            if (g.SingleUse && g.UsedBy != null)
                return Json.Obj("code", 3, "info", "");
            g.UsedBy = a.NumId;
            a.GiftCodesClaimed.Add(code);
            return Json.Obj("code", 0, "info", Json.Base64(Json.Obj(g.Reward.ToJsonArgs())));
        }

        // IfPaid?u=aid -> {s, p = 1 package offered, f = packs taken}
        string IfPaid(NameValueCollection q)
        {
            Account a = state.FindAid(q["u"]);
            if (a == null)
                return Json.Obj("s", 1, "p", 0, "f", 0);
            return Json.Obj("s", 0, "p", 1, "f", a.PacksTaken);
        }

        // PayFirstPack?u=aid -> {s}: counts one more pack taken (the free first pack, then each value pack).
        string PayFirstPack(NameValueCollection q)
        {
            Account a = state.FindAid(q["u"]);
            if (a == null)
                return Json.Obj("s", 1);
            a.PacksTaken++;
            return Json.Obj("s", 0, "f", a.PacksTaken);
        }

        // SaveRecord (POST form u=aid, p=platform, d=base64 save, c=completed, g=gold, s=soul) -> {s}
        string SaveRecordUpload(NameValueCollection q)
        {
            if (state.FindAid(q["u"]) == null || string.IsNullOrEmpty(q["d"]))
                return Json.Obj("s", 1);
            state.Records[q["u"] + "/" + q["p"]] = new SaveRecord { Data = q["d"],
                Completed = Num(q["c"]), Gold = Num(q["g"]), Soul = Num(q["s"]) };
            return Json.Obj("s", 0);
        }

        // GetRecord?u=aid&d=platform -> {c completed, d base64 save, g gold, s soul} (empty record if none)
        string GetRecord(NameValueCollection q)
        {
            SaveRecord r;
            if (!state.Records.TryGetValue(q["u"] + "/" + q["d"], out r))
                r = new SaveRecord { Data = "" };
            return Json.Obj("c", r.Completed, "d", r.Data, "g", r.Gold, "s", r.Soul);
        }

        // GetSupToken?u=aid -> {s, d = support token}
        string GetSupToken(NameValueCollection q)
        {
            Account a = state.FindAid(q["u"]);
            if (a == null)
                return Json.Obj("s", 1, "d", "");
            return Json.Obj("s", 0, "d", Guid.NewGuid().ToString("N"));
        }

        static long Num(string v)
        {
            long n;
            return long.TryParse(v, out n) ? n : 0;
        }
    }
}
