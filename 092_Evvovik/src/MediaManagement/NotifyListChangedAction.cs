/*
 * Kinds of list change numbered one to four; zero, the default value, names none.
 */
namespace Evvovik.MediaManagement
{
    public enum NotifyListChangedAction
    {
        Remove = 1,
        Add = 2,
        Reset = 3,
        Clear = 4,
    }
}
