/*
 * Requires implementers to return a value for a named localization parameter.
 */
namespace I2.Loc;

public interface ILocalizationParamsManager
{
	string GetParameterValue(string Param);
}
