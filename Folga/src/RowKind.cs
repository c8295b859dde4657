using System;

namespace Folga
{
    /// <summary>
    /// Info is first, so default(RowKind) is Info. The other names are how pages call the three
    /// kinds RowList draws: Static, Text and Protect rows have no button, Link and Neutral rows do.
    /// </summary>
    enum RowKind { Info, Switch, Action, Static = Info, Text = Info, Link = Action, Neutral = Action, Protect = Info }
}
