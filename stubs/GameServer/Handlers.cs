// Stand-in for the game's server (not the real one): one handler per request tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    internal sealed partial class Game
    {
        private delegate Reply Handler(Session s, List<string> f);

        private sealed class Route
        {
            public bool NeedsLogin;
            public Handler Run;
        }

        private readonly Dictionary<string, Route> _routes;

        public Game()
        {
            _routes = BuildRoutes();
        }

        /// <summary>
        /// Answers one request. Tags it does not serve get MSG|1; tags that need a login get
        /// MSG|11 before one.
        /// </summary>
        public Reply Handle(Session s, string tag, List<string> fields)
        {
            lock (_lock)
            {
                Route route;
                if (!_routes.TryGetValue(tag, out route))
                    return Reply.Msg(ErrorCode.TypeNotFound);
                // An account removed by KILL_ME (from any connection) is logged out everywhere.
                if (s.Account != null && !_byUid.ContainsKey(s.Account.Uid))
                    s.Account = null;
                if (route.NeedsLogin && s.Account == null)
                    return Reply.Msg(ErrorCode.LoginFirst);
                return route.Run(s, fields);
            }
        }

        private Dictionary<string, Route> BuildRoutes()
        {
            var routes = new Dictionary<string, Route>(StringComparer.Ordinal);
            void Add(string tag, bool needsLogin, Handler run) => routes.Add(tag, new Route { NeedsLogin = needsLogin, Run = run });

            // Before login.
            Add("pv", false, PublicValue);
            Add("jo", false, Join);
            Add("login", false, Login);
            Add("login_s", false, LoginSocial);
            Add("login_p", false, LoginLostPassword);
            Add("logout", false, Logout);
            Add("id", false, FindId);
            Add("rand", false, (s, f) => Reply.Ok(NewName()));
            Add("exist", false, Exist);
            foreach (string tag in new[] { "log_add", "log_mid", "log_max", "log_pattern", "pay", "pay_ad" })
                Add(tag, false, (s, f) => WriteLog(s, tag, f));

            // Logged in.
            Add("li", true, SocialLink);
            Add("KILL_ME", true, KillMe);
            Add("ge", true, (s, f) => Reply.Ok(f.Select(name => GetValue(s.Account, name)).ToList()));
            Add("ge_n", true, GetValuesOfUser);
            Add("ge_s", true, (s, f) => Reply.Ok(s.Friends.Select(a => GetValue(a, F(f, 0))).ToList()));
            Add("se", true, SetValues);
            Add("ad", true, AddValue);
            Add("ap", true, AppendValue);
            Add("ag", true, (s, f) => Reply.Ok(_arrays.TryGetValue(F(f, 0) + "\n" + F(f, 1), out string v) ? v : string.Empty));
            Add("as", true, (s, f) => { _arrays[F(f, 0) + "\n" + F(f, 1)] = F(f, 2); return Reply.Ok("ok"); });
            Add("inven", true, Inventory);
            Add("m_s", true, (s, f) => SendMail(s, f, true));
            Add("m_s_nick", true, (s, f) => SendMail(s, f, false));
            Add("m_s_admin", true, MailAdmin);
            Add("m_l", true, MailList);
            Add("m_g", true, MailGet);
            Add("m_gp", true, MailGetPart);
            Add("m_r", true, MailRead);
            Add("m_d", true, MailDelete);
            Add("fc", true, FriendCheck);
            Add("pa", true, SocialOfUser);
            Add("coupon", true, UseCoupon);
            Add("coupon_get", true, CouponInfo);
            Add("rank_my", true, RankMy);
            return routes;
        }

        // Public values ------------------------------------------------------------------------

        private Reply PublicValue(Session s, List<string> f)
        {
            switch (F(f, 0))
            {
                case "my_name": return Reply.Ok(NewName());
                // Local time in ms since 0001-01-01, as the client computes its own clock.
                case "time": return Reply.Ok((DateTime.Now.Ticks / 10000).ToString());
                case "ver_and": return Reply.Ok(Config.AndroidVersion);
                case "google_url": return Reply.Ok(Config.StoreUrl);
                case "table_ver": return Reply.Ok(Config.TableVersion);
                case "table_url": return Reply.Ok(Config.TableUrl);
                case "ads_states": return Reply.Ok(Config.AdsStates);
                case "pattern_log": return Reply.Ok(Config.PatternLog);
                case "reset_time": return Reply.Ok(Config.RankResetTime);
                case "stack_reward": return Reply.Ok(Config.StackReward);
                case "login_goods":
                {
                    var fields = new List<string> { Config.LoginGoods.Length.ToString() };
                    for (int i = 0; i < Config.LoginGoods.Length; i++)
                    {
                        fields.Add((i + 1).ToString());
                        fields.Add(Config.LoginGoods[i]);
                    }
                    return Reply.Ok(fields);
                }
                case "event_urls":
                {
                    string key = F(f, 1).Length > 0 ? F(f, 1) : "a_big_en";
                    Banner[] banners;
                    if (!Config.Banners.TryGetValue(key, out banners))
                        banners = new Banner[0];
                    var fields = new List<string> { banners.Length.ToString() };
                    foreach (var b in banners)
                        fields.AddRange(new[] { b.Title, b.ImageUrl, b.ClickUrl });
                    return Reply.Ok(fields);
                }
                case "notice1":
                case "notice2":
                {
                    // "text|version"; an empty text tells the client its cached copy is current.
                    string[] notice = F(f, 0) == "notice1" ? Config.Notice1 : Config.Notice2;
                    return Reply.Ok(F(f, 1) == notice[1] ? string.Empty : notice[0], notice[1]);
                }
                default: return Reply.Msg(ErrorCode.NotFoundId);
            }
        }

        // Accounts -----------------------------------------------------------------------------

        /// <summary>jo id|pass|socialType|socialId|pwQuestion|pwAnswer|clientMs|storeType|referrer</summary>
        private Reply Join(Session s, List<string> f)
        {
            string loginId = F(f, 0), password = F(f, 1), socialType = F(f, 2), socialId = F(f, 3);
            bool social = socialType.Length > 0 || socialId.Length > 0;
            if (loginId.Length == 0 || (social && (socialType.Length == 0 || socialId.Length == 0)) || (!social && password.Length == 0))
                return Reply.Msg(ErrorCode.InvalidValue);
            if (_byLoginId.ContainsKey(loginId) || (social && FindBySocial(socialType, socialId) != null))
                return Reply.Msg(ErrorCode.AlreadyUsed);

            Account a = CreateAccount(loginId, password);
            a.PwAnswer = F(f, 5);
            if (social)
                a.Socials.Add(socialType + ":" + socialId);
            return Reply.Ok(a.Uid);
        }

        /// <summary>login uid|password|lang|pushType[|q]; "q" marks the client's automatic re-login.</summary>
        private Reply Login(Session s, List<string> f)
        {
            Account a;
            if (!_byUid.TryGetValue(F(f, 0), out a))
                return Reply.Msg(ErrorCode.NotFoundId);
            if (a.Password != F(f, 1))
                return Reply.Msg(ErrorCode.PasswordWrong);
            return CompleteLogin(s, a, F(f, 3));
        }

        /// <summary>login_s type|id|token|lang|pushType. The stand-in cannot ask the provider, so the token is not checked.</summary>
        private Reply LoginSocial(Session s, List<string> f)
        {
            Account a = FindBySocial(F(f, 0), F(f, 1));
            if (a == null || F(f, 1).Length == 0)
                return Reply.Msg(ErrorCode.NotFoundId);
            return CompleteLogin(s, a, F(f, 4));
        }

        /// <summary>login_p loginId|token|lang|pushType; the token is the answer given at join.</summary>
        private Reply LoginLostPassword(Session s, List<string> f)
        {
            Account a;
            if (!_byLoginId.TryGetValue(F(f, 0), out a))
                return Reply.Msg(ErrorCode.NotFoundId);
            if (a.PwAnswer.Length == 0 || a.PwAnswer != F(f, 1))
                return Reply.Msg(ErrorCode.PasswordWrong);
            return CompleteLogin(s, a, F(f, 3));
        }

        private Reply CompleteLogin(Session s, Account a, string pushType)
        {
            a.PushType = pushType;
            s.Account = a;
            s.Friends.Clear();
            Attend(a);
            return Reply.Raw(LoginBody(a));
        }

        private Reply Logout(Session s, List<string> f)
        {
            s.Account = null;
            s.Friends.Clear();
            return Reply.Ok();
        }

        /// <summary>id loginId|| gives the uid of a login id; id |type|socialId that of a social link.</summary>
        private Reply FindId(Session s, List<string> f)
        {
            Account a = null;
            if (F(f, 0).Length > 0)
                _byLoginId.TryGetValue(F(f, 0), out a);
            else if (F(f, 2).Length > 0)
                a = FindBySocial(F(f, 1), F(f, 2));
            return a == null ? Reply.Msg(ErrorCode.NotFoundId) : Reply.Ok(a.Uid);
        }

        /// <summary>li type|id links a social account; li type||del removes the link of that type.</summary>
        private Reply SocialLink(Session s, List<string> f)
        {
            Account a = s.Account;
            string type = F(f, 0), id = F(f, 1);
            if (type.Length == 0)
                return Reply.Msg(ErrorCode.InvalidValue);
            if (F(f, 2) == "del")
                return a.Socials.RemoveAll(link => IsSocialType(link, type)) > 0 ? Reply.Ok("ok") : Reply.Msg(ErrorCode.NotFoundId);
            if (id.Length == 0)
                return Reply.Msg(ErrorCode.InvalidValue);

            Account owner = FindBySocial(type, id);
            if (owner == a)
                return Reply.Ok("ok");
            // Taken by another account, or this account already has a link of that type.
            if (owner != null || a.Socials.Any(link => IsSocialType(link, type)))
                return Reply.Msg(ErrorCode.AlreadyUsed);
            a.Socials.Add(type + ":" + id);
            return Reply.Ok("ok");
        }

        private Reply KillMe(Session s, List<string> f)
        {
            Account a = s.Account;
            Log("KILL_ME " + a.Uid + " " + string.Join("|", f));
            _byUid.Remove(a.Uid);
            _byLoginId.Remove(a.LoginId);
            s.Account = null;
            return Reply.Ok("ok");
        }

        private Reply WriteLog(Session s, string tag, List<string> f)
        {
            Log(tag + " " + (s.Account != null ? s.Account.Uid : "-") + " " + string.Join("|", f));
            return Reply.Ok("ok");
        }

        // Values -------------------------------------------------------------------------------

        /// <summary>ge_n nick|name1|name2... : values of another user, found by nick or login id.</summary>
        private Reply GetValuesOfUser(Session s, List<string> f)
        {
            Account a = FindByName(F(f, 0));
            if (a == null)
                return Reply.Msg(ErrorCode.NotFoundId);
            return Reply.Ok(f.Skip(1).Select(name => GetValue(a, name)).ToList());
        }

        /// <summary>se name|value[|name|value...]. "nick" and "password" change the account.</summary>
        private Reply SetValues(Session s, List<string> f)
        {
            Account a = s.Account;
            for (int i = 0; i < f.Count; i += 2)
            {
                if (f[i].Length == 0)
                    return Reply.Msg(ErrorCode.InvalidValue);
                if (ServerOwnedNames.Contains(f[i]))
                    return Reply.Msg(ErrorCode.NoPermission);
            }
            for (int i = 0; i < f.Count; i += 2)
            {
                string name = f[i], value = F(f, i + 1);
                if (name == "nick")
                    a.Nick = value;
                else if (name == "password")
                    a.Password = value;
                else
                {
                    if (name == "login_stack")
                        MailAttendanceRewards(a, GetNumber(a, "login_stack"), long.TryParse(value, out long stack) ? stack : 0);
                    a.Values[name] = value;
                }
            }
            return Reply.Ok("ok");
        }

        /// <summary>
        /// The client only records how many attendance days were rewarded (login_stack); the
        /// rewards themselves (login_goods) are mailed here, one mail per newly counted day.
        /// </summary>
        private void MailAttendanceRewards(Account a, long from, long to)
        {
            for (long day = Math.Max(0, from); day < to && day < from + Config.LoginGoods.Length; day++)
                MailFromServer(a, "Attendance reward day " + (day + 1), Config.LoginGoods[day % Config.LoginGoods.Length]);
        }

        /// <summary>
        /// ad name|delta. gold and gem answer the new balance, heart answers "hearts:secondsToNext";
        /// a balance may not go below 0 (MSG|12). Other values are whole numbers.
        /// </summary>
        private Reply AddValue(Session s, List<string> f)
        {
            Account a = s.Account;
            string name = F(f, 0);
            long delta;
            if (name.Length == 0 || !long.TryParse(F(f, 1), out delta))
                return Reply.Msg(ErrorCode.InvalidValue);

            switch (name)
            {
                case "gold":
                case "gem":
                    if (!AddMoney(a, name, delta))
                        return Reply.Msg(ErrorCode.InvalidValue);
                    return Reply.Ok(GetValue(a, name));
                case "heart":
                    TickHearts(a);
                    if (a.Hearts + delta < 0 || a.Hearts + delta > int.MaxValue)
                        return Reply.Msg(ErrorCode.InvalidValue);
                    a.Hearts += (int)delta;
                    TickHearts(a);
                    return Reply.Ok(a.Hearts + ":" + SecondsToNextHeart(a));
            }
            if (ServerOwnedNames.Contains(name) || name == "nick" || name == "password")
                return Reply.Msg(ErrorCode.NoPermission);

            string current = GetValue(a, name);
            long number = 0;
            if (current.Length > 0 && !long.TryParse(current, out number))
                return Reply.Msg(ErrorCode.InvalidValue);
            a.Values[name] = (number + delta).ToString();
            return Reply.Ok(a.Values[name]);
        }

        /// <summary>ap name|value appends to a comma-separated list value.</summary>
        private Reply AppendValue(Session s, List<string> f)
        {
            Account a = s.Account;
            string name = F(f, 0);
            if (name.Length == 0 || ServerOwnedNames.Contains(name) || name == "nick" || name == "password")
                return Reply.Msg(ErrorCode.InvalidValue);
            string current = GetValue(a, name);
            a.Values[name] = current.Length == 0 ? F(f, 1) : current + "," + F(f, 1);
            return Reply.Ok("ok");
        }

        private Reply Exist(Session s, List<string> f)
        {
            string name = F(f, 0), value = F(f, 1);
            bool found = name == "login_id" ? _byLoginId.ContainsKey(value) : _byUid.Values.Any(a => GetValue(a, name) == value);
            return Reply.Ok(found ? "1" : "0");
        }

        // Inventory ----------------------------------------------------------------------------

        /// <summary>
        /// inven db|ver, now, money, and buy/add/use/del/sell|uid:count[|uid:count...]. Changes
        /// answer "op|ok|gem|gold|h:s:m|json" or "op|reason" (low_gold or fail).
        /// </summary>
        private Reply Inventory(Session s, List<string> f)
        {
            Account a = s.Account;
            string op = F(f, 0);
            switch (op)
            {
                case "db":
                    // An empty list tells the client its cached table of that version is current.
                    return Reply.Ok("db", F(f, 1) == Config.ItemDbVersion ? string.Empty : ItemDbJson(), Config.ItemDbVersion);
                case "now":
                case "money":
                    return Reply.Ok(op, a.Gem.ToString(), a.Gold.ToString(), HeartsField(a), InventoryJson(a));
                case "buy":
                case "add":
                case "use":
                case "del":
                case "sell":
                    string result = ChangeInventory(a, op, f);
                    if (result != "ok")
                        return Reply.Ok(op, result);
                    return Reply.Ok(op, "ok", a.Gem.ToString(), a.Gold.ToString(), HeartsField(a), InventoryJson(a));
                default:
                    return Reply.Msg(ErrorCode.InvalidValue);
            }
        }

        private static string ChangeInventory(Account a, string op, List<string> f)
        {
            // Sum the entries per uid; all of them must be known and counted above 0.
            var counts = new Dictionary<int, int>();
            for (int i = 1; i < f.Count; i++)
            {
                string[] parts = f[i].Split(':');
                int uid, count;
                if (parts.Length != 2 || !int.TryParse(parts[0], out uid) || !int.TryParse(parts[1], out count) || count <= 0 || FindItem(uid) == null)
                    return "fail";
                counts.TryGetValue(uid, out int sum);
                counts[uid] = sum + count;
            }
            if (counts.Count == 0)
                return "fail";

            if (op == "use" || op == "del" || op == "sell")
            {
                if (counts.Any(p => CountOf(a, p.Key) < p.Value))
                    return "fail";
                foreach (var p in counts)
                {
                    AddInventory(a, p.Key, -p.Value);
                    if (op == "sell")
                    {
                        ItemDef item = FindItem(p.Key);
                        AddMoney(a, item.Currency, (long)item.Price * p.Value * Config.SellPercent / 100);
                    }
                }
                return "ok";
            }

            if (op == "buy")
            {
                long gold = counts.Where(p => FindItem(p.Key).Currency == "gold").Sum(p => (long)FindItem(p.Key).Price * p.Value);
                long gem = counts.Where(p => FindItem(p.Key).Currency == "gem").Sum(p => (long)FindItem(p.Key).Price * p.Value);
                // "low_gold" is the only shortage answer the client knows, for either currency.
                if (gold > a.Gold || gem > a.Gem)
                    return "low_gold";
                AddMoney(a, "gold", -gold);
                AddMoney(a, "gem", -gem);
            }
            foreach (var p in counts)
                AddInventory(a, p.Key, p.Value);
            return "ok";
        }

        // Mail ---------------------------------------------------------------------------------

        /// <summary>
        /// m_s_nick receiver|senderName|title|text|items and m_s receiverUid|... . The text may
        /// hold '|', so the fields between title and items are joined back. Items may only be
        /// mailed to oneself (the client's way of granting rewards).
        /// </summary>
        private Reply SendMail(Session s, List<string> f, bool byUid)
        {
            Account a = s.Account;
            string receiver = F(f, 0);
            string text = f.Count > 5 ? string.Join("|", f.Skip(3).Take(f.Count - 4)) : F(f, 3);
            List<string> items = ParseItems(f.Count >= 5 ? f[f.Count - 1] : string.Empty);
            if (items == null)
                return Reply.Msg(ErrorCode.InvalidValue);

            Mail mail = NewMail(a.Uid, F(f, 1), F(f, 2), text, items);
            if (!byUid && receiver == Config.ErrorReceiver)
            {
                Log("mail to " + receiver + " from " + a.Uid + ": " + mail.Title + " / " + mail.Text);
                return Reply.Ok("ok");
            }

            Account target;
            if (byUid)
                _byUid.TryGetValue(receiver, out target);
            else
                target = FindByName(receiver);
            if (target == null)
                return Reply.Msg(ErrorCode.NotFoundId);
            if (target != a && items.Count > 0)
                return Reply.Msg(ErrorCode.NoPermission);
            target.Mails.Add(mail);
            return Reply.Ok("ok");
        }

        /// <summary>m_s_admin type|title|text: printed.</summary>
        private Reply MailAdmin(Session s, List<string> f)
        {
            Mail mail = NewMail(s.Account.Uid, s.Account.LoginId, F(f, 1), F(f, 2), new List<string>());
            Log("m_s_admin " + s.Account.Uid + " [" + F(f, 0) + "] " + mail.Title + " / " + mail.Text);
            return Reply.Ok("ok");
        }

        /// <summary>m_l start|length: "total" then 7 fields per mail, newest first, at most 100.</summary>
        private Reply MailList(Session s, List<string> f)
        {
            int start, length;
            if (!int.TryParse(F(f, 0), out start) || !int.TryParse(F(f, 1), out length) || start < 0)
                return Reply.Msg(ErrorCode.InvalidValue);

            List<Mail> mails = s.Account.Mails;
            var fields = new List<string> { mails.Count.ToString() };
            int take = Math.Min(Math.Min(length, Config.MailPageMax), mails.Count - start);
            for (int i = 0; i < take; i++)
                AddMailFields(fields, mails[mails.Count - 1 - start - i]);
            return Reply.Ok(fields);
        }

        /// <summary>m_g id: the mail's 7 list fields and its text; marks it read.</summary>
        private Reply MailGet(Session s, List<string> f)
        {
            Mail mail = s.Account.Mails.FirstOrDefault(m => m.Id == F(f, 0));
            if (mail == null)
                return Reply.Msg(ErrorCode.NotFoundId);
            mail.IsNew = false;
            var fields = new List<string>();
            AddMailFields(fields, mail);
            fields.Add(mail.Text);
            return Reply.Ok(fields);
        }

        /// <summary>m_gp id|item: credits that one item and takes it out of the mail; "fail" if absent.</summary>
        private Reply MailGetPart(Session s, List<string> f)
        {
            Account a = s.Account;
            Mail mail = a.Mails.FirstOrDefault(m => m.Id == F(f, 0));
            string item = NormalizeItem(F(f, 1));
            if (mail == null || item == null || !mail.Items.Remove(item))
                return Reply.Ok("fail");
            Credit(a, item);
            mail.IsNew = false;
            return Reply.Ok("ok");
        }

        /// <summary>m_r id|id...: credits every item still in those mails and marks them read.</summary>
        private Reply MailRead(Session s, List<string> f)
        {
            Account a = s.Account;
            foreach (Mail mail in a.Mails.Where(m => f.Contains(m.Id)))
            {
                foreach (string item in mail.Items)
                    Credit(a, item);
                mail.Items.Clear();
                mail.IsNew = false;
            }
            return Reply.Ok("ok");
        }

        private Reply MailDelete(Session s, List<string> f)
        {
            s.Account.Mails.RemoveAll(m => f.Contains(m.Id));
            return Reply.Ok("ok");
        }

        // Friends ------------------------------------------------------------------------------

        /// <summary>
        /// fc type:id|type:id...: one character per entry, 'o' when that social id belongs to an
        /// account. The accounts found are what a following ge_s reads.
        /// </summary>
        private Reply FriendCheck(Session s, List<string> f)
        {
            s.Friends.Clear();
            if (f.Count == 1 && f[0].Length == 0)
                return Reply.Ok(string.Empty);

            var result = new char[f.Count];
            for (int i = 0; i < f.Count; i++)
            {
                int colon = f[i].IndexOf(':');
                Account friend = colon > 0 ? FindBySocial(f[i].Substring(0, colon), f[i].Substring(colon + 1)) : null;
                result[i] = friend != null ? 'o' : 'x';
                if (friend != null)
                    s.Friends.Add(friend);
            }
            return Reply.Ok(new string(result));
        }

        /// <summary>pa nick: the social links of the user with that nick or login id.</summary>
        private Reply SocialOfUser(Session s, List<string> f)
        {
            Account a = FindByName(F(f, 0));
            return a == null ? Reply.Msg(ErrorCode.NotFoundId) : Reply.Ok(GetValue(a, "social_list"));
        }

        // Coupons ------------------------------------------------------------------------------

        private static Coupon FindCoupon(string serial)
        {
            serial = serial.Trim().ToUpperInvariant();
            return Config.Coupons.FirstOrDefault(c => c.Serial == serial);
        }

        /// <summary>
        /// coupon serial: success (reward mailed), fake, dateover, used (by this account), or
        /// already_pre|group when another coupon of the same group was used.
        /// </summary>
        private Reply UseCoupon(Session s, List<string> f)
        {
            Account a = s.Account;
            Coupon coupon = FindCoupon(F(f, 0));
            if (coupon == null)
                return Reply.Ok("fake");
            if (coupon.Expires != null && DateTime.Now > coupon.Expires.Value)
                return Reply.Ok("dateover");
            if (a.UsedCoupons.Contains(coupon.Serial))
                return Reply.Ok("used");
            if (coupon.Group.Length > 0 && Config.Coupons.Any(c => c.Group == coupon.Group && a.UsedCoupons.Contains(c.Serial)))
                return Reply.Ok("already_pre", coupon.Group);

            a.UsedCoupons.Add(coupon.Serial);
            MailFromServer(a, "Coupon " + coupon.Serial, coupon.Items);
            return Reply.Ok("success");
        }

        /// <summary>coupon_get serial: the coupon's items, or fake / dateover.</summary>
        private Reply CouponInfo(Session s, List<string> f)
        {
            Coupon coupon = FindCoupon(F(f, 0));
            if (coupon == null)
                return Reply.Ok("fake");
            if (coupon.Expires != null && DateTime.Now > coupon.Expires.Value)
                return Reply.Ok("dateover");
            return Reply.Ok(coupon.Items);
        }

        // Ranking ------------------------------------------------------------------------------

        /// <summary>
        /// rank_my value|start|length[|extra...]: "myRank|rankedUsers|count" (myRank 1-based, 0 =
        /// unranked), then per entry "loginId|score" and one field per extra value name.
        /// </summary>
        private Reply RankMy(Session s, List<string> f)
        {
            string name = F(f, 0);
            int start, length;
            if (name.Length == 0 || !int.TryParse(F(f, 1), out start) || !int.TryParse(F(f, 2), out length))
                return Reply.Msg(ErrorCode.InvalidValue);

            List<Account> ranking = Ranking(name);
            start = Math.Max(0, start);
            int count = Math.Max(0, Math.Min(length, ranking.Count - start));
            var fields = new List<string> { (ranking.IndexOf(s.Account) + 1).ToString(), ranking.Count.ToString(), count.ToString() };
            foreach (Account a in ranking.Skip(start).Take(count))
            {
                fields.Add(a.LoginId);
                fields.Add(GetNumber(a, name).ToString());
                for (int i = 3; i < f.Count; i++)
                    fields.Add(GetValue(a, f[i]));
            }
            return Reply.Ok(fields);
        }
    }
}
