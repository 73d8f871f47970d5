using System;

namespace _CommonInfo
{
	/// <summary>
	/// Speed of this machine against the reference machine (3000 MHz) for which the
	/// install times of the config are given: installTime * factor = expected time here.
	/// </summary>
	public class Benchmark
	{
		private double powerFactor;

		public Benchmark(double powerFactor)
		{
			this.powerFactor = powerFactor;
		}

		/// <summary>
		/// Example: 1500 MHz gives sqrt(3000/1500), about 1.41; 0 MHz gives infinity and therefore
		/// 1.0.
		/// </summary>
		public double GetPowerFactor()
		{
			// No processor speed known (factor infinite or not a number): take the reference machine
			if (double.IsNaN(powerFactor) || double.IsInfinity(powerFactor) || powerFactor <= 0)
				return 1.0;
			return powerFactor;
		}
	}
}
