/*
 * Numbering styles; None is 0, the enum's default value.
 */
using System;

namespace MSOffice.Word2007
{
    public enum NumberingType
    {
        None = 0,
        Bullet = 1,
        Decimal = 2
    }
}
