namespace Dralavia.VSL
{
	//Tag class for exec node, exec contacts yields this type
	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
	public class CExec
	{
		/// <summary>
		/// Carries no data; it only gives exec contacts a value type.
		/// </summary>
		public CExec()
		{
		}
	}
}
