/*
 * Maps a runtime Type to an integer type identifier.
 */
using System;
namespace Drabelor.Hybridizer.Runtime
{
    public interface ITypeIdProvider
    {
        int GetTypeID(Type t);
    }
}
