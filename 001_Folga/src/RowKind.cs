using System;

namespace Folga
{
    /// <summary>
    /// Info is first, so default(RowKind) is Info
    /// </summary>
    enum RowKind { Info, Switch, Action }
}
