/*
 * Covers the enemy power level and its UI, the search for terms in a hierarchy, name tidying,
 * profiler samples and range checks. PowerLevelManager.Instance is null until a manager component
 * is added. Stats are registered on it, and the text and slider components pick up the total on
 * the next Engine.Frame, so each power test registers first and runs a frame before asserting.
 */
using System.Linq;
using Enemies.EnemyAi;
using Enemies.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EnemiesRuntimeTests : SceneTest
    {
        private class Stats : IEnemyStats
        {
            public float Power { get; set; }
        }

        [Fact]
        public void PowerLevel_RegisteredStatsAreSummedAndShownByTextAndSlider()
        {
            new GameObject("Manager").AddComponent<PowerLevelManager>();
            var text = new GameObject("Text");
            var label = text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<UiPowerLevelText>();
            var bar = new GameObject("Bar");
            var slider = new GameObject("Slider").AddComponent<Slider>();
            slider.transform.parent = bar.transform;
            bar.AddComponent<UiPowerLevelSlider>();

            var grunt = new Stats { Power = 100 };
            PowerLevelManager.Instance.Register(grunt);
            // Registering the same instance twice counts it twice: 100 + 100 + 50.25 = 250.25,
            // shown as "250.2".
            PowerLevelManager.Instance.Register(grunt);
            PowerLevelManager.Instance.Register(new Stats { Power = 50.25f });
            Engine.Frame();

            Assert.Equal(250.25f, PowerLevelManager.Instance.CurrentPowerLevel);
            Assert.Equal("250.2", label.text);
            Assert.Equal(250.25f, slider.value);
            // The slider takes the raw total against a maximum of 5000.
            Assert.Equal(5000f, slider.maxValue);

            // Unregistering grunt drops one of its two entries: 250.25 − 100 = 150.25, shown as
            // "150.2".
            PowerLevelManager.Instance.Unregister(grunt);
            Engine.Frame();
            Assert.Equal("150.2", label.text);
        }
    
        [Fact]
        public void UiPowerLevel_UpdatesOnlyOnceInitialisedAndWhenTheLevelChanges()
        {
            var early = new GameObject("Early");
            var earlyLabel = early.AddComponent<TextMeshProUGUI>();
            early.AddComponent<UiPowerLevelText>();
            // The early label's UI was added while no manager existed, and its text is still null
            // after a manager appears and a frame runs.
            Assert.Null(PowerLevelManager.Instance);

            new GameObject("Manager").AddComponent<PowerLevelManager>();
            // This slider UI has no Slider beneath it, yet the frame runs and the text label still
            // updates.
            var noSlider = new GameObject("NoSlider").AddComponent<UiPowerLevelSlider>();
            var text = new GameObject("Text");
            var label = text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<UiPowerLevelText>();
            PowerLevelManager.Instance.Register(new Stats { Power = 10 });
            Engine.Frame();
            Assert.Null(earlyLabel.text);
            Assert.Equal("10.0", label.text);

            label.text = "unchanged";
            // A different instance of equal power is unregistered. The label keeps the hand-set
            // text, showing the level did not change and the UI did not rewrite it.
            PowerLevelManager.Instance.Unregister(new Stats { Power = 10 });
            Engine.Frame();
            Assert.Equal("unchanged", label.text);
        }

        private class Term : MonoBehaviour, IPowerLevelTerm
        {
        }

        [Fact]
        public void GetTermsInChildren_SkipsTheRootAndWhatLiesBelowATerm()
        {
            var root = new GameObject("Root");
            root.AddComponent<Term>();
            var holder = new GameObject("Holder");
            holder.transform.parent = root.transform;
            var first = holder.AddComponent<Term>();
            var nested = new GameObject("Nested");
            nested.AddComponent<Term>();
            nested.transform.parent = holder.transform;
            var plain = new GameObject("Plain");
            plain.transform.parent = root.transform;
            var deep = new GameObject("Deep");
            var second = deep.AddComponent<Term>();
            deep.transform.parent = plain.transform;

            // The root's own term and Nested, which lies below Holder's term, are left out. Plain
            // has no term, so the search goes on down to Deep, and Deep's term is listed before
            // Holder's.
            Assert.Equal(new IPowerLevelTerm[] { second, first }, root.GetTermsInChildren());
        }

        [Fact]
        public void NiceNames_StripPrefixesAndSuffixesAsWritten()
        {
            // Both test suffixes and the WeaponData_ prefix are removed, and null gives an empty
            // string; NiceName of the survivor name yields "TEST".
            Assert.Equal("Rifle", "WeaponData_Rifle_NO_DAMAGE_TEST".NiceWeaponName());
            Assert.Equal("Rifle", "WeaponData_Rifle_TEST".NiceWeaponName());
            Assert.Equal("Pistol", "Pistol".NiceWeaponName());
            Assert.Equal(string.Empty, ((string)null).NiceWeaponName());
            Assert.Equal("TEST", "SurvivorFeatures_Damage_TEST".NiceName());
            Assert.Equal(string.Empty, "".NiceName());
        }

        [Fact]
        public void ProfilerTest_ShowsEachCalculationAsItsOwnSample()
        {
            new GameObject("Profiled").AddComponent<ProfilerTest>();
            Engine.Frame();
            // One frame of ProfilerTest records samples under exactly two distinct names.
            Assert.Equal(2, Engine.ProfilerSamples.Distinct().Count());
        }

        private class Target : ITargetable
        {
            /// <summary>
            /// All four positions are the same point, so whichever one the range check reads gives
            /// the same result.
            /// </summary>
            public Vector3 Position { get; set; }
            public Vector3 PositionRaw => Position;
            public Vector3 HitPosition => Position;
            public Vector3 HitPositionRaw => Position;
            public event System.Action<ITargetable> OnTargetUpdate;
        }

        [Fact]
        public void IsInRange_IsInclusiveAndNeverTrueForATargetAtInfinity()
        {
            // ProfilerTest serves here only as a component with a transform to measure from.
            var from = new GameObject("From").AddComponent<ProfilerTest>();
            var to = new GameObject("To").transform;
            to.position = new Vector3(3, 0, 4);

            // (3, 0, 4) is 5 from the origin. Range 5 is inclusive, 4.99 is not enough, and (0, 6,
            // 0) at distance 6 is out.
            Assert.True(Vector3.zero.IsInRange(to.position, 5, out var distance));
            Assert.Equal(5, distance);
            Assert.False(from.transform.IsInRange(to, 4.99f));
            Assert.True(from.IsInRange(to, 5));
            Assert.True(from.transform.IsInRange(new Target { Position = to.position }, 5));
            Assert.False(from.transform.IsInRange(new Vector3(0, 6, 0), 5));

            // A point at infinity is out of range even for an infinite range, though ∞ ≤ ∞ would
            // hold, and its distance is reported as float.MaxValue.
            Assert.False(Vector3.zero.IsInRange(Vector3.positiveInfinity, float.PositiveInfinity, out distance));
            Assert.Equal(float.MaxValue, distance);
            Assert.False(Vector3.zero.IsInRange(Vector3.positiveInfinity, float.PositiveInfinity));
        }
    }
}
