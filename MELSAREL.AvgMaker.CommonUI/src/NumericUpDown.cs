using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// A number box with up and down buttons. Value always lies within MinValue..MaxValue (0..99999
    /// unless the window sets them); ValueChanged is raised whenever Value changes, whether it was
    /// typed, stepped, bound or set by code. Typed text is taken as soon as it is a number in range and is
    /// written back in its tidy form when the box loses the focus.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        private readonly TextBox textBox;
        private double maxValue = 99999;
        private double minValue;
        private bool selectAll;
        private bool isUpdatingText;
        private bool isTyping;

        public event EventHandler ValueChanged;

        public NumericUpDown()
        {
            this.textBox = new TextBox { Text = "0", VerticalContentAlignment = VerticalAlignment.Center };
            this.textBox.TextChanged += this.TextBox_TextChanged;
            this.textBox.LostKeyboardFocus += (sender, e) => this.WriteText();
            this.textBox.GotKeyboardFocus += (sender, e) =>
            {
                if (this.selectAll)
                {
                    this.textBox.SelectAll();
                }
            };
            this.textBox.PreviewKeyDown += this.TextBox_PreviewKeyDown;

            RepeatButton up = new RepeatButton { Content = "▲", FontSize = 6, Width = 16, Focusable = false };
            up.Click += (sender, e) => this.Value += 1;
            RepeatButton down = new RepeatButton { Content = "▼", FontSize = 6, Width = 16, Focusable = false };
            down.Click += (sender, e) => this.Value -= 1;

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(this.textBox, 2);
            Grid.SetColumn(up, 1);
            Grid.SetColumn(down, 1);
            Grid.SetRow(down, 1);
            grid.Children.Add(this.textBox);
            grid.Children.Add(up);
            grid.Children.Add(down);
            this.Content = grid;
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>
        /// A dependency property, so that windows can bind it.
        /// </summary>
        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            NumericUpDown box = (NumericUpDown)d;
            return Math.Min(Math.Max((double)value, box.minValue), box.maxValue);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown box = (NumericUpDown)d;
            if (!box.isTyping)
            {
                box.WriteText();
            }
            box.ValueChanged?.Invoke(box, EventArgs.Empty);
        }

        public double MaxValue
        {
            get { return this.maxValue; }
            set
            {
                this.maxValue = value;
                if (this.minValue > value)
                {
                    this.minValue = value;
                }
                this.CoerceValue(ValueProperty);
            }
        }

        public double MinValue
        {
            get { return this.minValue; }
            set
            {
                this.minValue = value;
                if (this.maxValue < value)
                {
                    this.maxValue = value;
                }
                this.CoerceValue(ValueProperty);
            }
        }

        /// <summary>
        /// True selects the whole text now and whenever the box gets the focus again.
        /// </summary>
        public bool SelectAll
        {
            get { return this.selectAll; }
            set
            {
                this.selectAll = value;
                if (value)
                {
                    this.textBox.Focus();
                    this.textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Shows the value, or an empty box while the value stands for several differing ones.
        /// </summary>
        public void ShowHideValueText(bool isShow)
        {
            if (isShow)
            {
                this.WriteText();
            }
            else
            {
                this.isUpdatingText = true;
                this.textBox.Text = "";
                this.isUpdatingText = false;
            }
        }

        private void WriteText()
        {
            this.isUpdatingText = true;
            this.textBox.Text = this.Value.ToString("0.###", CultureInfo.InvariantCulture);
            this.isUpdatingText = false;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isUpdatingText)
            {
                return;
            }
            double typed;
            if (double.TryParse(this.textBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out typed)
                && typed >= this.minValue && typed <= this.maxValue && typed != this.Value)
            {
                this.isTyping = true;
                this.SetCurrentValue(ValueProperty, typed);
                this.isTyping = false;
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                this.Value += 1;
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.Value -= 1;
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                this.WriteText();
            }
        }
    }
}
