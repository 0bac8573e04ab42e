/*
 * Unit tests for the helper code: Math2 geometry and random ranges, the NSTimeArray timestamped
 * list, vector extensions, MD5 hex output and attribute lookup. Each checks return values
 * directly, with no frames or scenes involved, apart from short sleeps that give list entries
 * distinct times.
 */
using System;
using System.Threading;
using Galrovio;
using UnityEngine;
using Xunit;

public class HelperTests : GameTest
{
	/// <summary>
	/// Marked carries NotRenamed directly and Heir only inherits it. This separates what GetTypes
	/// finds from what the Attribute lookup sees.
	/// </summary>
	[NotRenamed] class Marked { }
	class Heir : Marked { }

	[Fact]
	public void Math2DirectionsSpeedAndDistance()
	{
		// Angles run clockwise from +y: 90 gives dx 5, 0 gives dy 5, and 180 gives dy -5.
		Assert.Equal(5f, Math2.GetDx(90, 5), 4);
		Assert.Equal(0f, Math2.GetDx(0, 5), 4);
		Assert.Equal(5f, Math2.GetDy(0, 5), 4);
		Assert.Equal(-5f, Math2.GetDy(180, 5), 4);
		foreach (float dir in new[] { 0f, 45f, 135f, 260f })
			Assert.Equal(dir, Math2.GetDir(Math2.GetDx(dir, 2), Math2.GetDy(dir, 2)), 3);
		// Straight left comes back as -90, while a 260 heading returns 260, so GetDir results are
		// not normalised to 0–360.
		Assert.Equal(-90f, Math2.GetDir(-1, 0), 3);
		Assert.Equal(5f, Math2.GetSpeed(3, -4), 4);
		// z is ignored: dx 3 and dy 4 give 5, where a 3D distance would be about 12.08.
		Assert.Equal(5f, Math2.GetDistance(new Vector3(1, 1, 9), new Vector3(4, 5, -2)), 4);
		// IsPositive counts 0 as positive.
		Assert.Equal((1, 1, -1, false), (Math2.IsPositive(3), Math2.IsPositive(0), Math2.IsPositive(-0.1f), Math2.FlipBool(true)));
	}

	[Fact]
	public void Math2RandomStaysInItsRange()
	{
		var seen = new bool[5];
		for (int i = 0; i < 2000; i++)
		{
			Assert.False(Math2.PercentChance(0));
			Assert.True(Math2.PercentChance(100));
			Assert.InRange(Math2.NumberBetween(2, 3), 2f, 3f);
			// The bounds give the same range in either order.
			Assert.InRange(Math2.NumberBetween(3, 2), 2f, 3f);
			int n = Math2.IntegerBetween(1, 3);
			Assert.InRange(n, 1, 3);
			// IntegerBetween includes both ends, since 1, 2 and 3 all turn up.
			seen[n] = true;
		}
		Assert.True(seen[1] && seen[2] && seen[3]);
	}

	[Fact]
	public void NSTimeArrayKeepsObjectsAndTimesAligned()
	{
		var list = new NSTimeArray<string>();
		Assert.Throws<ArgumentOutOfRangeException>(() => list.ObjectAtSecondsAgo(0));
		list.Add("a");
		Assert.Equal(TimeSpan.Zero, list.timeLength);
		foreach (string s in new[] { "b", "c" })
		{
			// Sleeping keeps the timestamps apart so that lookups by time can tell the entries
			// apart.
			Thread.Sleep(30);
			list.Add(s);
		}
		DateTime b = list.DateForObject("b"), c = list.DateForObject("c");
		Assert.Equal(c - list.DateForObject("a"), list.timeLength);
		// A lookup returns the latest entry stamped at or before the time asked for. 1000 s ago
		// clamps to the oldest, 5 ms after b gives b, and 0 s ago gives the newest.
		Assert.Equal(("a", "b", "c"), (list.ObjectAtSecondsAgo(1000), list.ObjectAtDate(b.AddMilliseconds(5)), list.ObjectAtSecondsAgo(0)));
		list.Remove("b");
		// After the removal, c sits at index 1 with its own time, so objects and times stay
		// aligned.
		Assert.Equal((2, "c", c), (list.Count, list[1], list.DateForObject("c")));
		Assert.Throws<ArgumentOutOfRangeException>(() => list.Remove("b"));
	}

	[Fact]
	public void VectorExtensionsConvertAndScale()
	{
		Assert.Equal(new Vector2(1, 2), new Vector3(1, 2, 3).ToVector2());
		Assert.Equal(new Vector3(1, 2, 0), new Vector2(1, 2).ToVector3());
		Assert.Equal(new Vector2(2, -4), new Vector2(1, -2).MultiplyBy(2));
		Assert.Equal(new Vector3(3, 6, 9), new Vector3(1, 2, 3).MultiplyBy(3));
	}

	[Fact]
	public void Md5SumGivesPaddedLowercaseHex()
	{
		// Both expected strings contain bytes such as 00, which would shrink without two-digit hex
		// formatting.
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Wrapper.Md5Sum(""));
		Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", MD5Wrapper.Md5Sum("The quick brown fox jumps over the lazy dog"));
	}

	[Fact]
	public void TypesFindsOnlyDirectlyMarkedTypes()
	{
		var marked = Types.GetTypes(typeof(NotRenamedAttribute));
		Assert.Contains(typeof(Marked), marked);
		Assert.Contains(typeof(MD5Wrapper), marked);
		Assert.DoesNotContain(typeof(Heir), marked);
		Assert.NotNull(typeof(Heir).Attribute<NotRenamedAttribute>());
		Assert.Null(typeof(HelperTests).Attribute<NotRenamedAttribute>());
		Assert.NotNull(new Heir().Attribute<NotRenamedAttribute>());
		Assert.NotNull(typeof(MD5Wrapper).GetMethod("Md5Sum").GetParameters()[0].Attribute<NotRenamedAttribute>());
		Assert.NotNull("text".Attribute<NotConvertedAttribute>());
	}
}
