// Stand-in for the game's server (not the real one): accounts, money, hearts, inventory and mail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    internal sealed class Account
    {
        public string Uid;
        public string LoginId;
        public string Password = string.Empty;
        public string Nick = string.Empty;
        public string PushType = string.Empty;
        public string PwAnswer = string.Empty;
        public readonly List<string> Socials = new List<string>(); // "type:id"
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.Ordinal);
        public int Gold;
        public int Gem;
        public int Hearts;
        public DateTime HeartClock; // UTC start of the running regeneration period
        public readonly SortedDictionary<int, int> Inventory = new SortedDictionary<int, int>();
        public readonly List<Mail> Mails = new List<Mail>();
        public readonly HashSet<string> UsedCoupons = new HashSet<string>();
        public DateTime LastLoginDay = DateTime.MinValue;
    }

    internal sealed class Mail
    {
        public string Id;
        public DateTime Sent;
        public bool IsNew = true;
        public string SenderId;
        public string SenderName;
        public string Title;
        public string Text;
        public List<string> Items;
    }

    /// <summary>
    /// Everything the server holds for the length of its run. All access goes through Handle,
    /// under one lock.
    /// </summary>
    internal sealed partial class Game
    {
        private static readonly string[] ServerOwnedNames = { "gold", "gem", "heart", "social_list", "login_days", "login_combo" };

        // Body fields of a login reply, by index. "#" names are account fields, the rest are
        // values; 6, 7 and 8 are gem, gold and hearts as Net_ST reads them.
        private static readonly string[] LoginLayout =
        {
            "#login_id", "#push_type", "social_list", "login_combo", "nick", "point", "gem", "gold", "#hearts", "item",  // 0-9
            "mission", "#new_mail", "exp", "jackpot_value", "ch_01", "ch_02", "ch_03", "ch_04", "ch_05", "ch_06",     // 10-19
            "ch_07", "ch_08", "ch_09", "ch_10", "treasures", "ep_index", "ep_states",                                 // 20-26
            "used_item_01", "used_item_02", "used_item_03", "used_item_04",                                           // 27-30
            "achivements", "sel_char_id", "sel_treasures", "play_logs",                                               // 31-34
            "best_score_01", "best_score_02", "best_score_03", "best_score_04",                                       // 35-38
            "today_score_01", "today_score_02", "today_score_03", "today_score_04", "login_days",                     // 39-43
            "best_score_01_info", "best_score_02_info", "best_score_03_info", "best_score_04_info",                   // 44-47
            "tutorial_state", "fb_invites", "free_randbox_time", "login_combo_reward", "fb_id",                       // 48-52
            "accum_score_01", "accum_score_02", "accum_score_03", "accum_score_04", "ch_11", "ch_12", "ch_13",        // 53-59
        };

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _byUid = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly Dictionary<string, Account> _byLoginId = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly HashSet<string> _givenNames = new HashSet<string>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _arrays = new Dictionary<string, string>(StringComparer.Ordinal);
        // Uids carry a per-run prefix so a device that remembers a uid from an earlier run gets
        // "not found" (and joins again) instead of "wrong password" on someone else's account.
        private readonly string _uidPrefix = Random.Shared.Next(100, 1000).ToString();
        private int _nextUid = 10001;
        private int _nextName = 10001;
        private int _nextMail = 1;

        public TextWriter Output = Console.Out;

        private void Log(string line)
        {
            line = DateTime.Now.ToString("HH:mm:ss") + " " + line;
            if (Output != null)
            {
                Output.WriteLine(line);
                Output.Flush();
            }
        }

        private static string F(List<string> fields, int index)
        {
            return index < fields.Count ? fields[index] : string.Empty;
        }

        // Accounts -----------------------------------------------------------------------------

        private Account CreateAccount(string loginId, string password)
        {
            var account = new Account
            {
                Uid = _uidPrefix + (_nextUid++).ToString(),
                LoginId = loginId,
                Password = password,
                Gold = Config.StartGold,
                Gem = Config.StartGem,
                Hearts = Config.StartHearts,
                HeartClock = DateTime.UtcNow,
            };
            foreach (var item in Config.StartItems)
                account.Inventory[item.Key] = item.Value;
            _byUid.Add(account.Uid, account);
            _byLoginId.Add(account.LoginId, account);
            return account;
        }

        /// <summary>A login id no account has and that was never handed out before.</summary>
        private string NewName()
        {
            string name;
            do
            {
                name = "guest" + (_nextName++).ToString();
            } while (_byLoginId.ContainsKey(name) || !_givenNames.Add(name));
            return name;
        }

        private Account FindByName(string name)
        {
            Account account;
            if (_byLoginId.TryGetValue(name, out account))
                return account;
            return _byUid.Values.FirstOrDefault(a => a.Nick == name);
        }

        private Account FindBySocial(string type, string id)
        {
            string key = type + ":" + id;
            return _byUid.Values.FirstOrDefault(a => a.Socials.Any(s => string.Equals(s, key, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool IsSocialType(string link, string type)
        {
            return link.StartsWith(type + ":", StringComparison.OrdinalIgnoreCase);
        }

        private static string GetValue(Account a, string name)
        {
            switch (name)
            {
                case "gold": return a.Gold.ToString();
                case "gem": return a.Gem.ToString();
                case "heart": TickHearts(a); return a.Hearts.ToString();
                case "nick": return a.Nick;
                case "password": return string.Empty; // never handed out
                case "social_list": return string.Join(",", a.Socials);
                default:
                    string value;
                    return a.Values.TryGetValue(name, out value) ? value : string.Empty;
            }
        }

        /// <summary>A value the account of that login id holds (gold, gem, heart or a stored name), or null.</summary>
        public string ReadValue(string loginId, string name)
        {
            lock (_lock)
            {
                var account = FindByName(loginId);
                return account == null ? null : GetValue(account, name);
            }
        }

        /// <summary>How many of an inventory item the account of that login id holds.</summary>
        public int ReadItemCount(string loginId, int uid)
        {
            lock (_lock)
            {
                var account = FindByName(loginId);
                int count = 0;
                if (account != null) account.Inventory.TryGetValue(uid, out count);
                return count;
            }
        }

        private static long GetNumber(Account a, string name)
        {
            long value;
            return long.TryParse(GetValue(a, name), out value) ? value : 0;
        }

        private string LoginBody(Account a)
        {
            TickHearts(a);
            var fields = new string[LoginLayout.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                string name = LoginLayout[i];
                string value;
                switch (name)
                {
                    case "#login_id": value = a.LoginId; break;
                    case "#push_type": value = a.PushType; break;
                    case "#hearts": value = HeartsField(a); break;
                    case "#new_mail": value = a.Mails.Count(m => m.IsNew).ToString(); break;
                    default: value = GetValue(a, name); break;
                }
                fields[i] = Wire.LoginField(value);
            }
            return string.Join("|", fields);
        }

        /// <summary>
        /// Attendance, once per server-local day: login_days counts the days, login_combo the
        /// consecutive days minus one, and the today_score values start again at 0.
        /// </summary>
        private static void Attend(Account a)
        {
            DateTime today = DateTime.Now.Date;
            if (a.LastLoginDay == today)
                return;

            bool consecutive = a.LastLoginDay == today.AddDays(-1);
            a.Values["login_days"] = (GetNumber(a, "login_days") + 1).ToString();
            a.Values["login_combo"] = consecutive ? (GetNumber(a, "login_combo") + 1).ToString() : "0";
            for (int i = 1; i <= 4; i++)
                a.Values["today_score_" + i.ToString("D2")] = "0";
            a.LastLoginDay = today;
        }

        // Hearts and money ---------------------------------------------------------------------

        /// <summary>
        /// Adds one heart per HeartSeconds below the maximum. At or above the maximum the clock
        /// follows the present, so the first heart spent starts a full period.
        /// </summary>
        private static void TickHearts(Account a)
        {
            DateTime now = DateTime.UtcNow;
            if (a.Hearts >= Config.HeartMax)
            {
                a.HeartClock = now;
                return;
            }
            double elapsed = (now - a.HeartClock).TotalSeconds;
            int gained = (int)Math.Min(Config.HeartMax, elapsed / Config.HeartSeconds);
            if (gained <= 0)
                return;
            a.Hearts = Math.Min(Config.HeartMax, a.Hearts + gained);
            a.HeartClock = a.Hearts >= Config.HeartMax ? now : a.HeartClock.AddSeconds(gained * Config.HeartSeconds);
        }

        private static int SecondsToNextHeart(Account a)
        {
            if (a.Hearts >= Config.HeartMax)
                return 0;
            int passed = (int)(DateTime.UtcNow - a.HeartClock).TotalSeconds;
            return Math.Max(0, Config.HeartSeconds - passed);
        }

        /// <summary>"hearts:secondsToNext:max" as the inventory and login replies carry it.</summary>
        private static string HeartsField(Account a)
        {
            TickHearts(a);
            return a.Hearts + ":" + SecondsToNextHeart(a) + ":" + Config.HeartMax;
        }

        /// <summary>Adds delta to gold or gem; false when the balance would leave 0..int.MaxValue.</summary>
        private static bool AddMoney(Account a, string currency, long delta)
        {
            long next = (currency == "gold" ? a.Gold : a.Gem) + delta;
            if (next < 0 || next > int.MaxValue)
                return false;
            if (currency == "gold")
                a.Gold = (int)next;
            else
                a.Gem = (int)next;
            return true;
        }

        // Items --------------------------------------------------------------------------------

        private static ItemDef FindItem(int uid)
        {
            return Config.Items.FirstOrDefault(i => i.Uid == uid);
        }

        /// <summary>
        /// Reads "gold:N", "gem:N", "heart:N" or "uid:N" (uid in the item table, N >= 0) and
        /// returns it in the client's own spelling, or null.
        /// </summary>
        private static string NormalizeItem(string text)
        {
            string[] parts = text.Trim().Split(':');
            int count;
            if (parts.Length != 2 || !int.TryParse(parts[1], out count) || count < 0)
                return null;
            string kind = parts[0].Trim();
            int uid;
            if (kind == "gold" || kind == "gem" || kind == "heart")
                return kind + ":" + count;
            if (int.TryParse(kind, out uid) && FindItem(uid) != null)
                return uid + ":" + count;
            return null;
        }

        /// <summary>The items of a CSV, or null when one of them is not valid.</summary>
        private static List<string> ParseItems(string csv)
        {
            var items = new List<string>();
            if (string.IsNullOrWhiteSpace(csv))
                return items;
            foreach (string part in csv.Split(','))
            {
                string item = NormalizeItem(part);
                if (item == null)
                    return null;
                items.Add(item);
            }
            return items;
        }

        /// <summary>Credits one normalized item: money, hearts (past the maximum too) or inventory.</summary>
        private static void Credit(Account a, string item)
        {
            string[] parts = item.Split(':');
            int count = int.Parse(parts[1]);
            switch (parts[0])
            {
                case "gold": AddMoney(a, "gold", count); break;
                case "gem": AddMoney(a, "gem", count); break;
                case "heart": TickHearts(a); a.Hearts += count; break;
                default: AddInventory(a, int.Parse(parts[0]), count); break;
            }
        }

        private static void AddInventory(Account a, int uid, int count)
        {
            int have;
            a.Inventory.TryGetValue(uid, out have);
            if (have + count > 0)
                a.Inventory[uid] = have + count;
            else
                a.Inventory.Remove(uid);
        }

        private static int CountOf(Account a, int uid)
        {
            int have;
            return a.Inventory.TryGetValue(uid, out have) ? have : 0;
        }

        private static string ItemDbJson()
        {
            return JsonSerializer.Serialize(Config.Items.Select(i => new { uid = i.Uid, name = i.Name, price = i.Price, currency = i.Currency }));
        }

        private static string InventoryJson(Account a)
        {
            return JsonSerializer.Serialize(new { item_list = a.Inventory.Select(p => new { id = p.Key, count = p.Value }) });
        }

        // Mail ---------------------------------------------------------------------------------

        private Mail NewMail(string senderId, string senderName, string title, string text, List<string> items)
        {
            return new Mail
            {
                Id = (_nextMail++).ToString(),
                Sent = DateTime.Now,
                SenderId = senderId,
                SenderName = senderName,
                Title = title,
                Text = text,
                Items = items,
            };
        }

        /// <summary>Mails items from the server itself (coupons, attendance).</summary>
        private void MailFromServer(Account a, string title, string itemsCsv)
        {
            a.Mails.Add(NewMail(Config.ServerSenderId, Config.ServerSenderName, title, string.Empty, ParseItems(itemsCsv) ?? new List<string>()));
        }

        private static void AddMailFields(List<string> fields, Mail m)
        {
            fields.Add(m.Id);
            fields.Add(m.Sent.Year + "-" + m.Sent.Month + "-" + m.Sent.Day + "-" + m.Sent.Hour + "-" + m.Sent.Minute);
            fields.Add(m.IsNew ? "true" : "false");
            fields.Add(m.SenderId);
            fields.Add(m.SenderName);
            fields.Add(m.Title);
            fields.Add(string.Join(",", m.Items));
        }

        // Ranking ------------------------------------------------------------------------------

        /// <summary>Accounts whose value is above 0, best first; ties keep the older account first.</summary>
        private List<Account> Ranking(string valueName)
        {
            return _byUid.Values
                .Where(a => GetNumber(a, valueName) > 0)
                .OrderByDescending(a => GetNumber(a, valueName))
                .ThenBy(a => a.Uid.Length)
                .ThenBy(a => a.Uid, StringComparer.Ordinal)
                .ToList();
        }
    }
}
