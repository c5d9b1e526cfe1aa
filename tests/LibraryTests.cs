/*
 * Checks the pure helpers by calling each static method or small object with fixed inputs and
 * asserting exact results; Assert.Equal with a trailing integer compares floats rounded to that
 * many decimals. Tests share no state. The ProgressValue test records every value its
 * onValueChanged event sends, and the TableBase test copies a table through its private "list"
 * field using SceneData's reflection helpers.
 */
using System.Collections.Generic;
using Library.Common;
using PseudoRandom;
using Serialize;
using UnityEngine;
using Xunit;

// The pure library code (MersenneTwister, cMath, cBitConverterEx, ProgressValue, Tween, TableBase).
public class LibraryTests
{
	[Fact]
	public void MersenneTwisterGivesTheMt19937ReferenceOutputs()
	{
		// The default seed is the reference init_by_array {0x123, 0x234, 0x345, 0x456}.
		var mt = new MersenneTwister();
		// Array elements are evaluated left to right, so the expected values line up with the
		// first five draws in order.
		Assert.Equal(new ulong[] { 1067595299, 955945823, 477289528, 4107218783, 4228976476 },
			new[] { mt.GetRand_uint32(), mt.GetRand_uint32(), mt.GetRand_uint32(), mt.GetRand_uint32(), mt.GetRand_uint32() });
		// A single seed of 5489 is MT19937's standard default seed, so its first 32-bit output is
		// checked against the reference value.
		Assert.Equal(3499211612UL, new MersenneTwister(5489).GetRand_uint32());
		var r = new MersenneTwister(5489);
		// On a fresh generator with the same seed, GetRand31 must equal the first 32-bit draw
		// shifted right by one bit, which keeps its top 31 bits.
		Assert.Equal((int)(3499211612UL >> 1), r.GetRand31());
		for (int i = 0; i < 2000; i++)
		{
			// Both calls draw from the same stream. GetRand_N(6) must stay in 0..5 and
			// GetRand_real2 must stay below 1 over 2000 rounds.
			int n = r.GetRand_N(6);
			Assert.InRange(n, 0, 5);
			Assert.InRange(r.GetRand_real2(), 0.0, 0.9999999999);
		}
	}

	[Fact]
	public void QuickSortOrdersAndReturnsThePermutation()
	{
		int[] values = { 5, 1, 4, 1, 9, 2 };
		// The array is sorted in place through ref. The returned array gives, for each sorted
		// slot, the input index its value came from.
		int[] order = cMath.QuickSort(ref values, eOrderType.Ascending);
		Assert.Equal(new[] { 1, 1, 2, 4, 5, 9 }, values);
		int[] original = { 5, 1, 4, 1, 9, 2 };
		// Each returned index must point at the same value in an untouched copy. With the two 1s,
		// either order of their indices passes.
		for (int i = 0; i < order.Length; i++) Assert.Equal(values[i], original[order[i]]);
		// A set drops repeats, so equality with six distinct indices proves the result is a
		// permutation with nothing repeated or lost.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, new SortedSet<int>(order));

		int[] desc = { 3, 7, 3, 8, 0 };
		cMath.QuickSort(ref desc, eOrderType.Descending);
		Assert.Equal(new[] { 8, 7, 3, 3, 0 }, desc);
		int[] same = { 2, 2, 2 };
		// When every value is equal the permutation comes back as the identity, so equal keys keep
		// their input order in this case.
		Assert.Equal(new[] { 0, 1, 2 }, cMath.QuickSort(ref same, eOrderType.Ascending));
	}

