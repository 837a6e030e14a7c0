/*
 * Shows the power level as text with one decimal place on a TMP_Text on the same object.
 */
using TMPro;
using UnityEngine;

namespace Enemies.Runtime
{
    public class UiPowerLevelText : UiPowerLevel
    {
        private TMP_Text _tmpText;

        private void OnEnable()
        {
            Initialize();
            
            _tmpText = GetComponent<TMP_Text>();
            _isInitialized &= _tmpText != null;
        }

        protected override void UpdateUi()
        {
            // For example, a level of 1234.56 is shown as 1234.6.
            _tmpText.text = _powerLevel.ToString("F1");
        }
    }
}
