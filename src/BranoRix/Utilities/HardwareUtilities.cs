using UnityEngine;

namespace BranoRix.Utilities
{
    /// <summary>
    /// Answers about the device the game runs on.
    /// </summary>
    public static class HardwareUtilities
    {
        private static bool _retinaDecided;
        private static bool _loadRetinaAssets;

        /// <summary>
        /// True when the screen is larger than 1024 pixels on its long side, so the full size
        /// sprite sheets are used instead of the 1k ones. Decided at first call and kept for the
        /// session.
        /// </summary>
        public static bool LoadRetinaAssets()
        {
            if (!_retinaDecided)
            {
                _loadRetinaAssets = Mathf.Max(Screen.width, Screen.height) > 1024;
                _retinaDecided = true;
            }

            return _loadRetinaAssets;
        }

        /// <summary>
        /// True for devices with less than 1 GB of memory.
        /// </summary>
        public static bool IsDeviceOldPieceOfJunk()
        {
            return SystemInfo.systemMemorySize < 1024;
        }
    }
}
