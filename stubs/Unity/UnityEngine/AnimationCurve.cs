// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine not available here): linear between keys.
using System;

namespace UnityEngine {
	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		/// <summary>
		/// Here the field is the curve's own array, so changing keys[i] changes later Evaluate
		/// results; in Unity the keys getter returns a copy, and edits only take effect when the
		/// array is assigned back.
		/// </summary>
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time)); }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
		public float Evaluate(float t) {
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time) {
					var p = keys[i - 1]; var q = keys[i];
					return q.time == p.time ? q.value : p.value + (q.value - p.value) * (t - p.time) / (q.time - p.time);
				}
			return keys[keys.Length - 1].value;
		}
	}
}
