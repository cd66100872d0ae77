using System;
using System.Drawing;
using System.Windows.Forms;

namespace Material.UI.Search
{
    partial class SearchTypeWindow
    {
        private System.ComponentModel.IContainer components = null;
        private Panel Bg;
        private TableLayoutPanel tableLayoutPanel1;
        private Label la_Painter;
        private Label la_Conten;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Bg = new Panel();
            this.la_Conten = new Label();
            this.la_Painter = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.Bg.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Bg
            // 
            this.Bg.BackColor = Color.Gray;
            this.Bg.Controls.Add(this.tableLayoutPanel1);
            this.Bg.Dock = DockStyle.Fill;
            this.Bg.Location = new Point(0, 0);
            this.Bg.Name = "Bg";
            this.Bg.Padding = new Padding(1);
            this.Bg.Size = new Size(42, 43);
            this.Bg.TabIndex = 0;
            // 
            // la_Conten
            // 
            this.la_Conten.Anchor = AnchorStyles.None;
            this.la_Conten.AutoSize = true;
            this.la_Conten.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.la_Conten.ForeColor = SystemColors.ActiveCaptionText;
            this.la_Conten.Location = new Point(4, 1);
            this.la_Conten.Name = "la_Conten";
            this.la_Conten.Size = new Size(32, 17);
            this.la_Conten.TabIndex = 0;
            this.la_Conten.Text = "Content";
            this.la_Conten.MouseDown += new MouseEventHandler(this.la_Conten_MouseDown);
            this.la_Conten.MouseEnter += new EventHandler(this.la_Conten_MouseEnter);
            this.la_Conten.MouseLeave += new EventHandler(this.la_Conten_MouseLeave);
            this.la_Conten.MouseUp += new MouseEventHandler(this.la_Conten_MouseUp);
            // 
            // la_Painter
            // 
            this.la_Painter.Anchor = AnchorStyles.None;
            this.la_Painter.AutoSize = true;
            this.la_Painter.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.la_Painter.Location = new Point(4, 22);
            this.la_Painter.Name = "la_Painter";
            this.la_Painter.Size = new Size(32, 17);
            this.la_Painter.TabIndex = 1;
            this.la_Painter.Text = "Painter";
            this.la_Painter.MouseDown += new MouseEventHandler(this.la_Painter_MouseDown);
            this.la_Painter.MouseEnter += new EventHandler(this.la_Painter_MouseEnter);
            this.la_Painter.MouseLeave += new EventHandler(this.la_Painter_MouseLeave);
            this.la_Painter.MouseUp += new MouseEventHandler(this.la_Painter_MouseUp);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.la_Painter, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.la_Conten, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(1, 1);
            this.tableLayoutPanel1.Margin = new Padding(1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new Size(40, 41);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // SearchTypeWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(42, 43);
            this.Controls.Add(this.Bg);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "SearchTypeWindow";
            this.Bg.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
