/*
 * Requires implementers to expose a readable and writable LanguageSourceData property.
 */
namespace I2.Loc;

public interface ILanguageSource
{
	LanguageSourceData SourceData { get; set; }
}
