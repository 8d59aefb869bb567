/*
 * Bit flags stored in a short, so values combine, e.g. Billet | DanfeView is 3.
 */
using System;

namespace Evvinor.AuthServer.Enums.Application
{
    [Flags]
    public enum AllowedServices : short
    {
        None = 0,

        Billet = 1 << 0,

        DanfeView = 1 << 1
    }
}
