/*
 * Shared constants: SPKeys holds the names of PlayerPrefs keys ("SP" for SharedPreferences).
 */
public class Constants
{
	public class SPKeys
	{
		public const string hide_control = "hide_control";
	}
}
