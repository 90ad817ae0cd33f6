/*
 * Copies the active weapon's attributes and the active helmet's seek power into the sibling scope,
 * shoot and damage components, which the RequireComponent attributes keep on the same object.
 * Start publishes the component as the static Instance and runs Reset once. Calling Reset again
 * reapplies whichever weapon and helmet are active at that moment. Most values are cast to float
 * and negatives clamped to zero. Finally the weapon type is handed to the child animation control.
 */
using GalreNor.Unity.Utils;
using UnityEngine;

[RequireComponent(typeof(GameScopeControl))]
[RequireComponent(typeof(GameDamage))]
[RequireComponent(typeof(GameShoot))]
public class WeaponsSetupForGame : MonoBehaviour
{
	/// <summary>
	/// Holds 0 until Start runs, then the helmet's seekpowerTech from each Reset.
	/// </summary>
	public double seekpower = 0.0;
	
	/// <summary>
	/// Points at whichever instance ran Start last.
	/// </summary>
	public static WeaponsSetupForGame Instance;
	
	// Use this for initialization
	void Start()
	{
		Instance = this;
		Reset();
	}

	public void Reset()
	{
		seekpower = Helmets.GetActiveHelmet().attributes.seekpowerTech;

		GameScopeControl gsc = GetComponent<GameScopeControl>();
		GameShoot gs = GetComponent<GameShoot>();
		GameDamage gd = GetComponent<GameDamage>();
		
		Weapon weapon = Weapons.GetActiveWeapon();
		
		// The minimum zoom FOV is raised to at least 1; for example 0.5 becomes 1. The maximum is
		// copied without a clamp.
		gsc.zoomFOVLimits.min = (float)weapon.attributes.zoomFovMin < 1f ? 1f : (float)weapon.attributes.zoomFovMin;
		gsc.zoomFOVLimits.max = (float)weapon.attributes.zoomFovMax;
		gsc.zoomTextLimits.min = 1f;
		// The zoom text range runs from 1 up to the weapon's zoom factor.
		gsc.zoomTextLimits.max = (float)weapon.attributes.zoom;

		// Negative noise radius and speed values are clamped to 0.
		gsc.noiseParams.radius.x = (float)weapon.attributes.zoomNoiseRadiusX < 0 ? 0f : (float)weapon.attributes.zoomNoiseRadiusX;
		gsc.noiseParams.radius.y = (float)weapon.attributes.zoomNoiseRadiusY < 0 ? 0f : (float)weapon.attributes.zoomNoiseRadiusY;
		gsc.noiseParams.speed = (float)weapon.attributes.zoomNoiseSpeed < 0 ? 0f : (float)weapon.attributes.zoomNoiseSpeed;
		gsc.noiseParams.rotateSpeed = (float)weapon.attributes.zoomNoiseRotateSpeed < 0 ? 0f : (float)weapon.attributes.zoomNoiseRotateSpeed;

		// Copied without a cast or clamp, unlike its neighbours, and logged.
		gsc.FOVSpeed = weapon.attributes.FOVSpeed;
		Debug.Log("FOVSpeed: " + weapon.attributes.FOVSpeed);

		gs.shootEffect.stun = (float)weapon.attributes.shootStun < 0f ? 0f : (float)weapon.attributes.shootStun;
		gs.shootEffect.power = (float)weapon.attributes.shootPower < 0f ? 0f : (float)weapon.attributes.shootPower;
		gs.shootEffect.fovOutSpeed = (float)weapon.attributes.shootPowerOutSpeed < 0f ? 0f : (float)weapon.attributes.shootPowerOutSpeed;
		gs.shootEffect.fovInSpeed = (float)weapon.attributes.shootPowerInSpeed < 0f ? 0f : (float)weapon.attributes.shootPowerInSpeed;
		gs.shootEffect.stunOutSpeed = (float)weapon.attributes.shootStunOutSpeed < 0f ? 0f : (float)weapon.attributes.shootStunOutSpeed;
		gs.shootEffect.stunInSpeed = (float)weapon.attributes.shootStunInSpeed < 0f ? 0f : (float)weapon.attributes.shootStunInSpeed;
		
		gs.bulletSpeed = (float)weapon.attributes.bulletSpeed < 0f ? 0f : (float)weapon.attributes.bulletSpeed;
		// Amount is floored before the clamp: 7.9 gives 7, and -0.5 floors to -1, which then
		// becomes 0.
		gs.bulletCage = (int)Mathf.Floor((float)weapon.attributes.amount) < 0 ? 0 : (int)Mathf.Floor((float)weapon.attributes.amount);

		// Damage keeps its own type, with no float cast.
		gs.damage = weapon.attributes.damage < 0 ? 0 : weapon.attributes.damage ;
		gs.fireSpeed = (float)weapon.attributes.fireSpeed < 0f ? 0f : (float)weapon.attributes.fireSpeed;
		gs.reloadSpeed = (float)weapon.attributes.reloadSpeed < 0f ? 0f : (float)weapon.attributes.reloadSpeed;
		gs.zoomInSpeed = (float)weapon.attributes.zoomInSpeed < 0f ? 0f : (float)weapon.attributes.zoomInSpeed;

		// Armor is read from the weapon, not the helmet.
		gd.armor =  (float)weapon.attributes.armor < 0f ? 0f : (float)weapon.attributes.armor;
		
		// Установка объекта для вставки
		WeaponAnimationControl wac = GetComponentInChildren<WeaponAnimationControl>();
		// GetComponentInChildren searches this object and its children. If it finds no
		// WeaponAnimationControl, wac is null and this assignment throws.
		wac.rifleSetup = weapon.type;
	}
}
