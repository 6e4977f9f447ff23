/*
 * Shows a fixed-size dialog of five labelled fields filled from the shared user settings. A click
 * on Salveaza writes every field back, saves the settings and closes the dialog. The constructor
 * sets each field's limits and items before it assigns the stored value, then lays the fields out
 * in rows.
 */
using System;
using System.Windows.Forms;
using DatRec.Properties;

namespace DatRec
{
    /// <summary>
    /// The settings window that DatRec opens when it starts with no argument. The values are saved
    /// as user settings, so the next typed command uses them.
    /// </summary>
    class FormaSetari : Form
    {
        /// <summary>
        /// The shared Settings.Default instance. Values saved through it are what a later Reload or
        /// a new run reads.
        /// </summary>
        Settings settings = Settings.Default;

        internal TextBox textPortName = new TextBox();
        internal NumericUpDown numarBaudRate = new NumericUpDown();
        internal ComboBox comboModel = new ComboBox();
        internal ComboBox comboLanguage = new ComboBox();
        internal TextBox textOutFile = new TextBox();
        internal Button butonSalveaza = new Button();

        public FormaSetari()
        {
            Text = "DatRec";
            ClientSize = new System.Drawing.Size(300, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;

            // NumericUpDown's default Maximum is 100. It has to be raised before the stored rate
            // (9600 by default) is assigned below, or that assignment throws.
            numarBaudRate.Maximum = 921600;
            // Model is FP-550 or any other model name typed in; Language is one of the two that
            // OctetiStare knows.
            comboModel.Items.Add("FP-550");
            // DropDownList accepts only the two listed items. A stored Language that is neither of
            // them leaves nothing selected, and a save then writes an empty Language.
            comboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            comboLanguage.Items.AddRange(new object[] { "ROM", "ENG" });

            textPortName.Text = settings.PortName;
            numarBaudRate.Value = settings.BaudRate;
            comboModel.Text = settings.Model;
            comboLanguage.SelectedItem = settings.Language;
            textOutFile.Text = settings.OutFile;

            AdaugaCimp("PortName", textPortName, 0);
            AdaugaCimp("BaudRate", numarBaudRate, 1);
            AdaugaCimp("Model", comboModel, 2);
            AdaugaCimp("Language", comboLanguage, 3);
            AdaugaCimp("OutFile", textOutFile, 4);

            butonSalveaza.Text = "Salveaza";
            butonSalveaza.SetBounds(210, 162, 75, 25);
            butonSalveaza.Click += butonSalveaza_Click;
            Controls.Add(butonSalveaza);
        }

        /// <summary>
        /// Places a label and its field on row rind, with rows 30 pixels apart. Row 4 puts the
        /// field at top 132 and the label at 135, just above the button at 162.
        /// </summary>
        void AdaugaCimp(string eticheta, Control cimp, int rind)
        {
            Controls.Add(new Label { Text = eticheta, Left = 12, Top = 15 + rind * 30, Width = 100 });
            cimp.SetBounds(120, 12 + rind * 30, 165, 20);
            Controls.Add(cimp);
        }

        void butonSalveaza_Click(object sender, EventArgs e)
        {
            settings.PortName = textPortName.Text;
            // Value is a decimal with no decimal places, so the cast keeps the whole rate.
            settings.BaudRate = (int)numarBaudRate.Value;
            settings.Model = comboModel.Text;
            settings.Language = comboLanguage.Text;
            settings.OutFile = textOutFile.Text;
            settings.Save();
            Close();
        }
    }
}
