// Stand-in for the IRS expected-return tables (26 CFR 1.72-9, IRS Publication 939), which no registry
// serves. It holds Table V (one life) for ages 5 to 95 only; it is NOT Table VI (two lives), which
// could not be had here. Two lives answer with the larger of the two one-life multiples, since a last
// survivor lives at least as long as the longer single life. Ages outside 5-95 take the nearest age.
using System;

namespace IxneFen.Classes
{
	public class LifeExpectancy
	{
		const int FirstAge = 5;

		// Table V multiples for ages 5, 6, ... 95.
		static readonly float[] TableV = {
			76.6f, 75.6f, 74.7f, 73.7f, 72.7f, 71.7f, 70.7f, 69.7f, 68.8f, 67.8f,
			66.8f, 65.8f, 64.8f, 63.9f, 62.9f, 61.9f, 60.9f, 59.9f, 59.0f, 58.0f,
			57.0f, 56.0f, 55.1f, 54.1f, 53.1f, 52.2f, 51.2f, 50.2f, 49.3f, 48.3f,
			47.3f, 46.4f, 45.4f, 44.4f, 43.5f, 42.5f, 41.5f, 40.6f, 39.6f, 38.7f,
			37.7f, 36.8f, 35.9f, 34.9f, 34.0f, 33.1f, 32.2f, 31.3f, 30.4f, 29.5f,
			28.6f, 27.7f, 26.8f, 25.9f, 25.0f, 24.2f, 23.3f, 22.5f, 21.6f, 20.8f,
			20.0f, 19.2f, 18.4f, 17.6f, 16.8f, 16.0f, 15.3f, 14.6f, 13.9f, 13.2f,
			12.5f, 11.9f, 11.2f, 10.6f, 10.0f, 9.5f, 8.9f, 8.4f, 7.9f, 7.4f,
			6.9f, 6.5f, 6.1f, 5.7f, 5.3f, 5.0f, 4.7f, 4.4f, 4.1f, 3.9f,
			3.7f
		};

		/// <summary>
		/// Expected-return multiple in years: one life for the person named by who ("Client" or the
		/// spouse), or two lives when joint is true.
		/// </summary>
		public float Determine939LifeExpectancy(bool joint, string who, int clientAge, int spouseAge)
		{
			if (joint)
				return Math.Max(SingleLife(clientAge), SingleLife(spouseAge));
			return SingleLife(who == "Client" ? clientAge : spouseAge);
		}

		static float SingleLife(int age)
		{
			int index = Math.Min(Math.Max(age - FirstAge, 0), TableV.Length - 1);
			return TableV[index];
		}
	}
}
