// Stands in for HOTween's ABSTweenComponent (Holoville.HOTween.Core): the timeline (delay, loops, Yoyo, completion) shared by Tweener and Sequence.
using System;
using System.Collections;

namespace Holoville.HOTween.Core {
	public abstract class ABSTweenComponent {
		internal readonly TweenSettings settings;
		internal float time;
		internal bool killed, complete, paused, inSequence;

		internal ABSTweenComponent(TweenSettings s) { settings = s.Clone(); }

		internal abstract float Duration { get; }
		internal virtual bool Started { get { return true; } }
		internal abstract void Render(float pos);
		internal virtual int KillTarget(object target) { return 0; }

		internal float FullDuration { get { return settings.delay + (settings.loops < 0 ? float.PositiveInfinity : Duration * settings.loops); } }

		public float duration { get { return Duration; } }
		public float elapsed { get { return Math.Min(Math.Max(0f, time - settings.delay), FullDuration - settings.delay); } }
		public float position { get; private set; }
		public bool isComplete { get { return complete; } }
		public bool isPaused { get { return paused; } }

		/// <summary>
		/// Unlike HOTween's own tweens, this stub has no public GoTo, Rewind or PlayBackwards, so a
		/// tween can only be played, paused, restarted, completed or killed.
		/// </summary>
		public void Play() { paused = false; }
		public void Pause() { paused = true; }
		public void Restart() { paused = false; complete = false; Goto(0f); }
		// An endless tween has no end to go to.
		public void Complete() {
			if (!killed && !complete && settings.loops >= 0) Goto(FullDuration);
		}
		public virtual void Kill() { killed = true; HOTween.Remove(this); }

		public IEnumerator WaitForCompletion() {
			while (!complete && !killed) yield return null;
		}

		internal void Advance(float dt) { if (!paused) Goto(time + dt); }

		internal void Goto(float t) {
			time = t;
			float d = Duration, run = t - settings.delay;
			if (run < 0f) {
				if (!Started) return;
				run = 0f;
			}
			bool end = settings.loops >= 0 && run >= d * settings.loops;
			int loop = 0;
			float pos = 0f;
			if (end) { loop = settings.loops - 1; pos = d; }
			else if (d > 0f) { loop = (int)(run / d); pos = run - loop * d; }
			position = pos;
			Render(settings.loopType == LoopType.Yoyo && loop % 2 == 1 ? d - pos : pos);
			if (killed) return;
			if (!end) { complete = false; return; }
			if (complete) return;
			complete = true;
			if (!inSequence) HOTween.Remove(this);
			if (settings.onComplete != null) settings.onComplete();
			if (settings.onCompleteP != null) settings.onCompleteP(new TweenEvent(settings.parms));
		}
	}
}
