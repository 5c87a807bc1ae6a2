// Stand-in for UnityEngine's assets and media components (engine not available here): no renderer or sound, actions recorded.
using UnityHost;

namespace UnityEngine {
	public class Sprite : Object {
		public Sprite() { }
		public Sprite(string name) { this.name = name; }
	}

	public class AudioClip : Object {
		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		/// <summary>
		/// Play and PlayOneShot only record a line naming the clip, and Stop does nothing, while
		/// Unity's AudioSource outputs sound and halts it.
		/// </summary>
		public void Play() => Engine.Record($"sound {clip?.name} ({name})");
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Engine.Record($"sound {clip?.name} ({name})");
		public void Stop() { }
	}

	public class Animator : Behaviour {
		public void SetTrigger(string name) => Engine.Record($"trigger {name} ({this.name})");
		public void ResetTrigger(string name) { }
	}

	public class Renderer : Component { public bool enabled { get; set; } = true; }
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = new Vector2(1, 1);
		internal Rect WorldRect() {
			var p = transform.position; var s = transform.lossyScale;
			float w = size.x * System.Math.Abs(s.x), h = size.y * System.Math.Abs(s.y);
			return new Rect(p.x - w / 2, p.y - h / 2, w, h);
		}
	}
}
