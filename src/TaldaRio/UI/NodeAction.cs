using System;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// An animation that a node runs over time (Node.RunAction): it steps each frame by the frame's time until it ends.
	/// </summary>
	public abstract class NodeAction
	{
		// Shapes the progress of a timed action (linear when none)
		public Interpolator Interpolator { get; set; }

		protected readonly float duration;
		protected Transform target;
		private float elapsed;
		private Action<NodeAction> onFinish;

		protected NodeAction(float duration)
		{
			this.duration = duration;
		}

		public NodeAction OnFinish(Action<NodeAction> action)
		{
			onFinish += action;
			return this;
		}

		internal virtual void Begin(Transform target)
		{
			this.target = target;
			elapsed = 0f;
		}

		// Advances by dt seconds; true once the action has ended. What is left of dt is given back in dt.
		internal virtual bool Step(ref float dt)
		{
			float used = Mathf.Min(dt, duration - elapsed);
			elapsed += used;
			dt -= used;
			float t = duration <= 0f ? 1f : elapsed / duration;
			bool done = t >= 1f;
			Apply(done ? 1f : Interpolator != null ? Interpolator.Apply(t) : t);
			if (done && onFinish != null)
				onFinish(this);
			return done;
		}

		protected virtual void Apply(float t)
		{
		}
	}

	public class NodeActionDelay : NodeAction
	{
		public NodeActionDelay(float time) : base(time)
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

		protected override void Apply(float t)
		{
			action();
		}
	}

	public class NodeActionMoveTo : NodeAction
	{
		private readonly Vector3 to;
		private readonly bool world;
		private Vector3 from;

		// world: the target is a world position, otherwise a local one
		public NodeActionMoveTo(float time, Vector3 position, bool world = false, Interpolator interpolator = null) : base(time)
		{
			to = position;
			this.world = world;
			Interpolator = interpolator;
		}

		internal override void Begin(Transform target)
		{
			base.Begin(target);
			from = world ? target.position : target.localPosition;
		}

		protected override void Apply(float t)
		{
			Vector3 position = from + (to - from) * t;
			if (world)
				target.position = position;
			else
				target.localPosition = position;
		}
	}

	public class NodeActionScaleTo : NodeAction
	{
		private readonly float x, y;
		private readonly bool relative;
		private Vector3 from;

		public NodeActionScaleTo(float time, float scale) : this(time, scale, scale, false)
		{
		}

		// relative: x and y multiply the scale the node has when the action starts
		public NodeActionScaleTo(float time, float x, float y, bool relative) : base(time)
		{
			this.x = x;
			this.y = y;
			this.relative = relative;
		}

		internal override void Begin(Transform target)
		{
			base.Begin(target);
			from = target.localScale;
		}

		protected override void Apply(float t)
		{
			Vector3 to = relative ? new Vector3(from.x * x, from.y * y, from.z) : new Vector3(x, y, from.z);
			target.localScale = from + (to - from) * t;
		}
	}

	public class NodeActionSequence : NodeAction
	{
		private readonly NodeAction[] actions;
		private int current;

		public NodeActionSequence(params NodeAction[] actions) : base(0f)
		{
			this.actions = actions;
		}

		internal override void Begin(Transform target)
		{
			base.Begin(target);
			current = 0;
			if (actions.Length > 0)
				actions[0].Begin(target);
		}

		internal override bool Step(ref float dt)
		{
			while (current < actions.Length)
			{
				if (!actions[current].Step(ref dt))
					return false;
				if (++current < actions.Length)
					actions[current].Begin(target);
			}
			return base.Step(ref dt);
		}
	}
}
