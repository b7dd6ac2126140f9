namespace LordaDex
{
	/// <summary>
	/// Compatibility check between Unity Basic and Unity Pro/Advanced.
	/// </summary>
	public class UnityVersion
	{
		/// <summary>
		/// Returns true, as the supported Unity versions have the Pro features.
		/// </summary>
		/// <returns></returns>
		public static bool HasPro()
		{
			// Always true; no runtime check is made.
			return true;
		}        
	}
}
