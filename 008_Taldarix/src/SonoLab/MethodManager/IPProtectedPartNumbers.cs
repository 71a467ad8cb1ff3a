using System;
using System.Collections.Generic;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Defines IP part numbers which should be IP protected and require scanning before specific actions are permitted
    /// </summary>
    public static class IPProtectedPartNumbers
    {
        private static HashSet<int> _consumablePartNumbers;

        private const int ONETUBE_PART_NUMBER = 520249;
        private const int AFATUBE_PART_NUMBER = 520272;

        static IPProtectedPartNumbers()
        {
            _consumablePartNumbers = new HashSet<int>();
            _consumablePartNumbers.Add(ONETUBE_PART_NUMBER);
            _consumablePartNumbers.Add(AFATUBE_PART_NUMBER);
        }

        public static bool RequiresIPValidation(int consumablePartNumber)
        {
            return _consumablePartNumbers.Contains(consumablePartNumber);
        }
    }
}
