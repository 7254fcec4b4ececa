/*
 * Provides static helpers for federal income tax arithmetic. Fixed 2022 and 2017 bracket schedules
 * turn a taxable amount and a filing status index into tax owed or a marginal rate, and smaller
 * helpers give standard deductions, an estate tax figure and the taxable part of Social Security
 * benefits. The filing status index 0–4 is the shared key across methods, and an index missing
 * from a method's switch leaves that method's zero default. Four parallel history arrays, indexed
 * from 1913, feed DataTable builders for grids and charts, alongside a table of tax acts and an
 * inflation projection of the 2022 bracket thresholds. The annuity exclusion ratio first picks a
 * Simplified or General method from dates, qualification and age, then divides cost basis by
 * expected payments.
 */
using System;
using System.Data;

namespace IxneFen.Classes
{
	/// <summary>
	/// Every member is static and no method writes to a field, so calls need no setup and can come
	/// in any order; the shared data are the constants and the readonly history arrays declared at
	/// the end.
	/// </summary>
	public class TaxEstimator
	{
		#region TaxTable Constants

		/// <summary>
		/// Year of index 0 in all four history arrays; each table built from them gives row i the
		/// year 1913 + i.
		/// </summary>
		private const int HIGHEST_MARGINAL_TAX_BRACKET_STARTING_YEAR = 1913;

		public const int TAXTABLEYEAR = 2022; // year tax brackets and thresholds came from
		public const int TAXCURRENTYEAR = 2022; // year tax brackets and thresholds came from

		public static int GetInitialTaxTableYear
		{
			get { return HIGHEST_MARGINAL_TAX_BRACKET_STARTING_YEAR; }
		}

		/// <summary>
		/// The latest year is the year of the last TopTaxBracketHistory entry, so appending one
		/// entry to each history array moves it forward by one.
		/// </summary>
		public static int GetLatestTaxTableYear
		{
			get { return HIGHEST_MARGINAL_TAX_BRACKET_STARTING_YEAR + TopTaxBracketHistory.Length - 1; }
		}

