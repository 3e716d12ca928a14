/*
 * Rectification options: None is pinned to 0, and the rest follow as 1, 2 and 3.
 */
using System;

namespace nsAG_Assembly
{
    [Serializable]
    public enum eAG_Rectification { None = 0, HalfwavePositive, HalfwaveNegitive, FullWave}
}
