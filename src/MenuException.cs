/*
 * An Exception subclass that only passes its message to the base.
 */
using System;

namespace PrivoTro.DragonFire
{
    public class MenuException : Exception
    {
        public MenuException(string msg) : base(msg)
        {
        }
    }
}
