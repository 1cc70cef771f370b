using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world (its objects, time, input and PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh engine world with its own data folder for each test.
public abstract class EngineTest : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	readonly Dictionary<string, string> _resources = new Dictionary<string, string>();
	protected EngineTest() { EngineHost.Reset(dataPath); }
	public virtual void Dispose() {
		// The program quits (writing PlayerPrefs) while its data folder is still there.
		EngineHost.Quit();
		foreach (var resource in _resources) {
			if (resource.Value == null) File.Delete(resource.Key); else File.WriteAllText(resource.Key, resource.Value);
		}
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	// A file under the program's Resources folder for the length of the test (a shipped one comes back after).
	protected void Resource(string path, string content) {
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (!_resources.ContainsKey(file)) _resources[file] = File.Exists(file) ? File.ReadAllText(file) : null;
		File.WriteAllText(file, content);
	}

	// Runs a coroutine of the game and tells when it has ended.
	protected static IEnumerator Then(IEnumerator routine, Action done) {
		yield return routine;
		done();
	}
}
