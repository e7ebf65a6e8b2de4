/*
 * Client side of a text protocol with a game server, shared through a single instance. Call_ and
 * Friend_ methods build pipe-joined requests and pass them to Send, which queues each one with its
 * sender and MSG_TYPE. Get_Sand_Msg transmits the queue head, and Receive_Parse treats each
 * incoming text as the reply to that head, checks it and dispatches it to the sender's Event.
 * Along the way it caches currency, hearts, the inventory and price table, notices and the event
 * list, keeping versioned data in PlayerPrefs as Base64. A successful login is remembered and
 * re-queued at the head when SYSTEM_MESSAGE reports a reconnect, while socket and system events go
 * to the most recent sender.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;

using LitJson;
using DG.Tweening;
using System;

public class Net_ST {
	/// <summary>
	/// Created by the static field initializer, so the private constructor runs once and every
	/// caller shares the same socket, queue and inventory state through I.
	/// </summary>
	static private Net_ST instance = new Net_ST();
	public static Net_ST I { get { return instance; } }

	/// <summary>
	/// Socket component on the "Net Socket" GameObject; every state check and transmission goes
	/// through it.
	/// </summary>
	NetSocket m_netSocket = null;
	/// <summary>
	/// Receiver of socket-state and system events; replaced by each Send and by Connect when a
	/// sender is given, so it tracks the most recent requester.
	/// </summary>
	public MonoBehaviour_Event m_last_sender = null;
	/// <summary>
	/// Receives SERVER_ALERT messages even when no request is pending; set through
	/// Regist_AlertForm.
	/// </summary>
	public MonoBehaviour_Event m_alert_receiver = null;

	/// <summary>
	/// Login request that last got a valid reply; SYSTEM_MESSAGE replays it on SERVER_CONNECT, and
	/// Exit, Call_Logout and KILL_ME clear it so no replay follows.
	/// </summary>
	public string m_Q_LoginMsg;

	/// <summary>
	/// Pending login text recorded by Send; it becomes m_Q_LoginMsg only when the login reply
	/// passes the checks in Receive_Parse.
	/// </summary>
	string m_login_msg = string.Empty;
	/// <summary>
	/// Cached event-list payload; once non-empty, Call_EVENT_LIST answers from it without a
	/// request.
	/// </summary>
	string m_event_list_msg = string.Empty;

	public IDictionary<string, Texture2D> eventImage = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Currency values written by Inven_DataUpdate from login and inventory replies.
	/// </summary>
	public D_Int32 INVEN_GEM = 0;
	public D_Int32 INVEN_GOLD = 0;
	public D_Int32 INVEN_HEART = 0;
	public D_Int32 INVEN_HEART_MAX = 0;
	/// <summary>
	/// Absolute time when the next heart charges; written only through the INVEN_HEART_SEC setter.
	/// </summary>
	DateTime m_Time_Heart_Charge = DateTime.Now;

	/// <summary>
	/// Latest inventory JSON; replaced only when a reply carries a non-empty JSON field.
	/// </summary>
	public JsonData JSON_INVEN_NOW;
	/// <summary>
	/// Price entries keyed by their uid field, rebuilt whole on every inven db reply.
	/// </summary>
	public Dictionary<int, JsonData> DIC_JSON_PRICE_DB;


	/// <summary>
	/// One queued request: who asked, the MSG_TYPE that decides how the reply is handled, the text
	/// sent and, once it arrives, the text received.
	/// </summary>
	class QueueObj {
		public MonoBehaviour_Event m_sender;
		public MSG_TYPE m_netType;
		public string m_msg_sand;
		public string m_msg_receive;


		public QueueObj(MonoBehaviour_Event _sender, MSG_TYPE _netType, string _msg) {
			m_sender = _sender;
			m_netType = _netType;
			m_msg_sand = _msg;
		}
	};
	/// <summary>
	/// FIFO of requests whose head is the one in flight: Get_Sand_Msg transmits the head without
	/// removing it, and Receive_Parse removes it when a reply comes.
	/// </summary>
	List<QueueObj> m_msgQueue = new List<QueueObj>();


	// 초기화 1회
	private Net_ST() {
		GameObject socket_obj = GameObject.Find("Net Socket");
		if (socket_obj == null) {
			socket_obj = new GameObject("Net Socket");
			socket_obj.AddComponent<NetSocket>();
		}
		m_netSocket = socket_obj.GetComponent<NetSocket>();
	}

	public void Regist_AlertForm(MonoBehaviour_Event _go) {
		m_alert_receiver = _go;
	}

	// 텍스트를 프로토콜로 바꿈
	public string CPC(string _val) {
		// Wraps the value in backticks, escaping inner backticks with a backslash, only when it
		// holds a backtick or a pipe; e.g. a|b becomes `a|b` and a`b becomes `a\`b`. Null and
		// plain values come back unchanged.
		if (_val != null) {
			if (_val.Contains("`") || _val.Contains("|")) {
				return "`" + _val.Replace("`", "\\`") + "`";
			}
		}
		return _val;
	}

	/// <summary>
	/// Stores text in PlayerPrefs as Base64 of its UTF-8 bytes; LOADTEXT reverses this.
	/// </summary>
	public void SAVETEXT(string _key, string _val) {
		PlayerPrefs.SetString(_key, Convert.ToBase64String(Encoding.UTF8.GetBytes(_val)));
	}

	public string LOADTEXT(string _key, string _default) {
		try {
			// The default is encoded the same way, so a missing key decodes back to _default; a
			// stored value that is not valid Base64 lands in the catch and yields an empty string,
			// not the default.
			string val = Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(_key, Convert.ToBase64String(Encoding.UTF8.GetBytes(_default)))));
			Debug.LogWarning("LOADTEXT : " + _key + ":" + val);
			return val;
		} catch {
			Debug.LogWarning("Error Notice");
			return string.Empty;
		}
	}


	/// <summary>
	/// Entry for messages raised outside the request queue. A SERVER_ALERT also reaches
	/// m_alert_receiver, and every type is then forwarded to m_last_sender when one is set.
	/// </summary>
	public void SYSTEM_MESSAGE(MSG_TYPE _type, string _msg) {
		// 서버의 시스템 알람 요청 (호출자가 셋팅되지 않아도 발동 됨)
		if (_type == MSG_TYPE.SERVER_ALERT && m_alert_receiver != null) { // 출처 없는 메세지 처리
			m_alert_receiver.Event(_type, new MSG_paser(_msg, 0));
		}

		// 서버록인 시도 (재로그인 자동시도)
		if(_type == MSG_TYPE.SERVER_CONNECT && m_Q_LoginMsg != null) {
			// On reconnect the saved login is re-sent with a "|q" suffix, no sender and type NONE,
			// so its reply takes the default branch in Receive_Parse and notifies nobody.
			QueueObj q_obj = new QueueObj(null, MSG_TYPE.NONE, m_Q_LoginMsg + "|q");
			// Walks backwards so removals don't shift indices still to be visited; drops earlier
			// copies of the same replay, so repeated reconnects leave it queued once.
			for (int i = m_msgQueue.Count-1; 0 <= i; i--) {
				if (m_msgQueue[i].m_msg_sand == q_obj.m_msg_sand) {
					m_msgQueue.Remove(m_msgQueue[i]);
				}
			}
			// At index 0 it becomes the next message Get_Sand_Msg transmits, ahead of any waiting
			// requests.
			m_msgQueue.Insert(0, q_obj);
		}


		if (m_last_sender == null)
			return;

		m_last_sender.Event(_type, new MSG_paser(_msg, 0));
	}

	/// <summary>
	/// Translates a socket state into the matching SOCKET_ event for m_last_sender with a null
	/// payload; other states and a null sender are ignored.
	/// </summary>
	public void SOCKET_MESSAGE(SOCKET_STATE _state) {
		if (m_last_sender == null)
			return;

		switch (_state) {
		case SOCKET_STATE.DISCONNECT:
			m_last_sender.Event(MSG_TYPE.SOCKET_DISCONNECT, null);
			break;
		case SOCKET_STATE.CONNECTING:
			m_last_sender.Event(MSG_TYPE.SOCKET_CONNECTING, null);
			break;
		case SOCKET_STATE.MSGREADY:
			m_last_sender.Event(MSG_TYPE.SOCKET_MSGREADY, null);
			break;
		case SOCKET_STATE.MSGWAITING:
			m_last_sender.Event(MSG_TYPE.SOCKET_MSGWAITING, null);
			break;
		}
	}

	public void Connect() {
		Connect(false, null);
	}
	/// <summary>
	/// A given sender becomes m_last_sender. Without isReconnect the call does nothing unless the
	/// socket is DISCONNECT; with it, NetSocket.Connect runs in any state.
	/// </summary>
	public void Connect(bool isReconnect, MonoBehaviour_Event _sender = null) {
		if (_sender != null)
			m_last_sender = _sender;

		if (isReconnect == false) {
			if (Get_State() != SOCKET_STATE.DISCONNECT)
				return;
		}
		m_netSocket.Connect();
	}

	/// <summary>
	/// Sends exit directly, bypassing the queue, and clears the saved login so a later
	/// SERVER_CONNECT replays nothing.
	/// </summary>
	public void Exit() {
		m_netSocket.Send("exit");
		m_Q_LoginMsg = null;
		m_netSocket.CloseSocket();
	}



	public SOCKET_STATE Get_State() {
		return m_netSocket.STATE;
	}

	public void Call_Notice_1(MonoBehaviour_Event _sender) {
		// Sends the locally stored notice version and the socket's language; the pv handling in
		// Receive_Parse updates the cache and delivers the stored text.
		Send(_sender, MSG_TYPE.NOTICE_1, "pv||notice1|" + LOADTEXT("NOTICE_VER1", string.Empty) + "|" + m_netSocket.m_LANG);
	}

	public void Call_Notice_2(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.NOTICE_2, "pv||notice2|" + LOADTEXT("NOTICE_VER2", string.Empty) + "|" + m_netSocket.m_LANG);
	}

	public void Call_EVENT_LIST(MonoBehaviour_Event _sender) {
		// When cached, the list goes straight to m_last_sender, the latest requester, without any
		// request.
		if (string.IsNullOrEmpty(m_event_list_msg)) {
			Send(_sender, MSG_TYPE.EVENT_LIST, "pv||event_urls");
		} else {
			m_last_sender.Event(MSG_TYPE.EVENT_LIST, m_event_list_msg);
		}
	}

	public void Call_PublicValue(MonoBehaviour_Event _sender, string _valName) {
		Send(_sender, MSG_TYPE.PUBLIC_VALUE, "pv||" + _valName);
	}


	// 로그인 사용자 전용
	public void Call_Join(MonoBehaviour_Event _sender, string _id, string _pass, string _pw_qustion, string _pw_answer, string _storeType, string _referrer) {
		// Fields after jo: id, password, two empty fields, question, answer, client time in
		// milliseconds (Ticks count 100 ns, hence Ticks / 10000), store type and referrer; values
		// are joined as given, without CPC.
		Send(_sender, MSG_TYPE.JOIN, "jo||" + _id + "|" + _pass + "|||" + _pw_qustion + "|" + _pw_answer + "|" + DateTime.Now.Ticks / 10000 + "|" + _storeType + "|" + _referrer);
	}

	/// <summary>_referrer = "nick||" + friend_code</summary>
	public void Call_Join_S(MonoBehaviour_Event _sender, string _social_type, string _social_id, string _storeType, string _referrer) {
		// Same layout as Call_Join, with the social id in the id slot, an empty password, and the
		// social type and id in the two slots Call_Join leaves empty; the question and answer
		// slots stay empty.
		Send(_sender, MSG_TYPE.JOIN, "jo||" + _social_id + "||" + _social_type + "|" +  _social_id + "|||" + DateTime.Now.Ticks / 10000 + "|" + _storeType + "|" + _referrer);
	}

	// 로그인 사용자 전용
	public void Call_Login(MonoBehaviour_Event _sender, string _id, string _pass, string _pushType) {
		// Goes through Send, which keeps this text as the pending login for later replay.
		Send(_sender, MSG_TYPE.LOGIN, "login||" + _id + "|" + _pass + "|" + m_netSocket.m_LANG + "|" + _pushType);
	}

	/// <summary> 소셜 링크하기/풀기
	/// (1) 이미 계정이 있는 상태에서 ==> 다른 계정에 링크 시도하기
	/// (2) 링크 해제
	/// </summary>
	/// <param name="_type">  소셜DB에 사용하는 플랫폼 명칭 	"ANDROID", "P31_Online", "FACEBOOK"</param>
	/// <param name="_id">소셜서버의 ID</param>
	public void Call_SocialLink(MonoBehaviour_Event _sender, string _type, string _id, bool _isDel = false) {
		// Appends |del only when unlinking.
		Send(_sender, MSG_TYPE.SOCIAL_LINK, "li||" + _type + "|" + _id + (_isDel ? "|del" : string.Empty));
	}

	/// <summary>
	/// 소셜 계정으로 최초 접속
	/// </summary>
	/// <param name="_type">  소셜DB에 사용하는 플랫폼 명칭 	"ANDROID", "P31_Online", "FACEBOOK"</param>
	/// <param name="_id">소셜서버의 ID</param>
	/// <param name="_token">소셜서버 토큰</param>
	public void Call_SocialLogin(MonoBehaviour_Event _sender, string _type, string _id, string _token, string _pushType) {
		Send(_sender, MSG_TYPE.LOGIN_SOCIAL, "login_s||" + _type + "|" + _id + "|" + _token + "|" + m_netSocket.m_LANG + "|" + _pushType);
	}

	public void Call_LostPassLogin(MonoBehaviour_Event _sender, string _id, string _token, string _pushType) {
		Send(_sender, MSG_TYPE.LOGIN_LOSTPASS, "login_p||" + _id + "|" + _token + "|" + m_netSocket.m_LANG + "|" + _pushType);
	}

	public void Call_Logout(MonoBehaviour_Event _sender) {
		// Cleared before sending so a reconnect during logout does not replay the login.
		m_Q_LoginMsg = null;
		Send(_sender, MSG_TYPE.LOGOUT, "logout||");
	}

	public void Call_PrivateValGet_Nick(MonoBehaviour_Event _sender, string _name, string _nick) {
		Send(_sender, MSG_TYPE.VALUE_GET_NICK, "ge_n||" + _nick + "|" + _name);
	}

	public void Call_PrivateValGet(MonoBehaviour_Event _sender, string _name) {
		Send(_sender, MSG_TYPE.VALUE_GET, "ge||" + _name);
	}

	/// <summary>
	/// 소셜 ID의 질의값
	/// </summary>
	public void Call_PrivateValGet_S(MonoBehaviour_Event _sender, string _name) {
		Send(_sender, MSG_TYPE.VALUE_GET_SOCIAL, "ge_s||" + _name);
	}

	/// <summary>
	/// 보통 int 또는 string으로 찾는 질의값
	/// </summary>
	public void Call_PrivateValSet(MonoBehaviour_Event _sender, string _name, string _val) {
		Send(_sender, MSG_TYPE.VALUE_SET, "se||" + _name + "|" + _val);
	}


	public void Call_PrivateValSet(MonoBehaviour_Event _sender, string _order) {
		Send(_sender, MSG_TYPE.VALUE_SET, "se||" + _order);
	}

	/// <summary>
	/// 증감값 형태
	/// </summary>
	public void Call_PrivateValAdd(MonoBehaviour_Event _sender, string _name, string _val) {
		Send(_sender, MSG_TYPE.VALUE_ADD, "ad||" + _name + "|" + _val);
	}

	/// <summary>
	/// 전역변수 배열들에 최신값 쌓기
	/// </summary>
	public void Call_PrivateValAppend(MonoBehaviour_Event _sender, string _name, string _val) {
		// Only the value goes through CPC; the name is joined raw.
		Send(_sender, MSG_TYPE.VALUE_APPEND, "ap||" + _name + "|" + CPC(_val));
	}

	/// <summary>
	/// 전역변수에 정의된 배열변수 형태
	/// </summary>
	public void Call_ArrayValGet(MonoBehaviour_Event _sender, string _array_name, string _val_name) {
		Send(_sender, MSG_TYPE.ARRAY_VALUE_GET, "ag||" + _array_name + "|" + _val_name);
	}

	/// <summary>
	/// 전역변수에 정의된 배열문자 형태
	/// </summary>
	public void Call_ArrayValSet(MonoBehaviour_Event _sender, string _array_name, string _val_name, string _val) {
		Send(_sender, MSG_TYPE.ARRAY_VALUE_SET, "as||" + _array_name + "|" + _val_name + "|" + _val);
	}

	/// <summary>
	/// 로그 증감
	/// 유저의 플레이 로그를 증감시킨다.
	/// </summary>
	public void Call_LogAdd(MonoBehaviour_Event _sender, string _name, int _val) {
		Send(_sender, MSG_TYPE.LOG_ADD, "log_add||" + _name + "|" + _val);
	}

	/// <summary>
	/// 로그 누적
	/// 유저의 플레이 로그를 기록한다.
	/// </summary>
	public void Call_LogMid(MonoBehaviour_Event _sender, string _name, int _val) {
		Send(_sender, MSG_TYPE.LOG_Mid, "log_mid||" + _name + "|" + _val);
	}

	/// <summary>
	/// 로그 최대값 누적
	/// 유저의 플레이 로그중 최대값만을 기록한다.
	/// </summary>
	public void Call_LogMax(MonoBehaviour_Event _sender, string _name, int _val) {
		Send(_sender, MSG_TYPE.LOG_MAX, "log_max||" + _name + "|" + _val);
	}

	/// <summary>
	/// 패턴 로그 쓰기
	/// 유저의 플레이 로그를 기록한다.
	/// </summary>
	public void Call_LogPattern(MonoBehaviour_Event _sender, string _pattern_name, string _order) {
		Send(_sender, MSG_TYPE.LOG_PATTERN, "log_pattern||" + _pattern_name + "|" + _order);
	}

	public void Call_PakageDB(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.PAKAGE_DB, "pakage||db");
	}

	public void Call_PakageBuy(MonoBehaviour_Event _sender, string _pid) {
		Send(_sender, MSG_TYPE.PAKAGE_BUY, "pakage||buy|" + _pid);
	}


	public void Call_InvenDB(MonoBehaviour_Event _sender) {
		// Sends the cached price-table version; see the db branch of Receive_Parse.
		Send(_sender, MSG_TYPE.INVEN_DB, "inven||db|" + LOADTEXT("INVEN_VER", string.Empty));
	}

	public void Call_InvenNow(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.INVEN_NOW, "inven||now");
	}

	public void Call_InvenMoney(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.INVEN_MONEY, "inven||money");
	}

	public void Call_InvenBuy(MonoBehaviour_Event _sender, string _items) {
		Send(_sender, MSG_TYPE.INVEN_BUY, "inven||buy|" + _items);
	}

	public void Call_InvenAdd(MonoBehaviour_Event _sender, string _items) {
		Send(_sender, MSG_TYPE.INVEN_ADD, "inven||add|" + _items);
	}

	public void Call_InvenUse(MonoBehaviour_Event _sender, string _items) {
		Send(_sender, MSG_TYPE.INVEN_USE, "inven||use|" + _items);
	}

	public void Call_InvenSell(MonoBehaviour_Event _sender, string _items) {
		Send(_sender, MSG_TYPE.INVEN_SELL, "inven||sell|" + _items);
	}

	public void Call_InvenDel(MonoBehaviour_Event _sender, string _items) {
		Send(_sender, MSG_TYPE.INVEN_DEL, "inven||del|" + _items);
	}

	public void Call_MailList(MonoBehaviour_Event _sender, int _startPos, int _length) {
		Send(_sender, MSG_TYPE.MAIL_LIST, "m_l||" + _startPos + "|" + _length);
	}

	public void Call_MailGet(MonoBehaviour_Event _sender, string _mail_id) {
		Send(_sender, MSG_TYPE.MAIL_GET, "m_g||" + _mail_id);
	}

	public void Call_MailGetPart(MonoBehaviour_Event _sender, string _mail_id, string _item_id) {
		Send(_sender, MSG_TYPE.MAIL_GET_PART, "m_gp||" + _mail_id + "|" + _item_id);
	}


	public void Call_MailRead(MonoBehaviour_Event _sender, string _mail_ids) {
		Send(_sender, MSG_TYPE.MAIL_READ, "m_r||" + _mail_ids);
	}

	public void Call_MailDel(MonoBehaviour_Event _sender, string _mail_ids) {
		Send(_sender, MSG_TYPE.MAIL_DEL, "m_d||" + _mail_ids);
	}

	public void Call_MailSend(MonoBehaviour_Event _sender, string _fNum, string _senderName, string _title, string _text, string _data) {
		Send(_sender, MSG_TYPE.MAIL_SAND, "m_s||" + _fNum + "|" + _senderName + "|" + _title + "|" + _text + "|" + _data);
	}

	public void Call_MailSand_Nick(MonoBehaviour_Event _sender, string _receiverName, string _senderName, string _title, string _text, string _data) {
		Send(_sender, MSG_TYPE.MAIL_SAND, "m_s_nick||" + _receiverName + "|" + _senderName + "|" + _title + "|" + _text + "|" + _data);
	}
	
	public void Call_MailAdmin(MonoBehaviour_Event _sender, string _title, string _text, string _type = "") {
		// Title and text go through CPC; an empty _type leaves the first field empty.
		Send(_sender, MSG_TYPE.MAIL_ADMIN, "m_s_admin||" + _type + "|" + CPC(_title) + "|" + CPC(_text));
	}

	public void Call_SocialFriendCheck(MonoBehaviour_Event _sender, string _friends) {
		Send(_sender, MSG_TYPE.FRIEND_CHECK, "fc||" + _friends);
	}

	public void Call_Push(MonoBehaviour_Event _sender, string _fNum, string _delaySec, string _msg) {
		Send(_sender, MSG_TYPE.PUSH, "push||" + _fNum + "|" + _delaySec + "|" + _msg);
	}

	public void Call_Find_id(MonoBehaviour_Event _sender, string _user_id) {
		// User id followed by two empty social fields, mirroring Call_Find_id_s, which leaves the
		// id empty and fills the social type and id.
		Send(_sender, MSG_TYPE.FIND_ID, "id||" + _user_id + "||");
		
	}

	public void Call_Find_id_s(MonoBehaviour_Event _sender, string _social_type, string _social_id) {
		Send(_sender, MSG_TYPE.FIND_ID, "id|||" + _social_type + "|" + _social_id);
	}

	/// <summary>
	/// 유저 닉네임의 소셜 id (sid) 소유자 리턴
	/// </summary>
	public void Call_Parent(MonoBehaviour_Event _sender, string _user_nick) {
		Send(_sender, MSG_TYPE.PARENT, "pa||" + _user_nick);
	}

	public void Call_PayLog(MonoBehaviour_Event _sender, string _pay_name, int _money, string _signatures, string _description1, string _description2, string _payType) {
		Send(_sender, MSG_TYPE.PAY_LOG, "pay||" + _pay_name + "|" + _money + "|" + _signatures + "|" + _description1 + "|" + _description2 + "|" + _payType);
	}


	public void Call_PayAdLog(MonoBehaviour_Event _sender, AD_TYPE _ad_type, string _ad_position) {
		Send(_sender, MSG_TYPE.PAY_AD_LOG, "pay_ad||" + _ad_type.ToString() +"|"+ _ad_position);
	}
	
	

	public void Call_Exist(MonoBehaviour_Event _sender, string _name, string _val) {
		Send(_sender, MSG_TYPE.EXIST, "exist||" + _name + "|" + _val);
	}

	public void Call_UseCoupon(MonoBehaviour_Event _sender, string _sirial) {
		Send(_sender, MSG_TYPE.COUPON, "coupon||" + _sirial);
	}

	public void Call_GetCoupon(MonoBehaviour_Event _sender, string _sirial) {
		Send(_sender, MSG_TYPE.COUPON_GET, "coupon_get||" + _sirial);
	}

	public void Call_RankInfo(MonoBehaviour_Event _sender, string _type) {
		Send(_sender, MSG_TYPE.RANK_INFO, "rank_msg||" + _type);
	}

	public void Call_RankMy(MonoBehaviour_Event _sender, string _type, int _startPos, int _length, string _more_info = null) {
		// The more-info field is appended only when non-empty, so the request carries three or
		// four fields.
		Send(_sender, MSG_TYPE.RANK_MY, "rank_my||" + _type + "|" + _startPos + "|" + _length + (string.IsNullOrEmpty(_more_info) ? string.Empty : "|" + _more_info));
	}

	public void Call_GachaInfo(MonoBehaviour_Event _sender, string _type) {
		Send(_sender, MSG_TYPE.GACHA_MSG, "gacha_msg||" + _type);
	}

	public void Call_GachaUse(MonoBehaviour_Event _sender, string _type) {
		Send(_sender, MSG_TYPE.GACHA, "gacha||" + _type);
	}

	public void Friend_find(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_FIND, "friend||find|" + _nick);
	}

	public void Friend_my_list(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.FRIEND_MY_LIST, "friend||my_list");
	}

	public void Friend_send(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_SAND, "friend||sand|" + _nick);
	}

	public void Friend_req_list(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.FRIEND_REQ_LIST, "friend||req_list");
	}

	public void Friend_max_add(MonoBehaviour_Event _sender, string _val) {
		Send(_sender, MSG_TYPE.FRIEND_MAX_ADD, "friend||max_add|" + _val);
	}

	public void Friend_accept(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_ACCEPT, "friend||accept|" + _nick);
	}

	public void Friend_denied(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_DENIED, "friend||denied|" + _nick);
	}

	public void Friend_delete(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_DELETE, "friend||delete|" + _nick);
	}

	public void Friend_msg(MonoBehaviour_Event _sender, string _nick) {
		Send(_sender, MSG_TYPE.FRIEND_MSG, "friend||msg|" + _nick);
	}

	public void OfferWall_list(MonoBehaviour_Event _sender){
		Send(_sender, MSG_TYPE.OFFERWALL_LIST, "offerwall||list");
	}

	public void OfferWall_install(MonoBehaviour_Event _sender,string _Package_Name){
		Send(_sender, MSG_TYPE.OFFERWALL_INSTALL, "offerwall||install|" + _Package_Name);
	}

	public void Random_nick(MonoBehaviour_Event _sender) {
		Send(_sender, MSG_TYPE.RAND_NICK, "rand||");
	}


	public void KILL_ME(MonoBehaviour_Event _sender, string _testament) {
		// Clears the saved login so no replay follows.
		m_Q_LoginMsg = null;
		Send(_sender, MSG_TYPE.KILL_ME, "KILL_ME||" + _testament);
	}

	/// <summary>
	/// Sends raw text; _type alone picks the Receive_Parse branch, and the reply's first field must
	/// still match the first field of _msg.
	/// </summary>
	public void FREE_SET(MonoBehaviour_Event _sender, string _msg, MSG_TYPE _type) {
		Send(_sender, _type, _msg);
	}


	/// <summary>
	/// Queues the request rather than transmitting it; Get_Sand_Msg sends the queue head. It opens
	/// a connection first when the socket is DISCONNECT, then makes _sender the m_last_sender so
	/// later socket events reach it.
	/// </summary>
	private void Send(MonoBehaviour_Event _sender, MSG_TYPE _netType, string _msg, bool _mustFirst = false) {
		if (m_netSocket.STATE == SOCKET_STATE.DISCONNECT) {
			Connect();
		}

		switch (_netType) {
		case MSG_TYPE.LOGIN:
		case MSG_TYPE.LOGIN_SOCIAL:
		case MSG_TYPE.LOGIN_LOSTPASS:
			// Login texts are held aside and become the replay login only once Receive_Parse
			// accepts the reply.
			m_login_msg = _msg;
			break;
		}

		m_msgQueue.Add(new QueueObj(_sender, _netType, _msg));

		m_last_sender = _sender;
	}

	/// <summary>
	/// Transmits the head without dequeuing it, so calling again before a reply resends the same
	/// request; an empty queue does nothing.
	/// </summary>
	public void Get_Sand_Msg() {
		if (m_msgQueue.Count < 1) {
			return;
		}		

		m_netSocket.Send(m_msgQueue[0].m_msg_sand);
	}





	//======================================== 수주(受注) ========================================


	public void Receive_Parse(string _msg) {
		// Replies are matched to requests by order alone: the queue head is taken as the request
		// this text answers.
		try {
			// With nothing queued, only server-pushed MSG texts are handled, passed to G.Net with
			// code n mapped to (MSG_TYPE)(1000 + n), e.g. 7 to 1007; anything else is logged and
			// dropped.
			if (m_msgQueue.Count < 1) {
				MSG_paser parser_e = new MSG_paser(_msg, 0);
				string isType_e = parser_e.NextToken();
				if (isType_e == "MSG") {
					G.Net.Event((MSG_TYPE)(1000 + int.Parse(parser_e.NextToken())), parser_e);
				} else {
					Debug.LogError("Net_ST.Receive_Parse : 메세지큐에 발신 Obj 가 하나도 남아있지 않습니다. 뭔가 잘못된듯함...");
				}
				return;
			}

			// The head is dequeued before any check, so an error, bad or mismatched reply still
			// consumes its request.
			QueueObj obj = m_msgQueue[0];
			obj.m_msg_receive = _msg;
			m_msgQueue.RemoveAt(0);

			MSG_paser parser = new MSG_paser(_msg, 0);
			string isType = parser.NextToken();
			//==============================================
			MonoBehaviour_Event receiver = obj.m_sender;
			// Server error: the sender gets the error type and then CONNECT_BREAK; a duplicate
			// login logs out, and any other error closes and reopens the socket.
			if (isType == "ERR") {
				MSG_TYPE messegeID = (MSG_TYPE)(1000 + int.Parse(parser.NextToken()));
				if (null != receiver) {
					receiver.Event(messegeID, parser);
				}
				if (null != receiver) {
					receiver.Event(MSG_TYPE.CONNECT_BREAK, parser);
				}

				if (messegeID == MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN) {
					// Call_Logout clears the saved login and queues a logout with no sender.
					Call_Logout(null);
				} else {
					m_netSocket.CloseSocket();
					m_netSocket.Connect();
				}

				return;
			}

			// MSG replies skip the chunk and type checks and reach the sender with the 1000-offset
			// type.
			if (isType == "MSG") {
				if (null != receiver) {
					receiver.Event((MSG_TYPE)(1000 + int.Parse(parser.NextToken())), parser);
				}
				return;
			}

			// 정상 프로토콜 확인
			if (!m_netSocket.IsTrueChunk(parser)) {
				if (null != receiver) {
					receiver.Event(MSG_TYPE.SERVER_MSG_BAD_CHUNK, null);
				}
				if (null != receiver) {
					receiver.Event(MSG_TYPE.DETECT_HACKING, null);
				}
				return;
			}

			// The reply's first field must equal the first field of the sent text, e.g. inven for
			// inven||now; otherwise it is logged and dropped without telling the sender.
			if (isType != obj.m_msg_sand.Split(new char[]{ '|' })[0]) {
				// 보낸타입과 받은타입이 다르다
				Debug.LogError("Net_ST.Receive_Parse : 메세지큐의 발송과 수신 타입이 다름, 서버로직 버그가 의심됩니다!!!\r\n발신:" + obj.m_msg_sand.Split(new char[]{ '|' })[0] + "\r\n수신:" + isType);
				return;
			}
			// 타입별 처리
			switch (obj.m_netType) {
			case MSG_TYPE.LOGIN:
			case MSG_TYPE.LOGIN_SOCIAL:
			case MSG_TYPE.LOGIN_LOSTPASS:
				// A valid login reply makes the pending login the one replayed after reconnects.
				m_Q_LoginMsg = m_login_msg;
				// A second parser over the reply text skips six tokens and feeds the next three,
				// joined with pipes, to Inven_DataUpdate as gem, gold and heart fields; the
				// receiver gets the original parser.
				MSG_paser parser_i = new MSG_paser(parser.GetText(), 0);
				parser_i.Skip(6);
				Inven_DataUpdate(new MSG_paser(parser_i.NextToken() + "|" + parser_i.NextToken() + "|" + parser_i.NextToken(), 0));
				if (null != receiver)
					receiver.Event(obj.m_netType, parser);
				break;
			case MSG_TYPE.NOTICE_1:
			case MSG_TYPE.NOTICE_2:
				// Caches the notice only when the text is non-empty and its version differs, then
				// always delivers the stored text, which defaults to a single space.
				if (isType == "pv") {
					string notice_i = obj.m_netType == MSG_TYPE.NOTICE_1 ? "1" : "2";
					string notice_text = parser.NextToken();
					string notice_ver = LOADTEXT("NOTICE_VER" + notice_i, string.Empty);
					string notice_ver_Q = parser.NextToken();
					if (!string.IsNullOrEmpty(notice_text))
						if(notice_ver != notice_ver_Q) {
							SAVETEXT("NOTICE_VER" + notice_i, notice_ver_Q);
							SAVETEXT("NOTICE_TEXT" + notice_i, notice_text);
						}
					if (null != receiver)
						receiver.Event(obj.m_netType, LOADTEXT("NOTICE_TEXT" + notice_i, " "));
				}
				break;
			case MSG_TYPE.EVENT_LIST:
				if (isType == "pv") {
					// Caches the payload so later Call_EVENT_LIST calls are answered locally.
					m_event_list_msg = parser.NextToken();
					if (null != receiver)
						receiver.Event(obj.m_netType, m_event_list_msg);
				}
				break;
			case MSG_TYPE.INVEN_DB:
			case MSG_TYPE.INVEN_NOW:
			case MSG_TYPE.INVEN_MONEY:
			case MSG_TYPE.INVEN_BUY:
			case MSG_TYPE.INVEN_ADD:
			case MSG_TYPE.INVEN_USE:
			case MSG_TYPE.INVEN_SELL:
			case MSG_TYPE.INVEN_DEL:
				if (isType == "inven") {
					string check = parser.NextToken();
					switch (check) {
					case "db":
						// Stores table and version when the text is non-empty and the version
						// changed, then rebuilds the dictionary from the stored text, so an
						// unchanged version still loads the saved copy.
						string json_str_p = parser.NextToken();
						string saved_ver = LOADTEXT("INVEN_VER", string.Empty);
						string server_ver = parser.NextToken();
						if (!string.IsNullOrEmpty(json_str_p))
							if(saved_ver != server_ver) {
								SAVETEXT("INVEN_VER", server_ver);
								SAVETEXT("INVEN_TEXT", json_str_p);
							}
						JsonData jd_price = JsonMapper.ToObject(LOADTEXT("INVEN_TEXT", " "));
						DIC_JSON_PRICE_DB = new Dictionary<int, JsonData>();
						for (int i = 0, end = jd_price.Count; i < end; i++) {
							// Keys must be unique: Add throws on a repeated uid, the outer catch
							// logs it and the receiver is not told.
							DIC_JSON_PRICE_DB.Add((int)jd_price[i]["uid"], jd_price[i]);
						}
						if (null != receiver)
							receiver.Event(obj.m_netType, "ok");
						break;
					case "now":
					// Both carry the full currency and inventory payload read by Inven_DataUpdate.
					case "money":
						Inven_DataUpdate(parser);
						if (null != receiver)
							receiver.Event(obj.m_netType, "ok");
						break;
					case "buy":
					case "add":
					case "use":
					case "sell":
					case "del":
						string result = parser.NextToken();
						// Inventory values change only on ok; the receiver gets the result word
						// either way.
						if (result == "ok") {
							Inven_DataUpdate(parser);
						}
						if (null != receiver)
							receiver.Event(obj.m_netType, result);
						break;
					default:
						// Unknown sub-command: the error is logged and the receiver gets fail.
						Debug.LogError("인벤 정보 오류 :" + parser.GetText());
						if (null != receiver)
							receiver.Event(obj.m_netType, "fail");
						break;
					}
				}
				// 인벤 정보를 받습니다.
				break;
			default:
				// Other types hand the parser to the sender, which reads the remaining fields
				// itself.
				if (null != receiver)
					receiver.Event(obj.m_netType, parser);
				break;
			}

		} catch (Exception e) {
			// Any parse or receiver exception is logged as a warning and swallowed; by then the
			// request has already been dequeued if it got past the queue check.
			Debug.LogWarning("Receive_Parse : " + e);
		}
	}


	/// <summary>
	/// Reads gem, gold, a heart token count:seconds:max and an optional inventory JSON, in that
	/// order; e.g. 3:120:5 gives 3 hearts, the next charge in 122 s after the +2 correction, and a
	/// max of 5.
	/// </summary>
	public void Inven_DataUpdate(MSG_paser _parser) {
		try {
			INVEN_GEM = int.Parse(_parser.NextToken());
			INVEN_GOLD = int.Parse(_parser.NextToken());

			string token = _parser.NextToken();
			INVEN_HEART = int.Parse(token.Split(new char[] { ':' })[0]);
			// Assigning the property sets the charge time and re-arms the refresh request.
			INVEN_HEART_SEC = int.Parse(token.Split(new char[] { ':' })[1]) + 2; // 하트 시간 보정
			INVEN_HEART_MAX = int.Parse(token.Split(new char[] { ':' })[2]);
			
            string json_str = _parser.NextToken();
			// An empty JSON field keeps the previous inventory.
			if(!string.IsNullOrEmpty(json_str)) {
				JSON_INVEN_NOW = JsonMapper.ToObject(json_str);
			}
		} catch (Exception) {
			// Fields parsed before the failure keep their new values.
			Debug.LogError("Net_ST.Inven_DataUpdate : 재화 편집중 에러 발생!!!  프로토콜 변경이 의심됩니다.");
		}
	}

	/// <summary>
	/// Seconds until the next heart, derived from m_Time_Heart_Charge.
	/// </summary>
	public int INVEN_HEART_SEC {
		get {
			// Full hearts report 0 whatever the charge time.
			if (INVEN_HEART >= INVEN_HEART_MAX) {
				return 0;
			}
			double sec_left = (m_Time_Heart_Charge - DateTime.Now).TotalSeconds;
			// Truncated toward zero; 10.7 s left reads as 10.
			if (0 <= sec_left)
				return (int)sec_left;

			// Once the time has passed, asks the server for fresh money data a single time;
			// m_isCallHeart blocks repeats until a reply sets the property again, and offline mode
			// sends nothing.
			if (m_isCallHeart == false && G.IsOfflineMode == false) {
				Call_InvenMoney(null); // 하트 갱신만 요청함
				m_isCallHeart = true;
			}
			return 0;
		}
		set {
			m_Time_Heart_Charge = DateTime.Now.AddSeconds(value);
			m_isCallHeart = false;
		}
	}

	/// <summary>
	/// Set after one refresh request, cleared by the INVEN_HEART_SEC setter.
	/// </summary>
	bool m_isCallHeart = false;


	/// <summary>
	/// Hashes the UTF-8 bytes from last to first: a running sum starting at the seed adds each
	/// byte, and that sum mod 32 is how far the byte is shifted before being XORed in. E.g. for A
	/// (65) the shift is (245245245 + 65) % 32 = 30, so only bit 30 of 65 survives. Empty text
	/// returns 0.
	/// </summary>
	public int GetHash(string text) {
		var hashbuf = Encoding.UTF8.GetBytes(text);
		if (hashbuf.Length == 0)
			return 0;
		int val = 245245245;
		var si = hashbuf.Length - 1;
		var rj = val;
		while (si >= 0) {
			val ^= hashbuf[si] << ((rj += hashbuf[si]) % 32);
			--si;
		}
		// Folds the value with its own one-bit left and right shifts, then negates it when
		// negative.
		val = ((int)((val << 1) & 0xffffffff) ^ (int)((val >> 1) & 0xffffffff));
		return 0 <= val ? val : -val;
	}

	/// <summary>
	/// Swaps bits 0-2 with bits 3-5 of each char and keeps bit 6 and above (mask 65472), so
	/// applying it twice restores the text; A (65) becomes H (72) and back.
	/// </summary>
	public string Invers_233(string result) {
		char[] cres = new char[result.Length];
		for (int i = 0; i < result.Length; i++) {
			cres[i] = (char)(((result[i] & 7) << 3) + ((result[i] & 56) >> 3) + (result[i] & 65472));
		}
		return new string(cres);
	}

	public string Json_minify(string result) {
		// Keeps quoted strings, escaped quotes included, through the $1 group and deletes all
		// other whitespace; e.g. { "a b" : 1 } becomes {"a b":1}.
		return Regex.Replace(result, "(\"(?:[^\"\\\\]|\\\\.)*\")|\\s+", "$1");
	}

	/// <summary>
	/// True only when running in the Unity editor on Windows.
	/// </summary>
	public bool VIEW() {
		return Application.platform == RuntimePlatform.WindowsEditor;
	}


}
