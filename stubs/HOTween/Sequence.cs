// Stands in for HOTween's Sequence: a paused-until-played timeline of tweens placed at given times.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
	public class Sequence : ABSTweenComponent {
		private readonly List<KeyValuePair<float, ABSTweenComponent>> _items = new List<KeyValuePair<float, ABSTweenComponent>>();
		private float _duration;

		public Sequence() : this(new SequenceParms()) { }
		public Sequence(SequenceParms p) : base(p.settings) {
			paused = true;
			HOTween.Add(this);
		}

		internal override float Duration { get { return _duration; } }

		public float Insert(float time, ABSTweenComponent tween) {
			HOTween.Remove(tween);
			tween.inSequence = true;
			_items.Add(new KeyValuePair<float, ABSTweenComponent>(time, tween));
			_duration = System.Math.Max(_duration, time + tween.FullDuration);
			return _duration;
		}

		public float Append(ABSTweenComponent tween) { return Insert(_duration, tween); }

		internal override void Render(float pos) {
			// items not running at pos are set first, so the running one on a shared property wins
			for (int pass = 0; pass < 2; pass++)
				foreach (KeyValuePair<float, ABSTweenComponent> it in _items) {
					float local = pos - it.Key;
					if (!it.Value.killed && (local >= 0f && local < it.Value.FullDuration) == (pass == 1)) it.Value.Goto(local);
				}
		}

		internal override int KillTarget(object target) {
			int n = 0;
			foreach (KeyValuePair<float, ABSTweenComponent> it in _items) n += it.Value.KillTarget(target);
			return n;
		}

		public override void Kill() {
			base.Kill();
			foreach (KeyValuePair<float, ABSTweenComponent> it in _items) it.Value.Kill();
		}
	}
}
