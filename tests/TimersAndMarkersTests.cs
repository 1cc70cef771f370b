/*
 * Drives simulated engine time with EngineHost.Run and checks object state between steps. A
 * SelfDestruct either destroys its object or deactivates it under a holder once its time passes,
 * and a ProjectileTarget shown again during its hide outro stays active.
 */
using UnityEngine;
using Xunit;

// The src files that need only the engine: self-destruct timers and the projectile target marker.
public class TimersAndMarkersTests : EngineTest {
	[Fact]
	public void SelfDestructRemovesTheObjectAfterItsTime() {
		var sd = Placeholder.Create<SelfDestruct>("Hit FX");
		sd.time = 0.5f;
		EngineHost.Run(0.4f);
		// 0.4 s is short of the 0.5 s timer; after another 0.2 s, 0.6 s in all, the object reads
		// as destroyed.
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
	public void ProjectileTargetShownDuringItsOutroStaysAndOtherwiseReturnsToThePool() {
		var target = Placeholder.Create<ProjectileTarget>("Projectile_Target");
		target.Hide();
		EngineHost.Run(0.5f);
		target.Show();
		EngineHost.Run(1f);
		Assert.True(target.gameObject.activeSelf);
		target.Hide();
		// Hide alone deactivates the target somewhere between 0.9 s and 1.1 s later.
		EngineHost.Run(0.9f);
		Assert.True(target.gameObject.activeSelf);
		EngineHost.Run(0.2f);
		Assert.False(target.gameObject.activeSelf);
	}
}
