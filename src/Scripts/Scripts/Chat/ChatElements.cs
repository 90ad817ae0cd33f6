/*
 * Runs one chat channel view: region, squad or alliance. On enable it clears the rows, leaves the
 * current server room and enters the room for its section, then builds a row for each message.
 * Entering the room starts a chain of one-shot socket events: GetItems, then OnChatLeave, then
 * OnGetItems. New messages push the existing rows down and add the newest at the top.
 * UpdateFreeMessages decides which send controls show, based on the ban, the free-message quota,
 * the section and the squad.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

public class ChatElements : MonoBehaviour
{
	const float ROW_SIZE = 110f;

	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject chatprefab;
	public tk2dUIScrollableArea scroll;
	
	bool inprocess;
	/// <summary>
	/// Set to its maximum by On.
	/// </summary>
	long updateTime;
	
	public BoxCollider boxColliderFix;

	public tk2dSlicedSprite LineTop;
	public tk2dSlicedSprite LineBottom;
	public TextInput textMessage;
	public tk2dUIItem sendButton;
	public tk2dUIItem sendCashButton;
	public tk2dTextMesh free_message;
	public tk2dTextMesh InChatCountTextMesh;
	public tk2dTextMesh cost_message;
	public GameObject noSquadChatText;
	GUIAnchorAlignPoint anchorBanText;

	int old_chat_messages = 0;
	int old_user_count = 0;

	public ChatMenuElements.Sections currentSection;

	void Awake()
	{
		if (SAUser.chat_ban != 0)
		{
			anchorBanText = free_message.GetComponent<GUIAnchorAlignPoint>();
			anchorBanText.enabled = false;
			sendButton.gameObject.SetActive(false);
			sendCashButton.gameObject.SetActive(false);
			// A ban value of 127 or more is shown as permanent. Lower values are shown as a day
			// count with the matching plural form.
			if (SAUser.chat_ban >= 127)
			{
				free_message.text =Localization.GetTranslationForWord(Localization.GetWord("CHAT_BAN")) + Localization.GetTranslationForWord(Localization.GetWord("CHAT_BAN_FOREVER"));
			}
			else
			{
				free_message.text =Localization.GetTranslationForWord(Localization.GetWord("CHAT_BAN")) + " " + SAUser.chat_ban.ToString() + " " +Words.GetNumEnding(SAUser.chat_ban, new string[] { Localization.GetTranslationForWord(Localization.GetWord("TIME_DAY")), Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS2")), Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS5")) });
			}
		}
		else
		{
			UpdateFreeMessages();
		}
		// The buttons are wired even when banned, because banned users never see them.
		sendButton.OnClick += OnSend;
		sendCashButton.OnClick += OnSendCash;
		cost_message.text = ServerData.CHAT_MESSAGE_COST.ToString();
		textMessage.emptyText = Localization.GetTranslationForWord(Localization.GetWord("TEXTINPUT_EMPTY_NICKNAME"));
	}

	void UpdateFreeMessages()
	{
		old_chat_messages = SAUser.chat_messages;
		// The day's free limit minus the messages already sent. It can go to zero or below.
		int freeMessages = ServerData.CHAT_FREE_MESSAGES_PER_DAY - SAUser.chat_messages;
		// && binds tighter than ||, so any section other than region always shows the free send
		// button. In region it shows only when the user is not banned and has a free message left.
		if (SAUser.chat_ban == 0 && freeMessages > 0 || currentSection != ChatMenuElements.Sections.region)
		{
			sendButton.gameObject.SetActive(true);
			sendCashButton.gameObject.SetActive(false);
			if (currentSection != ChatMenuElements.Sections.region)
				free_message.text = string.Empty;
			else
				free_message.text = "("+freeMessages+")"+Localization.GetTranslationForWord(Localization.GetWord("ENERGY_REFUEL_FACEBOOK"));
		}
		else
		{
			sendButton.gameObject.SetActive(false);
			// Banned users see neither button. Their ban text written in Awake is left as it is.
			if (SAUser.chat_ban == 0)
			{
				sendCashButton.gameObject.SetActive(true);
				free_message.text = Localization.GetTranslationForWord(Localization.GetWord("SEND_BTN"))+":";
			}
		}
		InChatCountTextMesh.text = string.Empty;
		// The number of users in the room is shown only outside region, and it is stored so Update
		// can notice when it changes.
		if (currentSection != ChatMenuElements.Sections.region)
		{
			InChatCountTextMesh.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("IN_CHAT")),ChatRoom.user_count);
			old_user_count = ChatRoom.user_count;
		}
		// True when a non-region section is open without a squad. chatAllowed is true when the
		// alliance section is open for a squad that has no alliance and no alliance members.
		// Either one hides every input and all content below.
		bool messageAllowed = currentSection != ChatMenuElements.Sections.region && SAUser.squad == null;
		bool chatAllowed = false;
		if (SAUser.squad!=null)
			chatAllowed = currentSection == ChatMenuElements.Sections.alliance && SAUser.squad.alliance_id==0 && SAUser.squad.alliance_members.Count == 0;
		if(messageAllowed || chatAllowed) {
			sendButton.gameObject.SetActive(false);
			sendCashButton.gameObject.SetActive(false);
			free_message.text = string.Empty;
			InChatCountTextMesh.text = string.Empty;
			loadinggo.SetActive(false);
			contentgo.SetActive(false);
		}
		textMessage.gameObject.SetActive(!messageAllowed && !chatAllowed);
	}

	void OnEnable()
	{
		// The view loads only for region or when the user has a squad, so non-region sections
		// without a squad stay hidden.
		if (currentSection == ChatMenuElements.Sections.region || SAUser.squad != null)
		{
			Reset();

			On();

			// Если не ждать кадр, то все объекты из скроллинга уезжают выше
			Invoke("FixCollider", 1.0f);

			SocketServerLink.Instance.OnChatNewMessage += OnNewMessage;
		}
	}

	void FixCollider()
	{
		// Stretches the collider to the width of the top line and to the height between the top
		// and bottom lines.
		boxColliderFix.size = new Vector3(LineTop.dimensions.x, LineTop.transform.localPosition.y - LineBottom.transform.localPosition.y, boxColliderFix.size.z);
	}

	public void On()
	{
		StartCoroutine (GetItems ());

		updateTime = long.MaxValue;
	}

	/// <summary>
	/// Destroys every row that is present and shows the loading indicator until OnGetItems runs.
	/// </summary>
	public void Reset()
	{
		List<GameObject> children = new List<GameObject> ();
		foreach (Transform child in scroll.contentContainer.transform) 
		{
			children.Add (child.gameObject);
		}
		
		children.ForEach (child => Destroy (child));
		loadinggo.SetActive (true);
		contentgo.SetActive (false);
	}

	void OnDisable()
	{
		StopCoroutine("GetItems");
		// Clearing the guard lets GetItems start a new load the next time the view is enabled.
		inprocess = false;
		SocketServerLink.Instance.OnChatNewMessage -= OnNewMessage;

	}

	void OnSendCash()
	{
		int cost = ServerData.CHAT_MESSAGE_COST;
		// Sends only after the payment succeeds. Otherwise the not-enough-dollars prompt opens.
		if (Money.Pay(cost, Money.MoneyTypes.Dollars))
		{
			OnSend();
		}
		else
		{
			MenuNotEnoughMoney.Instance.NotEnoughDollars();
		}
	}

	void OnSend()
	{
		// Empty input sends nothing, but the field is cleared either way.
		if (textMessage.Text.Length > 0)
		{
			SocketServerLink.Instance.ChatSendMsg(textMessage.Text.ToUpper());
		}
		textMessage.Text = string.Empty;
	}

	private IEnumerator GetItems()
	{
		// The guard stops a second load while one is still running. OnGetItems clears it.
		if(!inprocess) {
			inprocess = true;
			loadinggo.SetActive (true);
			contentgo.SetActive (false);
			SocketServerLink.Instance.OnChatLeaveOk += OnChatLeave;
			// A room index of 0 or more means a room is open, so it is left first and
			// OnChatLeaveOk continues. With no room open, the next step is called at once.
			if (ChatRoom.GetCurrentRoom() >= 0)
			{
				SocketServerLink.Instance.ChatLeave();
			}
			else
			{
				OnChatLeave();
			}
			
		} 
		yield return null;
	}

	void OnChatLeave()
	{
		// Unsubscribes itself so it runs once per load. Both enter outcomes lead to OnGetItems, so
		// the list is built even if entering fails.
		SocketServerLink.Instance.OnChatLeaveOk -= OnChatLeave;
		SocketServerLink.Instance.OnChatEnterError += OnGetItems;
		SocketServerLink.Instance.OnChatEnterOk += OnGetItems;

		// Room ids by section: alliance 2, squad 1, region 0.
		if (currentSection == ChatMenuElements.Sections.alliance)
		{
			SocketServerLink.Instance.ChatEnter(2);
		}
		else if (currentSection == ChatMenuElements.Sections.squad)
		{
			SocketServerLink.Instance.ChatEnter(1);
		}
		else
		{
			SocketServerLink.Instance.ChatEnter(0);
		}
	}

	void OnNewMessage()
	{
		// Moves every row down one row to make space for the newest message at the top.
		foreach (Transform child in scroll.contentContainer.transform)
		{
			child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y - ROW_SIZE, child.localPosition.z);
		}
		AddMessage(ChatRoom.messages.Count - 1);
		UpdateFreeMessages();
	}

	private void AddMessage(int i)
	{
		try
		{
			GameObject obj = Instantiate(chatprefab) as GameObject;
			obj.transform.parent = scroll.contentContainer.transform;
			// The newest message goes at y 0 and older ones go lower. With 5 messages, index 1
			// sits at -3 x 110 = -330.
			obj.transform.localPosition = new Vector3(0, (ChatRoom.messages.Count - i - 1) * ROW_SIZE * -1, 0);
			
			ChatElement el = obj.GetComponent<ChatElement>();
			el.rankicon.SetSprite(Title.GetImageNameRank(ChatRoom.messages[i].title_id));
			el.flagicon.SetSprite(ServerData.flagInfo[ChatRoom.messages[i].flag_id].name);
			el.avatar.SetSprite(Shop.avatars[ChatRoom.messages[i].avatar_id].name);
			string chatName = ChatRoom.messages[i].name;
			// Outside the squad section the sender's squad name goes in brackets before the name.
			if (currentSection != ChatMenuElements.Sections.squad)
			{
				if (ChatRoom.messages[i].squad_name != string.Empty)
				{
					chatName = "[" + ChatRoom.messages[i].squad_name + "] " + chatName;
				}
			}
			el.name.text = chatName + ": ";
			el.message.text = ChatRoom.messages[i].text;
			// The message time is in Unix seconds. It is turned into local time and shown as HH:mm
			// in the culture of the current language.
			var start = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			var localTime = start.AddSeconds(ChatRoom.messages[i].time).ToLocalTime();
			el.time_message.text = string.Format(System.Globalization.CultureInfo.CreateSpecificCulture(Localization.currentLanguage.ToString()), "{0:HH:mm}", localTime).ToUpper();
			el.user_id = ChatRoom.messages[i].user_id;
		}
		catch (System.Exception ex)
		{
		}
	}

	void OnGetItems()
	{
		SocketServerLink.Instance.OnChatEnterError -= OnGetItems;
		SocketServerLink.Instance.OnChatEnterOk -= OnGetItems;
		int i = 0;
		
		for (i = 0; i < ChatRoom.messages.Count; i++)
		{
			AddMessage(i);
		}

		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		if (i > 0)
		{
			// Sets the scroll length to the measured content minus 70, then sets the scroll value
			// to 1.0 and puts the container back at the origin.
			scroll.ContentLength = (scroll.MeasureContentLength() - 7.0f * 10);
			scroll.Value = 1.0f;
			scroll.contentContainer.transform.localPosition = new Vector3(0, 0, 0);
		}

		inprocess = false;
		ChatRoom.ResetCounter();
	}

	void Update()
	{
		// Refreshes the controls in region when the count of sent messages changes, and in other
		// sections when the room's user count changes.
		if (old_chat_messages != SAUser.chat_messages && currentSection == ChatMenuElements.Sections.region
			|| old_user_count!= ChatRoom.user_count && currentSection != ChatMenuElements.Sections.region)
		{
			UpdateFreeMessages();
		}
		ChatRoom.ResetCounter();
	}
}
