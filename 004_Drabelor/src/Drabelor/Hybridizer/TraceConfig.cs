/*
 * Mutable trace settings whose properties simply read and write backing fields with fixed starting
 * values: tracing off, level 2, 100 stack dumps, overflow threshold 200.
 */
namespace Drabelor.Hybridizer
{
    public class TraceConfig
    {
        public int MaxStackDumps
        {
            get
            {
                return _maxStackDumps;
            }
            set
            {
                _maxStackDumps = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public int StackOverflowThreshold
        {
            get
            {
                return _stackOverflowThreshold;
            }
            set
            {
                _stackOverflowThreshold = value;
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        /// <summary>
        /// These initializers run when the object is constructed, so any property that is never set
        /// keeps its value.
        /// </summary>
        private int _maxStackDumps = 100;
        /// <summary>
        /// With no initializer, this takes the bool default, so tracing starts disabled.
        /// </summary>
        private bool _enabled;
        private int _stackOverflowThreshold = 200;
        private int _level = 2;

    }
}
