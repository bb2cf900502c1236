/*
 * Flag set of choices a selection offers; VolumeOrMultipleFiles is both bits.
 */
using System;

namespace Evvovik.ImportModule.HelperTypes;

[Flags]
public enum VolumeOrMultipleFileCapability
{
    AbortOnly = 0b01,
    Volume = 0b10,
    MultipleFiles = 0b100,
    VolumeOrMultipleFiles = Volume | MultipleFiles,
}
