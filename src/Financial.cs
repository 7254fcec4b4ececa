using System;
using Microsoft.VisualBasic;

namespace IxneFen.Classes
{
    /// <summary>
    /// Static helpers for time-value-of-money calculations. Money paid out is negative and money
    /// received is positive, so a payment comes back with the opposite sign to the principal. Each
    /// decimal overload converts to double, does the work there and converts back, so decimal
    /// precision is lost in between.
    /// </summary>
    public class Financial
    {
        #region "Variables"

        /// <summary>
        /// Cap on secant steps in CalculateUpfrontNominalRate. Reaching it throws
        /// ArgumentException, which RATE catches and answers by retrying with a larger guess.
        /// </summary>
        const int FINANCIAL_MAX_ITERATIONS = 100;
        readonly static decimal FINANCIAL_ACCURACY = 0.000001M;

        /// <summary>
        /// Step counter for the IRR Newton search. Each thread has its own, so searches on two
        /// threads don't count each other's steps. IRR(double[], double) resets it to zero before
        /// each search, and the search stops when it reaches 5000.
        /// </summary>
        [ThreadStatic]
        private static int _numberOfIterations;

        #endregion

        #region "Constructors"

        public Financial()
        {
        }

        #endregion

        #region "Financial Functions"

        /// <summary>
        /// Calculates the payment for a loan based on constant payments and a constant interest rate.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="nper">The total number of payments for the loan.</param>
        /// <param name="pv">The present value, or the total amount that a series of future payments is worth now; 
        /// also known as the principal.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made. 
        /// If fv is omitted, it is assumed to be 0 (zero), that is, the future value of a loan is 0.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The payment for a loan based on constant payments and a constant interest rate.</returns>
        public static decimal PMT(decimal rate, int nper, decimal pv, decimal fv, int type)
        {
            // Convert.ToDecimal throws OverflowException when the double result is infinite, NaN
            // or outside decimal range. For example, rate 0 with nper 0 makes the double overload
            // divide by zero.
            return Convert.ToDecimal(PMT(Convert.ToDouble(rate), nper, Convert.ToDouble(pv), Convert.ToDouble(fv), type));
        }
        /// <summary>
        /// Calculates the payment for a loan based on constant payments and a constant interest rate.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="nper">The total number of payments for the loan.</param>
        /// <param name="pv">The present value, or the total amount that a series of future payments is worth now; 
        /// also known as the principal.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made. 
        /// If fv is omitted, it is assumed to be 0 (zero), that is, the future value of a loan is 0.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The payment for a loan based on constant payments and a constant interest rate.</returns>
        public static double PMT(double rate, int nper, double pv, double fv, int type)
        {
            return _calculate_pmt(rate, nper, pv, fv, type);
        }

        public static decimal PV(decimal rate, int nper, decimal pmt, decimal fv, int type)
        {
            return Convert.ToDecimal(PV(Convert.ToDouble(rate), nper, Convert.ToDouble(pmt), Convert.ToDouble(fv), type));
        }
        /// <summary>
        /// Solves pv * (1+rate)^nper + pmt * (1+rate*type) * fvifa + fv = 0 for pv. Example: rate
        /// 0.01, nper 12, pmt -88.85, fv 0, type 0 gives 88.85 * 12.6825 / 1.1268 ≈ 1000.
        /// </summary>
        public static double PV(double rate, int nper, double pmt, double fv, int type)
        {
            double present_factor = 0;
            double future_factor = 0;

            present_factor = _calculate_pvif(rate, nper);
            future_factor = _calculate_fvifa(rate, nper);

            // The factor is zero when rate is -1 and nper is above zero. Returning 0 avoids a
            // division by zero.
            if (present_factor == 0)
                return 0;
            else
                return (-fv - pmt * (1 + rate * Convert.ToDouble(type)) * future_factor) / present_factor;
        }

        /// <summary>
        /// The short FV overloads default pv to 0 and type to 1, so payments are taken at the start
        /// of each period.
        /// </summary>
        public static decimal FV(decimal rate, int nper, decimal pmt)
        {
            return Financial.FV(rate, nper, pmt, 0m, 1);
        }
        public static double FV(double rate, int nper, double pmt)
        {
            return Financial.FV(rate, nper, pmt, 0.0, 1);
        }

        public static decimal FV(decimal rate, int nper, decimal pmt, decimal pv)
        {
            return Financial.FV(rate, nper, pmt, pv, 1);
        }
        public static double FV(double rate, int nper, double pmt, double pv)
        {
            return Financial.FV(rate, nper, pmt, pv, 1);
        }