		/// <summary>
		/// Maps the filing status index used across this class to display text; an index outside
		/// 0–4 keeps the default, e.g. 7 gives "Unknown Status Index [7]". Inflated bracket tables
		/// use this text in their names.
		/// </summary>
		public static string GetFilingStatusText(int FilingStatusIndex)
		{
			string RetVal = "Unknown Status Index [" + FilingStatusIndex.ToString() + "]";
			switch (FilingStatusIndex)
			{
				case 0:
					RetVal = "Single Tax Payer";
					break;
				case 1:
					RetVal = "Married Filing Jointly";
					break;
				case 2:
					RetVal = "Married Filing Separately";
					break;
				case 3:
					RetVal = "Head of Household";
					break;
				case 4:
					RetVal = "Estates and Trusts";
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// Picks a 2022 standard deduction from the filing status and the number of people aged 65
		/// or over (0, 1 or 2); blindness is not an input, so the comments below all assume not
		/// blind. Example: married filing jointly with ages 67 and 60 gives one senior and 27300.
		/// </summary>
		public static double GetStandardDeduction(int FilingStatusIndex, int ClientAge, int SpouseAge)
		{
			double RetVal = 0;
			int seniors = 0;
			if (ClientAge >= 65)
				seniors++;

			// SpouseAge is counted under every status, single included, so a caller with no spouse
			// should pass an age under 65.
			if (SpouseAge >= 65)
				seniors++;

			// Status 4 and any index outside 0–4 return 0 because RetVal starts at zero.
			switch (FilingStatusIndex)
			{
				case 0: // single
					if (seniors == 1)
					{
						// 1 senior so not blind
						RetVal = 14700;
					}
					else if (seniors == 2)
					{
						//2 seniors and not blind
						RetVal = 16450;
					}
					else
					{
						// no seniors and not blind
						RetVal = 12950;
					}
					break;
				case 1: //married filing jointly
					if (seniors == 1)
					{
						// 1 senior so not blind
						RetVal = 27300;
					}
					else if (seniors == 2)
					{
						//2 Seniors so not blind
						RetVal = 28700;
					}
					else
					{
						// no seniors and not blind
						RetVal = 25900;
					}
					break;
				case 2: //Single using married filed separately
					if (seniors == 1)
					{
						// 1 senior so not blind
						RetVal = 14350;
					}
					else if (seniors == 2)
					{
						//2 seniors so not Blind
						RetVal = 15750;
					}
					else
					{
						// no seniors and not blind
						RetVal = 12950;
					}
					break;
				case 3: //Head of Household
					if (seniors == 1)
					{
						// 1 senior so not blind
						RetVal = 21150;
					}
					else if (seniors == 2)
					{
						//2 Seniors so not blind
						RetVal = 22900;
					}
					else
					{
						// no seniors and not blind
						RetVal = 19400;
					}
					break;
				case 4: //Estates and Trusts
					RetVal = 0;
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// Returns zero whatever the arguments, so callers that add it to deductions get no change.
		/// </summary>
		public static double GetPersonalExemption(int QtyClaimed, double TaxableIncomeValue, int FilingStatusIndex)
		{
			return 0;
		}

		/// <summary>
		/// Computes 2022 income tax as a base plus a rate on the amount above the bracket's lower
		/// edge; each base is the total tax on all lower brackets, e.g. 1027.50 is 10% of 10275 and
		/// 4807.50 adds 12% of 31500. Edges are inclusive, so income equal to an edge is taxed in
		/// the lower bracket. An unknown status returns 0, and a negative income falls into the
		/// first branch and yields a negative tax.
		/// </summary>
		public static decimal GetIncomeTaxAmount(decimal TaxableIncomeValue, int FilingStatusIndex)
		{
			decimal RetVal = 0;
			switch (FilingStatusIndex)
			{
				case 0: // single
					// Example, single with 50000: above 41775 but not above 89075, so 4807.50 +
					// 8225 × .22 = 4807.50 + 1809.50 = 6617.
					if (TaxableIncomeValue <= 10275)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 41775)
						RetVal = 1027.50m + (TaxableIncomeValue - 10275) * .12m;
					else if (TaxableIncomeValue <= 89075)
						RetVal = 4807.50m + (TaxableIncomeValue - 41775) * .22m;
					else if (TaxableIncomeValue <= 170050)
						RetVal = 15213.50m + (TaxableIncomeValue - 89075) * .24m;
					else if (TaxableIncomeValue <= 215950)
						RetVal = 34647.50m + (TaxableIncomeValue - 170050) * .32m;
					else if (TaxableIncomeValue <= 539900)
						RetVal = 49335.50m + (TaxableIncomeValue - 215950) * .35m;
					else
						// over 539900
						RetVal = 162718m + (TaxableIncomeValue - 539900) * .37m;
					break;

				case 1: // married filing jointly
					// Example, jointly with 100000: 9615 + (100000 − 83550) × .22 = 9615 + 3619 =
					// 13234.
					if (TaxableIncomeValue <= 20550)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 83550)
						RetVal = 2055m + (TaxableIncomeValue - 20550) * .12m;
					else if (TaxableIncomeValue <= 178150)
						RetVal = 9615m + (TaxableIncomeValue - 83550) * .22m;
					else if (TaxableIncomeValue <= 340100)
						RetVal = 30427m + (TaxableIncomeValue - 178150) * .24m;
					else if (TaxableIncomeValue <= 431900)
						RetVal = 69295m + (TaxableIncomeValue - 340100) * .32m;
					else if (TaxableIncomeValue <= 647850)
						RetVal = 98671m + (TaxableIncomeValue - 431900) * .35m;
					else
						// over 647850
						RetVal = 174253.50m + (TaxableIncomeValue - 647850) * .37m;
					break;

				case 2: // join but Taxed Separately (mfs)
					// Married filing separately uses the single edges up to 215950, then its 35%
					// bracket stops at 323925 instead of 539900.
					if (TaxableIncomeValue <= 10275)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 41775)
						RetVal = 1027.50m + (TaxableIncomeValue - 10275) * .12m;
					else if (TaxableIncomeValue <= 89075)
						RetVal = 4807.50m + (TaxableIncomeValue - 41775) * .22m;
					else if (TaxableIncomeValue <= 170050)
						RetVal = 15213.50m + (TaxableIncomeValue - 89075) * .24m;
					else if (TaxableIncomeValue <= 215950)
						RetVal = 34647.50m + (TaxableIncomeValue - 170050) * .32m;
					else if (TaxableIncomeValue <= 323925)
						RetVal = 49335.50m + (TaxableIncomeValue - 215950) * .35m;
					else
						// over 323925
						RetVal = 87126.75m + (TaxableIncomeValue - 323925) * .37m;
					break;

				case 3: // Head of Household
					// The integer bases here are converted to decimal by the addition, so results
					// match the decimal-literal form used elsewhere.
					if (TaxableIncomeValue <= 14650)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 55900)
						RetVal = 1465 + (TaxableIncomeValue - 14650) * .12m;
					else if (TaxableIncomeValue <= 89050)
						RetVal = 6415 + (TaxableIncomeValue - 55900) * .22m;
					else if (TaxableIncomeValue <= 170050)
						RetVal = 13708 + (TaxableIncomeValue - 89050) * .24m;
					else if (TaxableIncomeValue <= 215950)
						RetVal = 33148 + (TaxableIncomeValue - 170050) * .32m;
					else if (TaxableIncomeValue <= 539900)
						RetVal = 47836m + (TaxableIncomeValue - 215950) * .35m;
					else
						// over 539900
						RetVal = 161218.50m + (TaxableIncomeValue - 539900) * .37m;
					break;

				case 4: // Estates and Trusts
					// Estates and trusts have four brackets with short spans; example, 10000 gives
					// 1979 + 150 × .35 = 2031.50.
					if (TaxableIncomeValue <= 2750)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 9850)
						RetVal = 275m + (TaxableIncomeValue - 2750) * .24m;
					else if (TaxableIncomeValue <= 13450)
						RetVal = 1979m + (TaxableIncomeValue - 9850) * .35m;
					else
						// over 13450
						RetVal = 3239m + (TaxableIncomeValue - 13450) * .37m;
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// Same base-plus-rate method with 2017 brackets and rates, up to 39.6%; nothing else in
		/// this class calls it, so callers choose it explicitly.
		/// </summary>
		public static decimal GetIncomeTaxAmount2017(decimal TaxableIncomeValue, int FilingStatusIndex)
		{
			decimal RetVal = 0;
			switch (FilingStatusIndex)
			{
				case 0: // single
					// Example, single with 50000: 5226.25 + (50000 − 37950) × .25 = 5226.25 +
					// 3012.50 = 8238.75.
					if (TaxableIncomeValue <= 9325)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 37950)
						RetVal = 932.50m + (TaxableIncomeValue - 9325) * .15m;
					else if (TaxableIncomeValue <= 91900)
						RetVal = 5226.25m + (TaxableIncomeValue - 37950) * .25m;
					else if (TaxableIncomeValue <= 191650)
						RetVal = 18713.75m + (TaxableIncomeValue - 91900) * .28m;
					else if (TaxableIncomeValue <= 416700)
						RetVal = 46643.75m + (TaxableIncomeValue - 191650) * .33m;
					else if (TaxableIncomeValue <= 418400)
						RetVal = 120910.25m + (TaxableIncomeValue - 416700) * .35m;
					else
						// over 418400
						RetVal = 121505.25m + (TaxableIncomeValue - 418400) * .396m;
					break;

				case 1: // married filing jointly
					if (TaxableIncomeValue <= 18650)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 75900)
						RetVal = 1865m + (TaxableIncomeValue - 18650) * .15m;
					else if (TaxableIncomeValue <= 153100)
						RetVal = 10452.50m + (TaxableIncomeValue - 75900) * .25m;
					else if (TaxableIncomeValue <= 233350)
						RetVal = 29752.50m + (TaxableIncomeValue - 153100) * .28m;
					else if (TaxableIncomeValue <= 416700)
						RetVal = 52222.50m + (TaxableIncomeValue - 233350) * .33m;
					else if (TaxableIncomeValue <= 470700)
						RetVal = 112728m + (TaxableIncomeValue - 416700) * .35m;
					else
						// over 470700
						RetVal = 131628m + (TaxableIncomeValue - 470700) * .396m;
					break;

				case 2: // join but Taxed Separately (mfs)
					if (TaxableIncomeValue <= 9325)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 37950)
						RetVal = 932.50m + (TaxableIncomeValue - 9325) * .15m;
					else if (TaxableIncomeValue <= 76550)
						RetVal = 5226.25m + (TaxableIncomeValue - 37950) * .25m;
					else if (TaxableIncomeValue <= 116675)
						RetVal = 14876.25m + (TaxableIncomeValue - 76550) * .28m;
					else if (TaxableIncomeValue <= 208350)
						RetVal = 26111.25m + (TaxableIncomeValue - 116675) * .33m;
					else if (TaxableIncomeValue <= 235350)
						RetVal = 56364m + (TaxableIncomeValue - 208350) * .35m;
					else
						// over 235350
						RetVal = 65814m + (TaxableIncomeValue - 235350) * .396m;
					break;

				case 3: // Head of Household
					if (TaxableIncomeValue <= 13350)
						RetVal = TaxableIncomeValue * .10m;
					else if (TaxableIncomeValue <= 50800)
						RetVal = 1335m + (TaxableIncomeValue - 13350) * .15m;
					else if (TaxableIncomeValue <= 131200)
						RetVal = 6952.50m + (TaxableIncomeValue - 50800) * .25m;
					else if (TaxableIncomeValue <= 212500)
						RetVal = 27052.50m + (TaxableIncomeValue - 131200) * .28m;
					else if (TaxableIncomeValue <= 416700)
						RetVal = 49816.50m + (TaxableIncomeValue - 212500) * .33m;
					else if (TaxableIncomeValue <= 444550)
						RetVal = 117202.50m + (TaxableIncomeValue - 416700) * .35m;
					else
						// over 444550
						RetVal = 126950m + (TaxableIncomeValue - 444550) * .396m;
					break;

