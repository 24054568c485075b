namespace Hybridizer.Runtime.CUDAImports.cusparse
{
    /// <summary>
    /// Empty type; it holds no members and declares no behavior.
    /// </summary>
    public class CUBSPARSE_64_80
    {
    }
}
