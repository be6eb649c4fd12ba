using System.Windows;
using System.Windows.Controls;

namespace FenraNix.Visual
{
    /// <summary>
    /// Numeric up/down counter for entering integers.
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        #region Dependency properties

        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(NumericUpDown), new PropertyMetadata(0));

        // Using a DependencyProperty as the backing store for Maximum.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(int.MaxValue, MaximumChanged));

        // Using a DependencyProperty as the backing store for Minimum.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(NumericUpDown), new PropertyMetadata(int.MinValue, MinimumChanged));

        #endregion

        #region Constructors

        public NumericUpDown()
        {
            InitializeComponent();
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Value entered by the user.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set
            {
                // No range check here. Direct sets and typed text can place Value outside Minimum
                // and Maximum.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Maximum value allowed for <see cref="Value"/>.
        /// </summary>
        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Minimum value allowed for <see cref="Value"/>.
        /// </summary>
        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="Value"/> equals <see cref="Maximum"/>
        /// </summary>
        public bool IsMaximum
        {
            // Uses >= because Value can exceed Maximum when set directly.
            get { return Value >= Maximum; }
        }

        #endregion

        #region Event handlers

        private static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ud = (NumericUpDown)d;
            // Only lowering Maximum below Value moves Value. Raising it leaves Value where it is.
            if (ud.Value > ud.Maximum)
            {
                ud.Value = ud.Maximum;
            }
        }

        private static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ud = (NumericUpDown)d;
            // Only raising Minimum above Value moves Value. Lowering it leaves Value where it is.
            if (ud.Value < ud.Minimum)
            {
                ud.Value = ud.Minimum;
            }
        }

        private void Increment(object sender, RoutedEventArgs e)
        {
            // The guard also keeps ++ from wrapping. With the default Maximum of int.MaxValue, an
            // unguarded increment would give int.MinValue.
            if (Value < Maximum)
            {
                ++Value;
            }
        }

        private void Decrement(object sender, RoutedEventArgs e)
        {
            // Likewise, with the default Minimum of int.MinValue, this keeps -- from wrapping to
            // int.MaxValue.
            if (Value > Minimum)
            {
                --Value;
            }
        }

        #endregion
    }
}
