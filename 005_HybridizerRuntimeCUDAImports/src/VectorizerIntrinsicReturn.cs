using System;
using System.Runtime.InteropServices;

namespace Hybridizer.Runtime.CUDAImports
{
    /// <summary>
    /// Describes how a method must behave when it must be vectorized. This depends on f(int) parameters beeing vectorized or not.
    /// </summary>
    [Guid("80F6B6AD-F592-42E4-A7A4-EC121403D5AD")]
    public enum VectorizerIntrinsicReturn
    {
        /// <summary>
        /// Default behavior, return kind is unknown and must throw an exception. Must not be used
        /// </summary>
        Unknown = 0, 
        /// <summary>
        /// If all arguments are vectorized, result is vectorized, if no one is vectorized, result is not vectorized. Using mixed input will throw an exception.
        /// </summary>
        Transitive = 1, 
        /// <summary>
        /// Arguments can be mixed, result is always vectorized
        /// </summary>
        VectorTransitive = 2, 
        /// <summary>
        /// Result is never vectorized, even if parameters are
        /// </summary>
        Unchanged = 3, 
        /// <summary>
        /// Result is always vectorized, even if parameters are not
        /// </summary>
        Vectorized = 4
    }
}
