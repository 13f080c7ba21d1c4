/*
 * Tracks one quantity held between 0 and a capacity of 100. Accumulate and Decrease clamp into
 * that range, Withdraw hands back at most what is stored, and Flush empties it.
 */
using UnityEngine;

namespace RalraRix.Data
{
    public class AccumulatorMeter
    {
        private float _accumulation = 0;
        private float _capacity = 100;

        public float Collected
        {
            get { return _accumulation; }
        }

        public void Init(float dirt)
        {
            _accumulation = dirt;
	}

        public void Accumulate(float amout)
        {
            _accumulation = Mathf.Clamp(_accumulation+amout, 0, _capacity);
        }

        public void Decrease(float amount)
        {
            _accumulation = Mathf.Clamp(_accumulation - amount, 0, _capacity);
        }

        /// <summary>
        /// Returns the amount actually removed. Asking for 30 with 12 stored returns 12 and leaves
        /// 0; an amount equal to the stored value also takes the else branch and empties the meter.
        /// </summary>
        public float Withdraw(float amout)
        {
            if (_accumulation > amout)
            {
                _accumulation -= amout;
                return amout;
            }

            else
            {
                amout = _accumulation;
                _accumulation = 0;
                return amout;
            }
        }


        public void Flush()
        {
            _accumulation = 0;
        }
    }
}
