using System.Security;

namespace Hybridizer.Runtime.CUDAImports.cusparse
{
    public partial class CUBSPARSE_64_75
    {

    }
}
