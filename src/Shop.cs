/*
 * Runs a three-slot shop room. At play start it hides the displays, puts the backup item in any
 * slot whose unique item was already bought, and hooks clicks on the filled slots. ShowItems plays
 * the idol intro and then fades the displays in one after another. Clicking a display runs the
 * leader to it and opens the description bubble and owned count; the bubble's buy button charges
 * currency, grants the item and plays a collect animation. The handles sendStevenTo and
 * collectItem record which sequence is running, so touches, new clicks and leaving the room can
 * stop it and restore input and party following.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[ExecuteInEditMode]
public class Shop : MonoBehaviour
{
    public AEAnimationControllerTk2dNew idolController;
    public AEAnimationControllerTk2dNew overlayController;

    public ShopItemDisplay leftItemDisplay;
    public ShopItemDisplay centerItemDisplay;
    public ShopItemDisplay rightItemDisplay;

    public ShopDescriptionBubble shopDescriptionBubble;
    public ShopCurrentInventory shopCurrentInventory;

    public ShopItem leftItem;
    public ShopItem centerItem;
    public ShopItem rightItem;

    /// <summary>
    /// Replacements that Start uses in place of a unique item already bought, matched to slots in
    /// the order left, center, right.
    /// </summary>
    [HideInInspector] public ShopItem backupLeftItem;
    [HideInInspector] public ShopItem backupCenterItem;
    [HideInInspector] public ShopItem backupRightItem;

    public Room room;

    public ParticleSystem leftRocks;
    public ParticleSystem rightRocks;

    public GameObject leftItemLight;
    public GameObject centerItemLight;
    public GameObject rightItemLight;

    public tk2dSprite leftItemLightSprite;
    public tk2dSprite centerItemLightSprite;
    public tk2dSprite rightItemLightSprite;

    public Transform prism;       

    /// <summary>
    /// Seconds ShowItems waits after starting one display's reveal before starting the next.
    /// </summary>
    public float itemRevealDelay = 0.2f;

    public AudioClip activateSound;
    public AudioClip itemSelectSound;
    public AudioClip itemBoughtSound;

    /// <summary>
    /// Clip names under Audio/SFX/; CollectItem plays one picked at random per purchase, and none
    /// when the list is empty.
    /// </summary>
    public List<string> purchaseSounds;

    /// <summary>
    /// Built in Start with index 0, 1, 2 as left, center, right; _backupItems uses the same order,
    /// so a display and its backup share an index.
    /// </summary>
    private List<ShopItemDisplay> _itemDisplays;
    private List<ShopItem> _backupItems;

    private BattleCharacter _steven;
    private List<PlayerCharacter> _party;

    /// <summary>
    /// True while the camera is on this shop's room; it gates outside touches and the
    /// character-selection hook.
    /// </summary>
    private bool isInRoom = false;
    /// <summary>
    /// Non-null while the walk-to-item coroutine runs; every stop site pairs StopCoroutine with
    /// CancelRunTo so the leader does not keep running.
    /// </summary>
    private IEnumerator sendStevenTo;
    /// <summary>
    /// Non-null while a bought item is being collected; clicks on displays are ignored until it is
    /// cleared.
    /// </summary>
    private IEnumerator collectItem;

    /// <summary>
    /// The display last clicked; clicking it again does nothing, and an outside touch or leaving
    /// the room clears it.
    /// </summary>
    private ShopItemDisplay _curItemDisplay;

    private void Start()
    {
        // With ExecuteInEditMode this also runs in the editor, where none of the play setup below
        // should happen.
        if (!Application.isPlaying)
            return;

        leftItemDisplay.gameObject.SetActive(false);
        centerItemDisplay.gameObject.SetActive(false);
        rightItemDisplay.gameObject.SetActive(false);
        shopDescriptionBubble.gameObject.SetActive(false);
        shopCurrentInventory.gameObject.SetActive(false);
        // The light sprites are looked up from the light objects here, replacing whatever was
        // assigned in the inspector.
        leftItemLightSprite = leftItemLight.GetComponentInChildren<tk2dSprite>();
        centerItemLightSprite = centerItemLight.GetComponentInChildren<tk2dSprite>();
        rightItemLightSprite = rightItemLight.GetComponentInChildren<tk2dSprite>();

        _itemDisplays = new List<ShopItemDisplay>() { leftItemDisplay, centerItemDisplay, rightItemDisplay };
        _backupItems = new List<ShopItem>() { backupLeftItem, backupCenterItem, backupRightItem };

        var len = _itemDisplays.Count;
        for (var i = 0; i < len; ++i)
        {
            if (_itemDisplays[i].shopItem == null)
                continue;

            // A set guid trigger means the unique item was bought earlier. The slot takes its
            // backup, and the display is switched off even if Refresh just turned it on; ShowItems
            // turns it back on only if the backup has an item.
            if (_itemDisplays[i].shopItem.isUnique && PlayerGameState.instance.IsTriggerSet(_itemDisplays[i].shopItem.guid))
            {
                _itemDisplays[i].shopItem = _backupItems[i];
                _itemDisplays[i].gameObject.SetActive(false);
            }

            // Only slots with an item get a click handler, so an empty backup leaves the slot
            // inert.
            if (_itemDisplays[i].shopItem != null && _itemDisplays[i].shopItem.item != null)
                _itemDisplays[i].uiItem.OnClickUIItem += HandleOnClickUIItem;
        }

        // The handlers below use _steven and _party, which are only read here.
        if (GameController.instance != null)
        {
            _steven = GameController.instance.leader.battleChar;
            _party = GameController.instance.party;
        }
    }

    private void OnEnable()
    {
        if (!Application.isPlaying)
            return;

        if (GameCamera.instance != null)
        {
            // OnDisable removes these same three subscriptions under the same camera check.
            GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;
            shopDescriptionBubble.buyButton.OnClick += HandleOnBuy;
            GameCamera.instance.screenTouch.OnDown += HandleOutsideTouch;
        }

        // Re-enabling while in the room restores the hook that OnDisable removed.
        if (isInRoom)
            PlayerActionSelector.CharacterSelected += HandleCharacterSelected;
    }

    private void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        if (GameCamera.instance != null)
        {
            GameCamera.instance.roomSwipeController.OnRoomChange -= HandleOnRoomChange;
            shopDescriptionBubble.buyButton.OnClick -= HandleOnBuy;
            GameCamera.instance.screenTouch.OnDown -= HandleOutsideTouch;
        }

        // Removed in every case; removing a handler that was never added leaves the event
        // unchanged.
        PlayerActionSelector.CharacterSelected -= HandleCharacterSelected;
    }

    private void OnDestroy()
    {
        // In the editor, the ShopItem assets held by this shop are destroyed along with it; in
        // play they are left alone.
        if (!Application.isPlaying)
        {
            DestroyImmediate(leftItem);
            DestroyImmediate(centerItem);
            DestroyImmediate(rightItem);
            DestroyImmediate(backupLeftItem);
            DestroyImmediate(backupCenterItem);
            DestroyImmediate(backupRightItem);
        }
    }

    private void HandleOnClickUIItem(tk2dUIItem obj)
    {
        // The select sound plays before the checks below, so an ignored click still makes the
        // sound.
        GFAudioManager.instance.PlayClip(itemSelectSound, 1.0f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        var itemDisplay = obj.GetComponentInParent<ShopItemDisplay>();

        if (_curItemDisplay == itemDisplay || collectItem != null)
            return;

        _curItemDisplay = itemDisplay;

        shopDescriptionBubble.Hide();
        shopCurrentInventory.gameObject.SetActive(false);

        var numCharacters = _party.Count;
        // Index 0 is skipped; every other party member's follow component is switched off, and
        // leaving the room switches it back on.
        for (var i = 1; i < numCharacters; ++i)
        {
            if (_party[i].follow != null)
                _party[i].follow.enabled = false;
        }

        // A walk already under way is stopped and its run cancelled first, so only one walk is
        // ever running.
        if (sendStevenTo != null)
        {
            StopCoroutine(sendStevenTo);

            _steven.movement.CancelRunTo();

            sendStevenTo = null;
        }

        sendStevenTo = SendStevenTo(itemDisplay);

        StartCoroutine(sendStevenTo);
    }

    /// <summary>
    /// A screen touch inside the shop closes the bubble and count, and stops a walk with the leader
    /// put back to its default animation; a collection in progress is not stopped.
    /// </summary>
    private void HandleOutsideTouch()
    {
        if (PauseManager.instance.isPaused)
            return;

        if (!isInRoom)
            return;

        _curItemDisplay = null;

        shopDescriptionBubble.Hide();
        shopCurrentInventory.gameObject.SetActive(false);

        if (sendStevenTo != null)
        {
            StopCoroutine(sendStevenTo);

            sendStevenTo = null;

            _steven.movement.CancelRunTo();
            _steven.animator.PlayDefault(false);
        }
    }

    private IEnumerator SendStevenTo(ShopItemDisplay itemDisplay)
    {
        _steven.movement.CancelRunTo();

        var targetPosition = itemDisplay.transform.position;
        // The target keeps the leader's own depth and sits 85 units below the display: a display
        // at (100, 300, 5) with the leader at z 2 gives (100, 215, 2).
        targetPosition.z = _steven.transform.position.z;
        yield return StartCoroutine(_steven.movement.RunTo(targetPosition + new Vector3(0, -85, 0)));

        shopDescriptionBubble.Show(itemDisplay);

        // The count panel is placed at the leader and drawn one sorting order behind the leader's
        // sprite.
        shopCurrentInventory.transform.position = _steven.transform.position;
        shopCurrentInventory.curItem = itemDisplay.shopItem.item;
        shopCurrentInventory.sortingOrder = _steven.animator.sortingOrder - 1;
        shopCurrentInventory.gameObject.SetActive(true);

        // Clearing the handle marks the walk as finished, so later stop sites skip it.
        sendStevenTo = null;
    }

    private void HandleOnBuy()
    {
        // The display comes from the bubble, so buying needs the bubble to still hold one; Hide
        // clears it.
        var itemDisplay = shopDescriptionBubble.shopItemDisplay;

        // With 40 currency and a cost of 50, only the label is shown; nothing is charged or
        // hidden.
        if (PlayerGameState.instance.activeInventory.currency < itemDisplay.shopItem.cost)
        {
            GUILabelManager.instance.ShowLabel(Language.Get("NOT_ENOUGH_LIGHT_STONES", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), 1.5f, true, "UI");
            return;
        }

        shopDescriptionBubble.Hide();

        PlayerGameState.instance.activeInventory.RemoveCurrency(itemDisplay.shopItem.cost, false);
        PlayerGameState.instance.activeInventory.AddItem(itemDisplay.shopItem.item, itemDisplay.shopItem.count);

        // Unique purchases set the guid trigger that Start checks on later loads; other purchases
        // call SaveUtility.Save directly.
        if (itemDisplay.shopItem.isUnique)
            PlayerGameState.instance.SetTrigger(itemDisplay.shopItem.guid, true);
        else
            SaveUtility.Save();

        // The bought display is hidden and its collider switched off so it cannot be clicked
        // again.
        itemDisplay.gameObject.SetActive(false);
        itemDisplay.uiItem.GetComponent<Collider2D>().enabled = false;

        tk2dSprite light;

        // Any display that is not the left or center one gets the right light.
        if (itemDisplay == leftItemDisplay)
            light = leftItemLightSprite;
        else if (itemDisplay == centerItemDisplay)
            light = centerItemLightSprite;
        else
            light = rightItemLightSprite;

        // Fades the light to clear over 0.5 s; OnLightFadeComplete receives the light's GameObject
        // as its parameter and switches it off.
        HOTween.To(light, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseInSine).OnComplete(OnLightFadeComplete, light.gameObject));

        if (sendStevenTo != null)
        {
            StopCoroutine(sendStevenTo);

            _steven.movement.CancelRunTo();

            sendStevenTo = null;
        }

        collectItem = CollectItem(itemDisplay);

        StartCoroutine(collectItem);
    }

    private void OnLightFadeComplete(TweenEvent evt)
    {
        (evt.parms[0] as GameObject).SetActive(false);
    }

    /// <summary>
    /// Locks input for the whole collect animation and unlocks it at the end; HandleOnRoomChange
    /// does the same unlock if it stops this early.
    /// </summary>
    private IEnumerator CollectItem(ShopItemDisplay itemDisplay)
    {
        yield return null;

        var len = _itemDisplays.Count;
        for (var i = 0; i < len; ++i)
            _itemDisplays[i].inputDisabler.enabled = false;

        // EnableInput(this) at the end is paired with this call.
        GameController.instance.DisableInput(this);

        GFAudioManager.instance.PlayClip(itemBoughtSound, 1.0f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        if (purchaseSounds.Count > 0)
            GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + purchaseSounds[Random.Range(0, purchaseSounds.Count)], GFAudioManager.SFX_GROUP);

        _steven.animator.Play("cbbp_itemSelect");

        var sprite = itemDisplay.itemSprite;
        // The sprite is unparented so it can fly to the leader in world space on the UI layer; it
        // goes back under its display after the animation.
        sprite.transform.parent = null;
        sprite.GetComponent<Renderer>().sortingLayerName = "UI";

        var targetScale = new Vector3(0.75f, 0.75f, 1);
        // The target is 20 units toward the side the leader faces and 47 up: with flipH set and
        // the leader at the origin it is (-20, 47, 0).
        var targetPosition = _steven.transform.position + new Vector3(_steven.animator.flipH ? -20 : 20, 47, 0);
        // Both tweens last six frames of the select animation; frames of 0.05 s give 0.3 s.
        var tweenTime = _steven.animator.currentAnim.frameDuration * 6;

        HOTween.To(sprite, tweenTime, new TweenParms().Prop("scale", targetScale).Ease(EaseType.EaseOutSine));
        HOTween.To(sprite.transform, tweenTime, new TweenParms().Prop("position", targetPosition).Ease(EaseType.EaseInOutSine));

        var anim = _steven.animator.currentAnim;
        // Waits until frame 7 and then until the animation ends; the count panel stays up for that
        // time.
        while (anim.currentFrame < 7)
            yield return null;

        while (anim.isPlaying)
            yield return null;

        shopCurrentInventory.gameObject.SetActive(false);

        sprite.transform.parent = itemDisplay.transform;

        _steven.animator.Play("cbbp_idle");

        yield return new WaitForSeconds(0.3f);

        _steven.animator.Play("cbbp_outro");

        // A badge bought while seenBadges is 0 plays the badge tutorial event, and input stays
        // locked until it finishes.
        if (itemDisplay.shopItem.item is Badge && SaveUtility.GetInt("seenBadges", 0) == 0)
        {
            yield return StartCoroutine(GameController.instance.PlayRoomEvent(ObjectPool.instance.GetObjectByComponent<RoomEvent>("BadgeTutorialEvent", false)));
        }

        collectItem = null;

        GameController.instance.EnableInput(this);

        for (var i = 0; i < len; ++i)
            _itemDisplays[i].inputDisabler.enabled = true;
    }

    #region Public

    /// <summary>
    /// Needs Start to have run, since it reads _itemDisplays. Plays the idol and overlay, shakes
    /// the camera sideways for one second, and starts the reveals only after the overlay animation
    /// ends.
    /// </summary>
    public IEnumerator ShowItems()
    {
        GFAudioManager.instance.PlayClip(activateSound, 1.0f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        idolController.PlayDefault();
        overlayController.PlayDefault();

        GameCamera.instance.screenShaker.duration = 1;
        GameCamera.instance.screenShaker.positionIntensity = new Vector3(1, 0, 0);
        GameCamera.instance.screenShaker.Shake();

        leftRocks.Play();
        rightRocks.Play();

        while (overlayController.currentAnim.isPlaying)
            yield return null;

        var len = _itemDisplays.Count;
        for (var i = 0; i < len; ++i)
        {
            // Empty slots are skipped without waiting: with only left and right filled, the right
            // reveal starts itemRevealDelay after the left.
            if (_itemDisplays[i].shopItem == null || _itemDisplays[i].shopItem.item == null)
                continue;

            _itemDisplays[i].gameObject.SetActive(true);

            // The reveals run side by side; only their start times are staggered.
            StartCoroutine(RevealItemDisplay(_itemDisplays[i]));

            yield return new WaitForSeconds(itemRevealDelay);
        }
    }

    #endregion

    #region Private

    private void HandleOnRoomChange(Room arg1, Direction arg2, RoomWaypoint arg3, RoomWaypoint arg4)
    {
        // Entering this room puts the currency counter in manual mode and shows it; the branch
        // below undoes this on leaving.
        if (arg1 == room)
        {
            GUICamera.instance.currencyCounter.mode = CurrencyCounterMode.Manual;
            GUICamera.instance.currencyCounter.Show(0);
            isInRoom = true;

            PlayerActionSelector.CharacterSelected += HandleCharacterSelected;
        }
        else if (isInRoom)
        {
            shopDescriptionBubble.Hide();
            shopCurrentInventory.gameObject.SetActive(false);
            GUICamera.instance.currencyCounter.Hide();
            GUICamera.instance.currencyCounter.mode = CurrencyCounterMode.Auto;

            if (sendStevenTo != null)
            {
                StopCoroutine(sendStevenTo);

                _steven.movement.CancelRunTo();

                sendStevenTo = null;
            }

            // A collection cut off here puts the sprite back under the current display and
            // restores the input that CollectItem would have restored.
            if (collectItem != null)
            {
                StopCoroutine(collectItem);

                _curItemDisplay.itemSprite.transform.parent = _curItemDisplay.transform;

                collectItem = null;

                GameController.instance.EnableInput(this);

                foreach (var display in _itemDisplays)
                    display.inputDisabler.enabled = true;
            }

            var numCharacters = _party.Count;
            for (var i = 1; i < numCharacters; ++i)
            {
                if (_party[i].follow != null)
                    _party[i].follow.enabled = true;
            }

            PlayerActionSelector.CharacterSelected -= HandleCharacterSelected;

            isInRoom = false;

            _curItemDisplay = null;
        }
    }

    /// <summary>
    /// While in the shop, any character selection is closed at once.
    /// </summary>
    private void HandleCharacterSelected(PlayerCharacter character)
    {
        PlayerActionSelector.ForceClose();
    }

    /// <summary>
    /// Runs three tweens in order, each awaited through isComplete: the sprite fades in over 1 s,
    /// the white tint clears over 0.5 s, and then the cost label grows from zero with a slight
    /// overshoot over 0.2 s.
    /// </summary>
    private IEnumerator RevealItemDisplay(ShopItemDisplay itemDisplay)
    {
        var sprite = itemDisplay.itemSprite;
        var tintAdapter = itemDisplay.itemSprite.GetComponent<tk2dTintAdapter>();
        sprite.gameObject.SetActive(true);
        sprite.color = new Color(1, 1, 1, 0);
        tintAdapter.tintColor = Color.white;

        var tween = HOTween.To(sprite, 1.0f, new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseOutSine));
        while (!tween.isComplete)
            yield return null;

        tween = HOTween.To(tintAdapter, 0.5f, new TweenParms().Prop("tintColor", new Color(1, 1, 1, 0)).Ease(EaseType.EaseInOutSine));
        while (!tween.isComplete)
            yield return null;

        itemDisplay.costHolder.localScale = Vector3.zero;
        itemDisplay.costHolder.gameObject.SetActive(true);

        tween = HOTween.To(itemDisplay.costHolder, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        while (!tween.isComplete)
            yield return null;
    }

    #endregion
}
