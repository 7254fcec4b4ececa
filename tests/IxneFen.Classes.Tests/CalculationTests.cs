/*
 * Tests that pin worked figures for the Financial, TaxEstimator, HistoryOfInflation and
 * MarketHistory classes in IxneFen.Classes. Each test builds its inputs inline and asserts exact
 * or rounded results, so a change to a bracket table or a formula shows up as a specific mismatch.
 * The tests share no state; each MarketHistory test makes its own instances, and one test runs IRR
 * on two threads at once.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using IxneFen.Classes;
using Xunit;

namespace IxneFen.Classes.Tests
{
    public class FinancialTests
    {
        [Fact]
        public void TimeValueOfMoneyFunctionsAgree()
        {
            // The payment comes out negative for a positive present value, and the next lines feed
            // it back into PV, RATE and NPER to recover 1000, 0.01 and 12.
            double pmt = Financial.PMT(0.01, 12, 1000, 0, 0);
            Assert.Equal(-88.85, pmt, 2);
            Assert.Equal(1000, Financial.PV(0.01, 12, pmt, 0, 0), 6);
            Assert.Equal(0.01, Financial.RATE(12, pmt, 1000, 0, 0), 6);
            Assert.Equal(12, Financial.NPER(0.01, pmt, 1000, 0, 0));
            // 215.25 is 110.25 + 105, so with these arguments each payment earns interest in the
            // period it is paid.
            Assert.Equal(215.25m, Math.Round(Financial.FV(0.05m, 2, -100m), 2));
            // At a zero rate the payment is simply -1200 / 12.
            Assert.Equal(-100, Financial.PMT(0.0, 12, 1200, 0, 0), 6);
            Assert.Equal(12, Financial.NPER(0.0, -100, 1200, 0, 0));
            // A negative rate gives 0 periods here rather than an answer.
            Assert.Equal(0, Financial.NPER(-0.01, -100.0, 1200, 0, 0));
            // Zero periods with a decimal zero rate throws OverflowException instead of returning
            // a value.
            Assert.Throws<OverflowException>(() => Financial.PMT(0m, 0, 1000m, 0m, 0));
        }

        [Fact]
        public void RateRetriesWithLargerGuessesAndGivesZeroWithoutPeriods()
        {
            // Zero periods yields 0 rather than a search result.
            Assert.Equal(0, Financial.RATE(0, -100.0, 1000.0, 0.0, 0));
            // A present value of -1 growing to 1.1 in one period gives a rate of 0.10.
            Assert.Equal(0.10m, Math.Round(Financial.RATE(1, 0m, -1m, 1.1m, 0), 6));
        }

        [Fact]
        public void IrrFindsTheRateAndRefusesFlowsStartingWithIncome()
        {
            // -100 then 110 is a 10% return after one period.
            Assert.Equal(0.1, Financial.IRR(new[] { -100.0, 110.0 }), 5);
            // A 1000 outlay paying 100 a year and 1100 at the end returns exactly 10%.
            Assert.Equal(0.1m, Math.Round(Financial.IRR(new[] { -1000m, 100m, 100m, 1100m }), 5));
            // Flows that start with income, or hold a single flow, both give 0.
            Assert.Equal(0, Financial.IRR(new[] { 100.0, -110.0 }));
            Assert.Equal(0, Financial.IRR(new[] { -100.0 }));
        }

        [Fact]
        public void IrrSearchesOnTwoThreadsAtOnceCountOnlyTheirOwnSteps()
        {
            // No rate that the search reaches fits these flows, so each search takes all 5000 steps.
            Task<bool> noAnswer = Task.Run(() => Enumerable.Range(0, 100).All(i => Financial.IRR(new[] { -7.0, 4, 8, -6 }, 0.2) == 0));
            // The main thread keeps solving an easy case for as long as the background searches
            // run, so any sharing of step counts between threads would show as a wrong answer on
            // one side.
            while (!noAnswer.IsCompleted)
                Assert.Equal(0.1, Financial.IRR(new[] { -100.0, 110.0 }, 0.9), 6);
            Assert.True(noAnswer.Result);
        }

        [Fact]
        public void SinglePaymentGrowsByCompoundInterestAndPowersWork()
        {
            // 210 is the interest alone: 1000 × 1.1² − 1000.
            Assert.Equal(210, Financial.LOC_OnSinglePayment(1000, 0.1, 2, 1), 6);
            Assert.Equal(Financial.LOC_OnSinglePayment(1000, 0.1, 2, 1), Financial.LOC_OnSinglePayment(1000, 0.1, 2, 0));
            Assert.Equal(1.1025m, Financial.Pow(1.05m, 2));
            // A negative base with a fractional exponent has no real result and throws
            // OverflowException.
            Assert.Throws<OverflowException>(() => Financial.Pow(-8m, 0.5m));
        }
    }

    public class TaxEstimatorTests
    {
        [Fact]
        public void TaxAmountsFollowTheBrackets()
        {
            // 1027.50 is 10% of 10275, and 4807.50 adds 12% of the 31500 above that.
            Assert.Equal(1027.50m, TaxEstimator.GetIncomeTaxAmount(10275m, 0));
            Assert.Equal(4807.50m, TaxEstimator.GetIncomeTaxAmount(41775m, 0));
            Assert.Equal(0.22m, TaxEstimator.GetMarginalTaxBracket(50000m, 0));
            // Status 1 at 83550, twice 41775, pays twice 4807.50, so its brackets here are the
            // status 0 ones doubled.
            Assert.Equal(9615m, TaxEstimator.GetIncomeTaxAmount(83550m, 1));
            Assert.Equal(TaxEstimator.GetIncomeTaxAmount(100000m, 1) / 100000m, TaxEstimator.GetEffectiveTaxRate(100000m, TaxEstimator.GetIncomeTaxAmount(100000m, 1)));
            // Zero income gives a 0 effective rate instead of dividing by zero.
            Assert.Equal(0m, TaxEstimator.GetEffectiveTaxRate(0m, 10m));
            Assert.True(TaxEstimator.GetIncomeTaxAmount2017(50000m, 0) > 0m);
        }

        [Fact]
        public void TaxNeverFallsWhenIncomeCrossesABracket()
        {
            for (int status = 0; status <= 4; status++)
                for (int bracket = 1; bracket <= 6; bracket++)
                {
                    decimal start = TaxEstimator.GetBracketStartingDollarValue(status, bracket);
                    // A bracket starting at 0 has no lower side to compare, so it is skipped.
                    if (start > 0)
                    {
                        // One cent more income must never lower the tax, whatever the status.
                        Assert.True(TaxEstimator.GetIncomeTaxAmount(start + 0.01m, status) >= TaxEstimator.GetIncomeTaxAmount(start, status), "status " + status + " at " + start);
                        // On both sides of the start, the marginal rate is the rate at which the tax grows.
                        foreach (decimal from in new[] { start - 100m, start + 1m })
                            Assert.True(TaxEstimator.GetMarginalTaxBracket(from, status) == (TaxEstimator.GetIncomeTaxAmount(from + 100m, status) - TaxEstimator.GetIncomeTaxAmount(from, status)) / 100m, "status " + status + " at " + from);
                    }
                }
            Assert.Equal(1979m, TaxEstimator.GetIncomeTaxAmount(9850m, 4));
            // The 3600 between the two incomes adds 1260 of tax, a 35% rate.
            Assert.Equal(3239m, TaxEstimator.GetIncomeTaxAmount(13450m, 4));
        }

        [Fact]
        public void StandardDeductionCountsSeniorsAndEstateTaxUsesItsBrackets()
        {
            Assert.Equal(12950, TaxEstimator.GetStandardDeduction(0, 40, 0));
            // Age 65 adds 1750 to the 12950 base.
            Assert.Equal(14700, TaxEstimator.GetStandardDeduction(0, 65, 0));
            // 28700 is 2 × 12950 plus 1400 for each spouse aged 65 or more.
            Assert.Equal(28700, TaxEstimator.GetStandardDeduction(1, 70, 66));
            Assert.Equal(0, TaxEstimator.GetStandardDeduction(4, 70, 70));
            // The lowest estate bracket takes 10%.
            Assert.Equal(260m, TaxEstimator.GetEstimatedEstateTaxAmount(2600m));
            // 14000 is 1250 above 12750, taxed at 37% on top of 3075.50.
            Assert.Equal(3075.50m + 0.37m * 1250m, TaxEstimator.GetEstimatedEstateTaxAmount(14000m));
            // The unified credit equals the tax on an 11400000 estate.
            Assert.Equal(TaxEstimator.GetEstimatedEstateTaxAmount(11400000m), TaxEstimator.GetAnnualEstateUnifiedCreditAmount());
            Assert.Equal("Head of Household", TaxEstimator.GetFilingStatusText(3));
        }

        [Fact]
        public void DataTablesHaveARowPerYear()
        {
            DataTable history = TaxEstimator.GetTopMarginalTaxBracketHistoryForCharting();
            // The history has one row for each year from the initial to the latest inclusive.
            Assert.Equal(TaxEstimator.GetLatestTaxTableYear - TaxEstimator.GetInitialTaxTableYear + 1, history.Rows.Count);
            Assert.Equal(1913, history.Rows[0]["year"]);
            Assert.True(TaxEstimator.GenerateGovernmentInterventionGridData().Rows.Count > 0);
            Assert.True(TaxEstimator.GenerateTaxThresholdsDocumentation().Rows.Count > 0);
            Assert.True(TaxEstimator.GenerateInflatedTaxBracketsForCharting(0.03m, 10, 0, "{0}").Rows.Count > 0);
        }

        [Fact]
        public void SocialSecurityIsTaxedAboveTheBaseAmountUpTo85Percent()
        {
            // 15000 is 25000 less half of the 20000 benefit.
            Assert.Equal(15000m, TaxEstimator.CalculateMaxIncomeBeforeSSTaxed(0, 20000m));
            // Half the benefit plus 10000 is 20000, under the base, so nothing is taxed.
            Assert.Equal(0m, TaxEstimator.CalculateTaxableSSBenefit(20000m, 10000m, 0m, 0));
            // Half the benefit plus 20000 is 30000; half of the 5000 excess is 2500.
            Assert.Equal(2500m, TaxEstimator.CalculateTaxableSSBenefit(20000m, 20000m, 0m, 0));
            // A very high income reaches the cap of 85% of the benefit.
            Assert.Equal(17000m, TaxEstimator.CalculateTaxableSSBenefit(20000m, 200000m, 0m, 1));
            Assert.Equal(8500m, TaxEstimator.CalculateTaxableSSBenefit(20000m, 0m, 0m, 3));
        }

        [Fact]
        public void AnnuityExclusionRatioUsesTheSimplifiedMethodOrTheGeneralRule()
        {
            // Qualified, age 60: Simplified Method, 310 months. 100000 / 310 * 12 / 12000.
            Assert.Equal(0.323m, TaxEstimator.GetAnnuityExclusionRatio(12000m, 100000m, new DateTime(2020, 1, 1), new DateTime(1960, 1, 1), new DateTime(1960, 1, 1), true, "Single", false, 0));
            // Non-qualified, age 65: General Rule with the one-life multiple 20.0 years.
            Assert.Equal(0.417m, TaxEstimator.GetAnnuityExclusionRatio(12000m, 100000m, new DateTime(2020, 1, 1), new DateTime(1955, 1, 1), new DateTime(1960, 1, 1), false, "Single", false, 0));
            // Joint: the younger spouse at 60 gives 24.2 years.
            Assert.Equal(0.344m, TaxEstimator.GetAnnuityExclusionRatio(12000m, 100000m, new DateTime(2020, 1, 1), new DateTime(1955, 1, 1), new DateTime(1960, 1, 1), false, "Joint", false, 0));
            // Fixed term: ten years.
            Assert.Equal(0.833m, TaxEstimator.GetAnnuityExclusionRatio(12000m, 100000m, new DateTime(2020, 1, 1), new DateTime(1955, 1, 1), new DateTime(1960, 1, 1), false, "Single", true, 10));
            // A zero annual payment gives a 0 ratio rather than dividing by zero.
            Assert.Equal(0m, TaxEstimator.GetAnnuityExclusionRatio(0m, 100000m, new DateTime(2020, 1, 1), new DateTime(1960, 1, 1), new DateTime(1960, 1, 1), true, "Single", false, 0));
        }
    }

    public class HistoryTests
    {
        [Fact]
        public void InflationAveragesOverAnyOrderOfIndexes()
        {
            HistoryOfInflation history = new HistoryOfInflation();
            Assert.Equal(1914, history.InflationDataBeginYear);
            // Index 0 is 1914, so index 2 is 1916.
            Assert.Equal(1916, history.GetYearByIndex(2));
            Assert.Equal(history.InflationDataEndYear - 1914 + 1, history.HistoryOfInflationDataView.Count);
            Assert.Equal(1.0m, history.GetAverageInflationByIndex(0, 1));
            // The average is the same whichever index comes first.
            Assert.Equal(history.GetAverageInflationByIndex(0, 3), history.GetAverageInflationByIndex(3, 0));
            Assert.Equal(6.825m, history.GetAverageInflationByIndex(0, 3));
        }

        [Fact]
        public void MarketStatisticsCoverTheValidatedYears()
        {
            MarketHistory market = new MarketHistory();
            // False means the requested years needed no adjusting.
            Assert.False(market.CalculateStatistics("DJIA", 1929, 1930));
            Assert.Equal(2, market.NumberOfYearsSelected);
            Assert.Equal((-.1717m - .3377m) / 2, market.AverageROR);
            // One dollar grows by the product of (1 + return) over the selected years.
            Assert.Equal((1 - .1717m) * (1 - .3377m), market.OneDollarInvestedEquals);
            // Over two years the effective rate is the square root of that growth less one.
            Assert.Equal(Math.Round((decimal)Math.Sqrt((double)market.OneDollarInvestedEquals) - 1, 4), Math.Round(market.EffectiveROR, 4));
            Assert.Equal(new[] { -.1717m, -.3377m }, market.SelectedMarketReturnList);
            Assert.Equal(2, market.SelectedMarketReturnDataView.Count);

            // True reports that the years were pulled into the series' range.
            Assert.True(market.CalculateStatistics("DJIA", 1900, 3000));
            Assert.Equal(1929, market.ValidatedStartingYear);
            Assert.Equal(market.GetEndingYear("DJIA"), market.ValidatedEndingYear);
            // A start after the series is pulled back to its last year.
            Assert.True(market.CalculateStatistics("DJIA", 3000, 3000));
            Assert.Equal(market.GetEndingYear("DJIA"), market.ValidatedStartingYear);
            Assert.Equal(1, market.NumberOfYearsSelected);
            // Lowercase "djia" is not accepted as an index key and throws.
            Assert.Throws<Exception>(() => market.GetStartingYear("djia"));
            Assert.Equal("Dow Jones Industrials", market.MHIndexList[0].ToString());
            // The list entry itself can be passed in place of its key.
            Assert.Equal(1929, market.GetStartingYear(market.MHIndexList[0]));
        }

        [Fact]
        public void MarketLimitsApplyInOrderAndDividendsAreAddedBack()
        {
            MarketHistory market = new MarketHistory();
            // With every limit switched on, the 1933 return is brought down to 0.03, while
            // AverageRORA still gives .6669.
            market.CalculateStatistics("DJIA", 1933, 1933, true, true, true, true, true, 0m, 0.5m, 0.06m, 0.02m, 0.01m);
            Assert.Equal(0.03m, market.SelectedMarketReturnList[0]);
            Assert.Equal(.6669m, market.AverageRORA);

            // With only the first and fifth flags and 0.01 as the last limit, the 1931 return
            // becomes -0.01.
            market.CalculateStatistics("DJIA", 1931, 1931, true, false, false, false, true, 0m, 0m, 0m, 0m, 0.01m);
            Assert.Equal(-0.01m, market.SelectedMarketReturnList[0]);

            MarketHistory total = new MarketHistory();
            total.CalculateStatistics("SP500T", 2000, 2000);
            MarketHistory price = new MarketHistory();
            price.CalculateStatistics("SP500P", 2000, 2000);
            Assert.NotEqual(price.AverageROR, total.AverageROR);
            // The final true makes the total-return series match the price series in AverageROR
            // while their AverageRORA values still differ.
            total.CalculateStatistics("SP500T", 2000, 2000, false, false, false, false, false, 0m, 0m, 0m, 0m, 0m, true);
            Assert.Equal(price.AverageROR, total.AverageROR);
            Assert.NotEqual(price.AverageRORA, total.AverageRORA);
        }
    }
}
