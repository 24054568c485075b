/*
 * Declares an empty public class in the cusparse namespace.
 */
namespace Hybridizer.Runtime.CUDAImports.cusparse
{
    /// <summary>
    /// Has no members, so instances hold no state.
    /// </summary>
    public class CUSPARSE_64_80
    {
    }
}
