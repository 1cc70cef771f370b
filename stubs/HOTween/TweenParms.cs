// Stands in for HOTween's parameter classes (TweenParms, SequenceParms), its enums and TweenEvent.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween {
	/// <summary>
	/// Only some of HOTween's ease types are here, while HOTween also has others such as
	/// EaseInOutQuad and the elastic and bounce eases.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInCubic, EaseOutCubic, EaseInCirc, EaseInBack, EaseOutBack }
	/// <summary>
	/// HOTween also has an Incremental loop type, which this stub lacks.
	/// </summary>
	public enum LoopType { Restart, Yoyo }
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public class TweenEvent {
		internal TweenEvent(object[] parms) { this.parms = parms; }
		public object[] parms { get; private set; }
	}

	internal class TweenSettings {
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public EaseType ease = EaseType.EaseOutQuad;
		public float delay;
		public bool speedBased;
		public UpdateType updateType = UpdateType.Update;
		public Action onComplete;
		public Action<TweenEvent> onCompleteP;
		public object[] parms;
		public void Loops(int count, LoopType type) { loops = count == 0 ? 1 : count; loopType = type; }
		public TweenSettings Clone() { return (TweenSettings)MemberwiseClone(); }
	}

	public class TweenParms {
		internal readonly TweenSettings settings = new TweenSettings();
		internal readonly List<TweenProp> props = new List<TweenProp>();
		public TweenParms Prop(string name, object value) { return Prop(name, value, false); }
		public TweenParms Prop(string name, object value, bool isRelative) { props.Add(new TweenProp(name, value, isRelative)); return this; }
		public TweenParms Ease(EaseType ease) { settings.ease = ease; return this; }
		public TweenParms Loops(int count, LoopType type) { settings.Loops(count, type); return this; }
		public TweenParms Delay(float delay) { settings.delay = delay; return this; }
		public TweenParms SpeedBased() { settings.speedBased = true; return this; }
		public TweenParms UpdateType(UpdateType type) { settings.updateType = type; return this; }
		public TweenParms OnComplete(Action callback) { settings.onComplete = callback; return this; }
		public TweenParms OnComplete(Action<TweenEvent> callback, params object[] parms) { settings.onCompleteP = callback; settings.parms = parms; return this; }
	}

	public class SequenceParms {
		internal readonly TweenSettings settings = new TweenSettings();
		public SequenceParms Loops(int count, LoopType type) { settings.Loops(count, type); return this; }
		public SequenceParms OnComplete(Action callback) { settings.onComplete = callback; return this; }
		public SequenceParms OnComplete(Action<TweenEvent> callback, params object[] parms) { settings.onCompleteP = callback; settings.parms = parms; return this; }
	}
}
