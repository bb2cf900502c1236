/*
 * Three internal layout kinds, numbered implicitly from zero with Bitewing first.
 */
namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    internal enum AnatomicLayout
    {
        Bitewing,
        Xray,
        PhotoStatus
    }
}
