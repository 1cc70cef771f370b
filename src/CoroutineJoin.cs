using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs several coroutines side by side and waits until all of them have finished.
/// </summary>
public class CoroutineJoin {
	private List<IEnumerator> _pending = new List<IEnumerator>();
	private int _running;

	/// <summary>
	/// Queues the routine for Start, or starts it at once on owner.
	/// </summary>
	public void Add(IEnumerator routine, bool startNow = false, MonoBehaviour owner = null) {
		if(startNow) {
			Run(routine, owner);
		} else {
			_pending.Add(routine);
		}
	}

	/// <summary>
	/// Starts the queued routines on owner and waits for every routine started so far.
	/// </summary>
	public IEnumerator Start(MonoBehaviour owner) {
		for(int i = 0; i < _pending.Count; i++) {
			Run(_pending[i], owner);
		}
		_pending.Clear();
		return Wait();
	}

	public IEnumerator Wait() {
		while(_running > 0) {
			yield return null;
		}
	}

	private void Run(IEnumerator routine, MonoBehaviour owner) {
		_running++;
		owner.StartCoroutine(Track(routine));
	}

	private IEnumerator Track(IEnumerator routine) {
		yield return routine;
		_running--;
	}
}
