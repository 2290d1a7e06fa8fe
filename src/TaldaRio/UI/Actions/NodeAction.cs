using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A change of a node's transform over time (Node.RunAction), eased by its Interpolator.
	/// </summary>
	public abstract class NodeAction
	{
		public Interpolator Interpolator { get; set; }

		private readonly float duration;

		private System.Action<NodeAction> onFinish;

		protected NodeAction(float duration)
		{
			this.duration = duration;
		}

		public NodeAction SetInterpolator(Interpolator interpolator)
		{
			Interpolator = interpolator;
			return this;
		}

		// Called once the action has run to its end
		public NodeAction OnFinish(System.Action<NodeAction> action)
		{
			onFinish += action;
			return this;
		}

		protected virtual void Begin(Transform target)
		{
		}

		// t goes from 0 to 1, eased
		protected virtual void Step(Transform target, float t)
		{
		}

		internal virtual IEnumerator Run(Transform target)
		{
			Begin(target);
			for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
			{
				float t = elapsed / duration;
				Step(target, Interpolator == null ? t : Interpolator.Apply(t));
				yield return null;
			}
			Step(target, 1f);
		}

		// Runs the action, then its OnFinish
		internal IEnumerator Play(Transform target)
		{
			IEnumerator run = Run(target);
			while (run.MoveNext())
			{
				yield return run.Current;
			}
			if (onFinish != null)
			{
				onFinish(this);
			}
		}
	}

	public class NodeActionDelay : NodeAction
	{
		public NodeActionDelay(float duration) : base(duration)
		{
		}
	}

	public class NodeActionScaleTo : NodeAction
	{
		private readonly float x, y;

		private readonly float? z;

		private readonly bool relative;

		private Vector3 from, to;

		public NodeActionScaleTo(float duration, float scale) : this(duration, scale, false)
		{
		}

		// relative: the scale multiplies the node's scale at the start
		public NodeActionScaleTo(float duration, float scale, bool relative) : base(duration)
		{
			x = y = scale;
			z = scale;
			this.relative = relative;
		}

		// x and y only (z as it is)
		public NodeActionScaleTo(float duration, float x, float y, bool relative = false) : base(duration)
		{
			this.x = x;
			this.y = y;
			this.relative = relative;
		}

		protected override void Begin(Transform target)
		{
			from = target.localScale;
			Vector3 scale = new Vector3(x, y, z ?? (relative ? 1f : from.z));
			to = relative ? Vector3.Scale(from, scale) : scale;
		}

		protected override void Step(Transform target, float t)
		{
			target.localScale = from + (to - from) * t;
		}
	}

	public class NodeActionMoveTo : NodeAction
	{
		private readonly Vector3 position;

		private readonly bool world;

		private Vector3 from;

		// position: the node's local position at the end
		public NodeActionMoveTo(float duration, Vector3 position) : this(duration, position, false)
		{
		}

		// world: the position is a world position
		public NodeActionMoveTo(float duration, Vector3 position, bool world, Interpolator interpolator = null) : base(duration)
		{
			this.position = position;
			this.world = world;
			Interpolator = interpolator;
		}

		protected override void Begin(Transform target)
		{
			from = world ? target.position : target.localPosition;
		}

		protected override void Step(Transform target, float t)
		{
			if (world)
			{
				target.position = from + (position - from) * t;
			}
			else
			{
				target.localPosition = from + (position - from) * t;
			}
		}
	}

	public class NodeActionSequence : NodeAction
	{
		private readonly NodeAction[] actions;

		public NodeActionSequence(params NodeAction[] actions) : base(0f)
		{
			this.actions = actions;
		}

		internal override IEnumerator Run(Transform target)
		{
			foreach (NodeAction action in actions)
			{
				IEnumerator run = action.Play(target);
				while (run.MoveNext())
				{
					yield return run.Current;
				}
			}
		}
	}

	// Runs the actions together; it ends with the last of them
	public class NodeActionParallel : NodeAction
	{
		private readonly NodeAction[] actions;

		public NodeActionParallel(params NodeAction[] actions) : base(0f)
		{
			this.actions = actions;
		}

		internal override IEnumerator Run(Transform target)
		{
			List<IEnumerator> running = new List<IEnumerator>();
			foreach (NodeAction action in actions)
			{
				running.Add(action.Play(target));
			}
			while (running.Count > 0)
			{
				running.RemoveAll(run => !run.MoveNext());
				if (running.Count > 0)
				{
					yield return null;
				}
			}
		}
	}

	// Calls the action once
	public class NodeActionInvoke : NodeAction
	{
		private readonly System.Action action;

		public NodeActionInvoke(System.Action action) : base(0f)
		{
			this.action = action;
		}

		protected override void Begin(Transform target)
		{
			action();
		}
	}

	// Fades the sprites and texts of the node and its children in, from transparent to opaque
	public class NodeActionFadeIn : NodeAction
	{
		public NodeActionFadeIn(float duration, Interpolator interpolator = null) : base(duration)
		{
			Interpolator = interpolator;
		}

		protected override void Step(Transform target, float t)
		{
			SetAlpha(target, t);
		}

		internal static void SetAlpha(Transform target, float alpha)
		{
			foreach (tk2dBaseSprite sprite in target.GetComponentsInChildren<tk2dBaseSprite>())
			{
				Color color = sprite.color;
				color.a = alpha;
				sprite.color = color;
			}
			foreach (SpriteRenderer renderer in target.GetComponentsInChildren<SpriteRenderer>())
			{
				Color color = renderer.color;
				color.a = alpha;
				renderer.color = color;
			}
			foreach (tk2dTextMesh label in target.GetComponentsInChildren<tk2dTextMesh>())
			{
				Color color = label.color;
				color.a = alpha;
				label.color = color;
			}
		}
	}

	// Fades the sprites and texts of the node and its children out, from opaque to transparent
	public class NodeActionFadeOut : NodeAction
	{
		public NodeActionFadeOut(float duration, Interpolator interpolator = null) : base(duration)
		{
			Interpolator = interpolator;
		}

		protected override void Step(Transform target, float t)
		{
			NodeActionFadeIn.SetAlpha(target, 1f - t);
		}
	}

	/// <summary>
	/// An easing of the time of an action.
	/// </summary>
	public abstract class Interpolator
	{
		public abstract float Apply(float t);

		// Starts slow and speeds up exponentially
		public static Interpolator Exp10In
		{
			get { return new Exp10(); }
		}

		private class Exp10 : Interpolator
		{
			public override float Apply(float t)
			{
				return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			}
		}

		// Winds up around the start with the given period before heading to the end
		public class ElasticIn : Interpolator
		{
			private readonly float period;

			public ElasticIn(float period)
			{
				this.period = period;
			}

			public override float Apply(float t)
			{
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - period / 4f) * 2f * Mathf.PI / period);
			}
		}

		public class BounceOut : Interpolator
		{
			public override float Apply(float t)
			{
				if (t < 1f / 2.75f)
				{
					return 7.5625f * t * t;
				}
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + 0.75f;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + 0.9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			}
		}

		// Overshoots the end and settles on it in waves of the period
		public class ElasticOut : Interpolator
		{
			private readonly float period;

			public ElasticOut(float period)
			{
				this.period = period;
			}

			public override float Apply(float t)
			{
				return t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * (float)System.Math.Sin((t - period / 4f) * 2f * Mathf.PI / period) + 1f;
			}
		}

		public class BounceIn : Interpolator
		{
			public override float Apply(float t)
			{
				return 1f - new BounceOut().Apply(1f - t);
			}
		}

		// Eases in and out
		public class Fade : Interpolator
		{
			public override float Apply(float t)
			{
				return t * t * (3f - 2f * t);
			}
		}
	}
}
