/// <summary>
/// Fixed layouts: coin rows (x, y, z), tree rows (x, y) and level pieces (x-scale, x, y, z-angle).
/// </summary>
public static class Levels
{
    public static readonly double[,] TEMP_COINS = { { 30, 6, 0 }, { 40, 6, 0 }, { 50, 6, 0 } };
    public static readonly double[,] TEMP_TREES = { { 35, 6 }, { 65, 6 } };

    /// <summary>
    /// Level n is n + 1 flat pieces of length 50, end to end from x 0.
    /// </summary>
    public static double[,] getLevel(int n)
    {
        double[,] level = new double[n + 1, 4];
        for (int i = 0; i <= n; i++)
        {
            level[i, 0] = 1;
            level[i, 1] = 50 * i;
        }
        return level;
    }
}
