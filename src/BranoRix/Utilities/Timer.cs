namespace BranoRix.Utilities
{
    /// <summary>
    /// Countdown timer: durations are in milliseconds, ticks in seconds. Once run out it stays run
    /// out, and Tick keeps returning true, until Reset or Start.
    /// </summary>
    public class Timer
    {
        private float _duration;
        private float _elapsed;
        private bool _started;

        /// <summary>
        /// (Re)starts the timer from zero with the given duration in milliseconds.
        /// </summary>
        public void Start(float durationMs)
        {
            _duration = durationMs;
            _elapsed = 0.0f;
            _started = true;
        }

        /// <summary>
        /// Advances a started timer by the given seconds; true once the duration has passed. A
        /// stopped timer does nothing and gives false.
        /// </summary>
        public bool Tick(float seconds)
        {
            if (!_started)
            {
                return false;
            }

            _elapsed += seconds * 1000.0f;
            return _elapsed >= _duration;
        }

        /// <summary>
        /// True from Start until Reset, also after the timer has run out.
        /// </summary>
        public bool Started()
        {
            return _started;
        }

        /// <summary>
        /// True when the timer is started and has run out, without advancing it.
        /// </summary>
        public bool Ticked()
        {
            return _started && _elapsed >= _duration;
        }

        /// <summary>
        /// Stops the timer and clears the elapsed time.
        /// </summary>
        public void Reset()
        {
            _started = false;
            _elapsed = 0.0f;
        }
    }
}
