/*
 * Holds the data for one display row: text fields that start empty, an icon, a badge, colors that
 * start as Color.Empty, a free Tag, and three callbacks that each receive the row itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace Folga {
    internal sealed class Row {
        public string Title = "", Detail = "", Right = "", ActionText = "", Action2Text = "";
        public Image Icon;
        public Action<Row> Clicked2;
        public RowKind Kind;
        public bool On;
        public Action<Row> Clicked;
        public Action<Row> Opened;
        public Color RightColor = Color.Empty;
        public object Tag;
        public string Badge;
        public Color BadgeBack = Color.Empty, BadgeInk = Color.Empty;
        public bool Highlight;
    }
}
