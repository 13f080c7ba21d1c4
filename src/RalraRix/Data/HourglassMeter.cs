/*
 * Models two chambers, each held to 0 to 100. Fill and Consume change the top, Flush drains the
 * bottom, and Step moves contents from top to bottom at the digestion rate per unit of time; Init
 * sets both chambers directly.
 */
using UnityEngine;


namespace RalraRix.Data
{
    public class HourGlassMeter
    {
        private float _top, _bottom;
        private float _digestion;

        public float Top
        {
            get { return _top; }
        }
        public float Bottom
        {
            get { return _bottom; }
        }

        public HourGlassMeter(float digestion)
        {
            _digestion = digestion;
        }

        public void Init(float top, float bottom)
        {
            _top = top;
            _bottom = bottom;
        }

        public void Flush(float amount)
        {
            _bottom = Mathf.Clamp(_bottom - amount, 0, 100);
        }
        public void Fill(float amount)
        {
            _top = Mathf.Clamp(_top + amount, 0, 100);
        }

        public void Consume(float consumption)
        {
            _top = Mathf.Clamp(_top - consumption, 0, 100);
        }

        /// <summary>
        /// Example: top 10, digestion 4 and time 2 give a reduction to 2, so 8 moves to the bottom.
        /// The amount moved is capped by what the top holds, and if the bottom hits 100 the excess
        /// is not returned to the top.
        /// </summary>
        public void Step(float time)
        {
            if (_top >0)
            {
                float reduction = Mathf.Clamp(_top - _digestion * time, 0, 100);
                _bottom = Mathf.Clamp(_bottom + (_top - reduction), 0, 100);
                _top = reduction;
            }
        }
    }
}
