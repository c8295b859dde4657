using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga {
    // Propriedade Enabled visível ao leitor de tela (botão desativado NÃO ativa o seu Invoke).
    // Invoke = o mesmo clique do mouse, pelo mesmo caminho (OnClick)
    internal sealed class PressAccessible : Control.ControlAccessibleObject {
        readonly Drawn owner;
        public PressAccessible(Drawn owner) : base(owner) { this.owner = owner; }
        /// <summary>
        /// A TitleBtn with no AccessibleName set takes its name from its own state; every other
        /// control uses the base name.
        /// </summary>
        public override string Name { get { var ttb = owner as TitleBtn; return ttb != null && string.IsNullOrEmpty(owner.AccessibleName) ? ttb.SpokenName : base.Name; } }
        public override AccessibleRole Role { get { return AccessibleRole.PushButton; } }
        public override string DefaultAction { get { return L.T("Apertar"); } }
        public override AccessibleStates State {
            // When disabled, Unavailable is added to the base state rather than replacing it.
            get { return owner.Enabled ? base.State : base.State | AccessibleStates.Unavailable; }
        }
        /// <summary>
        /// A screen-reader invoke on a disabled control does nothing.
        /// </summary>
        public override void DoDefaultAction() { if (owner.Enabled) owner.Press(); }
    }

    // Linha de texto; link=true vira um botão discreto.
    internal sealed class TextLine : Drawn {
        string text = "";
        Color color = Theme.Secondary;
        float px = 15;
        public bool Link;
        public TextLine() { Height = Theme.S(24); }
        // Marca que isso é um botão de verdade: sem o mãozinha o link não convida ao clique.
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // Set on every move, so changing Link later takes effect on the next move.
            Cursor = Link ? Cursors.Hand : Cursors.Default;
        }
        /// <summary>
        /// Null becomes empty text.
        /// </summary>
        public void Set(string value, Color c, float size = 15) { text = value ?? ""; color = c; px = size; Invalidate(); }
        protected override void Draw(Graphics g) {
            Font f = Theme.UI(px);
            // Text is cut to the control's width, and the underline below uses the width of that
            // cut text.
            string t = Theme.Ellipsize(text, f, Width);
            float y = Theme.BaselineIn(0, Height, f);
            Color tc = Theme.Retint(color);
            Theme.Write(g, t, f, tc, 0, y);
            // The underline sits 3 scaled px below the baseline and is drawn only while a link is
            // hovered.
            if (Link && Hovered) using (var p = new SolidBrush(tc))
                g.FillRectangle(p, 0, y + Theme.F(3), Theme.Measure(t, f), Theme.F(1));
        }
    }
}
