/*
 * Shows and saves one true-or-false setting kept by ConfigurationService under the HD_MODE key.
 * The constructor reads the stored value into HDModeViewModel before binding it, and Save writes
 * the view model's value back and closes the dialog. Each button works both by mouse click and by
 * touch, where a touch counts only if it is released over the button.
 */
using System.Windows;
using System.Windows.Input;
using TelveTra.Interops;
using TalroNex.ViewModels;

namespace TalroNex
{
    public partial class HDModeDialog : Window
    {
        private ConfigurationService _configService = ConfigurationService.Instance();
        private HDModeViewModel _viewModel;

        public HDModeDialog()
        {
            InitializeComponent();
            _viewModel = new HDModeViewModel();
            FillViewModel();
            // Bound after FillViewModel, so the view starts with the stored value.
            DataContext = _viewModel;
        }

        private void FillViewModel()
        {
            string strHDMode = _configService.GetConfigValue(ConfigurationService.HD_MODE);
            // A missing or empty value means off; any other text goes to bool.Parse, which accepts
            // only "True" or "False" (any case) and throws on anything else.
            if (string.IsNullOrEmpty(strHDMode))
            {
                _viewModel.IsEnabled = false;
            } else
            {
                _viewModel.IsEnabled = bool.Parse(strHDMode);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void btnSave_TouchDown(object sender, TouchEventArgs e)
        {
            // Capturing the touch makes the matching TouchUp come back to this button even if the
            // finger slides off it.
            FrameworkElement el = sender as FrameworkElement; if (el == null) return; el.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnSave_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement; if (el == null) return;
            TouchPoint tp = e.GetTouchPoint(el);
            Rect r = new Rect(new Point(0, 0), el.RenderSize);
            // The rectangle is the button's own area in its coordinates, so lifting the finger
            // outside it cancels the save.
            if (r.Contains(tp.Position))
            {
                Save();
            }
            el.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        private void Save()
        {
            // bool.ToString gives "True" or "False", the form FillViewModel parses back.
            _configService.SetConfigValue(ConfigurationService.HD_MODE, _viewModel.IsEnabled.ToString());
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnClose_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement; if (el == null) return; el.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnClose_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement; if (el == null) return;
            TouchPoint tp = e.GetTouchPoint(el);
            Rect r = new Rect(new Point(0, 0), el.RenderSize);
            if (r.Contains(tp.Position))
            {
                Close();
            }
            el.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

    }
}