        public static decimal FV(decimal rate, int nper, decimal pmt, decimal pv, int type)
        {
            return Convert.ToDecimal(FV(Convert.ToDouble(rate), nper, Convert.ToDouble(pmt), Convert.ToDouble(pv), type));
        }
        public static double FV(double rate, int nper, double pmt, double pv, int type)
        {
            double present_factor = 0;
            double future_factor = 0;

            present_factor = _calculate_pvif(rate, nper);
            future_factor = _calculate_fvifa(rate, nper);

            // Example: rate 0.05, nper 2, pmt -100, pv 0, type 1 gives an annuity factor of 2.05.
            // Times 1.05 that is 2.1525, so FV is 215.25.
            return -(pv * present_factor + pmt * (1 + rate * Convert.ToDouble(type)) * future_factor);
        }

        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <returns>
        /// The rate of return for each of the periods for the debt.
        /// </returns>
        public static decimal RATE(int nper, decimal pmt, decimal pv)
        {
            // The short RATE overloads default fv to 0, type to 1 and the starting guess to 0.1.
            return Financial.RATE(nper, pmt, pv, 0m, 1, 0.1m);
        }
        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static double RATE(int nper, double pmt, double pv)
        {
            return Financial.RATE(nper, pmt, pv, 0.0, 1, 0.1);
        }

        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static decimal RATE(int nper, decimal pmt, decimal pv, decimal fv)
        {
            return Financial.RATE(nper, pmt, pv, fv, 1, 0.1m);
        }
        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static double RATE(int nper, double pmt, double pv, double fv)
        {
            return Financial.RATE(nper, pmt, pv, fv, 1, 0.1);
        }

        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static decimal RATE(int nper, decimal pmt, decimal pv, decimal fv, int type)
        {
            return Financial.RATE(nper, pmt, pv, fv, type, 0.1m);
        }
        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static double RATE(int nper, double pmt, double pv, double fv, int type)
        {
            return Financial.RATE(nper, pmt, pv, fv, type, 0.1);
        }

        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <param name="guess">The estimated guess for the calculation.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static decimal RATE(int nper, decimal pmt, decimal pv, decimal fv, int type, decimal guess)
        {
            return Convert.ToDecimal(Financial.RATE(nper, Convert.ToDouble(pmt), Convert.ToDouble(pv), Convert.ToDouble(fv), type, Convert.ToDouble(guess)));
        }
        /// <summary>
        /// Calculates the rate of periodic rate of return.
        /// </summary>
        /// <param name="nper">The total number of periods.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <param name="guess">The estimated guess for the calculation.</param>
        /// <returns>The rate of return for each of the periods for the debt.</returns>
        public static double RATE(int nper, double pmt, double pv, double fv, int type, double guess)
        {
            // Type 1 means payments at the start of each period; any other value is treated as end
            // of period.
            Microsoft.VisualBasic.DueDate pmtDue;
            double rateReturned = 0;
            if (type == 1)
            {
                pmtDue = DueDate.BegOfPeriod;
            }
            else
            {
                pmtDue = DueDate.EndOfPeriod;
            }
            try
            {
                rateReturned = CalculateUpfrontNominalRate(Convert.ToDouble(nper), pmt, pv, fv, pmtDue, guess);
            }
            catch (ArgumentException)
            {
                // CalculateUpfrontNominalRate signals every failure with ArgumentException. Each
                // failure retries with the guess raised by 0.1 until the guess reaches 1. An nper
                // of zero or less fails at once. A returned 0 can therefore mean either a true
                // zero rate or that no guess converged.
                if (guess < 1 && nper > 0)
                {
                    guess = guess + 0.1;
                    rateReturned = RATE(nper, pmt, pv, fv, type, guess);
                }
                else
                {
                    rateReturned = 0;
                }
            }
            return rateReturned;
        }

