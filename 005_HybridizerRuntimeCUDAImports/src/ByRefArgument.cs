using Hybridizer.Runtime.CUDAImports;

namespace Hybridizer.Runtime.CUDAImports
{
	/// <summary>
	/// Models a CUDA __local __device__ pointer, emulated on CPU
	/// Model a reference to T
	/// Useful to avoid dynamic memory allocation while performing p/ invokes
	/// </summary>
    public struct ByRefArgument<T>
    {
        /// <summary>
        /// marshalled data
        /// </summary>
        public T data;
    }
    /// <summary>
    /// Changes how DeclareLocalVariable behaves
    /// PerLane will yield a variable per lane/ thread (default behavior, useful for parallel algorithms)
    /// BlockShared will yield a variable per block -> use to expose shared memory within a thread block
    /// no other behavior is supported at the moment. Semantics may change depending on the target hardware.
    /// </summary>
    public enum StackAllocBehaviorEnum
    {
        /// <summary>
        /// Default behavior, stack variables are per lane, useful for lock step algorithms.
        /// </summary>
        PerLane = 0, 
        /// <summary>
        /// Block shared behavior, stack variables are per block. Useful to share a memory space within a thread block.
        /// </summary>
        BlockShared = 1, 
        /// <summary>
        /// Default behavior, stack variable are per lane, useful for lock step algorithms.
        /// </summary>
		Default = 0 
	}
}
