/*
 * Lists spreadsheet update modes; None is zero, then Replace, Merge and AddNewTerms.
 */
namespace I2.Loc;

public enum eSpreadsheetUpdateMode
{
	None,
	Replace,
	Merge,
	AddNewTerms
}
