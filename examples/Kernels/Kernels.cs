/*
 * Two sample kernels for the build task: a static entry point, and an instance one that reads the
 * Scale field, each exported under its EntryPoint name.
 */
using Hybridizer.VSIntegration.BuildSatelliteTask;

namespace Kernels
{
    public class Vectors
    {
        public float Scale;

        [EntryPoint("add")]
        public static void Add(int n, float[] a, float[] b)
        {
            for (int i = 0; i < n; i++)
                a[i] += b[i];
        }

        [EntryPoint("scale")]
        public void Multiply(int n, float[] a)
        {
            for (int i = 0; i < n; i++)
                a[i] *= Scale;
        }
    }
}
