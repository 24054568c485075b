/*
 * Enum with two values, Unknown and Transitive, exposed under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace Drabelor.Hybridizer
{
    [Guid("80F6B6AD-F592-42E4-A7A4-EC121403D5AD")]
    public enum VectorizerIntrinsicReturn
    {
        Unknown,
        Transitive,
    }
}