	[Fact]
	public void MathHelpersFollowTheirComments()
	{
		Assert.Equal(5f, cMath.Bezier3(0, 10, 0.5f, 0, 0.5f, true), 4);
		// A third argument of 2, beyond 1, still yields the end value 10.
		Assert.Equal(10f, cMath.Bezier3(0, 10, 2f, 1, 0.5f, true), 4);
		Assert.Equal(0f, cMath.Bezier4(0, 10, 0f, 1, 0.2f, 0.8f, true, false), 4);
		Assert.Equal(10f, cMath.Bezier4(0, 10, 1f, 1, 0.2f, 0.8f, true, false), 4);
		// -π/2 plus one full turn of 2π gives 1.5π.
		Assert.Equal(Mathf.PI * 1.5f, cMath.GetNormalRadian(-Mathf.PI / 2), 4);
		// From 350° to 10° the short way crosses zero, giving -20°; the reversed pair gives +20°.
		Assert.Equal(-20f * Mathf.Deg2Rad, cMath.GetRadianDifferece(350 * Mathf.Deg2Rad, 10 * Mathf.Deg2Rad), 4);
		Assert.Equal(20f * Mathf.Deg2Rad, cMath.GetRadianDifferece(10 * Mathf.Deg2Rad, 350 * Mathf.Deg2Rad), 4);
		// Straight down from the origin is 270°, so angles run 0..360 here rather than -180..180.
		Assert.Equal(270f, cMath.GetAngle(Vector2.zero, new Vector2(0, -1), false), 3);
		Assert.Equal(0.25f, cMath.Modf(7.25f, out int ip), 4);
		Assert.Equal(7, ip);
		// For -0.5 the integer part is 0 and the fraction keeps its sign, so the split truncates
		// toward zero.
		Assert.Equal(-0.5f, cMath.Modf(-0.5f, out ip), 4);
		Assert.Equal(0, ip);
		// 2.5 goes up to 3 and -2.7 to -3, so halves are not rounded to even the way Math.Round's
		// default would round them.
		Assert.Equal(new[] { 3, 2, -3, -2 }, new[] { cMath.Round(2.5f), cMath.Round(2.4f), cMath.Round(-2.7f), cMath.Round(-2.2f) });
		// Slerp keeps to the arc; vectors almost parallel blend linearly.
		Assert.Equal(0.7071f, cMath.SlerpVector3(Vector3.right, Vector3.up, 0.5f).x, 4);
		// Unity's Vector3 == tolerates tiny float error, and 5e-5 is the plain average of the y
		// values 0 and 1e-4.
		Assert.True(new Vector3(1f, 5e-5f, 0f) == cMath.SlerpVector3(Vector3.right, new Vector3(1f, 1e-4f, 0f), 0.5f));
	}

	[Fact]
	public void BitConverterReadsBothEndians()
	{
		byte[] bytes = { 0x12, 0x34, 0x56, 0x78, 0x9A };
		// Little-endian reads byte 0 as the least significant, so 12 34 56 78 becomes 0x78563412.
		Assert.Equal(0x78563412, cBitConverterEx.ToInt32(bytes, 0, cBitConverterEx.Endian.Little));
		Assert.Equal(0x12345678, cBitConverterEx.ToInt32(bytes, 0, cBitConverterEx.Endian.Big));
		Assert.Equal((ushort)0x3456, cBitConverterEx.ToUInt16(bytes, 1, cBitConverterEx.Endian.Big));
		// 0x3FC00000 is the IEEE 754 single-precision value 1.5.
		Assert.Equal(1.5f, cBitConverterEx.ToSingle(new byte[] { 0x3F, 0xC0, 0, 0 }, cBitConverterEx.Endian.Big));
		// A read past the end is zero-padded, as GetSubArray says.
		Assert.Equal(new byte[] { 0x78, 0x9A, 0, 0 }, cBitConverterEx.GetSubArray(bytes, 3, 4));
		// From offset 3 only 78 9A remain. The zero padding fills the low bytes in big-endian
		// order, giving 0x789A0000.
		Assert.Equal(0x789A0000u, cBitConverterEx.ToUInt32(bytes, 3, cBitConverterEx.Endian.Big));
		// A struct's fields are read back to back: a bool takes one byte, a char two.
		var flags = cBitConverterEx.ToStruct<Flags>(new byte[] { 1, 0x41, 0, 5, 0 }, 0, cBitConverterEx.Endian.Little);
		// Traced: byte 1 makes on true, bytes 0x41 0x00 read little-endian give 'A', and bytes 05
		// 00 give 5.
		Assert.Equal((true, 'A', (short)5), (flags.on, flags.letter, flags.count));
	}

	/// <summary>
	/// ToStruct reads fields in this declared order, so reordering them changes which bytes each
	/// field gets.
	/// </summary>
	struct Flags { public bool on; public char letter; public short count; }