        /// <summary>
        /// Secant search for the rate that makes LEvalRate zero. Convergence is an absolute
        /// residual below 1e-7 in the caller's money units, so the tolerance does not scale with
        /// the size of the amounts.
        /// </summary>
        private static double CalculateUpfrontNominalRate(double numberOfPeriods, double payment, double presentValue
            , double futureValue = 0, Microsoft.VisualBasic.DueDate Due = Microsoft.VisualBasic.DueDate.EndOfPeriod, double Guess = 0.1)
        {
            if (numberOfPeriods <= 0)
            {
                throw new ArgumentException("CalculateUpfrontNominalRate: Number of periods must be greater than zero");
            }

            double estimatedRate = Guess;
            double lastResult = LEvalRate(estimatedRate, numberOfPeriods, payment, presentValue, futureValue, Due);
            // The second starting point doubles the guess when the first residual is zero or
            // negative, and halves it otherwise. With the default guess of 0.1 that is 0.2 or
            // 0.05.
            double resultRate = lastResult <= 0.0 ? estimatedRate * 2.0 : estimatedRate / 2.0;
            double Result = LEvalRate(resultRate, numberOfPeriods, payment, presentValue, futureValue, Due);
            for (int Index = 0; Index < FINANCIAL_MAX_ITERATIONS; Index++)
            {
                // Equal residuals would make the secant step divide by zero. The older point is
                // moved 1e-5 further from the newer one and re-evaluated. If the residuals still
                // match, the search gives up.
                if (Result == lastResult)
                {
                    if (resultRate > estimatedRate)
                    {
                        estimatedRate -= 1.0e-005;
                    }
                    else
                    {
                        estimatedRate -= -1.0e-005;
                    }
                    lastResult = LEvalRate(estimatedRate, numberOfPeriods, payment, presentValue, futureValue, Due);
                    if (Result == lastResult)
                    {
                        throw new ArgumentException("CalculateUpfrontNominalRate: Inputs will cause a divsion by zero");
                    }
                }

                // Secant step: the point where the line through the two latest points crosses
                // zero.
                double imgRate = resultRate - (resultRate - estimatedRate) * Result / (Result - lastResult);
                double imgResult = LEvalRate(imgRate, numberOfPeriods, payment, presentValue, futureValue, Due);
                if (Math.Abs(imgResult) < 1.0e-007)
                {
                    return imgRate;
                }
                else
                {
                    // Shift the window so the two newest points drive the next step.
                    lastResult = Result;
                    Result = imgResult;
                    estimatedRate = resultRate;
                    resultRate = imgRate;
                }
            }
            throw new ArgumentException("CalculateUpfrontNominalRate: The maximum number of iterations has been exceeded, unable to calculate rate");
        }

        /// <summary>
        /// Residual of the annuity balance, pv * (1+r)^n + pmt * r2 * ((1+r)^n - 1) / r + fv, which
        /// is zero at the correct rate. Example: NPer 2, Pmt 0, PV -100, dFv 121 gives -121 + 121 =
        /// 0 at Rate 0.1.
        /// </summary>
        private static double LEvalRate(double Rate, double NPer, double Pmt, double PV, double dFv, Microsoft.VisualBasic.DueDate Due)
        {
            // At Rate 0 the annuity factor is 0/0, so its limit NPer is used instead.
            if (Rate == 0)
            {
                return PV + Pmt * NPer + dFv;
            }
            double r1 = Math.Pow(Rate + 1.0, NPer);
            // Payments at the start of each period earn one extra period of interest.
            double r2 = Due == DueDate.EndOfPeriod ? 1.0 : 1 + Rate;
            return PV * r1 + Pmt * r2 * (r1 - 1) / Rate + dFv;
        }

        /// <summary>
        ///The NPER function calculates the number of compounding periods for a series of payments and a constant interest rate.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now; 
        /// also known as principal.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made. 
        /// If fv is omitted, it is assumed to be 0 (zero), that is, the future value of a loan is 0.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The number of periods for the debt.</returns>
        public static int NPER(decimal rate, decimal pmt, decimal pv, decimal fv, int type)
        {
            return Financial.NPER(Convert.ToDouble(rate), Convert.ToDouble(pmt), Convert.ToDouble(pv), Convert.ToDouble(fv), type);
        }
        /// <summary>
        /// The NPER function calculates the number of compounding periods for a series of payments and a constant interest rate.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="pmt">The periodic payment that must payable each period to the end of the term.</param>
        /// <param name="pv">The total amount that a series of future payments is worth now; 
        /// also known as principal.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made. 
        /// If fv is omitted, it is assumed to be 0 (zero), that is, the future value of a loan is 0.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The number of periods for the debt.</returns>
        public static int NPER(double rate, double pmt, double pv, double fv, int type)
        {
            double numerator = 0;
            int periods = 0;

            //If rate = 0, use simpler formula.
            if (rate == 0 && pmt != 0)
            {
                // With no interest the balance changes by pmt each period. Example: pv 1200, fv 0,
                // pmt -100 gives 12.
                periods = Convert.ToInt32((-(fv + pv) / pmt));
            }
            else
            {
                // Negative rates, and a zero rate with a zero payment, return 0.
                if (rate <= 0)
                {
                    return 0;
                }
                // This is the value (1+rate)^n must reach. Example: rate 0.01, pmt -88.85, pv
                // 1000, fv 0, type 0 gives -88.85 / -78.85 ≈ 1.1268, and log(1.1268) / log(1.01) ≈
                // 12.
                numerator = (pmt * (1 + rate * type) - fv * rate) / (pv * rate + pmt * (1 + rate * type));
                // A ratio of zero or less has no logarithm, so 0 is returned.
                if (numerator <= 0)
                {
                    return 0;
                }
                periods = Convert.ToInt32((Math.Log10(numerator) / Math.Log10(1 + rate)));
            }

            return periods;
        }

