/*
 * Holds a fixed table of yearly U.S. consumer price inflation rates, where array index 0 is 1914
 * and each later index is the following year. The members convert between index and year, average
 * the rates over an index range, and expose the same values as a DataTable. The constructor builds
 * that table once, and the data view reads from it.
 */
using System;
using System.Data;

namespace IxneFen.Classes
{
  public class HistoryOfInflation
  {
    //U.S. Department of Labor, Bureau of Labor Statistics

    int inflationDataBeginYear = 1914;

    /// <summary>
    /// There are 106 entries, so the covered years run from 1914 to 2019.
    /// </summary>
    readonly float[] inflationData = { 1.0F, 1.0F, 7.9F, 17.4F, 18.0F, 14.6F, 15.6F, -10.5F, -6.1F, 1.8F, 

      0.0F, 2.3F, 1.1F, -1.7F, -1.7F, 0.0F, -2.3F, -9.0F, -9.9F, -5.1F,

	    3.1F, 2.2F, 1.5F, 3.6F, -2.1F, -1.4F, 0.7F, 5.0F, 10.9F, 6.1F,

	    1.7F, 2.3F, 8.3F, 14.4F, 8.1F, -1.2F, 1.3F, 7.9F, 1.9F, 0.8F,
	    
	    0.7F, -0.4F, 1.5F, 3.3F, 2.8F, 0.7F, 1.7F, 1.0F, 1.0F, 1.3F,
	    
	    1.3F, 1.6F, 2.9F, 3.1F, 4.2F, 5.5F, 5.7F, 4.4F, 3.2F, 6.2F,
	    
	    11.0F, 9.1F, 5.8F, 6.5F, 7.6F, 11.3F, 13.5F, 10.3F, 6.2F, 3.2F,
	    
	    4.3F, 3.6F, 1.9F, 3.6F, 4.1F, 4.8F, 5.4F, 4.2F, 3.0F, 3.0F,
	    
	    2.6F, 2.8F, 3.0F, 2.3F, 1.6F, 2.2F, 3.4F, 2.8F, 1.6F, 2.3F,
	    
	    2.7F, 3.4F, 3.2F, 2.8F, 3.8F, -0.4F, 1.6F, 3.2F, 2.1F, 1.5F,
	    
	    1.6F, 0.1F, 1.3F, 2.1F, 2.4F, 1.8F };

    readonly string sourceOfData = "Annual Inflation Data Source:\n\n" +
      "U.S. Department of Labor\nBureau of Labor Statistics\nWashington, D.C. " +
      "20212\nConsumer Price Index\nAll Urban Consumers - (CPI-U)\nU.S. city " +
      "average\nAll items\n1982-84=100\n\nhttp://www.bls.gov/cpi/";

    public string SourceOfData
    {
      get {return sourceOfData;}
    }
    DataTable dtYearlyInflationData = null;

    public DataView HistoryOfInflationDataView
    {
      get
      {
        // Works only because the constructor has already filled the table.
        return dtYearlyInflationData.DefaultView;
      }
    }

    public int InflationDataBeginYear
    {
      get { return inflationDataBeginYear; }
    }

    public int InflationDataEndYear
    {
      // 1914 + 106 - 1 gives 2019.
      get { return  inflationDataBeginYear + inflationData.Length - 1; }
    }

    public int GetYearByIndex(int DesiredIndex)
    {
      // There is no bounds check, so index 5 gives 1919 and any other integer also maps to a year.
      return inflationDataBeginYear + DesiredIndex; 
    }

    public decimal GetAverageInflationByIndex(int BeginningIndex,
      int EndIndex)
    {
      // Swapping the indices lets callers pass the range in either order. Both indices must lie
      // within the array, or the loop throws.
      if (BeginningIndex > EndIndex)
      {
        int theTemp = BeginningIndex;
        BeginningIndex = EndIndex;
        EndIndex = theTemp;
      }

      decimal averageInflation = default(decimal);
      float theTotal = 0;
      float divisor = 0;

      // Both ends are inclusive. For indices 0 to 2 the result is (1.0 + 1.0 + 7.9) / 3, which is
      // 3.3.
      for(int i = BeginningIndex;i <= EndIndex; ++i)
      {
        theTotal += inflationData[i];
        divisor += 1;
      }

      if (divisor > 0)
      {
        // The average is computed in float and only then converted to decimal, so it carries float
        // rounding.
        averageInflation = Convert.ToDecimal(theTotal / divisor); 
      }

      return averageInflation;
    }

    public HistoryOfInflation()
    {
      initializeYearlyInflationData();
    }

    private void initializeYearlyInflationData()
    {
      //Create YEARLY INFLATION data table

      dtYearlyInflationData = new DataTable("History of Inflation");

      DataColumn dataColumn = new DataColumn("Year", Type.GetType("System.Int32"));

      //Insert column defaults

      dataColumn.DefaultValue = 0;

      dtYearlyInflationData.Columns.Add(dataColumn);

      dataColumn = new DataColumn("Inflation Rate %", Type.GetType("System.Single"));

      //Insert column defaults

      dataColumn.DefaultValue = 0;

      dtYearlyInflationData.Columns.Add(dataColumn);

      //Insert rows

      DataRow dataRow;

      int counter = 0;

      foreach (float inflation in inflationData)
      {
        dataRow = dtYearlyInflationData.NewRow();

        // The year is derived from the row's position, so row order matches the array indices.
        dataRow["Year"] = inflationDataBeginYear + counter;
        dataRow["Inflation Rate %"] = inflation;

        dtYearlyInflationData.Rows.Add(dataRow);

        ++counter;
      }
    }
  }
}
