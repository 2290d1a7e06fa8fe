using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A prize wheel: its "Wheel" child turns with the slices on it. Slice i is at the pointer when the wheel
	/// has turned i slices (i * 360 / Slices degrees).
	/// </summary>
	public class Roulette : Node
	{
		// Turns a second while the wheel spins before it is told where to stop
		public float TurnsPerSecond = 1f;

		public List<RouletteSlice> SliceList { get; private set; }

		public int Slices
		{
			get { return SliceList.Count; }
		}

		private readonly System.Random random = new System.Random();

		private Transform wheel;

		private float angle;

		private float speed;

		private float deceleration;

		private float stopAngle;

		private bool stopping;

		private int minTurns;

		private int maxTurns;

		protected override void OnAwake()
		{
			base.OnAwake();
			wheel = GetChildTransform("Wheel");
			SliceList = GetAllChildrenWidget<RouletteSlice>(wheel.gameObject);
		}

		// Spins until told where to stop, then makes between minTurns and maxTurns more turns, slowing down to it
		public void SpinRandom(int minTurns, int maxTurns)
		{
			this.minTurns = minTurns;
			this.maxTurns = maxTurns;
			speed = TurnsPerSecond * 360f;
			stopping = false;
		}

		public void StopAt(int index)
		{
			float target = index * 360f / Slices;
			float distance = ((target - angle) % 360f + 360f) % 360f + 360f * random.Next(minTurns, maxTurns + 1);
			stopAngle = angle + distance;
			deceleration = speed * speed / (2f * distance);
			stopping = true;
		}

		public void StopAtRandom()
		{
			StopAt(random.Next(Slices));
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if (speed <= 0f)
			{
				return;
			}
			angle += speed * Time.deltaTime;
			if (stopping)
			{
				speed -= deceleration * Time.deltaTime;
				if (speed <= 0f || angle >= stopAngle)
				{
					angle = stopAngle % 360f;
					speed = 0f;
					stopping = false;
				}
			}
			wheel.localEulerAngles = new Vector3(0f, 0f, angle % 360f);
		}
	}
}
