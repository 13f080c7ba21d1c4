/*
 * Contract for a window that can open, close and report being open.
 */
namespace RalraRix.UI
{
    interface IWindow
    {
        void Open();

        void Close();

        bool IsOpen { get; }
    }
}
