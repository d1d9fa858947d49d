using System;

using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.E7760x.Alignments;

/// <summary>
/// This class defines an externally visible api for remote head cal file access
/// It supports direct operations on the remote head controller using non-template cal files.
/// 
/// Enum is provided so that the operations may be used in electronic key searches.
/// </summary>
namespace Keysight.ObtPhysics.NG.E7760x
{
    public enum CalTableOp
    {
        /// <summary>
        /// Values are implicit, 0 to 3 in declaration order; inserting or reordering members
        /// changes the value of every later member.
        /// </summary>
        Load,
        Store,
        Default,
        Import
    };
}
