// Stand-in for the game's own server: the state it keeps (accounts, the daily sign-in event,
// mailboxes, gift codes, the sales-package state, uploaded save records).
// Plain and in memory: no real accounts or payments. Callers hold Lock while they use it.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Account
    {
        public string Aid;
        public string SdkUid;
        public string NumId;
        public int SignCombo;             // days of the sign-in event already claimed (0..5)
        public DateTime LastSign = DateTime.MinValue;
        public int PacksTaken;            // sales package: 0 = free first pack not taken yet
        public List<Mail> Mails = new List<Mail>();
        public HashSet<string> GiftCodesClaimed = new HashSet<string>();
    }

    public class Mail
    {
        public int Sn;
        public string Sender;
        public long Time;
        public string Head;
        public string Msg;                // "\n" separates lines
        public Reward Reward = new Reward();
        public bool Read;
    }

    // The reward keys the game reads: gold, soul, missile, resource, shield, buff, unbuff.
    public class Reward : List<KeyValuePair<string, int>>
    {
        public Reward With(string key, int num)
        {
            Add(new KeyValuePair<string, int>(key, num));
            return this;
        }

        public object[] ToJsonArgs()
        {
            List<object> args = new List<object>();
            foreach (KeyValuePair<string, int> kv in this)
            {
                args.Add(kv.Key);
                args.Add(kv.Value);
            }
            return args.ToArray();
        }
    }

    public class GiftCode
    {
        public Reward Reward;
        public bool SingleUse;            // true: one player only; false: once per player
        public DateTime Expires;
        public string UsedBy;
    }

    public class SaveRecord
    {
        public string Data;               // base64 of the save file
        public long Completed;
        public long Gold;
        public long Soul;
    }

    public class GameState
    {
        public readonly object Lock = new object();

        public readonly Dictionary<string, Account> AccountsByAid = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> AccountsBySdkUid = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> AccountsByNumId = new Dictionary<string, Account>();
        public readonly Dictionary<string, GiftCode> GiftCodes = new Dictionary<string, GiftCode>();
        public readonly Dictionary<string, SaveRecord> Records = new Dictionary<string, SaveRecord>(); // key: aid + "/" + platform

        // Texts use full-width punctuation: the game splits replies on ASCII ',' and ':'.
        // The daily sign-in event: five days of rewards, running from yesterday for a week.
        public readonly string SignSn = "1";
        public readonly string SignDes = "连续签到五天，领取魔王的礼物";
        public readonly DateTime SignStart = DateTime.Today.AddDays(-1);
        public readonly DateTime SignEnd = DateTime.Today.AddDays(6).AddSeconds(-1);
        public readonly string[] SignPrizes = { "gold", "soul", "missile", "resource", "shield" };
        public readonly int[] SignNums = { 500, 5, 1, 1, 2 };

        int nextAccount = 1;
        int nextOrder = 1;

        public GameState()
        {
            DateTime today = DateTime.Today;
            AddGiftCode("CASTLE2024", false, today.AddYears(1), new Reward().With("gold", 2000).With("soul", 20).With("missile", 1));
            AddGiftCode("VIP8888", true, today.AddYears(1), new Reward().With("soul", 100).With("shield", 2).With("buff", 1));
            AddGiftCode("SPRING2013", false, today.AddDays(-30), new Reward().With("gold", 500));
        }

        void AddGiftCode(string code, bool singleUse, DateTime expires, Reward reward)
        {
            GiftCodes[code] = new GiftCode { SingleUse = singleUse, Expires = expires, Reward = reward };
        }

        // A new account: ids, and a mailbox with a welcome gift, notices and rewards (7 mails: two pages).
        public Account CreateAccount(string aid, string sdkUid)
        {
            int n = nextAccount++;
            Account a = new Account();
            a.Aid = aid ?? (100000 + n).ToString();
            a.SdkUid = sdkUid ?? a.Aid;
            a.NumId = (800000 + n).ToString();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            AddMail(a, 1, now - 3600, "欢迎来到魔王城堡", "欢迎你，新的魔王！\n这是见面礼，请收下。", new Reward().With("gold", 1000).With("soul", 10));
            AddMail(a, 2, now - 3000, "更新公告", "新增海滩章节.\n修复了一些问题.\n感谢你的支持.", new Reward());
            AddMail(a, 3, now - 2400, "导弹补给", "邪恶导弹一枚.", new Reward().With("missile", 1));
            AddMail(a, 4, now - 1800, "护盾补给", "公主护盾一个.", new Reward().With("shield", 1));
            AddMail(a, 5, now - 1200, "资源补给", "超级资源两个.", new Reward().With("resource", 2));
            AddMail(a, 6, now - 600, "加倍器", "金币加倍器.", new Reward().With("buff", 1));
            AddMail(a, 7, now - 60, "维护通知", "明天凌晨维护一小时.", new Reward());
            AccountsByAid[a.Aid] = a;
            AccountsBySdkUid[a.SdkUid] = a;
            AccountsByNumId[a.NumId] = a;
            return a;
        }

        void AddMail(Account a, int sn, long time, string head, string msg, Reward reward)
        {
            a.Mails.Add(new Mail { Sn = sn, Sender = "魔王城堡", Time = time, Head = head, Msg = msg, Reward = reward });
        }

        public string NewOrderId()
        {
            return "ZV" + DateTime.Now.ToString("yyyyMMddHHmmss") + (nextOrder++).ToString("D4");
        }

        public Account FindAid(string aid)
        {
            Account a;
            return aid != null && AccountsByAid.TryGetValue(aid, out a) ? a : null;
        }

        public Account FindNumId(string numId)
        {
            Account a;
            return numId != null && AccountsByNumId.TryGetValue(numId, out a) ? a : null;
        }

        public bool CanSign(Account a)
        {
            DateTime today = DateTime.Today;
            return today >= SignStart.Date && today <= SignEnd && a.SignCombo < 5 && a.LastSign.Date != today;
        }
    }
}
