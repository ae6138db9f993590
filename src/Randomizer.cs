/// <summary>
/// The game's own random numbers: a xorshift128 generator, so one seed gives the same sequence on
/// every machine and every runtime. A layout code (layout ID plus seed) therefore always deals the
/// same board. Until InitState is called the generator runs from a clock-based seed.
/// </summary>
public static class Randomizer
{
	private static uint x;
	private static uint y;
	private static uint z;
	private static uint w;

	static Randomizer()
	{
		InitState((int)System.DateTime.Now.Ticks);
	}

	public static void InitState(int seed)
	{
		// Spreads the seed over the four words; they can never all be zero.
		x = (uint)seed;
		y = x * 1812433253u + 1;
		z = y * 1812433253u + 1;
		w = z * 1812433253u + 1;
	}

	private static uint Next()
	{
		uint t = x ^ (x << 11);
		x = y;
		y = z;
		z = w;
		w = w ^ (w >> 19) ^ t ^ (t >> 8);
		return w;
	}

	/// <summary>
	/// A value from min (inclusive) to max (exclusive). An empty range (max not above min) gives
	/// min and leaves the sequence where it is.
	/// </summary>
	public static int GetRandValue(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return (int)(min + Next() % (uint)((long)max - min));
	}

	/// <summary>
	/// The numbers from .. from + count - 1 in a random order.
	/// </summary>
	public static int[] CreateRandomOrder(int from, int count)
	{
		var order = new int[count];
		for (int i = 0; i < count; i++)
		{
			order[i] = from + i;
		}
		RandomizeArray(ref order);
		return order;
	}

	// Fisher-Yates shuffle in place.
	public static void RandomizeArray<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = GetRandValue(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
	}
}
