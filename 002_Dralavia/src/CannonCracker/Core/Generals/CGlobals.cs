/*
 * Holds two string constants: a server address and a script folder.
 */
namespace CannonCracker.Core.Generals
{
	public class CGlobals
	{
		public const string databaseURL = "http://192.168.0.21";
		public const string scriptFolder = "/unity/";
	}
}
