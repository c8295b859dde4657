using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Folga
{
    /// <summary>
    /// The installer's window: asks, installs on a worker thread, then offers to open folga. The
    /// folga.exe it installs travels inside setup.exe as a resource.
    /// </summary>
    internal sealed class Setup : Form
    {
        private readonly byte[] exe;
        private readonly Label heading = new Label();
        private readonly Label lead = new Label();
        private readonly Label footer = new Label();
        private readonly Button primary = new Button();
        private readonly Button close = new Button();
        private bool done;

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            L.Init("auto");
            Application.Run(new Setup(Payload()));
        }

        // O folga.exe que vem dentro do instalador.
        internal static byte[] Payload()
        {
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("folga.exe"))
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        internal Setup(byte[] exe)
        {
            this.exe = exe;
            Text = L.T("folga · instalador");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 300);
            BackColor = Color.White;
            Font = new Font("Segoe UI", 10f);

            heading.SetBounds(32, 28, 456, 80);
            heading.Font = new Font("Segoe UI", 20f, FontStyle.Bold);
            lead.SetBounds(32, 120, 456, 60);
            footer.SetBounds(32, 200, 456, 24);
            footer.ForeColor = Color.Gray;
            close.SetBounds(268, 244, 106, 34);
            primary.SetBounds(382, 244, 106, 34);
            close.Text = L.T("Fechar");
            close.Click += delegate { Close(); };
            primary.Click += delegate { if (done) OpenFolga(); else Install(); };
            Controls.AddRange(new Control[] { heading, lead, footer, close, primary });
            AcceptButton = primary;
            Ask();
        }

        private void Ask()
        {
            bool update = Installer.Installed;
            heading.Text = L.T(update ? "Atualizar o " : "Instalar o ") + "folga\n" + L.T("neste PC");
            lead.Text = update ? L.F("Já tem um folga aqui. Ele vai ser trocado pela versão {0}.", Installer.Version)
                : L.T("Vai pra Arquivos de Programas, com atalho no Menu Iniciar e na Área de Trabalho.");
            footer.Text = L.T("Pra remover depois: Configurações → Apps → folga.");
            primary.Text = L.T(update ? "Atualizar" : "Instalar");
        }

        // Fecha o folga aberto, grava o exe e a entrada de desinstalação; o fim volta pra janela.
        internal void Install()
        {
            heading.Text = L.T("Instalando…");
            primary.Enabled = close.Enabled = false;
            Thread t = new Thread(delegate()
            {
                string error = null;
                try
                {
                    Installer.AskToExit(10000);
                    Installer.Install(exe);
                }
                catch (Exception ex) { error = ex.Message; }
                BeginInvoke(new Action(delegate { Finished(error); }));
            });
            t.IsBackground = true;
            t.Start();
        }

        private void Finished(string error)
        {
            primary.Enabled = close.Enabled = true;
            if (error != null)
            {
                heading.Text = L.F("Não deu pra instalar: {0}", error);
                primary.Text = L.T("Tentar de novo");
            }
            else
            {
                done = true;
                heading.Text = L.T("Pronto.") + "\n" + L.T("O folga está instalado.");
                lead.Text = L.T("Ele está no Menu Iniciar e na Área de Trabalho.");
                primary.Text = L.T("Abrir o folga");
            }
        }

        private void OpenFolga()
        {
            try { Process.Start(Installer.Exe); } catch { }
            Close();
        }
    }
}
