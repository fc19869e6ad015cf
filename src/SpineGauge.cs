/*
 * Drives a Spine skeleton as a gauge by posing it at a point in one named animation. Every frame,
 * including in edit mode, the animation is posed at time fill and the skeleton's world transforms
 * are then recomputed.
 */
using Spine;
using System;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using AnimationStateData = Spine.AnimationStateData;
using Skeleton = Spine.Skeleton;
using SkeletonUtilityBone = Spine.Unity.SkeletonUtilityBone;
using SkeletonRenderer = Spine.Unity.SkeletonRenderer;
using SkeletonUtility = Spine.Unity.SkeletonUtility;

[ExecuteInEditMode]
[RequireComponent(typeof(SkeletonRenderer))]
public class SpineGauge : MonoBehaviour
{
		[Range(0,10)]
		public float fill;
		public string fillAnimationName;
		private Spine.Animation fillAnimation;

		private SkeletonRenderer skeletonRenderer;

		// Use this for initialization
		void Start ()
		{
				skeletonRenderer = GetComponent<SkeletonRenderer>();
		}
	
		// Update is called once per frame
		void Update ()
		{
				Skeleton skeleton = skeletonRenderer.skeleton;
				if(skeleton == null) return;
				// The animation is looked up once and cached, so renaming fillAnimationName after
				// a successful lookup has no effect.
				if (fillAnimation == null) {
						fillAnimation = skeleton.Data.FindAnimation(fillAnimationName);
						if(fillAnimation == null) return;
				}
				// fill is passed as the animation time, so fill 5 shows the pose at five seconds;
				// loop is off and no events are collected.
				fillAnimation.Apply(skeleton, 3.8f, fill, false, null);
				skeleton.Update(Time.deltaTime);
				skeleton.UpdateWorldTransform();
		}
}
