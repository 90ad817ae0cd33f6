/*
 * Keeps the local stamina value in sync with the socket server and regenerates it once a second.
 * It drives the stamina bar and the plus icon shown when a match can't be afforded. Clicking the
 * stamina button creates a fresh energy dialog, and its buttons close it, spend crystals for a
 * refill, or post to Facebook for a free one. Server pushes and local spending both go through
 * OnStaminaUpdate, which writes the shared Stamina fields and redraws the bar.
 */
using System.Collections;
using UnityEngine;

public class MenuStamina : MonoBehaviour 
{
	public StaminaBar staminaBar;
	public tk2dUIItem staminaBtn;
	public GameObject energydialogPrefab;

	public GameObject staminaPlusIcon;

	private EnergyDialog energyDialog;

	private void Start()
	{
		SocketServerLink.Instance.StaminaChecker();
		SocketServerLink.Instance.OnStaminaUpdate += OnStaminaUpdate;
		StartCoroutine("Regeneration");
		staminaBtn.OnClick += OnClick;
	}

	private void OnClick()
	{
		CreateEnergyDialog();
		SocketServerLink.Instance.StaminaChecker();
		energyDialog.Show();
		// A new dialog is instantiated on every click, so these handlers are attached to that new
		// instance only.
		energyDialog.waitBtn.OnClick += OnWaitClick;
		energyDialog.closeBtn.OnClick += OnWaitClick;
		energyDialog.donateBtn.OnClick += OnDonateClick;
		energyDialog.facebookBtn.OnClick += OnFacebookClick;
		energyDialog.donateValueText.text = ServerData.STAMINA_RESTORE_COST.ToString();
		Sounds.gameMenu.PlaySound("click_button");

		// The Facebook refill stays hidden until FACEBOOK_STAMINA seconds have passed since the
		// last one. For example, facebooktime 1000, a cooldown of 3600 and a current time of 2000
		// give 4600 > 2000, so the button is hidden.
		if (Stamina.facebooktime + ServerData.FACEBOOK_STAMINA > Util.GetUTCUnixTimeSecsLikeInt())
		{
			energyDialog.facebookBtn.gameObject.SetActive(false);
		}
	}

	private void OnFacebookClick()
	{
		if (!SAFacebook.Instance.IsAuth)
			return;
		
		SAFacebook.Instance.OnPostEvent += OnFacebookPost;
		SAFacebook.Instance.PostStaminaMessage();
	}

	private void OnFacebookPost()
	{
		// The handler unsubscribes first, so one post triggers one refill.
		SAFacebook.Instance.OnPostEvent -= OnFacebookPost;
		if (energyDialog == null)
		{
			return;
		}
		SocketServerLink.Instance.FacebookStamina();
		energyDialog.Hide();
		// Local stamina is set to its maximum, and the last-use and Facebook times are set to now.
		OnStaminaUpdate(Stamina.maxValue, Util.GetUTCUnixTimeSecsLikeInt(), Util.GetUTCUnixTimeSecsLikeInt());
		UseStamina(0);
	}

	private void Update()
	{
		if (Stamina.Value < ServerData.MATCH_ENERGY_COST && !staminaPlusIcon.activeSelf)
			staminaPlusIcon.SetActive (true);

		if (Stamina.Value >= ServerData.MATCH_ENERGY_COST && staminaPlusIcon.activeSelf)
			staminaPlusIcon.SetActive (false);
	}

	private void OnWaitClick()
	{
		energyDialog.Hide();
	}

	private void OnDonateClick()
	{
		// The dialog is hidden whether or not the payment succeeded.
		if (!Money.Pay(ServerData.STAMINA_RESTORE_COST, Money.MoneyTypes.Crystals))
		{
			MenuNotEnoughMoney.Instance.NotEnoughCrystals();
		}
		else
		{
			SocketServerLink.Instance.StaminaDonate();
			energyDialog.SuccessRestored();
		}
		energyDialog.closeBtn.gameObject.SetActive(false);
		energyDialog.Hide();
	}

	public void OnStaminaUpdate(float value, int lastusingtime, int facebooktime)
	{
		Stamina.Value = value;
		Stamina.lastusingtime = lastusingtime;
		Stamina.facebooktime = facebooktime;
		staminaBar.SetBars();
	}

	public bool UseStamina(int cost)
	{
		// Requires a non-negative cost that does not exceed the current value: with a value of 5,
		// a cost of 3 leaves 2 and returns true, while a cost of 6 returns false. A cost of 0
		// returns true without touching lastusingtime.
		if ((Stamina.Value - cost) >= 0 && cost >= 0)
		{
			if(cost > 0)
			{
				Stamina.Value -= cost;
				Stamina.lastusingtime = Util.GetUTCUnixTimeSecsLikeInt();
				OnStaminaUpdate(Stamina.Value, Stamina.lastusingtime, Stamina.facebooktime);
			}
			return true;
		}
		return false;
	}

	public bool CheckStamina(int cost)
	{
		if ((Stamina.Value - cost) >= 0 && cost >= 0)
			return true;

		return false;
	}

	public void AddStamina(int count)
	{
		Stamina.Value += count;
		OnStaminaUpdate(Stamina.Value, Stamina.lastusingtime, Stamina.facebooktime);
	}

	public void SetStamina(float count)
	{
		Stamina.Value = count;
		OnStaminaUpdate(Stamina.Value, Stamina.lastusingtime, Stamina.facebooktime);
	}

	private IEnumerator Regeneration()
	{
		yield return new WaitForSeconds(1);
		int time = Util.GetUTCUnixTimeSecsLikeInt();
		// If 600 seconds have passed and ENERGY_REFUEL_TIME is 300, 2 points are added and
		// lastusingtime moves to now.
		float regenpoints = ((time - Stamina.lastusingtime) / ServerData.ENERGY_REFUEL_TIME);
		if(regenpoints > 0)
		{
			Stamina.Value += regenpoints;
			Stamina.lastusingtime = time;
			OnStaminaUpdate(Stamina.Value, Stamina.lastusingtime, Stamina.facebooktime);
		}
		staminaBar.SetBars();
		// The coroutine restarts itself by name, which lets StopCoroutine("Regeneration") in
		// OnDestroy end the loop.
		StartCoroutine("Regeneration");
	}

	private void OnDestroy()
	{
		StopCoroutine("Regeneration");
		if (SocketServerLink.GetServer() != null)
		{
			SocketServerLink.GetServer().OnStaminaUpdate -= OnStaminaUpdate;
		}
	}

	private void CreateEnergyDialog()
	{
		GameObject prefab = (GameObject)Object.Instantiate(energydialogPrefab);
		// The dialog is parented to the centre point of the object tagged DialogCamera.
		prefab.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		prefab.transform.localPosition = Vector3.zero;
		energyDialog = prefab.GetComponent<EnergyDialog>();
	}
}
