/*
 * Read-only view of one tile: count entries of mapSub.chars from index, usable with foreach.
 */
using System.Collections.Generic;


public struct CharMapICP<T> where T : class, Center, new()
{
	public int index;

	public int count;

	public CharMapSub<T> mapSub;

	public IEnumerator<T> GetEnumerator()
	{
		int i = 0;
		while (i < this.count)
		{
			yield return this.mapSub.chars[this.index + i];
			i++;
		}
		yield break;
	}
}
