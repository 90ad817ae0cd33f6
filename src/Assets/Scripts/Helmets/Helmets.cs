/*
 * Holds the game's list of helmets and every operation on it: loading it from JSON, choosing which
 * helmet is active, and buying, delivering and installing helmets and part stages. Loading happens
 * in one of two ways. SetData reads catalog and player state together in one pass. Alternatively,
 * SetDataBase builds the catalog and SetDataUser then lays purchase flags and camo/aero counters
 * over it by position. The buy, delivery and stage methods mostly forward to Helmet and
 * HelmetPart, while install steps also change the active flags in the shared list and then
 * recompute attributes. Lookups scan the list in order and return the first match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SimpleJSON;

public static class Helmets
{
	/// <summary>
	/// Shared by every method here; the loaders fill it in JSON order, and SetDataUser and
	/// GetNextHelmetToBuy both rely on that order.
	/// </summary>
	public static List<Helmet> helmets = new List<Helmet>();
	/// <summary>
	/// Frees the models of helmets not marked active, so only active helmets keep their model
	/// loaded.
	/// </summary>
	public static void UnloadUnusedHelmets()
	{
		foreach (Helmet h in Helmets.helmets)
		{
			if (h.purchasingOptions.active == false)
			{ 
				// The true argument lets Unity destroy the model even when it is an asset rather
				// than a scene instance; the reference is then nulled so nothing keeps using the
				// destroyed object.
				UnityEngine.Object.DestroyImmediate(h.bundleOptions.model, true);
				h.bundleOptions.model = null;
			}
		}
		Debug.Log("UnloadUnusedHelmets");
		// Runs once after the loop, so assets left unreferenced by all the destroyed models are
		// released in a single pass.
		UnityEngine.Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// BuyHelmet and DeliveryHelmet only forward to the helmet; unlike InstallHelmet they do not
	/// touch the active flags of other helmets.
	/// </summary>
	public static void BuyHelmet(Helmet helmet)
	{
		helmet.Buy();
	}
	public static void DeliveryHelmet(Helmet helmet)
	{
		helmet.Delivery();
	}
	/// <summary>
	/// Marks every helmet whose type equals the given one as active and every other helmet as
	/// inactive, then recomputes the given helmet's attributes.
	/// </summary>
	public static void InstallHelmet(Helmet helmet)
	{
		foreach (Helmet h in helmets)
		{
			// Matching is by type, not by reference, so two list entries sharing a type would both
			// end up active.
			if (h.type != helmet.type) h.purchasingOptions.active = false;
			else h.purchasingOptions.active = true;
		}
		RecaculateAttributes (helmet);
	}
	public static void BuyStage(int stage, HelmetPart part)
	{
		part.BuyStage(stage);
	}
	
	public static void DeliveryStage(int stage, HelmetPart part)
	{
		part.DeliveryStage(stage);
	}
	public static void RecaculateAttributes(Helmet h)
	{
		h.RecaculateAttributes();
	}
	/// <summary>
	/// Installs the stage on the part, then recomputes whichever helmet GetActiveHelmet returns,
	/// not necessarily the one owning the part; an active helmet must exist for the recalculation
	/// call to succeed.
	/// </summary>
	public static void InstallStage(int stage, HelmetPart part)
	{
		part.InstallStage(stage);
		Helmet h = GetActiveHelmet ();
		h.RecaculateAttributes ();
	}
	/// <summary>
	/// Walks the list in order and returns the first helmet that either meets the tutorial rule or
	/// is flagged active; logs an error and returns null when no helmet qualifies.
	/// </summary>
	public static Helmet GetActiveHelmet()
	{
		// Only logs: with an empty list the loop does nothing, so the method falls through to the
		// second error and returns null.
		if (helmets.Count == 0) Debug.LogError("Helmets is not set. Please, start the game from first scene");
		
		foreach (Helmet h in helmets)
		{
			// While the tutorial is at stage 301 or later, a helmet of type 0 counts as active
			// even if its flag is false; because the test runs per element, an active helmet
			// earlier in the list still wins.
			if (SAUser.IsTutorial() && SAUser.GetTutorialStage() >= 301 && h.type == 0)
			{
				return h;
			}
			if (h.purchasingOptions.active) return h;
		}
		Debug.LogError("Active helmet not found!");
		return null;
	}
	/// <summary>
	/// Finds the index of the last delivered helmet in list order and returns the helmet after it,
	/// or the last helmet when the delivered one is already last.
	/// </summary>
	public static Helmet GetNextHelmetToBuy()
	{
		if (helmets.Count == 0) Debug.LogError("Weapons is not set. Please, start the game from first scene");
		// Stays 0 when nothing is delivered, so the second helmet is returned in that case.
		int t = 0;
		for (int i = 0; i < helmets.Count; i++)
		{
			if (helmets[i].purchasingOptions.delivered == true)
			{
				t = i;
			}
		}
		// Example with 5 helmets: delivered at indices 0 and 2 gives t = 2 and returns helmets[3];
		// delivered at index 4 gives t = 4 and returns helmets[4].
		return helmets[t >= helmets.Count -1 ? helmets.Count -1: t + 1];
	}
	
	/// <summary>
	/// Returns the first helmet with this type, or logs and returns null when none matches.
	/// </summary>
	public static Helmet GetHelmetViaType(int type)
	{
		if (helmets.Count == 0) Debug.LogError("Helmets is not set. Please, start the game from first scene");
		
		foreach (Helmet h in helmets)
		{
			if (h.type == type) return h;
		}
		Debug.LogError("Helmet not found!");
		return null;
	}
	/// <summary>
	/// Same as GetHelmetViaType but matches names with exact, case-sensitive string equality.
	/// </summary>
	public static Helmet GetHelmetViaName(string name)
	{
		if (helmets.Count == 0) Debug.LogError("Helmets is not set. Please, start the game from first scene");
		
		foreach (Helmet h in helmets)
		{
			if (h.name == name) return h;
		}
		Debug.LogError("Helmet not found!");
		return null;
	}
	/// <summary>
	/// This method and the stage getters below only forward to the Helmet or HelmetPart passed in;
	/// any null or range handling happens in those types.
	/// </summary>
	public static HelmetPart GetPart(Helmet h, HelmetPart.HelmetPartType part)
	{
		return h.GetPart(part);
	}
	public static HelmetPartStage GetActiveStageInPart(HelmetPart p)
	{
		return p.GetActiveStageInPart();
	}
	
	public static HelmetPartStage GetStageInPartForInstall(HelmetPart p)
	{
		return p.GetStageInPartForInstall();
	}
	public static HelmetPartStage GetStageInPartForDelivery(HelmetPart p)
	{
		return p.GetStageInPartForDelivery();
	}
	public static HelmetPartStage GetStageInPartForBuy(HelmetPart p)
	{
		return p.GetStageInPartForBuy();
	}
	
	public static HelmetPartStage GetLastPurchasedStage(HelmetPart p)
	{
		return p.GetLastPurchasedStage();
	}
	public static HelmetPartStage GetLastStageInPart(HelmetPart p)
	{
		return p.GetLastStageInPart();
	}
	public static HelmetPartStage GetFirstStageInPart(HelmetPart p)
	{
		return p.GetFirstStageInPart();
	}
	public static HelmetPartStage GetStageInPart(HelmetPart p, int stage)
	{
		return p.GetStageInPart(stage);
	}
	public static HelmetPartStage GetNewStageForPurchase(HelmetPart p)
	{
		return p.GetNewStageForPurchase();
	}
	public static HelmetPartStage[] GetStagesForPart(HelmetPart p)
	{
		return p.GetStagesForPart();
	}
	
	/// <summary>
	/// Rebuilds the whole list from one JSON document split across strings, reading both catalog
	/// data and the player's purchase state, then computes max and current attributes for each
	/// helmet.
	/// </summary>
	public static void SetData(string[] jsondata)
	{
		string jsonstr = string.Empty;
		// Clearing happens before parsing, and each helmet is added only once it is fully built,
		// so an exception partway through leaves just the helmets completed before it.
		helmets.Clear();
		// The pieces are joined with no separator, so each piece must end exactly where the next
		// begins in the JSON text.
		foreach(string str in jsondata){
			jsonstr += str;
		}
		jsondata = null;
		
		JSONNode jsonNode = JSON.Parse(jsonstr);
		
		int helmets_num = jsonNode["helmets"].Count;
		for(int i = 0; i < helmets_num; i++)
		{
			Helmet helmet = new Helmet();
			// Short keys map to fields: nm is the name, t the type, rr and cr the requirements,
			// and dfc/dfcb and dfa/dfab the default camo and aero with their battle counts.
			helmet.name = jsonNode["helmets"][i]["nm"].Value;
			helmet.type = jsonNode["helmets"][i]["t"].AsInt;
			helmet.rankpoints_required= jsonNode["helmets"][i]["rr"].AsInt;
			helmet.cup_required = jsonNode["helmets"][i]["cr"].AsInt;
			helmet.def_camo = jsonNode["helmets"][i]["dfc"].AsInt;
			helmet.def_camo_battles = jsonNode["helmets"][i]["dfcb"].AsInt;
			helmet.def_aero = jsonNode["helmets"][i]["dfa"].AsInt;
			helmet.def_aero_battles = jsonNode["helmets"][i]["dfab"].AsInt;
			helmet.bundleOptions = new BundleOptions();
			// pO holds the purchase state: pt is the time, c the cost, ct the currency name, dC
			// and dT the delivery cost and time, and a, o and d the active, owned and delivered
			// flags. bO supplies only the bundle version here.
			helmet.bundleOptions.version = jsonNode["helmets"][i]["bO"]["v"].AsInt;
			helmet.purchasingOptions = new PurchasingOptions();
			helmet.purchasingOptions.purchaseTimeUTC = jsonNode["helmets"][i]["pO"]["pt"].AsInt;
			helmet.purchasingOptions.cost = jsonNode["helmets"][i]["pO"]["c"].AsInt; 
			// Enum.Parse expects the exact MoneyTypes member name, such as Dollars or Crystals,
			// and throws on any other text, aborting the load.
			helmet.purchasingOptions.costType = (Money.MoneyTypes) Enum.Parse(typeof(Money.MoneyTypes), jsonNode["helmets"][i]["pO"]["ct"].Value);
			helmet.purchasingOptions.deliveryCost = jsonNode["helmets"][i]["pO"]["dC"].AsInt;
			helmet.purchasingOptions.deliveryTime = jsonNode["helmets"][i]["pO"]["dT"].AsInt; 
			helmet.purchasingOptions.active = jsonNode["helmets"][i]["pO"]["a"].AsBool;
			helmet.purchasingOptions.owned = jsonNode["helmets"][i]["pO"]["o"].AsBool;
			helmet.purchasingOptions.delivered = jsonNode["helmets"][i]["pO"]["d"].AsBool;
			
			// bA is the helmet's base attribute set and a its current attribute set; both are read
			// with the same nine attribute keys.
			helmet.baseAttributes = new HelmetAttributes();
			helmet.baseAttributes.armor = jsonNode["helmets"][i]["bA"]["ar"].AsDouble;
			helmet.baseAttributes.armorTech = jsonNode["helmets"][i]["bA"]["art"].AsDouble;
			helmet.baseAttributes.seekpower = jsonNode["helmets"][i]["bA"]["se"].AsDouble;
			helmet.baseAttributes.seekpowerTech = jsonNode["helmets"][i]["bA"]["set"].AsDouble;
			helmet.baseAttributes.camouflage = jsonNode["helmets"][i]["bA"]["ca"].AsDouble;
			helmet.baseAttributes.camouflageTech = jsonNode["helmets"][i]["bA"]["cat"].AsDouble;
			helmet.baseAttributes.battery = jsonNode["helmets"][i]["bA"]["ba"].AsDouble;
			helmet.baseAttributes.frequency = jsonNode["helmets"][i]["bA"]["fr"].AsDouble;
			helmet.baseAttributes.frequencyTech = jsonNode["helmets"][i]["bA"]["frt"].AsDouble;
			
			helmet.attributes = new HelmetAttributes();
			helmet.attributes.armor = jsonNode["helmets"][i]["a"]["ar"].AsDouble;
			helmet.attributes.armorTech = jsonNode["helmets"][i]["a"]["art"].AsDouble;
			helmet.attributes.seekpower = jsonNode["helmets"][i]["a"]["se"].AsDouble;
			helmet.attributes.seekpowerTech = jsonNode["helmets"][i]["a"]["set"].AsDouble;
			helmet.attributes.camouflage = jsonNode["helmets"][i]["a"]["ca"].AsDouble;
			helmet.attributes.camouflageTech = jsonNode["helmets"][i]["a"]["cat"].AsDouble;
			helmet.attributes.battery = jsonNode["helmets"][i]["a"]["ba"].AsDouble;
			helmet.attributes.frequency = jsonNode["helmets"][i]["a"]["fr"].AsDouble;
			helmet.attributes.frequencyTech = jsonNode["helmets"][i]["a"]["frt"].AsDouble;
			
			helmet.parts = new List<HelmetPart>();
			int parts_num = jsonNode["helmets"][i]["p"].Count;
			for(int j = 0; j < parts_num; j++)
			{
				HelmetPart helmetpart = new HelmetPart();
				// Part names go through Enum.Parse like the currency, so an unknown part name
				// throws.
				helmetpart.part = (HelmetPart.HelmetPartType) Enum.Parse(typeof(HelmetPart.HelmetPartType), jsonNode["helmets"][i]["p"][j]["part"].Value);
				
				// STAGES
				int stages_num = jsonNode["helmets"][i]["p"][j]["stages"].Count;
				// The stage array length follows the JSON exactly; stages keep JSON order, and
				// each stage number comes from the data rather than from its index.
				helmetpart.stages = new HelmetPartStage[stages_num];
				for(int x = 0; x < stages_num; x++)
				{
					helmetpart.stages[x] = new HelmetPartStage();
					helmetpart.stages[x].stage = jsonNode["helmets"][i]["p"][j]["stages"][x]["stage"].AsInt;
					helmetpart.stages[x].attributes = new HelmetAttributes();
					helmetpart.stages[x].attributes.armor = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ar"].AsDouble;
					helmetpart.stages[x].attributes.armorTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["art"].AsDouble;
					helmetpart.stages[x].attributes.seekpower = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["se"].AsDouble;
					helmetpart.stages[x].attributes.seekpowerTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["set"].AsDouble;
					helmetpart.stages[x].attributes.camouflage = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ca"].AsDouble;
					helmetpart.stages[x].attributes.camouflageTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["cat"].AsDouble;
					helmetpart.stages[x].attributes.battery = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ba"].AsDouble;
					helmetpart.stages[x].attributes.frequency = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["fr"].AsDouble;
					helmetpart.stages[x].attributes.frequencyTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["frt"].AsDouble;
					helmetpart.stages[x].purchasingOptions = new PurchasingOptions();
					helmetpart.stages[x].purchasingOptions.purchaseTimeUTC = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["pt"].AsInt;
					helmetpart.stages[x].purchasingOptions.cost = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["c"].AsInt;
					helmetpart.stages[x].purchasingOptions.deliveryCost = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["dC"].AsInt;
					helmetpart.stages[x].purchasingOptions.deliveryTime = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["dT"].AsInt; 
					helmetpart.stages[x].purchasingOptions.active = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["a"].AsBool;
					helmetpart.stages[x].purchasingOptions.owned = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["o"].AsBool;
					helmetpart.stages[x].purchasingOptions.delivered = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["d"].AsBool;
					// Every stage gets the same fixed description text.
					helmetpart.stages[x].description = "Bla bla bla";
				}
				helmet.parts.Add(helmetpart);
			}
			helmet.camo_type = jsonNode["helmets"][i]["ct"].AsInt;
			helmet.camo_leftuses = jsonNode["helmets"][i]["clu"].AsInt; 
			helmet.aero_type = jsonNode["helmets"][i]["at"].AsInt; 
			helmet.aero_leftuses = jsonNode["helmets"][i]["alu"].AsInt; 
			helmet.parts_stages_sum = jsonNode["helmets"][i]["pss"].AsInt;
			// Both calculations run on the finished helmet, including its parts and camo/aero
			// counters, and the helmet joins the list only after they return.
			helmet.CaculateMaxAttributes();
			helmet.RecaculateAttributes();
			helmets.Add(helmet); 
		}
	}
	
	/// <summary>
	/// Counts stages that are both owned and delivered, part by part, and turns every full five of
	/// them into one upgrade level.
	/// </summary>
	public static int GetUpgradeLevel(Helmet helmet)
	{
		int level = 0;
		int nstages = 0;
		foreach(HelmetPart part in helmet.parts)
		{
			foreach(HelmetPartStage stage in part.stages)
			{
				// This check runs before the active test, so an active stage that is owned and
				// delivered is still counted.
				if (stage.purchasingOptions.owned == true 
				    && stage.purchasingOptions.delivered == true) nstages ++;
				// Stops scanning this part at its first active stage; later stages of the same
				// part are ignored and scanning moves to the next part.
				if (stage.purchasingOptions.active == true) break;
			}
		}
		// Equivalent to nstages / 5 with integer division: 12 counted stages hit i = 5 and 10,
		// giving level 2, while 4 stages give level 0.
		for (int i = 1; i <= nstages; i++)
		{
			if (i % 5 == 0) level++;
		}
		return level;
	}
	/// <summary>
	/// Always returns 0; the helmet is never read.
	/// </summary>
	public static int GetMask (Helmet helmet)
	{
		return 0;
	}
	/// <summary>
	/// Builds the catalog only: the list is cleared and refilled with static helmet data, leaving
	/// purchase flags, purchase times and camo/aero counters at their defaults for SetDataUser to
	/// fill in.
	/// </summary>
	public static void SetDataBase(string[] jsondata)
	{
		string jsonstr = string.Empty;
		helmets.Clear();
		foreach(string str in jsondata){
			jsonstr += str;
		}
		jsondata = null;
		
		JSONNode jsonNode = JSON.Parse(jsonstr);
		
		int helmets_num = jsonNode["helmets"].Count;
		for(int i = 0; i < helmets_num; i++) 
		{
			Helmet helmet = new Helmet();
			helmet.name = jsonNode["helmets"][i]["nm"].Value;
			helmet.type = jsonNode["helmets"][i]["t"].AsInt;
			helmet.rankpoints_required= jsonNode["helmets"][i]["rr"].AsInt;
			helmet.cup_required = jsonNode["helmets"][i]["cr"].AsInt;
			helmet.def_camo = jsonNode["helmets"][i]["dfc"].AsInt;
			helmet.def_camo_battles = jsonNode["helmets"][i]["dfcb"].AsInt;
			helmet.def_aero = jsonNode["helmets"][i]["dfa"].AsInt;
			helmet.def_aero_battles = jsonNode["helmets"][i]["dfab"].AsInt;
			helmet.bundleOptions = new BundleOptions();
			helmet.bundleOptions.version = jsonNode["helmets"][i]["bO"]["v"].AsInt;
			helmet.purchasingOptions = new PurchasingOptions();
			// Unlike SetData, no pt, a, o or d fields are read here, either for the helmet or for
			// its stages.
			helmet.purchasingOptions.cost = jsonNode["helmets"][i]["pO"]["c"].AsInt; 
			helmet.purchasingOptions.costType = (Money.MoneyTypes) Enum.Parse(typeof(Money.MoneyTypes), jsonNode["helmets"][i]["pO"]["ct"].Value);
			helmet.purchasingOptions.deliveryCost = jsonNode["helmets"][i]["pO"]["dC"].AsInt;
			helmet.purchasingOptions.deliveryTime = jsonNode["helmets"][i]["pO"]["dT"].AsInt; 
			helmet.baseAttributes = new HelmetAttributes();
			helmet.baseAttributes.armor = jsonNode["helmets"][i]["bA"]["ar"].AsDouble;
			helmet.baseAttributes.armorTech = jsonNode["helmets"][i]["bA"]["art"].AsDouble;
			helmet.baseAttributes.seekpower = jsonNode["helmets"][i]["bA"]["se"].AsDouble;
			helmet.baseAttributes.seekpowerTech = jsonNode["helmets"][i]["bA"]["set"].AsDouble;
			helmet.baseAttributes.camouflage = jsonNode["helmets"][i]["bA"]["ca"].AsDouble;
			helmet.baseAttributes.camouflageTech = jsonNode["helmets"][i]["bA"]["cat"].AsDouble;
			helmet.baseAttributes.battery = jsonNode["helmets"][i]["bA"]["ba"].AsDouble;
			helmet.baseAttributes.frequency = jsonNode["helmets"][i]["bA"]["fr"].AsDouble;
			helmet.baseAttributes.frequencyTech = jsonNode["helmets"][i]["bA"]["frt"].AsDouble;
			helmet.attributes = new HelmetAttributes();
			// Current attributes start from the base set; the object created on the line above is
			// replaced.
			helmet.attributes = helmet.baseAttributes;
			helmet.parts = new List<HelmetPart>();
			int parts_num = jsonNode["helmets"][i]["p"].Count;
			for(int j = 0; j < parts_num; j++)
			{
				HelmetPart helmetpart = new HelmetPart();
				helmetpart.part = (HelmetPart.HelmetPartType) Enum.Parse(typeof(HelmetPart.HelmetPartType), jsonNode["helmets"][i]["p"][j]["part"].Value);
				
				// STAGES
				int stages_num = jsonNode["helmets"][i]["p"][j]["stages"].Count;
				helmetpart.stages = new HelmetPartStage[stages_num];
				for(int x = 0; x < stages_num; x++)
				{
					helmetpart.stages[x] = new HelmetPartStage();
					helmetpart.stages[x].stage = jsonNode["helmets"][i]["p"][j]["stages"][x]["stage"].AsInt;
					helmetpart.stages[x].attributes = new HelmetAttributes();
					helmetpart.stages[x].attributes.armor = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ar"].AsDouble;
					helmetpart.stages[x].attributes.armorTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["art"].AsDouble;
					helmetpart.stages[x].attributes.seekpower = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["se"].AsDouble;
					helmetpart.stages[x].attributes.seekpowerTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["set"].AsDouble;
					helmetpart.stages[x].attributes.camouflage = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ca"].AsDouble;
					helmetpart.stages[x].attributes.camouflageTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["cat"].AsDouble;
					helmetpart.stages[x].attributes.battery = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["ba"].AsDouble;
					helmetpart.stages[x].attributes.frequency = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["fr"].AsDouble;
					helmetpart.stages[x].attributes.frequencyTech = jsonNode["helmets"][i]["p"][j]["stages"][x]["a"]["frt"].AsDouble;
					helmetpart.stages[x].purchasingOptions = new PurchasingOptions();
					helmetpart.stages[x].purchasingOptions.cost = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["c"].AsInt; 
					helmetpart.stages[x].purchasingOptions.deliveryCost = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["dC"].AsInt;
					helmetpart.stages[x].purchasingOptions.deliveryTime = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["dT"].AsInt; 
					helmetpart.stages[x].description = "Bla bla bla";
				}
				helmet.parts.Add(helmetpart);
			}
			helmet.parts_stages_sum = jsonNode["helmets"][i]["pss"].AsInt; 
			// There is no RecaculateAttributes call here, so current attributes stay at the base
			// set until SetDataUser runs.
			helmet.CaculateMaxAttributes();
			helmets.Add(helmet);
		}
	}
	
	/// <summary>
	/// Overlays the player's state on the list built by SetDataBase, then recomputes each helmet's
	/// attributes. The state covers purchase time and the active, owned and delivered flags for
	/// each helmet and stage, plus camo and aero type and remaining uses.
	/// </summary>
	public static void SetDataUser(string[] jsondata)
	{
		// The list is not cleared or rebuilt, so SetDataBase must have run first.
		string jsonstr = string.Empty;
		
		foreach(string str in jsondata){
			jsonstr += str;
		}
		jsondata = null;
		
		JSONNode jsonNode = JSON.Parse(jsonstr);
		
		int helmets_num = jsonNode["helmets"].Count;
		for(int i = 0; i < helmets_num; i++) 
		{
			// Entries are matched by position, not by name or type: the i-th JSON entry updates
			// helmets[i], and likewise for parts and stages. Both documents must therefore list
			// them in the same order, and this one must not list more entries than the catalog
			// holds.
			Helmet helmet = helmets[i];
			helmet.purchasingOptions.purchaseTimeUTC = jsonNode["helmets"][i]["pO"]["pt"].AsInt;
			helmet.purchasingOptions.active = jsonNode["helmets"][i]["pO"]["a"].AsBool;
			helmet.purchasingOptions.owned = jsonNode["helmets"][i]["pO"]["o"].AsBool;
			helmet.purchasingOptions.delivered = jsonNode["helmets"][i]["pO"]["d"].AsBool;
			int parts_num = jsonNode["helmets"][i]["p"].Count;
			for(int j = 0; j < parts_num; j++)
			{
				HelmetPart helmetpart = helmet.parts[j];
				int stages_num = jsonNode["helmets"][i]["p"][j]["stages"].Count;
				for(int x = 0; x < stages_num; x++)
				{
					helmetpart.stages[x].purchasingOptions.purchaseTimeUTC = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["pt"].AsInt;
					helmetpart.stages[x].purchasingOptions.active = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["a"].AsBool;
					helmetpart.stages[x].purchasingOptions.owned = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["o"].AsBool;
					helmetpart.stages[x].purchasingOptions.delivered = jsonNode["helmets"][i]["p"][j]["stages"][x]["pO"]["d"].AsBool;
				}
			}
			helmet.camo_type = jsonNode["helmets"][i]["ct"].AsInt;
			helmet.camo_leftuses = jsonNode["helmets"][i]["clu"].AsInt; 
			helmet.aero_type = jsonNode["helmets"][i]["at"].AsInt; 
			helmet.aero_leftuses = jsonNode["helmets"][i]["alu"].AsInt;
			// Runs only after this helmet's stage flags and counters have all been updated.
			helmet.RecaculateAttributes();
		}
	}
}
