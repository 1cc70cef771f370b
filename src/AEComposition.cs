using System.Collections.Generic;

// A layer that is itself a composition: it builds the sprites of its nested layers under its child
// anchor and moves them with its own frames.
public abstract class AEComposition : AESprite {
	private List<AESprite> _layers = new List<AESprite>();

	protected abstract AEFootage CreateFootage();
	protected abstract AEComposition CreateComposition();

	public override void init(AELayerTemplate layer, AfterEffectAnimation anim) {
		base.init(layer, anim);
		if (layer.composition == null) return;
		foreach (AELayerTemplate l in layer.composition.layers) {
			AESprite s = l.type == AELayerType.COMPOSITION ? (AESprite)CreateComposition() : CreateFootage();
			AddChild(s);
			s.init(l, anim);
			_layers.Add(s);
		}
	}

	public override void GoToFrame(int frame, bool force) {
		base.GoToFrame(frame, force);
		for (int i = 0; i < _layers.Count; i++) {
			_layers[i].GoToFrame(frame, force);
		}
	}
}
