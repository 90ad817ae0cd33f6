/*
 * Keeps a small in-game chat: a picker of preset words and a log of the recent messages. Start
 * builds the word picker, and the shared button switches between the log and the picker.
 * AddMessage and AddBoosterMessage only queue entries in the message list. Update then creates the
 * row objects lazily, places them, fades each one out and removes it when it expires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Chat : MonoBehaviour {
	public Controls controls;
	
	public GameObject wordobj;
	public GameObject messageobj;
	
	public float messagelifetime = 7.0f;
	/// <summary>
	/// A queued entry. Its obj and mescomp stay null until Update first shows the entry, and
	/// lifetime adds up the seconds it has been on screen.
	/// </summary>
	private class Message {
		public string playername;
		public GameChat.Word word;
		public float lifetime;
		public bool showed = false;
		public GameObject obj;
		public ChatMessage mescomp;
	}
	
	/// <summary>
	/// Kept oldest first. An entry's index sets its row, so removing one moves every later entry up
	/// a row.
	/// </summary>
	List<Message> messages = new List<Message>();
	
	[Serializable]
	public class Controls {
		public tk2dUIItem sh_btn;
		public Color downcolor;
		public Color upcolor;
		public tk2dSlicedSprite sh_btnbg;
		public GameObject chatlog;
		public GameObject chatwords;
		public tk2dSlicedSprite bgfill;
		public tk2dSlicedSprite bgborder;
	}
	
	public enum SelectStates {
		normal,
		select,
	}
	
	public SelectStates selectstate = SelectStates.normal;
	
	public bool testmessage = false;
	
	/// <summary>
	/// The children are gathered before any is destroyed so the transform is not changed while it
	/// is being walked. Clearing the list means Update will not touch destroyed objects, and the
	/// picker is switched back to the log.
	/// </summary>
	public void Reset() {
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in controls.chatlog.transform) {
			children.Add(child.gameObject);
		}
		children.ForEach(child => Destroy(child));
		messages.Clear();
		if (selectstate == SelectStates.select) {
			OnSelectClick();
		}
	}
	
	/// <summary>
	/// Used both as the spacing between log rows and as how far Start lifts the log container.
	/// </summary>
	private float messageoffset = 55.5f;
	void Start()
	{
		Transform bg = controls.chatlog.transform;
		bg.localPosition = new Vector3(controls.chatlog.transform.localPosition.x, controls.chatlog.transform.localPosition.y + messageoffset, controls.chatlog.transform.localPosition.z);
		controls.sh_btn.OnClick += OnSelectClick;
		controls.sh_btn.OnDown += OnSelectDown;
		controls.sh_btn.OnUp += OnSelectUp;
		List<GameChat.Word> words = GameChat.GetInstalledWords();
		int counter = 0;
		float maxwidth = 0;
		int length = 0;
		foreach (GameChat.Word w in words) {
			// Booster words are left out of the picker. They are sent only through
			// AddBoosterMessage.
			if (w.key.Contains("GAMECHAT_BOOSTER_")) {
				continue;
			}
			length++;
			GameObject wobj = (GameObject)GameObject.Instantiate(wordobj);
			wobj.name = "Word";
			wobj.transform.parent = controls.chatwords.transform;
			wobj.transform.localPosition = new Vector3(0, counter * 110 * -1, -1);
			ChatWord word = wobj.GetComponent<ChatWord>();
			word.Setup(w);
			Bounds size = word.mesh.GetEstimatedMeshBoundsForString(w.translation);
			float width = size.size.x;
			if (width > maxwidth) {
				maxwidth = width;
			}
			counter++;
		}
		tk2dSlicedSprite bg_fill = controls.bgfill;
		// The picker background is the widest word plus 60 by 110 per word. For example, four
		// words with the widest at 200 give 260 x 440.
		Vector2 dims = new Vector2(maxwidth + 60, length * 110);
		controls.bgborder.dimensions = dims;
		bg_fill.dimensions = dims;
		// Every picker word gets the same width once the widest one is known.
		foreach (Transform t in controls.chatwords.transform) {
			if (t.name == "Word") {
				ChatWord c = t.GetComponent<ChatWord>();
				c.width = maxwidth;
			}
		}
	}
	
	void OnSelectDown() {
		controls.sh_btnbg.color = controls.upcolor;
	}
	
	void OnSelectUp() {
		controls.sh_btnbg.color = controls.downcolor;
	}
	
	public void OnSelectClick() {
		switch (selectstate) {
		case SelectStates.normal:
			controls.chatlog.SetActive(false);
			controls.chatwords.SetActive(true);
			selectstate = SelectStates.select;
			break;
		case SelectStates.select:
			controls.chatlog.SetActive(true);
			controls.chatwords.SetActive(false);
			selectstate = SelectStates.normal;
			break;
		default:
			break;
		}
	}
	
	void Update() {
		// Only the first six entries are shown and aged. Reading past the end of the list throws,
		// the catch leaves mes null, and that slot is skipped.
		for (int i = 0; i < 6; i++) {
			Message mes = null;
			try {
				mes = messages[i];
			} catch {
				
			}
			if (mes != null) {
				if (mes.obj == null) {
					mes.obj = (GameObject)GameObject.Instantiate(messageobj);
					mes.obj.transform.parent = controls.chatlog.transform;
					mes.mescomp = mes.obj.GetComponent<ChatMessage>();
					mes.mescomp.namemesh.text = mes.playername + ":";
					mes.mescomp.messagemesh.text = mes.word.translation;
				}
				mes.obj.transform.localPosition = new Vector3(0, messageoffset * i * -1, 0);
				mes.lifetime += Time.deltaTime;
				float a = messagelifetime - mes.lifetime;
				// The fade starts in the last second: alpha equals the time left. With a lifetime
				// of 7, an entry at 6.5 s gets alpha 0.5. Lerp clamps, so an overshoot gives 0.
				if (a <= 1.0f) {
					mes.mescomp.alpha = Mathf.Lerp(0, 1.0f, a / 1.0f);
				}
				// After one removal the frame ends, so later entries and the test message wait
				// until the next frame.
				if (mes.lifetime >= messagelifetime) {
					Destroy(mes.obj);
					messages.Remove(mes);
					return;
				}
				
			}
		}
		
		if (testmessage) {
			testmessage = false;
			AddMessage("Tester", 0);
		}
	}
	
	public void AddMessage(string playername, int word_id) {
		GameChat.Word word = GameChat.GetWord(word_id);
		Message mess = new Message();
		mess.playername = playername.ToUpper();
		mess.word = word;
		messages.Add (mess);
	}
	
	/// <summary>
	/// Static, so all Chat instances share it. It holds one rotating index per booster type, which
	/// limits type to 0 through 2.
	/// </summary>
	static int[] counter = new int[] {0,0,0};
	public void AddBoosterMessage(string playername, int type) {
		// Each type owns three consecutive word ids starting at 1000. For type 1 with a counter of
		// 2 the id is 1005, and the counter then wraps to 0.
		GameChat.Word word = GameChat.GetWord(1000 + type * 3 + counter[type]);
		counter[type] = (counter[type] + 1) % 3;
		Message mess = new Message();
		mess.playername = playername.ToUpper();
		mess.word = word;
		messages.Add (mess);
	}
}
