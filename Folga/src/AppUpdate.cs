/*
 * Plain data holder for one app's update; Truncated reports whether Id ends in an ellipsis.
 */
using System;
using System.Drawing;

namespace Folga {
    internal sealed class AppUpdate {
        public string Name = "", Id = "", Current = "", Available = "", Status = "";
        public int Code;
        public Image Icon;
        public bool Truncated { get { return Id.EndsWith("…"); } }
    }
}
