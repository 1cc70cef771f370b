using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The After-Effects clip runtime: clips of blank compositions at 30 frames a second, played by a
// controller on the engine stand-in's frame loop (60 frames a second).
public class AETests : EngineTest {
	static AEAnimationControllerTk2dNew Steven() {
		return Steven<AEAnimationControllerTk2dNew>();
	}

	/// <summary>
	/// Generic so a test can use the AEAnimationControllerTk2d base class too. The clips have 4, 6
	/// and 3 frames, so attack runs from frame 0 to 5 and lasts 6 / 30 = 0.2 seconds.
	/// </summary>
	static T Steven<T>() where T : AEAnimationControllerTk2d {
		T c = Placeholder.Create<T>("Steven");
		c.AddClip("idle", 4, true);
		c.AddClip("attack", 6);
		c.AddClip("hurt", 3);
		// One engine frame lets the new controller start; after it the tests find idle current.
		EngineHost.Frame();
		return c;
	}

	static List<int> Frames(AfterEffectAnimation anim) {
		List<int> frames = new List<int>();
		// A test subscribes after Play, so the frame Play starts on is not in the list. That is
		// why attack's list begins at 1.
		anim.OnEnterFrame += frames.Add;
		return frames;
	}

	[Fact]
	public void NamedClipEntersEachFrameThenIdleResumes() {
		AEAnimationControllerTk2dNew c = Steven();
		Assert.Equal("idle", c.currentClip.name);
		c.Play("attack");
		AEAnimationTk2d attack = c.currentAnim;
		List<int> frames = Frames(attack);
		float start = Time.time;
		Assert.True(EngineHost.RunUntil(() => c.currentClip.name == "idle", 1f));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, frames);
		// Six clip frames at 30 a second take 0.2 seconds, which is 12 engine frames at 60 a
		// second; the check is to 3 decimal places.
		Assert.Equal(6f / 30f, Time.time - start, 3);
		Assert.False(attack.isPlaying);
		Assert.Equal(attack.lastFrame, attack.currentFrame);
		// Half a second later the resumed idle clip must still be playing.
		EngineHost.Run(0.5f);
		Assert.True(c.currentAnim.isPlaying);
	}

	[Fact]
	public void QueuedClipFollowsBeforeIdle() {
		AEAnimationControllerTk2d c = Steven<AEAnimationControllerTk2d>();
		c.Play("attack");
		c.AddToQueue("hurt");
		Assert.True(EngineHost.RunUntil(() => c.currentClip.name != "attack", 1f));
		Assert.Equal("hurt", c.currentClip.name);
		Assert.True(EngineHost.RunUntil(() => c.currentClip.name == "idle", 1f));
	}

	[Fact]
	public void BackwardsPlayRunsFromTheEnd() {
		AEAnimationControllerTk2dNew c = Steven();
		AEClipTemplate attack = c.GetClipByName("attack");
		attack.anim.PlayBackwards = true;
		c.Play("attack");
		// Backwards play starts on the last frame, 5 of frames 0 to 5, and then enters 4 down to
		// 0.
		Assert.Equal(5, attack.anim.currentFrame);
		List<int> frames = Frames(attack.anim);
		Assert.True(EngineHost.RunUntil(() => !attack.anim.isPlaying, 1f));
		Assert.Equal(new[] { 4, 3, 2, 1, 0 }, frames);
		Assert.Equal("idle", c.currentClip.name);
	}

	[Fact]
	public void WithoutReturnToDefaultTheClipHoldsItsLastFrame() {
		AEAnimationControllerTk2dNew c = Steven();
		c.returnToDefault = false;
		// Starting at frame 3 leaves 0.1 seconds of clip, so half a second is well past its end.
		// Without returnToDefault the clip stays on frame 5.
		c.PlayFromFrame("attack", 3);
		EngineHost.Run(0.5f);
		Assert.Equal("attack", c.currentClip.name);
		Assert.Equal(5, c.currentAnim.currentFrame);
	}

	[Fact]
	public void UninterruptibleClipIgnoresPlayUntilItEnds() {
		AEAnimationControllerTk2dNew c = Steven();
		// The false third argument is what keeps the hurt request that follows from replacing
		// attack; once idle has resumed, Play works again.
		c.Play("attack", true, false);
		c.Play("hurt");
		Assert.Equal("attack", c.currentClip.name);
		Assert.True(EngineHost.RunUntil(() => c.currentClip.name == "idle", 1f));
		c.Play("hurt");
		Assert.Equal("hurt", c.currentClip.name);
	}

	[Fact]
	public void StoppedClipFreezesWithoutReturningToIdle() {
		AEAnimationControllerTk2dNew c = Steven();
		c.Play("attack");
		// 0.05 seconds is 3 engine frames, about 1.5 clip frames, so the frozen frame is an early
		// one.
		EngineHost.Run(0.05f);
		int frame = c.currentAnim.currentFrame;
		c.Stop();
		EngineHost.Run(0.5f);
		Assert.Equal("attack", c.currentClip.name);
		Assert.Equal(frame, c.currentAnim.currentFrame);
	}

	[Fact]
	public void UnscaledClipRunsWhileGameTimeIsStopped() {
		AEAnimationControllerTk2dNew c = Steven();
		c.useUnscaledTime = true;
		// With timeScale at 0, only the unscaled clip advances. Once useUnscaledTime is off,
		// attack stays on frame 0 for the whole half second.
		Time.timeScale = 0f;
		c.Play("attack");
		Assert.True(EngineHost.RunUntil(() => c.currentClip.name == "idle", 1f));
		c.useUnscaledTime = false;
		c.Play("attack");
		EngineHost.Run(0.5f);
		Assert.Equal(0, c.currentAnim.currentFrame);
	}

	// A clip's layers built from its composition: the hand, attached to the arm, is flattened under
	// the clip's holder with the others, and each layer's depth follows the layers' order.
	[Fact]
	public void AttachedLayerTakesTheDepthOfItsPlaceInTheLayers() {
		AEAnimationTk2dNew clip = Placeholder.Create<AEAnimationTk2dNew>("Clip");
		AfterEffectAnimation.AnimationData data = new AfterEffectAnimation.AnimationData();
		data.composition.totalFrames = 1;
		data.composition.frameDuration = 1f / 30f;
		string[] names = { "arm", "hand", "body" };
		for (int i = 0; i < names.Length; i++) {
			// Parent 1 is the index of arm, so hand hangs from arm while arm and body have no
			// parent.
			AELayerTemplate layer = new AELayerTemplate { index = i + 1, parent = names[i] == "hand" ? 1 : 0, name = names[i], type = AELayerType.FOOTAGE };
			layer.frames.Add(new AEFrameTemplate());
			data.composition.layers.Add(layer);
		}
		BattleScene.Set(clip, "_animationData", data);
		typeof(AEAnimationTk2dNew).GetMethod("InitSprites", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(clip, null);
		Assert.All(clip.sprites, s => Assert.Same(clip.spritesHolder.transform, s.transform.parent));
		// The depths 1, 2 and 3 follow the list order arm, hand, body, even though hand's parent
		// is arm.
		Assert.Equal(new[] { 1f, 2f, 3f }, clip.sprites.ConvertAll(s => s.transform.localPosition.z));
	}
}
