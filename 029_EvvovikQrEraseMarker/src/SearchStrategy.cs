/*
 * Tests a string against a stored pattern by equality, prefix or substring, as chosen by the kind
 * field.
 */
using System;

namespace Evvovik.QrEraseMarker
{
	public class SearchStrategy
	{
		public enum SearchKind
		{
			Exact,
			StartsWith,
			Contains
		}

		public string searchString;
		public SearchKind searchKind;

		public bool Match(string test)
		{
			switch (searchKind)
			{
				case SearchKind.Exact:
					return test == searchString;
				case SearchKind.Contains:
					// A null test string throws for Contains and StartsWith but simply fails
					// Exact.
					return test.Contains(searchString);
				case SearchKind.StartsWith:
					return test.StartsWith(searchString);
				default:
					throw new ArgumentOutOfRangeException($"Unknown SearchKind '{searchKind}'");
			}
		}
	}
}
