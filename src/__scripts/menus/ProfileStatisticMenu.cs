/*
 * Fills a profile statistics screen from PlayerProfile and lays out its label meshes. OnEnable
 * rewrites every value text each time the menu is enabled, while Start positions the labels once
 * from the GUI camera's screen extents and Multiplier. Awake hooks up four cup buttons, and each
 * opens a dialog under a shared header whose message is the localized description for that cup.
 */
using UnityEngine;

public class ProfileStatisticMenu : MonoBehaviour 
{
	public tk2dTextMesh battles;
	public tk2dTextMesh wins;
	public tk2dTextMesh kills;
	public tk2dTextMesh shots;
	public tk2dTextMesh accuracy;
	public tk2dTextMesh battlesText;
	public tk2dTextMesh winsText;
	public tk2dTextMesh killsText;
	public tk2dTextMesh shotsText;
	public tk2dTextMesh accuracyText;
	public tk2dTextMesh achievements;
	public GameObject achievementsText;
	public tk2dTextMesh current_place;
	public tk2dTextMesh best_place;
	public tk2dTextMesh world_cup;
	public tk2dTextMesh squad_cup;
	public tk2dTextMesh champions_cup;
	public tk2dTextMesh champions_cup_counter;
	public tk2dTextMesh tournament_cup;
	public tk2dTextMesh profile_views;
	public tk2dTextMesh current_placeText;
	public tk2dTextMesh best_placeText;
	public tk2dTextMesh world_cupText;
	public tk2dTextMesh squad_cupText;
	public tk2dTextMesh champions_cupText;
	public tk2dTextMesh tournament_cupText;
	public tk2dTextMesh profile_viewsText;
	
	public float Multiplier;
	public tk2dUIItem world_cup_btn;
	public tk2dUIItem squad_cup_btn; 
	public tk2dUIItem champions_cup_btn; 
	public tk2dUIItem tournament_cup_btn;
	
	/// <summary>
	/// Hooks each cup button to a wrapper that passes its description key to OnClickCup.
	/// </summary>
	void Awake () 
	{
		world_cup_btn.OnClick += OnClickCup1;
		squad_cup_btn.OnClick += OnClickCup2;
		champions_cup_btn.OnClick += OnClickCup3;
		tournament_cup_btn.OnClick += OnClickCup4;
		 
	}
	
	/// <summary>
	/// Runs on every enable, so the numbers show PlayerProfile as it stands when the menu opens.
	/// </summary>
	void OnEnable()
	{
		battles.text = PlayerProfile.battles.ToString();
		wins.text = PlayerProfile.wins.ToString();
		kills.text = PlayerProfile.kills.ToString()+" / "+PlayerProfile.headkills.ToString();
		shots.text = PlayerProfile.shots.ToString()+" / "+PlayerProfile.hits.ToString();
		// Percentage of shots that killed, in integer math: 7 kills over 40 shots gives 700 / 40 =
		// 17. The shots > 0 check leaves it at 0 instead of dividing by zero.
		int bodyAccuracy = 0;
		if(PlayerProfile.shots>0)
			bodyAccuracy = (100*(PlayerProfile.kills))/PlayerProfile.shots;
		// The cast truncates Accuracy, so 83.9 shows as 83.
		accuracy.text = ((int)PlayerProfile.Accuracy).ToString()+"% / "+bodyAccuracy.ToString()+"%";

		// The localized counter pattern receives the earned count and the total stage count as its
		// two arguments.
		achievements.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("ACHIVEMENT_COUNTER")),PlayerProfile.achievements,SAUser.achievements.GetTotalNumberOfStages().ToString());
		
		current_place.text = PlayerProfile.rating_pos.ToString();
		best_place.text = PlayerProfile.best_rating_pos.ToString();
		world_cup.text = PlayerProfile.cup_1.ToString();
		squad_cup.text = PlayerProfile.cup_2.ToString();
		champions_cup.text = PlayerProfile.cup_3.ToString()+"/"+PlayerProfile.cup_3_counter.ToString();
		tournament_cup.text = PlayerProfile.cup_4.ToString();
		profile_views.text = PlayerProfile.profile_views.ToString();
	}
	
	void Start () 
	{
	    // Expects an object tagged GuiCamera that carries a tk2dCamera to exist when Start runs.
	    tk2dCamera guicamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>(); 
		
		// The width is xMax*2 - 96, and the offset is half of that width scaled by Multiplier.
		// With xMax 480 and Multiplier 0.5, the width is 864 and the offset is 216.
		float offset = (guicamera.ScreenExtents.xMax*2-96)*Multiplier/2;
		
		// Left-column labels sit at -offset - width/4, which with the numbers above is -216 - 216
		// = -432.
		battlesText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, battlesText.transform.localPosition.y, battlesText.transform.localPosition.z);
		winsText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, winsText.transform.localPosition.y, winsText.transform.localPosition.z);
		killsText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, killsText.transform.localPosition.y, killsText.transform.localPosition.z);
		shotsText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, shotsText.transform.localPosition.y, shotsText.transform.localPosition.z);
		accuracyText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, accuracyText.transform.localPosition.y, accuracyText.transform.localPosition.z);
		achievementsText.transform.localPosition = new Vector3(-offset - (guicamera.ScreenExtents.xMax*2-96)/4, achievementsText.transform.localPosition.y, achievementsText.transform.localPosition.z);
		
		// Right-column labels sit at -offset + width/4, which is 0 in the example. The four cup
		// labels below are pushed 100 further right.
		current_placeText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4, current_placeText.transform.localPosition.y, current_placeText.transform.localPosition.z);
		best_placeText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4, best_placeText.transform.localPosition.y, best_placeText.transform.localPosition.z);
		world_cupText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4 + 100, world_cupText.transform.localPosition.y, world_cupText.transform.localPosition.z);
		squad_cupText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4 + 100, squad_cupText.transform.localPosition.y, squad_cupText.transform.localPosition.z);
		champions_cupText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4 + 100, champions_cupText.transform.localPosition.y, champions_cupText.transform.localPosition.z);
		tournament_cupText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4 + 100, tournament_cupText.transform.localPosition.y, tournament_cupText.transform.localPosition.z);
		profile_viewsText.transform.localPosition = new Vector3(-offset + (guicamera.ScreenExtents.xMax*2-96)/4, profile_viewsText.transform.localPosition.y, profile_viewsText.transform.localPosition.z);
	}
	
	/// <summary>
	/// Every cup uses the same OTHER_DELIVERY_HEADER header, and only the message key differs. Both
	/// keys pass through GetWord and then GetTranslationForWord.
	/// </summary>
	void OnClickCup(string message) 
	{	
		MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_HEADER")));
		dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord(message)));
		dialog.Show();
	}
	
	void OnClickCup1()
	{
		OnClickCup("WORLD_CUP_DESCRIPTION");
	}
	void OnClickCup2()
	{
		OnClickCup("SQUAD_CUP_DESCRIPTION");
	}
	void OnClickCup3()
	{
		OnClickCup("CHAMPIONS_CUP_DESCRIPTION");
	}
	void OnClickCup4()
	{
		OnClickCup("TOURNAMENT_CUP_DESCRIPTION");
	}
}
