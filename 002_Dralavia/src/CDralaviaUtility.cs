/// <summary>
/// Layer numbers the Dralavia GUI uses.
/// </summary>
public static class CDralaviaUtility
{
	public enum EuiLayer
	{
		/// <summary>
		/// Unity's built-in UI layer.
		/// </summary>
		UI3DSCREEN = 5
	}
}
