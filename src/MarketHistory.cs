/*
 * Stores year-by-year figures for nine market and bond series in fixed arrays and turns a chosen
 * span of years of one series into summary statistics and a per-year table. Each array starts at
 * the year held in its matching constant, so element i belongs to that year plus i, and the last
 * year comes from the array length. GetStartingYear and GetEndingYear report a series' span by
 * key. CalculateStatistics clamps the requested span to that range, applies optional floor,
 * participation, ceiling, spread and fee rules year by year, and compounds both the adjusted and
 * the unadjusted returns. Its results go into instance fields, a list and a DataTable that each
 * call overwrites, so the read-only properties show only the latest calculation and hold defaults
 * before the first one.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace IxneFen.Classes {
    public class MarketHistory {
        /// <summary>
        /// Year of index 0 in the matching array. GetStartingYear, GetEndingYear and
        /// CalculateStatistics all convert between years and array positions by adding or
        /// subtracting these values, so inserting a year at the front of an array means lowering
        /// its constant by one.
        /// </summary>
        private const int DJIA_STARTING_YEAR = 1929;
        private const int SP500PRICE_STARTING_YEAR = 1936;
        /// <summary>
        /// Same value as the price series because CalculateStatistics reads both S&amp;P 500 arrays
        /// with the same index i. The two arrays must keep the same start year and length.
        /// </summary>
        private const int SP500TOTAL_STARTING_YEAR = 1936;
        private const int R2000_STARTING_YEAR = 1994;
        private const int NASDAQ_STARTING_YEAR = 1980;
        private const int MSCIW_STARTING_YEAR = 1970;
        private const int MUNI20_STARTING_YEAR = 1953;
        private const int GOVT10_STARTING_YEAR = 1955;
        private const int CORP30_STARTING_YEAR = 1919;

        /// <summary>
        /// Span actually used by the last CalculateStatistics call, after clamping to the series
        /// range. Zero until that method runs.
        /// </summary>
        private int validatedStartingYear;
        private int validatedEndingYear;
        /// <summary>
        /// Count of years processed by the last calculation, equal to validatedEndingYear -
        /// validatedStartingYear + 1.
        /// </summary>
        private int numberOfYearsSelected;
        /// <summary>
        /// Computed from the adjusted returns, after floor, participation, ceiling, spread, fee and
        /// any dividend add-on: arithmetic mean, compound annual rate, and the growth of one dollar
        /// over the span.
        /// </summary>
        private decimal averageROR;
        private decimal effectiveROR;
        private decimal oneDollarInvestedEquals;
        /// <summary>
        /// The same three results computed from the unadjusted market return of each year. For
        /// SP500T these always include the dividend portion.
        /// </summary>
        private decimal averageRORA;
        private decimal effectiveRORA;
        private decimal oneDollarInvestedEqualsA;
        /// <summary>
        /// Adjusted return for each processed year, in year order. Cleared and refilled by each
        /// CalculateStatistics call.
        /// </summary>
        private List<decimal> selectedMarketReturnList;
        /// <summary>
        /// Per-year grid built by initdtReturns. Its rows are replaced on each calculation and
        /// exposed through SelectedMarketReturnDataView.
        /// </summary>
        private DataTable selectedMarketReturnDataTable;

        #region Properties

        public int ValidatedStartingYear {
            get { return validatedStartingYear; }
        }

        public int ValidatedEndingYear {
            get { return validatedEndingYear; }
        }

        public int NumberOfYearsSelected {
            get { return numberOfYearsSelected; }
        }

        /// <summary>
        /// Plain mean of the adjusted yearly returns from the last calculation, not compounded.
        /// </summary>
        public decimal AverageROR {
            get { return averageROR; }
        }

        /// <summary>
        /// Compound annual rate that turns one dollar into OneDollarInvestedEquals over the
        /// selected number of years.
        /// </summary>
        public decimal EffectiveROR {
            get { return effectiveROR; }
        }

        public decimal OneDollarInvestedEquals {
            get { return oneDollarInvestedEquals; }
        }

        public decimal AverageRORA {
            get { return averageRORA; }
        }

        public decimal EffectiveRORA {
            get { return effectiveRORA; }
        }

        public decimal OneDollarInvestedEqualsA {
            get { return oneDollarInvestedEqualsA; }
        }
        /// <summary>
        /// Returns the internal list itself, so a caller holding it sees its contents cleared and
        /// replaced by the next CalculateStatistics call.
        /// </summary>
        public List<decimal> SelectedMarketReturnList {
            get { return selectedMarketReturnList; }
        }

        /// <summary>
        /// The default view reflects the rows loaded by the latest calculation. Before any
        /// calculation it has the five columns but no rows.
        /// </summary>
        public DataView SelectedMarketReturnDataView {
            get { return selectedMarketReturnDataTable.DefaultView; }
        }

        #endregion

        /// <summary>
        /// Annual returns stored as fractions, so -.1717M means -17.17%. Element 0 is
        /// DJIA_STARTING_YEAR, and with 91 entries GetEndingYear yields 1929 + 91 - 1 = 2019. Years
        /// appended at the end extend the ending year automatically.
        /// </summary>
        readonly decimal[] DJIAMarketHistory = {
            -.1717M, //1929 
            -.3377M, //1930 
            -.5267M, //1931
            -.2307M, //1932 
            .6669M,  //1933 
            .0414M,  //1934 
            .3853M,  //1935 
            .2482M,  //1936 
            -.3282M, //1937 
            .2806M,  //1938 
            -.0292M, //1939 
            -.1272M, //1940 
            -.1538M, //1941 
            .0761M,  //1942 
            .1381M,  //1943 
            .1209M,  //1944 
            .2665M,  //1945 
            -.0814M, //1946 
            .0223M,  //1947 
            -.0213M, //1948 
            .1288M,  //1949 
            .1763M,  //1950 
            .1437M,  //1951 
            .0842M,  //1952 
            -.0377M, //1953 
            .4396M,  //1954 
            .2077M,  //1955 
            .0227M,  //1956 
            -.1277M, //1957 
            .3396M,  //1958 
            .164M,   //1959 
            -.0934M, //1960 
            .1871M,  //1961 
            -.1081M, //1962 
            .17M,    //1963 
            .1457M,  //1964 
            .1088M,  //1965 
            -.1894M, //1966 
            .152M,   //1967 
            .0427M,  //1968 
            -.1519M, //1969 
            .0482M,  //1970 
            .0611M,  //1971 
            .1458M,  //1972 
            -.1658M, //1973 
            -.2757M, //1974 
            .3832M,  //1975 
            .1786M,  //1976 
            -.1727M, //1977 
            -.0315M, //1978 
            .0419M,  //1979 
            .1493M,  //1980 
            -.0923M, //1981 
            .196M,   //1982 
            .2027M,  //1983 
            -.0374M, //1984 
            .2766M,  //1985 
            .2258M,  //1986 
            .0226M,  //1987 
            .1185M,  //1988 
            .2696M,  //1989 
            -.0434M, //1990 
            .2032M,  //1991
            .0417M,  //1992
            .1372M,  //1993
            .0214M,  //1994
            .3345M,  //1995
            .2601M,  //1996
            .2264M,  //1997
            .161M,   //1998
            .2522M,  //1999
            -.0618M, //2000
            -.071M,  //2001
            -.1676M, //2002
            .2532M,  //2003
            .0315M,  //2004
            -.0061M, //2005
            .1629M,  //2006
            .0643M,  //2007
            -.3384M, //2008
            .1882M,  //2009
            .1102M,  //2010
            .0553M,  //2011
            .0726M,  //2012
            .265M,   //2013
            .0752M,  //2014
            -.0223M, //2015
            .1342M,  //2016
            .2508M,  //2017
            -.0563M, //2018
            .2234M   //2019
        };

        /// <summary>
        /// Price-only S&amp;P 500 returns from 1936. Besides serving the SP500P key, this array is
        /// the base series for SP500T whenever the total-return array is not used directly. In that
        /// case the dividend part is added back as the SP500T minus SP500P difference at the same
        /// index.
        /// </summary>
        readonly decimal[] SP500PMarketHistory = {
            .2792M,  // 1936
            -.3859M, // 1937
            .2521M,  // 1938
            -.0545M, // 1939
            -.1529M, // 1940
            -.1786M, // 1941
            .1243M,  // 1942
            .1945M,  // 1943
            .138M,   // 1944
            .3072M,  // 1945
            -.1187M, // 1946
            0M,      // 1947
            -.0065M, // 1948
            .1026M,  // 1949
            .2178M,  // 1950
            .1646M,  // 1951
            .1178M,  // 1952
            -.0662M, // 1953
            .4502M,  // 1954
            .264M,   // 1955
            .0262M,  // 1956
            -.1431M, // 1957
            .3806M,  // 1958
            .0848M,  // 1959
            -.0297M, // 1960
            .2313M,  // 1961
            -.1181M, // 1962
            .1889M,  // 1963
            .1297M,  // 1964
            .0906M,  // 1965
            -.1309M, // 1966
            .2009M,  // 1967
            .0766M,  // 1968
            -.1136M, // 1969
            .001M,   // 1970
            .1079M,  // 1971
            .1563M,  // 1972
            -.1737M, // 1973
            -.2972M, // 1974
            .3155M,  // 1975
            .1915M,  // 1976
            -.115M,  // 1977
            .0106M,  // 1978
            .1231M,  // 1979
            .2577M,  // 1980
            -.0973M, // 1981
            .1476M,  // 1982
            .1727M,  // 1983
            .014M,   // 1984
            .2633M,  // 1985
            .1462M,  // 1986
            .0204M,  // 1987
            .124M,   // 1988
            .2725M,  // 1989
            -.0656M, // 1990
            .263M,   // 1991
            .0446M,  // 1992
            .0706M,  // 1993
            -.0154M, // 1994
            .3411M,  // 1995
            .2026M,  // 1996
            .3101M,  // 1997
            .2669M,  // 1998
            .1951M,  // 1999
            -.1014M, // 2000
            -.1304M, // 2001
            -.2337M, // 2002
            .2638M,  // 2003
            .0899M,  // 2004
            .03M,    // 2005
            .1362M,  // 2006
            .0353M,  // 2007
            -.3849M, // 2008
            .2345M,  // 2009
            .1278M,  // 2010
            .00M,    // 2011
            .1341M,  // 2012
            .296M,   // 2013
            .1139M,  // 2014
            -.0073M, // 2015
            .0954M,  // 2016
            .1942M,  // 2017
            -.0624M, // 2018
            .2888M   // 2019
        };
        /// <summary>
        /// Total-return S&amp;P 500 figures for the same years as the price array. The difference
        /// between the two at one index is treated as that year's dividend contribution, e.g. 1936:
        /// .3374 - .2792 = .0582.
        /// </summary>
        readonly decimal[] SP500TMarketHistory = {
            .3374M,  // 1936
            -.3473M, // 1937
            .3076M,  // 1938
            -.0038M, // 1939
            -.0977M, // 1940
            -.1159M, // 1941
            .2015M,  // 1942
            .2563M,  // 1943
            .1953M,  // 1944
            .3631M,  // 1945
            -.0802M, // 1946
            .0563M,  // 1947
            .0537M,  // 1948
            .1861M,  // 1949
            .3146M,  // 1950
            .2397M,  // 1951
            .1826M,  // 1952
            -.0094M, // 1953
            .5212M,  // 1954
            .3135M,  // 1955
            .0657M,  // 1956
            -.108M,  // 1957
            .4319M,  // 1958
            .119M,   // 1959
            .0045M,  // 1960
            .2679M,  // 1961
            -.0874M, // 1962
            .2266M,  // 1963
            .1632M,  // 1964
            .1235M,  // 1965
            -.1005M, // 1966
            .2388M,  // 1967
            .1098M,  // 1968
            -.0842M, // 1969
            .0393M,  // 1970
            .1456M,  // 1971
            .189M,   // 1972
            -.1477M, // 1973
            -.2639M, // 1974
            .3716M,  // 1975
            .2357M,  // 1976
            -.0742M, // 1977
            .0638M,  // 1978
            .182M,   // 1979
            .3227M,  // 1980
            -.0501M, // 1981
            .2144M,  // 1982
            .2238M,  // 1983
            .061M,   // 1984
            .3157M,  // 1985
            .1856M,  // 1986
            .051M,   // 1987
            .1661M,  // 1988
            .3169M,  // 1989
            -.031M,  // 1990
            .3047M,  // 1991
            .0762M,  // 1992
            .1008M,  // 1993
            .0132M,  // 1994
            .3758M,  // 1995
            .2296M,  // 1996
            .3336M,  // 1997
            .2858M,  // 1998
            .2104M,  // 1999
            -.091M,  // 2000
            -.1189M, // 2001
            -.221M,  // 2002
            .2869M,  // 2003
            .1088M,  // 2004
            .0491M,  // 2005
            .1579M,  // 2006
            .0549M,  // 2007
            -.3700M, // 2008
            .2646M,  // 2009
            .1506M,  // 2010
            .0211M,  // 2011
            .16M,    // 2012
            .3239M,  // 2013
            .1369M,  // 2014
            .0138M,  // 2015
            .1196M,  // 2016
            .2183M,  // 2017
            -.0438M, // 2018
            .3149M   // 2019
        };
        /// <summary>
        /// 26 entries from 1994, so this series ends at 1994 + 26 - 1 = 2019 and requests for
        /// earlier years are clamped up to 1994.
        /// </summary>
        readonly decimal[] R2000MarketHistory = {
            -.0182M, // 1994
            .2845M,  // 1995
            .1649M,  // 1996
            .2236M,  // 1997
            -.0255M, // 1998
            .2126M,  // 1999
            -.0302M, // 2000
            .0249M,  // 2001
            -.2048M, // 2002
            .4725M,  // 2003
            .1833M,  // 2004
            .0455M,  // 2005
            .1837M,  // 2006
            -.0157M, // 2007
            -.3379M, // 2008
            .2717M,  // 2009
            .2685M,  // 2010
            -.0418M, // 2011
            .1635M,  // 2012
            .3882M,  // 2013
            .0489M,  // 2014
            -.0441M, // 2015
            .2131M,  // 2016
            .1465M,  // 2017
            -.1101M, // 2018
            .2552M   // 2019
        };
        /// <summary>
        /// 40 yearly entries from NASDAQ_STARTING_YEAR. The position of an entry, not its trailing
        /// year comment, decides which year the code assigns to it.
        /// </summary>
        readonly decimal[] NASDAQMarketHistory = {
            .3365M,  //1980
            -.0305M, //1981
            .1867M,  //1982
            .1987M,  //1983
            -.1122M, //1984
            .3115M,  //1985
            .0753M,  //1986
            -.0526M, //1987
            .1541M,  //1988
            .1926M,  //1989
            -.178M,  //1990
            .5684M,  //1991
            .1545M,  //1992
            .1475M,  //1993
            -.032M,  //1994
            .3992M,  //1995
            .2271M,  //1996 
            .2164M,  //1997
            .3963M,  //1998
            .8559M,  //1999
            -.3929M, //2000
            -.2105M, //2001
            -.3153M, //2002
            .5001M,  //2003
            .0859M,  //2004
            .0137M,  //2005
            .0952M,  //2006
            .0981M,  //2007
            -.4054M, //2008
            .4389M,  //2009
            .1691M,  //2010
            -.018M,  //2011
            .1591M,  //2012
            .3832M,  //2013
            .1340M,  //2014
            .0573M,  //2015
            .0750M,  //2016
            .2824M,  //2017
            -.0388M, //2018
            .3523M   //2019
        };
        /// <summary>
        /// Stored with five decimal places for most years. The code handles these values exactly
        /// like the other return series.
        /// </summary>
        readonly decimal[] MSCIWMarketHistory = {
            -.05708M, //1970
            .15591M,  //1971
            .19950M,  //1972
            -.17078M, //1973
            -.27832M, //1974
            .28919M,  //1975
            .10311M,  //1976
            -.02464M, //1977
            .12679M,  //1978
            .07214M,  //1979
            .21454M,  //1980
            -.07918M, //1981
            .05822M,  //1982
            .18559M,  //1983
            .01768M,  //1984
            .37023M,  //1985
            .39105M,  //1986
            .14340M,  //1987
            .21185M,  //1988
            .14746M,  //1989
            -.18650M, //1990
            .15998M,  //1991
            -.07141M, //1992
            .20390M,  //1993
            .03357M,  //1994
            .18702M,  //1995
            .11723M,  //1996
            .14168M,  //1997
            .22781M,  //1998
            .23560M,  //1999
            -.14050M, //2000
            -.17829M, //2001
            -.21056M, //2002
            .30813M,  //2003
            .12836M,  //2004
            .07563M,  //2005
            .17953M,  //2006
            .07093M,  //2007
            -.42081M, //2008
            .26976M,  //2009
            .09551M,  //2010
            -.07615M, //2011
            .13183M,  //2012
            .24099M,  //2013
            .02926M,  //2014
            -.02742M, //2015
            .0523M,   //2016
            .2011M,   //2017
            -.1044M,  //2018
            .2519M    //2019
        };
        /// <summary>
        /// Every value is positive. In CalculateStatistics the participation rate and spread rules
        /// therefore affect every year of this series, while a floor changes a year only when it is
        /// set above that year's figure.
        /// </summary>
        readonly decimal[] MUNI20MarketHistory = {
            .0259M, //1953
            .0236M, //1954
            .0257M, //1955
            .0322M, //1956
            .0304M, //1957
            .0333M, //1958
            .0370M, //1959
            .0340M, //1960
            .0347M, //1961
            .0307M, //1962
            .0327M, //1963
            .0313M, //1964
            .0354M, //1965
            .0386M, //1966
            .0443M, //1967
            .0482M, //1968
            .0682M, //1969
            .0547M, //1970
            .0521M, //1971
            .0505M, //1972
            .0512M, //1973
            .0705M, //1974
            .0731M, //1975
            .0594M, //1976
            .0557M, //1977
            .0650M, //1978
            .0722M, //1979
            .1020M, //1980
            .1291M, //1981
            .0996M, //1982
            .0989M, //1983
            .0995M, //1984
            .0842M, //1985
            .0687M, //1986
            .0796M, //1987
            .0761M, //1988
            .0698M, //1989
            .0709M, //1990
            .0669M, //1991
            .0622M, //1992
            .0535M, //1993
            .0680M, //1994
            .0545M, //1995
            .0564M, //1996
            .0519M, //1997
            .0498M, //1998
            .0595M, //1999
            .0522M, //2000
            .0525M, //2001
            .0485M, //2002
            .0465M, //2003
            .0448M, //2004
            .0446M, //2005
            .0411M, //2006
            .0442M, //2007
            .0556M, //2008
            .0421M, //2009
            .0492M, //2010
            .0395M, //2011
            .0348M, //2012
            .0473M, //2013
            .0370M, //2014
            .0357M, //2015
            .0378M, //2016
            .0344M, //2017
            .0410M, //2018
            .0274M  //2019
        };
        /// <summary>
        /// Series from 1955. The code treats each figure as that year's return and compounds it the
        /// same way as the equity series.
        /// </summary>
        readonly decimal[] GOVT10MarketHistory = {
            .0282M, //1955
            .0318M, //1956
            .0365M, //1957
            .0332M, //1958
            .0433M, //1959
            .0412M, //1960
            .0388M, //1961
            .0395M, //1962
            .0400M, //1963
            .0419M, //1964
            .0428M, //1965
            .0492M, //1966
            .0507M, //1967
            .0565M, //1968
            .0667M, //1969
            .0735M, //1970
            .0616M, //1971
            .0621M, //1972
            .0684M, //1973
            .0756M, //1974
            .0799M, //1975
            .0761M, //1976
            .0742M, //1977
            .0841M, //1978
            .0944M, //1979
            .1146M, //1980
            .1391M, //1981
            .1300M, //1982
            .1111M, //1983
            .1244M, //1984
            .1062M, //1985
            .0768M, //1986
            .0838M, //1987
            .0885M, //1988
            .0850M, //1989
            .0855M, //1990
            .0786M, //1991
            .0701M, //1992
            .0587M, //1993
            .0708M, //1994
            .0658M, //1995
            .0644M, //1996
            .0635M, //1997
            .0526M, //1998
            .0564M, //1999
            .0603M, //2000
            .0502M, //2001
            .0461M, //2002
            .0402M, //2003
            .0427M, //2004
            .0429M, //2005
            .0479M, //2006
            .0463M, //2007
            .0367M, //2008
            .0326M, //2009
            .0321M, //2010
            .0279M, //2011
            .0180M, //2012
            .0235M, //2013
            .0254M, //2014
            .0214M, //2015
            .0184M, //2016
            .0233M, //2017 (2.331%)
            .0291M, //2018 (2.914%)
            .0214M  //2019
        };
        /// <summary>
        /// The longest series, 101 entries from 1919 to 2019. It reaches back to the earliest start
        /// year of any key.
        /// </summary>
        readonly decimal[] CORP30MarketHistory = {
            .0549M, //1919
            .0612M, //1920
            .0597M, //1921
            .0510M, //1922
            .0512M, //1923
            .0500M, //1924
            .0488M, //1925
            .0473M, //1926
            .0457M, //1927
            .0455M, //1928
            .0473M, //1929
            .0455M, //1930
            .0458M, //1931
            .0501M, //1932
            .0449M, //1933
            .0400M, //1934
            .0360M, //1935
            .0324M, //1936
            .0326M, //1937
            .0319M, //1938
            .0301M, //1939
            .0284M, //1940
            .0277M, //1941
            .0283M, //1942
            .0273M, //1943
            .0272M, //1944
            .0262M, //1945
            .0253M, //1946
            .0261M, //1947
            .0282M, //1948
            .0266M, //1949
            .0262M, //1950
            .0286M, //1951
            .0296M, //1952
            .0320M, //1953
            .0290M, //1954
            .0305M, //1955
            .0336M, //1956
            .0389M, //1957
            .0379M, //1958
            .0438M, //1959
            .0441M, //1960
            .0435M, //1961
            .0433M, //1962
            .0426M, //1963
            .0441M, //1964
            .0449M, //1965
            .0513M, //1966
            .0551M, //1967
            .0618M, //1968
            .0703M, //1969
            .0804M, //1970
            .0739M, //1971
            .0721M, //1972
            .0744M, //1973
            .0857M, //1974
            .0883M, //1975
            .0843M, //1976
            .0802M, //1977
            .0873M, //1978
            .0963M, //1979
            .1194M, //1980
            .1417M, //1981
            .1379M, //1982
            .1204M, //1983
            .1271M, //1984
            .1137M, //1985
            .0902M, //1986
            .0938M, //1987
            .0971M, //1988
            .0926M, //1989
            .0932M, //1990
            .0877M, //1991
            .0814M, //1992
            .0722M, //1993
            .0796M, //1994
            .0759M, //1995
            .0737M, //1996
            .0726M, //1997
            .0653M, //1998
            .0704M, //1999
            .0762M, //2000
            .0708M, //2001
            .0649M, //2002
            .0567M, //2003
            .0563M, //2004
            .0524M, //2005
            .0559M, //2006
            .0556M, //2007
            .0563M, //2008
            .0531M, //2009
            .0494M, //2010
            .0464M, //2011
            .0367M, //2012
            .0424M, //2013
            .0416M, //2014
            .0389M, //2015
            .0367M, //2016
            .0374M, //2017
            .0393M, //2018
            .0339M  //2019
        };
        /// <summary>
        /// Key and display name for each series offered. Every Key must match a case label in
        /// GetStartingYear, GetEndingYear and CalculateStatistics, which throw for any other key.
        /// The list is a public, mutable field created per instance.
        /// </summary>
        public List<MHIndex> MHIndexList= new List<MHIndex> {
            new MHIndex {Key="DJIA", Name="Dow Jones Industrials"},
            new MHIndex {Key="SP500P", Name="S&P 500 Price"},
            new MHIndex {Key="SP500T", Name="S&P 500 Total Return"},
            new MHIndex {Key="R2000", Name="Russell 2000"},
            new MHIndex {Key="NASDAQ", Name="NASDAQ Composite"},
            new MHIndex {Key="MSCIW", Name="MSCI World Equity"},
            new MHIndex {Key="GOVT10", Name="10-Year Govt Bonds"},
            new MHIndex {Key="MUNI20", Name="20-Year Muni Bonds"},
            new MHIndex {Key="CORP30", Name="30-Year Corp Bonds"}
        };
        /// <summary>
        /// Default constructor
        /// </summary>
        public MarketHistory() {
            // Creating the list and table here lets the properties be read before any calculation
            // without null checks. CalculateStatistics reuses these same objects instead of
            // replacing them.
            selectedMarketReturnList = new List<decimal>();
            selectedMarketReturnDataTable = initdtReturns();
        }

        /// <summary>
        /// Returns an informational (string) statement to the user about the origins of the market history data contained here
        /// </summary>
        public string SourceOfData {
            get {
                // Fixed text that does not depend on instance state, the selected index or any
                // calculation.
                return "Historical Market Information was collected from the following sources:\n\n" +
                       "DJIA: 1928-2007 Pinnacle Data (www.pinnacledata.com)\nDJIA: 2008+ updated from public sources.\n" +
                       "S&P500 Price: 1930-2004 Pinnacle Data (www.pinnacledata.com)\nS&P500 Price: 2005+ updated from public sources.\n" +
                       "S&P500 Total Return: Standard & Poors. (www.standardandpoors.com)\n" +
                       "Russel 2000: www.ftse.com.\n" +
                       "NASDAQ Composite: 1979-2007 Pinnacle Data (www.pinnacledata.com)\nNASDAQ Composite: 2008+ updated from public sources.\n" +
                       "MSCI World Equity: MSCI Inc. (www.msci.com)\n" +
                       "10-Year Govt Bonds: 1955-2014: Organization for Economic Co-operation and Development, Long-Term Government Bond Yields: 10-year: Main (Including Benchmark) for the United States© [IRLTLT01USM156N], retrieved from FRED, Federal Reserve Bank of St. Louis; (https://fred.stlouisfed.org/series/IRLTLT01USM156N). 2015+: Board of Governors of the Federal Reserve System (US), 10-Year Treasury Constant Maturity Rate [DGS10], retrieved from FRED, Federal Reserve Bank of St. Louis; (https://fred.stlouisfed.org/series/DGS10) \n" +
                       "20-Year Muni Bonds: 1953-2014: Board of Governors of the Federal Reserve System (US), State and Local Bonds - Bond Buyer Go 20-Bond Municipal Bond Index (DISCONTINUED) [MSLB20], retrieved from FRED, Federal Reserve Bank of St. Louis; (https://fred.stlouisfed.org/series/MSLB20). 2015+: Bond Buyer 20-Bond GO Index end of period weekly bond yields; (https://www.bondbuyer.com/broker/bond-buyer-data) \n" +
                       "30-Year Corp Bonds: 1919-2014: Board of Governors of the Federal Reserve System (US), Moody's Seasoned Aaa Corporate Bond Yield© (DISCONTINUED) [AAA], retrieved from FRED, Federal Reserve Bank of St. Louis; (https://fred.stlouisfed.org/series/AAA). 2015+: Moody’s, Moody's Seasoned Aaa Corporate Bond Yield [AAA], retrieved from FRED, Federal Reserve Bank of St. Louis; (https://fred.stlouisfed.org/series/AAA)";

            }
        }

        /// <summary>
        /// Gets the starting year of the history of the Selected Index
        /// </summary>
        /// <returns></returns>
        public int GetStartingYear(MHIndex SelectedMarketIndex) {
            // Delegates by Key, so an MHIndex whose Key is not one of the handled strings throws
            // the same exception as the string overload. A null argument fails on the Key access.
            return GetStartingYear(SelectedMarketIndex.Key);
        }

        /// <summary>
        /// Gets the ending year of the history of the Selected Index
        /// </summary>
        /// <returns></returns>
        public int GetEndingYear(MHIndex SelectedMarketIndex) {
            // Same delegation as GetStartingYear above, so the key rules and exception behaviour
            // are identical.
            return GetEndingYear(SelectedMarketIndex.Key);
        }

        /// <summary>
        /// Builds the empty per-year table with five columns whose order matters.
        /// CalculateStatistics fills rows by column position 0 to 4, not by name.
        /// </summary>
        private DataTable initdtReturns() {
            // Create table to data for CGraphOrganizedByYear object 
            DataTable dtTable = new DataTable("Annual Market Returns");
            DataColumn dtColumn;

            // Create Year column. 
            dtColumn = new DataColumn("Year", typeof(Int32));
            dtTable.Columns.Add(dtColumn);

            // Create Annual Return % column 
            dtColumn = new DataColumn("Annual Return %", typeof(decimal));
            dtTable.Columns.Add(dtColumn);

            // Create Limited Return % column 
            dtColumn = new DataColumn("Limited\nReturn %", typeof(decimal));
            dtTable.Columns.Add(dtColumn);

            // Create One Dollar column. 
            dtColumn = new DataColumn("One Dollar", typeof(decimal));
            dtTable.Columns.Add(dtColumn);

            // Create Limited One Dollar column. 
            dtColumn = new DataColumn("Limited\nOne Dollar", typeof(decimal));
            dtTable.Columns.Add(dtColumn);

            return dtTable;
        }
        public int GetStartingYear(string SelectedMarketIndex) {
            // The 1900 default is never returned because every key without a case throws instead.
            // Example: "NASDAQ" returns 1980.
            int sYear = 1900;
            switch (SelectedMarketIndex) {
                case "DJIA":
                    sYear = DJIA_STARTING_YEAR;
                    break;
                case "SP500P":
                    sYear = SP500PRICE_STARTING_YEAR;
                    break;
                case "SP500T":
                    sYear = SP500TOTAL_STARTING_YEAR;
                    break;
                case "R2000":
                    sYear = R2000_STARTING_YEAR;
                    break;
                case "NASDAQ":
                    sYear = NASDAQ_STARTING_YEAR;
                    break;
                case "MSCIW":
                    sYear = MSCIW_STARTING_YEAR;
                    break;
                case "GOVT10":
                    sYear = GOVT10_STARTING_YEAR;
                    break;
                case "MUNI20":
                    sYear = MUNI20_STARTING_YEAR;
                    break;
                case "CORP30":
                    sYear = CORP30_STARTING_YEAR;
                    break;
                default:
                    // Unknown keys, including null, fall to this branch. The tag [1] distinguishes
                    // it from the matching throws in GetEndingYear [2] and CalculateStatistics
                    // [3].
                    throw new Exception("MarketHistory.cs[1] SelectedMarketIndex is not implemented.");

            }
            return sYear;
        }

        /// <summary>
        /// Returns the ending year (integer)
        /// </summary>
        /// <param name="SelectedMarketIndex">This is the string key for the specific market index history, from cbxSelectMarketHistory.SelectedValue</param>
        /// <returns></returns>
        public int GetEndingYear(string SelectedMarketIndex) {
            // The ending year is the start year plus the array length minus one, so it follows the
            // data automatically. Example: R2000 has 26 entries, giving 1994 + 26 - 1 = 2019.
            int sYear = 2100;
            switch (SelectedMarketIndex) {
                case "DJIA":
                    sYear = DJIA_STARTING_YEAR;
                    sYear += DJIAMarketHistory.GetLength(0) - 1;
                    break;
                case "SP500P":
                    sYear = SP500PRICE_STARTING_YEAR;
                    sYear += SP500PMarketHistory.GetLength(0) - 1;
                    break;
                case "SP500T":
                    sYear = SP500TOTAL_STARTING_YEAR;
                    sYear += SP500TMarketHistory.GetLength(0) - 1;
                    break;
                case "R2000":
                    sYear = R2000_STARTING_YEAR;
                    sYear += R2000MarketHistory.GetLength(0) - 1;
                    break;
                case "NASDAQ":
                    sYear = NASDAQ_STARTING_YEAR;
                    sYear += NASDAQMarketHistory.GetLength(0) - 1;
                    break;
                case "MSCIW":
                    sYear = MSCIW_STARTING_YEAR;
                    sYear += MSCIWMarketHistory.GetLength(0) - 1;
                    break;
                case "GOVT10":
                    sYear = GOVT10_STARTING_YEAR;
                    sYear += GOVT10MarketHistory.GetLength(0) - 1;
                    break;
                case "MUNI20":
                    sYear = MUNI20_STARTING_YEAR;
                    sYear += MUNI20MarketHistory.GetLength(0) - 1;
                    break;
                case "CORP30":
                    sYear = CORP30_STARTING_YEAR;
                    sYear += CORP30MarketHistory.GetLength(0) - 1;
                    break;
                default:
                    throw new Exception("MarketHistory.cs[2] SelectedMarketIndex is not implemented.");

            }
            return sYear;
        }

        /// <summary>
        /// CalculateStatistics - calculates the statistics of a certain market return for the date range provided
        /// </summary>
        /// <param name="SelectedMarketIndex">This is the string key for the specific market index history, from cbxSelectMarketHistory.SelectedValue</param>
        /// <param name="StartingYear">Inclusive beginning year of subset of data to examine</param>
        /// <param name="EndingYear">Inclusive ending year of subset of data to examine</param>
        /// <returns>bool signifying correct StartingDate and EndingDate were found inside the valid time frame for the SelectedMarketIndex data set.</returns>
        public bool CalculateStatistics(string SelectedMarketIndex, int StartingYear, int EndingYear) {
            // Plain statistics with no adjustments. The returned bool is true when the requested
            // years had to be moved into the series range and false when they were used as given.
            return CalculateStatistics(SelectedMarketIndex, StartingYear, EndingYear, false, false, false, false, false, 0, 0, 0, 0, 0, false);
        }
        public bool CalculateStatistics(string SelectedMarketIndex, int StartingYear, int EndingYear,
                                         bool hasFloor, bool hasParticipationRate, bool hasCeiling,
                                         decimal Floor, decimal ParticipationRate, decimal Ceiling)
        {
            // Applies only floor, participation rate and ceiling. Spread and fee are switched off
            // and dividends are not excluded.
            return CalculateStatistics(SelectedMarketIndex, StartingYear, EndingYear,
                                         hasFloor, hasParticipationRate, hasCeiling, false, false,
                                         Floor, ParticipationRate, Ceiling, 0, 0, false);
        }
        /// <summary>
        /// Clamps the span, walks the chosen array from the start index to the end index inclusive,
        /// and fills the list, table and result fields. The return value reports whether any
        /// clamping happened.
        /// </summary>
        public bool CalculateStatistics(string SelectedMarketIndex, int StartingYear, int EndingYear,
                                         bool hasFloor, bool hasParticipationRate, bool hasCeiling, bool hasSpread, bool hasFee,
                                         decimal Floor, decimal ParticipationRate, decimal Ceiling, decimal Spread, decimal Fee
                                         , bool excludeDividends = false)
        {
            int selectedStartingYear = 1900;
            int selectedEndingYear = 2100;
            // Stays null only on the throwing default branch, because every handled key assigns an
            // array.
            decimal[] selectedMarketHistory = null;
            bool adjustedYear = false;
            switch (SelectedMarketIndex) {
                case "DJIA":
                    selectedStartingYear = DJIA_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + DJIAMarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = DJIAMarketHistory;
                    break;
                case "SP500P":
                    selectedStartingYear = SP500PRICE_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + SP500PMarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = SP500PMarketHistory;
                    break;
                case "SP500T":
                    selectedStartingYear = SP500TOTAL_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + SP500TMarketHistory.GetLength(0) - 1;
                    // SP500T uses the total-return array directly only when a participation rate
                    // is on and dividends are kept, so the rate scales the full return. In every
                    // other case it starts from price returns, and the loop adds the dividend
                    // difference after the adjustments, so floor, ceiling and spread act on the
                    // price part only.
                    if (!excludeDividends && hasParticipationRate) {
                        selectedMarketHistory = SP500TMarketHistory;
                    }
                    else
                        selectedMarketHistory = SP500PMarketHistory;
                    
                    break;
                case "R2000":
                    selectedStartingYear = R2000_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + R2000MarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = R2000MarketHistory;
                    break;
                case "NASDAQ":
                    selectedStartingYear = NASDAQ_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + NASDAQMarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = NASDAQMarketHistory;
                    break;
                case "MSCIW":
                    selectedStartingYear = MSCIW_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + MSCIWMarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = MSCIWMarketHistory;
                    break;
                case "GOVT10":
                    selectedStartingYear = GOVT10_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + GOVT10MarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = GOVT10MarketHistory;
                    break;
                case "MUNI20":
                    selectedStartingYear = MUNI20_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + MUNI20MarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = MUNI20MarketHistory;
                    break;
                case "CORP30":
                    selectedStartingYear = CORP30_STARTING_YEAR;
                    selectedEndingYear = selectedStartingYear + CORP30MarketHistory.GetLength(0) - 1;
                    selectedMarketHistory = CORP30MarketHistory;
                    break;
                default:
                    // Thrown before any field, list or table is touched, so a bad key leaves the
                    // previous results in place.
                    throw new Exception("MarketHistory.cs[3] SelectedMarketIndex is not implemented.");

            }

            // The clamps run in this order so the final span always lies inside the series and
            // holds at least one year. Example for DJIA: 1900 to 1920 becomes 1929 to 1929, and
            // 2030 to 2035 becomes 2019 to 2019.
            if (StartingYear < selectedStartingYear) {
                StartingYear = selectedStartingYear;
                adjustedYear = true;
            }
            if (StartingYear > selectedEndingYear) {
                StartingYear = selectedEndingYear;
                adjustedYear = true;
            }
            if (EndingYear > selectedEndingYear) {
                EndingYear = selectedEndingYear;
                adjustedYear = true;
            }
            // A start later than the series end has been pulled back to its last year, so the end
            // moves up to the start only within the series.
            if (EndingYear < StartingYear) {
                EndingYear = StartingYear;
                adjustedYear = true;
            }

            validatedStartingYear = StartingYear;
            validatedEndingYear = EndingYear;

            // Converts years to array positions. For DJIA, 2008 - 1929 = 79, and element 79 holds
            // -.3384.
            int staringIndex = StartingYear - selectedStartingYear;
            int endingIndex = EndingYear - selectedStartingYear;

            // dblSum and dblMulti accumulate the adjusted returns, dblSumA and dblMultiA the
            // unadjusted market returns. The products start at 1 because they track the value of
            // one dollar.
            decimal dblSum = 0;
            decimal dblMulti = 1;
            int iCount = 0;

            decimal adjustedReturn = 0;

            decimal dblSumA = 0;
            decimal dblMultiA = 1;

            decimal marketReturn = 0;

            // Clearing before the loop keeps results of an earlier call from mixing into this one.
            // BeginLoadData suspends notifications, index maintenance and constraints until
            // EndLoadData below.
            selectedMarketReturnList.Clear();
            selectedMarketReturnDataTable.BeginLoadData();
            selectedMarketReturnDataTable.Rows.Clear();

            // Inclusive on both ends, so 2008 to 2010 processes three years. After clamping, the
            // start index never exceeds the end index.
            for (int i = staringIndex; i <= endingIndex; i++) {
                // adjustedReturn goes through the rules below, while marketReturn keeps the raw
                // figure for the unadjusted column and totals.
                adjustedReturn = selectedMarketHistory[i];
                marketReturn = selectedMarketHistory[i];

                // The rules run in a fixed order: floor, then participation on gains only, then
                // ceiling, then spread on gains with a minimum of zero, then the fee on every
                // year. Example: .20 with participation .5, ceiling .08, spread .01 and fee .005
                // becomes .10, .08, .07 and finally .065.
                if (hasFloor && adjustedReturn < Floor)
                    adjustedReturn = Floor;
                if (hasParticipationRate && adjustedReturn > 0)
                    adjustedReturn *= ParticipationRate;
                if (hasCeiling && adjustedReturn > Ceiling)
                    adjustedReturn = Ceiling;
                if (hasSpread && adjustedReturn > 0)
                    adjustedReturn = Math.Max((adjustedReturn - Spread), 0);
                // The fee is subtracted after the floor, so it can push a year below the floor:
                // -.10 with a floor of 0 and a fee of .005 ends at -.005.
                if (hasFee)
                    adjustedReturn -= Fee;

                // True exactly when SP500T runs on the price array. The unadjusted return always
                // gets the dividend difference, so column 1 shows the total return. The adjusted
                // return gets it too unless excludeDividends is set. Example for 1936 with a .10
                // ceiling: .2792 is capped to .10, then .10 + .0582 = .1582, while the market
                // return is .3374.
                if (SelectedMarketIndex == "SP500T" && !(!excludeDividends && hasParticipationRate)) { // needs dividends added
                    if (!excludeDividends) { // if excludeDividends=true then no dividends added
                        adjustedReturn += SP500TMarketHistory[i] - SP500PMarketHistory[i];
                        marketReturn += SP500TMarketHistory[i] - SP500PMarketHistory[i];
                    }
                    else
                        marketReturn += SP500TMarketHistory[i] - SP500PMarketHistory[i];
                }
                // Only the adjusted return is kept in the list. The unadjusted figure appears only
                // in the table and the A totals.
                selectedMarketReturnList.Add(adjustedReturn);
                dblSum += adjustedReturn;
                dblSumA += marketReturn;

                // Compounds the growth factor. Returns of .10 then -.05 give 1.10 × 0.95 = 1.045,
                // the value of one dollar after two years.
                dblMulti *= (1 + adjustedReturn);
                dblMultiA *= (1 + marketReturn);

                var row = selectedMarketReturnDataTable.NewRow();
                // StartingYear already holds the clamped value here, so iCount offsets it to the
                // calendar year of element i. Columns are set by position, in the order
                // initdtReturns created them.
                row[0] = StartingYear + iCount;
                row[1] = marketReturn;
                row[2] = adjustedReturn;
                // Column 3 gets the running unadjusted dollar value and column 4 the running
                // adjusted one, so each row shows cumulative growth up to that year.
                row[3] = dblMultiA;
                row[4] = dblMulti;
                selectedMarketReturnDataTable.Rows.Add(row);

                iCount++;
            }

            // Ends the bulk load and re-enables the notifications and constraint checks suspended
            // above.
            selectedMarketReturnDataTable.EndLoadData();

            // iCount ends as the number of years in the span. It serves as the divisor for the
            // averages and as the period count for the compound rate.
            numberOfYearsSelected = iCount;
            if (iCount > 0) {

                averageROR = dblSum / iCount;
                // Financial.RATE with no payments, present value -1 and future value dblMulti
                // solves (1 + r)^n = dblMulti. Example: 1.045 over 2 years gives about .0223 per
                // year, while the arithmetic average of .10 and -.05 is .025.
                effectiveROR = Financial.RATE(numberOfYearsSelected, 0, -1, dblMulti, 0);
                
                // The unadjusted figures use the same formulas on the raw market returns, so
                // callers can compare results with and without the rules.
                averageRORA = dblSumA / iCount;
                effectiveRORA = Financial.RATE(numberOfYearsSelected, 0, -1, dblMultiA, 0);

            }
            else {
                averageROR = 0;
                effectiveROR = 0;
                averageRORA = 0;
                effectiveRORA = 0;
            }

            // The final products give the ending value of one dollar invested at the start of the
            // span, adjusted and unadjusted.
            oneDollarInvestedEquals = dblMulti;
            oneDollarInvestedEqualsA = dblMultiA;

            // True when any of the four clamps above moved a year.
            return adjustedYear;

        }

    }

}
