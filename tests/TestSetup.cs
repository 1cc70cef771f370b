using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world (its objects, time, input and PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh engine world with its own data folder for each test.
public abstract class EngineTest : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected EngineTest() { EngineHost.Reset(dataPath); }
	public virtual void Dispose() { if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true); }
}
