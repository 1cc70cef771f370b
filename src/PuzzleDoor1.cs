/*
 * Drives a locked door that opens in one of two ways: when each visible arm has been given its
 * gem, or when the visible tap platforms are pressed in the order held by sequenceKey. Awake locks
 * the room's north exit, and Start reads the saved solved flag for guid. A solved door is shown
 * open at once; otherwise Start builds the state for the current puzzle, which is _curArms for
 * gems or _curTapSequence for taps. OnEnable hooks arm clicks or platform presses according to
 * _type. A clicked arm leads to CheckGemInventory, and a full tap sequence leads to
 * CheckMatchSequence, whose success saves the solve and runs PlayOpenSequence. The property
 * setters redo the layout whenever a layout value changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleDoor1 : MonoBehaviour
{
    /// <summary>
    /// Key under which PlayerGameState records whether this door is solved; it is read in Start and
    /// HandleOnClickUIItem and written when the puzzle succeeds.
    /// </summary>
    public string guid = string.Empty;
    public Animator animator;
    public Sortable sortable;
    public RoomObject roomObject;
    public Transform rightDoor;
    public Transform leftDoor;
    public PuzzleDoor1Arm arm1;
    public PuzzleDoor1Arm arm2;
    public PuzzleDoor1Arm arm3;
    public PuzzleDoor1Arm arm4;
    public PuzzleDoor1Arm arm5;
    public GameObject arm3B;
    public tk2dSprite arm3BGemHole;
    /// <summary>
    /// Pool of platforms. RefreshTapPlatforms keeps only the first _numTapPlatforms active, and
    /// IsComplete and the result feedback skip inactive ones.
    /// </summary>
    public List<PuzzleDoorTapPlatform> tapPlatforms;
    public PuzzleDoorSequenceKey sequenceKey;
    public AudioClip rumbleSound;
    public float rumbleVolume = 0.75f;
    public ParticleSystem leftDust;
    public ParticleSystem rightDust;
    public Conversation conversationOnFail;
    public Conversation conversationOnSuccess;

    /// <summary>
    /// Arms that were active when InitClosed ran for a gem door. The lookups and completion checks
    /// scan only this list, so arms hidden by RefreshGems never block completion.
    /// </summary>
    private List<PuzzleDoor1Arm> _curArms = new List<PuzzleDoor1Arm>();
    /// <summary>
    /// Platform types tapped so far, in order. InitClosed creates it only for tap doors, and it is
    /// cleared after a wrong sequence or when the player leaves the room.
    /// </summary>
    private List<PuzzleDoorTapPlatformType> _curTapSequence;
    /// <summary>
    /// Arm whose click most recently started a gem check; exposed through lastArmTapped.
    /// </summary>
    private PuzzleDoor1Arm _lastArmTapped;

    /// <summary>
    /// Number of arms RefreshGems shows, from 1 to 5; any other value falls through to the five-arm
    /// layout.
    /// </summary>
    [SerializeField, HideInInspector]
    private int _numGems = 5;

    /// <summary>
    /// Number of platforms laid out, and also the number of taps that triggers a check against
    /// sequenceKey.symbolOrder.
    /// </summary>
    [SerializeField, HideInInspector]
    private int _numTapPlatforms = 6;

    [SerializeField, HideInInspector]
    private float _tapPlatformSpacing = 80f;

    [SerializeField, HideInInspector]
    private float _tapPlatformDistance = 150f;

    [SerializeField, HideInInspector]
    private PuzzleDoorType _type;

    /// <summary>
    /// Maps each arm colour to the ItemDatabase id of its gem. An arm type missing from this map
    /// makes the indexer in HandleOnClickUIItem throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<PuzzleDoor1ArmType, int> gemItemUIDs = new Dictionary<PuzzleDoor1ArmType, int> {
        { PuzzleDoor1ArmType.Blue, 10 },
        { PuzzleDoor1ArmType.Green, 11 },
        { PuzzleDoor1ArmType.Orange, 12 },
        { PuzzleDoor1ArmType.Indigo, 13 },
        { PuzzleDoor1ArmType.Red, 14 },
    };

    /// <summary>
    /// Falls back to the RoomObject on the same GameObject, then locks the north exit before any
    /// solve check runs; InitOpen or PlayOpenSequence unlocks it later. The dust emitters stay
    /// hidden until the door moves.
    /// </summary>
    void Awake()
    {
        if (roomObject == null) {
            roomObject = GetComponent<RoomObject>();
        }

        if (roomObject.room != null) {
            roomObject.room.roomData.northLocked = true;
        }

        leftDust.gameObject.SetActive(false);
        rightDust.gameObject.SetActive(false);
    }

    void Start()
    {
        if (PlayerGameState.instance.IsPuzzleDoorSolved(guid)) {
            InitOpen();
        } else {
            InitClosed();
        }
    }

    /// <summary>
    /// Puts a solved door straight into its final state with no animation. The animator is disabled
    /// so the panels stay at x = ±140 as set here, and every active platform shows its correct
    /// state.
    /// </summary>
    private void InitOpen()
    {
        roomObject.room.roomData.northLocked = false;
        animator.enabled = false;
        rightDoor.localPosition = new Vector3(140, 0, 0);
        leftDoor.localPosition = new Vector3(-140, 0, 0);

        int len = tapPlatforms.Count;
        for (int i = 0; i < len; i++) {
            if (tapPlatforms[i].gameObject.activeSelf)
                tapPlatforms[i].PlayCorrect();
        }
    }

    /// <summary>
    /// A gem door collects whichever arms the layout left active. A tap door starts an empty
    /// sequence and, if a camera exists, listens for room changes so that a partial sequence resets
    /// when the player walks out.
    /// </summary>
    private void InitClosed()
    {
        switch (_type) {
            case PuzzleDoorType.GemCollection:
                _curArms = new List<PuzzleDoor1Arm>();
                if (arm1.gameObject.activeSelf) _curArms.Add(arm1);
                if (arm2.gameObject.activeSelf) _curArms.Add(arm2);
                if (arm3.gameObject.activeSelf) _curArms.Add(arm3);
                if (arm4.gameObject.activeSelf) _curArms.Add(arm4);
                if (arm5.gameObject.activeSelf) _curArms.Add(arm5);
                break;
            case PuzzleDoorType.TapSequence:
                _curTapSequence = new List<PuzzleDoorTapPlatformType>();
                if (GameCamera.instance != null) GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;
                break;
        }
    }

    /// <summary>
    /// Acts only when the player leaves this door's room while an unsolved tap puzzle is in
    /// progress. Every platform is deactivated and the recorded taps are cleared, so the next
    /// attempt starts again from the first tap.
    /// </summary>
    private void HandleOnRoomChange(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter)
    {
        if (exit.room == roomObject.room && IsComplete() == false && _type == PuzzleDoorType.TapSequence) {
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                tapPlatforms[i].Deactivate();
            }
            _curTapSequence.Clear();
        }
    }

    /// <summary>
    /// Subscribes according to _type: tap doors react on press (OnDownUIItem) of each platform, and
    /// other doors react on click of all five arms, hidden ones included. OnDisable removes the set
    /// chosen by the current _type, so _type is expected to stay fixed while the component is
    /// enabled.
    /// </summary>
    void OnEnable()
    {
        if (_type == PuzzleDoorType.TapSequence) {
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                tapPlatforms[i].uiItem.OnDownUIItem += HandlePlatformTap;
            }
        } else {
            arm1.uiItem.OnClickUIItem += HandleOnClickUIItem;
            arm2.uiItem.OnClickUIItem += HandleOnClickUIItem;
            arm3.uiItem.OnClickUIItem += HandleOnClickUIItem;
            arm4.uiItem.OnClickUIItem += HandleOnClickUIItem;
            arm5.uiItem.OnClickUIItem += HandleOnClickUIItem;
        }
    }

    void OnDisable()
    {
        if (_type == PuzzleDoorType.TapSequence) {
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                tapPlatforms[i].uiItem.OnDownUIItem -= HandlePlatformTap;
            }
        } else {
            arm1.uiItem.OnClickUIItem -= HandleOnClickUIItem;
            arm2.uiItem.OnClickUIItem -= HandleOnClickUIItem;
            arm3.uiItem.OnClickUIItem -= HandleOnClickUIItem;
            arm4.uiItem.OnClickUIItem -= HandleOnClickUIItem;
            arm5.uiItem.OnClickUIItem -= HandleOnClickUIItem;
        }
    }

    /// <summary>
    /// Runs in two phases. First comes a strong shake whose decay drives the rumble volume. Then
    /// the Open animation plays with dust, a lighter shake and full-volume rumble for two seconds,
    /// after which the rumble fades and the north exit unlocks. The success conversation follows if
    /// one is set. GameCamera.instance is used here without a null check.
    /// </summary>
    public IEnumerator PlayOpenSequence()
    {
        GameCamera.instance.screenShaker.StartShaking(new Vector3(2, 2, 0), false);
        GameCamera.instance.screenShaker.intensityDecay = 0.9f;
        AudioSource rumbleSource = GFAudioManager.instance.PlayClip(rumbleSound, "rumble", rumbleVolume, true, 0, 128, GFAudioManager.SFX_GROUP);
        while (GameCamera.instance.screenShaker.isShaking) {
            yield return null;
            // The shake starts at 2 on x, so dividing positionIntensity.x by 2 scales the rumble
            // down from full rumbleVolume. At x = 1 it plays at half volume, which is 0.375 with
            // the default 0.75.
            rumbleSource.volume = rumbleVolume * (GameCamera.instance.screenShaker.positionIntensity.x / 2f);
        }

        leftDust.gameObject.SetActive(true);
        rightDust.gameObject.SetActive(true);

        animator.Play("Open");
        GameCamera.instance.screenShaker.StartShaking(new Vector3(1, 1, 0), false);
        rumbleSource.volume = rumbleVolume;
        yield return new WaitForSeconds(2f);
        GameCamera.instance.screenShaker.intensityDecay = 0.9f;
        GFAudioManager.instance.FadeOut("rumble", 0.5f);
        roomObject.room.roomData.northLocked = false;

        if (conversationOnSuccess != null) {
            yield return StartCoroutine(DialogueTree.Play(conversationOnSuccess));
        }
    }

    /// <summary>
    /// Returns the first arm in _curArms with the given type, whether filled or not, or null when
    /// none matches.
    /// </summary>
    public PuzzleDoor1Arm GetArmByGemType(PuzzleDoor1ArmType type)
    {
        PuzzleDoor1Arm arm = null;
        int len = _curArms.Count;
        for (int i = 0; i < len; i++) {
            if (_curArms[i].type.Equals(type)) {
                arm = _curArms[i];
                break;
            }
        }

        return arm;
    }

    /// <summary>
    /// Like GetArmByGemType, but it skips arms that already hold a gem. With two arms of one
    /// colour, the second is returned once the first is filled; null when no arm of that type is
    /// free.
    /// </summary>
    public PuzzleDoor1Arm GetAvailableArmByType(PuzzleDoor1ArmType type)
    {
        PuzzleDoor1Arm arm = null;
        int len = _curArms.Count;
        for (int i = 0; i < len; i++) {
            if (_curArms[i].type.Equals(type) && _curArms[i].isActivated == false) {
                arm = _curArms[i];
                break;
            }
        }

        return arm;
    }

    /// <summary>
    /// A gem door is complete when every arm in _curArms is activated; any other type needs every
    /// active platform to report isCorrect. An empty list, or no active platforms, counts as
    /// complete.
    /// </summary>
    public bool IsComplete()
    {
        if (_type == PuzzleDoorType.GemCollection) {
            int len = _curArms.Count;
            for (int i = 0; i < len; i++) {
                if (_curArms[i].isActivated == false) {
                    return false;
                }
            }
        } else {
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                if (tapPlatforms[i].gameObject.activeSelf == false)
                    continue;

                if (tapPlatforms[i].isCorrect == false) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Ignores clicks while another interaction is running or once the door is solved. For an
    /// unfilled arm it records the arm and starts the inventory check with that colour's gem item.
    /// </summary>
    private void HandleOnClickUIItem(tk2dUIItem obj)
    {
        if (InteractiveRoomObject.isInteracting == true) return;
        if (PlayerGameState.instance.IsPuzzleDoorSolved(guid) == true) return;

        PuzzleDoor1Arm arm = obj.GetComponent<PuzzleDoor1Arm>();
        if (arm != null && arm.isActivated == false) {
            _lastArmTapped = arm;
            Item item = ItemDatabase.instance.GetItemById(gemItemUIDs[arm.type]);
            StartCoroutine(CheckGemInventory(item as Consumable));
        }
    }

    /// <summary>
    /// Blocks game input and all five arm clicks for the whole check, and both are restored at the
    /// end of either branch. With the gem in the inventory, or Left Control held in the editor, it
    /// waits for the leader to stop running, removes the gem and waits for the gem's action effect.
    /// Otherwise it cancels the run, plays the leader's shrug and plays the fail conversation if
    /// one is set.
    /// </summary>
    private IEnumerator CheckGemInventory(Consumable gemItem)
    {
        GameController.instance.DisableInput(this);
        InteractiveRoomObject.isInteracting = true;

        arm1.uiItem.enabled = false;
        arm2.uiItem.enabled = false;
        arm3.uiItem.enabled = false;
        arm4.uiItem.enabled = false;
        arm5.uiItem.enabled = false;

        if (PlayerGameState.instance.activeInventory.GetNumItems(gemItem) > 0 ||
            (Application.isEditor && Input.GetKey(KeyCode.LeftControl)) == true) {
            while (GameController.instance.leader.battleChar.movement.isRunning) {
                yield return null;
            }

            PlayerGameState.instance.activeInventory.RemoveItem(gemItem, true);
            ActionEffect effect = ObjectPool.instance.GetObjectForType(gemItem.effect.name, false, default(Vector3), true).GetComponent<ActionEffect>();
            effect.Init(GameController.instance.leader.battleChar, null, null, gemItem);
            yield return StartCoroutine(GameController.instance.WaitForActionEffect(effect));
        } else {
            GameController.instance.leader.battleChar.movement.CancelRunTo();
            (GameController.instance.leader.battleChar as StevenBC).PlayShrug();

            if (conversationOnFail != null) {
                yield return StartCoroutine(DialogueTree.Play(conversationOnFail));
            }
        }

        arm1.uiItem.enabled = true;
        arm2.uiItem.enabled = true;
        arm3.uiItem.enabled = true;
        arm4.uiItem.enabled = true;
        arm5.uiItem.enabled = true;

        GameController.instance.EnableInput(this);
        InteractiveRoomObject.isInteracting = false;
    }

    /// <summary>
    /// A platform counts once until it is deactivated. The sound is chosen by position in the
    /// sequence, so the third tap plays "sfx_stage_puzzledoor_tap3". Reaching _numTapPlatforms taps
    /// starts the check.
    /// </summary>
    private void HandlePlatformTap(tk2dUIItem item)
    {
        PuzzleDoorTapPlatform platform = item.GetComponent<PuzzleDoorTapPlatform>();
        if (platform.isActivated) return;

        platform.Activate();
        _curTapSequence.Add(platform.type);
        GFAudioManager.instance.PlayClip("sfx_stage_puzzledoor_tap" + _curTapSequence.Count, 1f, false, 0, 128, GFAudioManager.SFX_GROUP);

        if (_curTapSequence.Count == _numTapPlatforms) {
            StartCoroutine(CheckMatchSequence());
        }
    }

    /// <summary>
    /// After a half-second pause, compares the taps position by position with
    /// sequenceKey.symbolOrder across _numTapPlatforms entries and stops at the first mismatch, so
    /// symbolOrder needs at least that many entries. A match saves the solve, marks active
    /// platforms correct and opens the door. A miss marks them incorrect, clears the recorded taps
    /// and plays the fail conversation after one second.
    /// </summary>
    private IEnumerator CheckMatchSequence()
    {
        yield return new WaitForSeconds(0.5f);
        bool isMatch = true;
        for (int i = 0; i < _numTapPlatforms; i++) {
            if (_curTapSequence[i].Equals(sequenceKey.symbolOrder[i]) == false) {
                isMatch = false;
                break;
            }
        }

        if (isMatch) {
            PlayerGameState.instance.SolvePuzzleDoor(guid, true);
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                if (tapPlatforms[i].gameObject.activeSelf)
                    tapPlatforms[i].PlayCorrect();
            }

            GFAudioManager.instance.PlayClip("sfx_stage_puzzledoor_solved", 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(PlayOpenSequence());
        } else {
            int len = tapPlatforms.Count;
            for (int i = 0; i < len; i++) {
                if (tapPlatforms[i].gameObject.activeSelf)
                    tapPlatforms[i].PlayIncorrect();
            }

            GFAudioManager.instance.PlayClip("sfx_stage_puzzledoor_wrong", 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
            _curTapSequence.Clear();

            yield return new WaitForSeconds(1f);
            if (conversationOnFail != null) {
                yield return StartCoroutine(DialogueTree.Play(conversationOnFail));
            }
        }
    }

    /// <summary>
    /// Returns while any arm in _curArms still lacks its gem; once all are filled, it saves the
    /// solve and starts the open sequence.
    /// </summary>
    private void CheckArms()
    {
        int len = _curArms.Count;
        for (int i = 0; i < len; i++) {
            if (_curArms[i].isActivated == false)
                return;
        }

        PlayerGameState.instance.SolvePuzzleDoor(guid, true);
        StartCoroutine(PlayOpenSequence());
    }

    /// <summary>
    /// Applies the layout for the current _type, hiding the parts that the other puzzle type uses.
    /// </summary>
    private void Refresh()
    {
        switch (_type) {
            case PuzzleDoorType.TapSequence:
                RefreshTapSequence();
                break;
            case PuzzleDoorType.GemCollection:
                RefreshGemCollection();
                break;
        }
    }

    /// <summary>
    /// Tap doors hide every arm and arm3B, then lay out the platforms.
    /// </summary>
    private void RefreshTapSequence()
    {
        arm1.gameObject.SetActive(false);
        arm2.gameObject.SetActive(false);
        arm3.gameObject.SetActive(false);
        arm4.gameObject.SetActive(false);
        arm5.gameObject.SetActive(false);
        arm3B.gameObject.SetActive(false);

        RefreshTapPlatforms();
    }

    /// <summary>
    /// Gem doors hide every platform, then show the arm set for _numGems.
    /// </summary>
    private void RefreshGemCollection()
    {
        int len = tapPlatforms.Count;
        for (int i = 0; i < len; i++) {
            tapPlatforms[i].gameObject.SetActive(false);
        }

        RefreshGems();
    }

    /// <summary>
    /// The values map as follows: 1 shows arm3, 2 shows arm2 and arm4, 3 shows arm2, arm3 and arm4,
    /// 4 shows all but arm3, and 5 or any other value shows all five. arm3B always follows arm3's
    /// visibility.
    /// </summary>
    private void RefreshGems()
    {
        switch (_numGems) {
            case 1:
                arm1.gameObject.SetActive(false);
                arm2.gameObject.SetActive(false);
                arm4.gameObject.SetActive(false);
                arm5.gameObject.SetActive(false);
                arm3.gameObject.SetActive(true);
                arm3B.gameObject.SetActive(true);
                break;
            case 2:
                arm1.gameObject.SetActive(false);
                arm3.gameObject.SetActive(false);
                arm3B.gameObject.SetActive(false);
                arm5.gameObject.SetActive(false);
                arm2.gameObject.SetActive(true);
                arm4.gameObject.SetActive(true);
                break;
            case 3:
                arm1.gameObject.SetActive(false);
                arm5.gameObject.SetActive(false);
                arm2.gameObject.SetActive(true);
                arm3.gameObject.SetActive(true);
                arm3B.gameObject.SetActive(true);
                arm4.gameObject.SetActive(true);
                break;
            case 4:
                arm3.gameObject.SetActive(false);
                arm3B.gameObject.SetActive(false);
                arm1.gameObject.SetActive(true);
                arm2.gameObject.SetActive(true);
                arm4.gameObject.SetActive(true);
                arm5.gameObject.SetActive(true);
                break;
            default:
            case 5:
                arm1.gameObject.SetActive(true);
                arm2.gameObject.SetActive(true);
                arm3.gameObject.SetActive(true);
                arm3B.gameObject.SetActive(true);
                arm4.gameObject.SetActive(true);
                arm5.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Centres the used platforms on x = 0 in one row at y = -_tapPlatformDistance. The first sits
    /// at -spacing*(n-1)/2, and each next one sits one spacing further right. With the defaults (6
    /// platforms, spacing 80, distance 150), x runs -200, -120, -40, 40, 120, 200 at y = -150.
    /// Platforms past n are hidden, and the sequence key is refreshed afterwards if it is set.
    /// </summary>
    private void RefreshTapPlatforms()
    {
        Vector3 pos = new Vector3();
        pos.x = _tapPlatformSpacing * -0.5f * (_numTapPlatforms - 1);
        pos.y = -_tapPlatformDistance;

        int len = tapPlatforms.Count;
        for (int i = 0; i < len; i++) {
            PuzzleDoorTapPlatform platform = tapPlatforms[i];
            if (i < _numTapPlatforms) {
                platform.gameObject.SetActive(true);
                platform.transform.localPosition = pos;
                pos.x += _tapPlatformSpacing;
            } else {
                platform.gameObject.SetActive(false);
            }
        }

        if (sequenceKey != null) {
            sequenceKey.Refresh();
        }
    }

    #region Properties

    public PuzzleDoor1Arm lastArmTapped { get { return _lastArmTapped; } }

    /// <summary>
    /// Each setter does nothing when the value is unchanged and otherwise reruns the matching
    /// layout, so changes made from an editor or a script keep the scene in step.
    /// </summary>
    public int numGems {
        get { return _numGems; }
        set {
            if (value == _numGems) return;
            _numGems = value;
            RefreshGems();
        }
    }

    public int numTapPlatforms {
        get { return _numTapPlatforms; }
        set {
            if (value == _numTapPlatforms) return;
            _numTapPlatforms = value;
            RefreshTapPlatforms();
        }
    }

    public float tapPlatformSpacing {
        get { return _tapPlatformSpacing; }
        set {
            if (value == _tapPlatformSpacing) return;
            _tapPlatformSpacing = value;
            RefreshTapPlatforms();
        }
    }

    public float tapPlatformDistance {
        get { return _tapPlatformDistance; }
        set {
            if (value == _tapPlatformDistance) return;
            _tapPlatformDistance = value;
            RefreshTapPlatforms();
        }
    }

    /// <summary>
    /// Changing the type swaps the whole layout through Refresh. The handlers hooked in OnEnable
    /// still follow the type that was set when the component was enabled.
    /// </summary>
    public PuzzleDoorType type {
        get { return _type; }
        set {
            if (value == _type) return;
            _type = value;
            Refresh();
        }
    }

    #endregion

}
