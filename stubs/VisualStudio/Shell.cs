// Stand-in for Visual Studio's shell package services, the extension's host: only what the
// extension calls.
using System;

namespace Microsoft.VisualStudio.Shell
{
    public abstract class Package
    {
        /// <summary>
        /// Gives the host's DTE for typeof(EnvDTE.DTE), and null for any service the stand-in
        /// does not offer.
        /// </summary>
        public static object GetGlobalService(Type serviceType)
        {
            return serviceType == typeof(EnvDTE.DTE) ? new EnvDTE.DTE() : null;
        }
    }
}
