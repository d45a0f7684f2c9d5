/*
 * Guard helpers that throw ArgumentNullException for null arguments.
 */
using System;
using System.Diagnostics;

namespace GaltaTia.Utility
{
    public static class Validate
    {

        [DebuggerStepThrough]
        public static void ArgumentNotNull(object argument)
        {
            if (argument == null)
                throw new ArgumentNullException("argument");
        }

        [DebuggerStepThrough]
        public static void AtLeastOneArgumentNotNull(string error, params object[] objects)
        {
            foreach (object o in objects)
            {
                if(o != null) return;
            }

            // This is reached when every object is null or none were given, and error becomes the
            // exception's parameter name.
            throw new ArgumentNullException(error);
        }
    }
}
