/*
 * Tints every sprite of this character whose name contains "_COLOR" with the colour held in
 * colorState. Setting that property repaints the sprites right away, which lets HOTween animate
 * the property by name. The colour-shift and dialogue-hit sequences chain tweens through the
 * palette's other colours before settling on the target. The target is committed with SetColor in
 * their finish callbacks. Minions are tracked, each given the first free position, and removed
 * along with their position when their Death event fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;

public class RedBossBC : BattleCharacter {

    /// <summary>
    /// Any colour missing from this map throws KeyNotFoundException in SetColor, Start and the
    /// shift sequences.
    /// </summary>
    public static Dictionary<CharacterColor, Color> colorValues = new Dictionary<CharacterColor, Color>{
        {CharacterColor.Red, "da1506".HexToColor()},
        {CharacterColor.Blue, "0969ff".HexToColor()},
        {CharacterColor.Green, "28fd4f".HexToColor()},
        {CharacterColor.Indigo, "8c3feb".HexToColor()},
        {CharacterColor.Orange, "ff890a".HexToColor()},
        {CharacterColor.Yellow, "f7eb2c".HexToColor()}
    };

    /// <summary>
    /// Holds the same six tints as colorValues. The shift sequences step through them in this list
    /// order.
    /// </summary>
    private static List<Color> colorList = new List<Color>{
        "da1506".HexToColor(),
        "0969ff".HexToColor(),
        "28fd4f".HexToColor(),
        "8c3feb".HexToColor(),
        "ff890a".HexToColor(),
        "f7eb2c".HexToColor()
    };

    public List<Transform> minionPositions;
    public AudioClip colorShiftSound;
    public float colorShiftSoundDelay;

    private AEAnimationControllerTk2dNew animatorNew;
    /// <summary>
    /// Filled in Start, so RefreshColors and any colorState change need Start to have run first.
    /// </summary>
    private List<AEFootageTk2dNew> colorSprites;

    private List<BattleCharacter> _minions = new List<BattleCharacter>();
    private Dictionary<Transform, BattleCharacter> _occupiedMinionPositions = new Dictionary<Transform, BattleCharacter>();
    private Sequence _colorShiftSequence;
    private CharacterColor _newColor;
    /// <summary>
    /// Starts as white, so the first assignment in Start always differs and repaints the sprites.
    /// </summary>
    private Color _colorState = Color.white;
    
    protected override void Awake() {
        base.Awake();

        animatorNew = animator as AEAnimationControllerTk2dNew;
    }

    /// <summary>
    /// Only sprites whose name contains "_COLOR" are recoloured; the others keep their own colours.
    /// </summary>
    protected void Start() {
        colorSprites = new List<AEFootageTk2dNew>();
        int len = animatorNew.sprites.Count;
        for(int a = 0; a < len; a++) {
            if(animatorNew.sprites[a].name.Contains("_COLOR")) {
                colorSprites.Add(animatorNew.sprites[a]);
            }
        }

        colorState = colorValues[color];
    }

    public void SetColor(CharacterColor newColor) {
        color = newColor;
        colorState = colorValues[newColor];
    }

    #region Color Shift Sequence

    public void PlayColorShift(CharacterColor newColor) {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayColorShiftSequence(newColor);
        finishSequence = new FinishSequence(FinishColorShift);
        BattleController.instance.StartCoroutine(curSequence);
    }

    /// <summary>
    /// Shows the colour change while the colorShift clip plays. If the animator object is inactive,
    /// nothing plays and the sequence ends at once.
    /// </summary>
    protected virtual IEnumerator PlayColorShiftSequence(CharacterColor newColor) {
        _newColor = newColor;

        if(animator.gameObject.activeSelf) {
            animator.Play("colorShift", false, true);

            GFAudioManager.instance.PlayClip(colorShiftSound, 1.0f, false, colorShiftSoundDelay, 128, GFAudioManager.SFX_GROUP);

            AEAnimationTk2d anim = animator.currentAnim;
            
            // The tint change starts at frame 18 of the clip.
            while(anim.currentFrame < 18) {
                yield return null;
            }

            //transition from the old color to the new one in 5 frames
            float time = 46 * (anim.frameDuration / 5);
            Color startColor = _colorState;
            Color endColor = colorValues[newColor];
            _colorShiftSequence = new Sequence();
            int len = colorList.Count;
            // Skips the start and end colours, then appends the end colour last. If both are
            // distinct palette colours, that gives 4 steps plus the end, 5 tweens in all. If they
            // are equal, or the start is outside the palette, that gives 5 plus the end, 6 tweens.
            for(int a = 0; a < len; a++) {
                if(colorList[a].Equals(startColor) || colorList[a].Equals(endColor)) {
                    continue;
                }

                _colorShiftSequence.Append(HOTween.To(this, time, new TweenParms().Prop("colorState", colorList[a]).Ease(EaseType.Linear)));
            }
            
            _colorShiftSequence.Append(HOTween.To(this, time, new TweenParms().Prop("colorState", endColor).Ease(EaseType.Linear)));

            _colorShiftSequence.Play();
            // Waits for the whole chain before waiting for the clip to end.
            yield return BattleController.instance.StartCoroutine(_colorShiftSequence.WaitForCompletion());
            
            while(anim.isPlaying) {
                yield return null;
            }
        }

        StopCurrentSequence();
    }

    /// <summary>
    /// Complete jumps the chain to its final value. SetColor then records the enum colour and
    /// applies the exact tint.
    /// </summary>
    protected virtual void FinishColorShift() {
        if(_colorShiftSequence != null) {
            _colorShiftSequence.Complete();
            _colorShiftSequence = null;
        }
        SetColor(_newColor);
    }

    #endregion

    #region Dialogue Correct Hit Stuff

    public void PlayDialogueCorrectHit(bool changeColor) {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayDialogueCorrectHitSequence(changeColor);
        finishSequence = new FinishSequence(FinishDialogueCorrectHit);
        BattleController.instance.StartCoroutine(curSequence);
    }

    protected virtual IEnumerator PlayDialogueCorrectHitSequence(bool changeColor) {
        if(changeColor) {
            List<CharacterColor> colors = new List<CharacterColor>{
                CharacterColor.Red,
                CharacterColor.Blue,
                CharacterColor.Green,
                CharacterColor.Indigo,
                CharacterColor.Orange
            };
            
            // Yellow is not in this list, so a random pick is never yellow. Range(0, 5) returns 0
            // to 4, and the pick may equal the current colour.
            _newColor = colors[Random.Range(0, colors.Count)];
        }
        else {
            // Keeping the current colour still lets the finish call SetColor with the same value.
            _newColor = color;
        }

        if(animator.gameObject.activeSelf) {
            animator.Play("dialogueCorrect", false, true);

            AEAnimationTk2d anim = animator.currentAnim;

            if(sounds.hurtSounds.Count > 0) {
                GFAudioManager.instance.PlayClip(sounds.hurtSounds[UnityEngine.Random.Range(0, sounds.hurtSounds.Count)], 1, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
            }

            if(changeColor) {
                //transition from the old color to the new one in 5 frames
                float time = anim.duration / 5;
                Color startColor = _colorState;
                Color endColor = colorValues[_newColor];
                _colorShiftSequence = new Sequence();
                int len = colorList.Count;
                for(int a = 0; a < len; a++) {
                    if(colorList[a].Equals(startColor) || colorList[a].Equals(endColor)) {
                        continue;
                    }
                    
                    _colorShiftSequence.Append(HOTween.To(this, time, new TweenParms().Prop("colorState", colorList[a]).Ease(EaseType.Linear)));
                }
                
                _colorShiftSequence.Append(HOTween.To(this, time, new TweenParms().Prop("colorState", endColor).Ease(EaseType.Linear)));

                _colorShiftSequence.Play();
                yield return BattleController.instance.StartCoroutine(_colorShiftSequence.WaitForCompletion());
            }

            while(anim.isPlaying) {
                yield return null;
            }
        }

        StopCurrentSequence();
    }

    protected virtual void FinishDialogueCorrectHit() {
        if(_colorShiftSequence != null) {
            _colorShiftSequence.Complete();
            _colorShiftSequence = null;
        }
        SetColor(_newColor);
    }

    #endregion

    /// <summary>
    /// The minion takes the first position in list order that no minion holds. With every position
    /// taken, it is tracked but gets no position.
    /// </summary>
    public void AddMinion(BattleCharacter minion) {
        minion.Death += HandleMinionDeath;
        _minions.Add(minion);
        int len = minionPositions.Count;
        for(int a = 0; a < len; a++) {
            if(!_occupiedMinionPositions.ContainsKey(minionPositions[a])) {
                _occupiedMinionPositions.Add(minionPositions[a], minion);
                break;
            }
        }
    }

    /// <summary>
    /// Unsubscribes, then frees the one position this minion held. The loop stops at the first
    /// match.
    /// </summary>
    private void HandleMinionDeath(BattleCharacter obj) {
        obj.Death -= HandleMinionDeath;
        _minions.Remove(obj);

        foreach(Transform t in _occupiedMinionPositions.Keys) {
            if(_occupiedMinionPositions[t] == obj) {
                _occupiedMinionPositions.Remove(t);
                break;
            }
        }
    }

    private void RefreshColors() {
        int len = colorSprites.Count;
        for(int a = 0; a < len; a++) {
            colorSprites[a].color = _colorState;
        }
    }

    public Color colorState {
        get {
            return _colorState;
        }
        set {
            // Equal values are ignored, so repeated tween updates with an unchanged colour don't
            // repaint every sprite.
            if(value == _colorState) { return; }

            _colorState = value;
            RefreshColors();
        }
    }

    public int numMinions {
        get { return _minions.Count; }
    }
}
