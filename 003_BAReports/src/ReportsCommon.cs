/*
 * Declares the enumerations shared by the report components: a combinable set of bit flags for
 * what to do once a report is built, and plain choices for output kind, grouping need, report
 * family and special report kind.
 */
using System;

namespace dalraRa.Reports
{
	/// <summary>
	/// Each primary member has its own bit, so values can be OR-ed together, for example
	/// View|Print|Export is 7. The later members are aliases with equal values, so Open,
	/// OpenReports and View compare equal.
	/// </summary>
	[Flags, System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("8A28EAA3-60AB-4877-855C-B8ABB88146A5")]
	public enum ReportCreationActions
	{
		None = 0,
		View = 1,
		Print = 2,
		Export = 4,
		StitchByType = 8,
		Defered = 0x10,
		AddRptDataToBoundary = 0x20,
		Single = 0x40,
		StitchByBoundary = 0x80,
		OpenFileInBrowser = 0x100,
		OpenReports = View,
		Open = View,
		PrintReports = Print,
		ExportReports = Export,
		AddDataToBoundaryLayer = AddRptDataToBoundary
	}

	public enum OutputTypeEnum
	{
		Analysis,
		TradeArea
	}

	public enum GroupPosibilityEnum {
		Impossible,
		Necessary,
		NotNecessary
	}

	public enum ReportType
	{
		Demographics = 0,
		Special = 1,
		Fusion = 2,
		LoadReport = Demographics,
		SpecialReports = Special,
		FusionReports = Fusion
	}

	public enum SpecialReportType
	{
		WindRoseReport,
		GeographicCustomerSummary,
		AverageDriveTime,
		HighestQuality,
		BusinessReports,
		BenchmarkReport
	}
}
