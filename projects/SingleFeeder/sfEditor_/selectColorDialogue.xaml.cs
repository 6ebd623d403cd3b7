/*
 * Lets the user pick a color starting from a given one, showing the old color and the current pick
 * side by side. The picker's SelectedColorChanged handler keeps newColor and the after panel in
 * step. OK marks the result, while Cancel puts newColor back to the old color. A button toggles
 * between two picker layouts and carries the chosen color across the switch. Callers read
 * getDialogResult and getNewColor after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ColorEditor;

using System.Drawing;

namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for selectColorDialog.xaml
    /// </summary>
    public partial class selectColorDialog : Window
    {
        #region internal variables
        /// <summary>
        /// Kept separately from Window.DialogResult; it stays Cancel unless the OK button is
        /// pressed.
        /// </summary>
        public enum DialogResult
        {
            OK,     // OK-ed.
            Cancel, // dismiss.
        }
        private DialogResult dialogResult;

        public enum ColorPickerMode
        {
            Mode1, // default.
            Mode2,
        }
        private ColorPickerMode colorPickerMode;

        private System.Windows.Media.Color oldColor;
        private System.Windows.Media.Color newColor;
        #endregion internal variables

        #region Getter / Setter
        private void setDialogResult(DialogResult dialogResult)
        {
            this.dialogResult = dialogResult;
        }

        /// <summary>
        /// Reapplies the stored newColor to the picker, so a layout change does not lose the pick.
        /// </summary>
        private void setColorPickerMode(ColorPickerMode colorPickerMode)
        {
            this.colorPickerMode = colorPickerMode;
            this.colorPicker.SelectedColor = getNewColor();
        }

        /// <summary>
        /// Sets the picker's initial and selected color and paints the before panel, all from the
        /// same value.
        /// </summary>
        private void setOldColor(System.Windows.Media.Color oldColor)
        {
            this.oldColor = oldColor;

            this.colorPicker.InitialColor = oldColor;

            this.pnlBefore.Background = new System.Windows.Media.SolidColorBrush(oldColor);
            this.colorPicker.SelectedColor = oldColor;
        }

        private void setNewColor(System.Windows.Media.Color newColor)
        {
            this.newColor = newColor;

            this.pnlAfter.Background = new System.Windows.Media.SolidColorBrush(newColor);
        }

        public DialogResult getDialogResult()
        {
            return (dialogResult);
        }

        public System.Windows.Media.Color getOldColor()
        {
            return(this.oldColor);
        }

        public System.Windows.Media.Color getNewColor()
        {
            return (this.newColor);
        }
        #endregion Getter / Setter

        #region Delegate
        /// <summary>
        /// Every picker change is copied into newColor and painted on the after panel.
        /// </summary>
        void colorPicker_SelectedColorChanged(object sender, ColorChangeEventArgs e)
        {
            this.setNewColor(this.colorPicker.SelectedColor);
        }
        #endregion Delegate

        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            this.setDialogResult( DialogResult.OK );
            this.Close();
        }

        /// <summary>
        /// The result is left as Cancel from the constructor; only the color is reset.
        /// </summary>
        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            setNewColor( getOldColor () );
            this.Close();
        }

        private void Window_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Acts only when e.Cancel is already true on entry; the pick then reverts to the old
            // color.
            if (e.Cancel == true)
            {
                setNewColor(getOldColor());
            }
        }

        private void btnChangeView_Click( object sender, RoutedEventArgs e )
        {
            // Captures the picker's color first, because setColorPickerMode pushes newColor back
            // into the picker after the sections change.
            setNewColor( this.colorPicker.SelectedColor );

            if (this.colorPickerMode == ColorPickerMode.Mode1)
            {
                this.colorPicker.ActiveSections = (ActiveSectionTypes)19;
                setColorPickerMode( ColorPickerMode.Mode2 );
            }
            else if (this.colorPickerMode == ColorPickerMode.Mode2)
            {
                this.colorPicker.ActiveSections = (ActiveSectionTypes)28;
                setColorPickerMode( ColorPickerMode.Mode1 );
            }
            // Calls the change handler directly so newColor and the after panel reflect the picker
            // after the switch.
            ColorChangeEventArgs args = new ColorChangeEventArgs(this.colorPicker, null, getNewColor());
            colorPicker_SelectedColorChanged(colorPicker, args);
        }

        /// <summary>
        /// A color-mode switch in the picker restores the stored pick.
        /// </summary>
        private void colorPicker_ColorModeChanged( object sender, ColorModeEventArgs e )
        {
            this.colorPicker.SelectedColor = getNewColor();
        }
        

        #region util
        /// <summary>
        /// Returns opaque white or opaque black, depending on the average of R, G and B.
        /// Example: a sum of 765 gives 765/3 = 255, not below 127, so black; a sum of 3 gives 1, so
        /// white.
        /// </summary>
        public System.Windows.Media.Color ConvertColorToFitOnBackground(System.Windows.Media.Color backgroundColor)
        {
            System.Windows.Media.Color calculatedColor = new System.Windows.Media.Color();
            /// <summary>
            ///    === See ... ===
            /// http://en.wikipedia.org/wiki/Luminance_(video)
            /// 
            /// ITU-R Recommendation BT.709, the worldwide standard for high-definition television, specifies the coefficients Kr = 0.2126, Kg = 0.7152, Kb = 0.0722
            /// 
            /// Y = 0.2126 R + 0.7152 G + 0.0722 B
            /// 
            /// K の和 = 1
            /// 
            /// 
            /// 以下の条件を追加して簡易実装する．
            /// R+G+B = 255 (陰影を変える場合は別途，イメージ編集の要領で実施)
            /// K = 1/3 に近似できると仮定
            /// </summary>

            /// <summary>
            ///   保険をかけ，0区間の回避実施の実装
            ///   R=G=B の場合に起こる 255 * 3 が 0.
            ///   + 両区間が 255 を超えないためチェックを入れる
            /// </summary>
            int luminance = 0;
            // For pure black the value stays 0 and white is chosen.
            if ((System.Convert.ToInt32(backgroundColor.R) + System.Convert.ToInt32(backgroundColor.G) + System.Convert.ToInt32(backgroundColor.B)) > 0)
            {
                // Integer division truncates: R 200, G 100 and B 0 sum to 300, giving 100, which
                // is below 127, so white is returned.
                luminance = System.Convert.ToInt32((System.Convert.ToInt32(backgroundColor.R) + System.Convert.ToInt32(backgroundColor.G) + System.Convert.ToInt32(backgroundColor.B)) / 3 /* K は 1/3 で固定 */);
            }
 
            
            //           文字色の輝度               背景の色がしきい値未満の場合   
            if ((luminance >= 0) && (luminance < 127))
            {
                // The luminance is never negative here, so one of the two branches always sets all
                // four channels.
                calculatedColor.A = 255;
                calculatedColor.R = 255;
                calculatedColor.G = 255;
                calculatedColor.B = 255;
            }
            else if (luminance >= 127) //     背景の色がしきい値以上の場合
            {
                calculatedColor.A = 255;
                calculatedColor.R = 0;
                calculatedColor.G = 0;
                calculatedColor.B = 0;
            }

            return (calculatedColor);
        }
        #endregion util

        #region constructor
        public selectColorDialog(System.Windows.Media.Color oldColor)
        {
            InitializeComponent();

            // Starts as Cancel so that closing the window any way but OK reports Cancel.
            this.setDialogResult(DialogResult.Cancel);

            this.colorPickerMode = ColorPickerMode.Mode1;
            this.setOldColor(oldColor);
            // Runs after setOldColor, which has just set the picker's selected color to oldColor,
            // so newColor starts equal to it.
            this.setNewColor(this.colorPicker.SelectedColor);
            
        }
        #endregion  constructor
    }
}
