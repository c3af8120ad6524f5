// Stand-in for the Spine runtime: the skeleton model (namespace Spine). Which skins and animations a skeleton has is
// data its host gives in a SkeletonData; bones, slots and drawing are not modelled.
using System;
using System.Collections.Generic;

namespace Spine {
	/// <summary>An engine asset here (the imported art), so copies of an object share it.</summary>
	public class SkeletonData : UnityEngine.Object {
		public readonly List<Skin> Skins = new List<Skin>();
		public readonly List<Animation> Animations = new List<Animation>();

		public SkeletonData() { }
		public SkeletonData(string[] skinNames, string[] animationNames) {
			foreach (string name in skinNames) Skins.Add(new Skin(name));
			foreach (string name in animationNames) Animations.Add(new Animation(name));
		}

		/// <summary>Null when the skeleton has no skin of that name.</summary>
		public Skin FindSkin(string skinName) { return Skins.Find(s => s.Name == skinName); }
		/// <summary>Null when the skeleton has no animation of that name.</summary>
		public Animation FindAnimation(string animationName) { return Animations.Find(a => a.Name == animationName); }
	}

	public class Skin {
		public string Name { get; private set; }
		public Skin(string name) { Name = name; }
	}

	public class Animation {
		public string Name { get; private set; }
		public Animation(string name) { Name = name; }
	}

	public class Skeleton {
		public SkeletonData data;
		public SkeletonData Data { get { return data; } }
		/// <summary>Null is the default skin.</summary>
		public Skin skin;
		public float R = 1, G = 1, B = 1, A = 1;

		public Skeleton(SkeletonData data) { this.data = data; }
		/// <summary>Would show the attachments of the current skin; slots are not modelled.</summary>
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
	}

	/// <summary>Which animation each track plays.</summary>
	public class AnimationState {
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) {
			if (animation == null) throw new ArgumentNullException("animation");
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
		}
		/// <summary>Null when the track plays nothing.</summary>
		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }
	}
}
