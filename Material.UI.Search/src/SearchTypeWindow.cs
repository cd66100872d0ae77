/*
 * A borderless popup lets the user pick one of two search modes through two labels. Hover, press
 * and release recolor the chosen label and the 1-pixel frame around it. A left-button release
 * hides the form, sets SearchType (true for the content label, false for the painter label) and
 * raises TypeOver with that value. Losing focus only hides the form and does not raise the event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Material.UI.Search
{
    public partial class SearchTypeWindow : Form
    {
        /// <summary>
        /// Subscribers receive true for the content choice and false for the painter choice.
        /// </summary>
        public delegate void Setover(bool conten = true);
        public event Setover TypeOver;

        private int selecttype;
        private bool searchetyp;
        public int SelectType { get => selecttype; set => selecttype = value; }
        public bool SearchType { get => searchetyp; set => searchetyp = value; }
       
        public SearchTypeWindow()
        {
            selecttype = 0;
            // SearchType starts true, so until the user chooses, the content mode is reported.
            searchetyp = true;
            InitializeComponent();
            // Subscribed after InitializeComponent; hiding on focus loss dismisses the popup when
            // the user clicks elsewhere.
            this.LostFocus += SearchTypeWindow_LostFocus;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SearchTypeWindow_LostFocus(object sender ,EventArgs e)
        {
            this.Hide();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void label1_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Conten_MouseEnter(object sender, EventArgs e)
        {
            la_Conten.ForeColor = Color.Gray;
            // Bg shows through its 1-pixel padding around the white table, so its color acts as
            // the popup's border color.
            Bg.BackColor = Color.Gray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Conten_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button gives pressed feedback, and MouseUp checks the same button, so
            // other buttons neither select nor recolor.
            if (e.Button == MouseButtons.Left)
            {
                la_Conten.ForeColor = Color.Orange;
                Bg.BackColor = Color.Orange;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Conten_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                la_Conten.ForeColor = Color.Black;
                Bg.BackColor = Color.Black;                
                // Hide runs before the event, so a subscriber sees the popup already closed; the
                // null check skips the call when no one is subscribed.
                this.Hide();
                SearchType = true;
                if (TypeOver != null)
                    TypeOver(SearchType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Painter_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                la_Painter.ForeColor = Color.Orange;
                Bg.BackColor = Color.Orange;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Painter_MouseLeave(object sender, EventArgs e)
        {
            la_Painter.ForeColor = Color.Black;
            Bg.BackColor = Color.Black;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Painter_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                la_Painter.ForeColor = Color.Black;
                Bg.BackColor = Color.Black;
                this.Hide();
                // False marks the painter choice, the opposite of the content label's release.
                SearchType = false;
                if (TypeOver != null)
                    TypeOver(SearchType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Painter_MouseEnter(object sender, EventArgs e)
        {
            la_Painter.ForeColor = Color.Gray;
            Bg.BackColor = Color.Gray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void la_Conten_MouseLeave(object sender, EventArgs e)
        {
            la_Conten.ForeColor = Color.Black;
            Bg.BackColor = Color.Black;
        }
    }
}
