/*
 * A Consumable is an item that also implements IAction, so code that runs actions can take
 * inventory items directly. Most IAction members are thin wrappers. The action name, name key and
 * icon reuse the Item fields itemName, itemNameKey and spriteName, while targeting, effect and use
 * descriptions come from serialized fields. starCost, selectorPath and targetDistance have no
 * setters, so they change only through serialization or subclasses.
 */
using System;
using UnityEngine;

[Serializable]
public class Consumable : Item, IAction
{
    public bool useOnPickUp;

    public bool hideInBackpack;

    public int sortNumber;

    /// <summary>
    /// This field is protected and has no SerializeField, so Unity does not save it; starCost stays
    /// 0 unless a subclass assigns it.
    /// </summary>
    protected int _starCost;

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
    /// The field is hidden in the Inspector but still serialized, and it is readable and writable
    /// through targetPositionNew.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private TargetPositionNew _targetPositionNew;

    [SerializeField]
    protected TargetDistance _targetDistance;

    [SerializeField]
    protected ActionEffect _effect;

    public bool canBeStolen = true;

    [SerializeField]
    protected string _selectorPath = string.Empty;

    public int starCost
    {
        get { return _starCost; }
    }

    /// <summary>
    /// The icon is the Item sprite name itself, so the action icon and the item sprite cannot
    /// diverge.
    /// </summary>
    public string iconSpriteName
    {
        get
        {
            return spriteName;
        }
    }

    public string actionName
    {
        get { return itemName; }
    }

    public string actionNameKey
    {
        get { return itemNameKey; }
    }

    public string useDescription
    {
        get { return _useDescription; }
        set
        {
            _useDescription = value;
        }
    }

    public string useDescriptionKey
    {
        get { return _useDescriptionKey; }
        set
        {
            _useDescriptionKey = value;
        }
    }

    public string selectorPath
    {
        get { return _selectorPath; }
    }

    public bool canUseInBattle
    {
        get { return _canUseInBattle; }
        set { _canUseInBattle = value; }
    }

    public bool canUseInExplore
    {
        get { return _canUseInExplore; }
        set { _canUseInExplore = value; }
    }

    public TargetCount targetCount
    {
        get { return _targetCount; }
        set { _targetCount = value; }
    }

    public TargetType targetType
    {
        get { return _targetType; }
        set { _targetType = value; }
    }

    public TargetPositionNew targetPositionNew
    {
        get { return _targetPositionNew; }
        set { _targetPositionNew = value; }
    }

    public TargetDistance targetDistance
    {
        get { return _targetDistance; }
    }

    public ActionEffect effect
    {
        get { return _effect; }
        set { _effect = value; }
    }
}
