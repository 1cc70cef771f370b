/*
 * Each sprite made here is a new object named after its class, with plane and childAnchor child
 * objects; the caller then parents it and calls init.
 */
using UnityEngine;

// Builds the layer sprites of the 2D Toolkit clips.
public static class AEResourceManagerTk2d {
	public static AEFootage CreateFootage() {
		return CreateFootage<AEFootageTk2d>();
	}

	public static AEFootage CreateFootageNew() {
		return CreateFootage<AEFootageTk2dNew>();
	}

	public static AEComposition CreateComposition() {
		return Create<AECompositionTk2d>();
	}

	/// <summary>
	/// Footage sprites also get a tk2dSprite on the plane, where AEFootageTk2d.sprite finds it.
	/// </summary>
	private static T CreateFootage<T>() where T : AEFootageTk2d {
		T footage = Create<T>();
		footage.plane.gameObject.AddComponent<tk2dSprite>();
		return footage;
	}

	private static T Create<T>() where T : AESprite {
		GameObject go = new GameObject(typeof(T).Name);
		T sprite = go.AddComponent<T>();
		// GoToFrame moves and scales plane, and AddChild parents under childAnchor, so both must
		// exist before init.
		sprite.plane = new GameObject("plane").transform;
		sprite.plane.parent = go.transform;
		sprite.childAnchor = new GameObject("childAnchor");
		sprite.childAnchor.transform.parent = go.transform;
		return sprite;
	}
}
