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
	readonly List<string> _resources = new List<string>();
	protected EngineTest() { EngineHost.Reset(dataPath); }
	public virtual void Dispose() {
		// The program quits (writing PlayerPrefs) while its data folder is still there.
		EngineHost.Quit();
		_resources.ForEach(File.Delete);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	// A file under the program's Resources folder for the length of the test.
	protected void Resource(string path, string content) {
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, content);
		_resources.Add(file);
	}

	// Runs a coroutine of the game and tells when it has ended.
	protected static IEnumerator Then(IEnumerator routine, Action done) {
		yield return routine;
		done();
	}
}
