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
            PowerLevelManager.Instance.Register(grunt);
            PowerLevelManager.Instance.Register(new Stats { Power = 50.25f });
            Engine.Frame();

            Assert.Equal(250.25f, PowerLevelManager.Instance.CurrentPowerLevel);
            Assert.Equal("250.2", label.text);
            Assert.Equal(250.25f, slider.value);
            Assert.Equal(5000f, slider.maxValue);

            PowerLevelManager.Instance.Unregister(grunt);
            Engine.Frame();
            Assert.Equal("150.2", label.text);
        }
    }
}