				case 4: // Estates and Trusts
					// Under this schedule the estate bracket starts at 15% rather than 10%.
					if (TaxableIncomeValue <= 2550)
						RetVal = TaxableIncomeValue * .15m;
					else if (TaxableIncomeValue <= 6000)
						RetVal = 382.5m + (TaxableIncomeValue - 2550) * .25m;
					else if (TaxableIncomeValue <= 9150)
						RetVal = 1245m + (TaxableIncomeValue - 6000) * .28m;
					else if (TaxableIncomeValue <= 12500)
						RetVal = 2127m + (TaxableIncomeValue - 9150) * .33m;
					else
						// over 12500
						RetVal = 3232.50m + (TaxableIncomeValue - 12500) * .396m;
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// Returns the 2022 rate of the bracket holding the income, using the same inclusive edges
		/// as GetIncomeTaxAmount, e.g. single with exactly 41775 gives .12. No case handles status
		/// 4, so estates and trusts, like unknown indexes, get 0.
		/// </summary>
		public static decimal GetMarginalTaxBracket(decimal TaxableIncomeValue, int FilingStatusIndex)
		{
			decimal RetVal = 0;
			switch (FilingStatusIndex)
			{
				case 0: // single
					if (TaxableIncomeValue <= 10275)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 41775)
						RetVal = .12M;
					else if (TaxableIncomeValue <= 89075)
						RetVal = .22M;
					else if (TaxableIncomeValue <= 170050)
						RetVal = .24M;
					else if (TaxableIncomeValue <= 215950)
						RetVal = .32M;
					else if (TaxableIncomeValue <= 539900)
						RetVal = .35M;
					else
						// over 539900
						RetVal = .37M;
					break;

				case 1: // married filing jointly
					if (TaxableIncomeValue <= 20550)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 83550)
						RetVal = .12M;
					else if (TaxableIncomeValue <= 178150)
						RetVal = .22M;
					else if (TaxableIncomeValue <= 340100)
						RetVal = .24M;
					else if (TaxableIncomeValue <= 431900)
						RetVal = .32M;
					else if (TaxableIncomeValue <= 647850)
						RetVal = .35M;
					else
						// over 647850
						RetVal = .37M;
					break;

				case 2: // join but Taxed Separately (mfs)
					if (TaxableIncomeValue <= 10275)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 41775)
						RetVal = .12M;
					else if (TaxableIncomeValue <= 89075)
						RetVal = .22M;
					else if (TaxableIncomeValue <= 170050)
						RetVal = .24M;
					else if (TaxableIncomeValue <= 215950)
						RetVal = .32M;
					else if (TaxableIncomeValue <= 323925)
						RetVal = .35M;
					else
						// over 323925
						RetVal = .37M;
					break;

