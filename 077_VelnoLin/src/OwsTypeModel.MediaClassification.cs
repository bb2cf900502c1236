using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes a MediaClassification as field 1 of the message, using fixed wire numbers 1 to 35
    /// rather than the enum's own numeric values, so reordering or renumbering the enum does not
    /// change the bytes written.
    /// </summary>
    private static void Write(VelnoLin.Tools.Extensions.Media.MediaClassification o, object @as)
    {
        // The header goes out before the value is checked, so an unknown value still leaves a
        // field-1 header on the writer when the exception is thrown.
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)@as);
        // Each wire number is part of the stored format: changing one makes old data read back as
        // a different classification, and a new member needs a new number above 35.
        switch (o)
        {
        case VelnoLin.Tools.Extensions.Media.MediaClassification.HLS: ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)@as); return;
        // The short WriteInt32 calls and the fully qualified ProtoWriter.WriteInt32 calls are both
        // expected to write the same varint.
        case VelnoLin.Tools.Extensions.Media.MediaClassification.Bumpers: WriteInt32(2, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.MP4: ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.MP3: WriteInt32(4, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VideoBig: WriteInt32(5, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.Mp4RetouchedStoryboard: WriteInt32(6, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VideoSD: WriteInt32(7, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.V3GPPSA: WriteInt32(8, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.AACEN: WriteInt32(9, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.OGGVorbis: ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEOGIF: WriteInt32(11, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEOHERO: WriteInt32(12, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.MP4GoogleRetouched: WriteInt32(13, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEOPREVIEW: WriteInt32(14, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEODUR_SPRITESHEET: WriteInt32(15, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEOTHUMB_SMALL: WriteInt32(16, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.SRDUCK: ProtoBuf.ProtoWriter.WriteInt32(17, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEODUR_IMAGE: ProtoBuf.ProtoWriter.WriteInt32(18, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.ImageDuck: ProtoBuf.ProtoWriter.WriteInt32(19, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.AUX_VP8: WriteInt32(20, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.Base: WriteInt32(21, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.OP_VIDEO: WriteInt32(22, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.SP_CMAF: WriteInt32(23, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.OP_AUDIO: ProtoBuf.ProtoWriter.WriteInt32(24, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.VIDEOTHUMB: ProtoBuf.ProtoWriter.WriteInt32(25, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.ANDROIDTHUMB: WriteInt32(26, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.MP3COVERART: ProtoBuf.ProtoWriter.WriteInt32(27, (ProtoBuf.ProtoWriter)@as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.OriginalArtwork: WriteInt32(28, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.RenderSpecUuid: WriteInt32(29, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.CaptureIntendedResult: WriteInt32(30, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.GpuRetouch: WriteInt32(31, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.SrGpu: WriteInt32(32, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.CpuRetouch: WriteInt32(33, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.AuthenticityResult: WriteInt32(34, @as); return;
        case VelnoLin.Tools.Extensions.Media.MediaClassification.TiledLayers: ProtoBuf.ProtoWriter.WriteInt32(35, (ProtoBuf.ProtoWriter)@as); return;
        // Any value without a case, such as a number cast to the enum or a member added without a
        // wire number, ends up here and is reported through ThrowEnumWriteException.
        default:
            ThrowEnumWriteException(@as, o);
            return;
        }
    }
}
