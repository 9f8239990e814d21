/*
 * Copies every remaining enumerator item into a new ArrayList, then sorts it with the given
 * comparer.
 */
using System.Collections;

class EnumeratorSorter
{
	public static ArrayList SortToArrayList( IEnumerator e, IComparer g )
	{
		ArrayList sortedArray   = new ArrayList();
		while( e.MoveNext() )
			sortedArray.Add( e.Current );

		sortedArray.Sort( g );
		return sortedArray;
	}
}
