/*
 * Rebuilds this animation's sprites from the composition's layers, then bakes every layer's
 * per-frame pose into one flat hierarchy. Existing children are destroyed, and one sprite per
 * footage or composition layer is created under a new holder. A second pass links children to
 * parents. Each frame is then played to record positions relative to the holder. The recorded
 * frames replace each layer's own, and the parent links are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class AEAnimationTk2dNew : AEAnimationTk2d
{
  public AEAnimationTk2dNew ()
  {
  }

  protected override void InitSprites ()
  {
    // The size is scaled by pixelsPerMeter times spriteScale as an int, e.g. 100 and 2 divide both
    // width and height by 200.
    _animationData.composition.width /= (pixelsPerMeter * (int)spriteScale);
    _animationData.composition.height /= (pixelsPerMeter * (int)spriteScale);
    sprites.Clear ();
    spriteLayers.Clear ();
    // Children are copied to a list first, because destroying them while enumerating the transform
    // would change that enumeration.
    List<Transform> deleteChildren = new List<Transform> ();
    foreach (Transform t in transform) {
      deleteChildren.Add (t);
    }
    foreach (Transform deleteChild in deleteChildren) {
      DestroyImmediate (deleteChild.gameObject);
    }
    _spritesHolder = new GameObject ("SpritesHolder");
    _spritesHolder.transform.parent = transform;
    _spritesHolder.transform.localScale = Vector3.one;
    _spritesHolder.transform.localPosition = Vector3.zero;
    _spritesHolder.transform.localRotation = Quaternion.identity;
    _spritesHolder.layer = gameObject.layer;
    foreach (AELayerTemplate lt in _animationData.composition.layers) {
      AESprite sprite = null;
      switch (lt.type) {
      case AELayerType.FOOTAGE:
        sprite = CreateFootage ();
        break;
      case AELayerType.COMPOSITION:
        sprite = CreateComposition ();
        break;
      default:
        Debug.LogError ("Unsupported layer type: " + lt.type.ToString ());
        // Skipping here keeps sprites and spriteLayers index-aligned, since neither gets an entry
        // for an unsupported layer.
        continue;
      }
      sprite.gameObject.layer = gameObject.layer;
      sprite.plane.gameObject.layer = gameObject.layer;
      sprite.childAnchor.layer = gameObject.layer;
      sprites.Add (sprite);
      spriteLayers.Add (lt);
      sprite.transform.parent = spritesHolder.transform;
      // Child layers only get their id now: init waits for the second pass, when every sprite
      // exists and GetSpriteByLayerId can find the parent.
      if (lt.parent != 0) {
        sprite.layerId = lt.index;
      } else  {
        sprite.init (lt, this);
      }
    }
    foreach (AELayerTemplate lt in _animationData.composition.layers) {
      if (lt.parent != 0) {
        AESprite parentSprite = GetSpriteByLayerId (lt.parent);
        AESprite childSprite = GetSpriteByLayerId (lt.index);
        if (childSprite == null) continue;
        // If the parent is not found, the child is still initialised and stays under the holder.
        if (parentSprite != null) parentSprite.AddChild (childSprite);
        childSprite.init (lt, this);
      }
    }
    foreach (Transform child in spritesHolder.transform) {
      ApplyScaleToChildren (child.GetComponent<AESprite> ());
    }
    DestroyImmediate (zIndexHolder);
    Dictionary<AESprite, List<AEFrameTemplate>> compressedFrames = new Dictionary<AESprite, List<AEFrameTemplate>> ();
    foreach (AESprite sp in sprites) {
      Transform oldSpriteParent = sp.transform.parent;
      compressedFrames.Add (sp, new List<AEFrameTemplate> ());
      AEFrameTemplate frame;
      AEFrameTemplate prevFrame = null;
      int frameCount = sp.layer.frames.Count;
      // GoToAndStop poses the whole tree, then the sprite is briefly moved under the holder so
      // localPosition and rotation are holder-relative. It is restored afterwards so later frames
      // pose correctly.
      for (int i = 0; i < frameCount; i++) {
        AEFrameTemplate data = sp.layer.GetFrame (i);
        GoToAndStop (i);
        sp.transform.parent = spritesHolder.transform;
        frame = new AEFrameTemplate ();
        frame.positionUnity = sp.transform.localPosition;
        frame.rotation = -sp.transform.localRotation.eulerAngles.z;
        frame.opacity = data.opacity;
        frame.pivot = data.pivot;
        frame.scale = data.scale;
        frame.visible = data.visible;
        // Each frame is compared with the one before it, which is null for the first frame.
        frame.CompareToFrame (prevFrame);
        prevFrame = frame;
        compressedFrames [sp].Add (frame);
        sp.transform.parent = oldSpriteParent;
      }
    }
    foreach (AESprite sp in sprites) {
      if (sp.transform.parent != spritesHolder.transform) {
        sp.transform.parent = spritesHolder.transform;
      }
      // The baked holder-space frames replace the layer's own before compression.
      sp.layer.SetFrames (compressedFrames [sp]);
      sp.layer.CompressFrames ();
    }
    // Flattened, each layer takes its depth again, now under the holder.
    RefreshZIndices ();
    // With the hierarchy flattened, anchors are removed and scales reset, since the baked frames
    // already carry scale.
    foreach (AESprite sp in sprites) {
      DestroyImmediate (sp.childAnchor);
      sp.transform.localScale = Vector3.one;
    }
    currentFrame = 0;
    OnEditorFrameChange ();
  }

  protected override AEFootage CreateFootage ()
  {
    return AEResourceManagerTk2d.CreateFootageNew ();
  }
}
