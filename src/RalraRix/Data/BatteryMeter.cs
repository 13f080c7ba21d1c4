/*
 * Simulates an energy level from 0 to 100 that rises while the activity level is Charging and
 * drains at one, two or three times the consumption rate for Low, Moderate and High. Callers set
 * ActivityLevel, then call Step with the elapsed seconds each tick, and State sorts the current
 * energy into four bands. Both modifiers start at 1, so the base rates apply until a caller
 * changes them.
 */
using UnityEngine;

namespace RalraRix.Data
{
    public class BatteryMeter 
    {
        private float _recoveryMod, _consumptionMod;

        private Intensity _intensity;
        private float _energy;
        private float _recoveryRate;
        private float _consumptionRate;

        public float RecoveryModifier
        {
            get { return _recoveryMod; }
            set { _recoveryMod = value; }
        }

        public float ConsumptionModifier
        {
            get { return _consumptionMod; }
            set { _consumptionMod = value; }
        }


        #region Constructor
        public BatteryMeter(float energy, float recoveryRate, float consumptionRate)
        {
            _recoveryMod = 1.0f;
            _consumptionMod = 1.0f;
            _recoveryRate = recoveryRate;
            _consumptionRate = consumptionRate;
            _energy = energy;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Example: with consumption rate 2, modifier 1 and High intensity, Step(0.5) removes
        /// 0.5*3*2 = 3 energy. Intensity values not listed in the switch leave energy unchanged.
        /// </summary>
        public void Step(float seconds)
        {
            switch (_intensity)
            {
                case Intensity.Charging:
                    // Charging applies the recovery modifier, the drains below the consumption one.
                    _energy = Mathf.Clamp(_energy + (seconds * _recoveryRate*_recoveryMod), 0, 100);
                    break;

                case Intensity.Low:
                    _energy = Mathf.Clamp(_energy - (seconds * _consumptionRate*_consumptionMod), 0, 100);
                    break;

                case Intensity.Moderate:
                    _energy = Mathf.Clamp(_energy - (seconds*2) * _consumptionRate*_consumptionMod, 0, 100);
                    break;

                case Intensity.High:
                    _energy = Mathf.Clamp(_energy - (seconds*3) * _consumptionRate*_consumptionMod, 0, 100);
                    break;


            }
        }

        /// <summary>
        /// Sets energy directly; the 0 to 100 range is applied only on the next Step.
        /// </summary>
        public void Init(float energy)
        {
            _energy = energy;
        }

        #endregion

        #region Getters & Setters

        /// <summary>
        /// The thresholds are strict: exactly 90 is Normal, exactly 40 is Tired, and 20 or below is
        /// Very_tired.
        /// </summary>
        public EnergyState State
        {
            get
            {
                if (_energy > 90)
                    return EnergyState.Well_Rested;
                if (_energy > 40)
                    return EnergyState.Normal;
                if (_energy > 20)
                    return EnergyState.Tired;

                return EnergyState.Very_tired;
            }
        }

        public Intensity ActivityLevel
        {
            get { return _intensity;}
            set { _intensity = value; }
        }

        public float Remaining
        {
            get { return _energy; }
        }

        #endregion
    
    }
}
