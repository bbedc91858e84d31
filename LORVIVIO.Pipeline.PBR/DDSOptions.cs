/*
 * Two enums list texture compression formats and input options for DDS output. Each value's
 * Description attribute holds its command-line switch text, so code can turn a chosen value into
 * its switch by reading that attribute.
 */
using System.ComponentModel;

namespace LORVIVIO.Pipeline.PBR
{
    public enum DDSCompression
    {
        [Description("-fast")] Fast,
        [Description("-nocuda")] NoCuda,
        [Description("-rgb")] RGB,
        [Description("-bc1")] DXT1,
        [Description("-bc1n")] DXT1_NM,
        [Description("-bc1a")] DXT1_A,
        [Description("-bc2")] DXT3,
        [Description("-bc3")] DXT5,
        [Description("-bc3n")] DXT5_NM,
        [Description("-bc4")] ATI1,
        [Description("-bc5")] ATI2_3Dc
    }

    public enum DDSInputOption
    {
        [Description("-color")] Color,
        [Description("-normal")] Normal,
        [Description("-tonormal")] ToNormal,
        [Description("-clamp")] Clamp,
        [Description("-repeat")] Repeat,
        [Description("-nomips")] NoMips
    }
}
