using System.Windows;
using System.Windows.Controls;

namespace DrPowerNotify
{
    /// <summary>
    /// Interaction logic for DrPowerBalloon.xaml
    /// </summary>
    public partial class DrPowerBalloon : UserControl
    {
        /// <summary>
        /// Text the balloon shows; MainWindow sets it before handing the balloon to the tray icon.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(DrPowerBalloon));

        public string BalloonText
        {
            get { return (string)this.GetValue(BalloonTextProperty); }
            set
            {
                this.SetValue(BalloonTextProperty, value);
            }
        }

        public DrPowerBalloon()
        {
            InitializeComponent();
        }
    }
}
