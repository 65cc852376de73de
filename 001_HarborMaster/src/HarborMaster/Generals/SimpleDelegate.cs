/*
 * Generic void callback types taking one or two typed parameters.
 */
namespace HarborMaster.Generals
{
	
	public delegate void SimpleDelegate1<T>(T parameter);
	public delegate void SimpleDelegate2<T, U>(T parameter1, U parameter2);

}
