/*
 * Defines a serializable ability asset that also fulfils IAction, and a per-level upgrade record
 * that goes with it. The asset's authored settings are exposed through read-only properties. Its
 * effective star cost combines the asset's own cost with one static discount that every ability
 * shares, so changing that static value shifts all costs at once. Only the target position has a
 * public setter; every other setting comes from serialized data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AbilityUpgrade {
	public string name = string.Empty;
	public string nameKey = string.Empty;
	public string description = string.Empty;
	public string descriptionKey = string.Empty;
	public int starCostDiscount = 0;
	public float damageBonus = 0.0f;
	public int durationBonus = 0;
	public int upgradeLevel = 1;
}

[System.Serializable]
public class Ability : ScriptableObject, IAction {
	
	/// <summary>
	/// Static, so it is shared by all Ability instances and added to each base cost in starCost; a
	/// negative value lowers every cost.
	/// </summary>
	public static int starCostDiscount = 0;

	public string name;
	public string description;
	public string spriteName;
	public string levelUpSpriteName;
	public string nameKey = string.Empty;
	public string descriptionKey = string.Empty;
	public List<AbilityUpgrade> abilityUpgrades = new List<AbilityUpgrade>();
	[SerializeField]
	protected int _starCost;
	[SerializeField]
	protected string _selectorPath = string.Empty;
	[SerializeField]
	protected int _numUsesPerBattle = -1;
	[SerializeField]
	protected string _useDescription;
	[SerializeField]
	protected string _useDescriptionKey;
	[SerializeField]
	protected bool _canUseInBattle;
	[SerializeField]
	protected bool _canUseInExplore;
	[SerializeField]
	protected TargetCount _targetCount;
	[SerializeField]
	protected TargetType _targetType;
	/// <summary>
	/// Hidden from the inspector but still serialized. It defaults to Surface and is the only
	/// setting here that code can overwrite through a property.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private TargetPositionNew _targetPositionNew = TargetPositionNew.Surface;
	[SerializeField]
	protected TargetDistance _targetDistance;
	[SerializeField]
	protected ActionEffect _effect;

	public int starCost {
		get {
			// Clamped at zero so a large discount cannot produce a negative cost: base 3 with
			// discount -5 gives 0, while base 3 with discount 1 gives 4.
			return Mathf.Max(0, _starCost + starCostDiscount);
		}
	}

	public string iconSpriteName {
		get {
			return spriteName;
		}
	}

	public string actionName {
		get {
			return name;
		}
	}

	public string actionNameKey {
		get {
			return nameKey;
		}
	}

	public string useDescription {
		get {
			return _useDescription;
		}
	}

	public string useDescriptionKey {
		get {
			return _useDescriptionKey;
		}
	}

	public string selectorPath {
		get {
			return _selectorPath;
		}
	}

	public bool canUseInBattle {
		get {
			return _canUseInBattle;
		}
	}

	public bool canUseInExplore {
		get {
			return _canUseInExplore;
		}
	}

	public int numUsesPerBattle {
		get {
			return _numUsesPerBattle;
		}
	}

	public TargetCount targetCount {
		get {
			return _targetCount;
		}
	}

	public TargetType targetType {
		get {
			return _targetType;
		}
	}
	
	public TargetPositionNew targetPositionNew {
		get { 
			return _targetPositionNew;
		}
		
		set {
			_targetPositionNew = value;
		}
	}

	public TargetDistance targetDistance {
		get {
			return _targetDistance;
		}
	}

	public ActionEffect effect {
		get {
			return _effect;
		}
	}
}
