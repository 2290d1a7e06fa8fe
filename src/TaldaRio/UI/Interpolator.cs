using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Maps the linear progress t (0 to 1) of a timed node action to the progress it shows.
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
	}
}
