/*
 * Shows the power level on a Slider found on this object or its children, setting its maximum from
 * the manager on each redraw.
 */
using UnityEngine.UI;

namespace Enemies.Runtime
{
    public class UiPowerLevelSlider : UiPowerLevel
    {
        private Slider _slider;

        private void OnEnable()
        {
            Initialize();
            
            _slider = GetComponentInChildren<Slider>();
            // If no Slider is found, the widget stays uninitialized and never redraws.
            _isInitialized &= _slider != null;
        }

        protected override void UpdateUi()
        {
            _slider.maxValue = _maxPowerLevel;
            _slider.value = _powerLevel;
        }
    }
}
