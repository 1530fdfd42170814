/*
 * Pairs an image file name with its raw bytes; both start null.
 */
namespace SOLRELIO.GalreVik.Mobile.Common.Models;
public class ArtImage
{
    public string FileName { get; set; }
    public byte[] Image { get; set; }
}
