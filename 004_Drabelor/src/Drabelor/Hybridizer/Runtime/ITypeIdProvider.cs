/*
 * Declares a contract that maps a System.Type to an integer identifier.
 */
using System;


namespace Drabelor.Hybridizer.Runtime
{
    public interface ITypeIdProvider
    {
        int GetTypeID(System.Type t);
    }
} // namespace Drabelor.Hybridizer.Runtime