				case 3: // Head of Household
					if (TaxableIncomeValue <= 14650)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 55900)
						RetVal = .12M;
					else if (TaxableIncomeValue <= 89050)
						RetVal = .22M;
					else if (TaxableIncomeValue <= 170050)
						RetVal = .24M;
					else if (TaxableIncomeValue <= 215950)
						RetVal = .32M;
					else if (TaxableIncomeValue <= 539900)
						RetVal = .35M;
					else
						// over 539900
						RetVal = .37M;
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// 2017 counterpart of GetMarginalTaxBracket with the same edges as GetIncomeTaxAmount2017;
		/// status 4 likewise returns 0.
		/// </summary>
		public static decimal GetMarginalTaxBracket2017(decimal TaxableIncomeValue, int FilingStatusIndex)
		{
			decimal RetVal = 0;
			switch (FilingStatusIndex)
			{
				case 0: // single
					if (TaxableIncomeValue <= 9325)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 37950)
						RetVal = .15M;
					else if (TaxableIncomeValue <= 91900)
						RetVal = .25M;
					else if (TaxableIncomeValue <= 191650)
						RetVal = .28M;
					else if (TaxableIncomeValue <= 416700)
						RetVal = .33M;
					else if (TaxableIncomeValue <= 418400)
						RetVal = .35M;
					else
						// over 418400
						RetVal = .396M;
					break;

				case 1: // married filing jointly
					if (TaxableIncomeValue <= 18650)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 75900)
						RetVal = .15M;
					else if (TaxableIncomeValue <= 153100)
						RetVal = .25M;
					else if (TaxableIncomeValue <= 233350)
						RetVal = .28M;
					else if (TaxableIncomeValue <= 416700)
						RetVal = .33M;
					else if (TaxableIncomeValue <= 470700)
						RetVal = .35M;
					else
						// over 470700
						RetVal = .396M;
					break;

				case 2: // join but Taxed Separately (mfs)
					if (TaxableIncomeValue <= 9325)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 37950)
						RetVal = .15M;
					else if (TaxableIncomeValue <= 76550)
						RetVal = .25M;
					else if (TaxableIncomeValue <= 116675)
						RetVal = .28M;
					else if (TaxableIncomeValue <= 208350)
						RetVal = .33M;
					else if (TaxableIncomeValue <= 235350)
						RetVal = .35M;
					else
						// over 235350
						RetVal = .396M;
					break;

				case 3: // Head of Household
					if (TaxableIncomeValue <= 13350)
						RetVal = .10M;
					else if (TaxableIncomeValue <= 50800)
						RetVal = .15M;
					else if (TaxableIncomeValue <= 131200)
						RetVal = .25M;
					else if (TaxableIncomeValue <= 212500)
						RetVal = .28M;
					else if (TaxableIncomeValue <= 416700)
						RetVal = .33M;
					else if (TaxableIncomeValue <= 444550)
						RetVal = .35M;
					else
						// over 444550
						RetVal = .396M;
					break;
			}
			return RetVal;
		}

		/// <summary>
		/// Divides taxes by taxable income, e.g. 6617 on 50000 gives 0.13234; income of zero or
		/// below returns 0 instead of dividing.
		/// </summary>
		public static decimal GetEffectiveTaxRate(decimal TaxableIncomeAmount, decimal TaxesDue)
		{
			decimal EffectiveRate = 0;
			// determine effective tax rate
			if (TaxableIncomeAmount > 0)
				EffectiveRate = TaxesDue / TaxableIncomeAmount;

			return EffectiveRate;
		}

		/// <summary>
		/// Applies the four-bracket estate and trust schedule to the amount passed, with bases
		/// carried forward as in GetIncomeTaxAmount, e.g. 10000 gives 1868 + 700 × .35 = 2113.
		/// </summary>
		public static decimal GetEstimatedEstateTaxAmount(decimal GrossEstateValue)
		{
			decimal RetVal = 0;

			if (GrossEstateValue <= 2600)
				RetVal = GrossEstateValue * .10M;
			else if (GrossEstateValue <= 9300)
				RetVal = 260 + ((GrossEstateValue - 2600) * .24M);
			else if (GrossEstateValue <= 12750)
				RetVal = 1868m + ((GrossEstateValue - 9300) * .35M);
			else
				RetVal = 3075.50m + ((GrossEstateValue - 12750) * .37M);
			return RetVal;
		}

		/// <summary>
		/// Runs the exemption threshold through GetEstimatedEstateTaxAmount: 3075.50 + (11400000 −
		/// 12750) × .37 = 3075.50 + 4213282.50 = 4216358.
		/// </summary>
		public static decimal GetAnnualEstateUnifiedCreditAmount()
		{
			// this year we are using estate exclusion threshold, not just for calculating tax on excess gift as in past years
			return GetEstimatedEstateTaxAmount(GetAnnualEstateExemptionThreshold());
		}

		public static decimal GetAnnualEstateExemptionThreshold()
		{
			return 11400000;
		}

		/// <summary>
		/// Passes the status's bracket-6 value, negated, to Financial.FV with NumberOfYears − 1
		/// periods and no payment, so year one of a projection uses the unadjusted value.
		/// </summary>
		public static decimal GetHighestTaxBracketDollarValue(decimal InflationRate, int NumberOfYears, int FilingStatusIndex)
		{
			return Financial.FV(InflationRate, NumberOfYears - 1, 0, 0 - GetBracketStartingDollarValue(FilingStatusIndex, 6));
		}

		/// <summary>
		/// Returns the 2022 dollar edges from GetIncomeTaxAmount: value n is the income above which
		/// bracket n + 1 applies, e.g. single bracket 6 is 539900, above which 37% applies. Status
		/// 4, unknown statuses and brackets outside 1–6 return 0.
		/// </summary>
		public static decimal GetBracketStartingDollarValue(int FilingStatusIndex, int BracketNumber)
		{
			decimal RetVal = 0;
			if (FilingStatusIndex == 0)
			{
				switch (BracketNumber)
				{
					case 1:
						RetVal = 10275;
						break;
					case 2:
						RetVal = 41775;
						break;
					case 3:
						RetVal = 89075;
						break;
					case 4:
						RetVal = 170050;
						break;
					case 5:
						RetVal = 215950;
						break;
					case 6:
						RetVal = 539900;
						break;
				}
			}
			else if (FilingStatusIndex == 1)
			{
				switch (BracketNumber)
				{
					case 1:
						RetVal = 20550;
						break;
					case 2:
						RetVal = 83550;
						break;
					case 3:
						RetVal = 178150;
						break;
					case 4:
						RetVal = 340100;
						break;
					case 5:
						RetVal = 431900;
						break;
					case 6:
						RetVal = 647850;
						break;
				}
			}
			else if (FilingStatusIndex == 2)
			{
				switch (BracketNumber)
				{
					case 1:
						RetVal = 10275;
						break;
					case 2:
						RetVal = 41775;
						break;
					case 3:
						RetVal = 89075;
						break;
					case 4:
						RetVal = 170050;
						break;
					case 5:
						RetVal = 215950;
						break;
					case 6:
						RetVal = 323925;
						break;
				}
			}
			else if (FilingStatusIndex == 3)
			{
				switch (BracketNumber)
				{
					case 1:
						RetVal = 14650;
						break;
					case 2:
						RetVal = 55900;
						break;
					case 3:
						RetVal = 89050;
						break;
					case 4:
						RetVal = 170050;
						break;
					case 5:
						RetVal = 215950;
						break;
					case 6:
						RetVal = 539900;
						break;
				}
			}
			return RetVal;
		}

		/// <summary>
		/// Maps 1–6 to the 2022 rates 10% through 35%; the default catches every other number,
		/// including 0 and negatives, and returns the top 37%.
		/// </summary>
		public static decimal GetMarginalTaxBracketByBracketNumber(int BracketNumber)
		{
			decimal RetVal = 0;
			switch (BracketNumber)
			{
				case 1:
					RetVal = .10M;
					break;
				case 2:
					RetVal = .12M;
					break;
				case 3:
					RetVal = .22M;
					break;
				case 4:
					RetVal = .24M;
					break;
				case 5:
					RetVal = .32M;
					break;
				case 6:
					RetVal = .35M;
					break;
				default:
					RetVal = .37M;
					break;
			}
			return RetVal;
		}

		#endregion TaxTable Constants

		/// <summary>
		/// Builds a two-column table of tax acts and the year stored for each, added in listed
		/// order; the year column is set directly and need not match the year in the act's name.
		/// </summary>
		public static DataTable GenerateGovernmentInterventionGridData()
		{

			DataTable dtTaxActList = new DataTable("Government Tax Acts");
			DataColumn dc = new DataColumn("Act", typeof(string));
			dtTaxActList.Columns.Add(dc);
			dc = new DataColumn("Enactment Date", typeof(int));
			dtTaxActList.Columns.Add(dc);

			DataRow dr = dtTaxActList.NewRow();

			dr[0] = "Employee Retirement Income Security Act";
			dr[1] = 1974;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Social Security Amendments of 1977";
			dr[1] = 1977;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Revenue Act of 1978";
			dr[1] = 1978;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Technical Corrections Act of 1979";
			dr[1] = 1980;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Multi-employer Pension Plan Amendments Act of 1980";
			dr[1] = 1980;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Economic Recovery Tax Act of 1981";
			// Convert.ToInt32 on an int literal returns the same value, so these rows hold the
			// same type as those set directly.
			dr[1] = Convert.ToInt32(1981);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Equity and Fiscal Responsibility Act of 1982";
			dr[1] = Convert.ToInt32(1982);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Technical Corrections Act of 1982";
			dr[1] = Convert.ToInt32(1983);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Social Security Act of 1983";
			dr[1] = Convert.ToInt32(1983);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Reform Act of 1984 (DEFRA)";
			dr[1] = Convert.ToInt32(1984);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Retirement Equity Act of 1984";
			dr[1] = Convert.ToInt32(1984);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Consolidated Omnibus Budget Reconciliation Act";
			dr[1] = Convert.ToInt32(1986);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Single Employer Pension Plan Amendments Act of 1986";
			dr[1] = Convert.ToInt32(1986);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Omnibus Budget Reconciliation Act of 1986";
			dr[1] = Convert.ToInt32(1986);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Technical and Miscellaneous Act of 1988";
			dr[1] = Convert.ToInt32(1988);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Revenue Reconciliation Act of 1989";
			dr[1] = Convert.ToInt32(1989);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Revenue Reconciliation Act of 1990";
			dr[1] = Convert.ToInt32(1990);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Unemployment Compensation Act";
			dr[1] = Convert.ToInt32(1992);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Omnibus Budget Reconciliation Act of 1993";
			dr[1] = Convert.ToInt32(1993);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "General Agreement on Trade and Tariffs";
			dr[1] = Convert.ToInt32(1995);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Small Business Job Protection Act of 1996";
			dr[1] = Convert.ToInt32(1996);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Health Insurance Portability and Accountability Act of 1996";
			dr[1] = Convert.ToInt32(1996);
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Taxpayer Relief Act of 1997";
			dr[1] = 1997;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "The IRS Restructuring and Reform Act of 1998";
			dr[1] = 1998;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Economic Growth and Tax Relief Reconciliation Act of 2001 (EGTRRA)";
			dr[1] = 2001;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Job Creation and Worker Assistance Act of 2002";
			dr[1] = 2002;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Jobs and Growth Tax Relief Reconciliation  Act of 2003 (JAGTRRA)";
			dr[1] = 2003;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "American Jobs Creation Act of 2004 (H. R. 4520)";
			dr[1] = 2004;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Working Families Tax Relief Act of 2004";
			dr[1] = 2004;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Increase Prevention and Reconciliation Act of 2005";
			dr[1] = 2005;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Katrina Emergency Tax Relief Act of 2005";
			dr[1] = 2005;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Gulf Opportunity Zone Act of 2005";
			dr[1] = 2005;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Pension Protection Act of 2006";
			dr[1] = 2006;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Relief and Health Care Act of 2006";
			dr[1] = 2006;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Mortgage Forgiveness Debt Relief Act of 2007";
			dr[1] = 2007;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Increase Prevention Act of 2007";
			dr[1] = 2007;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Federal Economic Stimulus Act of 2008";
			dr[1] = 2008;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Housing Assistance Tax Act of 2008";
			dr[1] = 2008;
			dtTaxActList.Rows.Add(dr);


			dr = dtTaxActList.NewRow();
			dr[0] = "Emergency Economic Stabilization Act of 2008";
			dr[1] = 2008;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "American Recovery and Reinvestment Act of 2009";
			dr[1] = 2009;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Patient Protection and Affordable Care Act of 2010";
			dr[1] = 2010;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Relief Unemployment Insurance Reauthorization and Job Creation Act";
			dr[1] = 2010;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Hiring Incentives to Restore Employment Act of 2010";
			dr[1] = 2010;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Small Business Jobs Act of 2010";
			dr[1] = 2010;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Comprehensive 1099 Taxpayer Protection and Repayment of Exchange ...";
			dr[1] = 2011;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Budget Control Act 2011";
			dr[1] = 2011;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Three Percent Withholding Repeal and Job Creation Act";
			dr[1] = 2011;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Middle Class Tax Relief and Job Creation Act of 2012";
			dr[1] = 2012;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "American Taxpayer Relief Act of 2012";
			dr[1] = 2013;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Achieving a Better Life Experience (ABLE) Act";
			dr[1] = 2014;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Increase Prevention Act of 2014";
			dr[1] = 2014;
			dtTaxActList.Rows.Add(dr);

			dr =  dtTaxActList.NewRow();
			dr[0] =  "Fixing America's Surface Transporation (FAST) Act";
			dr[1] =  2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Trade Preferences Act";
			dr[1] = 2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Surface Transportation Act";
			dr[1] = 2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Bipartisan Budget Act";
			dr[1] = 2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Consolidated Appropriations Act";
			dr[1] = 2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Protecting Americans from Tax Hikes (PATH) Act of 2015";
			dr[1] = 2015;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Trade Facilitation and Trade Enforcement Act of 2015";
			dr[1] = 2016;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Recovering Missing Children Act";
			dr[1] = 2016;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "U.S. Appreciation for Olympians and Paralympians Act of 2016";
			dr[1] = 2016;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "21st Century Cures Act";
			dr[1] = 2016;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Combat-Injured Veterans Tax Fairness Act";
			dr[1] = 2016;
			dtTaxActList.Rows.Add(dr);

			dr = dtTaxActList.NewRow();
			dr[0] = "Tax Cuts and Jobs Act";
			dr[1] = 2017;
			dtTaxActList.Rows.Add(dr);

			// A new table is built on every call, so callers may change it freely.
			return dtTaxActList;

		}

		/// <summary>
		/// Builds one row per history year with the lowest and top rates and their income
		/// thresholds, reading all four history arrays at the same index.
		/// </summary>
		public static DataTable GenerateTaxThresholdsDocumentation()
		{

			DataTable dtTaxBracketHistory = new DataTable("Federal Income Tax Thresholds");
			// The "\n" in column names splits grid headers over two lines; code looking up columns
			// by name must include it.
			DataColumn dc = new DataColumn("Tax\nYear", typeof(int));
			dtTaxBracketHistory.Columns.Add(dc);

			dc = new DataColumn("Initial\nPercentage Rate", typeof(decimal));
			dtTaxBracketHistory.Columns.Add(dc);

			dc = new DataColumn("Threshold For\nLowest Bracket", typeof(decimal));
			dtTaxBracketHistory.Columns.Add(dc);

			dc = new DataColumn("Top\nPercentage Rate", typeof(decimal));
			dtTaxBracketHistory.Columns.Add(dc);

			dc = new DataColumn("Threshold For\nTop Bracket", typeof(decimal));
			dtTaxBracketHistory.Columns.Add(dc);

			int StartingYear = HIGHEST_MARGINAL_TAX_BRACKET_STARTING_YEAR;

			// The loop length comes from TopTaxBracketHistory, so the other three arrays must be
			// at least as long or the indexing throws IndexOutOfRangeException.
			for (int i = 0; i < TopTaxBracketHistory.Length; i++)
			{
				DataRow dr = dtTaxBracketHistory.NewRow();
				dr[0] = StartingYear + i;
				dr[1] = LowestTaxBracketHistory[i];
				dr[2] = LowestTaxBracketIncomeThresholds[i];
				dr[3] = TopTaxBracketHistory[i];
				dr[4] = TopTaxBracketIncomeThresholds[i];
				dtTaxBracketHistory.Rows.Add(dr);
			}

			return dtTaxBracketHistory;

		}

		/// <summary>
		/// Projects the six 2022 bracket edges forward by compounding a yearly inflation rate, one
		/// row per year starting at TAXTABLEYEAR. The table name is DocumentationHeaderTemplate
		/// formatted with {0} as the rate and {1} as the status text. Status 4 yields all-zero
		/// edges, and NumberOfYears of zero or less yields an empty table.
		/// </summary>
		public static DataTable GenerateInflatedTaxBracketDocumentation(decimal InflationRate, int NumberOfYears, int FilingStatusIndex, string DocumentationHeaderTemplate)
		{
			DataTable dtInflationTaxBracket = new DataTable(String.Format(DocumentationHeaderTemplate, InflationRate, GetFilingStatusText(FilingStatusIndex)));
			DataColumn dc = new DataColumn("Tax\nYear", typeof(int));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Lowest\nTax\nBracket", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Tax\nBracket\nTwo", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Tax\nBracket\nThree", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Tax\nBracket\nFour", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Tax\nBracket\nFive", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);
			dc = new DataColumn("Highest\nTax\nBracket", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dc);

			dc = new DataColumn("Years", typeof(int));
			dtInflationTaxBracket.Columns.Add(dc);

			decimal PV_LowestTaxBracket = GetBracketStartingDollarValue(FilingStatusIndex, 1);
			decimal PV_Bracket2 = GetBracketStartingDollarValue(FilingStatusIndex, 2);
			decimal PV_Bracket3 = GetBracketStartingDollarValue(FilingStatusIndex, 3);
			decimal PV_Bracket4 = GetBracketStartingDollarValue(FilingStatusIndex, 4);
			decimal PV_Bracket5 = GetBracketStartingDollarValue(FilingStatusIndex, 5);
			decimal PV_HighestTaxBracket = GetBracketStartingDollarValue(FilingStatusIndex, 6);

			// Example, rate 0.03 single: bracket 1 is 10275 in 2022, 10583.25 in 2023 and
			// 10900.7475 in 2024; values are not rounded.
			for (int indexper = 0; indexper < NumberOfYears; indexper++)
			{
				DataRow dr = dtInflationTaxBracket.NewRow();
				dr[0] = TAXTABLEYEAR + indexper;
				dr[1] = PV_LowestTaxBracket;
				dr[2] = PV_Bracket2;
				dr[3] = PV_Bracket3;
				dr[4] = PV_Bracket4;
				dr[5] = PV_Bracket5;
				dr[6] = PV_HighestTaxBracket;
				// Years counts from 1, so the first unadjusted row is year 1.
				dr[7] = indexper + 1;
				dtInflationTaxBracket.Rows.Add(dr);

				// Growth is applied after the row is added, so the first row shows present values
				// and row k shows k compoundings.
				PV_LowestTaxBracket *= (1 + InflationRate);
				PV_Bracket2 *= (1 + InflationRate);
				PV_Bracket3 *= (1 + InflationRate);
				PV_Bracket4 *= (1 + InflationRate);
				PV_Bracket5 *= (1 + InflationRate);
				PV_HighestTaxBracket *= (1 + InflationRate);
			}

			return dtInflationTaxBracket;

		}

		/// <summary>
		/// Same projection without the Tax Year and Years columns, so the bracket values take
		/// indexes 0–5 instead of 1–6.
		/// </summary>
		public static DataTable GenerateInflatedTaxBracketsForCharting(decimal InflationRate, int NumberOfYears, int FilingStatusIndex, string DocumentationHeaderTemplate)
		{
			DataTable dtInflationTaxBracket = new DataTable(String.Format(DocumentationHeaderTemplate, InflationRate, GetFilingStatusText(FilingStatusIndex)));

			DataColumn dd = new DataColumn("Lowest\nTax\nBracket", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);
			dd = new DataColumn("Tax\nBracket\nTwo", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);
			dd = new DataColumn("Tax\nBracket\nThree", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);
			dd = new DataColumn("Tax\nBracket\nFour", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);
			dd = new DataColumn("Tax\nBracket\nFive", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);
			dd = new DataColumn("Highest\nTax\nBracket", typeof(decimal));
			dtInflationTaxBracket.Columns.Add(dd);

			decimal PV_LowestTaxBracket = GetBracketStartingDollarValue(FilingStatusIndex, 1);
			decimal PV_Bracket2 = GetBracketStartingDollarValue(FilingStatusIndex, 2);
			decimal PV_Bracket3 = GetBracketStartingDollarValue(FilingStatusIndex, 3);
			decimal PV_Bracket4 = GetBracketStartingDollarValue(FilingStatusIndex, 4);
			decimal PV_Bracket5 = GetBracketStartingDollarValue(FilingStatusIndex, 5);
			decimal PV_HighestTaxBracket = GetBracketStartingDollarValue(FilingStatusIndex, 6);

			for (int indexper = 0; indexper < NumberOfYears; indexper++)
			{
				DataRow dr = dtInflationTaxBracket.NewRow();
				dr[0] = PV_LowestTaxBracket;
				dr[1] = PV_Bracket2;
				dr[2] = PV_Bracket3;
				dr[3] = PV_Bracket4;
				dr[4] = PV_Bracket5;
				dr[5] = PV_HighestTaxBracket;
				dtInflationTaxBracket.Rows.Add(dr);

				PV_LowestTaxBracket *= (1 + InflationRate);
				PV_Bracket2 *= (1 + InflationRate);
				PV_Bracket3 *= (1 + InflationRate);
				PV_Bracket4 *= (1 + InflationRate);
				PV_Bracket5 *= (1 + InflationRate);
				PV_HighestTaxBracket *= (1 + InflationRate);
			}

			return dtInflationTaxBracket;

		}

		/// <summary>
		/// Returns the share of each annual payment treated as return of cost basis, rounded to
		/// three places. The Simplified path divides basis by an expected number of monthly
		/// payments and compares one year of that recovery with annual income; the General path
		/// divides basis by expected years times annual income. Zero annual income, or a
		/// non-positive expected total, returns 0.
		/// </summary>
		public static decimal GetAnnuityExclusionRatio(decimal AnnualIncome, decimal InitialCostBasis, DateTime AnnuitizeDate, DateTime OwnerDOB, DateTime SpouseDOB, bool IsQualifed, string LifeExpectancyType, bool IsFixedTerm, int TermYears)
		{
			bool SimplifiedMethodSelected = selectSimplifiedOrGeneralTaxMethod(AnnuitizeDate, IsQualifed, OwnerDOB, TermYears);
			// Slots are numbered like worksheet lines, so index 0 of each array is left unused.
			decimal[] SimplifiedMethodCalcs = new decimal[9];
			decimal[] GeneralMethodCalcs = new decimal[4];
			decimal RetVal;
			RetVal = 0;
			if (SimplifiedMethodSelected)
			{
				SimplifiedMethodCalcs[1] = AnnualIncome;
				SimplifiedMethodCalcs[2] = InitialCostBasis;
				// A fixed term gives TermYears × 12 monthly payments; otherwise lookupMultiplier
				// gives a payment count from age bands. TermYears must be positive here, since a
				// zero count makes the next decimal division throw DivideByZeroException.
				if (IsFixedTerm)
					SimplifiedMethodCalcs[3] = Convert.ToDecimal((TermYears * 12));
				else
					SimplifiedMethodCalcs[3] = Convert.ToDecimal((lookupMultiplier(AnnuitizeDate, OwnerDOB, SpouseDOB, LifeExpectancyType)));

				// Example: basis 60000 over a 10-year term is 120 payments of 500 recovery, so
				// 6000 a year; with annual income 12000 the ratio is 0.5.
				SimplifiedMethodCalcs[4] = (SimplifiedMethodCalcs[2] / SimplifiedMethodCalcs[3]);
				SimplifiedMethodCalcs[5] = 12 * SimplifiedMethodCalcs[4];
				SimplifiedMethodCalcs[6] = 0; //because we don't collect actual CostBasisRecovery
				SimplifiedMethodCalcs[7] = SimplifiedMethodCalcs[2] - SimplifiedMethodCalcs[6];
				// Caps one year's recovery at the basis still unrecovered.
				SimplifiedMethodCalcs[8] = Math.Min(SimplifiedMethodCalcs[5], SimplifiedMethodCalcs[7]);
				if (SimplifiedMethodCalcs[1] > 0)
					RetVal = Math.Round((SimplifiedMethodCalcs[8] / SimplifiedMethodCalcs[1]), 3);
				else
					RetVal = 0;
			}
			else
			{
				GeneralMethodCalcs[1] = InitialCostBasis;
				// f is the expected number of years: the fixed term, or a value from
				// LifeExpectancy.Determine939LifeExpectancy given both ages at the annuitize date.
				float f;
				if (IsFixedTerm)
					f = Convert.ToSingle(TermYears);
				else
				{
					LifeExpectancy le = new LifeExpectancy();
					// Only the exact, case-sensitive string "Joint" selects the joint life
					// expectancy; any other value uses the single one.
					if (LifeExpectancyType == "Joint")
						f = le.Determine939LifeExpectancy(true, "Client", DateDiffYears(OwnerDOB, AnnuitizeDate), DateDiffYears(SpouseDOB, AnnuitizeDate));
					else
						f = le.Determine939LifeExpectancy(false, "Client", DateDiffYears(OwnerDOB, AnnuitizeDate), DateDiffYears(SpouseDOB, AnnuitizeDate));
				}
				// Expected return is years × annual income; example, basis 100000 with 20 years at
				// 10000 gives 100000 / 200000 = 0.5.
				GeneralMethodCalcs[2] = Convert.ToDecimal(f) * AnnualIncome;
				if (GeneralMethodCalcs[2] > 0)
					RetVal = Math.Round((GeneralMethodCalcs[1] / GeneralMethodCalcs[2]), 3);
				else
					RetVal = 0;
			}
			return RetVal;
		}

		/// <summary>
		/// Returns true for the Simplified method and false for the General one. Non-qualified
		/// annuities always get General. TermYears is tested even when the annuity is not
		/// fixed-term, so its value from the caller affects the choice.
		/// </summary>
		private static bool selectSimplifiedOrGeneralTaxMethod(DateTime AnnuitizeDate, bool IsQualifed, DateTime OwnerDOB, int TermYears)
		{
			int AgeAtAnnuitizeDate = DateDiffYears(OwnerDOB, AnnuitizeDate);
			bool SimplifiedMethodSelected = true;
			// Dates after 18 Nov 1996 use the first rule set, dates up to and including that day
			// use the second.
			if (AnnuitizeDate > new DateTime(1996, 11, 18))
			{
				if (IsQualifed)
				{
					// Reaching the second test means age is at least 75 and TermYears at least 5,
					// which satisfies its right-hand part, so those cases get General. Example:
					// qualified, age 76, TermYears 0 gives Simplified.
					if (AgeAtAnnuitizeDate < 75 || TermYears < 5)
						SimplifiedMethodSelected = true;
					else if (AnnuitizeDate < new DateTime(1996, 11, 19) && AnnuitizeDate > new DateTime(1986, 7, 1) || (AgeAtAnnuitizeDate >= 75 && TermYears >= 5))
						SimplifiedMethodSelected = false;
					else
						SimplifiedMethodSelected = true;
				}
				else
					SimplifiedMethodSelected = false;
			}
			else
			{
				if (IsQualifed)
				{
					// Before the cutoff, a qualified annuity starting after 1 Jul 1996, or one
					// with age 75+ and a term of 5+ years, uses General.
					if (AnnuitizeDate > new DateTime(1996, 7, 1) || (AgeAtAnnuitizeDate >= 75 && TermYears >= 5))
						SimplifiedMethodSelected = false;
					else
						SimplifiedMethodSelected = true;
				}
				else
					SimplifiedMethodSelected = false;
			}
			return SimplifiedMethodSelected;
		}

		/// <summary>
		/// Returns the expected number of monthly payments used as the Simplified method divisor,
		/// chosen from age bands and the annuitize date.
		/// </summary>
		private static int lookupMultiplier(DateTime AnnuitizeDate, DateTime OwnerDOB, DateTime SpouseDOB, string LifeExpectancyType)
		{
			int AgeAtAnnuitizeDate = DateDiffYears(OwnerDOB, AnnuitizeDate);
			int SpouseAgeAtAnnuitizeDate = DateDiffYears(SpouseDOB, AnnuitizeDate);
			int JointAge = AgeAtAnnuitizeDate + SpouseAgeAtAnnuitizeDate;
			int multiplier = 0;
			// Joint tables apply only after 31 Dec 1997 and use combined ages; example, ages 65
			// and 63 sum to 128, giving 310. A joint request with an earlier date falls to the
			// single-age table below.
			if (LifeExpectancyType == "Joint" && AnnuitizeDate > new DateTime(1997, 12, 31))
			{
				if (JointAge <= 110)
					multiplier = 410;
				else if (JointAge > 110 && JointAge <= 120)
					multiplier = 360;
				else if (JointAge > 120 && JointAge <= 130)
					multiplier = 310;
				else if (JointAge > 130 && JointAge <= 140)
					multiplier = 260;
				else
					multiplier = 210;
			}
			else
			{
				// Before 19 Nov 1996 the single-age counts are lower; example, age 62 gives 240
				// then and 260 from that date on.
				if (AnnuitizeDate < new DateTime(1996, 11, 19))
				{
					if (AgeAtAnnuitizeDate <= 55)
						multiplier = 300;
					else if (AgeAtAnnuitizeDate > 55 && AgeAtAnnuitizeDate <= 60)
						multiplier = 260;
					else if (AgeAtAnnuitizeDate > 60 && AgeAtAnnuitizeDate <= 65)
						multiplier = 240;
					else if (AgeAtAnnuitizeDate > 65 && AgeAtAnnuitizeDate <= 70)
						multiplier = 170;
					else multiplier = 120;
				}
				else if (AgeAtAnnuitizeDate <= 55)
					multiplier = 360;
				else if (AgeAtAnnuitizeDate > 55 && AgeAtAnnuitizeDate <= 60)
					multiplier = 310;
				else if (AgeAtAnnuitizeDate > 60 && AgeAtAnnuitizeDate <= 65)
					multiplier = 260;
				else if (AgeAtAnnuitizeDate > 65 && AgeAtAnnuitizeDate <= 70)
					multiplier = 210;
				else
					multiplier = 160;
			}
			return multiplier;
		}

		/// <summary>
		/// Counts whole months between the two dates, ignoring days, and divides by 12 with
		/// Math.Round's default to-even rounding. Example: March 1950 to September 2000 is 606
		/// months, 50.5, rounded to 50; January 1950 to August 2000 is 607 months, which rounds to
		/// 51.
		/// </summary>
		private static int DateDiffYears(DateTime StartDate, DateTime TargetDate)
		{
			return Convert.ToInt32(Math.Round(Convert.ToDouble(12 * (TargetDate.Year - StartDate.Year) + TargetDate.Month - StartDate.Month) / 12d, 0));
		}

		/// <summary>
		/// Builds chart rows of year, top rate as a percent and a tooltip, with rows matched to
		/// years by array index as in GenerateTaxThresholdsDocumentation.
		/// </summary>
		public static DataTable GetTopMarginalTaxBracketHistoryForCharting()
		{
			DataTable dt = new DataTable("Top Tax Brackets");
			DataColumn dc = new DataColumn("year", typeof(int));
			dt.Columns.Add(dc);
			dc = new DataColumn("value", typeof(decimal));
			dt.Columns.Add(dc);
			dc = new DataColumn("tooltip", typeof(string));
			dt.Columns.Add(dc);

			int StartingYear = HIGHEST_MARGINAL_TAX_BRACKET_STARTING_YEAR;

			for (int i = 0; i < TopTaxBracketHistory.Length; i++)
			{
				DataRow dr = dt.NewRow();
				dr[0] = StartingYear + i;
				// Rates are stored as fractions, so 0.396 becomes 39.6 for the chart axis.
				dr[1] = TopTaxBracketHistory[i] * 100;
				// Formats with the current culture; a rate 0.396 over 418400 gives "39.6% over
				// $418,400 in " followed by the year, since "#,##0.###" drops trailing zeros.
				dr[2] = String.Format("{0:#,##0.###}% over ${1:#,##0} in {2}", dr[1], TopTaxBracketIncomeThresholds[i], StartingYear + i);
				dt.Rows.Add(dr);
			}

			return dt;
		}

		/// <summary>
		/// Returns the plain mean of the top rates, every year weighted equally regardless of its
		/// threshold; the array is never empty, so ct is never zero.
		/// </summary>
		public static decimal GetTopBracketAverage()
		{
			decimal RetVal = 0;
			int ct = 0;
			foreach (decimal marginalValue in TopTaxBracketHistory)
			{

				RetVal += marginalValue;
				ct++;
			}
			return RetVal / Convert.ToDecimal(ct);
		}

		/// <summary>
		/// Returns how much other income fits under the base amount before benefits become taxable:
		/// base minus half the benefits, floored at zero. Example: index 0 with 20000 of benefits
		/// gives 25000 − 10000 = 15000. Index 3 and unknown indexes use a base of 0, so the result
		/// is 0.
		/// </summary>
		public static decimal CalculateMaxIncomeBeforeSSTaxed(int RetirementTaxFilingStatusIndex, decimal RetirementSSBenefitTotal)
		{
			decimal HalfOfBenefit = RetirementSSBenefitTotal / 2;
			decimal BaseAmount = 0;
			switch (RetirementTaxFilingStatusIndex)
			{
				case 0:
				case 2:
					BaseAmount = 25000;
					break;
				case 1:
					BaseAmount = 32000;
					break;
				case 3:
					BaseAmount = 0;
					break;
			}
			return Math.Max(0, BaseAmount - HalfOfBenefit);
		}

		public static decimal CalculateTaxableSSBenefit(decimal RetirementSSBenefitTotal, decimal RetirementOtherIncome, decimal RetirementTaxExemptInterest, int RetirementTaxFilingStatusIndex)
		{
			decimal[] WorksheetLines = new decimal[20];
			WorksheetLines[1] = RetirementSSBenefitTotal;
			WorksheetLines[2] = WorksheetLines[1] * .5M;
			WorksheetLines[3] = RetirementOtherIncome;
			WorksheetLines[4] = RetirementTaxExemptInterest;
			WorksheetLines[5] = WorksheetLines[2] + WorksheetLines[3] + WorksheetLines[4];
			WorksheetLines[6] = 0;
			WorksheetLines[7] = WorksheetLines[5] - WorksheetLines[6];
			switch (RetirementTaxFilingStatusIndex)
			{
				case 0:
				case 2:
					WorksheetLines[8] = 25000;
					break;
				case 1:
					WorksheetLines[8] = 32000;
					break;
				case 3:
					WorksheetLines[16] = WorksheetLines[7] * .85M;
					break;
			}
			if (RetirementTaxFilingStatusIndex != 3)
			{
				WorksheetLines[9] = WorksheetLines[7] - WorksheetLines[8];
				if (WorksheetLines[9] <= 0)
					return 0;

				switch (RetirementTaxFilingStatusIndex)
				{
					case 0:
					case 2:
						WorksheetLines[10] = 9000;
						break;
					case 1:
						WorksheetLines[10] = 12000;
						break;
				}
				WorksheetLines[11] = Math.Max(WorksheetLines[9] - WorksheetLines[10], 0);
				WorksheetLines[12] = Math.Min(WorksheetLines[9], WorksheetLines[10]);
				WorksheetLines[13] = WorksheetLines[12] * .5M;
				WorksheetLines[14] = Math.Min(WorksheetLines[2], WorksheetLines[13]);
				WorksheetLines[15] = Math.Max(WorksheetLines[11] * .85M, 0);
				WorksheetLines[16] = WorksheetLines[14] + WorksheetLines[15];
			}
			// The overall cap: no more than 85% of the total benefit is ever taxable.
			WorksheetLines[17] = WorksheetLines[1] * .85M;
			WorksheetLines[18] = Math.Min(WorksheetLines[16], WorksheetLines[17]);
			return WorksheetLines[18];
		}

		/// <summary>
		/// Top marginal rate as a fraction for year 1913 + index; its length sets the row count of
		/// every history table and GetLatestTaxTableYear.
		/// </summary>
		static readonly decimal[] TopTaxBracketHistory = new decimal[] { 0.07M, 0.07M, 0.07M, 0.150M, 0.67M, 0.77M, 0.73M, 0.73M, 0.73M, 0.58M, 0.435M, 0.46M, 0.250M, 0.250M, 0.250M, 0.250M, 0.24M, 0.250M, 0.250M, 0.63M, 0.63M, 0.63M, 0.63M, 0.79M, 0.79M, 0.79M, 0.79M, 0.811M, 0.81M, 0.88M, 0.88M, 0.94M, 0.94M, 0.86450M, 0.86450M, 0.82130M, 0.82130M, 0.84360M, 0.91M, 0.92M, 0.92M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.91M, 0.77M, 0.70M, 0.70M, 0.70M, 0.75250M, 0.77M, 0.71750M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.70M, 0.69125M, 0.50M, 0.50M, 0.50M, 0.50M, 0.50M, 0.385M, 0.28M, 0.28M, 0.28M, 0.31M, 0.31M, 0.396M, 0.396M, 0.396M, 0.396M, 0.396M, 0.396M, 0.396M, 0.396M, 0.391M, 0.386M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.35M, 0.396M, 0.396M, 0.396M, 0.396M, 0.396M, 0.37M, 0.37M, 0.37M, 0.37M, 0.37M };

		/// <summary>
		/// Income threshold of the top bracket, paired by index with TopTaxBracketHistory and shown
		/// in the chart tooltip.
		/// </summary>
		static readonly decimal[] TopTaxBracketIncomeThresholds = new decimal[] { 500000m, 500000m, 500000m, 2000000m, 2000000m, 1000000m, 1000000m, 1000000m, 1000000m, 200000m, 200000m, 500000m, 100000m, 100000m, 100000m, 100000m, 100000m, 100000m, 100000m, 1000000m, 1000000m, 1000000m, 1000000m, 5000000m, 5000000m, 5000000m, 5000000m, 5000000m, 5000000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 400000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 200000m, 203200m, 203200m, 215400m, 215400m, 215400m, 85600m, 109400m, 162400m, 169020m, 175250m, 90000m, 29750m, 30950m, 32450m, 82150m, 86500m, 250000m, 250000m, 256500m, 263750m, 271050m, 278450m, 283150m, 288350m, 297350m, 307050m, 311950m, 319100m, 326450m, 336550m, 349700m, 357700m, 372950m, 373650m, 379150m, 388350m, 450000m, 457600m, 464850m, 466950m, 470700m, 600000m, 600000m, 622050m, 628301m, 647850m };

		/// <summary>
		/// Lowest bracket rate as a fraction, paired by index with the other history arrays.
		/// </summary>
		static readonly decimal[] LowestTaxBracketHistory = new decimal[] { 0.01M, 0.01M, 0.01M, 0.02M, 0.02M, 0.06M, 0.04M, 0.04M, 0.04M, 0.04M, 0.03M, 0.015M, 0.01125M, 0.01125M, 0.01125M, 0.01125M, 0.00375M, 0.01125M, 0.01125M, 0.04M, 0.04M, 0.04M, 0.04M, 0.04M, 0.04M, 0.04M, 0.04M, 0.044M, 0.10M, 0.19M, 0.19M, 0.23M, 0.23M, 0.19M, 0.19M, 0.166M, 0.166M, 0.174M, 0.204M, 0.222M, 0.222M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.20M, 0.16M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.14M, 0.12M, 0.11M, 0.11M, 0.11M, 0.11M, 0.11M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.15M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.1M, 0.10M, 0.10M, 0.10M, 0.10M, 0.10M };

		/// <summary>
		/// Lowest bracket income threshold; the integer literals convert implicitly to decimal, and
		/// its length must be at least that of TopTaxBracketHistory.
		/// </summary>
		static readonly decimal[] LowestTaxBracketIncomeThresholds = new decimal[] { 20000, 20000, 20000, 20000, 2000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 2000, 2000, 2000, 2000, 2000, 2000, 2000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 3200, 3200, 3400, 3400, 3400, 3400, 3400, 3400, 3540, 3670, 3000, 29750, 30950, 32450, 34000, 35800, 36900, 38000, 39000, 40100, 41200, 42350, 43050, 43850, 6000, 12000, 14000, 14300, 14600, 15100, 15650, 16050, 16700, 16750, 17000, 17400, 17850, 18150, 18450, 18550, 18650, 19050, 19050, 19750, 19900, 20550 };
	}
}
