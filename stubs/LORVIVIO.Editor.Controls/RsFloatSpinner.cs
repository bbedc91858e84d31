// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Numeric entry for a float. The Up and Down keys and the mouse wheel step the value by
    /// 0.1.
    /// </summary>
    public class RsFloatSpinner : TextBox
    {
        private const float Step = 0.1f;

        #region Properties
        /// <summary>
        /// The number typed in; 0 while the text is not a number.
        /// </summary>
        public float Value
        {
            get
            {
                float value;
                return Single.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : 0.0f;
            }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }
        #endregion

        public RsFloatSpinner()
        {
            Value = 0.0f;
        }

        #region Controller Methods
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Value = (float)Math.Round(Value + (e.Key == Key.Up ? Step : -Step), 3);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin)
            {
                Value = (float)Math.Round(Value + (e.Delta > 0 ? Step : -Step), 3);
                e.Handled = true;
            }
        }
        #endregion
    }
} // LORVIVIO.Editor.Controls namespace
