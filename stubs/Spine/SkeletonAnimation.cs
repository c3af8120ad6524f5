// Stand-in for the Spine runtime: its engine components SkeletonAnimation and SkeletonUtilityBone. The host sets
// skeletonData; with none the skeleton is blank (no skins, no animations).
using System;
using UnityEngine;
using Spine;

public class SkeletonAnimation : MonoBehaviour {
	/// <summary>The skins and animations of this skeleton, given by the host.</summary>
	public SkeletonData skeletonData;
	[NonSerialized] public Skeleton skeleton;
	[NonSerialized] public Spine.AnimationState state;
	public bool loop;
	public float timeScale = 1;

	void Awake() {
		skeleton = new Skeleton(skeletonData ?? new SkeletonData());
		state = new Spine.AnimationState();
	}

	/// <summary>The animation on track 0; setting it plays that animation there unless it plays already (an unknown name throws).</summary>
	public string AnimationName {
		get { TrackEntry entry = state.GetCurrent(0); return entry == null ? null : entry.Animation.Name; }
		set {
			if (value == AnimationName) return;
			Spine.Animation animation = skeleton.Data.FindAnimation(value);
			if (animation == null) throw new ArgumentException("Animation not found: " + value);
			state.SetAnimation(0, animation, loop);
		}
	}
}

public class SkeletonUtilityBone : MonoBehaviour {
	public string boneName;
}
