/*
 * Holds a file name paired with an optional integer index.
 */
namespace Evvovik.MediaStorage.MediaService;

class IndexFileNamePair
{
    public string FileName { get; set; }
    public int? Index { get; set; }
}
