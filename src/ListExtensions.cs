/*
 * Zufall returns a randomly chosen list element, or the type's default for a null or empty list.
 */
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;
using System.Collections.Generic;
namespace FireFire
{
	public static class ListExtensions 
	{   
		public static T Zufall<T>(this List<T> list)
		{
			return (list != null && list.Count > 0) ? list[CCRandom.GetRandomInt(0, list.Count - 1)] : default(T);
		}
	}
}
