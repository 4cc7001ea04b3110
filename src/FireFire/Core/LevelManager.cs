#region Using

using CocosSharp;

#endregion



namespace FireFire
{
	public static class LM
	{
		public static LevelManager I
		{
			get
			{
				return LevelManager.Instance;
			}
		}
	}
}
