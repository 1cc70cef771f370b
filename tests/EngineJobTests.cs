using UnityEngine;
using Xunit;

// Jobs of the src files that need only the engine: self-destruct timers, re-parenting on wake,
// the projectile target marker, the level catalogue and the settings singleton.
public class EngineJobTests : EngineTest {
	[Fact]
	public void SelfDestructRemovesTheObjectAfterItsTime() {
		var sd = Placeholder.Create<SelfDestruct>("Hit FX");
		sd.time = 0.5f;
		EngineHost.Run(0.4f);
		Assert.True(sd.gameObject);
		EngineHost.Run(0.2f);
		Assert.False(sd.gameObject);
	}

	[Fact]
	public void SelfDestructDisableModeParksTheObjectUnderItsHolder() {
		var holder = new GameObject("Holder").transform;
		var sd = Placeholder.Create<SelfDestruct>("Message");
		sd.destructType = SelfDestructType.Disable;
		sd.parentHolder = holder;
		sd.time = 0.1f;
		EngineHost.Run(0.2f);
		Assert.False(sd.gameObject.activeSelf);
		Assert.Same(holder, sd.transform.parent);
	}

	[Fact]
	public void ChildOnAwakeMovesUnderItsNewParentAndRemovesItself() {
		var room = new GameObject("Room").transform;
		var go = new GameObject("Bush");
		go.SetActive(false);
		var c = go.AddComponent<ChildOnAwake>();
		c.newParent = room;
		c.isActive = false;
		go.SetActive(true);
		EngineHost.Frame();
		Assert.Same(room, go.transform.parent);
		Assert.False(go.activeSelf);
		Assert.Null(go.GetComponent<ChildOnAwake>());
	}

	[Fact]
	public void ProjectileTargetHidesThenReturnsToThePool() {
		var target = Placeholder.Create<ProjectileTarget>("Projectile_Target");
		target.Hide();
		EngineHost.Run(0.9f);
		Assert.True(target.gameObject.activeSelf);
		EngineHost.Run(0.2f);
		Assert.False(target.gameObject.activeSelf);
	}

	[Fact]
	public void ProjectileTargetShownDuringItsOutroStays() {
		var target = Placeholder.Create<ProjectileTarget>("Projectile_Target");
		target.Hide();
		EngineHost.Run(0.5f);
		target.Show();
		EngineHost.Run(1f);
		Assert.True(target.gameObject.activeSelf);
		target.Hide();
		EngineHost.Run(1.1f);
		Assert.False(target.gameObject.activeSelf);
	}

	[Fact]
	public void LevelDatabaseFindsLevelsByScenePathAndKeepsItsListsAligned() {
		var db = ScriptableObject.CreateInstance<LevelDatabase>();
		Assert.Same(db, LevelDatabase.instance);
		var a = ScriptableObject.CreateInstance<Level>();
		var b = ScriptableObject.CreateInstance<Level>();
		a.scenePath = "Levels/A"; b.scenePath = "Levels/B";
		db.AddLevel(a); db.AddLevel(b); db.AddLevel(a);
		Assert.Equal(2, db.levels.Count);
		db.RemoveLevel("Levels/A");
		Assert.Same(b, db.GetLevel("Levels/B"));
		Assert.Null(db.GetLevel("Levels/A"));
		Assert.Equal(new[] { "Levels/B" }, db.scenePaths);
	}

	[Fact]
	public void TheFirstGameSettingsEnabledIsTheSharedOne() {
		var first = ScriptableObject.CreateInstance<GameSettings>();
		ScriptableObject.CreateInstance<GameSettings>();
		Assert.Same(first, GameSettings.instance);
	}
}
