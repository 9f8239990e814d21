/*
 * Infers the execution environment from the core library's assembly name. IsDesignTime and
 * IsRunTime report whether the upper-cased full name ends in DESIGN or RUNTIME, so at most one of
 * them is true and both can be false.
 */
using System;
using System.Windows.Forms;

namespace CalibrationPointListUtil
{
    public class DesignerUtil
    {
        public static Boolean IsDesignTime()
        {
            System.Reflection.Assembly assem = typeof(int).Assembly;
            if( assem != null && assem.FullName.ToUpper().EndsWith( "DESIGN" ) )
            {
                return true;
            }

            return false;
        }

        public static Boolean IsRunTime()
        {
            System.Reflection.Assembly assem = typeof(int).Assembly;
            if( assem != null && assem.FullName.ToUpper().EndsWith( "RUNTIME" ) )
            {
                return true;
            }

            return false;
        }
    }
}
