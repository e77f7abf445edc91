/*
 * Adds a string extension that tests whether every trimmed, comma-separated item of a second list
 * also occurs in the first.
 */
using System.Linq;

namespace FENTETRO.NevoCommon
{
	public static class BuildInTypesExtensions
	{
		public static bool ContainsTypes(this string sourceString, string destinationString)
		{
			var source = sourceString.Split(',').Select(f => f.Trim());
			var destination = destinationString.Split(',').Select(f => f.Trim());

			return source.Intersect(destination).Count() == destination.Count();
		}
	}
}