        public static decimal LOC_OnSinglePayment(decimal SinglePayment, decimal AnnualROR, int Years, int PeriodsPerYear)
        {
            return Convert.ToDecimal(LOC_OnSinglePayment(Convert.ToDouble(SinglePayment), Convert.ToDouble(AnnualROR), Years, PeriodsPerYear));
        }
        /// <summary>
        /// Returns only the interest earned on a single payment, compounded for Years *
        /// PeriodsPerYear periods at AnnualROR / PeriodsPerYear; the payment itself is not
        /// included. Example: 1000 at 0.12 for 1 year with 12 periods gives 1000 * (1.01^12 - 1) ≈
        /// 126.83. Years of zero or less gives 0.
        /// </summary>
        public static double LOC_OnSinglePayment(double SinglePayment, double AnnualROR, int Years, int PeriodsPerYear)
        {
            double Result = 0;
            try
            {
                double ActualIntRate = 0, Int = 0;

                // Zero or negative periods per year are treated as yearly compounding, which also
                // avoids a division by zero.
                if (PeriodsPerYear <= 0)
                {
                    PeriodsPerYear = 1;
                }
                ActualIntRate = AnnualROR / (Convert.ToDouble(PeriodsPerYear));
                for (int Period = 0; Period < ((Years * PeriodsPerYear)); Period++)
                {
                    // Interest accrues on the payment plus all interest so far, so the growth is
                    // compound.
                    Int = (SinglePayment + Result) * ActualIntRate;
                    Result = Result + Int;
                }
            }
            catch (Exception)
            {
                Result = 0;
            }
            return Result;
        }

        /// <summary>
        /// Finds the Power of x raised to y.
        /// </summary>
        /// <param name="x">The base value.</param>
        /// <param name="y">The exponent.</param>
        /// <returns></returns>
        public static decimal Pow(decimal x, decimal y)
        {
            // The work goes through double, so digits beyond double precision are lost.
            // OverflowException is thrown when the result is NaN (negative x with a fractional y)
            // or outside decimal range.
            return Convert.ToDecimal(Math.Pow(Convert.ToDouble(x), Convert.ToDouble(y)));
        }
        /// <summary>
        /// Finds the Power of x raised to y.
        /// </summary>
        /// <param name="x">The base value.</param>
        /// <param name="y">The exponent.</param>
        /// <returns></returns>
        public static decimal Pow(decimal x, int y)
        {
            return Convert.ToDecimal(Math.Pow(Convert.ToDouble(x), Convert.ToDouble(y)));
        }
        /// <summary>
        /// Finds the Power of x raised to y.
        /// </summary>
        /// <param name="x">The base value.</param>
        /// <param name="y">The exponent.</param>
        /// <returns></returns>
        public static double Pow(double x, double y)
        {
            return Math.Pow(x, y);
        }
        /// <summary>
        /// Finds the Power of x raised to y.
        /// </summary>
        /// <param name="x">The base value.</param>
        /// <param name="y">The exponent.</param>
        /// <returns></returns>
        public static double Pow(double x, int y)
        {
            return Math.Pow(x, Convert.ToDouble(y));
        }