	[Fact]
	public void ProgressValueAdvancesBySections()
	{
		var seen = new List<float>();
		var p = new ProgressValue(100);
		p.onValueChanged.AddListener(seen.Add);
		p.StartSection(4, 40);          // 4 steps of 10 up to 40
		p.Next(); p.Next();
		// Two steps of 10 reach 20 out of 100, which is 0.2, and leave 2 of the 4 steps.
		Assert.Equal(0.2f, p.proportion, 4);
		Assert.Equal(2, p.remainSectionCount);
		p.Next(); p.Next(); p.Next();   // clamped at the section's end
		Assert.Equal(0.4f, p.proportion, 4);
		p.StartSection(2);              // the rest: 2 steps of 30
		p.SetProportionOfSectionWhenProgressive(0.5f);
		// The section runs from 40 to 100, so half of it is 40 + 0.5 × 60 = 70, a proportion of
		// 0.7.
		Assert.Equal(0.7f, p.proportion, 4);
		p.SetProportionOfSectionWhenProgressive(0.1f); // never goes back
		Assert.Equal(0.7f, p.proportion, 4);
		p.Finish();
		Assert.Equal(1f, p.proportion);
		// A repeated value is still sent. The clamped fifth Next sends 0.4 again and the refused
		// step back sends 0.7 again. Values are rounded to 4 decimals to absorb float error.
		Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.4f, 0.7f, 0.7f, 1f }, seen.ConvertAll(v => (float)System.Math.Round(v, 4)));
	}

	[Fact]
	public void TweenEasingsRunFromStartToEnd()
	{
		Assert.Equal(5f, Tween.Liner(0.5f, 0, 10), 4);
		// Quadratic easing in: 0.5² × 10 = 2.5. Easing out mirrors it as 10 − 2.5 = 7.5.
		Assert.Equal(2.5f, Tween.EaseInQuad(0.5f, 0, 10), 4);
		Assert.Equal(7.5f, Tween.EaseOutQuad(0.5f, 0, 10), 4);
		// The first half eases in at double rate: 2 × 0.25² × 10 = 1.25. The value at 0.75 mirrors
		// it, giving 8.75.
		Assert.Equal(1.25f, Tween.EaseInOutQuad(0.25f, 0, 10), 4);
		Assert.Equal(8.75f, Tween.EaseInOutQuad(0.75f, 0, 10), 4);
		foreach (Tween.Easing ease in new Tween.Easing[] { Tween.Liner, Tween.EaseInQuad, Tween.EaseOutQuad, Tween.EaseInOutQuad })
		{
			// A nonzero start of 2 checks that each easing offsets by the start and reaches the
			// end exactly at time 0 and time 1.
			Assert.Equal(2f, ease(0f, 2, 6), 4);
			Assert.Equal(6f, ease(1f, 2, 6), 4);
		}
	}

	class Pair : KeyAndValue<string, int> { }
	/// <summary>
	/// Closed generic subclasses give TableBase a concrete row type for string keys and int values.
	/// </summary>
	class Table : TableBase<string, int, Pair> { }

	[Fact]
	public void TableBaseKeepsValuesThroughApply()
	{
		var t = new Table();
		t.SetValue("a", 1);
		t.SetValue("b", 2);
		// Setting an existing key overwrites it, so "a" reads 3. A missing key reads as int's
		// default 0.
		t.SetValue("a", 3);
		Assert.Equal(3, t.GetValue("a"));
		Assert.Equal(0, t.GetValue("missing"));
		// Apply runs before the round trip, which reads only the list field.
		t.Apply();
		var json = JsonUtilityRoundTrip(t);
		Assert.Equal(3, json.GetValue("a"));
		Assert.Equal(2, json.GetValue("b"));
		// Reset clears t only. The copy was built from its own new list and is unaffected.
		t.Reset();
		Assert.Equal(0, t.GetValue("a"));
	}

	// The list is what is serialized: a copy built from it alone reads the same table.
	static Table JsonUtilityRoundTrip(Table t)
	{
		var copy = new Table();
		// A new List wraps the items so the copy does not share t's list object.
		SceneData.Set(copy, "list", new List<Pair>((List<Pair>)SceneData.Get(t, "list")));
		return copy;
	}
}
