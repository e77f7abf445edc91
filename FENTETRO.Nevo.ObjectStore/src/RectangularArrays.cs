/// <summary>
/// Allocates a jagged int array of Size1 rows, each a zeroed row of Size2 elements, for
/// Generate.Permutations.
/// </summary>
internal static class RectangularArrays
{
	internal static int[][] ReturnRectangularIntArray(int Size1, int Size2)
	{
        int[][] newArray = new int[Size1][];
        for (int i = 0; i < Size1; ++i)
        {
            newArray[i] = new int[Size2];
        }

        return newArray;
	}
}
