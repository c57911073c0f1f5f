/*
 * Comparison operators with fixed numeric codes. Unknown is 0, so a default or unset value reads
 * as Unknown.
 */
using System;
using Newtonsoft.Json;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public enum EvaluationOperation
    {
        Unknown = 0,
        Equal = 1,
        NotEqual = 2,
        Contains = 3,
        NotContains = 4,
        LargerThan = 5,
        LargerOrEqual = 6,
        SmallerThan = 7,
        SmallerOrEqual = 8
    }

}
