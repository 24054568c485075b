using System.Security;

namespace Hybridizer.Runtime.CUDAImports.cusparse
{
    public partial class CUSPARSE_64_75
    {

    }
}
