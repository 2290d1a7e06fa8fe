using System;
using System.Collections;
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

		private Action<NodeAction> onFinish;

		protected NodeAction(float duration)
		{
			this.duration = duration;
		}

		// Called once the action has run to its end
		public NodeAction OnFinish(Action<NodeAction> action)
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

		protected virtual IEnumerator Run(Transform target)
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

	public class NodeActionInvoke : NodeAction
	{
		private readonly Action action;

		public NodeActionInvoke(Action action) : base(0f)
		{
			this.action = action;
		}

		protected override void Step(Transform target, float t)
		{
			action();
		}
	}

	public class NodeActionMoveTo : NodeAction
	{
		private readonly Vector3 to;

		private readonly bool world;

		private Vector3 from;

		// world: the position is a world position, otherwise a local one
		public NodeActionMoveTo(float duration, Vector3 position, bool world = false, Interpolator interpolator = null) : base(duration)
		{
			to = position;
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
				target.position = from + (to - from) * t;
			}
			else
			{
				target.localPosition = from + (to - from) * t;
			}
		}
	}

	public class NodeActionScaleTo : NodeAction
	{
		private readonly float x, y;

		private readonly bool relative;

		private Vector3 from, to;

		public NodeActionScaleTo(float duration, float scale) : this(duration, scale, false)
		{
		}

		// relative: the scale multiplies the node's scale at the start
		public NodeActionScaleTo(float duration, float scale, bool relative) : this(duration, scale, scale, relative)
		{
		}

		public NodeActionScaleTo(float duration, float x, float y, bool relative) : base(duration)
		{
			this.x = x;
			this.y = y;
			this.relative = relative;
		}

		protected override void Begin(Transform target)
		{
			from = target.localScale;
			to = relative ? new Vector3(from.x * x, from.y * y, from.z) : new Vector3(x, y, x);
		}

		protected override void Step(Transform target, float t)
		{
			target.localScale = from + (to - from) * t;
		}
	}

	public class NodeActionSequence : NodeAction
	{
		private readonly NodeAction[] actions;

		public NodeActionSequence(params NodeAction[] actions) : base(0f)
		{
			this.actions = actions;
		}

		protected override IEnumerator Run(Transform target)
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

		// Overshoots the end and settles on it, oscillating with the given period
		public class ElasticOut : Interpolator
		{
			private readonly float period;

			public ElasticOut(float period)
			{
				this.period = period;
			}

			public override float Apply(float t)
			{
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - period / 4f) * 2f * Mathf.PI / period) + 1f;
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

		public class BounceIn : Interpolator
		{
			public override float Apply(float t)
			{
				return 1f - new BounceOut().Apply(1f - t);
			}
		}
	}
}
