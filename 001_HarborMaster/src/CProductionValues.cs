using System;

using Dralavia;

/// <summary>
/// A small class that contains the values of the production setup dialog.
/// </summary>
public class CProductionValues
{
	/// <summary>
	/// Minus one and EOL mark values the dialog has not filled in yet.
	/// </summary>
	public CProductionValues()
	{
		TypeIn = CRTypes.EResourceType.EOL;
		TypeOut = CRTypes.EResourceType.EOL;
		RowInFirstStage = null;
		RowOutFirstStage = null;
		LocaProductNameIn = string.Empty;
		LocaProductNameOut = string.Empty;
		ResourceValueIn = -1;
		ResourceValueOut = -1;
		Time = -1;
		TimeSpan = new STimeSpan();
		TimeString = string.Empty;
	}

	// Input Resource type
	public CRTypes.EResourceType TypeIn;
	// Output Resource type
	public CRTypes.EResourceType TypeOut; 
	// StageZero row for Entity Input
	public CResourceTable.CTableRow RowInFirstStage;
	// StageZero row for Entitiy Output
	public CResourceTable.CTableRow RowOutFirstStage;
	// Local Input name
	public string LocaProductNameIn;
	// Local Output name
	public string LocaProductNameOut;
	// Value of production Input
	public int ResourceValueIn;
	// Value of production Output
	public int ResourceValueOut;
	// Time of production
	public int Time;
	// Structure of time. In days, hours, minutes and seconds
	public STimeSpan TimeSpan;
	// Localized time string
	public string TimeString;
}
