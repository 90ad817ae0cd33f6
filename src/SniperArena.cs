/*
 * Serves as a static hub of client-wide settings: enums for input, items, boosters, platforms,
 * maps, scenes and battle modes; connection and path constants; and mutable global state such as
 * the platform, scene and selected item. Changing the selected item raises an event, and the
 * shader helpers reassign renderer shaders by name across object trees. The two XML loaders read
 * text assets from Resources: LoadSettings fills inputType and currentPlatform, and
 * LoadLocalizations feeds each word and its translations into Localization.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Text;
using GalreNor.Unity.Utils;

public class SniperArena : MonoBehaviour
{
	public enum InputType
	{
		mobile = 0,
		mouse = 1
	}

	public static InputType inputType;

	public enum Items
	{
		weapon = 0,
		helmet = 1,
		special = 2
	}

	public enum BoosterTypes
	{
		health = 0,
		bullet = 1,
		location = 2
	}

	public enum Platforms
	{
		android = 0,
		iphone = 1,
		windows = 2,
		web = 3
	}

	public enum GameNames
	{
		Map01 = 0,
		Map02 = 1,
		Map03 = 2,
		Map04 = 3,
		Map05 = 4,
		Map06 = 5,
		Map07 = 6,
		Map08 = 7
	}

	public enum SceneNames
	{
		Setplatform = 0,
		Prepare = 1,
		Menu = 2,
		Matchmaking = 3,
		Game = 4
	}

	public enum BattleMode
	{
		DeathMatch = 0,
		TeamVsTeam = 1,
		SquadWar = 2,
		SquadTournament = 3
	}

	public const string CLIENTVERSION = "0.6.6.65";
	public const bool IS_AMAZON = false;
	public const string SETTINGSNAME = "settings";
	public const string LOCALIZATIONNAME = "localizations";
	public static long servertime=0;
	
	public const string RESOURCESPATH = "../SniperArena/Assets/Resources/";
	public const string FILESPATH = "Files/";
	
	public const string WEBLOGOLINK = "/design/images/SniperArenaLogo.png";

	public const string SCREENSHOTADRESS = "/screenshot/index/";
	public const string SCREENSHOTADRESSVIEW = "/screenshot/view/";
	public const string PUBLIC_SCREENSHOTADRESS = "/files/screenshots/";

	/// <summary>
	/// Platform id 0 selects the first store page; any other id selects the second.
	/// </summary>
	public static string PLAYMARKETLINK { get {
		return NativePlugin.GetPlatformID() == 0
			? "https://itunes.apple.com/us/app/sniper-arena/id0000000000?l=ru&ls=1&mt=8"
			: "https://play.google.com/store/apps/details?id=com.example.sniperarena";
	} }

	public const string BUNDLEMAPNAMEDEFAULT = "bundlemap";

	/// <summary>
	/// Removing before adding keeps one delegate from being subscribed twice, and removing a
	/// handler that was never added does nothing.
	/// </summary>
	public static event Action<Items> OnItemChange
	{
		add
		{
			m_ItemChangeHandler -= value;
			m_ItemChangeHandler += value;
		}
		remove
		{
			m_ItemChangeHandler -= value;
		}
	}

	private static Action<Items> m_ItemChangeHandler;

	private static Items m_currentItem = Items.weapon;
	public static Items currentItem
	{
		get
		{
			return m_currentItem;
		}
		set
		{
			// Handlers run only when the value actually changes, and they receive the new item.
			if (m_currentItem != value)
			{
				m_currentItem = value;
				if (m_ItemChangeHandler != null)
				{
					m_ItemChangeHandler(m_currentItem);
				}
			}
		}
	}
	
	public static Platforms currentPlatform;
	public static SceneNames currentSceneName;
	public static GameNames gametoload;
	public static int battle_mode; //0 is DM, 1 is TVT
	public static int current_territory_id;
	

	public const int SOCKETSERVERPORT = 9933; // Порт сервера.
	public const string SOCKET_DEFAULTZONE = "SniperArena";
	public const string SOCKET_DEFAULTROOM = "default";
	public const float PONGINTERVAL = 1; //время интервала для пингов. 
	public static bool MULTI_SERVER = false;
	public static bool SOCKET_DEBUGMODE = false;
	public static bool ONMAPPLAYERS_DEBUGMODE = false;
	public static bool APP_DEBUGMODE = false;
	public static bool PING_DEBUGMODE = false;
	public static bool LOOKAT_DEBUGMODE = false;
	public static bool GAMETIMER_DEBUGMODE = false;

	public const string DEVFILES="http://devfiles.game.example";
	public static string WEBSERVERADRESS = "http://main.game.example";
	public static string FILESERVERADRESS = "http://files2.game.example";

	public static string SOCKETSERVERADRESS = "main.game.example";
	public static Encoding STRINGENCODING = new UTF8Encoding();
	
	public static tk2dFontData loadedFontData;
	static GalreNor.Unity.Utils.GameObjectUtil.ChildHandler mb;
	static GalreNor.Unity.Utils.GameObjectUtil.ChildHandler mc;
	public static string GAMESERVERADRESS = "main.game.example";

	/// <summary>
	/// Replaces the shader on this object's MeshRenderer and SkinnedMeshRenderer materials with the
	/// one Shader.Find returns for the same name; children are not touched.
	/// </summary>
	public static void ResetShaderOnlyThis(GameObject go){
		MeshRenderer mr = go.GetComponent<MeshRenderer>();
		if(mr!= null){
			mr.material.shader = Shader.Find(mr.material.shader.name);
		}
		SkinnedMeshRenderer sr = go.GetComponent<SkinnedMeshRenderer>();
		if(sr!= null){
			sr.material.shader = Shader.Find(sr.material.shader.name);	
		}
	}

	public static void ResetShader(GameObject obj)
	{
		GameObjectUtil.IterateChildren(obj, (go) => 
		                               {
			// Objects on layers 10 or 14, or tagged EnemyMeshWeapon, keep their shaders; the
			// return only leaves this callback for that one object.
			if(go.layer == 10 || go.layer == 14 || go.tag == "EnemyMeshWeapon") return;
			MeshRenderer mr = go.GetComponent<MeshRenderer>();
			if(mr!= null){
				mr.material.shader = Shader.Find(mr.material.shader.name);
			}
			SkinnedMeshRenderer sr = go.GetComponent<SkinnedMeshRenderer>();
			if(sr!= null){
				sr.material.shader = Shader.Find(sr.material.shader.name);	
			}
		} ,true);
	}
	/// <summary>
	/// Array overload that runs the same per-object callback under each root in objs.
	/// </summary>
	public static void ResetShader(GameObject[] objs){
		foreach(GameObject obj in objs){
			GameObjectUtil.IterateChildren(obj, (go) => 
			{
				if(go.layer == 10 || go.layer == 14 || go.tag == "EnemyMeshWeapon") return;
				MeshRenderer mr = go.GetComponent<MeshRenderer>();
				if(mr!= null){
					mr.material.shader = Shader.Find(mr.material.shader.name);
				}
				SkinnedMeshRenderer sr = go.GetComponent<SkinnedMeshRenderer>();
				if(sr!= null){
					sr.material.shader = Shader.Find(sr.material.shader.name);	
				}
			} ,true);
		}
	}

	public static void LoadLocalizations()
	{
		TextAsset textXML = (TextAsset)Resources.Load(FILESPATH + LOCALIZATIONNAME, typeof(TextAsset));

		LoadLocalizations(textXML);
	}

	public static void LoadLocalizations(TextAsset textXML)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, the parser fetches no external DTDs or entities referenced by the
		// text.
		xmlDoc.XmlResolver = null;
		
		xmlDoc.LoadXml(textXML.text);
		
		// The first element named localizations is the root. Each word child carries an index
		// attribute and one child per language, whose element name is passed as the language and
		// whose text is the translation.
		XmlNode coreNode = xmlDoc.GetElementsByTagName(LOCALIZATIONNAME)[0];
		foreach (XmlNode node in coreNode.ChildNodes)
		{
			if(node.Name == "word")
			{
				string wordindex = node.Attributes["index"].InnerText;
				Localization.SetupWord(wordindex);
				foreach (XmlNode wordnode in node)
				{
					// The language check runs only once Localization reports languages loaded; an
					// unknown language is logged but still passed to AddTranslate.
					if (Localization.LanguagesLoaded() && Localization.FindLanguage(wordnode.Name) == null)
						Debug.LogError("Bad language " + wordnode.Name + " for word " + wordnode.InnerText);

					try
					{
						// A false result ends the whole load and leaves later words without
						// translations, whereas an exception is logged and the loop moves on to
						// the next language.
						if (!Localization.AddTranslate(wordindex, wordnode.InnerText, wordnode.Name)){
							Debug.LogError("Can't add word translation. Word not found");
							return;
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("OOPS! Localization file damaged! Error: " + e.Message);
					}
				}
			}
		}
	}

	public static void LoadSettings()
	{
		// Only the inputtype and platform children are used; each holds an integer cast straight
		// to its enum, so non-numeric text throws from Convert.ToInt32.
		TextAsset textXML = (TextAsset)Resources.Load(FILESPATH + SETTINGSNAME, typeof(TextAsset));
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		
		xmlDoc.LoadXml(textXML.text);
		
		XmlNode coreNode = xmlDoc.GetElementsByTagName(SETTINGSNAME)[0];
		foreach (XmlNode node in coreNode.ChildNodes)
		{
			if(node.Name == "inputtype"){
				inputType = (InputType)Convert.ToInt32(node.InnerText);
			}
			if(node.Name == "platform"){
				currentPlatform = (Platforms)Convert.ToInt32(node.InnerText);
			}
		}
	}
	/// <summary>
	/// Stores the given object's tk2dFontData component in loadedFontData, which becomes null if
	/// the object has none.
	/// </summary>
	public static void UpdateFont(GameObject font){
		loadedFontData = font.GetComponent<tk2dFontData>();
	}

}
