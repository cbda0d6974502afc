/*
 * Checks that MSRandom seeded with 1 repeats a fixed sequence; ranged Next gives 41 % 3 + 5 = 7,
 * and equal bounds give that bound.
 */
using PriveLio;
using Xunit;

public class MSRandomTests
{
	[Fact]
	public void SeedGivesTheSameSequence()
	{
		var random = new MSRandom(1);
		Assert.Equal(new[] { 41, 18467, 6334, 26500 }, new[] { random.Next(), random.Next(), random.Next(), random.Next() });
		var ranged = new MSRandom(1);
		Assert.Equal(41 % 3 + 5, ranged.Next(5, 8));
		Assert.Equal(4, ranged.Next(4, 4));
	}
}
