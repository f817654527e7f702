/*
 * Formats a bool as ON or OFF through a sectioned numeric format.
 */
using System;

namespace UDTools.Helpers
{
    public class StringFormatHelpers
    {
        public static String BoolAsOnOff(bool b)
        {
            return string.Format("{0:ON;0;OFF}", Convert.ToInt32(b));
        }
    }

}
