/*
 * The same rectification options in a second namespace, with the same values 0 through 3.
 */
using System;

namespace nsAG_Assembly_ALN
{
    [Serializable]
    public enum eAG_Rectification { None = 0, HalfwavePositive, HalfwaveNegitive, FullWave }
}
