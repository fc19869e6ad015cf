// Stand-in for spine-unity: SkeletonRenderer (Spine.Unity), and SkeletonAnimation, SkeletonDataAsset
// and SkeletonExtensions in the global namespace, where the game's files find them. A data asset
// holds one blank SkeletonData that all its skeletons share; SkeletonAnimation moves its
// AnimationState on in Update by Time.deltaTime and timeScale.
using System;
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : UnityEngine.Object
{
	static readonly Dictionary<string, SkeletonDataAsset> named = new Dictionary<string, SkeletonDataAsset>();
	SkeletonData data;
	/// <summary>The one asset of that name (as the project's asset files would be).</summary>
	public static SkeletonDataAsset Named(string name)
	{
		if (!named.TryGetValue(name, out var asset)) named[name] = asset = new SkeletonDataAsset { name = name };
		return asset;
	}
	public SkeletonData GetSkeletonData(bool quiet) { return data ?? (data = new SkeletonData(name)); }
}

public static class SkeletonExtensions
{
	public static void SetColor(this Slot slot, Color32 color32) { Color color = color32; slot.R = color.r; slot.G = color.g; slot.B = color.b; slot.A = color.a; }
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		[NonSerialized] public Skeleton skeleton;
		[NonSerialized] public bool valid;

		public virtual void Awake() { Initialize(false); }
		public virtual void Reset() { Initialize(true); }

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			// With no data asset, the spine-unity renderer stays invalid and returns; this stub
			// makes a blank asset under a derived name and carries on.
			if (skeletonDataAsset == null) skeletonDataAsset = SkeletonDataAsset.Named(name + " (blank)");
			var data = skeletonDataAsset.GetSkeletonData(false);
			bool flip = skeleton != null && skeleton.flipX;
			skeleton = new Skeleton(data) { flipX = flip };
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
			skeleton.SetToSetupPose();
			valid = true;
		}

		/// <summary>
		/// This is empty here, so no mesh is made in this stub; the spine-unity renderer builds and
		/// updates the skeleton's mesh in LateUpdate.
		/// </summary>
		public virtual void LateUpdate() { }
	}

	public class SkeletonUtility : MonoBehaviour { }
	public class SkeletonUtilityBone : MonoBehaviour { public string boneName; }
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	[NonSerialized] public Spine.AnimationState state;
	public string _animationName;
	public bool loop;
	public float timeScale = 1f;

	public string AnimationName
	{
		get
		{
			if (!valid) return _animationName;
			TrackEntry entry = state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set
		{
			if (_animationName == value) return;
			_animationName = value;
			if (!valid) return;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	public override void Initialize(bool overwrite)
	{
		if (valid && !overwrite) return;
		base.Initialize(overwrite);
		state = new Spine.AnimationState(new AnimationStateData(skeleton.Data));
		if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
	}

	public virtual void Update() { Update(Time.deltaTime); }
	public virtual void Update(float deltaTime)
	{
		if (!valid) return;
		deltaTime *= timeScale;
		skeleton.Update(deltaTime);
		state.Update(deltaTime);
		state.Apply(skeleton);
	}
}
