/*
 * Empty mission class with no state or behaviour.
 */
namespace FireFire
{
	public class Mission2
	{
		public Mission2()
		{
		}
	}
}