        /// <summary>
        /// Any failure, including null input or a result that does not fit a decimal, comes back as
        /// 0.
        /// </summary>
        public static decimal IRR(decimal[] cashFlows)
        {
            try
            {
                double[] dblAry = new double[cashFlows.Length];
                for (int i = 0; i < cashFlows.Length; i++)
                {
                    dblAry[i] = Convert.ToDouble(cashFlows[i]);
                }
                return Convert.ToDecimal(Financial.IRR(dblAry));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// cashFlows must not be null here.
        /// </summary>
        public static double IRR(double[] cashFlows)
        {
            // The starting guess treats the flows as an annuity. The negative flows are averaged
            // over Length - 1 periods as the payment, the last flow is the future value and timing
            // is start of period. RATE then gives the rate that seeds the Newton search.
            double est_payment_amt = 0;
            double payment_amount_total = 0;
            foreach (double pmt in cashFlows)
            {
                if (pmt < 0)
                {
                    payment_amount_total += pmt;
                }
            }
            // With fewer than two flows the guess is 0, and IRR then returns 0 anyway.
            if (cashFlows.Length < 2)
            {
                est_payment_amt = 0;
            }
            else
            {
                est_payment_amt = payment_amount_total / (cashFlows.Length - 1);
                est_payment_amt = RATE(cashFlows.Length - 1, est_payment_amt, 0.0, cashFlows[cashFlows.Length - 1], 1);
            }

            return Financial.IRR(cashFlows, est_payment_amt);
        }

        public static decimal IRR(decimal[] cashFlows, decimal initialguess)
        {
            try
            {
                double[] dblAry = new double[cashFlows.Length];
                for (int i = 0; i < cashFlows.Length; i++)
                {
                    dblAry[i] = Convert.ToDouble(cashFlows[i]);
                }
                return Convert.ToDecimal(Financial.IRR(dblAry, Convert.ToDouble(initialguess)));
            }
            catch
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Newton search on the net present value. It returns 0 when there are fewer than two
        /// flows, when the first flow is positive, when the search fails or throws, or when the
        /// result is above 1 (100% per period). So 0 also stands for no answer.
        /// </summary>
        public static double IRR(double[] cashFlows, double initialguess)
        {
            double est_irr; // Estimated internal rate of return

            _numberOfIterations = 0;

            try
            {
                if (cashFlows.Length < 2 ||
                    cashFlows[0] > 0)
                {
                    est_irr = 0;
                }
                else
                {
                    // A rate of -1 makes 1 + rate zero in every discount term, so that guess is
                    // replaced by 0.05.
                    if (initialguess == -1)
                        initialguess = 0.05;

                    est_irr = DoNewtonRapshonCalculation(cashFlows, initialguess);

                    if (est_irr > 1)
                        est_irr = 0;
                }
            }
            catch
            {
                est_irr = 0;
            }

            return est_irr;
        }

        /// <summary>
        /// Each call is one Newton step, r - NPV(r) / NPV'(r). Steps nest by recursion, one stack
        /// frame each. They stop when NPV is within 1e-5 of zero or after 5000 calls in total, in
        /// which case 0 is returned.
        /// </summary>
        private static double DoNewtonRapshonCalculation(double[] cashFlows, double estimatedReturn)
        {

            _numberOfIterations++;

            double tempChangeInIRR = SumOfIRRPolynomial(cashFlows, estimatedReturn);

            double newEstimatedReturn = estimatedReturn - (tempChangeInIRR / IRRDerivativeSum(cashFlows, estimatedReturn));

            while (HasConverged(cashFlows, newEstimatedReturn) == false && 5000 != _numberOfIterations)
            {
                newEstimatedReturn = DoNewtonRapshonCalculation(cashFlows, newEstimatedReturn);
            }

            if (_numberOfIterations >= 5000)
            {
                return 0;
            }

            return newEstimatedReturn;
        }

        /// <summary>
        /// Net present value at the given rate, with flow i discounted by (1+rate)^i. Example:
        /// flows -100, 110 at rate 0.1 give -100 + 110 / 1.1 = 0, so 0.1 is their IRR. Returns 0
        /// when the rate is out of bounds.
        /// </summary>
        private static double SumOfIRRPolynomial(double[] cashFlows, double estimatedReturnRate)
        {
            double polySum = 0;

            try
            {
                if (IsValidIterationBounds(estimatedReturnRate))
                {
                    for (int i = 0; i < cashFlows.Length; i++)
                    {
                        polySum = polySum + (cashFlows[i] / Pow((1 + estimatedReturnRate), i));
                    }
                }
            }
            catch
            {
            }
            return polySum;
        }

        /// <summary>
        /// Derivative of the net present value: -sum of i * flow / (1+rate)^(i+1). The first flow
        /// has i = 0 and drops out, so the loop starts at 1. Example: flows -100, 110 at rate 0.1
        /// give -110 / 1.21 ≈ -90.91.
        /// </summary>
        private static double IRRDerivativeSum(double[] cashFlows, double estimatedReturnRate)
        {
            double DerivativeSum = 0;

            try
            {
                if (IsValidIterationBounds(estimatedReturnRate))
                {
                    for (int i = 1; i < cashFlows.Length; i++)
                    {
                        DerivativeSum = DerivativeSum + ((cashFlows[i] * i) / Pow((1 + estimatedReturnRate), (i + 1)));
                    }
                }
            }
            catch
            {
            }

            return (DerivativeSum * (-1));
        }

        private static bool HasConverged(double[] cashFlows, double estimatedReturnRate)
        {
            // The 1e-5 tolerance is absolute, in cash-flow units. A rate out of bounds gives a sum
            // of 0 but is no answer.
            if (IsValidIterationBounds(estimatedReturnRate) && Math.Abs(SumOfIRRPolynomial(cashFlows, estimatedReturnRate)) <= 1e-5)
                return true;

            return false;
        }

        /// <summary>
        /// Rejects -1, where 1 + rate is zero, and rates outside int range.
        /// </summary>
        private static bool IsValidIterationBounds(double estimatedReturnRate)
        {
            if (estimatedReturnRate != -1 &&
                estimatedReturnRate < Int32.MaxValue &&
                estimatedReturnRate > Int32.MinValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the present value interest factor.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="nper">The payment periods for the loan.</param>
        /// <returns>The present value interest factor.</returns>
        private static double _calculate_pvif(double rate, int nper)
        {

            // Growth factor (1+rate)^nper, which callers multiply by pv. Example: rate 0.05, nper
            // 2 gives 1.1025.
            return Math.Pow((1 + rate), Convert.ToDouble(nper));
        }
        /// <summary>
        /// Calculates the future value interest payments annuity factor.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="nper">The total number of payments for the loan.</param>
        /// <returns>The future value interest payments annuity factor.</returns>
        private static double _calculate_fvifa(double rate, int nper)
        {

            // At rate 0 the formula is 0/0, so its limit nper is used. Example: rate 0.05, nper 2
            // gives (1.1025 - 1) / 0.05 = 2.05.
            if (rate == 0)
                return Convert.ToDouble(nper);
            return (Math.Pow(1 + rate, Convert.ToDouble(nper)) - 1) / rate;
        }
        /// <summary>
        /// Calculates the interest part of the payment for the specified period. 
        /// </summary>
        /// <param name="pv">The present value, or the total amount that a series of future payments is worth now; 
        /// also known as the principal.</param>
        /// <param name="pmt">The fixed payment that is made each period and cannot change over the life 
        /// of the annuity.</param>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="per">The period for which you want to find the interest payment between 1 and the total 
        /// number of periods.</param>
        /// <returns></returns>
        private static double _calculate_interest_part(double pv, double pmt, double rate, int per)
        {
            return -(pv * Math.Pow((1 + rate), Convert.ToDouble(per)) * rate + pmt * (Math.Pow(1 + rate, Convert.ToDouble(per)) - 1));
        }
        /// <summary>
        /// Calculates the payment for a loan based on constant payments and a constant interest rate.
        /// </summary>
        /// <param name="rate">The interest rate for the loan.</param>
        /// <param name="nper">The total number of payments for the loan.</param>
        /// <param name="pv">The present value, or the total amount that a series of future payments is worth now; 
        /// also known as the principal.</param>
        /// <param name="fv">The future value, or a cash balance you want to attain after the last payment is made. 
        /// If fv is omitted, it is assumed to be 0 (zero), that is, the future value of a loan is 0.</param>
        /// <param name="type">The number 0 or 1 and indicates when payments are due.</param>
        /// <returns>The payment for a loan based on constant payments and a constant interest rate.</returns>
        private static double _calculate_pmt(double rate, int nper, double pv, double fv, int type)
        {
            double present_factor = 0;
            double future_factor = 0;

            present_factor = _calculate_pvif(rate, nper);
            future_factor = _calculate_fvifa(rate, nper);

            // Example: rate 0.01, nper 12, pv 1000, fv 0, type 0 gives factors 1.1268 and 12.6825,
            // so -1126.83 / 12.6825 ≈ -88.85. With rate 0 this reduces to -(pv + fv) / nper.
            return (-pv * present_factor - fv) / ((1 + rate * Convert.ToDouble(type)) * future_factor);
        }

        #endregion
    }
}
