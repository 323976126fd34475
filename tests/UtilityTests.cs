/*
 * Checks value helpers that need no frames: BitField packing and conversion, asset-name matching
 * and substitution, TypeHelper reflection and description, Angle arithmetic, and linear
 * interpolation. Interpolation times are built from MonotonicTime.now plus fixed spans, so its
 * results do not depend on how long the test takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo;
using DallaVo.Helper;
using DallaVo.Maths;
using DallaVo.Timing;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The library's value rules: BitField, asset names, type reflection, angles, interpolation.</summary>
    public class UtilityTests
    {
        [Fact]
        public void BitFieldPacksBitsAndConvertsToAndFromInt()
        {
            // Ten bits: 0, 9 and 3 are set, then 3 is cleared again, so only 0 and 9 remain.
            var bits = new BitField(10);
            bits[0] = true;
            bits[9] = true;
            bits[3] = true;
            bits[3] = false;

            // The string is 16 digits with bit 0 rightmost. Bits 0 and 9 give 1 + 512 = 513.
            Assert.Equal("0000001000000001", bits.ToString());
            Assert.Equal(513, bits.ToInt());
            // A negative int survives the round trip through FromInt.
            Assert.Equal(-7, BitField.FromInt(-7).ToInt());
            // Index 10 is past the last bit of a 10-bit field.
            Assert.Throws<ArgumentOutOfRangeException>(() => bits[10] = true);
            // 40 bits do not fit an int, so ToInt throws.
            Assert.Throws<InvalidOperationException>(() => new BitField(40).ToInt());

            // The clone starts equal, and setting a bit in it leaves the original unchanged.
            BitField clone = bits.Clone();
            Assert.Equal(bits, clone);
            clone[1] = true;
            Assert.NotEqual(bits, clone);
        }

        [Fact]
        public void AssetNamesMatchByRuleAndSubstituteWholeComponents()
        {
            // With no rule given, every component must occur somewhere in the name, in any order
            // and ignoring case. "title" is missing from "Menu_Fade", so the next check fails.
            Assert.True(AssetNameHelper.CompareAssetName("Menu_Fade_Background", "background", "menu"));
            Assert.False(AssetNameHelper.CompareAssetName("Menu_Fade", "menu", "title"));
            // MustMatchOrder wants the components in the given order anywhere in the name; "Fade"
            // before "Menu" fails.
            Assert.True(AssetNameHelper.CompareAssetName("a_Menu_Fade_x", AssetNameHelper.CompareRule.MustMatchOrder, "menu", "fade"));
            Assert.False(AssetNameHelper.CompareAssetName("a_Fade_Menu", AssetNameHelper.CompareRule.MustMatchOrder, "menu", "fade"));
            // The FromStart rule ties the sequence to the first components of the name, and its
            // MustNot form holds when the name starts elsewhere.
            Assert.True(AssetNameHelper.CompareAssetName("Menu_Fade_x", AssetNameHelper.CompareRule.MustMatchOrderFromStart, "menu", "fade"));
            Assert.True(AssetNameHelper.CompareAssetName("x_Menu_Fade", AssetNameHelper.CompareRule.MustNotMatchOrderFromStart, "menu", "fade"));
            // EndsWith checks the last components. "Legacy" follows "Background", so that check
            // fails and MustNotEndWith holds.
            Assert.True(AssetNameHelper.CompareAssetName("Photonic_End_Of_Life", AssetNameHelper.CompareRule.EndsWith, "end", "of", "life"));
            Assert.False(AssetNameHelper.CompareAssetName("Fade_Background_Legacy", AssetNameHelper.CompareRule.EndsWith, "background"));
            Assert.True(AssetNameHelper.CompareAssetName("Fade_Background_Legacy", AssetNameHelper.CompareRule.MustNotEndWith, "background"));
            // An empty component list is rejected.
            Assert.Throws<ArgumentException>(() => AssetNameHelper.CompareAssetName("x", new string[0]));

            // "RED_dark" matches the whole components "red_dark" ignoring case, and both are
            // replaced by the single "Blue", while "hero" and "big" stay.
            Assert.Equal("hero_Blue_big", AssetNameHelper.SubstituteAssetName("hero_red_dark_big", "RED_dark", "Blue"));
        }

        private class Sample
        {
            public int count = 2;
            public string label = "x";
            public void Bump(int by) { count += by; }
        }

        [Fact]
        public void TypeHelperInvokesByNameAndDescribesData()
        {
            var sample = new Sample();
            // The method is found by name and called with the argument array: 2 + 3 = 5.
            TypeHelper.InvokeMethod(sample, "Bump", new object[] { 3 });
            Assert.Equal(5, sample.count);

            // A dictionary prints as bracketed "key: value" pairs, a string in single quotes, and
            // any other object as its type name followed by field=value entries.
            Assert.Equal("[a: 1, b: 2]", TypeHelper.GetStringForSerialisableData(new SortedDictionary<string, int> { { "a", 1 }, { "b", 2 } }));
            Assert.Equal("'word'", TypeHelper.GetStringForSerialisableData("word"));
            string described = TypeHelper.GetStringForSerialisableData(sample);
            Assert.StartsWith("[Sample: ", described);
            Assert.Contains("count=5", described);
            Assert.Contains("label='x'", described);

            // The handler's type list includes the concrete interpolator types found for
            // BaseInterpolator.
            var implementations = TypeHelper.AcquireConcreteClassHandler<BaseInterpolator>().allTypes.ToList();
            Assert.Contains(typeof(Vector3VelocityLinearMonotonicTimeInterpolator), implementations);
        }

        [Fact]
        public void AnglesClampNormaliseAndLerp()
        {
            // 400 degrees clamped between 0 and 90 gives 90.
            Assert.Equal(90f, Angle.FromDegrees(400f).Clamp(Angle.degrees0, Angle.degrees90).ToDegrees(), 3);
            Assert.Equal(-1f, Angle.FromDegrees(-720f).Normalise(Angle.degrees360, true), 5);
            // Two thirds of the way from 0 to 90 is 60.
            Assert.Equal(60f, Angle.Lerp(Angle.degrees0, Angle.degrees90, 2f / 3f).ToDegrees(), 3);
        }

        [Fact]
        public void LinearInterpolationBetweenAndBeyondItsPoints()
        {
            MonotonicTime start = MonotonicTime.now;
            var t0 = new MonotonicInterpolationTime(start);
            var interpolation = Interpolation<MonotonicInterpolationTime, Vector3>
                .Create<Vector3LinearInterpolator<MonotonicInterpolationTime>>(t0, Vector3.zero);
            Vector3 reported = Vector3.one;
            interpolation.onUpdate += (time, data) => reported = data;

            // With only the starting point, any time reports the starting value.
            interpolation.CalculateInterpolatedData(t0.Add(TimeSpan.FromSeconds(1)));
            Assert.Equal(Vector3.zero, interpolation.currentData);

            // With a point at 2 s and x = 4, the time of 1 s is halfway, so x = 2. onUpdate hands
            // out the same value.
            interpolation.AddDataPoint(t0.Add(TimeSpan.FromSeconds(2)), new Vector3(4f, 0f, 0f));
            interpolation.CalculateInterpolatedData(t0.Add(TimeSpan.FromSeconds(1)));
            Assert.Equal(2f, interpolation.currentData.x, 4);
            Assert.Equal(interpolation.currentData, reported);

            // Past the last point the line carries on: at 3 s, x = 4 × 3/2 = 6.
            interpolation.CalculateInterpolatedData(t0.Add(TimeSpan.FromSeconds(3)));
            Assert.Equal(6f, interpolation.currentData.x, 4);
        }
    }
}
