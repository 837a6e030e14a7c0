/*
 * Base for UI widgets that show the power level. Each frame it reads the manager's total and calls
 * UpdateUi only when the value has changed, leaving subclasses to draw the stored level and
 * maximum.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Enemies.Runtime
{
    public abstract class UiPowerLevel : MonoBehaviour
    {
        private PowerLevelManager _powerLevelManager;
        
        protected bool _isInitialized;
        protected float _maxPowerLevel;
        /// <summary>
        /// Starting at float.MinValue makes the first read differ from the stored value, so the
        /// first update always draws.
        /// </summary>
        protected float _powerLevel = float.MinValue;

        private void Update()
        {
            if (!NeedsUpdate())
                return;
            
            UpdateUi();
        }

        private bool NeedsUpdate()
        {
            if (!_isInitialized) 
                return false;

            var level = _powerLevelManager.CurrentPowerLevel;

            if (Mathf.Approximately(level, _powerLevel))
                return false;

            _powerLevel = level;
            _maxPowerLevel = _powerLevelManager.MaxPowerLevel;
            return true;
        }

        protected abstract void UpdateUi();

        protected void Initialize()
        {
            // Subclasses call this on enable; without a manager in the scene, Update does nothing.
            _powerLevelManager = FindObjectOfType<PowerLevelManager>();
            _isInitialized = _powerLevelManager != default;
        }
    }
}
